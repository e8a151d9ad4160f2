/*
 * Fills the macro and preset combo boxes with titles from the JsonData lists and resets the
 * startup tab's command and URL inputs. It also forwards label clicks to jump_action, with a flag
 * taken from the label's Tag, and saves the interchange checkbox state to config before reapplying
 * it and refreshing button titles.
 */
using L8Driver;
using L8Max.Common;
using Newtonsoft.Json;
using System.Windows.Controls;
using System.Windows.Input;

namespace L8Max
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        private void LoadMacroComboBox()
        {
            // Clearing first stops repeated loads from adding duplicate entries, so item positions
            // follow JsonData.mouseMacro order.
            combo_Macros.Items.Clear();
            foreach (Macro itemM in JsonData.mouseMacro)
            {
                combo_Macros.Items.Add(itemM.title);
            }
        }

        private void LoadPresetComboBox()
        {
            combo_Preset.Items.Clear();
            foreach (PresetText itemP in JsonData.mousePresetText)
            {
                combo_Preset.Items.Add(itemP.title);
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
            Label lbl = (Label)sender;
            // A Tag of "1" sends true as the second argument; any other Tag sends false.
            if (lbl.Tag.ToString() == "1")
            {
                jump_action?.Invoke(true, true);
            }
            else
            {
                jump_action?.Invoke(true, false);
            }
        }

        private void CheckBoxChange_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            // The config value is written before the calls below run, so they see the new setting.
            Config.Configs.Param.interchange = checkBox.IsChecked.Value;
            interchange();
            RefreshButtonTitle();
        }
    }
}
