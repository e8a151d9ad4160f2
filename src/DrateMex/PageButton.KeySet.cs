/*
 * Binds a chosen key code, macro, message or preset to the button slot currently selected on the
 * page. The slot is named by button_select.Tag; the display name is looked up from
 * JsonData.predefinedKeys by code and then localized. The unlocalized name and all given fields
 * are written into the matching Config.Configs.Param entry, and that slot's title text is
 * refreshed. Nothing changes until button_select has been set with a non-null Tag.
 */
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using L8Driver;
using DrateMex.Common;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DrateMex {
    public partial class PageButton : Page {
        private void KeySet(string name, string code, string macroId = "", string msg = "", string presetid = "", string presettxt = "", string macroloopcount = "") {
            // Without a selected slot there is nowhere to store the binding, so the call does
            // nothing.
            if (this.button_select == null || this.button_select.Tag == null) {
                return;
            }
            var select = this.button_select.Tag.ToString();

            Console.WriteLine("KeySet: " + select + " == " + code);

            // The caller's name is used unless a predefined key has the same code. The loop does
            // not break, so if several entries share a code, the last one wins.
            string keyName = name;
            foreach (var key in Common.JsonData.predefinedKeys) {
                Console.WriteLine(key.code);
                if (key.code == code) {
                    keyName = key.key;
                }
            }
            // The stored title keeps keyName, but the on-screen text is its localized form. If no
            // translation exists, the raw name passed in is shown instead.
            var text = Utility.LanguageString(keyName);
            if (text == null) {
                text = name;
            }

            // A null code exits here with config unchanged. This check comes after the lookup,
            // which only compared each entry against null.
            if (code == null) {
                return;
            }
            // For codes starting with "06", the first three characters are kept and the slot
            // number plus "00" is appended. For example, "0612345" for slot "3" becomes "061" +
            // "3" + "00" = "061300".
            if (code.StartsWith("06")) {
                code = code.Substring(0, 3) + select + "00";
            }

            // Only the Tag values 1, 2, 3, 6, 7 and 8 map to a slot: "6" maps to key_5 and "7" to
            // key_4. Any other Tag value leaves config and UI untouched.
            switch (select) {
                case "1":
                    // Each case overwrites every field of the slot, so omitted optional arguments
                    // clear earlier macro, message or preset values to empty strings.
                    Config.Configs.Param.left.title = keyName;
                    Config.Configs.Param.left.code = code;
                    Config.Configs.Param.left.macro_id = macroId;
                    Config.Configs.Param.left.macro_loop_count = macroloopcount;
                    Config.Configs.Param.left.message = msg;
                    Config.Configs.Param.left.preset_id = presetid;
                    Config.Configs.Param.left.preset_txt = presettxt;
                    this.btn_left_title.Text = text;
                    break;
                case "2":
                    Config.Configs.Param.right.title = keyName;
                    Config.Configs.Param.right.code = code;
                    Config.Configs.Param.right.macro_id = macroId;
                    Config.Configs.Param.right.macro_loop_count = macroloopcount;
                    Config.Configs.Param.right.message = msg;
                    Config.Configs.Param.right.preset_id = presetid;
                    Config.Configs.Param.right.preset_txt = presettxt;
                    this.btn_right_title.Text = text;
                    break;
                case "3":
                    Config.Configs.Param.wheel_click.title = keyName;
                    Config.Configs.Param.wheel_click.code = code;
                    Config.Configs.Param.wheel_click.macro_id = macroId;
                    Config.Configs.Param.wheel_click.macro_loop_count = macroloopcount;
                    Config.Configs.Param.wheel_click.message = msg;
                    Config.Configs.Param.wheel_click.preset_id = presetid;
                    Config.Configs.Param.wheel_click.preset_txt = presettxt;
                    this.btn_wheel_click_title.Text = text;
                    break;
                case "6":
                    Config.Configs.Param.key_5.title = keyName;
                    Config.Configs.Param.key_5.code = code;
                    Config.Configs.Param.key_5.macro_id = macroId;
                    Config.Configs.Param.key_5.macro_loop_count = macroloopcount;
                    Config.Configs.Param.key_5.message = msg;
                    Config.Configs.Param.key_5.preset_id = presetid;
                    Config.Configs.Param.key_5.preset_txt = presettxt;
                    this.btn_key_5_title.Text = text;
                    break;
                case "7":
                    Config.Configs.Param.key_4.title = keyName;
                    Config.Configs.Param.key_4.code = code;
                    Config.Configs.Param.key_4.macro_id = macroId;
                    Config.Configs.Param.key_4.macro_loop_count = macroloopcount;
                    Config.Configs.Param.key_4.message = msg;
                    Config.Configs.Param.key_4.preset_id = presetid;
                    Config.Configs.Param.key_4.preset_txt = presettxt;
                    this.btn_key_4_title.Text = text;
                    break;
                case "8":
                    Config.Configs.Param.dpi_key.title = keyName;
                    Config.Configs.Param.dpi_key.code = code;
                    Config.Configs.Param.dpi_key.macro_id = macroId;
                    Config.Configs.Param.dpi_key.macro_loop_count = macroloopcount;
                    Config.Configs.Param.dpi_key.message = msg;
                    Config.Configs.Param.dpi_key.preset_id = presetid;
                    Config.Configs.Param.dpi_key.preset_txt = presettxt;
                    this.btn_dpi_key_title.Text = text;
                    break;
            }
        }
    }
}
