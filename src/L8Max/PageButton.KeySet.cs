/*
 * Assigns an action to the currently selected mouse button on the page. The button's Tag picks the
 * target slot in Config.Configs.Param, and that slot receives the code, title, macro, message and
 * preset fields. The title is looked up from the predefined keys by code and translated for the
 * on-screen label. Nothing is stored unless a button with a Tag is selected and the code is
 * non-null.
 */
using HandyControl.Controls;
using L8Driver;
using L8Max.Common;
using Microsoft.Win32;
using Newtonsoft.Json;
using Prism.Mvvm;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System;
using static L8Max.Common.Config;
using ColorPicker = HandyControl.Controls.ColorPicker;
using WinForm = System.Windows.Forms;
using WindowsGraphics = System.Windows.Media;
using DrawingGraphics = System.Drawing;
namespace L8Max
{
   public partial class PageButton : Page
    {
        /// <summary>
        /// Optional arguments default to empty strings, so a plain key assignment clears any macro,
        /// message or preset values left in the slot.
        /// </summary>
        private void KeySet(string name, string code, string macroId = "", string msg = "", string presetid = "", string presettxt = "", string macroloopcount = "")
        {
            // With no selection or no Tag there is no slot to write, so the method exits before
            // touching the config.
            if (button_select == null || button_select.Tag == null)
            {
                return;
            }

            var tag = button_select.Tag.ToString();
            Console.WriteLine($"KeySet: {tag} == {code}");
            var tKey = name;
            // Every entry is scanned without breaking, so if several share the code the last one's
            // key wins; with no match, tKey stays as the given name.
            foreach (var predefined in JsonData.predefinedKeys) {
                Console.WriteLine(predefined.code);
                if (predefined.code == code)
                {
                    tKey = predefined.key;
                }
            }
            // The translated text is only for the visible label; a null translation falls back to
            // the raw name passed in.
            var lKey = Utility.LanguageString(tKey);
            if (lKey == null)
            {
                lKey = name;
            }
            
            // A null code stops here, leaving the config and the label unchanged even though the
            // lookups above have already run.
            if(code == null)
            {
                return;
            }

            // Codes starting with "06" get the button tag put into them: "06A1234" on tag "8"
            // becomes "06A" + "8" + "00" = "06A800".
            if (code.StartsWith("06"))
            {
                code = code.Substring(0, 3) + tag + "00";
            }

            // Tags other than 1, 2, 3, 6, 7 and 8 match no case, so nothing is stored or shown.
            switch (tag)
            {
                case "1":
                    // The config keeps the untranslated key as the title, while the label below
                    // shows the translated text.
                    Config.Configs.Param.left.title = tKey;
                    Config.Configs.Param.left.code = code;
                    Config.Configs.Param.left.macro_id = macroId;
                    Config.Configs.Param.left.macro_loop_count = macroloopcount;
                    Config.Configs.Param.left.message = msg;
                    Config.Configs.Param.left.preset_id = presetid;
                    Config.Configs.Param.left.preset_txt = presettxt;
                    btn_left_title.Text = lKey;
                    break;
                case "2":
                    Config.Configs.Param.right.title = tKey;
                    Config.Configs.Param.right.code = code;
                    Config.Configs.Param.right.macro_id = macroId;
                    Config.Configs.Param.right.macro_loop_count = macroloopcount;
                    Config.Configs.Param.right.message = msg;
                    Config.Configs.Param.right.preset_id = presetid;
                    Config.Configs.Param.right.preset_txt = presettxt;
                    btn_right_title.Text = lKey;
                    break;
                case "3":
                    Config.Configs.Param.wheel_click.title = tKey;
                    Config.Configs.Param.wheel_click.code = code;
                    Config.Configs.Param.wheel_click.macro_id = macroId;
                    Config.Configs.Param.wheel_click.macro_loop_count = macroloopcount;
                    Config.Configs.Param.wheel_click.message = msg;
                    Config.Configs.Param.wheel_click.preset_id = presetid;
                    Config.Configs.Param.wheel_click.preset_txt = presettxt;
                    btn_wheel_click_title.Text = lKey;
                    break;
                // Tag "6" writes key_5 and tag "7" writes key_4, so the tag numbers don't follow
                // the slot names.
                case "6":
                    Config.Configs.Param.key_5.title = tKey;
                    Config.Configs.Param.key_5.code = code;
                    Config.Configs.Param.key_5.macro_id = macroId;
                    Config.Configs.Param.key_5.macro_loop_count = macroloopcount;
                    Config.Configs.Param.key_5.message = msg;
                    Config.Configs.Param.key_5.preset_id = presetid;
                    Config.Configs.Param.key_5.preset_txt = presettxt;
                    btn_key_5_title.Text = lKey;
                    break;
                case "7":
                    Config.Configs.Param.key_4.title = tKey;
                    Config.Configs.Param.key_4.code = code;
                    Config.Configs.Param.key_4.macro_id = macroId;
                    Config.Configs.Param.key_4.macro_loop_count = macroloopcount;
                    Config.Configs.Param.key_4.message = msg;
                    Config.Configs.Param.key_4.preset_id = presetid;
                    Config.Configs.Param.key_4.preset_txt = presettxt;
                    btn_key_4_title.Text = lKey;
                    break;
                case "8":
                    // Tag "8" goes to dpi_key, and its "06" code already carries "8" from the
                    // rewrite above.
                    Config.Configs.Param.dpi_key.title = tKey;
                    Config.Configs.Param.dpi_key.code = code;
                    Config.Configs.Param.dpi_key.macro_id = macroId;
                    Config.Configs.Param.dpi_key.macro_loop_count = macroloopcount;
                    Config.Configs.Param.dpi_key.message = msg;
                    Config.Configs.Param.dpi_key.preset_id = presetid;
                    Config.Configs.Param.dpi_key.preset_txt = presettxt;
                    btn_dpi_key_title.Text = lKey;
                    break;
            }
        }
    }
}
