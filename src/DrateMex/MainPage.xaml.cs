/*
 * Hosts the main settings page for one mouse model: a side menu navigates a frame between
 * singleton sub-pages, and the OK and Default buttons write or reset the button and performance
 * settings through JsonData. On load it subscribes to CZNotification messages for control
 * enabling, device refresh, preset-key presses and language changes, and the back button removes
 * those subscriptions again. Device state lives in the static Config flags, which GetCurrentDevice
 * sets before RefreshConnectStatus and RefreshBattery read them to pick the connection and battery
 * images. Preset-key presses from the device are turned into launching a program, opening a URL,
 * or pasting text by clipboard and a simulated Ctrl+V.
 */
using HandyControl.Tools.Extension;
using L8Driver;
using DrateMex.Common;
using MessageBoxDemo.Components;
using Prism.Mvvm;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DrateMex
{
    public partial class MainPage : Page
    {
        /// <summary>
        /// Watchdog for a settings write, created anew on each OK press; only the latest instance
        /// is kept in this field.
        /// </summary>
        private DispatcherTimer timerout;
        /// <summary>
        /// Moment the current write started; the timer measures its 60-second limit from here.
        /// </summary>
        DateTime startTime;

        /// <summary>
        /// Static, so every instance of the page shares one lock and pastes from different callers
        /// never overlap.
        /// </summary>
        static readonly object lockTxt = new object();

        HandyControl.Controls.SideMenuItem sideMenuItem = null;
        /// <summary>
        /// Zero-based index of the selected menu page, taken from the menu item's id; it also
        /// decides which settings OK and Default act on.
        /// </summary>
        int lastSelectIndex = 0;

        /// <summary>
        /// False while a write is running; SetButtonEnable keeps it equal to the enabled state of
        /// the buttons, and the timer reads it to tell a finished write from a stuck one.
        /// </summary>
        bool isSetComplete = true;


        public MainPage()
        {
            InitializeComponent();
        }





        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Other pages post ENABLE to lock or unlock this page's menu and buttons; the work is
            // marshalled to the UI thread because posts can come from any thread.
            CZNotification.Add("ENABLE", (obj) =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    list_box.IsEnabled = obj;
                    Btn_OK.IsEnabled = obj;
                    Btn_Default.IsEnabled = obj;
                });
            });

            CZNotification.Add("DEVICEREFRESH", (obj) =>
            {
                if (obj != null)
                {
                    string str = $"DrateMex DEVICEREFRESH NOTI: {obj.devicePID}";
                    LogHelper.logInfo(str);
                    // Only PIDs 67 and 68 are handled; other device events are logged and ignored.
                    if (obj.devicePID == 67 || obj.devicePID == 68)
                    {
                        GetCurrentDevice();
                        // When neither the wired nor the wireless link is active, the device is
                        // gone and the page leaves as if Back were pressed; otherwise the icons
                        // are redrawn for the new state.
                        if (!Config.isOpenMouse && !Config.isWirelessConnect)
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
                }

            });


            CZNotification.Add("PRESETTEXT", (obj) =>{
                string str = $"DrateMex PRESETTEXT NOTI - notiDeviceId:{obj.deviceId}";
                LogHelper.logInfo(str);
                str = $"PRESETTEXT NOTI - keycode:{obj.keycode}";
                LogHelper.logInfo(str);

                // Presses are accepted only when they come from the current device's main or
                // dongle id, so events from other devices are dropped.
                if (obj.deviceId == Config.CurrentDevice.mainDeviceInfo.deviceId
                    || obj.deviceId == Config.CurrentDevice.dongleDeviceInfo.deviceId)
                {
                    PrintPresetText(obj.keycode);
                }
            });

            //语言切换通知
            CZNotification.Add("CHANGELANGUAGE", (obj) =>
            {
                // Rebinds the menu to JsonData.menuInfos as it stands after the language switch.
                list_box.DataContext = JsonData.menuInfos;
            });

            // JsonData.Init runs off the UI thread; only the binding and first selection go back
            // to the dispatcher, and selecting the first item fires list_box_SelectionChanged,
            // which opens the first page.
            Task.Run(async () =>
            {
                JsonData.Init();
                this.Dispatcher.Invoke(() =>
                {
                    list_box.DataContext = JsonData.menuInfos;
                    list_box.SelectedItem = JsonData.menuInfos[0] as MenuInfo;
                });
            });



        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each time the page becomes visible the device and its icons are refreshed, since the
            // connection may have changed while it was hidden.
            if ((bool)e.NewValue)
            {
                GetCurrentDevice();
                RefreshConnectStatus();
                RefreshBattery(true);
            }
        }


        private void GetCurrentDevice() {
            //还原当前操作设备
            Config.isOpenMouse = false;
            Config.isOpenDongle = false;
            Config.isWirelessConnect = false;
            // Picks the first device named "L8 Max"; if none is found, Config.CurrentDevice keeps
            // whatever it held before.
            foreach (L8Driver.Common.Config.Device d in L8Driver.Common.Config.MouseDevices)
            {
                if (d.deviceName == "L8 Max")
                {
                    Config.CurrentDevice = d;
                    break;
                }
            }

            // A nonzero main work mode means a wired link and takes precedence; only when it is
            // zero is the dongle checked, which sets both wireless flags together.
            if (Config.CurrentDevice.mainDeviceInfo.workmode != 0)
            {
                Config.isOpenMouse = true;
            }
            else if (Config.CurrentDevice.dongleDeviceInfo.workmode != 0)
            {
                Config.isOpenDongle = true;
                Config.isWirelessConnect = true;
            }
        }


        #region ****************************************  免驱输出各类值 Start ***********************************************

        //dwfFlags 1表示按下操作   3表示弹起操作       bVk VK虚拟码    bScan扫描码       dwExtraInfo  跟额外信息有关
        [DllImport("user32.dll", SetLastError = true)]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);
        //PressKey函数用于模拟按键操作，up值为true时表示弹起按键，false为按下按键 
        public static void PressKey(System.Windows.Forms.Keys key, Boolean up)
        {
            // keybd_event flag 1 is the extended-key flag and 3 adds key-up to it, so each call
            // sends one press or one release of the given virtual key.
            if (up == true)
            {
                keybd_event((byte)key, 0x45, 3, (UIntPtr)0);
            }
            else
            {
                keybd_event((byte)key, 0x45, 1, (UIntPtr)0);
            }
        }

        private void PrintPresetText(string keycode)
        {
            try
            {
                LogHelper.logInfo("keycode:" + keycode);
                string str = "";
                string url = "";
                string preset_txt = "";
                // The keycode encodes the action and button: the 061 prefix starts the button's
                // message as a program, 063 opens it as a URL, 062 pastes its preset text; the
                // fourth digit picks left (1), right (2), wheel click (3), key_5 (6), key_4 (7) or
                // the DPI key (8). Unknown codes do nothing.
                switch (keycode)
                {
                    case "061100":
                        str = Config.Configs.Param.left.message;
                        // An empty message is skipped here without any prompt, unlike the URL
                        // cases, where OpenUrl shows a tip.
                        if (str.Length > 0)
                        {
                            System.Diagnostics.Process.Start(str);
                        }
                        break;
                    case "061200":
                        str = Config.Configs.Param.right.message;
                        if (str.Length > 0)
                        {
                            System.Diagnostics.Process.Start(str);
                        }
                        break;
                    case "061300":
                        str = Config.Configs.Param.wheel_click.message;
                        if (str.Length > 0)
                        {
                            System.Diagnostics.Process.Start(str);
                        }
                        break;
                    case "061600":
                        str = Config.Configs.Param.key_5.message;
                        if (str.Length > 0)
                        {
                            System.Diagnostics.Process.Start(str);
                        }
                        break;
                    case "061700":
                        str = Config.Configs.Param.key_4.message;
                        if (str.Length > 0)
                        {
                            System.Diagnostics.Process.Start(str);
                        }
                        break;
                    case "061800":
                        str = Config.Configs.Param.dpi_key.message;
                        if (str.Length > 0)
                        {
                            System.Diagnostics.Process.Start(str);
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
                        //前进
                        url = Config.Configs.Param.key_5.message;
                        OpenUrl(url);
                        break;
                    case "063700":
                        //后退
                        url = Config.Configs.Param.key_4.message;
                        OpenUrl(url);
                        break;
                    case "063800":
                        url = Config.Configs.Param.dpi_key.message;
                        OpenUrl(url);
                        break;

                    case "062100":
                        preset_txt = Config.Configs.Param.left.preset_txt;
                        EnterPresetText(preset_txt);
                        break;
                    case "062200":
                        preset_txt = Config.Configs.Param.right.preset_txt;
                        EnterPresetText(preset_txt);
                        break;
                    case "062300":
                        preset_txt = Config.Configs.Param.wheel_click.preset_txt;
                        EnterPresetText(preset_txt);
                        break;
                    case "062600":
                        //前进
                        preset_txt = Config.Configs.Param.key_5.preset_txt;
                        EnterPresetText(preset_txt);
                        break;
                    case "062700":
                        //后退
                        preset_txt = Config.Configs.Param.key_4.preset_txt;
                        EnterPresetText(preset_txt);
                        break;
                    case "062800":
                        preset_txt = Config.Configs.Param.dpi_key.preset_txt;
                        EnterPresetText(preset_txt);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a null message or a program that cannot start, is only
                // logged, so a bad preset never reaches the notification sender.
                LogHelper.logInfo("PrintPresetText:" + ex.Message);
            }

        }

        private void OpenUrl(string url)
        {
            try
            {
                if (url.Length > 0)
                {
                    if (!url.ToLower().StartsWith("http://")
                        && !url.ToLower().StartsWith("https://")
                        )
                    {
                        url = "http://" + url;
                    }
                    System.Diagnostics.Process.Start(url);
                }
                else
                {
                    // An empty URL shows a tip box instead; it goes through the dispatcher because
                    // this method runs on the notification's thread.
                    this.Dispatcher.Invoke(() =>
                    {
                        MessageBoxHelper.Info(Utility.LanguageString("button_open_url_tips2"),
                              Utility.LanguageString("tips"), callback =>
                              {

                              }, MessageBoxWindow.ButtonType.OK);         
                    });
                }
            }
            catch (Exception ex)
            {
                LogHelper.logInfo("OpenUrl:" + ex.Message);
            }
        }

        private void EnterPresetText(string str)
        {
            // The lock plus the sleep at the end keep a second preset from replacing the clipboard
            // before the first Ctrl+V has been sent.
            lock (lockTxt)
            {
                // Clipboard access needs an STA thread, so the paste runs on a new thread set to
                // STA instead of the caller's thread.
                ThreadStart ts = new ThreadStart(() =>
                {
                    try
                    {
                        Clipboard.Clear();
                        Clipboard.Flush();
                        Clipboard.SetText(str);
                        Clipboard.Flush();
                        // "^{v}" is Ctrl+V in SendKeys syntax; the text lands in whatever window
                        // has focus.
                        System.Windows.Forms.SendKeys.SendWait("^{v}");
                    }
                    catch (Exception ex) 
                    {
                        LogHelper.logInfo(ex.Message);
                    }
                    
                });
                Thread thread = new Thread(ts);
                thread.TrySetApartmentState(ApartmentState.STA);
                thread.Start();

                // Blocks the caller, still holding the lock, for 300 ms so the paste thread can
                // finish before the next call begins.
                System.Threading.Thread.Sleep(300);
            }

        }
        #endregion




        private void Navigation_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Back navigation inside the frame is cancelled, so pages change only through the side
            // menu.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                e.Cancel = true;
            }
        }

        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                MenuInfo current = e.AddedItems[0] as MenuInfo;
                // Menu ids are one-based numeric strings: id "3" gives index 2 and opens the macro
                // page; a non-numeric id makes int.Parse throw.
                lastSelectIndex = int.Parse(current.id) - 1;
                switch (lastSelectIndex)
                {
                    case 0:
                        Navigation.Navigate(PageButton.instance);
                        // The OK/Default canvas shows only on pages 0 and 1, the only pages
                        // Button_Click writes or resets.
                        canvas_button.Visibility = Visibility.Visible;
                        // Hands the button page a callback that moves the menu to the macro or
                        // preset-text page.
                        PageButton.instance.jump_action = jump;
                        break;
                    case 1:
                        Navigation.Navigate(PagePerformance.instance);
                        canvas_button.Visibility = Visibility.Visible;
                        break;
                    case 2:
                        Navigation.Navigate(PageMacro.instance);
                        // The macro page's callback is set only once, while the preset-text page
                        // gets it again on every visit.
                        if (PageMacro.instance.tip_action == null)
                        {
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
                }
            }
        }

        private void tips(bool b)
        {
            // Shows the saving banner on the UI thread and hides it about one second later from a
            // background delay; the flag argument is not read.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Lbl_Tips_Details.Content = Utility.LanguageString("tips_saving");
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

        private void jump(bool b, bool macro)
        {
            // Changing SelectedIndex raises list_box_SelectionChanged, which does the navigation:
            // macro goes to index 2, anything else to index 3.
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



        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Tag "111" marks the OK button; every other sender takes the Default path.
            if (btn.Tag.ToString() == "111")
            {
                Task.Run(() =>
                {
                    // The buttons are locked and the timer is created on the UI thread, because a
                    // DispatcherTimer ticks on the dispatcher of the thread that created it.
                    this.Dispatcher.Invoke(() =>
                    {
                        SetButtonEnable(false);
                        timerout = new System.Windows.Threading.DispatcherTimer();
                        timerout.Interval = TimeSpan.FromSeconds(5);
                        timerout.Tick += new EventHandler(timer_Manual_Tick);
                        startTime = DateTime.Now;
                        timerout.Start();
                    });
                    string ret = "";
                    // Only indices 0 and 1 write settings, and the JsonData call blocks this
                    // background task until it returns.
                    switch (lastSelectIndex)
                    {
                        case 0:
                            ret = JsonData.Set_MouseButton();
                            break;
                        case 1:
                            ret = JsonData.Set_Performance();
                            break;
                    }

                    this.Dispatcher.Invoke(() =>
                    {
                        // Re-enabling also sets isSetComplete, so the timer's next tick just stops
                        // it.
                        SetButtonEnable(true);
                       
                        string str = Utility.LanguageString("tips_setting_complete");
                        MessageBoxHelper.Info(str,
                              Utility.LanguageString("tips"), callback =>
                              {

                              }, MessageBoxWindow.ButtonType.OK);

                    });



                });
            }
            else
            {
                // Resets the current page's values, then re-enters this handler with Btn_OK as
                // sender so the defaults are written through the same path as OK, when Btn_OK
                // carries Tag "111".
                switch (lastSelectIndex)
                {
                    case 0:
                        JsonData.Default_MouseButton();
                        break;
                    case 1:
                        JsonData.Default_Performance();
                        break;
                }
                Button_Click(Btn_OK, null);
            }
        }
        private void timer_Manual_Tick(object sender, EventArgs e)
        {

            // Ticks every 5 seconds; while a write is still running, the failure message appears
            // on the first tick at least 60 seconds after startTime, so after about 60 seconds.
            if (!isSetComplete)
            {
                if ((DateTime.Now - startTime).TotalSeconds >= 60)
                {
                    (sender as DispatcherTimer).Stop();
                    
                    this.Dispatcher.Invoke(() =>
                    {
                        SetButtonEnable(true);
                        string str = Utility.LanguageString("tips_setting_failed");
                        MessageBoxHelper.Info(str,
                              Utility.LanguageString("tips"), callback =>
                              {

                              }, MessageBoxWindow.ButtonType.OK);

                    });


                }
            }
            else
            {
                (sender as DispatcherTimer).Stop();
            }

        }


        /// <summary>
        /// 设置主界面按钮可点或者不可点
        /// </summary>
        /// <param name="enable"></param>
        private void SetButtonEnable(bool enable = true)    
        {
            // The flag mirrors the enabled state, so disabling marks a write as in progress and
            // enabling marks it done.
            isSetComplete = enable;

            if (enable)
            {
                Border_Tips.Visibility = Visibility.Hidden;
                Btn_OK.IsEnabled = true;
                Btn_Default.IsEnabled = true;
                list_box.IsEnabled = true;
                // Posting ENABLE also reaches this page's own ENABLE handler and the sub-pages
                // that listen, so all of them lock or unlock together.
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

        /// <summary>
        /// 刷新连接值
        /// </summary>
        public void RefreshConnectStatus()
        {
            this.Dispatcher.Invoke(() =>
            {
                // Icons show only for a wired link or for a dongle link with both wireless flags
                // set; GetCurrentDevice always sets those two flags together.
                if (!Config.isOpenMouse && (!Config.isWirelessConnect || !Config.isOpenDongle))
                {
                    Img_Connect.Visibility = Visibility.Hidden;
                    Img_Battery.Visibility = Visibility.Hidden;
                }
                else
                {
                    Img_Connect.Visibility = Visibility.Visible;
                    if (Config.isOpenMouse)
                    {
                        // Wired shows the USB image and the dongle shows the wireless image.
                        Img_Connect.Source = new BitmapImage(new Uri("pack://application:,,,/Image/connect_usb.png"));
                    }
                    else
                    {
                        Img_Connect.Source = new BitmapImage(new Uri("pack://application:,,,/DrateMex/Image/connect_wifi.png"));
                    }
                }

            });
        }
        /// <summary>
        /// 刷新电池值
        /// </summary>
        public void RefreshBattery(bool read = true)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (!Config.isOpenMouse && (!Config.isWirelessConnect || !Config.isOpenDongle))
                {
                    Img_Connect.Visibility = Visibility.Hidden;
                    Img_Battery.Visibility = Visibility.Hidden;
                }
                else
                {
                    Img_Battery.Visibility = Visibility.Visible;
                    // A wired link always shows battery0, and the device's battery value is read
                    // only on the wireless path.
                    if (Config.isOpenMouse)
                    {
                        Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery0.png"));
                    }
                    else
                    {

                        Config.batteryLevel = Config.CurrentDevice.battery;
                        // Buckets the level in quarters: 60 falls in (50, 75] and shows battery3;
                        // 25 or less, negatives included, shows battery1; anything above 100 falls
                        // back to battery0.
                        if (Config.batteryLevel <= 25)
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery1.png"));
                        }
                        else if (Config.batteryLevel > 25 && Config.batteryLevel <= 50)
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery2.png"));
                        }
                        else if (Config.batteryLevel > 50 && Config.batteryLevel <= 75)
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery3.png"));
                        }
                        else if (Config.batteryLevel > 75 && Config.batteryLevel <= 100)
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery4.png"));
                        }
                        else
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery0.png"));
                        }
                    }

                }

            });
        }

        private void Btn_Back_Click(object sender, RoutedEventArgs e)
        {

            // Also called with null arguments from the DEVICEREFRESH handler when the device
            // disconnects.
            CZNotification.Post("MESSAGEBOXCLOSE", true);

            // All four subscriptions added in Page_Loaded are removed, so the next load starts
            // with one fresh handler per message.
            CZNotification.RemoveAll("ENABLE");
            CZNotification.RemoveAll("PRESETTEXT");
            CZNotification.RemoveAll("DEVICEREFRESH");
            CZNotification.RemoveAll("CHANGELANGUAGE");

            // Hides the page, then posts GOBACK so the hosting window can show the upper menu.
            this.Hide();
            //跳转到上层菜单
            CZNotification.Post("GOBACK",true);
        }
    }
}
