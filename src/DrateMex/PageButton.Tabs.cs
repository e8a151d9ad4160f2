/*
 * Fills the macro and preset combo boxes with titles from the shared JSON data, and resets the
 * startup tab's command and URL inputs to empty and disabled. It also handles two clicks: a label
 * whose Tag chooses the second flag passed to jump_action, and a checkbox that stores the
 * interchange setting, reapplies it and refreshes the button titles.
 */
using HandyControl.Controls;
using L8Driver;
using L8Max;
using Microsoft.Win32;
using System.Runtime;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DrateMex
{
    public partial class PageButton : Page
    {
        private void LoadMacroComboBox()
        {
            // Clearing first keeps repeated loads from duplicating entries, and titles are added
            // in list order, so a combo index matches the macro's index in the list.
            combo_Macros.Items.Clear();
            foreach (Macro macro in DrateMex.Common.JsonData.mouseMacro)
            {
                combo_Macros.Items.Add(macro.title);
            }
        }

        private void LoadPresetComboBox()
        {
            combo_Preset.Items.Clear();
            foreach (PresetText text in DrateMex.Common.JsonData.mousePresetText)
            {
                combo_Preset.Items.Add(text.title);
            }
        }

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

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Controls.Label lb = (System.Windows.Controls.Label)sender;
            // A Tag of "1" passes true as the second argument, and any other Tag passes false.
            if(lb.Tag.ToString()=="1")
            {
                jump_action?.Invoke(true, true);
            }
            else
            {
                jump_action?.Invoke(true, false);
            }
        }

        private void CheckBoxChange_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.CheckBox cb = (System.Windows.Controls.CheckBox)sender;
            // The setting is written before interchange() and RefreshButtonTitle() run, so both
            // see the new value.
            DrateMex.Common.Config.Configs.Param.interchange = cb.IsChecked.Value;

            interchange();
            RefreshButtonTitle();
        }
    }
}
