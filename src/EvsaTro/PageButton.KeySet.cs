/*
 * Assigns an action to the mouse button currently selected on the button page. KeySet takes the
 * button id from the selected control's Tag and resolves a title by looking the code up in the
 * predefined key table. It then rewrites codes that start with "06" to embed the button id.
 * Finally it writes the code, macro, message and preset fields into the matching entry of the
 * shared Common.Config.Configs.Param and shows the localized title on that button's label.
 */
using EvsaTro.Common;
using L8Driver;
using System;
using System.Windows;
using System.Windows.Controls;
using HandyControl.Controls;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.CSharp.RuntimeBinder;
using Binders = Microsoft.CSharp.RuntimeBinder.Binder;
using System.Runtime.CompilerServices;
using System.CodeDom;

namespace EvsaTro
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : System.Windows.Controls.Page
    {
        #region Key设置
        /// <summary>
        /// Every optional argument defaults to an empty string and is always written, so a call
        /// that passes only a name and a code clears any earlier macro, message or preset on that
        /// button.
        /// </summary>
        private void KeySet(string name,string code,string macroId = "",string msg = "",string presetid="", string presettxt = "",string macroloopcount = "")
        {
            // Without a selected button that carries a Tag there is no target entry, so the call
            // does nothing.
            if (button_select == null || button_select.Tag == null)
                return;
            string btnId = button_select.Tag.ToString();

            Console.WriteLine("KeySet: " + btnId + " == " + code);


            string title = name;
            //如果能在预设Code表中找到则使用相应的Key
            foreach (PredefinedKey key in Common.JsonData.predefinedKeys)
            {
                Console.WriteLine(key.code);
                // The loop never breaks, so if several predefined entries share a code, the last
                // match sets the title. With no match the title stays as the passed name.
                if(key.code == code)
                {
                    title = key.key;
                }
            }

            // Only the label shows the localized text; the config stores the unlocalized title. If
            // no translation is found, the label falls back to the passed name rather than to the
            // looked-up key.
            string localizedTitle = Utility.LanguageString(title);
            if (localizedTitle == null)
                localizedTitle = name;

            // This check runs after the lookup, so a null code still goes through the loop but
            // leaves the config and the UI untouched.
            if (code == null) return;

            // The code keeps its first three characters, then gets the button id and "00"
            // appended. For example, "06A15" on button "3" becomes "06A300". Such a code must be
            // at least three characters long.
            if (code.StartsWith("06"))
                code = code.Substring(0, 3) + btnId + "00";

            // Only ids 1, 2, 3, 6, 7 and 8 are handled, mapping to left, right, wheel click,
            // key_5, key_4 and dpi_key. Any other id changes nothing.
            switch (btnId)
            {
                case "1":
                    Common.Config.Configs.Param.left.title = title;
                    Common.Config.Configs.Param.left.code = code;
                    Common.Config.Configs.Param.left.macro_id = macroId;
                    Common.Config.Configs.Param.left.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.left.message = msg;
                    Common.Config.Configs.Param.left.preset_id = presetid;
                    Common.Config.Configs.Param.left.preset_txt = presettxt;
                    btn_left_title.Text = localizedTitle;
                    break;
                case "2":
                    Common.Config.Configs.Param.right.title = title;
                    Common.Config.Configs.Param.right.code = code;
                    Common.Config.Configs.Param.right.macro_id = macroId;
                    Common.Config.Configs.Param.right.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.right.message = msg;
                    Common.Config.Configs.Param.right.preset_id = presetid;
                    Common.Config.Configs.Param.right.preset_txt = presettxt;
                    btn_right_title.Text = localizedTitle;
                    break;
                case "3":
                    Common.Config.Configs.Param.wheel_click.title = title;
                    Common.Config.Configs.Param.wheel_click.code = code;
                    Common.Config.Configs.Param.wheel_click.macro_id = macroId;
                    Common.Config.Configs.Param.wheel_click.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.wheel_click.message = msg;
                    Common.Config.Configs.Param.wheel_click.preset_id = presetid;
                    Common.Config.Configs.Param.wheel_click.preset_txt = presettxt;
                    btn_wheel_click_title.Text = localizedTitle;
                    break;
                // Id "6" feeds key_5 and id "7" feeds key_4, so ids and key numbers run in
                // opposite order here.
                case "6":
                    Common.Config.Configs.Param.key_5.title = title;
                    Common.Config.Configs.Param.key_5.code = code;
                    Common.Config.Configs.Param.key_5.macro_id = macroId;
                    Common.Config.Configs.Param.key_5.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.key_5.message = msg;
                    Common.Config.Configs.Param.key_5.preset_id = presetid;
                    Common.Config.Configs.Param.key_5.preset_txt = presettxt;
                    btn_key_5_title.Text = localizedTitle;
                    break;
                case "7":
                    Common.Config.Configs.Param.key_4.title = title;
                    Common.Config.Configs.Param.key_4.code = code;
                    Common.Config.Configs.Param.key_4.macro_id = macroId;
                    Common.Config.Configs.Param.key_4.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.key_4.message = msg;
                    Common.Config.Configs.Param.key_4.preset_id = presetid;
                    Common.Config.Configs.Param.key_4.preset_txt = presettxt;
                    btn_key_4_title.Text = localizedTitle;
                    break;
                case "8":
                    Common.Config.Configs.Param.dpi_key.title = title;
                    Common.Config.Configs.Param.dpi_key.code = code;
                    Common.Config.Configs.Param.dpi_key.macro_id = macroId;
                    Common.Config.Configs.Param.dpi_key.macro_loop_count = macroloopcount;
                    Common.Config.Configs.Param.dpi_key.message = msg;
                    Common.Config.Configs.Param.dpi_key.preset_id = presetid;
                    Common.Config.Configs.Param.dpi_key.preset_txt = presettxt;
                    btn_dpi_key_title.Text = localizedTitle;
                    break;
            }
        }
        #endregion
    }
}
