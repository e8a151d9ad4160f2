/*
 * Swaps all eight settings between the left and right entries of the shared Configs.Param config.
 * The left values are copied into locals first, because the left entry is overwritten before the
 * right one is written. A code that starts with "06" keeps only its first three characters plus a
 * new suffix: "200" when it moves to the right entry and "100" when it moves to the left.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SelvoVio.Common;

namespace SelvoVio
{
    public partial class PageButton : Page
    {
        /// <summary>
        /// Changes the shared config in place, so anything that reads Configs.Param.left or right
        /// afterwards sees the swapped values.
        /// </summary>
        private void interchange()
        {
            var title = SelvoVio.Common.Config.Configs.Param.left.title;
            String code = SelvoVio.Common.Config.Configs.Param.left.code;
            if (code.StartsWith("06"))
            {
                // For example "0612345" becomes "061" plus "200", giving "061200", which is then
                // stored as the right code.
                code = code.Substring(0, 3)
                    + "200";
            }

            var enable = SelvoVio.Common.Config.Configs.Param.left.enable;
            var macro_id = SelvoVio.Common.Config.Configs.Param.left.macro_id;
            var macro_loop_count = SelvoVio.Common.Config.Configs.Param.left.macro_loop_count;
            var message = SelvoVio.Common.Config.Configs.Param.left.message;
            var preset_id = SelvoVio.Common.Config.Configs.Param.left.preset_id;
            var preset_txt = SelvoVio.Common.Config.Configs.Param.left.preset_txt;

            // From here the left entry is overwritten with the right values, which is why its old
            // values were saved above.
            SelvoVio.Common.Config.Configs.Param.left.title = SelvoVio.Common.Config.Configs.Param.right.title;

            String rightCode = SelvoVio.Common.Config.Configs.Param.right.code;
            if (rightCode.StartsWith("06"))
            {
                // For example "06999" becomes "061100" before it is stored as the left code.
                rightCode = rightCode.Substring(0, 3)
                    + "100";
            }

            SelvoVio.Common.Config.Configs.Param.left.code = rightCode;
            SelvoVio.Common.Config.Configs.Param.left.enable = SelvoVio.Common.Config.Configs.Param.right.enable;
            SelvoVio.Common.Config.Configs.Param.left.macro_id = SelvoVio.Common.Config.Configs.Param.right.macro_id;
            SelvoVio.Common.Config.Configs.Param.left.macro_loop_count = SelvoVio.Common.Config.Configs.Param.right.macro_loop_count;
            SelvoVio.Common.Config.Configs.Param.left.message = SelvoVio.Common.Config.Configs.Param.right.message;
            SelvoVio.Common.Config.Configs.Param.left.preset_id = SelvoVio.Common.Config.Configs.Param.right.preset_id;
            SelvoVio.Common.Config.Configs.Param.left.preset_txt = SelvoVio.Common.Config.Configs.Param.right.preset_txt;

            // The saved left values, including the rewritten code, now go to the right entry.
            SelvoVio.Common.Config.Configs.Param.right.title = title;
            SelvoVio.Common.Config.Configs.Param.right.code = code;
            SelvoVio.Common.Config.Configs.Param.right.enable = enable;
            SelvoVio.Common.Config.Configs.Param.right.macro_id = macro_id;
            SelvoVio.Common.Config.Configs.Param.right.macro_loop_count = macro_loop_count;
            SelvoVio.Common.Config.Configs.Param.right.message = message;
            SelvoVio.Common.Config.Configs.Param.right.preset_id = preset_id;
            SelvoVio.Common.Config.Configs.Param.right.preset_txt = preset_txt;
        }
    }
}
