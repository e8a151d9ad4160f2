/*
 * Hosts the device's settings shell: a side menu that moves a navigation frame between PageButton,
 * PagePerformance, PageMacro, PagePresetText, PageSetText and PageAbout, together with connection
 * and battery icons and save and default buttons. Page_Loaded subscribes to CZNotification
 * messages. Device refreshes go through GetCurrentDevice, which fills the Config flags that
 * RefreshConnectStatus and RefreshBattery then read, so it has to run before them. Button-action
 * notifications from the mouse start a configured program, open a URL or paste text through the
 * clipboard. Saving calls JsonData on a worker task while a DispatcherTimer watches for a
 * 60-second timeout.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using SelvoVio.Common;
using L8Driver;
using HandyControl.Tools.Extension;
using MessageBoxDemo.Components;
using System.Runtime.InteropServices;

namespace SelvoVio
{
    public partial class MainPage : Page
    {
        /// <summary>
        /// Static, so one paste runs at a time across every MainPage instance, not just within one
        /// page.
        /// </summary>
        private static readonly object lockTxt = new object();

        /// <summary>
        /// Created again on each save in Button_Click. Its Tick checks startTime to decide when a
        /// save has timed out.
        /// </summary>
        private DispatcherTimer timerout;
        private DateTime startTime;

        private HandyControl.Controls.SideMenuItem sideMenuItem = null;
        /// <summary>
        /// Zero-based menu index taken from the selected MenuInfo id, not from the list position.
        /// Button_Click uses it to pick which JsonData set or default call runs.
        /// </summary>
        private int lastSelectIndex = 0;

        public MainPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Whoever posts ENABLE sets the menu list and both buttons. SetButtonEnable also posts
            // it, so other subscribers stay in step with this page. The handler marshals to the UI
            // thread because the post may come from any thread.
            CZNotification.Add("ENABLE", (obj) =>
            {
                Dispatcher.Invoke(() =>
                {
                    list_box.IsEnabled = obj;
                    Btn_OK.IsEnabled = obj;
                    Btn_Default.IsEnabled = obj;
                });
            });

            // Only PIDs 307 and 340 are handled; other device refreshes are logged and dropped. If
            // neither the wired mouse nor a wireless link is open after the rescan, the page
            // leaves as if Back had been clicked. Otherwise the icons are redrawn.
            CZNotification.Add("DEVICEREFRESH", (obj) =>
            {
                if (obj != null)
                {
                    LogHelper.logInfo(string.Format("SelvoVio DEVICEREFRESH NOTI: {0}", obj.devicePID));

                    if (obj.devicePID != 307 && obj.devicePID != 340)
                        return;

                    GetCurrentDevice();
                    
                    if (!Config.isOpenMouse && !Config.isWirelessConnect)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            // Back is invoked on the dispatcher because it hides the page and
                            // changes UI state, and this handler may run off the UI thread.
                            Btn_Back_Click(null, null);
                        });
                    }
                    else
                    {
                        RefreshConnectStatus();
                        RefreshBattery();
                    }
                }
            });

            CZNotification.Add("PRESETTEXT", (obj) =>
            {
                LogHelper.logInfo(string.Format("SelvoVio PRESETTEXT NOTI - notiDeviceId:{0}", obj.deviceId));
                LogHelper.logInfo(string.Format("PRESETTEXT NOTI - keycode:{0}", obj.keycode));

                // Ignores keys reported by any device other than the current one, matching either
                // its main or its dongle id.
                if (obj.deviceId != Config.CurrentDevice.mainDeviceInfo.deviceId && obj.deviceId != Config.CurrentDevice.dongleDeviceInfo.deviceId)
                    return;

                PrintPresetText(obj.keycode);
            });

            CZNotification.Add("CHANGELANGUAGE", (obj) =>
            {
                // Points the menu list at JsonData.menuInfos again after a language change.
                list_box.DataContext = JsonData.menuInfos;
            });

            // JsonData.Init runs off the UI thread. Only the binding and the first selection go
            // back through the dispatcher. Selecting item 0 raises list_box_SelectionChanged,
            // which navigates according to that item's id.
            Task.Run(async () =>
            {
                JsonData.Init();
                Dispatcher.Invoke(() =>
                {
                    list_box.DataContext = JsonData.menuInfos;
                    list_box.SelectedItem = JsonData.menuInfos[0];
                });
            });
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each time the page becomes visible, the device is looked up again and the icons are
            // redrawn, because the connection may have changed while the page was hidden.
            if ((bool)e.NewValue)
            {
                GetCurrentDevice();

                RefreshConnectStatus();
                RefreshBattery();
            }
        }

        private void GetCurrentDevice()
        {
            // All three flags are cleared first, so a device with both workmodes at 0 ends up
            // shown as disconnected.
            Config.isOpenMouse = false;
            Config.isOpenDongle = false;
            Config.isWirelessConnect = false;
            // Picks the first entry whose name matches exactly. If none matches,
            // Config.CurrentDevice keeps whatever value it had before.
            foreach (var item in L8Driver.Common.Config.MouseDevices)
            {
                if (item.deviceName == "L8 Air 4k NearLink")
                {
                    Config.CurrentDevice = item;
                    break;
                }
            }
            // A nonzero main workmode takes priority, so a device open both ways counts as wired.
            // Only when the main workmode is 0 and the dongle's is nonzero are the two wireless
            // flags set together.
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

        [DllImport("user32.dll", SetLastError = true)]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        /// <summary>
        /// Sends one key event through the Win32 keybd_event call. The flag value 1 is the
        /// extended-key flag, and adding 2 marks the event as a key release.
        /// </summary>
        public static void PressKey(System.Windows.Forms.Keys key, bool up)
        {
            if (up)
            {
                MainPage.keybd_event((byte)key, 0x45, 2 | 1, (UIntPtr)0);
            }
            else
            {
                MainPage.keybd_event((byte)key, 0x45, 0 | 1, (UIntPtr)0);
            }
        }

        /// <summary>
        /// Maps the six-digit code from the PRESETTEXT notification to one of six buttons and an
        /// action. Codes starting 061 start the button's message as a process, codes starting 063
        /// open it as a URL, and codes starting 062 paste the button's preset_txt. Any other code
        /// does nothing. Exceptions are logged and swallowed, including the one thrown if a message
        /// is null.
        /// </summary>
        private void PrintPresetText(string keycode)
        {
            try
            {
                LogHelper.logInfo("keycode:" + keycode);
                var path = "";
                var url = "";
                string str = "";

                switch (keycode)
                {
                    case "061100":
                        path = Config.Configs.Param.left.message;
                        // An empty path is skipped silently, unlike the URL cases, which show a
                        // tip.
                        if (path.Length>0)
                        {
                            Process.Start(path);
                        }
                        break;
                    case "061200":
                        path = Config.Configs.Param.right.message;
                        if (path.Length > 0)
                        {
                            Process.Start(path);
                        }
                        break;
                    case "061300":
                        path = Config.Configs.Param.wheel_click.message;
                        if (path.Length > 0)
                        {
                            Process.Start(path);
                        }
                        break;
                    case "061600":
                        path = Config.Configs.Param.key_5.message;
                        if (path.Length > 0)
                        {
                            Process.Start(path);
                        }
                        break;
                    case "061700":
                        path = Config.Configs.Param.key_4.message;
                        if (path.Length > 0)
                        {
                            Process.Start(path);
                        }
                        break;
                    case "061800":
                        path = Config.Configs.Param.dpi_key.message;
                        if (path.Length > 0)
                        {
                            Process.Start(path);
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
                        str = Config.Configs.Param.left.preset_txt;
                        EnterPresetText(str);
                        break;
                    case "062200":
                        str = Config.Configs.Param.right.preset_txt;
                        EnterPresetText(str);
                        break;
                    case "062300":
                        str = Config.Configs.Param.wheel_click.preset_txt;
                        EnterPresetText(str);
                        break;
                    case "062600":
                        str = Config.Configs.Param.key_5.preset_txt;
                        EnterPresetText(str);
                        break;
                    case "062700":
                        str = Config.Configs.Param.key_4.preset_txt;
                        EnterPresetText(str);
                        break;
                    case "062800":
                        str = Config.Configs.Param.dpi_key.preset_txt;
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
                    if (!url.ToLower().StartsWith("http://") && !url.ToLower().StartsWith("https://"))
                    {
                        url = "http://" + url;
                    }
                    Process.Start(url);
                }
                else
                {
                    Dispatcher.Invoke(() =>
                    {
                        MessageBoxHelper.Info(L8Driver.Utility.LanguageString("button_open_url_tips2"), L8Driver.Utility.LanguageString("tips"), (callback) =>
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
        /// <summary>
        /// Puts the text on the clipboard and sends Ctrl+V to the window that has focus.
        /// </summary>
        private void EnterPresetText(string str)
        {
            lock (lockTxt)
            {
                // A separate thread is used because the WPF clipboard and SendKeys need an STA
                // thread, and the caller's apartment is not known here.
                System.Threading.Thread pasteThread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        System.Windows.Clipboard.Clear();
                        System.Windows.Clipboard.Flush();
                        System.Windows.Clipboard.SetText(str);
                        System.Windows.Clipboard.Flush();
                        // SendWait blocks this worker thread until the keystroke has been
                        // processed, not the caller.
                        System.Windows.Forms.SendKeys.SendWait("^{v}");
                    }
                    catch (Exception delEx)
                    {
                        LogHelper.logInfo(delEx.Message);
                    }
                });
                pasteThread.TrySetApartmentState(System.Threading.ApartmentState.STA);
                pasteThread.Start();
                // The 300 ms sleep happens while the lock is still held. Back-to-back presses
                // therefore start their paste threads at least 300 ms apart. The paste thread
                // itself is not joined.
                System.Threading.Thread.Sleep(300);
            }
        }
        /// <summary>
        /// Cancels Back navigation in the frame, so the only way to change the shown page is
        /// through the menu list.
        /// </summary>
        private void Navigation_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.NavigationMode == NavigationMode.Back)
            {
                e.Cancel = true;
            }
        }

        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var menuInfo = (MenuInfo)e.AddedItems[0];
                // Ids are one-based strings, so id "3" gives index 2 and opens PageMacro. A
                // non-numeric id makes int.Parse throw.
                lastSelectIndex = int.Parse(menuInfo.id) - 1;
                switch (lastSelectIndex)
                {
                    case 0:
                        Navigation.Navigate(PageButton.instance);
                        // canvas_button is visible only for indices 0 and 1. Those are also the
                        // only indices for which Button_Click calls a JsonData set or default
                        // method.
                        canvas_button.Visibility = Visibility.Visible;
                        // Lets PageButton ask this page to jump to the macro or preset-text menu
                        // entry.
                        PageButton.instance.jump_action = jump;
                        break;
                    case 1:
                        Navigation.Navigate(PagePerformance.instance);
                        canvas_button.Visibility = Visibility.Visible;
                        break;
                    case 2:
                        Navigation.Navigate(PageMacro.instance);
                        // PageMacro's callback is set only once, while PagePresetText's is
                        // replaced on every visit.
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
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the localized saving tip for about one second, then hides it from a background
        /// delay. The bool argument does not affect what is shown.
        /// </summary>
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
        /// Selects by list position, 2 for macro and 3 otherwise. This raises
        /// list_box_SelectionChanged, which then navigates using that item's id.
        /// </summary>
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

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            // Tag "111" marks the save button. Any other sender is treated as the default button.
            if (btn.Tag.ToString() == "111")
            {
                // The whole save runs on a pool task. The Dispatcher.Invoke calls are synchronous,
                // so the controls are disabled and the timer started before JsonData is called,
                // and re-enabled only after it returns.
                Task.Run(() =>
                {
                    Dispatcher.Invoke(() =>
                    {
                        SetButtonEnable(false);

                        timerout = new DispatcherTimer();
                        timerout.Interval = TimeSpan.FromSeconds(5);
                        timerout.Tick += timer_Manual_Tick;
                        startTime = DateTime.Now;
                        timerout.Start();
                    });

                    var str = "";
                    switch (lastSelectIndex)
                    {
                        case 0:
                            // Called on the worker thread, not the dispatcher. For indices other
                            // than 0 and 1 nothing is written, but the completion box is still
                            // shown.
                            str = JsonData.Set_MouseButton();
                            break;
                        case 1:
                            str = JsonData.Set_Performance();
                            break;
                        default:
                            break;
                    }

                    Dispatcher.Invoke(() =>
                    {
                        SetButtonEnable();

                        var ok = L8Driver.Utility.LanguageString("tips_setting_complete");
                        MessageBoxHelper.Info(ok, L8Driver.Utility.LanguageString("tips"), (callback) =>
                        {
                        }, MessageBoxWindow.ButtonType.OK);
                    });
                });
            }
            else
            {
                // First restores defaults for the current menu index, then re-enters this handler
                // with Btn_OK as sender. The defaults are therefore written only if Btn_OK's Tag
                // is "111".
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
                Button_Click(Btn_OK, null);
            }
        }

        /// <summary>
        /// Fires every 5 seconds. While the save is unfinished it waits until 60 seconds have
        /// passed since startTime. It then stops itself, re-enables the controls and reports
        /// failure. Once SetButtonEnable(true) has run, the next tick just stops the timer.
        /// </summary>
        private void timer_Manual_Tick(object sender, EventArgs e)
        {
            if (!isSetComplete)
            {
                if ((DateTime.Now - startTime).TotalSeconds >= 60)
                {
                    (sender as DispatcherTimer).Stop();
                    Dispatcher.Invoke(() =>
                    {
                        SetButtonEnable();
                        MessageBoxHelper.Info(L8Driver.Utility.LanguageString("tips_setting_failed"), L8Driver.Utility.LanguageString("tips"), (callback) =>
                        {
                        }, MessageBoxWindow.ButtonType.OK);
                    });
                }
            }
            else
            {
                (sender as DispatcherTimer).Stop();
                return;
            }
        }

        /// <summary>
        /// Starts true. It is set false only while a save is in progress, through
        /// SetButtonEnable(false).
        /// </summary>
        private bool isSetComplete = true;

        /// <summary>
        /// Called with no argument, it re-enables the controls and hides the tip. Called with
        /// false, it disables the menu and both buttons and shows the localized "setting" tip. It
        /// also records the state in isSetComplete for timer_Manual_Tick.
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
                Lbl_Tips_Details.Content = L8Driver.Utility.LanguageString("tips_setting");
                Border_Tips.Visibility = Visibility.Visible;
                Btn_Default.IsEnabled = false;
                Btn_OK.IsEnabled = false;
                list_box.IsEnabled = false;
                CZNotification.Post("ENABLE", false);
            }
        }

        /// <summary>
        /// Shows the USB icon for a wired connection and the wifi icon for a dongle connection.
        /// When neither applies, it hides both the connect and battery icons. It reads the flags
        /// GetCurrentDevice set, so it shows stale state if called before it.
        /// </summary>
        public void RefreshConnectStatus()
        {
            Dispatcher.Invoke(() =>
            {
                if (Config.isOpenMouse || (Config.isWirelessConnect && Config.isOpenDongle))
                {
                    Img_Connect.Visibility = Visibility.Visible;
                    if (Config.isOpenMouse)
                    {
                        Img_Connect.Source = new BitmapImage(new Uri("pack://application:,,,/Image/connect_usb.png"));
                    }
                    else
                    {
                        // The wifi icon is loaded from a different folder path than the USB and
                        // battery icons.
                        Img_Connect.Source = new BitmapImage(new Uri("pack://application:,,,/DrateMex3950/Image/connect_wifi.png"));
                    }
                }
                else
                {
                    Img_Connect.Visibility = Visibility.Hidden;

                    Img_Battery.Visibility = Visibility.Hidden;
                }
            });
        }

        /// <summary>
        /// For a wired connection, battery0 is always shown. For a dongle connection, the level is
        /// copied from the current device into Config.batteryLevel and bucketed in steps of 25. For
        /// example, 60 is above 50 and at most 75, so it shows battery3. Values at or below 25,
        /// including negatives, show battery1, and anything above 100 falls back to battery0. The
        /// read argument does not change what is drawn.
        /// </summary>
        public void RefreshBattery(bool read = true)
        {
            Dispatcher.Invoke(() =>
            {
                if (Config.isOpenMouse || (Config.isWirelessConnect && Config.isOpenDongle))
                {
                    Img_Battery.Visibility = Visibility.Visible;
                    if (Config.isOpenMouse)
                    {
                        Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery0.png"));
                    }
                    else
                    {
                        Config.batteryLevel = Config.CurrentDevice.battery;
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
                else
                {
                    Img_Connect.Visibility = Visibility.Hidden;

                    Img_Battery.Visibility = Visibility.Hidden;
                }
            });
        }

        private void Btn_Back_Click(object sender, RoutedEventArgs e)
        {
            // Asks any open message box to close before the page goes away. GOBACK is posted only
            // after the page is hidden.
            CZNotification.Post("MESSAGEBOXCLOSE", true);

            // These handlers are removed so they stop firing while the page is hidden. Page_Loaded
            // adds them again.
            CZNotification.RemoveAll("ENABLE");
            CZNotification.RemoveAll("PRESETTEXT");
            CZNotification.RemoveAll("DEVICEREFRESH");
            CZNotification.RemoveAll("CHANGELANGUAGE");

            this.Hide();
            CZNotification.Post("GOBACK", true);
        }
    }
}
