/*
 * Binds an action to the mouse button currently selected on this page. The selected button's Tag
 * picks the slot, and the key code resolves a key name from the predefined key list. That name is
 * localized for display. The code, name, macro, message and preset values go into the matching
 * entry of the shared Common.Config.Configs.Param, and the button's title text is updated.
 * button_select must hold a tagged button before the call, or nothing happens.
 */
using HandyControl.Controls;
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using Button = System.Windows.Controls.Button;


namespace L7DorriRix
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {

        private void KeySet(string name, string code, string macroId = "", string msg = "", string presetid = "", string presettxt = "", string macroloopcount = "")
        {

            // With no selected button, or a button without a Tag, the method returns before
            // touching the config or the labels.
            if (button_select == null || button_select.Tag == null)
            {
                return;
            }
            string tag = button_select.Tag.ToString();

            Console.WriteLine("KeySet: " + tag + " == " + code);

            // _name starts as the caller's name and is replaced only when a predefined key has
            // exactly the same code.
            string _name = name;
            //按编码匹配键名
            foreach (L8Driver.PredefinedKey predefinedKey in Common.JsonData.predefinedKeys)
            {
                // Prints every predefined code on each call, because it runs before the
                // comparison.
                Console.WriteLine(predefinedKey.code);
                // The loop does not break, so if several predefined keys share a code, the last
                // one in the list wins.
                if (predefinedKey.code == code)
                {
                    _name = predefinedKey.key;
                }
            }

            string labelText = L8Driver.Utility.LanguageString(_name);
            // If no translation exists, the label falls back to the original name argument, not to
            // the matched key name in _name.
            if (labelText == null)
            {
                labelText = name;
            }
            // A null code ends the call here, after the name lookup, so no slot and no label
            // change.
            if (code == null)
            {
                return;
            }
            //滚轮按键
            if (code.StartsWith("06"))
            {
                // Wheel codes keep their first three characters and take the slot tag plus "00".
                // For example, code "0612345" on tag "3" becomes "061" + "3" + "00" = "061300".
                // Such codes must be at least three characters long for Substring to succeed.
                code = code.Substring(0, 3) + tag + "00";
            }
            // Tags map "1" to left, "2" to right, "3" to wheel_click, "6" to key_5, "7" to key_4
            // and "8" to dpi_key. Any other tag matches no case, so nothing is stored.
            switch (tag)
            {
                case "1":
                    // The config keeps the unlocalized key name as title, while the on-screen
                    // label shows the localized labelText.
                    Common.Config.Configs.Param.left.title = _name;
                    Common.Config.Configs.Param.left.code = code;
                    Common.Config.Configs.Param.left.macro_id = macroId;
                    Common.Config.Configs.Param.left.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.left.message = msg;
                    Common.Config.Configs.Param.left.preset_id = presetid;
                    Common.Config.Configs.Param.left.preset_txt = presettxt;
                    btn_left_title.Text = labelText;
                    break;
                case "2":
                    Common.Config.Configs.Param.right.title = _name;
                    Common.Config.Configs.Param.right.code = code;
                    Common.Config.Configs.Param.right.macro_id = macroId;
                    Common.Config.Configs.Param.right.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.right.message = msg;
                    Common.Config.Configs.Param.right.preset_id = presetid;
                    Common.Config.Configs.Param.right.preset_txt = presettxt;
                    btn_right_title.Text = labelText;
                    break;
                case "3":
                    Common.Config.Configs.Param.wheel_click.title = _name;
                    Common.Config.Configs.Param.wheel_click.code = code;
                    Common.Config.Configs.Param.wheel_click.macro_id = macroId;
                    Common.Config.Configs.Param.wheel_click.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.wheel_click.message = msg;
                    Common.Config.Configs.Param.wheel_click.preset_id = presetid;
                    Common.Config.Configs.Param.wheel_click.preset_txt = presettxt;
                    btn_wheel_click_title.Text = labelText;
                    break;
                case "6":
                    Common.Config.Configs.Param.key_5.title = _name;
                    Common.Config.Configs.Param.key_5.code = code;
                    Common.Config.Configs.Param.key_5.macro_id = macroId;
                    Common.Config.Configs.Param.key_5.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.key_5.message = msg;
                    Common.Config.Configs.Param.key_5.preset_id = presetid;
                    Common.Config.Configs.Param.key_5.preset_txt = presettxt;
                    btn_key_5_title.Text = labelText;
                    break;
                case "7":
                    Common.Config.Configs.Param.key_4.title = _name;
                    Common.Config.Configs.Param.key_4.code = code;
                    Common.Config.Configs.Param.key_4.macro_id = macroId;
                    Common.Config.Configs.Param.key_4.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.key_4.message = msg;
                    Common.Config.Configs.Param.key_4.preset_id = presetid;
                    Common.Config.Configs.Param.key_4.preset_txt = presettxt;
                    btn_key_4_title.Text = labelText;
                    break;
                case "8":
                    Common.Config.Configs.Param.dpi_key.title = _name;
                    Common.Config.Configs.Param.dpi_key.code = code;
                    Common.Config.Configs.Param.dpi_key.macro_id = macroId;
                    Common.Config.Configs.Param.dpi_key.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.dpi_key.message = msg;
                    Common.Config.Configs.Param.dpi_key.preset_id = presetid;
                    Common.Config.Configs.Param.dpi_key.preset_txt = presettxt;
                    btn_dpi_key_title.Text = labelText;
                    break;
            }
        }

    }
}
