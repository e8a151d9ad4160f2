/*
 * Swaps every setting between the left and right button entries of the shared
 * Common.Config.Configs.Param. Any code that starts with "06" has its tail rewritten to match the
 * side it moves to. The method does not save Configs itself.
 */
using L8Air.Common;
using System;
using System.Windows;
using System.Windows.Controls;

namespace L8Air
{
    public partial class PageButton : Page
    {
        private void interchange()
        {
            // The left values are copied to locals first, because the left entry is overwritten
            // before the right one is filled from them.
            var title = Common.Config.Configs.Param.left.title;
            string execcode = Common.Config.Configs.Param.left.code;
            // A left code beginning with "06" keeps its first three characters and gets the suffix
            // "200" as it moves right. For example, "0611" becomes "061200". Such a code needs at
            // least three characters, and the code must not be null.
            if (execcode.StartsWith("06"))
            {
                execcode = execcode.Substring(0, 3) + "200";
            }
            var enable = Common.Config.Configs.Param.left.enable;
            var macroId = Common.Config.Configs.Param.left.macro_id;
            var macroLoopCount = Common.Config.Configs.Param.left.macro_loop_count;
            var message = Common.Config.Configs.Param.left.message;
            var presetId = Common.Config.Configs.Param.left.preset_id;
            var presetTxt = Common.Config.Configs.Param.left.preset_txt;

            Common.Config.Configs.Param.left.title = Common.Config.Configs.Param.right.title;

            string rightexeccode = Common.Config.Configs.Param.right.code;
            // This is the mirror case: a right-side "06" code gets the suffix "100" as it moves
            // left.
            if (rightexeccode.StartsWith("06"))
            {
                rightexeccode = rightexeccode.Substring(0, 3) + "100";
            }

            Common.Config.Configs.Param.left.code = rightexeccode;
            Common.Config.Configs.Param.left.enable = Common.Config.Configs.Param.right.enable;
            Common.Config.Configs.Param.left.macro_id = Common.Config.Configs.Param.right.macro_id;
            Common.Config.Configs.Param.left.macro_loop_count = Common.Config.Configs.Param.right.macro_loop_count;
            Common.Config.Configs.Param.left.message = Common.Config.Configs.Param.right.message;
            Common.Config.Configs.Param.left.preset_id = Common.Config.Configs.Param.right.preset_id;
            Common.Config.Configs.Param.left.preset_txt = Common.Config.Configs.Param.right.preset_txt;

            Common.Config.Configs.Param.right.title = title;
            Common.Config.Configs.Param.right.code = execcode;
            Common.Config.Configs.Param.right.enable = enable;
            Common.Config.Configs.Param.right.macro_id = macroId;
            Common.Config.Configs.Param.right.macro_loop_count = macroLoopCount;
            Common.Config.Configs.Param.right.message = message;
            Common.Config.Configs.Param.right.preset_id = presetId;
            Common.Config.Configs.Param.right.preset_txt = presetTxt;
        }
    }
}
