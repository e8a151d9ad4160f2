/*
 * Handles mouse and input events on the button-mapping page: hover highlighting of buttons,
 * resetting options when the tab control is clicked, and binding a selected button to either
 * running a program or opening a URL. Hover and selection share the button_select field: entering
 * a button first dims whichever one is selected, and leaving a button never dims the selected one.
 * Binding goes through KeySet with code "061000" for a program path and "063000" for a URL. The
 * radio handler, the two text boxes and the file dialog all make that call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using L8Driver;
using L8Driver.Common;
using Microsoft.Win32;

namespace L7DorriRix
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton:Page
    {
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            // Dimming the selected button first keeps at most one button highlighted while
            // hovering; it stays dimmed even when the hovered button has no Tag.
            if (button_select != null)
            {
                ChangeButtonSelect(button_select, false);
            }

            Button b = (Button)sender;

            if (b.Tag == null)
            {
                //取消鼠标改变背景颜色
                return;
            }
            ChangeButtonSelect(b, true);

        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {

            Button b = (Button)sender;
            // Leaving the selected button keeps its highlight. Untagged buttons were never
            // highlighted, so they are skipped too.
            if (b == button_select)
            {
                //取消鼠标改变背景颜色
                return;

            }
            if (b.Tag == null)
            {
                //取消鼠标改变背景颜色
                return;

            }

            ChangeButtonSelect(b, false);
        }

        private void TabControl_MouseUp(object sender, MouseButtonEventArgs e)
        {

            // Marked handled so the mouse-up does not bubble on to parent elements.
            e.Handled = true;

            TabItem item = Tab_Default.SelectedItem as TabItem;
            if (button_select != null)
            {
                // Macro codes starting with "10" keep their chosen mode; any other code resets the
                // option radios to default and the repeat count to 3.
                if (!curMacroCode.StartsWith("10"))
                {
                    radio_default.IsChecked = true;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    radio_count.IsChecked = false;
                    text_count.Text = "3";
                }
            }

            // A tab whose Tag is "666" closes the tab view instead of acting as a page.
            if (item.Tag.ToString() == "666")
            {
                tabviewClose();
            }


        }

        private void ChangeButtonSelect(Button button, bool isSelect = true)
        {
            // Hovered or selected buttons get a blue foreground (30, 156, 254); all others get
            // light gray (230, 230, 230).
            if (isSelect)
            {
                Color color = Color.FromRgb(30, 156, 254);

                SolidColorBrush scb = new SolidColorBrush(color);
                //设置这个控件的颜色
                button.Foreground = scb;
            }
            else
            {
                Color color = Color.FromRgb(230, 230, 230);

                SolidColorBrush scb = new SolidColorBrush(color);
                //设置这个控件的颜色
                button.Foreground = scb;
            }
        }
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radio = (RadioButton)sender;
            // The mode is chosen by comparing the radio's displayed text with the localized
            // program label, so any other radio is treated as the URL option.
            if (radio.Content.ToString().Equals(Utility.LanguageString("button_run_program")))
            {
                text_exe.IsEnabled = true;
                button_exe.IsEnabled = true;
                text_url.IsEnabled = false;
                // Binding happens only when the box already has text; empty text leaves the
                // current binding in place.
                if (text_exe.Text.Length > 0)
                {
                    KeySet(Utility.LanguageString("button_run_program"), "061000", "", text_exe.Text, "", "", "");
                }

            }
            else
            {
                text_exe.IsEnabled = false;
                button_exe.IsEnabled = false;
                text_url.IsEnabled = true;
                text_url.Focus();

                if (text_url.Text.Length > 0)
                {
                    KeySet(Utility.LanguageString("button_open_url"), "063000", "", text_url.Text, "", "", "");
                }

            }
        }

        private void text_url_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Rebinds on every keystroke, even when the text is empty, unlike the radio handler,
            // which skips empty text. While the box is disabled the code is clearing it for another
            // button or option, which must not become a URL.
            if (!text_url.IsEnabled) return;
            KeySet(Utility.LanguageString("button_open_url"), "063000", "", text_url.Text, "", "", "");
        }

        private void text_exe_TextChanged(object sender, TextChangedEventArgs e)
        {
            // As text_url_TextChanged; the text the box is built with comes before any button is selected.
            if (!text_exe.IsEnabled || button_select == null) return;
            KeySet(Utility.LanguageString("button_run_program"), "061000", "", text_exe.Text, "", "", "");
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

            // Multiselect is allowed, but FileName returns only the first chosen file.
            Microsoft.Win32.OpenFileDialog Ofd = new Microsoft.Win32.OpenFileDialog();
            Ofd.Multiselect = true;
            Ofd.Title = Utility.LanguageString("macro_select_file");
            Ofd.Filter = "可执行程序(*.exe)|*.exe";
            if (Ofd.ShowDialog() == true)
            {
                // Setting the text also raises text_exe_TextChanged, which binds the same path
                // when the box is enabled and a button is selected, before the explicit KeySet
                // below.
                text_exe.Text = Ofd.FileName;
                KeySet(Utility.LanguageString("button_run_program"), "061000", "", Ofd.FileName, "", "", "");

            }
        }
    }
}
