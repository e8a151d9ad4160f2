/*
 * A WPF page for one mouse model. It finds the device among the driver's mice, shows a battery
 * icon, and hosts a menu whose selection opens child pages in a frame. It also runs the preset
 * action that the device reports through a keycode: starting a program, opening a web address or
 * pasting text. Notification handlers registered on load work on the static Config state that
 * GetCurrentDevice fills. GetCurrentDevice must therefore run before RefreshBattery or any check
 * of the connection flags. Apply and Default write settings for the open page, chosen by
 * lastSelectIndex, while a timer watches for a stalled write.
 */
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using L8Air.Common;
using L8Driver;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using windows_daltazo_cfu;

namespace L8Air
{
    public partial class MainPage : Page
    {
        /// <summary>
        /// Created again on every apply, so each apply gets its own timer and Tick handler.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timerout;
        /// <summary>
        /// Time the current apply began; the timer measures the failure timeout from here.
        /// </summary>
        private DateTime startTime;
        /// <summary>
        /// Static, so every MainPage instance shares it and two preset pastes never overlap.
        /// </summary>
        private static readonly object lockTxt = new object();

        public MainPage()
        {
            InitializeComponent();
        }

        SideMenuItem sideMenuItem = null;
        /// <summary>
        /// Zero-based position of the selected menu item, taken from the item's 1-based id.
        /// Button_Click uses it to decide which settings to apply or reset.
        /// </summary>
        int lastSelectIndex = 0;

        #region #load
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Handlers are added on every load. Btn_Back_Click removes ENABLE, PRESETTEXT,
            // DEVICEREFRESH and CHANGELANGUAGE again, so a reload after going back does not
            // stack them.
            CZNotification.Add("ENABLE", new Action<dynamic>(obj =>
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // The same three controls that SetButtonEnable switches, so other senders of
                    // ENABLE can lock this page too.
                    list_box.IsEnabled = obj;
                    Btn_OK.IsEnabled = obj;
                    Btn_Default.IsEnabled = obj;
                }));
            }));
            CZNotification.Add("DEVICEREFRESH", new Action<dynamic>(obj =>
            {
                if (obj != null)
                {
                    LogHelper.logInfo(string.Format("L8AirDaltazo DEVICEREFRESH NOTI: {0}", obj.devicePID));
                    // Only refresh events for this model's mouse or dongle PID count; events from
                    // other devices are logged and ignored.
                    if (obj.devicePID == RtkCfu.PID_AIR || obj.devicePID == RtkCfu.DONGLE_PID_AIR)
                    {
                        GetCurrentDevice();
                        // After the device is read again, neither a wired nor a wireless
                        // connection means the device is gone, so the page leaves. Otherwise only
                        // the battery icon is updated.
                        if (!Config.isOpenMouse && !Config.isWirelessConnect)
                        {
                            // Btn_Back_Click hides the page and touches the UI, so it runs on the
                            // dispatcher.
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                Btn_Back_Click(null, null);
                            }));
                        }
                        else
                        {
                            RefreshBattery();
                        }
                    }
                }
            }));
            CZNotification.Add("PRESETTEXT", new Action<dynamic>(obj =>
            {
                LogHelper.logInfo("L8AirDaltazo PRESETTEXT NOTI - notiDeviceId:" + obj.deviceId);
                LogHelper.logInfo("PRESETTEXT NOTI - keycode:" + obj.keycode);
                // The preset action runs only when the event comes from the current device,
                // whether through its main or its dongle interface.
                if (obj.deviceId == Config.CurrentDevice.mainDeviceInfo.deviceId
                    || obj.deviceId == Config.CurrentDevice.dongleDeviceInfo.deviceId)
                {
                    PrintPresetText(obj.keycode);
                }
            }));
            CZNotification.Add("CHANGELANGUAGE", new Action<object>(obj =>
            {
                // Setting DataContext again makes the list bind to menuInfos once more after a
                // language change.
                list_box.DataContext = JsonData.menuInfos;
            }));
            // JsonData.Init runs off the UI thread. Binding and selection wait until it returns,
            // so the list never binds to menu data that isn't loaded.
            Task.Run(async () =>
            {
                JsonData.Init();
                this.Dispatcher.Invoke(new Action(() =>
                {
                    list_box.DataContext = JsonData.menuInfos;
                    // menuInfos needs at least one entry. Selecting it fires
                    // list_box_SelectionChanged, which opens the first child page.
                    list_box.SelectedItem = JsonData.menuInfos[0];
                }));
            });
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is true when the page becomes visible. The device is read again each time
            // because the connection may have changed while the page was hidden.
            if ((bool)e.NewValue)
            {
                GetCurrentDevice();
                RefreshBattery();
            }
        }

        private void GetCurrentDevice()
        {
            // All three flags are cleared first, so a device with neither work mode set ends up
            // counted as not connected.
            Config.isOpenMouse = false;
            Config.isOpenDongle = false;
            Config.isWirelessConnect = false;

            // The first mouse whose name matches exactly is taken. If none matches,
            // Config.CurrentDevice keeps the value it had before.
            foreach (var device in L8Driver.Common.Config.MouseDevices)
            {
                if (device.deviceName == "L8 Air 8k Daltazo")
                {
                    Config.CurrentDevice = device;
                    break;
                }
            }

            // The main interface is checked first. If both interfaces report a work mode, the
            // device is treated as wired and the dongle flags stay false.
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
        #endregion

        [DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);
        
        /// <summary>
        /// Sends one synthetic key event for key; up chooses release or press. Flag 0x1 is
        /// KEYEVENTF_EXTENDEDKEY and 0x2 is KEYEVENTF_KEYUP, so a press sends 0x1 and a release
        /// sends 0x3.
        /// </summary>
        public static void PressKey(System.Windows.Forms.Keys key, bool up)
        {
            if (up)
            {
                keybd_event((byte)key, 0x45, 0x2 | 0x1, (UIntPtr)0);
            }
            else
            {
                keybd_event((byte)key, 0x45, 0x0 | 0x1, (UIntPtr)0);
            }
        }

        /// <summary>
        /// 打印预设文字
        /// </summary>
        /// <param name="keycode"></param>
        private void PrintPresetText(string keycode)
        {
            try
            {
                LogHelper.logInfo("keycode:" + keycode);
                // Stays empty when the keycode matches none of the branches, and then nothing is
                // started or pasted.
                string result = "";
                // Keycodes fall into three groups. 061x starts message as a process, 063x opens it
                // as a web address and 062x pastes preset text. The fourth digit picks the button:
                // 1 left, 2 right, 3 wheel click, 6 key_5, 7 key_4, 8 dpi_key. Any other code does
                // nothing.
                if (keycode == "061100")
                {
                    // Example: keycode "061100" reads the left button's message and passes it to
                    // Process.Start as a program path or command.
                    result = Config.Configs.Param.left.message;
                    // An empty message is skipped silently here. OpenUrl shows a tip instead, and
                    // EnterPresetText still pastes.
                    if (result.Length > 0)
                    {
                        Process.Start(result);
                    }
                }
                else if (keycode == "061200")
                {
                    result = Config.Configs.Param.right.message;
                    if (result.Length > 0)
                    {
                        Process.Start(result);
                    }
                }
                else if (keycode == "061300")
                {
                    result = Config.Configs.Param.wheel_click.message;
                    if (result.Length > 0)
                    {
                        Process.Start(result);
                    }
                }
                else if (keycode == "061600")
                {
                    result = Config.Configs.Param.key_5.message;
                    if (result.Length > 0)
                    {
                        Process.Start(result);
                    }
                }
                else if (keycode == "061700")
                {
                    result = Config.Configs.Param.key_4.message;
                    if (result.Length > 0)
                    {
                        Process.Start(result);
                    }
                }
                else if (keycode == "061800")
                {
                    result = Config.Configs.Param.dpi_key.message;
                    if (result.Length > 0)
                    {
                        Process.Start(result);
                    }
                }
                else if (keycode == "063100")
                {
                    // Example: "063100" reads the same left.message field that "061100" uses. Both
                    // groups share message, and only the 062x group reads preset_txt.
                    result = Config.Configs.Param.left.message;
                    OpenUrl(result);
                }
                else if (keycode == "063200")
                {
                    result = Config.Configs.Param.right.message;
                    OpenUrl(result);
                }
                else if (keycode == "063300")
                {
                    result = Config.Configs.Param.wheel_click.message;
                    OpenUrl(result);
                }
                else if (keycode == "063600")
                {
                    result = Config.Configs.Param.key_5.message;
                    OpenUrl(result);
                }
                else if (keycode == "063700")
                {
                    result = Config.Configs.Param.key_4.message;
                    OpenUrl(result);
                }
                else if (keycode == "063800")
                {
                    result = Config.Configs.Param.dpi_key.message;
                    OpenUrl(result);
                }
                else if (keycode == "062100")
                {
                    result = Config.Configs.Param.left.preset_txt;
                    EnterPresetText(result);
                }
                else if (keycode == "062200")
                {
                    result = Config.Configs.Param.right.preset_txt;
                    EnterPresetText(result);
                }
                else if (keycode == "062300")
                {
                    result = Config.Configs.Param.wheel_click.preset_txt;
                    EnterPresetText(result);
                }
                else if (keycode == "062600")
                {
                    result = Config.Configs.Param.key_5.preset_txt;
                    EnterPresetText(result);
                }
                else if (keycode == "062700")
                {
                    result = Config.Configs.Param.key_4.preset_txt;
                    EnterPresetText(result);
                }
                else if (keycode == "062800")
                {
                    result = Config.Configs.Param.dpi_key.preset_txt;
                    EnterPresetText(result);
                }
            }
            catch (Exception e)
            {
                // Any exception from the chosen action ends up here and is only logged, for
                // example Process.Start failing on a bad path or a message that is null. The
                // device event itself is not affected.
                LogHelper.logInfo("PrintPresetText:" + e.Message);
            }
        }

        private void OpenUrl(string url)
        {
            try
            {
                if (url.Length > 0)
                {
                    if(!(url.ToLower().StartsWith("http://") || url.ToLower().StartsWith("https://")))
                    {
                        url = "http://" + url;
                    }
                    Process.Start(url);
                }
                else
                {
                    // The tip is raised through the page Dispatcher, so it works even when the
                    // preset event arrives on another thread.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBoxDemo.Components.MessageBoxHelper.Info(Utility.LanguageString("button_open_url_tips2"), Utility.LanguageString("tips"), callback =>
                        {
                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    }));
                }
            }
            catch (Exception e)
            {
                LogHelper.logInfo("OpenUrl:" + e.Message);
            }
        }

        /// <summary>
        /// 进入预设文字输入框
        /// </summary>
        /// <param name="str">预设预设文字内容</param>
        private void EnterPresetText(string str)
        {
            // The lock covers thread start and the sleep below. A second paste therefore waits at
            // least 300 ms after the first has started.
            lock (lockTxt)
            {
                // Clipboard access needs a single-threaded apartment, so the paste runs on a new
                // thread set to STA instead of on the caller's thread.
                Thread pasteThread = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        // The clipboard is emptied and flushed before the new text is set, and
                        // flushed again, so the text is in place before Ctrl+V is sent.
                        System.Windows.Clipboard.Clear();
                        System.Windows.Clipboard.Flush();
                        System.Windows.Clipboard.SetText(str);
                        System.Windows.Clipboard.Flush();
                        // Ctrl+V goes to whichever window has focus at that moment, so the text
                        // lands where the user is typing.
                        System.Windows.Forms.SendKeys.SendWait("^{v}");
                    }
                    catch (Exception e)
                    {
                        LogHelper.logInfo(e.Message);
                    }
                }));
                pasteThread.TrySetApartmentState(ApartmentState.STA);
                pasteThread.Start();
                // The calling thread sleeps here while it still holds the lock. This gives the
                // paste thread time to finish before the next call can change the clipboard.
                Thread.Sleep(300);
            }
        }

        private void Navigation_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Back navigation in the child frame is cancelled, so the frame only moves when
            // list_box_SelectionChanged calls Navigate.
            if (e.NavigationMode == NavigationMode.Back)
                e.Cancel = true;
        }

        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var item = (MenuInfo)e.AddedItems[0];

                // Menu ids are 1-based strings: id "3" gives index 2, which opens PageMacro. A
                // non-numeric id makes int.Parse throw.
                lastSelectIndex = int.Parse(item.id) - 1;
                switch (lastSelectIndex)
                {
                    case 0:
                        // Only the button and performance pages show canvas_button. These are the
                        // two indices for which Button_Click applies or resets settings.
                        Navigation.Navigate(PageButton.instance);
                        canvas_button.Visibility = Visibility.Visible;
                        // Assigned on every visit, so PageButton can ask this page to switch to
                        // the macro or preset-text menu through jump.
                        PageButton.instance.jump_action = new Action<bool, bool>(jump);
                        break;
                    case 1:
                        Navigation.Navigate(PagePerformance.instance);
                        canvas_button.Visibility = Visibility.Visible;
                        break;
                    case 2:
                        Navigation.Navigate(PageMacro.instance);
                        // The macro page's tip callback is set only once, while the preset-text
                        // page gets its callback again on every visit.
                        if (PageMacro.instance.tip_action == null)
                        {
                            PageMacro.instance.tip_action = new Action<bool>(tips);
                        }
                        canvas_button.Visibility = Visibility.Collapsed;
                        break;
                    case 3:
                        Navigation.Navigate(PagePresetText.instance);
                        PagePresetText.instance.tip_action = new Action<bool>(tips);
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

        private void tips(bool b)
        {
            // Shows the "saving" tip for about one second. The hide is scheduled on a pool thread
            // and marshalled back to the UI thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Lbl_Tips_Details.Content = Utility.LanguageString("tips_saving");
                Border_Tips.Visibility = Visibility.Visible;
                Task.Run(async () =>
                {
                    await Task.Delay(1000);
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        Border_Tips.Visibility = Visibility.Hidden;
                    }));
                });
            }));
        }

        private void jump(bool b, bool macro)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Setting SelectedIndex fires list_box_SelectionChanged, which then navigates.
                // Index 2 is the macro page and index 3 the preset-text page.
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

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var b = (Button)sender;
            // Tag "111" marks the apply button. Any other button sender is treated as Default.
            if (b.Tag.ToString() == "111")
            {
                // The apply runs on a pool thread so the JsonData write doesn't block the UI. Each
                // UI change goes through the Dispatcher.
                Task.Run(() =>
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Disabling sets isSetComplete to false, which the timer reads. The timer
                        // is created here, on the UI thread, so its ticks also run there.
                        SetButtonEnable(false);
                       
                        timerout = new System.Windows.Threading.DispatcherTimer();
                        timerout.Interval = TimeSpan.FromSeconds(5);
                        timerout.Tick += new EventHandler(timer_Manual_Tick);
                        startTime = DateTime.Now;
                        timerout.Start();
                    }));

                    string str = "";
                    // Only indices 0 and 1 write settings. For any other page, str stays empty and
                    // the complete message is still shown.
                    switch (lastSelectIndex)
                    {
                        case 0:
                            str = JsonData.Set_MouseButton();
                            break;
                        case 1:
                            str = JsonData.Set_Performance();
                            break;
                    }

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // SetButtonEnable(true) sets isSetComplete back to true, so the next timer
                        // tick just stops the timer.
                        SetButtonEnable(true);
                        MessageBoxDemo.Components.MessageBoxHelper.Info(Utility.LanguageString("tips_setting_complete"), Utility.LanguageString("tips"), callback =>
                        {
                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    }));
                });
            }
            else
            {
                // Defaults are restored for the open page first, and then applied through the same
                // path as the apply button.
                switch (lastSelectIndex)
                {
                    case 0:
                        JsonData.Default_MouseButton();
                        break;
                    case 1:
                        JsonData.Default_Performance();
                        break;
                }
                // Btn_OK is passed as sender, so the apply branch runs when its Tag is "111".
                Button_Click(Btn_OK, null);
            }
        }

        #region # 倒计时
        /// <summary>
        /// Stays true when idle; SetButtonEnable(false) makes it false for the duration of an
        /// apply.
        /// </summary>
        private bool isSetComplete = true;

        private void timer_Manual_Tick(object sender, EventArgs e)
        {
            if(!isSetComplete)
            {
                // The timer ticks every 5 s, but failure is reported only after 60 s. Example: an
                // apply started at t=0 and still unfinished is reported at the tick near t=60,
                // after about twelve ticks.
                if ((DateTime.Now- startTime).TotalSeconds >= 60)
                {                        
                        ((System.Windows.Threading.DispatcherTimer)sender).Stop();
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // Called without an argument, so the default true re-enables the
                            // controls and marks the apply as finished before the failure box
                            // appears.
                            SetButtonEnable();
                            MessageBoxDemo.Components.MessageBoxHelper.Info(Utility.LanguageString("tips_setting_failed"), Utility.LanguageString("tips"), callback =>
                            {
                            }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                        }));
                }                
            }
            else
            {
                ((System.Windows.Threading.DispatcherTimer)sender).Stop();
            }
        }
        #endregion

        #region #button enable

        /// <summary>
        /// The enable argument is stored in isSetComplete, so the state of the controls and the
        /// timer's idea of whether an apply is running stay in step.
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
                // This page's own ENABLE handler receives this post as well and sets the same
                // three controls again. Other subscribers get the same lock or unlock.
                CZNotification.Post("ENABLE", true);
            }
            else
            {
                // The tip reads "setting" while the controls are locked, and it is hidden again by
                // the enable branch above.
                Lbl_Tips_Details.Content = Utility.LanguageString("tips_setting");
                Border_Tips.Visibility = Visibility.Visible;
                Btn_Default.IsEnabled = false;
                Btn_OK.IsEnabled = false;
                list_box.IsEnabled = false;
                CZNotification.Post("ENABLE", false);
            }            
        }
        #endregion

        public void RefreshBattery()
        {
            // Runs through the Dispatcher so notification handlers on other threads can call it.
            this.Dispatcher.Invoke(new Action(() =>
            {
                Img_Battery.Visibility = Visibility.Visible;
                // When the mouse is wired, battery0 is always shown and the battery level is not
                // read.
                if (Config.isOpenMouse)
                {
                    Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(
                                              new Uri("pack://application:,,,/Image/battery0.png"));
                }
                else
                {
                    // Copied into Config.batteryLevel before the wireless check, so it is updated
                    // even when the icon ends up hidden.
                    Config.batteryLevel = Config.CurrentDevice.battery;
                    if (Config.isOpenDongle && Config.isWirelessConnect)
                    {
                        // Levels fall into four quarters: up to 25 gives battery1, 26 to 50 gives
                        // battery2, 51 to 75 gives battery3 and 76 to 100 gives battery4. Example:
                        // 60 shows battery3. Values above 100 fall back to battery0.
                        if (Config.batteryLevel <= 25)
                        {
                            Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(
                                              new Uri("pack://application:,,,/Image/battery1.png"));
                        }
                        else if (Config.batteryLevel > 25 && Config.batteryLevel <= 50)
                        {
                            Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(
                                              new Uri("pack://application:,,,/Image/battery2.png"));
                        }
                        else if (Config.batteryLevel > 50 && Config.batteryLevel <= 75)
                        {
                            Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(
                                              new Uri("pack://application:,,,/Image/battery3.png"));
                        }
                        else if (Config.batteryLevel > 75 && Config.batteryLevel <= 100)
                        {
                            Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(
                                              new Uri("pack://application:,,,/Image/battery4.png"));
                        }
                        else
                        {
                            Img_Battery.Source = new System.Windows.Media.Imaging.BitmapImage(
                                              new Uri("pack://application:,,,/Image/battery0.png"));
                        }
                    }
                    else
                    {
                        // Neither wired nor wireless means nothing is connected, so the icon is
                        // hidden.
                        Img_Battery.Visibility = Visibility.Hidden;
                    }
                }
            }));
        }
        private void Btn_Back_Click(object sender, RoutedEventArgs e)
        {
            // Open message boxes are closed and handlers removed before hiding. A hidden page then
            // does not react to device, enable, preset-text or language events.
            CZNotification.Post("MESSAGEBOXCLOSE", true);
            CZNotification.RemoveAll("ENABLE");
            CZNotification.RemoveAll("PRESETTEXT");
            CZNotification.RemoveAll("DEVICEREFRESH");
            CZNotification.RemoveAll("CHANGELANGUAGE");
            this.Hide();
            // GOBACK is posted after the page is hidden, so its listeners find this page already
            // gone.
            CZNotification.Post("GOBACK", true);
        }
    }
}
