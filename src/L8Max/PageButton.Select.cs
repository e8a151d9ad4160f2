/*
 * Handles a click on one of the page's key buttons by marking it as the selected button, reloading
 * the macro and preset combo boxes and rebuilding the list of predefined function names. It then
 * highlights the predefined key that matches the button's caption in list_box. When that key is
 * the custom entry, it reads the button's stored title, code, message and loop count from the
 * configuration. The code's prefix picks the Tab_Default tab to show (macro, preset, program or
 * URL, or the custom-key tab) and how that tab's controls are filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace L8Max
{
    public partial class PageButton : Page
    {
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The previous selection is kept so it can be given its non-hover look once the new
            // button has replaced it in button_select.
            Button previousButton = null;
            if (button_select != null)
            {
                previousButton = this.button_select;
            }
            button_select = (Button)sender;
            this.curMacroTitle = null;
            if (previousButton != null)
            {
                // Passing null as the event args works only as long as Button_MouseLeave does not
                // read them.
                Button_MouseLeave(previousButton, null);
            }
            // The tag is parsed as an integer, so a non-numeric tag throws here before any tab is
            // shown.
            this.curSelectKeyTag = int.Parse(this.button_select.Tag.ToString());
            this.tabview.Visibility = Visibility.Visible;
            TextBlock textBlock = (TextBlock)this.button_select.Content;
            this.LoadMacroComboBox();
            this.LoadPresetComboBox();
            this.listPredefine = new List<string>();
            // Names are localized before they are stored, and the entries named "Left" and "Right"
            // are skipped; "DPI" is appended after the loop as the last item.
            foreach (L8Driver.PredefinedKey predefinedKey in L8Max.Common.JsonData.predefinedKeys)
            {
                if (!(predefinedKey.name == "Left") && !(predefinedKey.name == "Right"))
                {
                    this.listPredefine.Add(L8Driver.Utility.LanguageString(predefinedKey.name));
                }
            }
            this.listPredefine.Add("DPI");
            // The caption is compared with predefined key names, except that a caption equal to
            // the localized "button_dpi" is looked up as the localized "button_default".
            L8Driver.PredefinedKey selectedKey = L8Max.Common.JsonData.predefinedKeys.FirstOrDefault((L8Driver.PredefinedKey p) => p.name == ((textBlock.Text == L8Driver.Utility.LanguageString("button_dpi")) ? L8Driver.Utility.LanguageString("button_default") : textBlock.Text));
            if (selectedKey == null)
            {
                // With no match, the last predefined key is used, so the list always has a
                // selection (this throws if predefinedKeys is empty).
                selectedKey = L8Max.Common.JsonData.predefinedKeys[L8Max.Common.JsonData.predefinedKeys.Count - 1];
            }
            this.list_box.SelectedItem = selectedKey;
            this.list_box.ScrollIntoView(selectedKey);

            // Cleared on every click so that only the macro branch below leaves a macro code in
            // place.
            this.curMacroCode = "";
            string code = "";
            string message = "";
            string title = "";
            string loopCount = "";
            // Only the custom entry reads stored settings; every other key goes straight to the
            // final else.
            if (selectedKey.name == L8Driver.Utility.LanguageString("button_custom"))
            {
                // Only tags 1, 2, 3, 6, 7 and 8 map to stored entries; any other tag, or a tag
                // that is not a string, leaves all four values empty, so the code falls through to
                // the custom-key tab.
                string tag = this.button_select.Tag as string;
                if (tag != null)
                {
                    if (tag == "1")
                    {
                        title = (string)L8Max.Common.Config.Configs.Param.left.title;
                        code = (string)L8Max.Common.Config.Configs.Param.left.code;
                        message = (string)L8Max.Common.Config.Configs.Param.left.message;
                        loopCount = (string)L8Max.Common.Config.Configs.Param.left.macro_loop_count;
                    }
                    else if (tag == "2")
                    {
                        title = (string)L8Max.Common.Config.Configs.Param.right.title;
                        code = (string)L8Max.Common.Config.Configs.Param.right.code;
                        message = (string)L8Max.Common.Config.Configs.Param.right.message;
                        loopCount = (string)L8Max.Common.Config.Configs.Param.right.macro_loop_count;
                    }
                    else if (tag == "3")
                    {
                        title = (string)L8Max.Common.Config.Configs.Param.wheel_click.title;
                        code = (string)L8Max.Common.Config.Configs.Param.wheel_click.code;
                        message = (string)L8Max.Common.Config.Configs.Param.wheel_click.message;
                        loopCount = (string)L8Max.Common.Config.Configs.Param.wheel_click.macro_loop_count;
                    }
                    else if (tag == "6")
                    {
                        title = (string)L8Max.Common.Config.Configs.Param.key_5.title;
                        code = (string)L8Max.Common.Config.Configs.Param.key_5.code;
                        message = (string)L8Max.Common.Config.Configs.Param.key_5.message;
                        loopCount = (string)L8Max.Common.Config.Configs.Param.key_5.macro_loop_count;
                    }
                    else if (tag == "7")
                    {
                        title = (string)L8Max.Common.Config.Configs.Param.key_4.title;
                        code = (string)L8Max.Common.Config.Configs.Param.key_4.code;
                        message = (string)L8Max.Common.Config.Configs.Param.key_4.message;
                        loopCount = (string)L8Max.Common.Config.Configs.Param.key_4.macro_loop_count;
                    }
                    else if (tag == "8")
                    {
                        title = (string)L8Max.Common.Config.Configs.Param.dpi_key.title;
                        code = (string)L8Max.Common.Config.Configs.Param.dpi_key.code;
                        message = (string)L8Max.Common.Config.Configs.Param.dpi_key.message;
                        loopCount = (string)L8Max.Common.Config.Configs.Param.dpi_key.macro_loop_count;
                    }
                }
                // A "10" prefix marks a stored macro, shown on tab 1 with its title selected in
                // combo_Macros.
                if (code.StartsWith("10"))
                {
                    this.curMacroCode = code;
                    this.InitTabStartup();
                    this.text_custom.Text = "";
                    this.Tab_Default.SelectedIndex = 1;
                    this.combo_Macros.SelectedItem = title;
                    // All four loop-mode radios are cleared, and the count text is reset to 3, so
                    // that exactly one mode is set by the switch and modes other than a count
                    // still show 3.
                    this.radio_default.IsChecked = false;
                    this.radio_release.IsChecked = false;
                    this.radio_press.IsChecked = false;
                    this.radio_count.IsChecked = false;
                    this.text_count.Text = "3";
                    // An empty loop count is read as 0, the default mode; other non-numeric text
                    // would make int.Parse throw.
                    if (loopCount == "")
                    {
                        loopCount = "0";
                    }
                    // 10001 and 10002 are the press and release modes; any other value is shown as
                    // a repeat count, for example "5" checks radio_count and shows 5.
                    switch (int.Parse(loopCount))
                    {
                        case 0:
                            this.radio_default.IsChecked = true;
                            break;
                        case 10001:
                            this.radio_press.IsChecked = true;
                            break;
                        case 10002:
                            this.radio_release.IsChecked = true;
                            break;
                        default:
                            this.radio_count.IsChecked = true;
                            this.text_count.Text = loopCount.ToString();
                            break;
                    }
                }
                else if (code.StartsWith("062"))
                {
                    this.InitTabStartup();
                    this.Tab_Default.SelectedIndex = 3;
                    this.combo_Preset.SelectedItem = title;
                }
                else if (code.StartsWith("06"))
                {
                    this.Tab_Default.SelectedIndex = 2;
                    // The stored title tells a program launch from a URL; in either case the
                    // message holds the path or address, and only the matching text box is enabled
                    // and filled.
                    if (title == L8Driver.Utility.LanguageString("button_run_program"))
                    {
                        this.radio_cmd.IsChecked = true;
                        this.text_exe.IsEnabled = true;
                        this.button_exe.IsEnabled = true;
                        this.text_exe.Text = message;
                        this.radio_url.IsChecked = false;
                        this.text_url.IsEnabled = false;
                        this.txtInit = true;
                        this.text_url.Text = "";
                    }
                    else
                    {
                        this.radio_cmd.IsChecked = false;
                        this.text_exe.IsEnabled = false;
                        this.button_exe.IsEnabled = false;
                        this.text_exe.Text = "";
                        this.radio_url.IsChecked = true;
                        this.text_url.IsEnabled = true;
                        this.txtInit = false;
                        this.text_url.Text = message;
                    }
                }
                else
                {
                    // Any other code, including the empty string, opens tab 0, and MatchCustomKey
                    // runs after the tab has been reset.
                    this.Tab_Default.SelectedIndex = 0;
                    this.InitTabStartup();
                    this.MatchCustomKey();
                }
            }
            else
            {
                this.Tab_Default.SelectedIndex = 0;
                // Non-custom keys hide the custom panel and show tab 0 with nothing loaded from
                // the configuration.
                this.custom.Visibility = Visibility.Collapsed;
                this.InitTabStartup();
            }
        }
    }
}
