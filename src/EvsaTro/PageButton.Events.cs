/*
 * Handles the page's button and input events for assigning a function to a key: hover
 * highlighting, resetting the mode radios when a tab is clicked, and storing run-program or
 * open-URL actions. Buttons with a Tag turn blue on hover and gray on leave, except the one held
 * in button_select. Each action path enables its own input box and passes the text with a fixed
 * code to KeySet. txtInit, shared by the radio and URL text handlers, blocks saving while it is
 * on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace EvsaTro
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        #region 按键功能
        /**
         * 选择按键的时候显示对应的区域 
         */
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            // Restores the gray color of the previous selection before highlighting the hovered
            // button; button_select itself is not changed here.
            if (button_select != null)
                ChangeButtonSelect(button_select, false);

            var button = sender as Button;
            // Buttons without a Tag never get highlighted.
            if (button.Tag == null) return;
            ChangeButtonSelect(button, true);
        }

        /* 取消选择按键时取消显示区域*/
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            var button = sender as Button;
            // The selected button keeps its highlight when the pointer leaves it.
            if (button == button_select) return;
            if (button.Tag == null) return;
            ChangeButtonSelect(button, false);
        }

        /* 改变选择的时候的状态 */
        private void TabControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Marks the mouse-up as handled so it does not bubble further up.
            e.Handled = true;
            var tabItem = Tab_Default.SelectedItem as TabItem;
            if (button_select != null)
            {
                // Unless the current macro code starts with "10", the mode radios go back to
                // default and the count box to 3.
                if (!curMacroCode.StartsWith("10"))
                {
                    radio_default.IsChecked = true;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    radio_count.IsChecked = false;
                    text_count.Text = "3";
                }
            }

            // A tab tagged "666" closes the tab view.
            if (tabItem.Tag.ToString() == "666")
            {
                tabviewClose();
            }
        }

        /* 选中的时候改变本来的颜色 */
        private void ChangeButtonSelect(Button button, bool isSelect = true)
        {
            if (isSelect)
            {
                // Blue marks a highlighted button; the light gray below is the normal color.
                var color = Color.FromRgb(30, 156, 254);
                var brush = new SolidColorBrush(color);
                button.Foreground = brush;

            }
            else
            {
                var color = Color.FromRgb(230, 230, 230);
                var brush = new SolidColorBrush(color);
                button.Foreground = brush;
            }

        }



        #endregion

        #region 禁用
        /* 独立功能禁用，添加事件 */
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            // Matches on the localized label, so the radio's Content must equal that string
            // exactly; any other radio takes the open-URL path.
            if (radioButton.Content.ToString().Equals(L8Driver.Utility.LanguageString("button_run_program")))
            {
                text_exe.IsEnabled = true;
                button_exe.IsEnabled = true;
                text_url.IsEnabled = false;
                // Saves only if a path is already present; otherwise saving waits for the browse
                // dialog.
                if (text_exe.Text.Length > 0)
                {
                    KeySet(L8Driver.Utility.LanguageString("button_run_program"), "061000", "", text_exe.Text, "", "", "");
                }
            }
            else
            {
                text_exe.IsEnabled = false;
                button_exe.IsEnabled = false;
                text_url.IsEnabled = true;
                // Turning txtInit off lets later edits in the URL box be saved.
                txtInit = false;
                text_url.Focus();
                if (text_url.Text.Length > 0)
                {
                    KeySet(L8Driver.Utility.LanguageString("button_open_url"), "063000", "", text_url.Text, "", "", "");
                }
            }
        }
        #endregion

        #region 独立功能
        /* 独立功能，动作序列与按键码的交互 */
        private void text_url_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Saves every edit, so the stored address follows the box text; a text set while txtInit
            // is on (the box being reset for another button) is not saved.
            if (txtInit) return;
            KeySet(L8Driver.Utility.LanguageString("button_open_url"), "063000", "", text_url.Text, "", "", "");
        }

        /* 打开浏览文件 */
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();

            // With multiple files chosen, FileName gives only the first, so only that one is
            // stored.
            openFileDialog.Multiselect = true;
            openFileDialog.Title = L8Driver.Utility.LanguageString("macro_select_file");
            openFileDialog.Filter = "可执行程序(*.exe)|*.exe";

            if (openFileDialog.ShowDialog() == true)
            {
                text_exe.Text = openFileDialog.FileName;
                KeySet(L8Driver.Utility.LanguageString("button_run_program"), "061000", "", openFileDialog.FileName, "", "", "");
            }
        }
        #endregion
    }
}
