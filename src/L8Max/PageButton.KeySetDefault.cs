/*
 * Restores one button slot of the shared configuration to its reset state, choosing the slot from
 * the tag of the control held in button_select. Each recognised tag maps to exactly one slot
 * object under Common.Config.Configs.Param, and that slot gets the same seven field writes. The
 * method only edits the in-memory configuration; it neither saves it nor refreshes any view, so
 * callers that need either must do it afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using L8Max.Common;
using HandyControl.Tools.Extension;
using HandyControl.Controls;


namespace L8Max
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        /// <summary>
        ///寶特鍵設定
        /// </summary>
        private void KeySet_Default()
        {
            // With no tag there is nothing to map to a slot, so the method leaves every slot
            // untouched instead of failing when it calls ToString below.
            if (button_select.Tag == null)
                return;

            // The tag is matched as text, so an integer tag 3 and a string tag "3" both select the
            // wheel_click slot.
            switch (button_select.Tag.ToString())
            {
                // Tag "1" selects the left slot.
                case "1":
                    // The title is taken from the slot's own default_title, so each slot's reset
                    // title comes from the slot itself.
                    Common.Config.Configs.Param.left.title = Common.Config.Configs.Param.left.default_title;

                    // The code field is set to the fixed string "ffffff", the same value used for
                    // every slot in this method.
                    Common.Config.Configs.Param.left.code = "ffffff";

                    // The macro, loop count, message and preset fields are all set to empty
                    // strings rather than null.
                    Common.Config.Configs.Param.left.macro_id = "";

                    Common.Config.Configs.Param.left.macro_loop_count = "";

                    Common.Config.Configs.Param.left.message = "";

                    Common.Config.Configs.Param.left.preset_id = "";

                    Common.Config.Configs.Param.left.preset_txt = "";

                    break;

                // Tag "2" selects the right slot and applies the same seven writes.
                case "2":
                    Common.Config.Configs.Param.right.title = Common.Config.Configs.Param.right.default_title;

                    Common.Config.Configs.Param.right.code = "ffffff";

                    Common.Config.Configs.Param.right.macro_id = "";

                    Common.Config.Configs.Param.right.macro_loop_count = "";

                    Common.Config.Configs.Param.right.message = "";

                    Common.Config.Configs.Param.right.preset_id = "";

                    Common.Config.Configs.Param.right.preset_txt = "";

                    break;

                // Tag "3" selects the wheel_click slot.
                case "3":
                    Common.Config.Configs.Param.wheel_click.title = Common.Config.Configs.Param.wheel_click.default_title;

                    Common.Config.Configs.Param.wheel_click.code = "ffffff";

                    Common.Config.Configs.Param.wheel_click.macro_id = "";

                    Common.Config.Configs.Param.wheel_click.macro_loop_count = "";

                    Common.Config.Configs.Param.wheel_click.message = "";

                    Common.Config.Configs.Param.wheel_click.preset_id = "";

                    Common.Config.Configs.Param.wheel_click.preset_txt = "";

                    break;

                // Tag "6" selects the key_5 slot.
                case "6":
                    Common.Config.Configs.Param.key_5.title = Common.Config.Configs.Param.key_5.default_title;

                    Common.Config.Configs.Param.key_5.code = "ffffff";

                    Common.Config.Configs.Param.key_5.macro_id = "";

                    Common.Config.Configs.Param.key_5.macro_loop_count = "";

                    Common.Config.Configs.Param.key_5.message = "";

                    Common.Config.Configs.Param.key_5.preset_id = "";

                    Common.Config.Configs.Param.key_5.preset_txt = "";

                    break;

                // Tag "7" selects the key_4 slot.
                case "7":
                    Common.Config.Configs.Param.key_4.title = Common.Config.Configs.Param.key_4.default_title;

                    Common.Config.Configs.Param.key_4.code = "ffffff";

                    Common.Config.Configs.Param.key_4.macro_id = "";

                    Common.Config.Configs.Param.key_4.macro_loop_count = "";

                    Common.Config.Configs.Param.key_4.message = "";

                    Common.Config.Configs.Param.key_4.preset_id = "";

                    Common.Config.Configs.Param.key_4.preset_txt = "";

                    break;

                // Tag "8" selects the dpi_key slot.
                case "8":

                    Common.Config.Configs.Param.dpi_key.title = Common.Config.Configs.Param.dpi_key.default_title;

                    Common.Config.Configs.Param.dpi_key.code = "ffffff";

                    Common.Config.Configs.Param.dpi_key.macro_id = "";

                    Common.Config.Configs.Param.dpi_key.macro_loop_count = "";

                    Common.Config.Configs.Param.dpi_key.message = "";

                    Common.Config.Configs.Param.dpi_key.preset_id = "";

                    Common.Config.Configs.Param.dpi_key.preset_txt = "";

                    break;

                // Any other tag value, such as "4", changes no slot.
                default:

                    break;

            }

        }



    }


}
