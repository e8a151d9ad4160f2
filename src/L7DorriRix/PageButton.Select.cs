/*
 * Handles a click on one of the page's key buttons: it makes that button the current selection and
 * fills the editing tabs from the stored configuration. The clicked button's numeric Tag becomes
 * the current key index, the macro and preset combo boxes are reloaded, and the predefined-key
 * list is selected to match the button's caption. When that match is the custom entry, the stored
 * code for the key picks the tab by its leading digits and fills that tab's controls from the
 * saved title, message and loop count. Any other match opens the first tab and hides the custom
 * panel.
 */
using HandyControl.Controls;
using L7DorriRix.Common;
using L8Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using static System.Windows.Forms.LinkLabel;

namespace L7DorriRix
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : System.Windows.Controls.Page
    {
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The previous selection is kept so the mouse-leave handler can run on it after the
            // new button is stored; it is called with null event args.
            Button b = null;
            if (this.button_select != null)
            {
                b = this.button_select;
            }

            this.button_select = (Button)sender;
            this.curMacroTitle = null;
            if(b != null)
            {
                Button_MouseLeave(b, null);
            }

            // int.Parse throws if the Tag is missing or not an integer, so every button wired to
            // this handler needs a numeric Tag.
            this.curSelectKeyTag = int.Parse(this.button_select.Tag.ToString());
            this.tabview.Visibility = Visibility.Visible;

            this.LoadMacroComboBox();
            this.LoadPresetComboBox();

            // Rebuilt on every click from the predefined keys, leaving out the entries named
            // "Left" and "Right", translating the rest and appending a literal "DPI" entry.
            this.listPredefine = new List<string>() ;
            foreach (PredefinedKey pre in JsonData.predefinedKeys)
            {
                if(pre.name != "Left" && pre.name != "Right")
                {
                    this.listPredefine.Add(Utility.LanguageString(pre.name));
                }
            }

            this.listPredefine.Add("DPI");

            // Matches on the button's caption: a caption equal to the translated DPI label is
            // looked up under the translated default label instead.
            PredefinedKey predefinedKey = JsonData.predefinedKeys.FirstOrDefault(p => {
                
                var name = ((TextBlock)this.button_select.Content).Text;
                if (name == Utility.LanguageString("button_dpi"))
                {
                    name = Utility.LanguageString("button_default");
                }

                return p.name == name;
            }
            
            );
            // With no match, the last predefined key is used, so the code below always has a
            // non-null key.
            if(predefinedKey == null)
            {
                predefinedKey = JsonData.predefinedKeys[JsonData.predefinedKeys.Count - 1];
            }

            this.list_box.SelectedItem = predefinedKey;
            this.list_box.ScrollIntoView(predefinedKey);


            // Cleared here and set again only in the "10" branch, so other code types leave no
            // earlier macro code behind.
            this.curMacroCode = "";
            string code = "";
            string title = "";
            string message = "";
            string loop_count = "";
            if (predefinedKey.name == Utility.LanguageString("button_custom"))
            {
                // "as string" yields null for a non-string Tag, and Tags other than 1, 2, 3, 6, 7
                // and 8 also hit default; code then stays empty and reaches the final else branch.
                switch (this.button_select.Tag as string)
                {
                    case "1":
                        title = Config.Configs.Param.left.title;
                        code = Config.Configs.Param.left.code;
                        message = Config.Configs.Param.left.message;
                        loop_count = Config.Configs.Param.left.macro_loop_count;
                        break;
                    case "2":
                        title = Config.Configs.Param.right.title;
                        code = Config.Configs.Param.right.code;
                        message = Config.Configs.Param.right.message;
                        loop_count = Config.Configs.Param.right.macro_loop_count;
                        break;
                    case "3":
                        title = Config.Configs.Param.wheel_click.title;
                        code = Config.Configs.Param.wheel_click.code;
                        message = Config.Configs.Param.wheel_click.message;
                        loop_count = Config.Configs.Param.wheel_click.macro_loop_count;
                        break;
                    case "6":
                        title = Config.Configs.Param.key_5.title;
                        code = Config.Configs.Param.key_5.code;
                        message = Config.Configs.Param.key_5.message;
                        loop_count = Config.Configs.Param.key_5.macro_loop_count;
                        break;
                    case "7":
                        title = Config.Configs.Param.key_4.title;
                        code = Config.Configs.Param.key_4.code;
                        message = Config.Configs.Param.key_4.message;
                        loop_count = Config.Configs.Param.key_4.macro_loop_count;
                        break;
                    case "8":
                        title = Config.Configs.Param.dpi_key.title;
                        code = Config.Configs.Param.dpi_key.code;
                        message = Config.Configs.Param.dpi_key.message;
                        loop_count = Config.Configs.Param.dpi_key.macro_loop_count;
                        break;
                    default:
                        break;
                }

                // Prefixes are tested in order, so "062" has to come before "06": code "0621"
                // would otherwise open tab 2 instead of the preset tab 3.
                if (code.StartsWith("10"))
                {
                    this.curMacroCode = code;
                    this.InitTabStartup();
                    this.text_custom.Text = "";
                    this.Tab_Default.SelectedIndex = 1;
                    this.combo_Macros.SelectedItem = title;


                    
                    this.radio_default.IsChecked = false;
                    this.radio_release.IsChecked = false;
                    this.radio_press.IsChecked = false;
                    this.radio_count.IsChecked = false;

                    // Set to "3" before the switch so that only the count mode shows the stored
                    // count; the other modes leave 3 in the box.
                    this.text_count.Text = "3";
                    // An empty stored loop count is treated as 0, which selects the default radio;
                    // a non-numeric value would make int.Parse throw.
                    if (loop_count == "")
                    {
                        loop_count = "0";
                    }

                    // 10001 and 10002 select the press and release modes; any other value, for
                    // example 5, checks the count radio and writes "5" into the count box.
                    switch (int.Parse(loop_count))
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
                            this.text_count.Text = loop_count.ToString();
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
                    // The saved title decides the mode: the run-program title enables the
                    // executable controls and loads the message into them, and any other title
                    // enables the URL box and loads the message there.
                    if(title == Utility.LanguageString("button_run_program"))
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
                    // Codes with none of the known prefixes, including an empty code, open the
                    // first tab and are passed to MatchCustomKey.
                    this.Tab_Default.SelectedIndex = 0;
                    this.InitTabStartup();
                    this.MatchCustomKey();
                }
            }
            else
            {
                // Keys that are not custom collapse the custom panel and open the first tab.
                this.Tab_Default.SelectedIndex = 0;
                this.custom.Visibility = Visibility.Collapsed;
                this.InitTabStartup();
            }
        }
        
    }
}
