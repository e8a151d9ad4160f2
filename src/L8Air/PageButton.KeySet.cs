/*
 * Assigns an action to the mouse button currently selected on the page. The selection comes from
 * button_select's Tag. The code is matched against the predefined key list to find a display key.
 * The title, code, macro, message and preset fields are then written into that button's entry in
 * the shared Configs.Param, and the button's caption is updated. Only the selections "1", "2",
 * "3", "6", "7" and "8" are handled; any other Tag value leaves config and captions unchanged.
 */
using System;

namespace L8Air
{
    public partial class PageButton : System.Windows.Controls.Page, System.Windows.Markup.IComponentConnector
	{
		private void KeySet(string name, string code, string macroId = "", string msg = "", string presetid = "", string presettxt = "", string macroloopcount = "")
		{
			// Without a selected button there is no target entry, so the method returns before
			// reading the code or touching config.
			if (button_select == null || button_select.Tag == null)
			{
				return;
			}
			string select = button_select.Tag.ToString();
			Console.WriteLine("KeySet: " + select + " == " + code);
			// key starts as the passed name and is replaced whenever a predefined entry has the
			// same code. The loop never breaks, so if codes repeat, the last match wins.
			string key = name;
			foreach (L8Driver.PredefinedKey predefinedKey in L8Air.Common.JsonData.predefinedKeys)
			{
				Console.WriteLine(predefinedKey.code);
				if (predefinedKey.code == code)
				{
					key = predefinedKey.key;
				}
			}
			// The lookup uses the resolved key, and the caption falls back to the raw name only
			// when LanguageString returns null.
			string langtitle = L8Driver.Utility.LanguageString(key) ?? name;
			// A null code ends the call here, after the lookup, so nothing is assigned.
			if (code == null)
			{
				return;
			}
			// Codes starting with "06" keep their first three characters and get the selection
			// number plus "00" appended. For example, "06123" with select "2" becomes "061200".
			// Such codes need at least three characters for Substring.
			if (code.StartsWith("06"))
			{
				code = code.Substring(0, 3) + select + "00";
			}
			switch (select)
			{
				case "1":
					// The stored title is the unlocalized key, while the on-screen caption gets
					// the localized langtitle.
					L8Air.Common.Config.Configs.Param.left.title = key;
					L8Air.Common.Config.Configs.Param.left.code = code;
					L8Air.Common.Config.Configs.Param.left.macro_id = macroId;
					L8Air.Common.Config.Configs.Param.left.macro_loop_count = macroloopcount;
					L8Air.Common.Config.Configs.Param.left.message = msg;
					L8Air.Common.Config.Configs.Param.left.preset_id = presetid;
					L8Air.Common.Config.Configs.Param.left.preset_txt = presettxt;
					btn_left_title.Text = langtitle;
					break;
				case "2":
					L8Air.Common.Config.Configs.Param.right.title = key;
					L8Air.Common.Config.Configs.Param.right.code = code;
					L8Air.Common.Config.Configs.Param.right.macro_id = macroId;
					L8Air.Common.Config.Configs.Param.right.macro_loop_count = macroloopcount;
					L8Air.Common.Config.Configs.Param.right.message = msg;
					L8Air.Common.Config.Configs.Param.right.preset_id = presetid;
					L8Air.Common.Config.Configs.Param.right.preset_txt = presettxt;
					btn_right_title.Text = langtitle;
					break;
				case "3":
					L8Air.Common.Config.Configs.Param.wheel_click.title = key;
					L8Air.Common.Config.Configs.Param.wheel_click.code = code;
					L8Air.Common.Config.Configs.Param.wheel_click.macro_id = macroId;
					L8Air.Common.Config.Configs.Param.wheel_click.macro_loop_count = macroloopcount;
					L8Air.Common.Config.Configs.Param.wheel_click.message = msg;
					L8Air.Common.Config.Configs.Param.wheel_click.preset_id = presetid;
					L8Air.Common.Config.Configs.Param.wheel_click.preset_txt = presettxt;
					btn_wheel_click_title.Text = langtitle;
					break;
				// Tag "6" targets key_5 and Tag "7" targets key_4, so the Tag numbers do not
				// follow the key numbering.
				case "6":
					L8Air.Common.Config.Configs.Param.key_5.title = key;
					L8Air.Common.Config.Configs.Param.key_5.code = code;
					L8Air.Common.Config.Configs.Param.key_5.macro_id = macroId;
					L8Air.Common.Config.Configs.Param.key_5.macro_loop_count = macroloopcount;
					L8Air.Common.Config.Configs.Param.key_5.message = msg;
					L8Air.Common.Config.Configs.Param.key_5.preset_id = presetid;
					L8Air.Common.Config.Configs.Param.key_5.preset_txt = presettxt;
					btn_key_5_title.Text = langtitle;
					break;
				case "7":
					L8Air.Common.Config.Configs.Param.key_4.title = key;
					L8Air.Common.Config.Configs.Param.key_4.code = code;
					L8Air.Common.Config.Configs.Param.key_4.macro_id = macroId;
					L8Air.Common.Config.Configs.Param.key_4.macro_loop_count = macroloopcount;
					L8Air.Common.Config.Configs.Param.key_4.message = msg;
					L8Air.Common.Config.Configs.Param.key_4.preset_id = presetid;
					L8Air.Common.Config.Configs.Param.key_4.preset_txt = presettxt;
					btn_key_4_title.Text = langtitle;
					break;
				case "8":
					L8Air.Common.Config.Configs.Param.dpi_key.title = key;
					L8Air.Common.Config.Configs.Param.dpi_key.code = code;
					L8Air.Common.Config.Configs.Param.dpi_key.macro_id = macroId;
					L8Air.Common.Config.Configs.Param.dpi_key.macro_loop_count = macroloopcount;
					L8Air.Common.Config.Configs.Param.dpi_key.message = msg;
					L8Air.Common.Config.Configs.Param.dpi_key.preset_id = presetid;
					L8Air.Common.Config.Configs.Param.dpi_key.preset_txt = presettxt;
					btn_dpi_key_title.Text = langtitle;
					break;
			}
		}
    }
}
