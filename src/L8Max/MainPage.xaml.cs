/*
 * Hosts the settings screen for one mouse model and ties device events to UI and OS actions.
 * Page_Loaded registers notification handlers and loads the menu data on a background task.
 * Selecting a menu entry sets lastSelectIndex and navigates the frame to that entry's page.
 * Button_Click uses lastSelectIndex to save or reset settings on a worker task, locking the UI and
 * running a timeout timer until the save returns. Device keycodes from PRESETTEXT launch stored
 * messages, open URLs, or paste preset text. Btn_Back_Click removes every registered handler
 * before the page hides.
 */
using HandyControl.Tools.Extension;
using L8Driver;
using L8Max.Common;
using MessageBoxDemo.Components;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using windows_daltazo_cfu;

namespace L8Max
{
    /// <summary>
    /// MainPage.xaml 的交互逻辑
    /// </summary>
    public partial class MainPage : Page
    {
        /// <summary>
        /// 键盘事件
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
        static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);
        /// <summary>
        /// Recreated on every save in Button_Click; it ticks every 5 seconds and calls
        /// timer_Manual_Tick, which stops it.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timerout;
        /// <summary>
        /// Set when a save starts; timer_Manual_Tick measures elapsed time from it.
        /// </summary>
        private DateTime startTime;
        private HandyControl.Controls.SideMenuItem sideMenuItem = null;
        /// <summary>
        /// Zero-based index of the selected menu entry, taken from its 1-based id; Button_Click
        /// reads it to choose which settings group to save or reset.
        /// </summary>
        private int lastSelectIndex = 0;
        /// <summary>
        /// False from SetButtonEnable(false) until SetButtonEnable(true); timer_Manual_Tick reads
        /// it to tell whether a save is still running.
        /// </summary>
        private bool isSetComplete = true;
        /// <summary>
        /// Static, so preset-text pastes from every instance of this page are serialized through
        /// one lock.
        /// </summary>
        private static readonly object lockTxt = new object();

        #region Init
        public MainPage()
        {
            InitializeComponent();
        }


        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // ENABLE carries a bool and mirrors the enabled state of the menu and both action
            // buttons; SetButtonEnable posts it.
            L8Driver.CZNotification.Add("ENABLE", (obj) =>
            {
                Dispatcher.Invoke(() =>
                {
                    list_box.IsEnabled = obj;
                    Btn_OK.IsEnabled = obj;
                    Btn_Default.IsEnabled = obj;
                });
            });

            L8Driver.CZNotification.Add("DEVICEREFRESH", (obj) =>
            {
                if (obj != null)
                {
                    // Events with no PID, or with a PID other than the two accepted here, are
                    // ignored.
                    if (obj.devicePID == null)
                        return;
                    LogHelper.logInfo($"L8MaxDaltazo DEVICEREFRESH NOTI: {obj.devicePID}");
                    if (obj.devicePID != RtkCfu.PID_MAX && obj.devicePID != RtkCfu.DONGLE_PID_MAX)
                        return;

                    // Device state is rebuilt first, so the connection checks below use the flags
                    // GetCurrentDevice has just set.
                    GetCurrentDevice();
                    if (!L8Max.Common.Config.isOpenMouse && !Config.isWirelessConnect)
                    {
                        // With neither a wired nor a wireless connection left, the page leaves
                        // through the back handler on the UI thread, which also unregisters these
                        // handlers.
                        Dispatcher.Invoke(() => { Btn_Back_Click(null, null); });
                    }
                    else
                    {
                        RefreshBattery();
                    }
                }
            });

            L8Driver.CZNotification.Add("PRESETTEXT", obj =>
            {
                LogHelper.logInfo($"L8MaxDaltazo PRESETTEXT NOTI - notiDeviceId:{obj.deviceId}");
                LogHelper.logInfo($"PRESETTEXT NOTI - keycode:{obj.keycode}");
                // Only keycodes from the current device's main or dongle id are acted on; events
                // from other devices are dropped.
                if (obj.deviceId != L8Max.Common.Config.CurrentDevice.mainDeviceInfo.deviceId && obj.deviceId != L8Max.Common.Config.CurrentDevice.dongleDeviceInfo.deviceId)
                    return;
                PrintPresetText(obj.keycode);
            });
            L8Driver.CZNotification.Add("CHANGELANGUAGE", (obj) =>
            {
                list_box.DataContext = L8Max.Common.JsonData.menuInfos;
            });

            // Menu data is loaded off the UI thread, then bound on it. Selecting entry 0 fires
            // list_box_SelectionChanged, which opens the first page. This assumes menuInfos has at
            // least one entry.
            Task.Run(async () =>
            {
                L8Max.Common.JsonData.Init();
                Dispatcher.Invoke(() =>
                {
                    list_box.DataContext = L8Max.Common.JsonData.menuInfos;
                    list_box.SelectedItem = L8Max.Common.JsonData.menuInfos[0];
                });
            });
        }
        
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (((bool)e.NewValue))
            {
                GetCurrentDevice();
                RefreshBattery();
            }
        }
        #endregion

        /// <summary>
        /// Resets all three connection flags, picks the device whose name matches, and sets the
        /// flags from its work modes. If no device matches, CurrentDevice keeps its earlier value.
        /// A nonzero main work mode counts as wired and takes priority. Otherwise a nonzero dongle
        /// work mode marks both dongle and wireless. If both are zero, every flag stays false.
        /// </summary>
        private void GetCurrentDevice()
        {
            L8Max.Common.Config.isOpenMouse = false;
            L8Max.Common.Config.isOpenDongle = false;
            L8Max.Common.Config.isWirelessConnect = false;
            foreach (var item in L8Driver.Common.Config.MouseDevices)
            {
                if (item.deviceName == "L8 Max 8k Daltazo") 
                {
                    Config.CurrentDevice = item;
                    break;
                }
            }

            if (L8Max.Common.Config.CurrentDevice.mainDeviceInfo.workmode != 0)
            {
                L8Max.Common.Config.isOpenMouse = true;
            }
            else if (L8Max.Common.Config.CurrentDevice.dongleDeviceInfo.workmode != 0)
            {
                L8Max.Common.Config.isOpenDongle = true;
                L8Max.Common.Config.isWirelessConnect = true;
            }
        }

        /// <summary>
        /// Sends a synthetic key event through keybd_event. Flag 0x0001 is KEYEVENTF_EXTENDEDKEY,
        /// and a key-up adds 0x0002 (KEYEVENTF_KEYUP). The key is narrowed to its low byte.
        /// </summary>
        public static void PressKey(System.Windows.Forms.Keys key, bool up)
        {
            if (up)
            {
                keybd_event((byte)key, 0x45, 0x02 | 0x0001, UIntPtr.Zero);
            }
            else
            {
                keybd_event((byte)key, 0x45, 0x0001, UIntPtr.Zero);
            }
        }

        /// <summary>
        /// presettext
        /// </summary>
        /// <param name="keycode"></param>
        private void PrintPresetText(string keycode)
        {
            Console.WriteLine("keycode:" + keycode);
            string url;
            string presettxt;
            // Codes fall into three groups by their second pair of digits. 11 passes the button's
            // message straight to Process.Start when it is non-empty. 31 sends the same field
            // through OpenUrl. 21 pastes the button's preset_txt. The third pair selects the
            // button. For example, "063600" opens key_5.message as a URL. "06fefe" and unknown
            // codes do nothing.
            switch (keycode)
            {
                case "061100":
                    url = Config.Configs.Param.left.message;
                    if (url.Length != 0)
                    {
                        System.Diagnostics.Process.Start(url);
                    }
                    break;
                case "061200":
                    url = Config.Configs.Param.right.message;
                    if (url.Length != 0)
                    {
                        System.Diagnostics.Process.Start(url);
                    }
                    break;
                case "061300":
                    url = Config.Configs.Param.wheel_click.message;
                    if (url.Length != 0)
                    {
                        System.Diagnostics.Process.Start(url);
                    }
                    break;
                case "061600":
                    url = Config.Configs.Param.key_5.message;
                    if (url.Length != 0)
                    {
                        System.Diagnostics.Process.Start(url);
                    }
                    break;
                case "061700":
                    url = Config.Configs.Param.key_4.message;
                    if (url.Length != 0)
                    {
                        System.Diagnostics.Process.Start(url);
                    }
                    break;
                case "061800":
                    url = Config.Configs.Param.dpi_key.message;
                    if (url.Length != 0)
                    {
                        System.Diagnostics.Process.Start(url);
                    }
                    break;
                case "063100":
                    url = Config.Configs.Param.left.message;
                    OpenUrl(url);
                    break;
                case "063200":
                    url = Config.Configs.Param.right.message;
                    OpenUrl(url);
                    break;
                case "063300":
                    url = Config.Configs.Param.wheel_click.message;
                    OpenUrl(url);
                    break;
                case "063600":
                    url = Config.Configs.Param.key_5.message;
                    OpenUrl(url);
                    break;
                case "063700":
                    url = Config.Configs.Param.key_4.message;
                    OpenUrl(url);
                    break;
                case "063800":
                    url = Config.Configs.Param.dpi_key.message;
                    OpenUrl(url);
                    break;
                case "062100":
                    presettxt = Config.Configs.Param.left.preset_txt;
                    EnterPresetText(presettxt);
                    break;
                case "062200":
                    presettxt = Config.Configs.Param.right.preset_txt;
                    EnterPresetText(presettxt);
                    break;
                case "062300":
                    presettxt = Config.Configs.Param.wheel_click.preset_txt;
                    EnterPresetText(presettxt);
                    break;
                case "062600":
                    presettxt = Config.Configs.Param.key_5.preset_txt;
                    EnterPresetText(presettxt);
                    break;
                case "062700":
                    presettxt = Config.Configs.Param.key_4.preset_txt;
                    EnterPresetText(presettxt);
                    break;
                case "062800":
                    presettxt = Config.Configs.Param.dpi_key.preset_txt;
                    EnterPresetText(presettxt);
                    break;
                case "06fefe":
                    break;
            }
        }


        #region OpenUrl

        /// <summary>
        /// openurl
        /// </summary>
        /// <param name="url"></param>
        private void OpenUrl(string url)
        {
            try
            {
                if (url.Length != 0)
                {
                    if (!url.ToLower().StartsWith("http://") && !url.ToLower().StartsWith("https://"))
                    {
                        url = "http://" + url;
                    }
                    System.Diagnostics.Process.Start(url);
                }
                else
                {
                    Dispatcher.Invoke(() => { String title = L8Driver.Utility.LanguageString("button_open_url_tips2"); MessageBoxHelper.Info(title, L8Driver.Utility.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK); });
                }
            }
            catch (Exception e)
            {
                LogHelper.logInfo("OpenUrl:" + e.Message);
            }
        }
        #endregion

        #region EnterPresetText

        /// <summary>
        /// enterpresettext
        /// </summary>
        /// <param name="str"></param>
        private void EnterPresetText(string str)
        {
            lock (lockTxt)
            {
                // The WPF Clipboard must be used from an STA thread, so the work runs on a new
                // thread set to STA before it starts.
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        System.Windows.Clipboard.Clear(); System.Windows.Clipboard.Flush();
                        System.Windows.Clipboard.SetText(str);
                        System.Windows.Clipboard.Flush();
                        // SendWait blocks this worker thread until the Ctrl+V keystrokes are
                        // processed.
                        System.Windows.Forms.SendKeys.SendWait("^{v}");
                    }
                    catch (Exception e) { LogHelper.logInfo(e.Message); }
                });
                thread.TrySetApartmentState(ApartmentState.STA);
                thread.Start();

                // The lock is held for 300 ms after the thread starts, so back-to-back preset keys
                // are spaced at least that far apart.
                Thread.Sleep(300);
            }
        }

        #endregion                
        /// <summary>
        /// Back navigation in the frame is cancelled, so the shown page changes only through the
        /// menu selection.
        /// </summary>
        private void Navigation_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                e.Cancel = true;
            }
        }
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                MenuInfo menuInfo = (MenuInfo)e.AddedItems[0];
                // Menu ids are 1-based numeric strings; id "3" gives index 2, the macro page. A
                // non-numeric id makes int.Parse throw.
                lastSelectIndex = int.Parse(menuInfo.id) - 1;
                switch (lastSelectIndex)
                {
                    case 0:
                        // The page instances are shared singletons. The OK and Default canvas is
                        // shown only for indices 0 and 1, the two groups Button_Click can save or
                        // reset.
                        Navigation.Navigate(PageButton.instance);
                        canvas_button.Visibility = Visibility.Visible;
                        PageButton.instance.jump_action = jump;
                        break;
                    case 1:
                        Navigation.Navigate(PagePerformance.instance);
                        canvas_button.Visibility = Visibility.Visible;
                        break;
                    case 2:
                        Navigation.Navigate(PageMacro.instance);
                        // The macro page's callback is set only while it is null, so an existing
                        // one is kept. The preset-text page's callback is replaced on every visit.
                        if (PageMacro.instance.tip_action == null)
                        {
                            PageMacro.instance.tip_action = tips;
                        }
                        canvas_button.Visibility = Visibility.Collapsed;
                        break;
                    case 3:
                        Navigation.Navigate(PagePresetText.instance);
                        PagePresetText.instance.tip_action = tips;
                        canvas_button.Visibility = Visibility.Collapsed;
                        break;
                    case 4:
                        Navigation.Navigate(PageSetText.instance);
                        canvas_button.Visibility = Visibility.Collapsed;
                        break;
                    case 5:
                        Navigation.Navigate(PageAbout.instance);
                        canvas_button.Visibility = Visibility.Collapsed;
                        break;
                }
            }
        }

        /// <summary>
        /// tips
        /// </summary>
        /// <param name="b"></param>
        private void tips(bool b)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                Lbl_Tips_Details.Content = L8Driver.Utility.LanguageString("tips_saving");
                Border_Tips.Visibility = Visibility.Visible;

                Task.Run(async () =>
                {
                    await Task.Delay(1000);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Border_Tips.Visibility = Visibility.Hidden;
                    });
                });
            });
        }

        /// <summary>
        /// jump
        /// </summary>
        /// <param name="b"></param>
        private void jump(bool b, bool macro)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (macro)
                {
                    list_box.SelectedIndex = 2;
                }
                else
                {
                    list_box.SelectedIndex = 3;
                }
            });
        }

        /// <summary>
        /// setting 点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Tag "111" marks the save path; any other tag resets the current group to defaults
            // and then saves it.
            Button btn = (Button)sender;
            if (btn.Tag.ToString() == "111")
            {
                Task.Run(() =>
                {
                    // Invoke is synchronous, so the UI is locked and the timeout timer is running
                    // before the blocking Set_ call starts on the pool thread.
                    Dispatcher.Invoke(() =>
                    {
                        SetButtonEnable(false);
                        timerout = new System.Windows.Threading.DispatcherTimer();
                        timerout.Interval = TimeSpan.FromSeconds(5);
                        timerout.Tick += new EventHandler(timer_Manual_Tick);
                        startTime = DateTime.Now;
                        timerout.Start();
                    });
                    string result = "";
                    // Only indices 0 and 1 have a save call. Other indices still go through the
                    // lock, unlock and completion message.
                    switch (lastSelectIndex)
                    {
                        case 0:
                            result = L8Max.Common.JsonData.Set_MouseButton();
                            break;
                        case 1:
                            result = L8Max.Common.JsonData.Set_Performance();
                            break;
                    }
                    Dispatcher.Invoke(() =>
                    {
                        SetButtonEnable(true);
                        string message = L8Driver.Utility.LanguageString("tips_setting_complete");
                        MessageBoxHelper.Info(message, L8Driver.Utility.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                    });
                });
            }
            else
            {
                switch (lastSelectIndex)
                {
                    case 0:
                        L8Max.Common.JsonData.Default_MouseButton();
                        break;
                    case 1:
                        L8Max.Common.JsonData.Default_Performance();
                        break;
                }
                // Re-enters with Btn_OK as sender so the save path runs with the defaults just
                // applied. This depends on that button's Tag being "111".
                Button_Click(Btn_OK, null);
            }
        }

        /// <summary>
        /// 執行Manual設定時的 Timer 事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_Manual_Tick(Object sender, EventArgs e)
        {
            if (!isSetComplete)
            {
                double total = (DateTime.Now - startTime).TotalSeconds;
                if (total >= 60)
                {
                    ((System.Windows.Threading.DispatcherTimer)sender).Stop();
                    Dispatcher.Invoke(() =>
                    {
                        SetButtonEnable(true);
                        string message = L8Driver.Utility.LanguageString("tips_setting_failed");
                        MessageBoxHelper.Info(message, L8Driver.Utility.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                    });
                }
            }
            else
            {
                ((System.Windows.Threading.DispatcherTimer)sender).Stop();
            }
        }

        /// <summary>
        /// ButtonEnable
        /// </summary>
        /// <param name="enable"></param>
        private void SetButtonEnable(bool enable = true)
        {
            // isSetComplete follows the enabled state, so it is false exactly while the controls
            // are locked for a save.
            isSetComplete = enable;
            if (enable)
            {
                Border_Tips.Visibility = Visibility.Hidden;
                Btn_OK.IsEnabled = true;
                Btn_Default.IsEnabled = true;
                list_box.IsEnabled = true;
                // Other ENABLE subscribers, including the handler from Page_Loaded, get the same
                // state as these controls.
                L8Driver.CZNotification.Post("ENABLE", true);
            }
            else
            {
                Lbl_Tips_Details.Content = L8Driver.Utility.LanguageString("tips_setting");
                Border_Tips.Visibility = Visibility.Visible;
                Btn_Default.IsEnabled = false;
                Btn_OK.IsEnabled = false;
                list_box.IsEnabled = false;
                L8Driver.CZNotification.Post("ENABLE", false);
            }
        }

        /// <summary>
        /// 刷新电量
        /// </summary>
        public void RefreshBattery()
        {
            // Runs on the UI thread because callers include notification handlers on other
            // threads.
            Dispatcher.Invoke(() =>
            {
                Img_Battery.Visibility = Visibility.Visible;

                // When connected by wire, the battery0 image is shown and the stored battery level
                // is not read.
                if (L8Max.Common.Config.isOpenMouse)
                {
                    Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Image/battery0.png"));
                }
                else
                {
                    Config.batteryLevel = Config.CurrentDevice.battery;
                    if (L8Max.Common.Config.isOpenDongle && Config.isWirelessConnect)
                    {
                        // The level is split into quarters. For example, 40 falls in (25, 50] and
                        // shows battery2. Values of 25 or less show battery1. A value above 100
                        // shows battery0.
                        if (Config.batteryLevel <= 25)
                        {
                            Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Image/battery1.png"));
                        }
                        else if (Config.batteryLevel > 25 && Config.batteryLevel <= 50)
                        {
                            Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Image/battery2.png"));
                        }
                        else if (Config.batteryLevel > 50 && Config.batteryLevel <= 75)
                        {
                            Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Image/battery3.png"));
                        }
                        else if (Config.batteryLevel > 75 && Config.batteryLevel <= 100)
                        {
                            Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Image/battery4.png"));
                        }
                        else
                        {
                            Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Image/battery0.png"));
                        }
                    }
                    else
                    {
                        // With no wired or wireless connection, the battery icon is hidden.
                        Img_Battery.Visibility = Visibility.Hidden;
                    }

                }
            });
        }

        /// <summary>
        /// 返回按鈕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Back_Click(object sender, RoutedEventArgs e)
        {
            // Any open message box is asked to close, and the handlers added in Page_Loaded are
            // removed, so that events stop reaching this page after it hides.
            CZNotification.Post("MESSAGEBOXCLOSE", true);
            CZNotification.RemoveAll("ENABLE");
            CZNotification.RemoveAll("PRESETTEXT");
            CZNotification.RemoveAll("DEVICEREFRESH");
            CZNotification.RemoveAll("CHANGELANGUAGE");
            this.Hide();
            // GOBACK is posted last, after the handlers are removed and the page is hidden.
            CZNotification.Post("GOBACK", true);
        }
    }
}
