/*
 * Handles the events of a button-mapping page: hover highlighting of buttons, closing the tab
 * panel on a page click, and choosing whether a button runs a program or opens a URL, each choice
 * saved through KeySet. Hover and leave swap foreground colours but keep button_select
 * highlighted. A mouse-up on the page clears the selection state, while the tab control swallows
 * its own mouse-ups. The radio buttons switch which input is enabled, and the URL box and file
 * dialog save their values as they change.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using L8Driver;


namespace L8Air
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            // Un-highlight the current selection first, so a hovered button and the selected one
            // are not both blue.
            if (button_select != null)
            {
                ChangeButtonSelect(button_select, false);
            }
            Button b = (Button)sender;
            // Buttons without a Tag are left unhighlighted.
            if (b.Tag == null) return;
            ChangeButtonSelect(b);
        }
        //鼠标离开
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            Button b = (Button)sender;
            // Leaving the selected button keeps its highlight.
            if (b == button_select) return;
            if (b.Tag == null) return;
            ChangeButtonSelect(b, false);
        }


        /// <summary>
        /// A click elsewhere on the page hides tabview and resets selKey and curMacroTitle.
        /// </summary>
        private void Page_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (button_select != null)
            {
                ChangeButtonSelect(button_select, false);
            }
            tabview.Visibility = Visibility.Hidden;
            selKey = Key.None;
            curMacroTitle = null;
        }

        private void TabControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops it from bubbling up to Page_MouseUp, so clicks
            // inside the tab control do not close it.
            e.Handled = true;
        }

        
        private void ChangeButtonSelect(Button button, bool isSelect = true)
        {
            if (isSelect)button.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(30,156,254));
            else button.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(230, 230, 230));
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radio = (RadioButton)sender;
            // The option is recognised by its localised label, so the radio content must match the
            // Utility.LanguageString text exactly.
            if (radio.Content.ToString().Equals(Utility.LanguageString("button_run_program")))
            {
                text_exe.IsEnabled = true;
                button_exe.IsEnabled = true;
                text_url.IsEnabled = false;
                // An empty box is not saved here; the file dialog saves the value once a program
                // is chosen.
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
            // Every edit is saved at once, including one that empties the box. While the box is
            // disabled the code is clearing it for another button or option, which must not
            // become a URL.
            if (!text_url.IsEnabled) return;
            KeySet(Utility.LanguageString("button_open_url"), "063000", "", text_url.Text, "", "", "");
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            //执行程序
            OpenFileDialog fd = new OpenFileDialog();//使用系统文件选择框，选要执行的程序
            fd.Multiselect = true;
            fd.Title = Utility.LanguageString("macro_select_file");
            fd.Filter = "可执行程序(*.exe)|*.exe";
            if (fd.ShowDialog() == true)
            {   
                // The box is filled before saving so it shows the same path that KeySet stores.
                text_exe.Text = fd.FileName;
                KeySet(Utility.LanguageString("button_run_program"), "061000", "", fd.FileName, "", "", "");
            }
        }
    }
}
