/*
 * Responds to a click on one of the page's key buttons. It records the clicked button as the
 * selection, passes the previously selected one to the mouse-leave handler, refreshes the macro,
 * preset and predefined-key lists, and selects the predefined key whose name matches the button's
 * caption. When that key is the custom entry, it reads the stored title, code, message and loop
 * count for the button's tag from Common.Config and opens the tab that matches the code's prefix.
 */
using HandyControl.Controls;
using L8Driver;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Resources;
using System.Runtime.Remoting.Channels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace EvsaTro
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The old selection must be captured before button_select is overwritten, or the
            // mouse-leave call below would receive the new button.
            Button previousButton = null;
            if (button_select != null) { previousButton = button_select; }
            button_select = (Button)sender;
            curMacroTitle = null;
            if (previousButton != null)
            {
                Button_MouseLeave(previousButton, null);
            }
            // The Tag must hold an integer string; int.Parse throws on anything else before any UI
            // state is changed.
            curSelectKeyTag = int.Parse(button_select.Tag.ToString());
            tabview.Visibility = Visibility.Visible;
            LoadMacroComboBox();
            LoadPresetComboBox();
            // Rebuilt on every click, so entries never accumulate. Keys named Left and Right are
            // skipped, and "DPI" is always appended last.
            listPredefine = new List<string>();
            foreach (PredefinedKey p in Common.JsonData.predefinedKeys)
            {
                if (p.name != "Left" && p.name != "Right")
                {
                    listPredefine.Add(Utility.LanguageString(p.name));
                }

            }
            listPredefine.Add("DPI");
            PredefinedKey predefinedKey = Common.JsonData.predefinedKeys.FirstOrDefault(p =>
            {
                // The button's Content must be a TextBlock or the cast throws. A caption equal to
                // the localized DPI label is looked up as the localized default name instead.
                string s = ((System.Windows.Controls.TextBlock)button_select.Content).Text;
                if (s == Utility.LanguageString("button_dpi")) s = Utility.LanguageString("button_default");
                return p.name == s;
            });
            // With no name match, the last predefined key is used; an empty predefinedKeys list
            // makes this index -1 and throws.
            if (predefinedKey == null) predefinedKey = Common.JsonData.predefinedKeys[Common.JsonData.predefinedKeys.Count - 1];
            list_box.SelectedItem = predefinedKey;
            list_box.ScrollIntoView(predefinedKey);
            // Cleared here so that only the macro branch below leaves a code in curMacroCode.
            curMacroCode = "";
            string cmd_macro = "";
            string cmdkey_macro = "";
            string program = "";
            string count = "";
            // Only the custom entry reads stored parameters; every other key goes to the final
            // else.
            if (predefinedKey.name == Utility.LanguageString("button_custom"))
            {
                // Tags 4 and 5, and a Tag that is not a string, match no case, so all four values
                // stay empty and the prefix checks fall through to the default tab.
                switch (button_select.Tag as string)
                {
                    case "1":
                        cmd_macro = Common.Config.Configs.Param.left.title;
                        cmdkey_macro = Common.Config.Configs.Param.left.code;
                        program = Common.Config.Configs.Param.left.message;
                        count = Common.Config.Configs.Param.left.macro_loop_count;
                        break;
                    case "2":
                        cmd_macro = Common.Config.Configs.Param.right.title;
                        cmdkey_macro = Common.Config.Configs.Param.right.code;
                        program = Common.Config.Configs.Param.right.message;
                        count = Common.Config.Configs.Param.right.macro_loop_count;
                        break;
                    case "3":
                        cmd_macro = Common.Config.Configs.Param.wheel_click.title;
                        cmdkey_macro = Common.Config.Configs.Param.wheel_click.code;
                        program = Common.Config.Configs.Param.wheel_click.message;
                        count = Common.Config.Configs.Param.wheel_click.macro_loop_count;
                        break;
                    case "6":
                        cmd_macro = Common.Config.Configs.Param.key_5.title;
                        cmdkey_macro = Common.Config.Configs.Param.key_5.code;
                        program = Common.Config.Configs.Param.key_5.message;
                        count = Common.Config.Configs.Param.key_5.macro_loop_count;
                        break;
                    case "7":
                        cmd_macro = Common.Config.Configs.Param.key_4.title;
                        cmdkey_macro = Common.Config.Configs.Param.key_4.code;
                        program = Common.Config.Configs.Param.key_4.message;
                        count = Common.Config.Configs.Param.key_4.macro_loop_count;
                        break;
                    case "8":
                        cmd_macro = Common.Config.Configs.Param.dpi_key.title;
                        cmdkey_macro = Common.Config.Configs.Param.dpi_key.code;
                        program = Common.Config.Configs.Param.dpi_key.message;
                        count = Common.Config.Configs.Param.dpi_key.macro_loop_count;
                        break;
                }
                // A code starting with "10" opens the macro tab (index 1) and restores the
                // loop-count radio buttons.
                if (cmdkey_macro.StartsWith("10"))
                {
                    curMacroCode = cmdkey_macro; InitTabStartup(); text_custom.Text = ""; Tab_Default.SelectedIndex = 1;
                    combo_Macros.SelectedItem = cmd_macro;
                    radio_default.IsChecked = false;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    radio_count.IsChecked = false;
                    // "3" is what the count box shows unless the stored count picks the counted
                    // option.
                    text_count.Text = "3";
                    // A missing loop count is treated as 0, the default mode.
                    if (count == "")
                    {
                        count = "0";
                    }
                    // 0 selects default, 10001 press, 10002 release; any other number, for example
                    // "5", checks radio_count and shows "5" in text_count. A non-numeric count
                    // throws.
                    switch (int.Parse(count))
                    {
                        case 0: radio_default.IsChecked = true; break;
                        case 10001: radio_press.IsChecked = true; break;
                        case 10002: radio_release.IsChecked = true; break;
                        default:
                            radio_count.IsChecked = true;
                            text_count.Text = count.ToString(); break;
                    }

                }
                else if (cmdkey_macro.StartsWith("062"))
                {
                    // Preset codes open tab 3 with the stored title selected in combo_Preset.
                    InitTabStartup(); Tab_Default.SelectedIndex = 3;
                    combo_Preset.SelectedItem = cmd_macro;
                }
                else if (cmdkey_macro.StartsWith("06"))
                {
                    // Tab 2 covers both launching a program and opening a URL; the stored title
                    // decides which one, and the stored message fills the enabled box.
                    Tab_Default.SelectedIndex = 2;
                    if (cmd_macro == Utility.LanguageString("button_run_program"))
                    {
                        radio_cmd.IsChecked = true;
                        text_exe.IsEnabled = true;
                        button_exe.IsEnabled = true;
                        text_exe.Text = program;
                        radio_url.IsChecked = false;
                        text_url.IsEnabled = false;
                        txtInit = true; //某些情况text_url也会检测,给予防止
                        text_url.Text = "";
                    }
                    else
                    {
                        // Any title other than the localized run-program text is shown as a URL.
                        radio_cmd.IsChecked = false;
                        text_exe.IsEnabled = false;
                        button_exe.IsEnabled = false;
                        text_exe.Text = "";
                        radio_url.IsChecked = true;
                        text_url.IsEnabled = true;
                        txtInit = false;//某些情况text_url也会检测
                        text_url.Text = program;
                    }
                }
                else { Tab_Default.SelectedIndex = 0; InitTabStartup(); MatchCustomKey(); }

            } else
            {
                // Non-custom keys open tab 0 with the custom panel collapsed.
                Tab_Default.SelectedIndex = 0;
                custom.Visibility = Visibility.Collapsed;
                InitTabStartup();
            }

        }
    }
}
