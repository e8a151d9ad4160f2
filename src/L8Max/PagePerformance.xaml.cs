/*
 * Code-behind for a WPF page that shows the mouse's performance settings: sensitivity levels with
 * a DPI slider and text box, polling rate, debounce and lod lists, and a per-level colour picker.
 * Each choice is written into the shared Config.Configs.Param object as an index. Device state
 * arrives through L8Driver.CZNotification. The lazily built singleton subscribes to GETDEVICEDPI
 * for the slider range and current level, and Page_Loaded subscribes to RATE and ENABLE, which
 * rebuild the rate list for the wireless or wired case. Notification work reaches the controls
 * through the dispatcher. The colour popup edits whichever MouseSensity object curSensity holds,
 * so the level row is selected before the colour is written.
 */
using L8Driver;
using L8Max.Common;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace L8Max
{
    /// <summary>
    /// 性能页面
    /// </summary>
    public partial class PagePerformance : System.Windows.Controls.Page
    {
        /// <summary>
        /// Shared page instance. The getter creates it on first use and only then registers the
        /// GETDEVICEDPI handler, so the handler is added once however often instance is read. It is
        /// added before JsonData.GetDeviceDpi runs, so a notification that follows finds it.
        /// </summary>
        private static PagePerformance _instance = null;
        public static PagePerformance instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PagePerformance();
                    L8Driver.CZNotification.Add("GETDEVICEDPI", (dynamic obj) =>
                    {
                        _instance.GetDeviceDPI(obj);
                    });
                    JsonData.GetDeviceDpi();
                }
                return _instance;
            }
        }
        int leave;
        /// <summary>
        /// Wireless state last passed to InitRate. cb_rate_SelectionChanged reads it to decide
        /// whether list indices carry the offset of the three hidden rates.
        /// </summary>
        private bool isWifiConnect = false;
        /// <summary>
        /// Level object the colour picker edits. It is set by list_box selection and by
        /// Lbl_Color_MouseUp, and stays null until one of them runs.
        /// </summary>
        L8Driver.MouseSensity curSensity;

        public PagePerformance()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            L8Driver.CZNotification.Add("RATE", (dynamic obj) =>
            {
                RateNoti(obj);
            });
            L8Driver.CZNotification.Add("ENABLE", (dynamic obj) =>
            {
                // ENABLE may arrive off the UI thread, so the page is updated on the dispatcher.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // The ENABLE payload is assigned straight to IsEnabled, so it must be a bool.
                    IsEnabled = obj;
                    InitRate(Config.isWirelessConnect);
                    InitData();
                }));
            });
            InitData();
            //性能页面的pollingrate提示
            Lbl_PollingRate_Tips.Content = string.Format(Application.Current.Resources["performance_rate_tips"] as string, "\r\n");
            //performance_debounce_tips
            Lbl_Debounce_Tips.Content = string.Format(Application.Current.Resources["performance_debounce_tips"] as string, "\r\n");
            //performance_lod_tips
            Lbl_LOD_Tips.Content = string.Format(Application.Current.Resources["performance_lod_tips"] as string, "\r\n");
            Lbl_LOD_Tips2.Content = string.Format(Application.Current.Resources["performance_lod_tips2"] as string, "\r\n");

            // Collapsed takes no layout space; Stack_Color_MouseDown later uses Hidden instead.
            Stack_Color.Visibility = Visibility.Collapsed;
            list_color.DataContext = Config.Colors;
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Rebuilds only when the page becomes visible, so the rate list matches
            // Config.isWirelessConnect whenever the user comes back to it.
            if ((bool)e.NewValue == true)
            {
                InitRate(Config.isWirelessConnect);
            }
        }

        private void RateNoti(dynamic obj)
        {
            // RATE notifications for any device other than the current main device or its dongle
            // are ignored. obj.isWifi then picks which rate list is built.
            if (obj.deviceId != Config.CurrentDevice.mainDeviceInfo.deviceId && obj.deviceId != Config.CurrentDevice.dongleDeviceInfo.deviceId) return;
            InitRate(obj.isWifi);
        }
        //根据读取到的用户配置，初始化界面
        private void InitData()
        {
            // Copies JsonData.mouseSensities into a new collection. MouseSensity is a class (it is
            // cast with as), so the rows and JsonData share the same objects. Titles set below and
            // colours edited later therefore land in JsonData's entries too.
            ObservableCollection<L8Driver.MouseSensity> mouseSensities = new ObservableCollection<L8Driver.MouseSensity>();
            for (int i = 0; i < JsonData.mouseSensities.Count; i++)
            {
                mouseSensities.Add(JsonData.mouseSensities[i]);
            }
            list_box.ItemsSource = mouseSensities;
            foreach (L8Driver.MouseSensity mouseSensity in mouseSensities)
            {
                // The title is the localized performance_level text followed by lv.
                // Lbl_Color_MouseUp reads the level back from its last character.
                mouseSensity.title = L8Driver.Utility.LanguageString("performance_level") + mouseSensity.lv;
            }
            list_box.ItemsSource = mouseSensities;

            // Setting the index raises list_box_SelectionChanged, which sets curSensity and points
            // the slider at that level.
            list_box.SelectedIndex = Config.Configs.Param.dpiIndex.ToObject<int>();

            // Clearing raises SelectionChanged with only removed items. The AddedItems check in
            // cb_lod_SelectionChanged keeps that from overwriting lodIndex.
            cb_lod.Items.Clear();
            foreach (var item in Config.Configs.Param.lod)
            {
                cb_lod.Items.Add(item.ToString());
            }
            // A missing index gets a default that is written back into Param: lod starts at 0 and
            // debounce at 3, the fourth entry.
            if (Config.Configs.Param.lodIndex == null)
            {
                Config.Configs.Param.lodIndex = 0;
            }

            cb_lod.SelectedIndex = Config.Configs.Param.lodIndex.ToObject<int>();


            cb_debounce.Items.Clear();
            foreach (var item in Config.Configs.Param.debounce)
            {
                cb_debounce.Items.Add(item.ToString());
            }

            if (Config.Configs.Param.debounceIndex == null)
            {
                Config.Configs.Param.debounceIndex = 3;
            }
            cb_debounce.SelectedIndex = Config.Configs.Param.debounceIndex.ToObject<int>();

        }

        /// <summary>
        /// Rebuilds the rate list from Param.grades. When wired, the entries "125", "250" and "500"
        /// are left out and the indices shift by three. For example, rateIndex 5 selects entry 2,
        /// and any rateIndex below 3 selects 0. The offset matches only when those three rates are
        /// the first three grades.
        /// </summary>
        private void InitRate(bool isWifi)
        {
            isWifiConnect = isWifi;
            // RateNoti calls this from the notification callback, so the list work goes through
            // the dispatcher.
            Dispatcher.Invoke(() =>
            {
                cb_rate.Items.Clear();
                foreach (var num in Config.Configs.Param.grades)
                {
                    if (!isWifi)
                    {
                        if (num.ToString() == "125" || num.ToString() == "250" || num.ToString() == "500")
                        {
                            continue;
                        }
                    }
                    cb_rate.Items.Add(num.ToString());
                }

                if (isWifi)
                {
                    cb_rate.SelectedIndex = Config.Configs.Param.rateIndex.ToObject<int>();
                }
                else
                {
                    if (Config.Configs.Param.rateIndex.ToObject<int>() >= 3)
                    {
                        cb_rate.SelectedIndex = Config.Configs.Param.rateIndex.ToObject<int>() - 3;
                    }
                    else
                    {
                        // Selecting 0 raises cb_rate_SelectionChanged, which stores 0 + 3 = 3 when
                        // wired. A stored index below 3 therefore becomes 3.
                        cb_rate.SelectedIndex = 0;
                    }
                }
            });
        }

        //获取设备的DPI范围
        private void GetDeviceDPI(dynamic obj)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // maxDPI, minDPI and curIndex arrive as strings. int.Parse throws if any of them
                // is not numeric.
                dpi_slider.Maximum = int.Parse(obj.maxDPI);
                dpi_slider.Minimum = int.Parse(obj.minDPI);
                lbl_min_dpi.Content = obj.minDPI;
                lbl_max_dpi.Content = obj.maxDPI;
                // The device's current level becomes dpiIndex and its row is selected.
                Config.Configs.Param.dpiIndex = int.Parse(obj.curIndex);
                list_box.SelectedIndex = Config.Configs.Param.dpiIndex.ToObject<int>();
            }));
        }
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            list_box.Visibility = Visibility.Collapsed;
        }
        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            list_box.Visibility = Visibility.Visible;
        }

        private void cb_rate_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The AddedItems check skips the event raised by cb_rate.Items.Clear in InitRate.
            if (e.AddedItems.Count > 0)
            {
                if (isWifiConnect)
                {
                    Config.Configs.Param.rateIndex = cb_rate.SelectedIndex;
                }
                else
                {
                    // This reverses the offset from InitRate: wired entry 2 is stored as rateIndex
                    // 5.
                    Config.Configs.Param.rateIndex = cb_rate.SelectedIndex + 3;
                }
            }
        }

        private void cb_debounce_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                Config.Configs.Param.debounceIndex = cb_debounce.SelectedIndex;
            }
        }
        //左边切换灵敏度时候触发
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // The slider's DataContext becomes the newly selected level, so the slider's
                // bindings edit that object.
                L8Driver.MouseSensity mouseSensity = e.AddedItems[0] as L8Driver.MouseSensity;
                Console.WriteLine(mouseSensity.title);
                curSensity = mouseSensity;
                dpi_slider.DataContext = mouseSensity;
                Config.Configs.Param.dpiIndex = list_box.SelectedIndex;
            }
        }
        //打开鼠标属性界面
        private void Mouse_Property_Click(object sender, RoutedEventArgs e)
        {
            // Opens the Windows mouse control panel (applet @0 of main.cpl) through rundll32.
            System.Diagnostics.Process.Start("RunDLL32.exe", "shell32.dll,Control_RunDLL main.cpl @0");
        }

        #region TextBox

        private void Txt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox txt = (TextBox)sender;
                SetTextValue(txt, true);
            }
        }

        private void Txt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            short value;
            // Each typed piece must parse as a short. Digits pass, while letters, spaces and lone
            // signs are dropped.
            if (!short.TryParse(e.Text, out value)) e.Handled = true;
        }

        private void Txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txt = (TextBox)sender;
            // Only typing goes on to the slider: text set by the binding, as the rows load, would
            // move the selected level's slider (and value) to another level's value.
            if (!txt.IsKeyboardFocused) return;

            // Replacing the text resets the caret, so it is moved back to the end.
            txt.Text = txt.Text.Replace(" ", "");
            txt.Select(txt.Text.Length, 0);

            SetTextValue(txt, false);
        }

        /// <summary>
        /// While typing, an empty box stays empty, and an in-range value goes straight to the
        /// slider without rounding. An out-of-range value is ignored until it comes back in range:
        /// "50" on the way to "5000" leaves the slider alone until "500". On Enter, empty or
        /// unparsable text becomes 100. Other values are clamped to 100..30000 and then passed
        /// through Utility.Round with 50, so "40000" becomes 30000 before rounding.
        /// </summary>
        void SetTextValue(TextBox tb, bool isEnter = false)
        {
            int value = 100;

            if (tb.Text.Length != 0)
            {
                try
                {
                    value = int.Parse(tb.Text.Trim());
                }
                catch (Exception)
                {
                    value = 100;
                }
            }
            else
            {
                if (isEnter)
                {
                    dpi_slider.Value = value;
                    tb.Text = value.ToString();
                }
                return;
            }

            if (value < 100)
            {
                value = 100;
            }
            else if (value > 30000)
            {
                value = 30000;
            }
            else
            {
                if (!isEnter)
                {
                    dpi_slider.Value = value;
                    tb.Text = value.ToString();
                    return;
                }
            }

            if (isEnter)
            {
                value = Utility.Round(value, 50);
                dpi_slider.Value = value;
                tb.Text = value.ToString();
            }
        }

        /// <summary>
        /// Rewrites only the box text with the same clamping and rounding as Enter; the slider is
        /// not set here.
        /// </summary>
        private void Txt_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = (TextBox)sender;
            int value;
            if (txt.Text.Length == 0 || !int.TryParse(txt.Text, out value))
            {
                // Leaving the box empty, or with text that doesn't parse, resets it to the lowest
                // DPI, as Enter does.
                txt.Text = "100";
            }
            else
            {
                if (value > 30000)
                {
                    txt.Text = "30000";
                }
                else if (value < 100)
                {
                    txt.Text = "100";
                }
                else
                {
                    txt.Text = Utility.Round(value, 50).ToString();
                }
            }
        }
        #endregion
        //颜色选择
        #region Color
        private void list_color_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Stores the chosen Config.Colors entry, as text, in the current level's color.
                curSensity.color = e.AddedItems[0].ToString();
            }
        }
        private void Lbl_Color_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Label lbl = (Label)sender;
            Console.WriteLine(lbl.Background.ToString());
            Console.WriteLine(lbl.Tag);
            // For a SolidColorBrush, ToString gives "#AARRGGBB". Substring(3) drops the "#" and
            // the alpha byte, so "#FF00A0E9" becomes "#00A0E9", the form compared with
            // Config.Colors below.
            var color = "#" + lbl.Background.ToString().Substring(3);
            // Finds the level whose title equals the label's Tag. If none matches, curSensity
            // keeps its previous object.
            foreach (MouseSensity item in JsonData.mouseSensities)
            {

                if (item.title == lbl.Tag)
                {
                    curSensity = item;
                    break;
                }
            }

            var curTitle = curSensity.title;
            Console.WriteLine(curTitle);
            // The last character of the title, minus one, is the row: a title ending in "3"
            // selects row 2. Only single-digit levels map this way. The selection change then
            // resets curSensity and dpiIndex through list_box_SelectionChanged.
            list_box.SelectedIndex = int.Parse(curSensity.title.Substring(curTitle.Length - 1)) - 1;

            Stack_Color.Visibility = Visibility.Visible;
            // The index stays 0 when the colour is not in Config.Colors. If the assignment changes
            // the index, list_color_SelectionChanged writes that entry into curSensity.color.
            var colorIndex = 0;
            for (int i = 0; i < Config.Colors.Length; i++)
            {
                if (Config.Colors[i] == color)
                {
                    colorIndex = i;
                    break;
                }
            }
            list_color.SelectedIndex = colorIndex;
        }

        private void Stack_Color_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Hidden, unlike the Collapsed set at load, keeps the popup's layout space.
            Stack_Color.Visibility = Visibility.Hidden;
        }

        #endregion

        private void cb_lod_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                Config.Configs.Param.lodIndex = cb_lod.SelectedIndex;
            }
        }

        private void cb_rate_GotFocus(object sender, RoutedEventArgs e)
        {
            // Re-selects the level stored in dpiIndex when the rate list gets focus. The debounce,
            // lod and colour handlers below do the same.
            list_box.SelectedIndex = Config.Configs.Param.dpiIndex;
        }

        private void cb_debounce_GotFocus(object sender, RoutedEventArgs e)
        {
            list_box.SelectedIndex = Config.Configs.Param.dpiIndex;
        }

        private void cb_lod_GotFocus(object sender, RoutedEventArgs e)
        {
            list_box.SelectedIndex = Config.Configs.Param.dpiIndex;
        }

        private void Stack_Color_GotFocus(object sender, RoutedEventArgs e)
        {
            list_box.SelectedIndex = Config.Configs.Param.dpiIndex;
        }
    }
}
