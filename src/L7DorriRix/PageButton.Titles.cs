/*
 * Sets the page's six button title labels to localized text looked up from each configured title,
 * showing the title's own string when no translation comes back.
 */
using System.Windows;
using System.Windows.Controls;

namespace L7DorriRix
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton
    {
        #region 刷新页面按钮标题
        private void RefreshButtonTitle()
        {
            // Invoke runs the updates synchronously on the control's UI thread, so callers on
            // background threads can use this method without WPF cross-thread access errors.
            Dispatcher.Invoke(() =>
            {
                // The fallback applies only when LanguageString returns null; an empty string is
                // shown as-is.
                btn_left_title.Text = L8Driver.Utility.LanguageString(Common.Config.Configs.Param.left.title.ToString()) ?? Common.Config.Configs.Param.left.title.ToString();
                btn_right_title.Text = L8Driver.Utility.LanguageString(Common.Config.Configs.Param.right.title.ToString()) ?? Common.Config.Configs.Param.right.title.ToString();
                btn_wheel_click_title.Text = L8Driver.Utility.LanguageString(Common.Config.Configs.Param.wheel_click.title.ToString()) ?? Common.Config.Configs.Param.wheel_click.title.ToString();
                btn_dpi_key_title.Text = L8Driver.Utility.LanguageString(Common.Config.Configs.Param.dpi_key.title.ToString()) ?? Common.Config.Configs.Param.dpi_key.title.ToString();
                btn_key_5_title.Text = L8Driver.Utility.LanguageString(Common.Config.Configs.Param.key_5.title.ToString()) ?? Common.Config.Configs.Param.key_5.title.ToString();
                btn_key_4_title.Text = L8Driver.Utility.LanguageString(Common.Config.Configs.Param.key_4.title.ToString()) ?? Common.Config.Configs.Param.key_4.title.ToString();
            });
        }
        #endregion
    }
}
