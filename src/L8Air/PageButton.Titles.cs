/*
 * Fills the six button caption text blocks on this page from the current configuration, passing
 * each stored title through the language lookup and showing the raw title text when that lookup
 * returns null.
 */
using L8Air.Common;
using L8Driver;
using System.Windows;
using System.Windows.Controls;

namespace L8Air
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        private void RefreshButtonTitle () {
            // Dispatcher.Invoke runs the block synchronously on the page's UI thread, so callers
            // on other threads can use this method, since the text blocks may only be changed from
            // their owning thread.
            this.Dispatcher.Invoke(() => {
                // The same lookup-or-fallback pattern repeats for each button: a null from
                // LanguageString leaves the untranslated title visible.
                btn_left_title.Text = Utility.LanguageString(Config.Configs.Param.left.title.ToString()) ?? Config.Configs.Param.left.title.ToString();
                btn_right_title.Text = Utility.LanguageString(Config.Configs.Param.right.title.ToString()) ?? Config.Configs.Param.right.title.ToString();
                btn_wheel_click_title.Text = Utility.LanguageString(Config.Configs.Param.wheel_click.title.ToString()) ?? Config.Configs.Param.wheel_click.title.ToString();
                btn_dpi_key_title.Text = Utility.LanguageString(Config.Configs.Param.dpi_key.title.ToString()) ?? Config.Configs.Param.dpi_key.title.ToString();
                btn_key_5_title.Text = Utility.LanguageString(Config.Configs.Param.key_5.title.ToString()) ?? Config.Configs.Param.key_5.title.ToString();
                btn_key_4_title.Text = Utility.LanguageString(Config.Configs.Param.key_4.title.ToString()) ?? Config.Configs.Param.key_4.title.ToString();
            });
        }
    }
}
