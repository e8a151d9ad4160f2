/*
 * Handles a click on one of the page's button keys. It records the clicked button as the current
 * selection and reloads the macro and preset combo boxes. It then selects the matching predefined
 * function in list_box. When that function is the custom entry, the button's stored title, code,
 * message and loop count are read from Config.Configs.Param by the button's Tag. The code's prefix
 * then picks which Tab_Default tab is shown and how its controls are filled. button_select,
 * curSelectKeyTag and curMacroCode stay set on the page after the click.
 */
using L8Air.Common;
using L8Driver;
using Microsoft.SqlServer.Server;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;


namespace L8Air
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {

        // 按鍵區
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The previous selection is kept before button_select is overwritten, so it can still
            // be passed to the mouse-leave handler below.
            Button last_button = null;
            if (button_select != null)
            {
                last_button = button_select;
            }

            // 紀錄最後選的button是哪顆
            button_select = (Button)sender;

            // 名稱
            curMacroTitle = null;


            if (last_button != null)
            {
                // The leave handler is called directly with null event args, so it must not read
                // its RoutedEventArgs.
                Button_MouseLeave(last_button, null);
            }
            // int.Parse throws if a button's Tag is not numeric text.
            curSelectKeyTag = int.Parse(button_select.Tag.ToString());

            tabview.Visibility = Visibility.Visible;

            LoadMacroComboBox();
            LoadPresetComboBox();

            // predefine



            listPredefine = new List<string>();




            // Rebuilds the display list on every click from the localized names of the predefined
            // keys, skipping the entries named exactly "Left" and "Right".
            foreach (var item in JsonData.predefinedKeys)
            {
                // 名稱是用字串, 改動時需注意
                if (item.name != "Left" && item.name != "Right")
                {
                    listPredefine.Add(Utility.LanguageString(item.name));
                }
            }
            // "DPI" is appended literally rather than through LanguageString, so it stays the same
            // in every language.
            listPredefine.Add("DPI");






            // Matches the button's displayed text against each predefined key name. A button
            // showing the localized "button_dpi" text is looked up under the localized
            // "button_default" name instead.
            var selectButton = JsonData.predefinedKeys.FirstOrDefault(p =>
            {
                string name = ((TextBlock)button_select.Content).Text;

                if (name == Utility.LanguageString("button_dpi"))
                {
                    name = Utility.LanguageString("button_default");
                }

                return p.name == name;
            });






            // 如果找不到, 則表示為自訂
            if (selectButton == null)
            {
                // Relies on the custom entry being the last item of predefinedKeys; an empty list
                // would make this index -1 and throw.
                selectButton = JsonData.predefinedKeys[JsonData.predefinedKeys.Count - 1];
            }
            // 選中
            this.list_box.SelectedItem = selectButton;
            this.list_box.ScrollIntoView(selectButton);
            // Cleared here so that only the macro branch below leaves a macro code set.
            curMacroCode = "";

            string message = "";
            string title = "";
            string code = "";
            string loopCount = "";

            // 如果選的是自訂
            if (selectButton.name == Utility.LanguageString("button_custom"))
            {
                // A tag with no case here, or a non-string tag, leaves code empty, so the
                // final else branch treats it as a standard key.
                switch (button_select.Tag as string)
                {
                    case "1":
                        title = Config.Configs.Param.left.title;
                        code = Config.Configs.Param.left.code;
                        message = Config.Configs.Param.left.message;
                        loopCount = Config.Configs.Param.left.macro_loop_count;
                        break;
                    case "2":
                        title = Config.Configs.Param.right.title;
                        code = Config.Configs.Param.right.code;
                        message = Config.Configs.Param.right.message;
                        loopCount = Config.Configs.Param.right.macro_loop_count;
                        break;
                    case "3":
                        title = Config.Configs.Param.wheel_click.title;
                        code = Config.Configs.Param.wheel_click.code;
                        message = Config.Configs.Param.wheel_click.message;
                        loopCount = Config.Configs.Param.wheel_click.macro_loop_count;
                        break;
                    case "6":
                        title = Config.Configs.Param.key_5.title;
                        code = Config.Configs.Param.key_5.code;
                        message = Config.Configs.Param.key_5.message;
                        loopCount = Config.Configs.Param.key_5.macro_loop_count;
                        break;
                    case "7":
                        title = Config.Configs.Param.key_4.title;
                        code = Config.Configs.Param.key_4.code;
                        message = Config.Configs.Param.key_4.message;
                        loopCount = Config.Configs.Param.key_4.macro_loop_count;
                        break;
                    case "8":
                        title = Config.Configs.Param.dpi_key.title;
                        code = Config.Configs.Param.dpi_key.code;
                        message = Config.Configs.Param.dpi_key.message;
                        loopCount = Config.Configs.Param.dpi_key.macro_loop_count;
                        break;
                }


                // The prefix decides the tab. For example, "10…" opens the macro tab (1), "062…"
                // the preset tab (3), any other "06…" the program/URL tab (2), and everything
                // else, including an empty code, the key tab (0).
                if (code.StartsWith("10"))
                {
                    // 巨集
                    curMacroCode = code;


                    // 初始化左右鍵tab避免異常
                    this.InitTabStartup();

                    text_custom.Text = "";
                    Tab_Default.SelectedIndex = 1;
                    combo_Macros.SelectedItem = title;
                    radio_default.IsChecked = false;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    radio_count.IsChecked = false;
                    // Resets the count box to 3, so a count loop only shows another number when
                    // loopCount supplies one.
                    text_count.Text = "3";

                    // An empty loop count is treated as 0, so the default radio is checked instead
                    // of int.Parse failing on "".
                    if (loopCount == "")
                    {
                        loopCount = "0";
                    }

                    // 10001 and 10002 are mode markers, not repeat counts. For example, loopCount
                    // "5" lands in default, checks radio_count and puts "5" in text_count, while
                    // "abc" would make int.Parse throw.
                    switch (int.Parse(loopCount))
                    {
                        case 0:
                            radio_default.IsChecked = true;
                            break;
                        case 10001:
                            radio_press.IsChecked = true;
                            break;
                        case 10002:
                            radio_release.IsChecked = true;
                            break;
                        default:
                            radio_count.IsChecked = true;
                            text_count.Text = loopCount;
                            break;
                    }
                }
                else if (code.StartsWith("062"))
                {
                    // 如果是這個, 則表示選的是slot
                    // 初始化左右鍵tab避免異常
                    this.InitTabStartup();
                    // The "062" test must stay ahead of the plain "06" test, since every "062"
                    // code also starts with "06" and would otherwise open the program/URL tab.
                    Tab_Default.SelectedIndex = 3;
                    combo_Preset.SelectedItem = title;
                }
                else if (code.StartsWith("06"))
                {
                    Tab_Default.SelectedIndex = 2;
                    // The stored title chooses between run-program mode, which puts message in the
                    // exe box, and URL mode, which puts message in the URL box. The other box is
                    // cleared and disabled.
                    if (title == Utility.LanguageString("button_run_program"))
                    {
                        radio_cmd.IsChecked = true;
                        text_exe.IsEnabled = true;
                        button_exe.IsEnabled = true;
                        text_exe.Text = message;
                        radio_url.IsChecked = false;
                        text_url.IsEnabled = false;
                        // txtInit is set true only in the run-program branch and false in the URL
                        // branch.
                        txtInit = true;
                        text_url.Text = "";
                    }
                    else
                    {
                        radio_cmd.IsChecked = false;
                        text_exe.IsEnabled = false;
                        button_exe.IsEnabled = false;
                        text_exe.Text = "";
                        radio_url.IsChecked = true;
                        text_url.IsEnabled = true;
                        txtInit = false;
                        text_url.Text = message;
                    }
                }
                else
                {
                    // A custom button whose code has none of the known prefixes falls back to the
                    // key tab, where MatchCustomKey fills the controls after InitTabStartup resets
                    // them.
                    Tab_Default.SelectedIndex = 0;
                    this.InitTabStartup();
                    this.MatchCustomKey();
                }
            }
            else
            {
                Tab_Default.SelectedIndex = 0;
                // For a predefined function the custom panel is hidden and only the key tab is
                // reset.
                custom.Visibility = Visibility.Collapsed;

                this.InitTabStartup();


            }


        }
    }
}
