/*
 * Assigns a chosen function (key code, macro, message or preset) to the mouse button currently
 * selected on this page. The selected button's Tag picks the button's slot in the shared
 * Common.Config.Configs.Param. The method first resolves a title from the predefined key list and
 * a translated label, then adjusts codes beginning "06" with the tag. It writes every field of the
 * matching slot and sets that button's label. All optional arguments default to empty strings, so
 * callers that pass only a name and code clear the slot's macro, message and preset values.
 */
using System;
using System.Windows;

namespace DrateMex3950
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton
    {

        /// <summary>
        /// Works only through side effects: it changes the shared config slot and one title
        /// TextBlock, and returns nothing. Saving the config is left to other code.
        /// </summary>
        void KeySet(string name, string code, string macroId="", string msg="", string presetid = "", string presettxt = "", string macroloopcount = "")
        {
            // With no selected button or no Tag there is no slot to write, so the call does
            // nothing.
            if (button_select == null || button_select.Tag == null)
            {
                return;
            }

            var tag = button_select.Tag.ToString();
            Console.WriteLine("KeySet: " + tag + " == " + code);
            var title = name;
            // The loop never breaks, so if several predefined keys share the code, the last match
            // sets the title. With no match, the title stays the caller's name.
            foreach (var item in Common.JsonData.predefinedKeys)
            {
                Console.WriteLine(item.code);
                if (item.code == code)
                {
                    title = item.key;
                }
            }

            // Falls back to the raw name when no translation is returned. The translated text is
            // only displayed; the config stores the untranslated key title.
            var shownText = L8Driver.Utility.LanguageString(title) ?? name;

            // This null check runs after the lookup and translation. A null code still leaves the
            // config and the label unchanged.
            if (code == null)
            {
                return;
            }

            // Codes starting with "06" keep their first three characters, followed by the button
            // tag and "00". For example, a code "06A…" chosen for the button tagged "7" is stored
            // as "06A700".
            if (code.StartsWith("06"))
            {
                code = code.Substring(0, 3) + tag + "00";
            }

            // Only tags "1", "2", "3", "6", "7" and "8" have cases; any other tag leaves the
            // config and labels untouched. Tag "6" writes key_5 and tag "7" writes key_4.
            switch (tag)
            {
                case "1":
                    Common.Config.Configs.Param.left.title = title;
                    Common.Config.Configs.Param.left.code = code;
                    Common.Config.Configs.Param.left.macro_id = macroId;
                    Common.Config.Configs.Param.left.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.left.message = msg;
                    Common.Config.Configs.Param.left.preset_id = presetid;
                    Common.Config.Configs.Param.left.preset_txt = presettxt;
                    // Each case sets the label and the slot's seven fields together, so the shown
                    // text and the stored settings stay in step.
                    btn_left_title.Text = shownText;
                    break;

                case "2":
                    Common.Config.Configs.Param.right.title = title;
                    Common.Config.Configs.Param.right.code = code;
                    Common.Config.Configs.Param.right.macro_id = macroId;
                    Common.Config.Configs.Param.right.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.right.message = msg;
                    Common.Config.Configs.Param.right.preset_id = presetid;
                    Common.Config.Configs.Param.right.preset_txt = presettxt;
                    btn_right_title.Text = shownText;
                    break;

                case "3":
                    Common.Config.Configs.Param.wheel_click.title = title;
                    Common.Config.Configs.Param.wheel_click.code = code;
                    Common.Config.Configs.Param.wheel_click.macro_id = macroId;
                    Common.Config.Configs.Param.wheel_click.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.wheel_click.message = msg;
                    Common.Config.Configs.Param.wheel_click.preset_id = presetid;
                    Common.Config.Configs.Param.wheel_click.preset_txt = presettxt;
                    btn_wheel_click_title.Text = shownText;
                    break;

                case "6":
                    Common.Config.Configs.Param.key_5.title = title;
                    Common.Config.Configs.Param.key_5.code = code;
                    Common.Config.Configs.Param.key_5.macro_id = macroId;
                    Common.Config.Configs.Param.key_5.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.key_5.message = msg;
                    Common.Config.Configs.Param.key_5.preset_id = presetid;
                    Common.Config.Configs.Param.key_5.preset_txt = presettxt;
                    btn_key_5_title.Text = shownText;
                    break;

                case "7":
                    Common.Config.Configs.Param.key_4.title = title;
                    Common.Config.Configs.Param.key_4.code = code;
                    Common.Config.Configs.Param.key_4.macro_id = macroId;
                    Common.Config.Configs.Param.key_4.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.key_4.message = msg;
                    Common.Config.Configs.Param.key_4.preset_id = presetid;
                    Common.Config.Configs.Param.key_4.preset_txt = presettxt;
                    btn_key_4_title.Text = shownText;
                    break;

                case "8":
                    Common.Config.Configs.Param.dpi_key.title = title;
                    Common.Config.Configs.Param.dpi_key.code = code;
                    Common.Config.Configs.Param.dpi_key.macro_id = macroId;
                    Common.Config.Configs.Param.dpi_key.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.dpi_key.message = msg;
                    Common.Config.Configs.Param.dpi_key.preset_id = presetid;
                    Common.Config.Configs.Param.dpi_key.preset_txt = presettxt;
                    btn_dpi_key_title.Text = shownText;
                    break;
            }
        }
    }
}
