/*
 * Assigns a chosen function to the mouse button currently selected on the page. The selection's
 * tag picks one entry in the shared Config.Configs.Param settings. That entry receives the
 * function's code, macro, message and preset fields, and the matching on-screen label shows a
 * localized name. KeySet reads button_select.Tag, so a button must be selected before it is
 * called; with no selection, or with a null code, nothing changes.
 */
using HandyControl.Tools;
using SelvoVio.Common;
using L8Driver;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Reflection.Emit;
using System.Web;
using System.Windows;
using System.Windows.Controls;

namespace SelvoVio
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        /// <summary>
        /// Empty optional arguments do not leave the target slot as it was: its macro, loop-count,
        /// message and preset fields are overwritten with empty strings.
        /// </summary>
        private void KeySet(string name, string code, string macroId="", string msg="", string presetid="", string presettxt="", string macroloopcount = "")
        {
            if (button_select.Tag == null) return;
            var tag = button_select.Tag.ToString();
            Console.WriteLine("KeySet: " + tag + " == " + code);

            // The display key defaults to the given name; if several predefined keys share the
            // code, the last match in the list wins.
            var keyName = name;
            foreach (var item in Common.JsonData.predefinedKeys)
            {
                Console.WriteLine(item.code);
                if (item.code == code)
                {
                    keyName = item.key;
                }
            }

            // The stored title keeps the untranslated key, while only the label uses this
            // localized text, falling back to the raw name when no translation exists.
            string text = Utility.LanguageString(keyName);
            if (text == null)
            {
                text = name;
            }
            // The code is checked only after the lookup and translation, so a null code still runs
            // them but leaves the settings untouched.
            if (code == null) return;
            // Codes beginning with 06 are rewritten to carry the button's own tag: for code 061AB
            // and tag 7, the first three characters 061 plus 7 plus 00 give 061700.
            if (code.StartsWith("06"))
            {
			    code = code.Substring(0, 3) + tag + "00";
            }
            // Tags map to slots as 1 left, 2 right, 3 wheel click, 6 key_5, 7 key_4 and 8 dpi_key;
            // any other tag, such as 4 or 5, falls to default and changes nothing.
            switch (tag)
            {
                case "1":
                    // Each case writes the same seven fields into its slot, then updates only that
                    // slot's label.
                    Config.Configs.Param.left.title = keyName;
                    Config.Configs.Param.left.code = code;

                    Config.Configs.Param.left.macro_id = macroId;
                    Config.Configs.Param.left.macro_loop_count = macroloopcount;
                    Config.Configs.Param.left.message = msg;

                    Config.Configs.Param.left.preset_id = presetid;
                    Config.Configs.Param.left.preset_txt = presettxt;
                    btn_left_title.Text = text;
                    break;
                case "2":
                    Config.Configs.Param.right.title = keyName;
                    Config.Configs.Param.right.code = code;

                    Config.Configs.Param.right.macro_id = macroId;
                    Config.Configs.Param.right.macro_loop_count = macroloopcount;
                    Config.Configs.Param.right.message = msg;

                    Config.Configs.Param.right.preset_id = presetid;
                    Config.Configs.Param.right.preset_txt = presettxt;
                    btn_right_title.Text = text;
                    break;
                case "3":
                    Config.Configs.Param.wheel_click.title = keyName;
                    Config.Configs.Param.wheel_click.code = code;

                    Config.Configs.Param.wheel_click.macro_id = macroId;
                    Config.Configs.Param.wheel_click.macro_loop_count = macroloopcount;
                    Config.Configs.Param.wheel_click.message = msg;

                    Config.Configs.Param.wheel_click.preset_id = presetid;
                    Config.Configs.Param.wheel_click.preset_txt = presettxt;
                    btn_wheel_click_title.Text = text;
                    break;
                case "6":
                    Config.Configs.Param.key_5.title = keyName;
                    Config.Configs.Param.key_5.code = code;

                    Config.Configs.Param.key_5.macro_id = macroId;
                    Config.Configs.Param.key_5.macro_loop_count = macroloopcount;
                    Config.Configs.Param.key_5.message = msg;

                    Config.Configs.Param.key_5.preset_id = presetid;
                    Config.Configs.Param.key_5.preset_txt = presettxt;
                    btn_key_5_title.Text = text;
                    break;
                case "7":
                    Config.Configs.Param.key_4.title = keyName;
                    Config.Configs.Param.key_4.code = code;

                    Config.Configs.Param.key_4.macro_id = macroId;
                    Config.Configs.Param.key_4.macro_loop_count = macroloopcount;
                    Config.Configs.Param.key_4.message = msg;

                    Config.Configs.Param.key_4.preset_id = presetid;
                    Config.Configs.Param.key_4.preset_txt = presettxt;
                    btn_key_4_title.Text = text;
                    break;
                case "8":
                    Config.Configs.Param.dpi_key.title = keyName;
                    Config.Configs.Param.dpi_key.code = code;

                    Config.Configs.Param.dpi_key.macro_id = macroId;
                    Config.Configs.Param.dpi_key.macro_loop_count = macroloopcount;
                    Config.Configs.Param.dpi_key.message = msg;

                    Config.Configs.Param.dpi_key.preset_id = presetid;
                    Config.Configs.Param.dpi_key.preset_txt = presettxt;
                    btn_dpi_key_title.Text = text;
                    break;
                default:
                    break;
            }
        }
    }
}
