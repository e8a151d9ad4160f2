/*
 * Shows the titles of six configured buttons on this page, each translated where a language string
 * exists. The titles are read from the shared Config.Configs.Param settings when the method runs,
 * so the text matches the settings only as of the last call.
 */
using System.Windows.Controls;
using L8Driver;
using L8Max.Common;

namespace L8Max
{
    public partial class PageButton : Page
    {
        private void RefreshButtonTitle()
        {
            // Dispatcher.Invoke runs the block on the page's UI thread and waits for it, so the
            // controls can be set even when this method is called from another thread.
            Dispatcher.Invoke(() =>
            {
                string title = Utility.LanguageString(Config.Configs.Param.left.title.ToString());
                // Only null counts as "no translation" and falls back to the raw title string. An
                // empty string from LanguageString would be shown as empty text.
                if (title == null)
                {
                    title = Config.Configs.Param.left.title.ToString();
                }
                btn_left_title.Text = title;

                title = Utility.LanguageString(Config.Configs.Param.right.title.ToString());
                if (title == null)
                {
                    title = Config.Configs.Param.right.title.ToString();
                }
                btn_right_title.Text = title;

                title = Utility.LanguageString(Config.Configs.Param.wheel_click.title.ToString());
                if (title == null)
                {
                    title = Config.Configs.Param.wheel_click.title.ToString();
                }
                btn_wheel_click_title.Text = title;

                title = Utility.LanguageString(Config.Configs.Param.dpi_key.title.ToString());
                if (title == null)
                {
                    title = Config.Configs.Param.dpi_key.title.ToString();
                }
                btn_dpi_key_title.Text = title;

                // The same lookup-then-fallback step repeats for key_5 and key_4. Each step writes
                // its own control, so the order of the six does not matter.
                title = Utility.LanguageString(Config.Configs.Param.key_5.title.ToString());
                if (title == null)
                {
                    title = Config.Configs.Param.key_5.title.ToString();
                }
                btn_key_5_title.Text = title;

                title = Utility.LanguageString(Config.Configs.Param.key_4.title.ToString());
                if (title == null)
                {
                    title = Config.Configs.Param.key_4.title.ToString();
                }
                btn_key_4_title.Text = title;
            });
        }
    }
}
