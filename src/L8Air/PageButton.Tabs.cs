/*
 * Fills the macro and preset combo boxes with titles from the JsonData lists, resets the startup
 * tab's program and URL inputs to unchecked, disabled and empty, and handles two events: a label
 * click that calls jump_action with a flag taken from the label's tag, and a checkbox click that
 * stores the interchange setting in the config before calling interchange and RefreshButtonTitle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using HandyControl.Tools.Extension;
using Newtonsoft.Json;
using L8Air.Common;
using L8Driver;
using L8Max;

namespace L8Air
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        private void LoadMacroComboBox()
        {
            // Clearing first keeps repeated loads from duplicating titles, and each combo index
            // then matches the item's position in JsonData.mouseMacro.
            combo_Macros.Items.Clear();

            foreach (Macro item in JsonData.mouseMacro)
            {
                combo_Macros.Items.Add(item.title);
            }
        }

        private void LoadPresetComboBox()
        {
            combo_Preset.Items.Clear();

            foreach (PresetText item in JsonData.mousePresetText)
            {
                combo_Preset.Items.Add(item.title);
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
            // txtInit is set to true before text_url is emptied.
            this.txtInit = true;
            text_url.Text = "";
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Label label = (Label)sender;
            // Only a tag of exactly "1" passes true as the second argument; any other tag passes
            // false.
            if (label.Tag.ToString() == "1")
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
            CheckBox checkBox = (CheckBox)sender;
            // The setting is written before interchange and RefreshButtonTitle are called.
            Config.Configs.Param.interchange = checkBox.IsChecked.Value;
            interchange();
            RefreshButtonTitle();
        }
    }
}
