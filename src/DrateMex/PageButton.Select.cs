/*
 * Loads the current assignment of a clicked key button into the editor. The clicked button becomes
 * the selected one and its Tag becomes the key index. The macro and preset combo boxes and the
 * predefined-function list are refilled, and the list box selects the matching predefined
 * function. When that function is the custom one, the key's saved parameters come from
 * Config.Configs.Param. Their code prefix decides which editor tab opens and how its controls are
 * filled.
 */
using HandyControl.Tools.Extension;
using L8Driver;
using DrateMex.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using User32= System.Windows.Forms;

namespace DrateMex
{
    /// <summary>
    /// PageButton.xaml 的互動邏輯
    /// </summary>
    public partial class PageButton : global::System.Windows.Controls.Page, System.Windows.Markup.IComponentConnector
    {
		private void Button_Click(object sender, global::System.Windows.RoutedEventArgs e)
		{
			global::System.Windows.Controls.Button button = null;
			if (this.button_select != null)
			{
				button = this.button_select;
			}
			this.button_select = (global::System.Windows.Controls.Button)sender;
			this.curMacroTitle = null;
			if (button != null)
			{
				// The previously selected button, if any, is passed to Button_MouseLeave with null
				// event args; clicking the same button twice passes that same button.
				this.Button_MouseLeave(button, null);
			}
			// The Tag must hold an integer string, because Int32.Parse throws on anything else
			// before the tab view is made visible.
			this.curSelectKeyTag = global::System.Int32.Parse(this.button_select.Tag.ToString());
			this.tabview.Visibility = global::System.Windows.Visibility.Visible;
			global::System.Windows.Controls.TextBlock textBlock = (global::System.Windows.Controls.TextBlock)this.button_select.Content;
			this.LoadMacroComboBox();
			this.LoadPresetComboBox();
			// The list is rebuilt on every click: each predefined key except those named Left and
			// Right is added by its localized name, then "DPI" is appended last.
			this.listPredefine = new global::System.Collections.Generic.List<global::System.String>();
			foreach (L8Driver.PredefinedKey predefinedKey in global::DrateMex.Common.JsonData.predefinedKeys)
			{
				if (predefinedKey.name != "Left" && predefinedKey.name != "Right")
				{
					this.listPredefine.Add(L8Driver.Utility.LanguageString(predefinedKey.name));
				}
			}
			this.listPredefine.Add("DPI");
			// Matches the button's displayed text against predefined key names; a button showing
			// the localized button_dpi text is looked up as button_default instead.
			L8Driver.PredefinedKey pred = global::System.Linq.Enumerable.FirstOrDefault(global::DrateMex.Common.JsonData.predefinedKeys, delegate (L8Driver.PredefinedKey p)
			{
				global::System.String text = ((global::System.Windows.Controls.TextBlock)this.button_select.Content).Text;
				if (text == L8Driver.Utility.LanguageString("button_dpi"))
				{
					text = L8Driver.Utility.LanguageString("button_default");
				}
				return p.name == text;
			});
			// With no match the last predefined key is used, so predefinedKeys must be non-empty
			// here or index Count - 1 is out of range.
			if (pred == null)
			{
				pred = global::DrateMex.Common.JsonData.predefinedKeys[global::DrateMex.Common.JsonData.predefinedKeys.Count - 1];
			}
			this.list_box.SelectedItem = pred;
			this.list_box.ScrollIntoView(pred);
			// These start empty, so a tag outside the switch below leaves every value empty; an
			// empty code matches none of the prefixes and ends in the final custom-key branch on
			// tab 0.
			this.curMacroCode = "";
			global::System.String curShortcut = "";
			string curMacroTitle = "";
			global::System.String curLoopCount = "";
			global::System.String curExeCmd = "";
			if (pred.name == L8Driver.Utility.LanguageString("button_custom"))
			{
				object obj = this.button_select.Tag;
				string tag;
				// Only string tags are read: 1, 2, 3, 6, 7 and 8 load the left, right,
				// wheel_click, key_5, key_4 and dpi_key settings, and any other tag keeps the
				// empty values.
				if (obj is string && (tag = (obj as string)) != null)
				{
					switch (tag)
					{
					case "1":
						curMacroTitle = global::DrateMex.Common.Config.Configs.Param.left.title;
						curShortcut = global::DrateMex.Common.Config.Configs.Param.left.code;
						curExeCmd = global::DrateMex.Common.Config.Configs.Param.left.message;
						curLoopCount = global::DrateMex.Common.Config.Configs.Param.left.macro_loop_count;
						break;
					case "2":
						curMacroTitle = global::DrateMex.Common.Config.Configs.Param.right.title;
						curShortcut = global::DrateMex.Common.Config.Configs.Param.right.code;
						curExeCmd = global::DrateMex.Common.Config.Configs.Param.right.message;
						curLoopCount = global::DrateMex.Common.Config.Configs.Param.right.macro_loop_count;
						break;
					case "3":
						curMacroTitle = global::DrateMex.Common.Config.Configs.Param.wheel_click.title;
						curShortcut = global::DrateMex.Common.Config.Configs.Param.wheel_click.code;
						curExeCmd = global::DrateMex.Common.Config.Configs.Param.wheel_click.message;
						curLoopCount = global::DrateMex.Common.Config.Configs.Param.wheel_click.macro_loop_count;
						break;
					case "6":
						curMacroTitle = global::DrateMex.Common.Config.Configs.Param.key_5.title;
						curShortcut = global::DrateMex.Common.Config.Configs.Param.key_5.code;
						curExeCmd = global::DrateMex.Common.Config.Configs.Param.key_5.message;
						curLoopCount = global::DrateMex.Common.Config.Configs.Param.key_5.macro_loop_count;
						break;
					case "7":
						curMacroTitle = global::DrateMex.Common.Config.Configs.Param.key_4.title;
						curShortcut = global::DrateMex.Common.Config.Configs.Param.key_4.code;
						curExeCmd = global::DrateMex.Common.Config.Configs.Param.key_4.message;
						curLoopCount = global::DrateMex.Common.Config.Configs.Param.key_4.macro_loop_count;
						break;
					case "8":
						curMacroTitle = global::DrateMex.Common.Config.Configs.Param.dpi_key.title;
						curShortcut = global::DrateMex.Common.Config.Configs.Param.dpi_key.code;
						curExeCmd = global::DrateMex.Common.Config.Configs.Param.dpi_key.message;
						curLoopCount = global::DrateMex.Common.Config.Configs.Param.dpi_key.macro_loop_count;
						break;
					}
				}
				// Prefix order matters, because a code beginning "062" also begins "06" and so
				// must be tested before the program/URL branch. Codes starting "10" are macros:
				// the code is kept in curMacroCode, tab 1 opens with the saved title selected, and
				// all loop radios are cleared before one is set.
				if (curShortcut.StartsWith("10"))
				{
					this.curMacroCode = curShortcut;
					this.InitTabStartup();
					this.text_custom.Text = "";
					this.Tab_Default.SelectedIndex = 1;
					this.combo_Macros.SelectedItem = curMacroTitle;
					this.radio_default.IsChecked = new global::System.Nullable<global::System.Boolean>(false);
					this.radio_release.IsChecked = new global::System.Nullable<global::System.Boolean>(false);
					this.radio_press.IsChecked = new global::System.Nullable<global::System.Boolean>(false);
					this.radio_count.IsChecked = new global::System.Nullable<global::System.Boolean>(false);
					this.text_count.Text = "3";
					// An empty loop count counts as 0. 0 checks the default radio, 10001 checks
					// press, and 10002 checks release. Any other number, e.g. "5", checks the
					// count radio and shows 5 instead of the reset value 3. A non-numeric count
					// makes int.Parse throw.
					if (curLoopCount == "")
					{
						curLoopCount = "0";
					}
					switch (int.Parse(curLoopCount))
					{
					case 0:
						this.radio_default.IsChecked = new global::System.Nullable<global::System.Boolean>(true);
						break;
					case 10001:
						this.radio_press.IsChecked = new global::System.Nullable<global::System.Boolean>(true);
						break;
					case 10002:
						this.radio_release.IsChecked = new global::System.Nullable<global::System.Boolean>(true);
						break;
					default:
						this.radio_count.IsChecked = new global::System.Nullable<global::System.Boolean>(true);
						this.text_count.Text = curLoopCount.ToString();
						break;
					}
				}
				else if (curShortcut.StartsWith("062"))
				{
					// Preset codes open tab 3 with the saved title selected in combo_Preset.
					this.InitTabStartup();
					this.Tab_Default.SelectedIndex = 3;
					this.combo_Preset.SelectedItem = curMacroTitle;
				}
				else if (curShortcut.StartsWith("06"))
				{
					// Other "06" codes open tab 2. If the title equals the localized
					// button_run_program text, the stored message fills the program field. Any
					// other title puts it in the URL field, and the unused field is cleared and
					// disabled.
					this.Tab_Default.SelectedIndex = 2;
					if (curMacroTitle == L8Driver.Utility.LanguageString("button_run_program"))
					{
						this.radio_cmd.IsChecked = new global::System.Nullable<global::System.Boolean>(true);
						this.text_exe.IsEnabled = true;
						this.button_exe.IsEnabled = true;
						this.text_exe.Text = curExeCmd;
						this.radio_url.IsChecked = new global::System.Nullable<global::System.Boolean>(false);
						this.text_url.IsEnabled = false;
						this.txtInit = true;
						this.text_url.Text = "";
					}
					else
					{
						this.radio_cmd.IsChecked = new global::System.Nullable<global::System.Boolean>(false);
						this.text_exe.IsEnabled = false;
						this.button_exe.IsEnabled = false;
						this.text_exe.Text = "";
						this.radio_url.IsChecked = new global::System.Nullable<global::System.Boolean>(true);
						this.text_url.IsEnabled = true;
						this.txtInit = false;
						this.text_url.Text = curExeCmd;
					}
				}
				else
				{
					// Any remaining custom code opens tab 0, and MatchCustomKey runs after
					// InitTabStartup.
					this.Tab_Default.SelectedIndex = 0;
					this.InitTabStartup();
					this.MatchCustomKey();
				}
			}
			else
			{
				// A predefined, non-custom function opens tab 0 with the custom panel collapsed.
				this.Tab_Default.SelectedIndex = 0;
				this.custom.Visibility = global::System.Windows.Visibility.Collapsed;
				this.InitTabStartup();
			}
		}
    }
}
