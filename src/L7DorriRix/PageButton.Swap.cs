/*
 * Exchanges the settings of two button slots held in Config.Configs.Param: interchange() swaps the
 * left and right entries field by field, and the check box handlers swap the key_4 and key_5
 * JObjects. A code starting with "06" keeps its first three characters and takes a suffix chosen
 * by the slot it lands in. Checking and unchecking run the same swap, so every toggle exchanges
 * the pair again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using L7DorriRix.Common;

namespace L7DorriRix
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
     {
        /// <summary>
        /// Every left field is saved in locals before left is overwritten, because right is filled
        /// from those copies afterwards; without them both sides would end up with right's values.
        /// </summary>
        private void interchange() {
            var title = Config.Configs.Param.left.title;
            string code = Config.Configs.Param.left.code;
            // The saved left code is bound for right, so it takes suffix 200, e.g. "061234"
            // becomes "061200".
            if (code.StartsWith("06")) {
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
            // Right's code moves to left and takes suffix 100 instead.
            if (rightCode.StartsWith("06")) {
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

        /// <summary>
        /// Swaps the forward and back buttons (key_4 and key_5) the way interchange() swaps left and right:
        /// a "06" code gets its new button's tag, 7 for key_4 and 6 for key_5.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            JObject key4 = Config.Configs.Param.key_4, key5 = Config.Configs.Param.key_5;
            // Only these eight keys are exchanged, each through a temporary token; any other key
            // stays with its own slot.
            foreach (string name in new[] { "title", "code", "enable", "macro_id", "macro_loop_count", "message", "preset_id", "preset_txt" })
            {
                JToken value = key4[name];
                key4[name] = key5[name];
                key5[name] = value;
            }
            // The suffix is set after the swap, so it follows the code's new slot.
            if (((string)key4["code"]).StartsWith("06")) key4["code"] = ((string)key4["code"]).Substring(0, 3) + "700";
            if (((string)key5["code"]).StartsWith("06")) key5["code"] = ((string)key5["code"]).Substring(0, 3) + "600";
            // Runs once both codes are final.
            this.RefreshButtonTitle();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking repeats the exchange, which swaps the pair back rather than restoring
            // saved state.
            CheckBox_Checked(sender, e);
        }
    }
}
