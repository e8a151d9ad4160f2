/*
 * Swaps the left and right button settings in the shared Config.Configs.Param object, field by
 * field. Left values are saved to locals first, then right values overwrite left, then the saved
 * values go to right. Codes starting with "06" get a new tail for their new side.
 */
using HandyControl.Controls;
using DrateMex.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DrateMex
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        /// <summary>
        /// Changes the shared config in place. Calling it twice does not fully restore "06" codes,
        /// because their original tails are replaced.
        /// </summary>
        void interchange()
        {
            //左键原值
            var leftTitle = Config.Configs.Param.left.title;
            string leftCode = Config.Configs.Param.left.code;
            // A left code such as "061xyz" keeps its first three characters and becomes "061200"
            // before it moves to the right side.
            if (leftCode.StartsWith("06"))
            {
                leftCode = leftCode.Substring(0, 3) + "200";
            }
            // These locals must be read before the next block overwrites the left fields, or the
            // right side would get its own values back.
            var leftEnable = Config.Configs.Param.left.enable;
            var leftMacroId = Config.Configs.Param.left.macro_id;
            var leftMacroLoopCount = Config.Configs.Param.left.macro_loop_count;
            var leftMessage = Config.Configs.Param.left.message;
            var leftPresetId = Config.Configs.Param.left.preset_id;
            var leftPresetTxt = Config.Configs.Param.left.preset_txt;

            //右键 -> 左键
            Config.Configs.Param.left.title = Config.Configs.Param.right.title;
            string rightCode = Config.Configs.Param.right.code;
            // Mirror rule: a right code such as "061xyz" becomes "061100" on the left.
            if (rightCode.StartsWith("06"))
            {
                rightCode = rightCode.Substring(0, 3) + "100";
            }
            Config.Configs.Param.left.code = rightCode;
            Config.Configs.Param.left.enable = Config.Configs.Param.right.enable;
            //宏
            Config.Configs.Param.left.macro_id = Config.Configs.Param.right.macro_id;
            Config.Configs.Param.left.macro_loop_count = Config.Configs.Param.right.macro_loop_count;
            Config.Configs.Param.left.message = Config.Configs.Param.right.message;
            Config.Configs.Param.left.preset_id = Config.Configs.Param.right.preset_id;
            Config.Configs.Param.left.preset_txt = Config.Configs.Param.right.preset_txt;

            //左键原值 -> 右键
            Config.Configs.Param.right.title = leftTitle;
            // Stores the rewritten left code, not the raw config value.
            Config.Configs.Param.right.code = leftCode;
            Config.Configs.Param.right.enable = leftEnable;
            Config.Configs.Param.right.macro_id = leftMacroId;
            Config.Configs.Param.right.macro_loop_count = leftMacroLoopCount;
            Config.Configs.Param.right.message = leftMessage;
            Config.Configs.Param.right.preset_id = leftPresetId;
            Config.Configs.Param.right.preset_txt = leftPresetTxt;
        }
    }
}
