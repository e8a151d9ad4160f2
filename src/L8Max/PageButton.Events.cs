/*
 * Manages hover highlighting of the page's buttons, closing the tab view when the page is clicked,
 * and the choice between running a program and opening a URL. Mouse handlers share button_select
 * so the selected button keeps its highlight. Clicking the page outside the tab control hides
 * tabview and clears selKey and curMacroTitle. The radio buttons, the URL text box and the file
 * dialog each save the chosen path or URL through KeySet, with a label and a code string for each
 * option.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using L8Driver;
using Application = System.Windows.Application;

namespace L8Max
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            // Any highlight on the selected button is cleared first, so only the hovered button is
            // coloured; buttons without a Tag are never highlighted.
            if(button_select != null)
            ChangeButtonSelect(button_select, false);

            Button button = (Button)sender;
            if (button.Tag == null) return;

            ChangeButtonSelect(button);
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            Button button = (Button)sender;
            // Leaving the selected button keeps its highlight; other tagged buttons return to the
            // plain colour.
            if (button == button_select) return;
            if (button.Tag == null) return;

            ChangeButtonSelect(button,false);
        }

        private void Page_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (button_select != null)
            {
                ChangeButtonSelect(button_select,false);
            }
            tabview.Visibility = Visibility.Collapsed;
            selKey = Key.None;
            curMacroTitle = null;
        }

        private void TabControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops it from bubbling up to Page_MouseUp, so clicks
            // inside the tab control do not hide it.
            e.Handled = true;
        }

        private void ChangeButtonSelect(Button button, bool isSelect = true)
        {
            if (isSelect)
            {
                // Selected means blue (30, 156, 254) and unselected means light grey (230, 230,
                // 230); each call builds a new brush.
                Color color = Color.FromRgb(30, 156, 254);
                SolidColorBrush solidColorBrush = new SolidColorBrush(color);

                button.Foreground = solidColorBrush;
            }
            else
            {
                Color color = Color.FromRgb(230, 230, 230);
                SolidColorBrush solidColorBrush = new SolidColorBrush(color);

                button.Foreground = solidColorBrush;
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.RadioButton rab = (System.Windows.Controls.RadioButton)sender;

            // The option is identified by its localised label, so the radio content must equal
            // that text exactly; any other radio button is treated as the URL option.
            if (rab.Content.ToString().Equals(Utility.LanguageString("button_run_program")))
            {
                text_exe.IsEnabled = true;
                button_exe.IsEnabled = true;

                text_url.IsEnabled = false;
                // Only non-empty text is saved, so switching to an option whose box is empty
                // stores nothing.
                if(text_exe.Text.Length > 0)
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
            // This saves on every edit, even when the text becomes empty. The radio handler saves
            // only non-empty text. While the box is disabled the text is being set or cleared by the
            // code for another option or button, which must not become a URL.
            if (!text_url.IsEnabled) return;
            KeySet(Utility.LanguageString("button_open_url"), "063000", "", text_url.Text, "", "", "");
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();
            // Several files can be picked, but FileName gives only the first, and only that path
            // is shown and saved.
            fileDialog.Multiselect = true;
            fileDialog.Title = Utility.LanguageString("macro_select_file");
            fileDialog.Filter = "可执行程序(*.exe)|*.exe";
            if (fileDialog.ShowDialog() == true)
            {
                text_exe.Text = fileDialog.FileName;
                KeySet(Utility.LanguageString("button_run_program"), "061000", "", fileDialog.FileName, "", "", "");
            }
        }
    }
}
