/*
 * Hosts the mouse configuration page: a side list picks which sub-page the Navigation frame shows,
 * Btn_OK and Btn_Default apply or reset the settings of the first two entries, and status icons
 * show how the device is connected and its battery. Page_Loaded subscribes to CZNotification
 * messages, and Btn_Back_Click removes those subscriptions again before leaving. GetCurrentDevice
 * must run before RefreshConnectStatus and RefreshBattery, because it sets the shared isOpenMouse,
 * isOpenDongle and isWirelessConnect flags that both read. PRESETTEXT messages from the device are
 * routed through PrintPresetText to launch a configured target, open a URL or paste preset text
 * into the focused window.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using MessageBoxDemo.Components;
using L8Driver;
using EvsaTro.Common;
using System.Threading;
using HandyControl.Tools.Extension;

namespace EvsaTro
{
    /// <summary>
    /// MainPage.xaml 的交互逻辑
    /// </summary>
    public partial class MainPage : Page
    {
        /// <summary>
        /// Serializes EnterPresetText calls so that clipboard writes and Ctrl+V pastes from
        /// back-to-back button events do not overlap.
        /// </summary>
        private static readonly object lockTxt = new object();      
        /// <summary>
        /// Timeout timer created anew on each apply; its Tick handler reads startTime and
        /// isSetComplete.
        /// </summary>
        DispatcherTimer timerout;
        DateTime startTime;
        public MainPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handlers registered here stay active until Btn_Back_Click calls RemoveAll for each
        /// message name.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Other pages can post ENABLE to lock or unlock this page's list and buttons while
            // they work; SetButtonEnable posts it too, so this handler also runs for this page's
            // own changes.
            CZNotification.Add("ENABLE",f=> {
                // Invoke marshals to the UI thread because Post may deliver from a worker thread.
                Dispatcher.Invoke(new Action(()=> {
                    list_box.IsEnabled= f;
                    Btn_OK.IsEnabled=f;
                    Btn_Default.IsEnabled=f;
                }));
               
            });
            CZNotification.Add("DEVICEREFRESH", f =>
            {
                if (f !=null)
                {
                    LogHelper.logInfo($"EvsaTro DEVICEREFRESH NOTI: {f.devicePID}");                  
                    // Only PIDs 83 and 84 concern this page; refreshes for any other device are
                    // ignored.
                    if (f.devicePID != 83 && f.devicePID != 84)
                    {
                        return ; //退出函数
                    }
                    GetCurrentDevice();
                    // Neither wired nor dongle mode is active after re-detection, so the page
                    // leaves; Btn_Back_Click touches UI elements, hence the Dispatcher call.
                    if ((!Common.Config.isOpenMouse) && (!Common.Config.isWirelessConnect))//说明两种模式都没开
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            Btn_Back_Click(null, null);
                        }));
                    }
                    else
                    {
                        RefreshConnectStatus();
                        RefreshBattery();
                    }                     
                }
                                    
            });

            CZNotification.Add("PRESETTEXT", f =>
            {
                LogHelper.logInfo($"EvsaTro PRESETTEXT NOTI - notiDeviceId:{f.deviceId}");
                LogHelper.logInfo($"PRESETTEXT NOTI - keycode:{f.keycode}");
                // A key event is handled only if its deviceId matches either the wired or the
                // dongle identity of the current device.
                if (f.deviceId != Common.Config.CurrentDevice.mainDeviceInfo.deviceId && f.deviceId != EvsaTro.Common.Config.CurrentDevice.dongleDeviceInfo.deviceId)
                { //不是同个设备
                    return ; //退出函数
                }
               
                PrintPresetText(f.keycode);
            });
            CZNotification.Add("CHANGELANGUAGE", f =>
            {
                list_box.DataContext = JsonData.menuInfos;
            });
            // Menu data is loaded off the UI thread; the list is bound only after Init returns.
            Task.Run(async () =>
            {
                JsonData.Init();

                Dispatcher.Invoke(new Action(() =>
                {
                    list_box.DataContext = JsonData.menuInfos;
                    // Selecting the first item raises list_box_SelectionChanged, which navigates
                    // the frame to the page for that item's id.
                    list_box.SelectedItem = JsonData.menuInfos[0];
                }));
            });
        }

        /// <summary>
        /// Each time the page becomes visible, the device is detected again and both icons are
        /// redrawn, since the connection may have changed while it was hidden.
        /// </summary>
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                GetCurrentDevice();
                RefreshConnectStatus();
                RefreshBattery();
            }
        }

        /// <summary>
        /// Resets all three mode flags first, so a stale mode never survives a call in which
        /// nothing is found active.
        /// </summary>
        private void GetCurrentDevice()
        {
            EvsaTro.Common.Config.isOpenMouse = false;
            EvsaTro.Common.Config.isOpenDongle = false;
            EvsaTro.Common.Config.isWirelessConnect = false;

            // Takes the first entry named "L8 Air"; if no entry matches, CurrentDevice keeps
            // whatever it held before.
            foreach (var item in L8Driver.Common.Config.MouseDevices)
            {
                if (item.deviceName == "L8 Air")
                {
                    Common.Config.CurrentDevice = item;
                    break;
                }
            }
            // Wired mode wins: the dongle is checked only when the main device's workmode is 0, so
            // at most one mode is flagged, and isOpenDongle and isWirelessConnect are always set
            // together.
            if (Common.Config.CurrentDevice.mainDeviceInfo.workmode != 0)
            {  //说明可用模式
                Common.Config.isOpenMouse = true;
            }
            else
            {
                if (Common.Config.CurrentDevice.dongleDeviceInfo.workmode != 0)
                {  //说明可用模式
                    Common.Config.isOpenDongle = true;
                    Common.Config.isWirelessConnect = true;
                }
            }
        }
      
        [DllImport("user32.dll", SetLastError = true)]
        static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        /// <summary>
        /// Sends one key transition through keybd_event; flag 0x1 marks an extended key and 0x2
        /// marks a key release, so up=true sends a release and up=false a press.
        /// </summary>
        public static void PressKey(System.Windows.Forms.Keys key, bool up)
        {
            if (up)
            {
                keybd_event((byte)key, 0x45, 0x2 | 0x1, (UIntPtr)0);
            }
            else
            {
                keybd_event((byte)key, 0x45, 1, (UIntPtr)0);
            }
        }
        /// <summary>
        /// Each case code picks one of six button entries (left, right, wheel_click, key_5, key_4,
        /// dpi_key) and one of three actions: launch message with Process.Start, open message as a
        /// URL, or paste preset_txt.
        /// </summary>
        private void PrintPresetText(string keycode)
        {
            try
            {
                LogHelper.logInfo("keycode:" + keycode);
                string str = "", url="",txt="";
                switch (keycode)
                {
                    case "061100":
                        str = Config.Configs.Param.left.message;
                        // An empty launch target is skipped silently, unlike the URL cases, where
                        // OpenUrl shows a tip.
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
                        txt = Config.Configs.Param.left.preset_txt;
                        EnterPresetText(txt);
                        break;
                    case "062200":
                        txt = Config.Configs.Param.right.preset_txt;
                        EnterPresetText(txt);
                        break;
                    case "062300":
                        txt = Config.Configs.Param.wheel_click.preset_txt;
                        EnterPresetText(txt);
                        break;
                    case "062600":
                        txt = Config.Configs.Param.key_5.preset_txt;
                        EnterPresetText(txt);
                        break;
                    case "062700":
                        txt = Config.Configs.Param.key_4.preset_txt;
                        EnterPresetText(txt);
                        break;
                    case "062800":
                        txt = Config.Configs.Param.dpi_key.preset_txt;
                        EnterPresetText(txt);
                        break;
                }             
            }
            catch(Exception x)
            {
                LogHelper.logInfo("PrintPresetText:" + x.Message);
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
                    System.Diagnostics.Process.Start(url);
                }
                else
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBoxHelper.Info(
                        Utility.LanguageString("button_open_url_tips2"),
                        Utility.LanguageString("tips"),
                             (callback) =>
                             {
                             },
                             MessageBoxWindow.ButtonType.OK);
                    }));
                }
            }
            catch (Exception x)
            {
                LogHelper.logInfo("OpenUrl:" + x.Message);
            }
        }

        /// <summary>
        /// Pastes text by putting it on the clipboard and sending Ctrl+V to the window that has
        /// focus.
        /// </summary>
        private void EnterPresetText(string str)
        {
            lock (lockTxt)
            {
                // Clipboard access needs an STA thread, and the notification that calls this may
                // arrive on another thread, so the work runs on a new thread set to STA before
                // Start.
                Thread thread = new Thread(new ThreadStart(() => {
                    try
                    {
                        System.Windows.Clipboard.Clear();
                        System.Windows.Clipboard.Flush();
                        System.Windows.Clipboard.SetText(str);
                        System.Windows.Clipboard.Flush();
                        // "^{v}" is Ctrl+V; SendWait returns only after the keystrokes are
                        // processed, so the text is already on the clipboard when the paste
                        // happens.
                        System.Windows.Forms.SendKeys.SendWait("^{v}");

                    }
                    catch (Exception x)
                    {
                        LogHelper.logInfo(x.Message);
                    }

                }));
                thread.TrySetApartmentState(ApartmentState.STA);
                thread.Start();
                // The thread is not joined; the lock is held for this 300 ms sleep instead, so
                // successive calls start their pastes at least 300 ms apart, and the caller is
                // blocked for that time.
                Thread.Sleep(300);
            }
        }

        /// <summary>
        /// The frame's content is chosen only by the side list, so going back in the frame's
        /// journal would leave the list and frame out of step.
        /// </summary>
        private void Navigation_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // disable backward navigation:
            if (e.NavigationMode == NavigationMode.Back)
            {
                e.Cancel = true;
            }
        }

        private void list_box_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                MenuInfo obj = (MenuInfo)e.AddedItems[0];
                // Item ids start at 1, so id "1" gives index 0; the same index later tells
                // Button_Click which settings to apply or reset.
                lastSelectIndex = int.Parse(obj.id) - 1;
                switch (lastSelectIndex)
                {
                    case 0:
                        Navigation.Navigate(PageButton.instance);
                        // canvas_button is shown only for the first two entries, the same two
                        // indexes that Button_Click applies or resets.
                        canvas_button.Visibility = Visibility.Visible;
                        // Lets the button page ask this page to switch to the macro or preset-text
                        // entry through jump.
                        PageButton.instance.jump_action = jump;
                        break;
                    case 1:
                        Navigation.Navigate(PagePerformance.instance);
                        canvas_button.Visibility = Visibility.Visible;
                        break;
                    case 2:
                        Navigation.Navigate(PageMacro.instance);
                        // The callback is attached only once on the macro page, while the
                        // preset-text page gets it on every visit.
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
        /// Shows the tips_saving label for one second; the hide is delayed on a pool task so the UI
        /// thread is not blocked.
        /// </summary>
        private void tips(bool b)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                Lbl_Tips_Details.Content= Utility.LanguageString("tips_saving");
                Border_Tips.Visibility = Visibility.Visible;
                Task.Run(async () => {
                    await Task.Delay(1000);
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                        Border_Tips.Visibility = Visibility.Hidden;
                    }));
                });
            }));            
        }

        /// <summary>
        /// Changing SelectedIndex re-enters list_box_SelectionChanged, which navigates by the
        /// selected item's id: position 2 when macro is true, position 3 otherwise.
        /// </summary>
        private void jump(bool b,bool macro)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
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
        /// False while an apply is running; timer_Manual_Tick reads it to decide between stopping
        /// quietly and reporting a timeout.
        /// </summary>
        bool isSetComplete = true;
        /// <summary>
        /// Buttons are told apart by Tag: "111" applies the current settings, and any other tag
        /// first restores defaults.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button obj = (System.Windows.Controls.Button)sender;
            if (obj.Tag.ToString() == "111")
            {
                Task.Run(() =>
                {
                    Dispatcher.Invoke(new Action(() => {
                        // Disabling here sets isSetComplete to false before the timer starts, so
                        // the first tick sees an apply in progress.
                        SetButtonEnable(false);

                        timerout = new DispatcherTimer();
                        timerout.Interval = TimeSpan.FromSeconds(5);
                        timerout.Tick += new EventHandler(timer_Manual_Tick);
                        startTime = DateTime.Now;
                        timerout.Start();
                    }));
                     string res = "";                 
                    // Only indexes 0 and 1 write anything; for other pages the completion tip
                    // still appears, although nothing was sent.
                    switch (lastSelectIndex)
                    {
                        case 0:
                            res = JsonData.Set_MouseButton();
                            break;
                        case 1:
                            res = JsonData.Set_Performance();
                            break;                       
                    }

                    // Runs after the Set call returns, restoring the controls and setting
                    // isSetComplete to true, so the next tick stops the timer.
                    Dispatcher.Invoke(new Action(() => {
                        SetButtonEnable(true);
                        string txt = Utility.LanguageString("tips_setting_complete");
                        MessageBoxHelper.Info(
                           txt ,
                           Utility.LanguageString("tips"),
                                (callback) =>
                                {
                                },
                                MessageBoxWindow.ButtonType.OK);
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
                }

                // Re-enters with Btn_OK as the sender, so the defaults are applied right away only
                // if that button's Tag is "111".
                Button_Click(Btn_OK, null);
            }
        }

        /// <summary>
        /// Ticks every 5 seconds. If the apply is still running when 60 seconds have passed, which
        /// is around the twelfth tick, the timer stops and the controls are re-enabled with a
        /// failure tip. Otherwise the first tick after completion stops the timer.
        /// </summary>
        private void timer_Manual_Tick(object sender, EventArgs e)
        {
            if (!isSetComplete)
            {
                TimeSpan sp = DateTime.Now - startTime;
                if (sp.TotalSeconds >= 60)
                {
                    (sender as DispatcherTimer).Stop();
                    Dispatcher.Invoke(new Action(() => {
                        SetButtonEnable(true);
                        MessageBoxHelper.Info(
                          Utility.LanguageString("tips_setting_failed"),
                          Utility.LanguageString("tips"),
                               (callback) =>
                               {
                               },
                               MessageBoxWindow.ButtonType.OK);
                    }));
                }
            }
            else
            {
                (sender as DispatcherTimer).Stop();
            }
        }

        /// <summary>
        /// Besides the controls, this sets the isSetComplete flag and posts ENABLE, so subscribed
        /// pages lock and unlock together with this one.
        /// </summary>
        private void SetButtonEnable(bool enable=true)
        {
            isSetComplete = enable;
            if (enable)
            {
                Border_Tips.Visibility = Visibility.Hidden;
                Btn_OK.IsEnabled = enable;
                Btn_Default.IsEnabled = enable;
                list_box.IsEnabled = enable;
                CZNotification.Post("ENABLE", enable);
            }
            else
            {
                Lbl_Tips_Details.Content = Utility.LanguageString("tips_setting");
                Border_Tips.Visibility = Visibility.Visible;
                Btn_Default.IsEnabled = enable;
                Btn_OK.IsEnabled = enable;
                list_box.IsEnabled = enable;           
                CZNotification.Post("ENABLE", enable);
            }
        }

        int lastSelectIndex = 0;

        HandyControl.Controls.SideMenuItem sideMenuItem = null;

        /// <summary>
        /// The icons stay hidden unless wired mode is on or both dongle flags are set; the USB
        /// image is shown for wired mode and the wireless image otherwise.
        /// </summary>
        public void RefreshConnectStatus()
        {
            Dispatcher.Invoke(new Action(() => {
                if ((!EvsaTro.Common.Config.isOpenMouse) && ((!EvsaTro.Common.Config.isWirelessConnect) || (!EvsaTro.Common.Config.isOpenDongle)))
                {
                    Img_Connect.Visibility = Visibility.Hidden;
                    Img_Battery.Visibility = Visibility.Hidden;
                }
                else
                {
                    Img_Connect.Visibility = Visibility.Visible;
                    if (EvsaTro.Common.Config.isOpenMouse)
                    {
                        Img_Connect.Source = new BitmapImage(new Uri("pack://application:,,,/Image/connect_usb.png"));
                    }
                    else
                    {
                        Img_Connect.Source = new BitmapImage(new Uri("pack://application:,,,/DrateMex/Image/connect_wifi.png"));
                    }
                }
            }));
        }
        /// <summary>
        /// Wired mode always shows battery0. In dongle mode, the device's battery value picks an
        /// image in 25-step bands: for example, 40 falls in the over 25 and up to 50 band and shows
        /// battery2, and 100 shows battery4.
        /// </summary>
        public void RefreshBattery(bool read = true)
        {
            Dispatcher.Invoke(new Action(() => {
                if ((!EvsaTro.Common.Config.isOpenMouse) && ((!EvsaTro.Common.Config.isWirelessConnect) || (!EvsaTro.Common.Config.isOpenDongle)))
                {
                    Img_Connect.Visibility = Visibility.Hidden;
                    Img_Battery.Visibility = Visibility.Hidden;
                }
                else
                {
                    Img_Battery.Visibility = Visibility.Visible;
                    if (EvsaTro.Common.Config.isOpenMouse)
                    {
                        Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery0.png"));
                    }
                    else
                    {
                        EvsaTro.Common.Config.batteryLevel =EvsaTro.Common.Config.CurrentDevice.battery;
                        // Any value up to 25, including negative ones, shows battery1.
                        if (EvsaTro.Common.Config.batteryLevel <= 25)
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery1.png"));
                        }
                        else if (EvsaTro.Common.Config.batteryLevel > 25 && EvsaTro.Common.Config.batteryLevel <= 50)
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery2.png"));
                        }
                        else if (EvsaTro.Common.Config.batteryLevel > 50 && EvsaTro.Common.Config.batteryLevel <= 75)
                        {
                            Img_Battery.Source = new BitmapImage(new Uri("pack://application:,,,/Image/battery3.png"));
                        }
                        else if (EvsaTro.Common.Config.batteryLevel > 75 && EvsaTro.Common.Config.batteryLevel <= 100)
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
        /// Drops the ENABLE, PRESETTEXT, DEVICEREFRESH and CHANGELANGUAGE handlers added in
        /// Page_Loaded before hiding, so button events, device refreshes and language changes no
        /// longer reach this page.
        /// </summary>
        private void Btn_Back_Click(object sender, RoutedEventArgs e)
        {
            // The open message box is closed first, and GOBACK is posted only after the page is
            // hidden and its handlers are removed.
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
