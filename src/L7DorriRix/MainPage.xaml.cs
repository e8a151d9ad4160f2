/*
 * Hosts the settings shell for one mouse: a side list whose selection navigates a frame to
 * singleton sub-pages, Apply/Default buttons that push button or performance settings, and a
 * connection and battery indicator. Page_Loaded subscribes to CZNotification messages. Device
 * refreshes re-run GetCurrentDevice, which rewrites shared static flags in
 * L7DorriRix.Common.Config that RefreshConnectStatus and RefreshBattery then read. Preset-text
 * notifications from the device are routed by keycode to open a URL, start a process, or paste
 * text through the clipboard and a simulated Ctrl+V. Btn_Back_Click removes the subscriptions,
 * hides the page and posts GOBACK, so the handlers live only from load until back.
 */
using HandyControl.Tools.Extension;
using L8Driver;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Windows.Threading;
using static L8Driver.Common.ModelConfig<L7DorriRix.Common.Config>;

namespace L7DorriRix
{
    /// <summary>
    /// MainPage.xaml 的交互逻辑
    /// </summary>
    public partial class MainPage : Page
    {
        private HandyControl.Controls.SideMenuItem sideMenuItem = null;
        /// <summary>
        /// Zero-based index of the selected side-menu entry. Button_Click reads it to decide which
        /// settings group Apply and Default act on.
        /// </summary>
        private int lastSelectIndex = 0;
        /// <summary>
        /// Watchdog created anew on each Apply. It ticks every 5 seconds and reports failure if the
        /// apply has not finished within 60 seconds.
        /// </summary>
        DispatcherTimer timerout;
        /// <summary>
        /// Moment the current Apply started. timer_Manual_Tick measures the 60-second limit from
        /// here.
        /// </summary>
        private DateTime startTime;
        /// <summary>
        /// False while an Apply is in progress. Only SetButtonEnable writes it, and
        /// timer_Manual_Tick reads it to decide whether to keep waiting.
        /// </summary>
        private bool isSetComplete = true;
        /// <summary>
        /// Static, so every instance of the page shares one lock. EnterPresetText holds it to space
        /// out successive paste operations.
        /// </summary>
        private static readonly object lockTxt = new object();
        public MainPage()
        {
            InitializeComponent();
        }


        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Any poster of ENABLE, including SetButtonEnable on this page, toggles the list and
            // both buttons. Dispatcher.Invoke is needed because posts can arrive from non-UI
            // threads.
            CZNotification.Add("ENABLE", obj =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.list_box.IsEnabled = obj;
                    this.Btn_OK.IsEnabled = obj;
                    this.Btn_Default.IsEnabled = obj;
                });
            });


            CZNotification.Add("DEVICEREFRESH", obj =>
            {
                if (obj != null)
                {
                    LogHelper.logInfo(string.Format("L7DorriRix DEVICEREFRESH NOTI: {0}", (object)obj.devicePID));
                    // Only PIDs 435 and 516 (0x1B3, 0x204) belong to this page. If neither a wired nor a wireless
                    // connection remains, the page hides itself and asks the host to go back.
                    if (obj.devicePID != 435 && obj.devicePID != 516)
                    {
                        return;
                    }
                    // Re-reads the device list before the flags below are tested, so the decision
                    // reflects the new connection state.
                    GetCurrentDevice();
                    if (!L7DorriRix.Common.Config.isOpenMouse && !L7DorriRix.Common.Config.isWirelessConnect)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            Btn_Back_Click(null, null);
                        });
                    }
                    else
                    {
                        RefreshConnectStatus();
                        RefreshBattery(true);
                    }
                }
            });

            CZNotification.Add("PRESETTEXT", obj =>
            {
                LogHelper.logInfo(string.Format("L7DorriRix PRESETTEXT NOTI - notiDeviceId:{0}", (object)obj.deviceId));
                LogHelper.logInfo(string.Format("PRESETTEXT NOTI - keycode:{0}", (object)obj.keycode));
                // Ignores preset events from other devices: the event's deviceId must equal the
                // wired or the dongle id of the current device.
                if (obj.deviceId != L7DorriRix.Common.Config.CurrentDevice.mainDeviceInfo.deviceId
                    && obj.deviceId != L7DorriRix.Common.Config.CurrentDevice.dongleDeviceInfo.deviceId)
                {
                    return;
                }
                this.PrintPresetText(obj.keycode);
            });

            CZNotification.Add("CHANGELANGUAGE", obj =>
            {
                // Re-assigning the same menu list re-binds the list, so its item texts refresh in
                // the new language.
                this.list_box.DataContext = L7DorriRix.Common.JsonData.menuInfos;
            });

            // JsonData.Init runs off the UI thread. Selecting the first menu item afterwards
            // raises list_box_SelectionChanged, which navigates the frame to the first sub-page.
            Task.Run(async () =>
            {
                L7DorriRix.Common.JsonData.Init();
                this.Dispatcher.Invoke(() =>
                {
                    this.list_box.DataContext = L7DorriRix.Common.JsonData.menuInfos;
                    this.list_box.SelectedItem = L7DorriRix.Common.JsonData.menuInfos[0];
                });
            });
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs only when the page becomes visible, so returning to the page re-detects the
            // device and redraws both indicators.
            if ((bool)e.NewValue)
            {
                GetCurrentDevice();
                RefreshConnectStatus();
                RefreshBattery(true);
            }
        }

        /// <summary>
        /// Clears all three connection flags, then picks the first MouseDevices entry whose
        /// deviceName equals the hard-coded name. If none matches, CurrentDevice keeps its previous
        /// value. A non-zero wired workmode wins. Only when it is zero does a non-zero dongle
        /// workmode set both isOpenDongle and isWirelessConnect. So at most one connection kind is
        /// flagged, and with both at zero the device counts as disconnected.
        /// </summary>
        private void GetCurrentDevice()
        {
            L7DorriRix.Common.Config.isOpenMouse = false;
            L7DorriRix.Common.Config.isOpenDongle = false;
            L7DorriRix.Common.Config.isWirelessConnect = false;

            foreach (L8Driver.Common.Config.Device device in L8Driver.Common.Config.MouseDevices)
            {
                if (device.deviceName == "L7 Air NearLink")
                {
                    L7DorriRix.Common.Config.CurrentDevice = device;
                    break;
                }
            }
            if (L7DorriRix.Common.Config.CurrentDevice.mainDeviceInfo.workmode != 0)
            {
                L7DorriRix.Common.Config.isOpenMouse = true;
            }
            else
            {
                if (L7DorriRix.Common.Config.CurrentDevice.dongleDeviceInfo.workmode != 0)
                {
                    L7DorriRix.Common.Config.isOpenDongle = true;
                    L7DorriRix.Common.Config.isWirelessConnect = true;
                }
            }
        }

        /// <summary>
        /// Win32 keybd_event synthesizes a key event. In the flags, 0x2 is KEYEVENTF_KEYUP and
        /// 0x0001 is KEYEVENTF_EXTENDEDKEY.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
        static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        /// <summary>
        /// 模拟按下按键 true按键弹起，false按键按下
        /// </summary>
        public static void PressKey(System.Windows.Forms.Keys key, bool up)
        {
            // Both branches mark the event as an extended key and pass the same scan code. They
            // differ only in the key-up flag, so a full press needs a call with false followed by
            // a call with true.
            if (up)
            {
                keybd_event((byte)key, 0x45, 0x2 | 0x0001, (UIntPtr)0);
            }
            else
            {
                keybd_event((byte)key, 0x45, 0x0 | 0x0001, (UIntPtr)0);
            }
        }
        /// <summary>
        /// Routes a device keycode to an action. The 063x codes open the key's message as a URL,
        /// 062x codes paste the key's preset_txt, and 061x codes start the key's message as a
        /// process. The digit after 06x picks the key: 1 left, 2 right, 3 wheel_click, 6 key_5, 7
        /// key_4, 8 dpi_key. For example, "062600" pastes key_5.preset_txt. Unknown codes do
        /// nothing, and any exception, including a null text, is only logged.
        /// </summary>
        private void PrintPresetText(string keycode)
        {
            try
            {
                LogHelper.logInfo("keycode:" + keycode);
                string txt;
                switch (keycode)
                {
                    /// 浏览器 - web地址
                    case "063100":
                        txt = L7DorriRix.Common.Config.Configs.Param.left.message;
                        OpenUrl(txt);
                        break;
                    case "063200":
                        txt = L7DorriRix.Common.Config.Configs.Param.right.message;
                        OpenUrl(txt);
                        break;
                    case "063300":
                        txt = L7DorriRix.Common.Config.Configs.Param.wheel_click.message;
                        OpenUrl(txt);
                        break;
                    case "063600":
                        txt = L7DorriRix.Common.Config.Configs.Param.key_5.message;
                        OpenUrl(txt);
                        break;
                    case "063700":
                        txt = L7DorriRix.Common.Config.Configs.Param.key_4.message;
                        OpenUrl(txt);
                        break;
                    case "063800":
                        txt = L7DorriRix.Common.Config.Configs.Param.dpi_key.message;
                        OpenUrl(txt);
                        break;

                    /// 预设文本 - 输入预设文本
                    case "062100":
                        txt = L7DorriRix.Common.Config.Configs.Param.left.preset_txt;
                        EnterPresetText(txt);
                        break;
                    case "062200":
                        txt = L7DorriRix.Common.Config.Configs.Param.right.preset_txt;
                        EnterPresetText(txt);
                        break;
                    case "062300":
                        txt = L7DorriRix.Common.Config.Configs.Param.wheel_click.preset_txt;
                        EnterPresetText(txt);
                        break;
                    case "062600":
                        txt = L7DorriRix.Common.Config.Configs.Param.key_5.preset_txt;
                        EnterPresetText(txt);
                        break;
                    case "062700":
                        txt = L7DorriRix.Common.Config.Configs.Param.key_4.preset_txt;
                        EnterPresetText(txt);
                        break;
                    case "062800":
                        txt = L7DorriRix.Common.Config.Configs.Param.dpi_key.preset_txt;
                        EnterPresetText(txt);
                        break;

                    /// 快捷指令 - key "Param"
                    case "061100":
                        txt = L7DorriRix.Common.Config.Configs.Param.left.message;
                        // An empty shortcut is skipped silently. OpenUrl, by contrast, shows a tip
                        // for an empty address.
                        if (txt.Length > 0)
                        {
                            Process.Start(txt);
                        }
                        break;
                    case "061200":
                        txt = L7DorriRix.Common.Config.Configs.Param.right.message;
                        if (txt.Length > 0)
                        {
                            Process.Start(txt);
                        }
                        break;
                    case "061300":
                        txt = L7DorriRix.Common.Config.Configs.Param.wheel_click.message;
                        if (txt.Length > 0)
                        {
                            Process.Start(txt);
                        }
                        break;
                    case "061600":
                        txt = L7DorriRix.Common.Config.Configs.Param.key_5.message;
                        if (txt.Length > 0)
                        {
                            Process.Start(txt);
                        }
                        break;
                    case "061700":
                        txt = L7DorriRix.Common.Config.Configs.Param.key_4.message;
                        if (txt.Length > 0)
                        {
                            Process.Start(txt);
                        }
                        break;
                    case "061800":
                        txt = L7DorriRix.Common.Config.Configs.Param.dpi_key.message;
                        if (txt.Length > 0)
                        {
                            Process.Start(txt);
                        }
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
                // An empty address shows an informational message box on the UI thread and opens
                // nothing.
                if (url.Length == 0)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        MessageBoxDemo.Components.MessageBoxHelper.Info(Utility.LanguageString("button_open_url_tips2"), Utility.LanguageString("tips"), callback =>
                        {
                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    });
                    return;
                }

                if (!url.ToLower().StartsWith("http://") && !url.ToLower().StartsWith("https://"))
                {
                    url = "http://" + url;
                }
                Process.Start(url);
            }
            catch (Exception ex)
            {
                LogHelper.logInfo("OpenUrl:" + ex.Message);
            }
        }
        private void EnterPresetText(string str)
        {
            lock (lockTxt)
            {
                // WPF's Clipboard needs a single-threaded apartment, so the copy and the Ctrl+V
                // keystroke (SendKeys "^{v}") run on a dedicated thread set to STA. Flush after
                // SetText keeps the text on the clipboard after that thread ends.
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        Clipboard.Clear();
                        Clipboard.Flush();
                        Clipboard.SetText(str);
                        Clipboard.Flush();
                        System.Windows.Forms.SendKeys.SendWait("^{v}");
                    }
                    catch (Exception ex)
                    {
                        LogHelper.logInfo(ex.Message);
                    }
                });
                thread.TrySetApartmentState(ApartmentState.STA);
                thread.Start();
                // The 300 ms sleep happens while the lock is held, so a second call waits at least
                // that long before starting its own clipboard write. This gives the previous paste
                // time to run.
                Thread.Sleep(300);
            }
        }
        private void Navigation_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Cancels every back navigation of the hosted frame, so the journal cannot leave the
            // sub-page chosen in the side list.
            if (e.NavigationMode == NavigationMode.Back)
            {
                //取消事件
                e.Cancel = true;
            }
        }

        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (e.AddedItems.Count > 0)
            {
                MenuInfo item = (MenuInfo)e.AddedItems[0];
                // Menu ids are one-based numeric strings, so id "3" gives index 2 (PageMacro). A
                // non-numeric id would make int.Parse throw. The Apply/Default canvas is shown
                // only for indices 0 and 1, the only groups Button_Click knows how to apply.
                lastSelectIndex = int.Parse(item.id) - 1;
                switch (lastSelectIndex)
                {
                    case 0:
                        this.Navigation.Navigate(PageButton.instance);
                        this.canvas_button.Visibility = Visibility.Visible;
                        // Gives PageButton a way to switch the side list to the macro or
                        // preset-text page; see jump.
                        PageButton.instance.jump_action = jump;
                        break;
                    case 1:
                        this.Navigation.Navigate(PagePerformance.instance);
                        this.canvas_button.Visibility = Visibility.Visible;
                        break;
                    case 2:
                        this.Navigation.Navigate(PageMacro.instance);
                        // PageMacro's callback is assigned only the first time. PagePresetText's
                        // callback below is replaced on every visit.
                        if (PageMacro.instance.tip_action == null)
                        {
                            PageMacro.instance.tip_action = tips;
                        }
                        this.canvas_button.Visibility = Visibility.Collapsed;
                        break;
                    case 3:
                        this.Navigation.Navigate(PagePresetText.instance);
                        PagePresetText.instance.tip_action = tips;
                        this.canvas_button.Visibility = Visibility.Collapsed;
                        break;
                    case 4:
                        this.Navigation.Navigate(PageSetText.instance);
                        this.canvas_button.Visibility = Visibility.Collapsed;
                        break;
                    case 5:
                        this.Navigation.Navigate(PageAbout.instance);
                        this.canvas_button.Visibility = Visibility.Collapsed;
                        break;
                }
            }
        }


        /// <summary>
        /// Shows the "tips_saving" banner, then hides it from a background task after about one
        /// second. The bool argument is not read.
        /// </summary>
        private void tips(bool b)
        {
            Application.Current.Dispatcher.Invoke(() =>
           {
               this.Lbl_Tips_Details.Content = L8Driver.Utility.LanguageString("tips_saving");
               this.Border_Tips.Visibility = Visibility.Visible;
               Task.Run(async () =>
               {
                   await Task.Delay(1000);
                   //刷新UI
                   Application.Current.Dispatcher.Invoke(() =>
                   {
                       this.Border_Tips.Visibility = Visibility.Hidden;
                   });
               });
           });

        }

        /// <summary>
        /// Setting SelectedIndex raises list_box_SelectionChanged, so index 2 opens PageMacro and
        /// index 3 opens PagePresetText through the normal navigation path.
        /// </summary>
        private void jump(bool b, bool macro)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (macro)
                {
                    this.list_box.SelectedIndex = 2;
                }
                else
                {
                    this.list_box.SelectedIndex = 3;
                }
            });
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button bt = (Button)sender;
            // The Tag string decides the role: "111" runs Apply, and any other tag resets the
            // current group to defaults and then applies.
            if (bt.Tag.ToString() == "111")
            {
                Task.Run(() =>
                {
                    // The UI is locked and the watchdog armed on the UI thread before the settings
                    // call starts. DispatcherTimer must be created on the dispatcher thread to
                    // tick there.
                    this.Dispatcher.Invoke(() =>
                    {                        
                        SetButtonEnable(false);
                        timerout = new DispatcherTimer();
                        timerout.Interval = TimeSpan.FromSeconds(5);
                        timerout.Tick += timer_Manual_Tick;
                        startTime = DateTime.Now;
                        timerout.Start();
                    });
                    //页面 按钮
                    string getApplyResult = "";
                    // Only groups 0 (buttons) and 1 (performance) have setters. On other pages no
                    // setter runs, and the completion message still appears.
                    switch (lastSelectIndex)
                    {
                        case 0:
                            getApplyResult = L7DorriRix.Common.JsonData.Set_MouseButton();
                            break;
                        case 1:
                            getApplyResult = L7DorriRix.Common.JsonData.Set_Performance();
                            break;
                    }

                    this.Dispatcher.Invoke(() =>
                    {
                        // Re-enables the controls and sets isSetComplete to true, so the
                        // watchdog's next tick only stops the timer.
                        SetButtonEnable();
                        string tipsStr = Utility.LanguageString("tips_setting_complete");
                        MessageBoxDemo.Components.MessageBoxHelper.Info(tipsStr, Utility.LanguageString("tips"), callback =>
                        {
                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    });
                });

            }
            else
            {
                switch (lastSelectIndex)
                {
                    case 0:
                        L7DorriRix.Common.JsonData.Default_MouseButton();
                        break;
                    case 1:
                        L7DorriRix.Common.JsonData.Default_Performance();
                        break;
                }
                // Calls itself with Btn_OK as sender, so the defaults just loaded are written the
                // same way as a manual Apply, provided Btn_OK carries the apply tag.
                Button_Click(this.Btn_OK, null);
            }
        }


        private void timer_Manual_Tick(object sender, EventArgs e)
        {
            // Ticks come every 5 seconds, so a stalled Apply is detected on the tick at or after
            // 60 seconds (the 12th tick). That tick stops the timer, restores the controls and
            // shows "tips_setting_failed".
            if (isSetComplete == false)
            {
                if ((DateTime.Now - startTime).TotalSeconds >= 60)
                {
                    (sender as DispatcherTimer).Stop();
                    this.Dispatcher.Invoke(() =>
                    {
                        SetButtonEnable();
                        MessageBoxDemo.Components.MessageBoxHelper.Info(Utility.LanguageString("tips_setting_failed"), Utility.LanguageString("tips"), callback =>
                        {
                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    });
                }
            }
            else
            {
                (sender as DispatcherTimer).Stop();
            }
        }

        /// <summary>
        /// Besides the local controls, it posts ENABLE so other listeners, including this page's
        /// own ENABLE handler, follow the same enabled state.
        /// </summary>
        private void SetButtonEnable(bool enable = true)
        {
            isSetComplete = enable;
            if (enable)
            {
                this.Border_Tips.Visibility = Visibility.Hidden;
                this.Btn_OK.IsEnabled = true;
                this.Btn_Default.IsEnabled = true;
                this.list_box.IsEnabled = true;
                CZNotification.Post("ENABLE", true);
            }
            else
            {
                this.Lbl_Tips_Details.Content = L8Driver.Utility.LanguageString("tips_setting");
                this.Border_Tips.Visibility = Visibility.Visible;
                this.Btn_Default.IsEnabled = false;
                this.Btn_OK.IsEnabled = false;
                this.list_box.IsEnabled = false;
                CZNotification.Post("ENABLE", false);
            }
        }

        public void RefreshConnectStatus()
        {
            this.Dispatcher.Invoke(() =>
            {
                // Both indicators are hidden unless the device is wired, or unless it is wireless
                // with its dongle flagged. GetCurrentDevice sets those two flags together.
                if (!L7DorriRix.Common.Config.isOpenMouse && (!L7DorriRix.Common.Config.isWirelessConnect || !isOpenDongle))
                {
                    this.Img_Connect.Visibility = Visibility.Hidden;
                    this.Img_Battery.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.Img_Connect.Visibility = Visibility.Visible;
                    // The wired flag is checked first, so when both could apply the USB icon wins
                    // over the wireless icon.
                    if (L7DorriRix.Common.Config.isOpenMouse)
                    {
                        this.Img_Connect.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/Image/connect_usb.png"));
                    }
                    else
                    {
                        this.Img_Connect.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/DrateMex/Image/connect_wifi.png"));
                    }
                }
            });
        }

        /// <summary>
        /// The read argument is not consulted. The level always comes from CurrentDevice.battery.
        /// </summary>
        public void RefreshBattery(bool read = true)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (!L7DorriRix.Common.Config.isOpenMouse && (!L7DorriRix.Common.Config.isWirelessConnect || !isOpenDongle))
                {
                    this.Img_Connect.Visibility = Visibility.Hidden;
                    this.Img_Battery.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.Img_Battery.Visibility = Visibility.Visible;
                    if (L7DorriRix.Common.Config.isOpenMouse)
                    {
                        // When wired, the indicator always shows battery0 and ignores the reported
                        // level.
                        this.Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/Image/battery0.png"));
                    }
                    else
                    {
                        L7DorriRix.Common.Config.batteryLevel = L7DorriRix.Common.Config.CurrentDevice.battery;
                        // The levels map to images as follows: up to 25 shows battery1, 26–50
                        // battery2, 51–75 battery3, 76–100 battery4, and anything above 100 falls
                        // back to battery0. For example, 60 shows battery3. Negative values land
                        // in the first branch.
                        if (L7DorriRix.Common.Config.batteryLevel <= 25)
                        {
                            this.Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/Image/battery1.png"));
                        }
                        else if (L7DorriRix.Common.Config.batteryLevel > 25 && L7DorriRix.Common.Config.batteryLevel <= 50)
                        {
                            this.Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/Image/battery2.png"));
                        }
                        else if (L7DorriRix.Common.Config.batteryLevel > 50 && L7DorriRix.Common.Config.batteryLevel <= 75)
                        {
                            this.Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/Image/battery3.png"));
                        }
                        else if (L7DorriRix.Common.Config.batteryLevel > 75 && L7DorriRix.Common.Config.batteryLevel <= 100)
                        {
                            this.Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/Image/battery4.png"));
                        }
                        else
                        {
                            this.Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(@"pack://application:,,,/Image/battery0.png"));
                        }
                    }
                }
            });
        }

        private void Btn_Back_Click(object sender, RoutedEventArgs e)
        {
            // The four subscriptions made in Page_Loaded are removed before GOBACK is posted, so a
            // later load can add them again.
            CZNotification.Post("MESSAGEBOXCLOSE", true);

            CZNotification.RemoveAll("ENABLE");
            CZNotification.RemoveAll("PRESETTEXT");
            CZNotification.RemoveAll("DEVICEREFRESH");
            CZNotification.RemoveAll("CHANGELANGUAGE");

            this.Hide();
            CZNotification.Post("GOBACK", true);
        }
    }
}
