/*
 * Fills the page's six button title text blocks from the configured button titles, translated
 * where a translation is available.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrateMex
{
	public partial class PageButton : Page
	{
		private void RefreshButtonTitle()
		{
			// Invoke runs the updates synchronously on the page's UI thread, so callers on other
			// threads can use this method, and it returns only after all six labels are set.
			Dispatcher.Invoke(delegate
			{
				// When LanguageString returns null, the raw configured title text is shown
				// instead, and every line below uses the same fallback.
				btn_left_title.Text = L8Driver.Utility.LanguageString(Common.Config.Configs.Param.left.title.ToString()) ?? Common.Config.Configs.Param.left.title.ToString();
				btn_right_title.Text = L8Driver.Utility.LanguageString(Common.Config.Configs.Param.right.title.ToString()) ?? Common.Config.Configs.Param.right.title.ToString();
				btn_wheel_click_title.Text = L8Driver.Utility.LanguageString(Common.Config.Configs.Param.wheel_click.title.ToString()) ?? Common.Config.Configs.Param.wheel_click.title.ToString();
				btn_dpi_key_title.Text = L8Driver.Utility.LanguageString(Common.Config.Configs.Param.dpi_key.title.ToString()) ?? Common.Config.Configs.Param.dpi_key.title.ToString();
				btn_key_5_title.Text = L8Driver.Utility.LanguageString(Common.Config.Configs.Param.key_5.title.ToString()) ?? Common.Config.Configs.Param.key_5.title.ToString();
				btn_key_4_title.Text = L8Driver.Utility.LanguageString(Common.Config.Configs.Param.key_4.title.ToString()) ?? Common.Config.Configs.Param.key_4.title.ToString();
			});
		}
	}
}
