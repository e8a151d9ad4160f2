/*
 * Fills six button title labels on this page from the stored button configuration. Each configured
 * title goes through the language lookup, and the raw configured title is used when that lookup
 * returns null. All label writes run inside one synchronous dispatcher call, so the method can be
 * called from any thread.
 */
using EvsaTro.Common;
using System.Windows;
using System.Windows.Controls;

namespace EvsaTro
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {

        private void RefreshButtonTitle()
        {

            // Invoke blocks the caller until the UI thread has run the lambda, so the new titles
            // are set when the method returns.
            this.Dispatcher.Invoke(() =>
            {

                // With the ?? fallback, a null lookup result shows the configured title text
                // itself rather than null.
                string left_title = (string)L8Driver.Utility.LanguageString(EvsaTro.Common.Config.Configs.Param.left.title.ToString()) ?? (string)EvsaTro.Common.Config.Configs.Param.left.title.ToString();
                btn_left_title.Text = left_title;



                string right_title = (string)L8Driver.Utility.LanguageString(EvsaTro.Common.Config.Configs.Param.right.title.ToString()) ?? (string)EvsaTro.Common.Config.Configs.Param.right.title.ToString();
                btn_right_title.Text = right_title;

                string wheel_click_title = (string)L8Driver.Utility.LanguageString(EvsaTro.Common.Config.Configs.Param.wheel_click.title.ToString()) ?? (string)EvsaTro.Common.Config.Configs.Param.wheel_click.title.ToString();
                btn_wheel_click_title.Text = wheel_click_title;

                #region 刷新按键

                // These keys use the same lookup-then-fallback pattern, and each label is set
                // independently of the others.
                string dpi_key_title = (string)L8Driver.Utility.LanguageString(EvsaTro.Common.Config.Configs.Param.dpi_key.title.ToString()) ?? (string)EvsaTro.Common.Config.Configs.Param.dpi_key.title.ToString();
                btn_dpi_key_title.Text = dpi_key_title;


                string key_5_title = (string)L8Driver.Utility.LanguageString(EvsaTro.Common.Config.Configs.Param.key_5.title.ToString()) ?? (string)EvsaTro.Common.Config.Configs.Param.key_5.title.ToString();
                btn_key_5_title.Text = key_5_title;


                string key_4_title = (string)L8Driver.Utility.LanguageString(EvsaTro.Common.Config.Configs.Param.key_4.title.ToString()) ?? (string)EvsaTro.Common.Config.Configs.Param.key_4.title.ToString();
                btn_key_4_title.Text = key_4_title;




                #endregion

            });
        }
    }
}
