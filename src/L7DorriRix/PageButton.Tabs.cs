/*
 * Fills the macro and preset combo boxes with titles from shared JSON data, resets the startup
 * tab's command and URL inputs to empty and disabled, and handles a label click and the
 * interchange checkbox by forwarding to the page's jump callback and shared config.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using L8Driver;
using L8Max;

namespace L7DorriRix
{
    public partial class PageButton : Page
    {
        void LoadMacroComboBox()
        {
            // Clearing first keeps repeated loads from duplicating titles, so each item's index
            // matches its position in the macro list.
            combo_Macros.Items.Clear();
            foreach (Macro item in L7DorriRix.Common.JsonData.mouseMacro){
                this.combo_Macros.Items.Add(item.title);
            }
        }

        void LoadPresetComboBox()
        {
            combo_Preset.Items.Clear();
            foreach (PresetText item in L7DorriRix.Common.JsonData.mousePresetText)
            {
                this.combo_Preset.Items.Add(item.title);
            }
        }

        void InitTabStartup()
        {
            this.radio_cmd.IsChecked = false;
            this.text_exe.IsEnabled = false;
            this.button_exe.IsEnabled = false;
            this.text_exe.Text = "";

            this.radio_url.IsChecked = false;
            this.text_url.IsEnabled = false;
            this.txtInit = true ;
            this.text_url.Text = "";
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Controls.Label lab = (System.Windows.Controls.Label)sender;
            // A tag of "1" passes true as the second argument; any other tag passes false.
            if(lab.Tag.ToString() == "1")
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
            var checkBox = (System.Windows.Controls.CheckBox)sender;
            // The setting is stored before interchange and the title refresh run, so both see the
            // new value.
            L7DorriRix.Common.Config.Configs.Param.interchange = checkBox.IsChecked.Value;
            interchange();
            this.RefreshButtonTitle();
        }
    }
}
