/*
 * Fills the six button-title text blocks on the page from the configured title of each button,
 * passing each title through Utility.LanguageString and showing the raw title when that returns
 * null.
 */
namespace SelvoVio
{
    using HandyControl.Controls;
    using L8Driver;
    using Prism.Mvvm;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using SelvoVio.Common;

    public partial class PageButton : Page
    {
        private void RefreshButtonTitle()
        {
            // Dispatcher.Invoke runs the updates synchronously on the page's UI thread, so the
            // method may be called from other threads, and the caller waits until all six titles
            // are set.
            Dispatcher.Invoke(new Action(() =>
            {
                // The ?? fallback keeps the untranslated title text visible whenever
                // LanguageString returns null for it.
                btn_left_title.Text = Utility.LanguageString(Config.Configs.Param.left.title.ToString()) ?? Config.Configs.Param.left.title.ToString();
                btn_right_title.Text = Utility.LanguageString(Config.Configs.Param.right.title.ToString()) ?? Config.Configs.Param.right.title.ToString();
                btn_wheel_click_title.Text = Utility.LanguageString(Config.Configs.Param.wheel_click.title.ToString()) ?? Config.Configs.Param.wheel_click.title.ToString();
                btn_dpi_key_title.Text = Utility.LanguageString(Config.Configs.Param.dpi_key.title.ToString()) ?? Config.Configs.Param.dpi_key.title.ToString();
                btn_key_5_title.Text = Utility.LanguageString(Config.Configs.Param.key_5.title.ToString()) ?? Config.Configs.Param.key_5.title.ToString();
                btn_key_4_title.Text = Utility.LanguageString(Config.Configs.Param.key_4.title.ToString()) ?? Config.Configs.Param.key_4.title.ToString();
            }));
        }
    }
}
