/*
 * Handles the page's input events. Hovering recolors buttons that carry a Tag, switching between a
 * blue highlight and light gray through ChangeButtonSelect; button_select marks the button that
 * keeps its highlight when the pointer leaves. Choosing the run-program or open-URL option, typing
 * a URL, or picking an .exe each pass a localized action name, an action code and the text or path
 * to KeySet. A mouse-up on the tab control resets the press options unless the current macro code
 * begins with "10", and closes the tab view when the selected tab's Tag is "666".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using L8Driver;

namespace DrateMex3950
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            // Entering any button first drops the highlight from button_select, so only the
            // hovered button shows blue; button_select itself is not reassigned here.
            if (button_select != null)
                ChangeButtonSelect(button_select, false);
            Button mButton = (Button)sender;
            // Buttons without a Tag are never highlighted.
            if (mButton.Tag == null) return;
            ChangeButtonSelect(mButton);
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            Button mButton = (Button)sender;
            // The selected button keeps its highlight when the pointer leaves it.
            if (mButton == button_select)
                return;
            if (mButton.Tag == null)
                return;
            ChangeButtonSelect(mButton, false);
        }

        private void TabControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops the mouse-up from bubbling further up the element
            // tree.
            e.Handled = true;
            TabItem index_item = Tab_Default.SelectedItem as TabItem;
            //窗口切换或者选定指令时
            //重置选项
            if (button_select != null)
            {
                // Macro codes starting with "10" keep their chosen option; for any other code the
                // options fall back to the default radio with a count of 3.
                if (!curMacroCode.StartsWith("10"))
                {
                    radio_default.IsChecked = true;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    radio_count.IsChecked = false;
                    text_count.Text = "3";
                }
            }
            // Selecting the tab whose Tag is "666" closes the tab view and ends the handler.
            if (index_item.Tag.ToString() == "666")
            {
                tabviewClose();
                return;
            }
        }

        private void ChangeButtonSelect(Button button, bool isSelect = true)
        {
            if (isSelect)
            {
                Color mColor = new Color();
                mColor = Color.FromRgb(30, 156, 254);
                SolidColorBrush mSolidColorBrush = new SolidColorBrush(mColor);
                button.Foreground = mSolidColorBrush;
            }
            else
            {
                Color mColor = new Color();
                mColor = Color.FromRgb(230, 230, 230);
                SolidColorBrush mSolidColorBrush = new SolidColorBrush(mColor);
                button.Foreground = mSolidColorBrush;
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            // The option is identified by comparing the radio button's displayed text with the
            // localized string, so the label and the string must stay identical.
            if (radioButton.Content.ToString().Equals(Utility.LanguageString("button_run_program")))
            {
                text_exe.IsEnabled = true;
                button_exe.IsEnabled = true;
                text_url.IsEnabled = false;
                // The setting is written only when a path is already present; an empty box leaves
                // it unchanged until a file is chosen.
                if (text_exe.Text.Length > 0)
                    KeySet(Utility.LanguageString("button_run_program"), "061000", "", text_exe.Text);
            }
            else
            {
                text_exe.IsEnabled = false;
                button_exe.IsEnabled = false;
                text_url.IsEnabled = true;
                // Focus moves to the URL box so typing can start at once; an empty box writes
                // nothing until text_url_TextChanged fires.
                text_url.Focus();
                if (text_url.Text.Length > 0)
                    KeySet(Utility.LanguageString("button_open_url"), "063000", "", text_url.Text);
            }
        }

        private void text_url_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs on every keystroke, so an emptied box also rewrites the setting. While the box is
            // disabled the code is clearing it for another button or option, which must not become
            // a URL.
            if (!text_url.IsEnabled) return;
            KeySet(Utility.LanguageString("button_open_url"), "063000", "", text_url.Text);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Title = Utility.LanguageString("macro_select_file");
            dialog.Filter = "可执行程序(*.exe)|*.exe";

            // ShowDialog returns a nullable bool, so a cancel or null result leaves the text box
            // and setting untouched.
            if (dialog.ShowDialog() == true)
            {
                // Only FileName, the first selected file, is shown and stored.
                this.text_exe.Text = dialog.FileName;
                KeySet(Utility.LanguageString("button_run_program"), "061000", "", dialog.FileName);
            }
        }
    }
}
