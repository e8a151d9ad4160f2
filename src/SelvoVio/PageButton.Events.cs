/*
 * Handles the button-mapping page's pointer and editor events. Hovering recolours buttons through
 * ChangeButtonSelect, and clicking the tab control resets the press-mode radio options and can
 * close the tab view. The run-program and open-URL choices, the URL box and the file picker all
 * end in KeySet. Each call passes a localized label, a fixed code ("061000" for a program,
 * "063000" for a URL) and the path or URL. The handlers share state that is set elsewhere:
 * button_select, curMacroCode and txtInit.
 */
using System;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using L8Driver;
using Newtonsoft.Json.Linq;

namespace SelvoVio
{
    /// <summary>
    /// Page_Button.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        /// <summary>
        /// The selected button's highlight is cleared first, so while the pointer is over another
        /// button only that one shows as highlighted. Buttons with a null Tag are never
        /// highlighted.
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            if (button_select != null)
                ChangeButtonSelect(button_select, false);
            Button b = (Button)sender;
            if (b.Tag != null)
                ChangeButtonSelect(b, true);
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            Button b = (Button)sender;
            // The selected button keeps its colour when the pointer leaves it.
            if (b == button_select)
                return;
            if (b.Tag != null)
                ChangeButtonSelect(b, false);
        }

        private void TabControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            TabItem selectedTabItem = Tab_Default.SelectedItem as TabItem;
            if (button_select != null)//取消选择编程按键
            {
                // A code beginning with "10" keeps its current radio choice. Any other code falls
                // back to the default mode with a count of 3.
                if (!curMacroCode.StartsWith("10"))
                {
                    radio_default.IsChecked = true;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    radio_count.IsChecked = false;
                    text_count.Text = "3";
                }
            }
            // The Tag is compared by its text, so any tab whose Tag gives "666" through ToString
            // closes the view.
            if (selectedTabItem.Tag.ToString() == "666")//按键说明不设置属性
            {
                tabviewClose();
            }
        }

        /// <summary>
        /// Only the foreground changes: blue (30,156,254) when selected, light grey (230,230,230)
        /// otherwise. Each call makes a new brush.
        /// </summary>
        private void ChangeButtonSelect(Button button, bool isSelect = true)
        {
            if (isSelect)
            {
                Color color_背景 = Color.FromRgb(30, 156, 254);
                    SolidColorBrush solidColorBrush_背景 = new SolidColorBrush(color_背景);
                    button.Foreground=solidColorBrush_背景;
            }
            else
            {
                    Color color_背景 = Color.FromRgb(230, 230, 230);
                    SolidColorBrush solidColorBrush_背景 = new SolidColorBrush(color_背景);
                    button.Foreground = solidColorBrush_背景;
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {

            RadioButton r = (RadioButton)sender;
            // The mode is chosen by comparing the radio's content with the localized run-program
            // label, so any other radio button sent here selects URL mode.
            if (r.Content.ToString().Equals(Utility.LanguageString("button_run_program")))
            {
                text_exe.IsEnabled = true;
                button_exe.IsEnabled = true;
                text_url.IsEnabled = false;
                // While the path box is empty nothing is assigned; KeySet runs only once a path
                // exists.
                if (text_exe.Text.Length > 0)
                    KeySet(Utility.LanguageString("button_run_program"), "061000", "", text_exe.Text,"","","");
            }
            else
            {
                text_exe.IsEnabled = false;
                button_exe.IsEnabled = false;
                text_url.IsEnabled = true;
                // Clearing txtInit lets later edits of the URL box reach KeySet through
                // text_url_TextChanged.
                txtInit = false;
                text_url.Focus();
                if (text_url.Text.Length > 0)
                    KeySet(Utility.LanguageString("button_open_url"), "063000", "", text_url.Text,"","","");
            }
        }

        private void text_url_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Fires on every keystroke, so each edit reassigns the button. Text put in while a
            // button's editor is filled in (txtInit), or with no button selected, assigns nothing.
            if (txtInit || button_select == null) return;
            KeySet(Utility.LanguageString("button_open_url"), "063000", "", text_url.Text,"","","");
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.Title = Utility.LanguageString("macro_select_file");
            openFileDialog.Filter = "可执行程序(*.exe)|*.exe";
            if (openFileDialog.ShowDialog() == true)
            {
                // With Multiselect on, FileName holds only the first chosen file, and that file is
                // the one shown and assigned.
                text_exe.Text = openFileDialog.FileName;
                KeySet(Utility.LanguageString("button_run_program"), "061000", "", openFileDialog.FileName,"","","");
            }
        }
    }
}
