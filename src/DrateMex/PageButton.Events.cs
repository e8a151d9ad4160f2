/*
 * Event handlers for a page where the user picks a button and binds an action to it. Hovering
 * tagged buttons recolours their text, and the button in button_select stays highlighted on mouse
 * leave. Clicking the tab control resets the mode radio buttons unless curMacroCode starts with
 * "10", and closes the tab view when the selected tab's Tag is "666". The run-program and open-URL
 * options pass the path or address to KeySet with codes "061000" and "063000".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using L8Driver;
using Microsoft.Win32;

namespace DrateMex
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : System.Windows.Controls.Page
    {
        // 鼠标移入（实现悬停效果）
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            // 移除之前的高亮
            if (button_select != null)
            {
                // The old highlight is cleared before the Tag check, so hovering an untagged
                // button removes the highlight without adding one.
                ChangeButtonSelect(button_select, false);
            }

            Button button = (Button)sender;
            if (button.Tag == null)
                return;
            // 设置当前选中
            ChangeButtonSelect(button, true);
        }

        // 鼠标移出（恢复原状，除非已是最终选中态）
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            Button button = (Button)sender;

            // 如果是最终选中的，不恢复
            if (button == button_select)
                return;

            if (button.Tag == null)
                return;
            // Untagged buttons were never highlighted on enter, so the check above leaves them
            // alone.
            ChangeButtonSelect(button, false);
        }

        // 点击选中
        private void TabControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops this MouseUp from bubbling to parent elements.
            e.Handled = true;
            var sel_tab = Tab_Default.SelectedItem as TabItem;
            if (button_select != null)
            {
                // Reset only happens when a button is selected and the current macro code does not
                // start with "10"; the count text goes back to "3".
                if (!curMacroCode.StartsWith("10"))
                {
                    radio_default.IsChecked = true;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    radio_count.IsChecked = false;
                    text_count.Text = "3";
                }
            }    
            if (sel_tab.Tag.ToString() == "666")
                tabviewClose();

        }

        /// <summary>
        /// isSelect defaults to true; true sets the blue highlight and false sets the light grey
        /// normal colour.
        /// </summary>
        private void ChangeButtonSelect(Button button, bool isSelect = true)
        {
            if (isSelect == true)
            {
                // 被选中后的高亮样式
                Color clr = Color.FromRgb(0x1e, 0x9c, 0xfe); // 30 156 254
                SolidColorBrush sb = new SolidColorBrush(clr);
                button.Foreground = sb;
            }
            else
            {
                // 取消高亮
                Color clr = Color.FromRgb(0xe6, 0xe6, 0xe6); // 230 230 230
                SolidColorBrush sb = new SolidColorBrush(clr);
                button.Foreground = sb;
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton curRadioButton = (RadioButton)sender;
            // The branch is chosen by comparing the radio's Content to the localized run-program
            // label; any other radio is treated as the URL option.
            if (curRadioButton.Content.ToString().Equals(Utility.LanguageString("button_run_program")))
            {
                text_exe.IsEnabled = true;
                button_exe.IsEnabled = true;
                text_url.IsEnabled = false;
                // KeySet is called only when a path is already entered, so switching modes with an
                // empty box binds nothing.
                if (text_exe.Text.Length > 0)
                    KeySet(Utility.LanguageString("button_run_program"), "061000", "", text_exe.Text, "", "", "");
            }
            else
            {
                text_exe.IsEnabled = false;
                button_exe.IsEnabled = false;
                text_url.IsEnabled = true;
                text_url.Focus();
                if (text_url.Text.Length > 0)
                    KeySet(Utility.LanguageString("button_open_url"), "063000", "", text_url.Text, "", "", "");
            }
        }

        private void text_url_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Rebinds on every edit, including when the text is cleared. While the box is disabled
            // the code is clearing it for another button or option, which must not become a URL.
            if (!text_url.IsEnabled) return;
            KeySet(Utility.LanguageString("button_open_url"), "063000", "", text_url.Text, "", "", "");
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Multiselect is on, but only FileName, the first selected file, is used below.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.Title = Utility.LanguageString("macro_select_file");
            openFileDialog.Filter = "可执行程序(*.exe)|*.exe";
            if (openFileDialog.ShowDialog() == true)
            {
                text_exe.Text = openFileDialog.FileName;
                // The chosen path is bound right away as a run-program action with code "061000".
                KeySet(Utility.LanguageString("button_run_program"), "061000", "", openFileDialog.FileName, "", "", "");
            }
        }
    }
}
