/*
 * Part of a WPF page that fills two combo boxes with titles from JsonData lists, resets the
 * startup tab's command and URL controls, forwards label clicks to jump_action, and stores a
 * checkbox's state in the config. The checkbox handler updates Config.Configs.Param.interchange
 * before calling interchange and RefreshButtonTitle.
 */
using HandyControl.Controls;
using SelvoVio.Common;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using ComboBox = HandyControl.Controls.ComboBox;
using Screen = System.Windows.Forms.Screen;
using TextBox = HandyControl.Controls.TextBox;

namespace SelvoVio
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        #region macro

        private void LoadMacroComboBox()
        {
            // Clearing first stops repeated loads from appending duplicate titles; items keep the
            // order of JsonData.mouseMacro.
            combo_Macros.Items.Clear();

            foreach (var m in JsonData.mouseMacro)
            {
                combo_Macros.Items.Add(m.title);
            }
        }

        #endregion macro


        #region comboxy
         private void LoadPresetComboBox()
        {
            // Same clear-then-fill pattern as the macro list, so indexes match
            // JsonData.mousePresetText order.
            combo_Preset.Items.Clear();

            foreach (var m in JsonData.mousePresetText)
            {
                combo_Preset.Items.Add(m.title);
            }
        }



        #endregion comboxy

        #region init
        private void InitTabStartup()
        {
            radio_cmd.IsChecked = false;
            text_exe.IsEnabled = false;
            button_exe.IsEnabled = false;
            text_exe.Text = "";

            radio_url.IsChecked = false;
            text_url.IsEnabled = false;
            txtInit = true;
            text_url.Text = "";
        }


        #endregion

        #region jump

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var lbl = (System.Windows.Controls.Label)sender;
            // A Tag of "1" sends true as the second argument; any other Tag sends false.
            if(lbl.Tag.ToString() == "1")
            {
                jump_action?.Invoke(true, true);
            }
            else
            {
                jump_action?.Invoke(true, false);
            }
            
        }

        #endregion
        private void CheckBoxChange_Click(object sender, RoutedEventArgs e)
        {
            var cb = (System.Windows.Controls.CheckBox)sender;
            // The config is written before the two calls below, so both read the new value.
            Config.Configs.Param.interchange = cb.IsChecked.Value;
            interchange();
            RefreshButtonTitle();
        }
    }


}
