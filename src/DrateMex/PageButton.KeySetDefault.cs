/*
 * Resets the assignment of the currently selected page button back to its defaults by writing
 * directly into the shared Configs.Param entries. The selected button's Tag string picks which
 * entry is reset. The method only changes field values; it performs no save or display refresh
 * itself.
 */
#pragma warning disable 1591

namespace DrateMex
{
    public partial class PageButton : System.Windows.Controls.Page
    {
        /// <summary>
        /// Each handled case restores title from that entry's own default_title, sets code to
        /// "ffffff" and empties macro_id, message, macro_loop_count, preset_id and preset_txt, so
        /// afterward the entry holds no macro, message or preset.
        /// </summary>
        private void KeySet_Default()
        {
            // With no selection, or a selection that has no Tag, there is nothing to map, so the
            // method returns and every entry stays unchanged.
            if (button_select == null || button_select.Tag == null) return;
            // Tag is compared through ToString, so an int 1 and the string "1" both reach case
            // "1". Tags "4", "5" or any other value match no case and change nothing.
            switch (button_select.Tag.ToString())
            {
                case "1":
                    // Title comes from default_title rather than a literal, so each entry returns
                    // to its own label.
                    DrateMex.Common.Config.Configs.Param.left.title = DrateMex.Common.Config.Configs.Param.left.default_title;
                    DrateMex.Common.Config.Configs.Param.left.code = "ffffff";
                    // Cleared fields get empty strings, not null, so code that reads them later
                    // sees "".
                    DrateMex.Common.Config.Configs.Param.left.macro_id = "";
                    DrateMex.Common.Config.Configs.Param.left.message = "";
                    DrateMex.Common.Config.Configs.Param.left.macro_loop_count = "";
                    DrateMex.Common.Config.Configs.Param.left.preset_id = "";
                    DrateMex.Common.Config.Configs.Param.left.preset_txt = "";
                    break;
                case "2":
                    DrateMex.Common.Config.Configs.Param.right.title = DrateMex.Common.Config.Configs.Param.right.default_title;
                    DrateMex.Common.Config.Configs.Param.right.code = "ffffff";
                    DrateMex.Common.Config.Configs.Param.right.macro_id = "";
                    DrateMex.Common.Config.Configs.Param.right.macro_loop_count = "";
                    DrateMex.Common.Config.Configs.Param.right.message = "";
                    DrateMex.Common.Config.Configs.Param.right.preset_id = "";
                    DrateMex.Common.Config.Configs.Param.right.preset_txt = "";
                    break;
                case "3":
                    DrateMex.Common.Config.Configs.Param.wheel_click.title = DrateMex.Common.Config.Configs.Param.wheel_click.default_title;
                    DrateMex.Common.Config.Configs.Param.wheel_click.code = "ffffff";
                    DrateMex.Common.Config.Configs.Param.wheel_click.macro_id = "";
                    DrateMex.Common.Config.Configs.Param.wheel_click.macro_loop_count = "";
                    DrateMex.Common.Config.Configs.Param.wheel_click.message = "";
                    DrateMex.Common.Config.Configs.Param.wheel_click.preset_id = "";
                    DrateMex.Common.Config.Configs.Param.wheel_click.preset_txt = "";
                    break;
                // Tag "6" resets key_5 here and Tag "7" resets key_4 below. The tag numbers do not
                // follow the key numbers, so a new button's Tag must be checked against this
                // mapping.
                case "6":
                    DrateMex.Common.Config.Configs.Param.key_5.title = DrateMex.Common.Config.Configs.Param.key_5.default_title;
                    DrateMex.Common.Config.Configs.Param.key_5.code = "ffffff";
                    DrateMex.Common.Config.Configs.Param.key_5.macro_id = "";
                    DrateMex.Common.Config.Configs.Param.key_5.macro_loop_count = "";
                    DrateMex.Common.Config.Configs.Param.key_5.message = "";
                    DrateMex.Common.Config.Configs.Param.key_5.preset_id = "";
                    DrateMex.Common.Config.Configs.Param.key_5.preset_txt = "";
                    break;
                case "7":
                    DrateMex.Common.Config.Configs.Param.key_4.title = DrateMex.Common.Config.Configs.Param.key_4.default_title;
                    DrateMex.Common.Config.Configs.Param.key_4.code = "ffffff";
                    DrateMex.Common.Config.Configs.Param.key_4.macro_id = "";
                    DrateMex.Common.Config.Configs.Param.key_4.macro_loop_count = "";
                    DrateMex.Common.Config.Configs.Param.key_4.message = "";
                    DrateMex.Common.Config.Configs.Param.key_4.preset_id = "";
                    DrateMex.Common.Config.Configs.Param.key_4.preset_txt = "";
                    break;
                // Tag "8" resets dpi_key in the same way and is the last handled tag.
                case "8":
                    DrateMex.Common.Config.Configs.Param.dpi_key.title = DrateMex.Common.Config.Configs.Param.dpi_key.default_title;
                    DrateMex.Common.Config.Configs.Param.dpi_key.code = "ffffff";
                    DrateMex.Common.Config.Configs.Param.dpi_key.macro_id = "";
                    DrateMex.Common.Config.Configs.Param.dpi_key.macro_loop_count = "";
                    DrateMex.Common.Config.Configs.Param.dpi_key.message = "";
                    DrateMex.Common.Config.Configs.Param.dpi_key.preset_id = "";
                    DrateMex.Common.Config.Configs.Param.dpi_key.preset_txt = "";
                    break;
            }
        }
    }
}
#pragma warning restore 1591
