/*
 * Fills the macro and preset combo boxes with item titles from JsonData, resets the startup tab's
 * command and URL controls to an unchecked, disabled, empty state, passes label clicks to
 * jump_action, and stores the swap checkbox in the config before swapping and refreshing button
 * titles.
 */
using DrateMex3950.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace DrateMex3950
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        private void LoadMacroComboBox()
        {
            // Clearing first lets this be called again without duplicating entries; items keep the
            // order of JsonData.mouseMacro.
            combo_Macros.Items.Clear();
            foreach (var macro in JsonData.mouseMacro)
            {
                combo_Macros.Items.Add(macro.title);
            }
        }

        private void LoadPresetComboBox()
        {
            combo_Preset.Items.Clear();
            foreach (var preset in JsonData.mousePresetText)
            {
                combo_Preset.Items.Add(preset.title);
            }
        }

        private void InitTabStartup()
        {
            this.radio_cmd.IsChecked = false;
            this.text_exe.IsEnabled = false;
            this.button_exe.IsEnabled = false;
            this.text_exe.Text = "";

            this.radio_url.IsChecked = false;
            this.text_url.IsEnabled = false;
            txtInit = true;
            this.text_url.Text = "";
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Label lb = (Label)sender;
            // A Tag of "1" passes true as the second argument; any other Tag passes false.
            if (lb.Tag.ToString() == "1")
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
            CheckBox cb = (CheckBox)sender;
            // The new value is stored before interchange and RefreshButtonTitle run.
            Config.Configs.Param.interchange = (bool)cb.IsChecked;
            this.interchange();
            RefreshButtonTitle();
        }
    }
}
