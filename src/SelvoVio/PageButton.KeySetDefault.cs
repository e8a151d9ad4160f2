/*
 * Restores the key setting of the currently selected button to its default values. The selected
 * button's Tag chooses which entry of the shared static SelvoVio.Common.Config.Configs.Param
 * object is reset. The entry's title comes back from its own default_title, code gets the same
 * literal for every key, and its macro, message, loop-count and preset fields are set to empty
 * strings. Only in-memory fields change: the method itself saves nothing and updates no control.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelvoVio
{
    /// <summary>
    /// 按键配置
    /// </summary>
    public partial class PageButton : Page
    {

        // 按键默认值
        private void KeySet_Default()
        {
            // With no button selected, or a button with no Tag, the method leaves every key
            // setting unchanged.
            if(button_select == null || button_select.Tag == null)
            {

            }
            else
            {
                // Tag is an object, so ToString turns it into text; a string "1" and an integer 1
                // both match case "1". Matching is exact, so a tag such as "01" or " 1" falls
                // through to default.
                switch(button_select.Tag.ToString())
                {
                    // Tag "1" resets the left entry. Every case below makes the same seven
                    // assignments to a different entry, so a field added to an entry has to be
                    // reset in each case by hand.
                    case "1":
                        // The title is copied from the entry's own default_title rather than a
                        // shared literal, so each key gets back its own label.
                        SelvoVio.Common.Config.Configs.Param.left.title = SelvoVio.Common.Config.Configs.Param.left.default_title;
                        SelvoVio.Common.Config.Configs.Param.left.code = "ffffff";
                        SelvoVio.Common.Config.Configs.Param.left.macro_id = "";
                        SelvoVio.Common.Config.Configs.Param.left.message = "";
                        SelvoVio.Common.Config.Configs.Param.left.macro_loop_count = "";
                        SelvoVio.Common.Config.Configs.Param.left.preset_id = "";
                        SelvoVio.Common.Config.Configs.Param.left.preset_txt = "";
                        break;
                    // Tag "2" resets the right entry.
                    case "2":
                        SelvoVio.Common.Config.Configs.Param.right.title = SelvoVio.Common.Config.Configs.Param.right.default_title;
                        SelvoVio.Common.Config.Configs.Param.right.code = "ffffff";
                        SelvoVio.Common.Config.Configs.Param.right.macro_id = "";
                        SelvoVio.Common.Config.Configs.Param.right.message = "";
                        SelvoVio.Common.Config.Configs.Param.right.macro_loop_count = "";
                        SelvoVio.Common.Config.Configs.Param.right.preset_id = "";
                        SelvoVio.Common.Config.Configs.Param.right.preset_txt = "";
                        break;
                    // Tag "3" resets the wheel_click entry.
                    case "3":
                        SelvoVio.Common.Config.Configs.Param.wheel_click.title = SelvoVio.Common.Config.Configs.Param.wheel_click.default_title;
                        SelvoVio.Common.Config.Configs.Param.wheel_click.code = "ffffff";
                        SelvoVio.Common.Config.Configs.Param.wheel_click.macro_id = "";
                        SelvoVio.Common.Config.Configs.Param.wheel_click.message = "";
                        SelvoVio.Common.Config.Configs.Param.wheel_click.macro_loop_count = "";
                        SelvoVio.Common.Config.Configs.Param.wheel_click.preset_id = "";
                        SelvoVio.Common.Config.Configs.Param.wheel_click.preset_txt = "";
                        break;
                    // Tags jump from "3" to "6". Tag "6" resets key_5 while tag "7" resets key_4,
                    // so the tag number does not follow the number in the entry's name. Go by this
                    // mapping, not by the names, when wiring a button.
                    case "6":
                        SelvoVio.Common.Config.Configs.Param.key_5.title = SelvoVio.Common.Config.Configs.Param.key_5.default_title;
                        SelvoVio.Common.Config.Configs.Param.key_5.code = "ffffff";
                        SelvoVio.Common.Config.Configs.Param.key_5.macro_id = "";
                        SelvoVio.Common.Config.Configs.Param.key_5.message = "";
                        SelvoVio.Common.Config.Configs.Param.key_5.macro_loop_count = "";
                        SelvoVio.Common.Config.Configs.Param.key_5.preset_id = "";
                        SelvoVio.Common.Config.Configs.Param.key_5.preset_txt = "";
                        break;
                    case "7":
                        SelvoVio.Common.Config.Configs.Param.key_4.title = SelvoVio.Common.Config.Configs.Param.key_4.default_title;
                        SelvoVio.Common.Config.Configs.Param.key_4.code = "ffffff";
                        SelvoVio.Common.Config.Configs.Param.key_4.macro_id = "";
                        SelvoVio.Common.Config.Configs.Param.key_4.message = "";
                        SelvoVio.Common.Config.Configs.Param.key_4.macro_loop_count = "";
                        SelvoVio.Common.Config.Configs.Param.key_4.preset_id = "";
                        SelvoVio.Common.Config.Configs.Param.key_4.preset_txt = "";
                        break;
                    // Tag "8" resets the dpi_key entry.
                    case "8":
                        SelvoVio.Common.Config.Configs.Param.dpi_key.title = SelvoVio.Common.Config.Configs.Param.dpi_key.default_title;
                        SelvoVio.Common.Config.Configs.Param.dpi_key.code = "ffffff";
                        SelvoVio.Common.Config.Configs.Param.dpi_key.macro_id = "";
                        SelvoVio.Common.Config.Configs.Param.dpi_key.message = "";
                        SelvoVio.Common.Config.Configs.Param.dpi_key.macro_loop_count = "";
                        SelvoVio.Common.Config.Configs.Param.dpi_key.preset_id = "";
                        SelvoVio.Common.Config.Configs.Param.dpi_key.preset_txt = "";
                        break;
                    // Any other tag, including "4" and "5", changes no setting and raises no
                    // error.
                    default:

                        break;
                }
            }
        }

    }
}
