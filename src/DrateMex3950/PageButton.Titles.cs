/*
 * Fills the page's six button title text blocks from the configured parameters, showing a
 * localized string when Utility.LanguageString returns one and the raw configured title otherwise.
 */
using L8Driver;
using DrateMex3950.Common;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace DrateMex3950
{
	public partial class PageButton : Page
	{
		private void RefreshButtonTitle()
		{
			// Invoke runs the updates synchronously on the page's UI thread, so this method can be
			// called from other threads while the text blocks are only touched by their owning
			// thread.
			base.Dispatcher.Invoke(new Action(delegate ()
			{
				// The ?? fallback keeps a configured title with no localized entry visible as its
				// raw text instead of leaving the block empty.
				this.btn_left_title.Text = (string)Utility.LanguageString(Config.Configs.Param.left.title.ToString()) ?? (string)Config.Configs.Param.left.title.ToString();
				this.btn_right_title.Text = (string)Utility.LanguageString(Config.Configs.Param.right.title.ToString()) ?? (string)Config.Configs.Param.right.title.ToString();
				this.btn_wheel_click_title.Text = (string)Utility.LanguageString(Config.Configs.Param.wheel_click.title.ToString()) ?? (string)Config.Configs.Param.wheel_click.title.ToString();
				this.btn_dpi_key_title.Text = (string)Utility.LanguageString(Config.Configs.Param.dpi_key.title.ToString()) ?? (string)Config.Configs.Param.dpi_key.title.ToString();
				this.btn_key_5_title.Text = (string)Utility.LanguageString(Config.Configs.Param.key_5.title.ToString()) ?? (string)Config.Configs.Param.key_5.title.ToString();
				this.btn_key_4_title.Text = (string)Utility.LanguageString(Config.Configs.Param.key_4.title.ToString()) ?? (string)Config.Configs.Param.key_4.title.ToString();
			}));
		}
	}
}
