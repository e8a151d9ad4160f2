using System;
using System.Windows.Controls;
using L7DorriRix.Common;

namespace L7DorriRix
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
     {
        /// <summary>
        /// Swaps every setting of the left and right buttons, except that codes starting with "06"
        /// get a side suffix. Code must be non-null, and "06" codes at least three characters long,
        /// or this throws.
        /// </summary>
        private void interchange() {
            // Left values are copied out first because the next block overwrites them.
            var title = Config.Configs.Param.left.title;
            string code = Config.Configs.Param.left.code;
            if (code.StartsWith("06")) {
                // Keeps the first three characters and appends the right-side suffix, so "061100"
                // becomes "061200".
                code = code.Substring(0, 3) + "200";
            }
            var enable = Config.Configs.Param.left.enable;
            var macro_id = Config.Configs.Param.left.macro_id;
            var macro_loop_count = Config.Configs.Param.left.macro_loop_count;
            var message = Config.Configs.Param.left.message;
            var preset_id = Config.Configs.Param.left.preset_id;
            var preset_txt = Config.Configs.Param.left.preset_txt;

            Config.Configs.Param.left.title = Config.Configs.Param.right.title;
            string rightCode = Config.Configs.Param.right.code;
            if (rightCode.StartsWith("06")) {
                // Same rewrite with the left-side suffix, so "061200" becomes "061100".
                rightCode = rightCode.Substring(0, 3) + "100";
            }
            Config.Configs.Param.left.code = rightCode;
            Config.Configs.Param.left.enable = Config.Configs.Param.right.enable;
            Config.Configs.Param.left.macro_id = Config.Configs.Param.right.macro_id;
            Config.Configs.Param.left.macro_loop_count = Config.Configs.Param.right.macro_loop_count;
            Config.Configs.Param.left.message = Config.Configs.Param.right.message;
            Config.Configs.Param.left.preset_id = Config.Configs.Param.right.preset_id;
            Config.Configs.Param.left.preset_txt = Config.Configs.Param.right.preset_txt;

            Config.Configs.Param.right.title = title;
            Config.Configs.Param.right.code = code;
            Config.Configs.Param.right.enable = enable;
            Config.Configs.Param.right.macro_id = macro_id;
            Config.Configs.Param.right.macro_loop_count = macro_loop_count;
            Config.Configs.Param.right.message = message;
            Config.Configs.Param.right.preset_id = preset_id;
            Config.Configs.Param.right.preset_txt = preset_txt;
        }
    }
}
