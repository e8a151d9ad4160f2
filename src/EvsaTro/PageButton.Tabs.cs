/*
 * Fills the macro and preset combo boxes with the titles from the JsonData lists and resets the
 * startup-command and link controls to an empty, disabled state. It also handles a label click,
 * which forwards to jump_action, and a checkbox toggle, which writes the shared Config setting and
 * then refreshes the page.
 */
using HandyControl.Tools;
using EvsaTro.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvsaTro
{
    /// <summary>
    /// Interaction logic for PageButton.xaml
    /// </summary>
    public partial class PageButton : System.Windows.Controls.Page
    {
        /// <summary>
        /// 加载组合框的宏脚本内容
        /// </summary>
        private void LoadMacroComboBox()
        {
            ///itembox 避免重复加载
            combo_Macros.Items.Clear();
            // Only titles are added, in list order, so a combo box index matches the same position
            // in mouseMacro.
            foreach (var macro in JsonData.mouseMacro)
            {
                combo_Macros.Items.Add(macro.title);
            }
        }

        /// <summary>
        /// 加载组合框的快捷短句词库
        /// </summary>
        private void LoadPresetComboBox()
        {
            combo_Preset.Items.Clear();
            foreach (var item in JsonData.mousePresetText)
            {
                combo_Preset.Items.Add(item.title);
            }
        }

        /// <summary>
        /// 组件的初始化状态
        /// </summary>
        private void InitTabStartup()
        {
            //初始化启动命令
            radio_cmd.IsChecked = false;
            text_exe.IsEnabled = false;
            button_exe.IsEnabled = false;
            text_exe.Text = "";
            //初始化跳转链接
            radio_url.IsChecked = false;
            text_url.IsEnabled = false;
            txtInit = true;
            text_url.Text = "";
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var label = (Label)sender;
            // A Tag of "1" calls jump_action with (true, true), and any other Tag calls it with
            // (true, false). Nothing runs while jump_action is null.
            if (label.Tag.ToString() == "1")
                jump_action?.Invoke(true, true);
            else
                jump_action?.Invoke(true, false);
        }

        //同步设置
        private void CheckBoxChange_Click(object sender, RoutedEventArgs e)
        {
            var checkbox = (System.Windows.Controls.CheckBox)sender;
            // The config is written first so that interchange and RefreshButtonTitle both read the
            // new value.
            Config.Configs.Param.interchange = checkbox.IsChecked.Value;
            interchange();
            RefreshButtonTitle();
        }
    }
}
