/*
 * Drives the main settings page for one mouse model: it tracks whether the device is reachable
 * wired or through its dongle, shows connection and battery icons, switches a frame between
 * sub-pages from a side list, and writes or resets settings for the first two sub-pages.
 * Page_Loaded subscribes to CZNotification messages; device refreshes re-run GetCurrentDevice and
 * the Refresh methods, and preset-text events run PrintPresetText, which launches a process, opens
 * a URL or pastes text by clipboard. Common.Config is the shared state: GetCurrentDevice sets its
 * flags and the refresh, apply and notification code read them. Btn_Back_Click removes the
 * subscriptions again.
 */
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using L8Driver;
using DrateMex3950;
using DrateMex3950.Common;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace DrateMex3950
{
    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    public partial class MainPage : Page
    {
        public MainPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Created anew on each apply; with startTime it lets timer_Manual_Tick report a failure if
        /// the write never finishes.
        /// </summary>
        private DispatcherTimer timerout;
        private DateTime startTime;

        SideMenuItem sideMenuItem = null;
        /// <summary>
        /// Zero-based index of the selected side-menu entry; Button_Click uses it to choose which
        /// settings to write or reset, and starts at 0 to match the first page.
        /// </summary>
        int lastSelectIndex = 0;
        /// <summary>
        /// Mirrors the enabled state set by SetButtonEnable; the timeout timer reads it to decide
        /// whether to keep waiting or stop.
        /// </summary>
        bool isSetComplete = true;

        /// <summary>
        /// Win32 keyboard input injection, used by PressKey.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.Winapi)]
        static extern void
        keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);
        /// <summary>
        /// Serializes EnterPresetText so two paste requests cannot overlap their clipboard writes.
        /// </summary>
        private static readonly object lockTxt = new object();

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Other parts of the program post ENABLE to lock or unlock this page's list and
            // buttons; the handler may run off the UI thread, so it goes through the dispatcher.
            CZNotification.Add("ENABLE", (obj) =>
             {
                 this.Dispatcher.Invoke(new Action(() =>
                 {
                     list_box.IsEnabled = obj;
                     Btn_OK.IsEnabled = obj;
                     Btn_Default.IsEnabled = obj;
                 }));
             });

            CZNotification.Add("DEVICEREFRESH", (obj) =>
            {
                if (obj != null)
                {
                    //该设备的配置已更新
                    LogHelper.logInfo("DrateMex3950 DEVICEREFRESH NOTI: " + obj.devicePID);
                    // Only the two product IDs compared here belong to this page; updates for any
                    // other device are ignored.
                    if (obj.devicePID != 291 && obj.devicePID != 324)
                    {
                        return;
                    }
                    GetCurrentDevice();

                    // Neither wired nor wireless means the device is gone, so the page leaves
                    // through the back path, which also drops these subscriptions.
                    if (!Common.Config.isOpenMouse && !Common.Config.isWirelessConnect)
                    {
                        //2.4g断开 进入蓝牙连接
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            Btn_Back_Click(null, null);
                        }));
                    }
                    else
                    {
                        // Both refresh methods marshal to the dispatcher themselves, so calling
                        // them from the notification thread is fine.
                        RefreshConnectStatus();
                        RefreshBattery();
                    }
                }
            });

            CZNotification.Add("PRESETTEXT", (obj) =>
            {
                LogHelper.logInfo("DrateMex3950 PRESETTEXT NOTI - notiDeviceId:" + obj.deviceId);
                LogHelper.logInfo("PRESETTEXT NOTI - keycode:" + obj.keycode);
                // Accepts the event only when it comes from the current device's main interface or
                // its dongle, so another connected mouse cannot trigger this page's actions.
                if (obj.deviceId == Common.Config.CurrentDevice.mainDeviceInfo.deviceId || obj.deviceId == Common.Config.CurrentDevice.dongleDeviceInfo.deviceId)
                {
                    // Runs on the notifier's thread; a paste blocks that thread for about 300 ms
                    // inside EnterPresetText.
                    PrintPresetText(obj.keycode);
                }
            });

            CZNotification.Add("CHANGELANGUAGE", (obj) =>
            {
                // Re-assigning the DataContext makes the list re-read the menu entries after a
                // language change.
                list_box.DataContext = JsonData.menuInfos;
            });

            // JsonData.Init runs off the UI thread; only the binding is marshalled back.
            Task.Run(async () =>
            {
                JsonData.Init();
                this.Dispatcher.Invoke(new Action(() =>
                {
                    list_box.DataContext = JsonData.menuInfos;
                    // Selecting the first entry raises list_box_SelectionChanged, which navigates
                    // to the first sub-page; menuInfos must hold at least one entry by then.
                    list_box.SelectedItem = JsonData.menuInfos[0];
                }));

            });
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the transition to visible matters: the device is resolved again and the icons
            // redrawn each time the page is shown.
            if ((bool)e.NewValue)
            {
                GetCurrentDevice();
                RefreshConnectStatus();
                RefreshBattery();
            }
        }

        /// <summary>
        /// Resets the three flags, then picks the first entry in the driver's device list whose
        /// name matches the fixed string; if none matches, CurrentDevice keeps whatever it held
        /// before. A non-zero main workmode wins and marks a wired connection; only otherwise does
        /// a non-zero dongle workmode set both dongle flags, so isOpenMouse and isOpenDongle are
        /// never both true.
        /// </summary>
        private void GetCurrentDevice()
        {
            Common.Config.isOpenMouse = false;
            Common.Config.isOpenDongle = false;
            Common.Config.isWirelessConnect = false;
            foreach (var item in L8Driver.Common.Config.MouseDevices)
            {
                if (item.deviceName == "L8 Max 4k NearLink")
                {
                    Common.Config.CurrentDevice = item;
                    break;
                }
            }
            if (Common.Config.CurrentDevice.mainDeviceInfo.workmode != 0)
            {
                Common.Config.isOpenMouse = true;
            }
            else if (Common.Config.CurrentDevice.dongleDeviceInfo.workmode != 0)
            {
                Common.Config.isOpenDongle = true;
                Common.Config.isWirelessConnect = true;
            }
        }

        /// <summary>
        /// Win32 flag 2 marks a key release and flag 1 an extended key, so up sends 3 and down
        /// sends 1; the key value is cut to its low byte as the virtual-key code.
        /// </summary>
        public static void PressKey(System.Windows.Forms.Keys key, bool up)
        {
            if (up)
                keybd_event((byte)key, 0x45, 2 | 1, (UIntPtr)0);
            else
                keybd_event((byte)key, 0x45, 0 | 1, (UIntPtr)0);
        }
        /// <summary>
        /// Maps a keycode string from the device to an action for one of six controls (left, right,
        /// wheel click, key_5, key_4, dpi_key). The 061x00 codes start the control's message as a
        /// process, the 063x00 codes open that same message as a URL, and the 062x00 codes paste
        /// the control's preset_txt. Unknown codes do nothing, and any exception is logged rather
        /// than passed to the notifier.
        /// </summary>
        void PrintPresetText(string keycode)
        {
            try
            {
                LogHelper.logInfo("keycode:" + keycode);

                var str = "";
                var url = "";
                switch (keycode)
                {
                    case "061100":
                        str = Common.Config.Configs.Param.left.message;
                        // An empty message is skipped silently here, whereas OpenUrl shows a tip
                        // for the same case.
                        if (str.Length > 0)
                        {
                            Process.Start(str);
                        }
                        break;
                    case "061200":
                        str = Common.Config.Configs.Param.right.message;
                        if (str.Length > 0)
                        {
                            Process.Start(str);
                        }
                        break;
                    case "061300":
                        str = Common.Config.Configs.Param.wheel_click.message;
                        if (str.Length > 0)
                        {
                            Process.Start(str);
                        }
                        break;
                    case "061600":
                        str = Common.Config.Configs.Param.key_5.message;
                        if (str.Length > 0)
                        {
                            Process.Start(str);
                        }
                        break;
                    case "061700":
                        str = Common.Config.Configs.Param.key_4.message;
                        if (str.Length > 0)
                        {
                            Process.Start(str);
                        }
                        break;
                    case "061800":
                        str = Common.Config.Configs.Param.dpi_key.message;
                        if (str.Length > 0)
                        {
                            Process.Start(str);
                        }
                        break;
                    case "063100":
                        url = Common.Config.Configs.Param.left.message;
                        OpenUrl(url);
                        break;
                    case "063200":
                        url = Common.Config.Configs.Param.right.message;
                        OpenUrl(url);
                        break;
                    case "063300":
                        url = Common.Config.Configs.Param.wheel_click.message;
                        OpenUrl(url);
                        break;
                    case "063600":
                        url = Common.Config.Configs.Param.key_5.message;
                        OpenUrl(url);
                        break;
                    case "063700":
                        url = Common.Config.Configs.Param.key_4.message;
                        OpenUrl(url);
                        break;
                    case "063800":
                        url = Common.Config.Configs.Param.dpi_key.message;
                        OpenUrl(url);
                        break;
                    case "062100":
                        str = Common.Config.Configs.Param.left.preset_txt;
                        EnterPresetText(str);
                        break;
                    case "062200":
                        str = Common.Config.Configs.Param.right.preset_txt;
                        EnterPresetText(str);
                        break;
                    case "062300":
                        str = Common.Config.Configs.Param.wheel_click.preset_txt;
                        EnterPresetText(str);
                        break;
                    case "062600":
                        str = Common.Config.Configs.Param.key_5.preset_txt;
                        EnterPresetText(str);
                        break;
                    case "062700":
                        str = Common.Config.Configs.Param.key_4.preset_txt;
                        EnterPresetText(str);
                        break;
                    case "062800":
                        str = Common.Config.Configs.Param.dpi_key.preset_txt;
                        EnterPresetText(str);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.logInfo("PrintPresetText:" + ex.Message);
            }
        }

        private void OpenUrl(string url)
        {
            try
            {
                if (url.Length > 0)
                {
                    if (url.ToLower().StartsWith("http://") == false && url.ToLower().StartsWith("https://") == false)
                    {
                        url = "http://" + url;
                    }
                    Process.Start(url);
                }
                else
                {
                    // This can be reached from a notification thread, so the message box is shown
                    // through the dispatcher.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBoxDemo.Components.MessageBoxHelper.Info(Utility.LanguageString("button_open_url_tips2"), Utility.LanguageString("tips"), (callback) =>
                        {

                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    }));
                }

            }
            catch (Exception ex)
            {
                LogHelper.logInfo("OpenUrl:" + ex.Message);
            }
        }

        /// <summary>
        /// Puts the text on the clipboard and sends Ctrl+V to the focused window, so the text lands
        /// wherever the user's cursor is.
        /// </summary>
        private void EnterPresetText(string str)
        {
            lock (lockTxt)
            {
                // The WPF clipboard needs a single-threaded apartment, so the work runs on a new
                // thread set to STA before Start.
                Thread th = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        System.Windows.Clipboard.Clear();
                        System.Windows.Clipboard.Flush();
                        System.Windows.Clipboard.SetText(str);
                        System.Windows.Clipboard.Flush();
                        // SendWait returns only after the keystroke is processed, keeping the
                        // clipboard content in place while the paste happens.
                        System.Windows.Forms.SendKeys.SendWait("^{v}");
                    }
                    catch (Exception ex)
                    {
                        LogHelper.logInfo(ex.Message);
                    }
                }));
                th.TrySetApartmentState(ApartmentState.STA);
                th.Start();
                // The lock is held through this pause, so a second request waits at least 300 ms
                // before it replaces the clipboard; the lock does not wait for the paste thread
                // itself to finish.
                Thread.Sleep(300);
            }
        }

        private void Navigation_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Back navigation is cancelled so the frame changes only through the Navigate calls
            // below.
            if (e.NavigationMode == NavigationMode.Back)
            {
                e.Cancel = true;
            }
        }
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var data = (MenuInfo)e.AddedItems[0];
                // Menu ids are one-based strings, so id "3" becomes index 2 and opens the macro
                // page; a non-numeric id throws here.
                lastSelectIndex = int.Parse(data.id) - 1;
                switch (lastSelectIndex)
                {
                    case 0:
                        Navigation.Navigate(PageButton.instance);
                        // The apply/default canvas is shown only for indices 0 and 1, the two
                        // pages Button_Click can write or reset.
                        canvas_button.Visibility = Visibility.Visible;

                        PageButton.instance.jump_action = jump;
                        break;
                    case 1:
                        Navigation.Navigate(PagePerformance.instance);
                        canvas_button.Visibility = Visibility.Visible;
                        break;
                    case 2:
                        Navigation.Navigate(PageMacro.instance);
                        if (PageMacro.instance.tip_action == null)
                        {
                            // The macro page's callback is attached only once, while the
                            // preset-text page's is replaced on every visit.
                            PageMacro.instance.tip_action = tips;
                        }
                        canvas_button.Visibility = Visibility.Hidden;
                        break;
                    case 3:
                        Navigation.Navigate(PagePresetText.instance);
                        PagePresetText.instance.tip_action = tips;
                        canvas_button.Visibility = Visibility.Hidden;
                        break;
                    case 4:
                        Navigation.Navigate(PageSetText.instance);
                        canvas_button.Visibility = Visibility.Hidden;
                        break;
                    case 5:
                        Navigation.Navigate(PageAbout.instance);
                        canvas_button.Visibility = Visibility.Hidden;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the localized saving label for about one second, then hides it from a background
        /// task through the dispatcher.
        /// </summary>
        private void tips(bool b)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Lbl_Tips_Details.Content = Utility.LanguageString("tips_saving");
                this.Border_Tips.Visibility = Visibility.Visible;
                Task.Run(async () =>
                {
                    await Task.Delay(1000);
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        this.Border_Tips.Visibility = Visibility.Hidden;
                    }));
                });
            }));
        }

        /// <summary>
        /// Lets the button page switch tabs: setting SelectedIndex raises
        /// list_box_SelectionChanged, which does the navigation, to the macro page when macro is
        /// true and the preset-text page otherwise.
        /// </summary>
        private void jump(bool b, bool macro)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (macro)
                {
                    list_box.SelectedIndex = 2;
                }
                else
                {
                    list_box.SelectedIndex = 3;
                }
            }));
        }

        /// <summary>
        /// A Tag of "111" means apply; any other tag means reset to defaults followed by an apply.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            if (button.Tag.ToString() == "111")
            {
                // The device writes run on a worker thread so the UI stays responsive; controls
                // are disabled and the timer started before the write begins.
                Task.Run(() =>
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        SetButtonEnable(false);
                        timerout = new DispatcherTimer();
                        timerout.Interval = TimeSpan.FromSeconds(5);
                        timerout.Tick += new EventHandler(timer_Manual_Tick);//开启定时器事件
                        startTime = DateTime.Now;
                        timerout.Start();
                    }));

                    string success = "";
                    switch (lastSelectIndex)
                    {
                        case 0:
                            // Only the button and performance pages are written; for other indices
                            // the box still reports completion with nothing sent.
                            success = JsonData.Set_MouseButton();
                            break;
                        case 1:
                            success = JsonData.Set_Performance();
                            break;
                        default:
                            break;
                    }

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        SetButtonEnable(true);
                        var txt = Utility.LanguageString("tips_setting_complete");
                        MessageBoxDemo.Components.MessageBoxHelper.Info(txt, Utility.LanguageString("tips"), (callback) =>
                        {

                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    }));
                });
            }
            else
            {
                switch (lastSelectIndex)
                {
                    case 0:
                        JsonData.Default_MouseButton();
                        break;

                    case 1:
                        JsonData.Default_Performance();
                        break;
                    default:
                        break;
                }
                //刷新
                Button_Click(this.Btn_OK, null);
            }




        }

        /// <summary>
        /// Fires every 5 seconds; while a write is pending it gives up once 60 seconds have passed
        /// since startTime, re-enables the controls and shows the failure text. After
        /// SetButtonEnable(true) the next tick just stops the timer.
        /// </summary>
        void timer_Manual_Tick(object sender, EventArgs e)
        {
            if (!isSetComplete)
            {
                TimeSpan time = DateTime.Now - startTime;
                if (time.TotalSeconds >= 60)
                {
                    (sender as DispatcherTimer).Stop();
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        SetButtonEnable(true);
                        MessageBoxDemo.Components.MessageBoxHelper.Info(Utility.LanguageString("tips_setting_failed"), Utility.LanguageString("tips"), (callback) =>
                        {

                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    }));
                }
            }
            else
            {
                (sender as DispatcherTimer).Stop();
            }

        }
        /// <summary>
        /// Besides toggling its own controls and the progress tip, it posts ENABLE so other
        /// subscribers follow; this page's own ENABLE handler applies the same state again.
        /// </summary>
        private void SetButtonEnable(bool enable = true)
        {
            isSetComplete = enable;
            if (enable)
            {
                Border_Tips.Visibility = Visibility.Hidden;
                Btn_OK.IsEnabled = true;
                Btn_Default.IsEnabled = true;
                list_box.IsEnabled = true;
                CZNotification.Post("ENABLE", true);
            }
            else
            {
                Lbl_Tips_Details.Content = Utility.LanguageString("tips_setting");
                Border_Tips.Visibility = Visibility.Visible;
                Btn_Default.IsEnabled = false;
                Btn_OK.IsEnabled = false;
                list_box.IsEnabled = false;
                CZNotification.Post("ENABLE", false);
            }

        }
        public void RefreshConnectStatus()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // The icons show only for a wired device or a wireless one reached through its
                // dongle; anything else hides both connection and battery icons.
                if (!Common.Config.isOpenMouse && !(Common.Config.isWirelessConnect && Common.Config.isOpenDongle))
                {
                    Img_Connect.Visibility = Visibility.Hidden;
                    Img_Battery.Visibility = Visibility.Hidden;
                }
                else
                {
                    Img_Connect.Visibility = Visibility.Visible;
                    if (Common.Config.isOpenMouse)
                    {
                        Img_Connect.Source = new BitmapImage(new Uri("pack://application:,,,/Image/connect_usb.png"));
                    }
                    else
                    {
                        // The wireless icon is read from a different resource path than the other
                        // images.
                        Img_Connect.Source = new BitmapImage(new Uri("pack://application:,,,/DrateMex3950/Image/connect_wifi.png"));
                    }
                }
            }));

        }
        /// <summary>
        /// A wired device always shows battery0. Wireless levels are copied to batteryLevel and
        /// mapped by range: up to 25 gives battery1, 26 to 50 battery2, 51 to 75 battery3, 76 to
        /// 100 battery4, so 60 shows battery3; a value above 100 falls back to battery0.
        /// </summary>
        public void RefreshBattery(bool read = true)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (!Common.Config.isOpenMouse && !(Common.Config.isWirelessConnect && Common.Config.isOpenDongle))
                {
                    Img_Connect.Visibility = Visibility.Hidden;
                    Img_Battery.Visibility = Visibility.Hidden;
                }
                else
                {
                    Img_Battery.Visibility = Visibility.Visible;
                    if (Common.Config.isOpenMouse)
                    {
                        Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery0.png"));
                    }
                    else
                    {
                        Common.Config.batteryLevel = Common.Config.CurrentDevice.battery;
                        if (Common.Config.batteryLevel <= 25)
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery1.png"));
                        }
                        else if (25 < Common.Config.batteryLevel && Common.Config.batteryLevel <= 50)
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery2.png"));
                        }
                        else if (50 < Common.Config.batteryLevel && Common.Config.batteryLevel <= 75)
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery3.png"));
                        }
                        else if (75 < Common.Config.batteryLevel && Common.Config.batteryLevel <= 100)
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery4.png"));
                        }
                        else
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery0.png"));
                        }
                    }

                }
            }));

        }

        /// <summary>
        /// MESSAGEBOXCLOSE goes out first, so any open box closes before the page hides. ENABLE,
        /// PRESETTEXT, DEVICEREFRESH and CHANGELANGUAGE are removed here and added again in
        /// Page_Loaded.
        /// </summary>
        private void Btn_Back_Click(object sender, RoutedEventArgs e)
        {
            CZNotification.Post("MESSAGEBOXCLOSE", true);
            CZNotification.RemoveAll("ENABLE");
            CZNotification.RemoveAll("PRESETTEXT");
            CZNotification.RemoveAll("DEVICEREFRESH");
            CZNotification.RemoveAll("CHANGELANGUAGE");
            this.Hide();
            // GOBACK is posted only after the handlers are removed and the page is hidden, so
            // whatever handles it acts on a page that no longer reacts to device events.
            CZNotification.Post("GOBACK", true);
        }
    }
}
