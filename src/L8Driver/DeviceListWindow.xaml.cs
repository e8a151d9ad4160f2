/*
 * Runs the device list window: it registers native HID callbacks for JSON replies and hotplug
 * events, asks the native layer to open a fixed table of mouse and dongle product IDs, and folds
 * the replies into the shared Config.MouseDevices collection that the list is bound to. JSON
 * replies are routed by command name to handlers that set connection, enable state, version,
 * battery and work mode, then post notifications such as DEVICEREFRESH, RATE and GETDEVICEDPI for
 * the model pages. A hotplug removal clears the matching entry directly, while an arrival re-sends
 * the open request so that the reply path rebuilds state. The disHot flag, set through the
 * UPDATING notification, suspends removal handling and every JSON reply. Clicking a tile navigates
 * the frame to a model page, closing hides the window to the tray, and a custom window message
 * restores it.
 */
using HandyControl.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using L8Driver.Common;
using Newtonsoft.Json;
using Utility = L8Driver.Utility;
using System.ComponentModel;
using System.Windows.Interop;
using Color = System.Windows.Media.Color;
using windows_daltazo_cfu;

namespace L8Driver
{
    /// <summary>
    /// DeviceListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceListWindow : HandyControl.Controls.Window
    {
        /// <summary>
        /// Holds the last devices_open or get_opened_devlist reply. OpenedMouseDataBack reads it
        /// right after JsonCallBack replaces it.
        /// </summary>
        public static DeviceList deviceList;

        /// <summary>
        /// The delegates are kept in static fields so the function pointers handed to the native
        /// library stay reachable. GC.KeepAlive alone only protects a delegate up to the point of
        /// that call.
        /// </summary>
        private static HidMouseList.callback_json jsonCallBack;
        private static HidMouseList.HotplugCallback hotplugCallBack;
        private delegate void OpenDevDelegate();

        /// <summary>
        /// Payload posted with DEVICEREFRESH. It is rebuilt by the hotplug callback and by both
        /// report handlers, and carries devicePID plus a remove flag.
        /// </summary>
        private dynamic hotplugObj;
        /// <summary>
        /// Custom window message that WndProc answers by showing and restoring this window.
        /// </summary>
        public const int WM_PROCESSISRUNNING = 0x465;

        //断连拔出来时不做更新
        private bool disHot = false;
        /// <summary>
        /// Starts minimized when the app was launched for the tray. Window_Loaded then hides it and
        /// resets the state.
        /// </summary>
        public DeviceListWindow()
        {
            InitializeComponent();

            if (App.toTray)
            {
                this.WindowState = WindowState.Minimized;
            }
            else
            {
                this.WindowState = WindowState.Normal;
            }

            // The window handle exists only once SourceInitialized fires, so the WndProc hook is
            // attached there rather than here.
            this.SourceInitialized += win_SourceInitialized;
        }

        #region 初始化数据

        /// <summary>
        /// 窗体初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lbl_ver.Content = "v2.0 bulid 0212";

            AddNotifications();

            #region 注册插拔相关callback
            // Both callbacks are registered before GetOpenMouseList below, so the devices_open
            // reply already has a handler to reach.
            jsonCallBack = new HidMouseList.callback_json(JsonCallBack);
            HidMouseList.set_recv_callback_json(jsonCallBack);
            GC.KeepAlive(jsonCallBack);


            hotplugCallBack = new HidMouseList.HotplugCallback(HotplugCallBack);
            // Hotplug events are requested only for the single vendor ID RtkCfu.VID.
            int[] vendor_ids = { RtkCfu.VID };
            HidMouseList.set_hotplug_cb(vendor_ids, vendor_ids.Length, hotplugCallBack);
            GC.KeepAlive(hotplugCallBack);
            #endregion

            // InitMouseList must run before GetOpenMouseList, because every reply handler looks
            // devices up in Config.MouseDevices.
            InitMainView();

            InitMouseList();

            GetOpenMouseList();

            // In tray mode this marshals to the UI thread and calls Window_Closing with a fresh
            // CancelEventArgs, which adds the tray icon and hides the window. WindowState is then
            // set to Normal so a later restore shows the full window. Clearing App.toTray makes
            // this happen only at the first load.
            Task.Run(new Action(() =>
            {
                if (App.toTray)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        CancelEventArgs arg = new CancelEventArgs();
                        Window_Closing(this, arg);
                        this.WindowState = WindowState.Normal;
                    }));
                    App.toTray = false;
                }
            }));
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((Boolean)e.NewValue)
            {
            }
        }

        /// <summary>
        /// 添加广播事件
        /// </summary>
        void AddNotifications()
        {
            // Model pages post GOBACK to return to the list. Invoke lets the notification arrive
            // from any thread.
            CZNotification.Add("GOBACK", obj =>
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MainFrame.Visibility = Visibility.Collapsed;
                    Grid_DeviceList.Visibility = Visibility.Visible;
                }));
            });
            // While this is true, HotplugCallBack ignores removals and JsonCallBack ignores every
            // reply.
            CZNotification.Add("UPDATING", obj => disHot = obj);
        }

        private void InitMainView()
        {
            // Start-up state: the list grid is visible with the no-device placeholder until an
            // open reply says otherwise.
            MainFrame.Visibility = Visibility.Collapsed;
            Grid_DeviceList.Visibility = Visibility.Visible;
            grid_NoDevice.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 初始化鼠标列表
        /// </summary>
        void InitMouseList()
        {
            // Each entry pairs a mouse PID with its dongle PID. These PIDs must match the rows of
            // send_buf in GetOpenMouseList. The tags "11" to "77" are the cases JumpToTarget
            // switches on.
            Config.MouseDevices = new ObservableCollection<Config.Device>();
            Config.MouseDevices.Add(InitDevice("11", "L8 Air 8k Daltazo", 0xA3, 0xB4));
            Config.MouseDevices.Add(InitDevice("22", "L8 Max 8k Daltazo", 0x13, 0x14));
            Config.MouseDevices.Add(InitDevice("33", "L8 Air", 0x53, 0x54));
            Config.MouseDevices.Add(InitDevice("44", "L8 Max", 0x43, 0x44));
            Config.MouseDevices.Add(InitDevice("55", "L8 Air 4k NearLink", 0x133, 0x154));
            Config.MouseDevices.Add(InitDevice("66", "L8 Max 4k NearLink", 0x123, 0x144));
            Config.MouseDevices.Add(InitDevice("77", "L7 Air NearLink", 0x1B3, 0x204));
            items_Mouse.ItemsSource = Config.MouseDevices;
        }

        /// <summary>
        /// Both sides start with work mode 0, an empty version and a default deviceId, and the
        /// entry is neither connected nor enabled until replies fill it in. The image is chosen by
        /// exact name, so a name not listed in the switch leaves imgPath unset.
        /// </summary>
        Config.Device InitDevice(string tag, string name, int mousepid, int donglepid)
        {
            Config.Device device = new Config.Device();
            device.deviceTag = tag;
            device.deviceName = name;
            Config.DeviceInfo mousedeviceInfo = new Config.DeviceInfo();
            mousedeviceInfo.deviceType = Config.DeviceType.Mouse;
            mousedeviceInfo.pid = mousepid;
            mousedeviceInfo.workmode = 0;
            mousedeviceInfo.ver = "";
            device.mainDeviceInfo = mousedeviceInfo;

            Config.DeviceInfo dongledeviceInfo = new Config.DeviceInfo();
            dongledeviceInfo.deviceType = Config.DeviceType.Dongle;
            dongledeviceInfo.pid = donglepid;
            dongledeviceInfo.workmode = 0;
            dongledeviceInfo.ver = "";
            device.dongleDeviceInfo = dongledeviceInfo;
            device.battery = 0;
            device.isConnect = false;
            device.isEnable = false;
            switch (name)
            {
                case "L8 Air 8k Daltazo":
                case "L8 Max 8k Daltazo":
                    // The path is built from Environment.CurrentDirectory, so the images load only
                    // if the working directory holds the Image folder.
                    device.imgPath = Config.GetImageSource(new Uri(Environment.CurrentDirectory + "/Image/mouse_L8Max.png", UriKind.Absolute));
                    break;
                case "L8 Air":
                case "L8 Max":
                case "L8 Air 4k NearLink":
                case "L8 Max 4k NearLink":
                    device.imgPath = Config.GetImageSource(new Uri(Environment.CurrentDirectory + "/Image/mouse_DrateMex.png", UriKind.Absolute));
                    break;
                case "L7 Air NearLink":
                    device.imgPath = Config.GetImageSource(new Uri(Environment.CurrentDirectory + "/Image/mouse_L7DorriRix.png", UriKind.Absolute));
                    break;
            }


            return device;
        }

        #endregion

        #region 插拔数据回调
        /// <summary>
        /// 插拔设备后的回调函数
        /// </summary>
        /// <param name="data"></param>
        public void HotplugCallBack(StringBuilder data)
        {
            // The device list and hotplugObj are shared with the report handlers, which run on the UI thread.
            if (!this.Dispatcher.CheckAccess()) { this.Dispatcher.Invoke(new Action(() => HotplugCallBack(data))); return; }
            // Parse failures, such as an identifier shorter than four characters, are caught below
            // and only logged.
            try
            {
                LogHelper.logInfo(string.Format("HotplugCallBack: {0}", data));
                // Identifiers containing "_FFFF" are dropped before any parsing.
                if (data.ToString().Contains("_FFFF")) { return; }
                // The last four characters are read as a hex PID. For example a string ending in
                // "00B4" gives 0xB4 = 180, which matches a dongle entry.
                string pidStr = data.ToString().Substring(data.ToString().Length - 4, 4);
                int pid = Convert.ToInt32(pidStr, 16);
                hotplugObj = new ExpandoObject();
                hotplugObj.devicePID = pid;
                // The ToUpper call makes the "REMOVING" prefix test case-insensitive. Any other
                // prefix counts as an arrival.
                if (data.ToString().ToUpper().StartsWith("REMOVING"))
                {
                    // During an update the removal is ignored, although hotplugObj has already
                    // been replaced above.
                    if (disHot) { return; }
                    // Only the removed side is cleared. isEnable drops only if the other side's
                    // work mode is 0, and isConnect only if the other side has no deviceId, so a
                    // pair with one side still present stays listed. The loop stops at the first
                    // matching entry.
                    foreach (Config.Device device in Config.MouseDevices)
                    {
                        if (device.mainDeviceInfo.pid == pid)
                        {
                            device.mainDeviceInfo.deviceId = 0;
                            device.mainDeviceInfo.workmode = 0;
                            if (device.dongleDeviceInfo.workmode == 0) { device.isEnable = false; }
                            if (device.dongleDeviceInfo.deviceId == 0) { device.isConnect = false; }
                            break;
                        }
                        else if (device.dongleDeviceInfo.pid == pid)
                        {
                            device.dongleDeviceInfo.deviceId = 0;
                            device.dongleDeviceInfo.ver = "";
                            device.dongleDeviceInfo.workmode = 0;
                            if (device.mainDeviceInfo.workmode == 0) { device.isEnable = false; }
                            if (device.mainDeviceInfo.deviceId == 0) { device.isConnect = false; }
                            break;
                        }
                    }
                    // The DEVICEREFRESH post carries remove = true and the parsed PID.
                    hotplugObj.remove = true;
                    ChangeDeviceStatus();

                }
                else
                {
                    // Arrivals change no entry here. The open request is sent again, and the JSON
                    // reply path then sets the entry's state. This hotplugObj is only posted if a
                    // later report handler does not replace it first.
                    hotplugObj.remove = false;
                    GetOpenMouseList();
                }
            }
            catch (Exception ex)
            {
                LogHelper.logInfo("HotplugCallBack: " + ex.Message);
            }
        }

        /// <summary>
        /// May be called from a native thread. Dispatcher.Invoke blocks that caller until the UI
        /// thread has handled the reply. Each message is parsed twice: first as CommandText to read
        /// the command name, then as the command-specific type.
        /// </summary>
        public void JsonCallBack(StringBuilder s)
        {
            //断连拔出来时不做更新
            if (disHot) { return; }
            this.Dispatcher.Invoke(new Action(() =>
            {
                string sData = s.ToString();
                LogHelper.logInfo(sData);
                CommandText commandText = JsonConvert.DeserializeObject<CommandText>(sData);
                switch (commandText.CommandName)
                {
                    case "devices_open":
                    case "get_opened_devlist":

                        // A null or empty OpenedDevices list leaves both the visibility and the
                        // entries unchanged.
                        deviceList = JsonConvert.DeserializeObject<DeviceList>(sData);
                        if (deviceList.OpenedDevices != null && deviceList.OpenedDevices.Count > 0)
                        {
                            LogHelper.logInfo(string.Format("{0}个设备", deviceList.OpenedDevices.Count));
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                if (deviceList.OpenedDevices.Count == 0)
                                {
                                    grid_NoDevice.Visibility = Visibility.Visible;
                                    stack_deviceList.Visibility = Visibility.Collapsed;
                                    img_logo.Visibility = Visibility.Collapsed;
                                }
                                else
                                {
                                    // A non-empty list hides the placeholder and shows the device
                                    // stack and logo.
                                    grid_NoDevice.Visibility = Visibility.Collapsed;
                                    stack_deviceList.Visibility = Visibility.Visible;
                                    img_logo.Visibility = Visibility.Visible;
                                }
                            }));
                            OpenedMouseDataBack();
                        }

                        break;
                    // Replies to the get_device_info query that OpenedMouseDataBack sends for the
                    // four Daltazo PIDs.
                    case "get_device_info":
                        LogHelper.logInfo(string.Format("GetWorkMode"));
                        DeviceWorkMode deviceWorkmode = JsonConvert.DeserializeObject<DeviceWorkMode>(sData);
                        if (deviceWorkmode != null)
                        {
                            ReportDaltazoDataBack(deviceWorkmode);
                            ChangeDeviceStatus();
                        }
                        break;
                    // Raw status reports whose byte fields are decoded positionally in
                    // ReportDataBack.
                    case "report_device_status":
                        LogHelper.logInfo(string.Format("ReportWorkMode"));
                        DeviceNearLinkWorkMode deviceNearLinkWorkmode = JsonConvert.DeserializeObject<DeviceNearLinkWorkMode>(sData);
                        if (deviceNearLinkWorkmode != null)
                        {
                            ReportDataBack(deviceNearLinkWorkmode);
                            ChangeDeviceStatus();
                        }
                        break;
                    case "Special_key_report":
                        LogHelper.logInfo("Special_key_report");
                        var presetText = JsonConvert.DeserializeObject<PresetText>(sData);
                        if (presetText != null)
                        {
                            // Only key type "0x06" is forwarded. Any other value leaves the
                            // handler without posting.
                            if (presetText.KeyType != "0x06") { return; }
                            dynamic report = new ExpandoObject();
                            report.deviceId = Convert.ToInt32(presetText.DeviceId, 16);
                            // The "0x" prefixes are stripped and "00" is appended. For example
                            // KeyType "0x06" with KeyCode "0x1A" gives "061A00".
                            report.keycode = presetText.KeyType.Substring(2) + presetText.KeyCode.Substring(2) + "00";
                            CZNotification.Post("PRESETTEXT", report);
                        }

                        break;
                    case "get_dpi":
                        LogHelper.logInfo("get_dpi");
                        var deviceDPI = JsonConvert.DeserializeObject<DeviceDPI>(sData);
                        if (deviceDPI != null)
                        {
                            dynamic report = new ExpandoObject();
                            Console.WriteLine(deviceDPI.MaxDPI);
                            // The byte-swapped value is scaled by 50. For example a swapped value
                            // of 520 gives "26000".
                            report.maxDPI = (Utility.ByteSwap(deviceDPI.MaxDPI) * 50).ToString();
                            Console.WriteLine(deviceDPI.MinDPI);
                            report.minDPI = (Utility.ByteSwap(deviceDPI.MinDPI) * 50).ToString();
                            Console.WriteLine(deviceDPI.curDPIIndex);
                            // The device index is 1-based and hex. "0x03" becomes 2, since
                            // Convert.ToInt32 with base 16 accepts the "0x" prefix.
                            int curIndex = Convert.ToInt32(deviceDPI.curDPIIndex, 16) - 1;
                            report.curIndex = curIndex.ToString();
                            CZNotification.Post("GETDEVICEDPI", report);
                        }

                        break;
                }
            }));
        }

        private void GetOpenMouseList()
        {
            // One row per mouse and dongle PID from InitMouseList (14 rows). Column 2 is the PID,
            // and the other columns are passed to devices_open unchanged.
            int[,] send_buf = {
                {0x369B,0xA3,0xFFA0, 0x02,0xA1,0xA0},
                {0x369B,0xB4,0xFFA0, 0x02,0xA1,0xA0},
                {0x369B,0x13,0xFFA0, 0x02,0xA1,0xA0},
                {0x369B,0x14,0xFFA0, 0x02,0xA1,0xA0},
                {0x369B,0x53,0xFFA0, 0x02, 0xA1, 0xA0},
                {0x369B,0x54,0xFFA0, 0x02, 0xA1, 0xA0},
                {0x369B,0x43,0xFFA0, 0x02, 0xA1, 0xA0},
                {0x369B,0x44,0xFFA0, 0x02, 0xA1, 0xA0},
                {0x369B,0x133,0xFFA0, 0x02, 0xA1, 0xA0},
                {0x369B,0x154,0xFFA0, 0x02, 0xA1, 0xA0},
                {0x369B,0x123,0xFFA0, 0x02, 0xA1, 0xA0},
                {0x369B,0x144,0xFFA0, 0x02, 0xA1, 0xA0},
                {0x369B,0x1B3,0xFFA0, 0x02, 0xA1, 0xA0},
                {0x369B,0x204,0xFFA0, 0x02, 0xA1, 0xA0},
                                        };
            // GetUpperBound(0) + 1 is the row count, here 14.
            int buf_len = send_buf.GetUpperBound(0) + 1;
            // The return value is only logged. Device data arrives later through JsonCallBack as a
            // devices_open reply.
            int result = HidMouseList.devices_open(send_buf, buf_len);
            LogHelper.logInfo(string.Format("devices_open result: {0}", result));
        }

        /// <summary>
        /// 获取的设备数据回传
        /// </summary>
        private void OpenedMouseDataBack()
        {
            // Called from inside JsonCallBack, which is already on the UI thread. All the native
            // queries below are therefore issued from the UI thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                foreach (DeviceInfo deviceInfo in deviceList.OpenedDevices)
                {
                    // Entries without a PID are skipped.
                    if (deviceInfo.PID == null) { continue; }
                    int PID = Convert.ToInt32(deviceInfo.PID, 16);
                    int deviceID;
                    string sVer;
                    byte[] bVer = new byte[3];
                    // DeviceId is trimmed and its first two characters are dropped before hex
                    // parsing.
                    deviceID = Convert.ToInt32(deviceInfo.DeviceId.Trim().Substring(2), 16);
                    bVer[0] = Convert.ToByte(deviceInfo.Revision.Substring(2, 1), 16);
                    bVer[1] = Convert.ToByte(deviceInfo.Revision.Substring(3, 1), 16);
                    bVer[2] = Convert.ToByte(deviceInfo.Revision.Substring(4), 16);
                    sVer = string.Join(".", bVer);
                    sVer += ".0";
                    // Every dongle PID in the table ends in hex digit 4 and every mouse PID ends
                    // in 3. The last character of the PID string therefore picks the side.
                    if (deviceInfo.PID.EndsWith("4"))
                    {
                        //更新配套
                        RefreshMouseList(false, PID, deviceID, sVer);
                    }
                    else
                    {
                        //更新主控
                        RefreshMouseList(true, PID, deviceID, sVer);
                    }
                    // The two "8k Daltazo" pairs (0xA3/0xB4 and 0x13/0x14) are queried with
                    // get_device_info and answered as "get_device_info" (ReportDaltazoDataBack).
                    // All other models use get_tlv.
                    if (PID == RtkCfu.PID_AIR || PID == RtkCfu.DONGLE_PID_AIR || PID == RtkCfu.PID_MAX || PID == RtkCfu.DONGLE_PID_MAX)
                    {
                        try
                        {
                            // Waits 300 ms on the calling thread before each get_device_info
                            // query.
                            Task.Delay(300).Wait();
                            int result = HidMouseList.get_device_info(deviceID);
                            LogHelper.logInfo(string.Format("get_device_info: {0}", result));
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                    }
                    else
                    {
                        // The return value is only logged. The answer is handled by JsonCallBack
                        // when it arrives.
                        int result = HidMouseList.get_tlv(deviceID);
                        LogHelper.logInfo(string.Format("get_tlv result:{0}", result));
                    }
                }
            }));
        }

        /// <summary>
        /// Report设备数据回传
        /// </summary>
        /// <param name="deviceWorkmode"></param>
        private void ReportDataBack(DeviceNearLinkWorkMode deviceWorkmode)
        {
            // devicePID starts at 0 and stays 0 if no entry owns this deviceId. JsonCallBack posts
            // the object either way.
            hotplugObj = new ExpandoObject();
            hotplugObj.devicePID = 0;
            int deviceID = Convert.ToInt32(deviceWorkmode.DeviceId.TrimStart(' ').TrimEnd(' '), 16);
            foreach (Config.Device device in Config.MouseDevices)
            {
                if (device.mainDeviceInfo.deviceId == deviceID || device.dongleDeviceInfo.deviceId == deviceID)
                {
                    // Hex strings are converted to bytes used by position: 1 is the work mode, 7
                    // the battery, 10 the DPI level and 14 to 16 the version. A report shorter
                    // than 17 bytes throws on these reads.
                    byte[] res = new byte[deviceWorkmode.ReportData.Count];
                    int workmode;
                    for (int i = 0; i < deviceWorkmode.ReportData.Count; i++)
                    {
                        res[i] = Convert.ToByte(deviceWorkmode.ReportData[i], 16);
                    }
                    workmode = res[1];
                    // Both sides are checked. If both carry this id, the dongle PID is the one
                    // posted, since it is assigned last.
                    if (device.mainDeviceInfo.deviceId == deviceID)
                    {
                        device.mainDeviceInfo.workmode = workmode;
                        hotplugObj.devicePID = device.mainDeviceInfo.pid;
                    }
                    if (device.dongleDeviceInfo.deviceId == deviceID)
                    {
                        device.dongleDeviceInfo.workmode = workmode;
                        hotplugObj.devicePID = device.dongleDeviceInfo.pid;
                    }
                    if (workmode != 0)
                    {
                        device.isEnable = true;

                        byte[] bVer = new byte[3];
                        for (int i = 14; i <= 16; i++)
                        {
                            bVer[i - 14] = res[i];
                        }
                        // The version is written to the mouse side even when the report came from
                        // the dongle's id.
                        device.mainDeviceInfo.ver = string.Join(".", bVer);
                        device.mainDeviceInfo.ver += ".0";

                        dynamic report = new ExpandoObject();
                        report.deviceId = deviceID;
                        // Only workmode 2 is posted as not wireless. Every other nonzero mode
                        // counts as wireless here, while the Daltazo path also treats 3 as wired.
                        if (workmode == 2)
                        {
                            report.isWifi = false;
                            CZNotification.Post("RATE", report);
                        }
                        else
                        {
                            report.isWifi = true;
                            CZNotification.Post("RATE", report);
                        }
                        // A battery byte of 0 keeps the previous battery value.
                        if (res[7] != 0)
                        {
                            device.battery = res[7];
                        }
                        hotplugObj.remove = false;
                    }
                    else
                    {
                        device.isEnable = false;
                        hotplugObj.remove = true;
                    }
                    // The DPI level is 1-based, and 0 means not reported. A value of 3 posts
                    // curDPI = 2. This is posted even when the work mode is 0.
                    if (res[10] != 0)
                    {
                        dynamic report = new ExpandoObject();
                        report.deviceId = deviceID;
                        report.curDPI = res[10] - 1;
                        CZNotification.Post("CURRENTDPILEVEL", report);
                    }
                }
            }
        }

        /// <summary>
        /// Report设备数据回传
        /// </summary>
        /// <param name="deviceWorkmode"></param>
        private void ReportDaltazoDataBack(DeviceWorkMode deviceWorkmode)
        {
            hotplugObj = new ExpandoObject();
            hotplugObj.devicePID = 0;
            int deviceID = Convert.ToInt32(deviceWorkmode.DeviceId.TrimStart(' ').TrimEnd(' '), 16);
            foreach (Config.Device device in Config.MouseDevices)
            {
                if (device.mainDeviceInfo.deviceId == deviceID || device.dongleDeviceInfo.deviceId == deviceID)
                {
                    int workmode = Convert.ToInt32(deviceWorkmode.Workmode, 16);
                    int battery = Convert.ToInt32(deviceWorkmode.Battery, 16);
                    byte[] res = new byte[deviceWorkmode.FirmwareVer.Count];
                    for (int i = 0; i < deviceWorkmode.FirmwareVer.Count; i++)
                    {
                        res[i] = Convert.ToByte(deviceWorkmode.FirmwareVer[i], 16);
                    }
                    if (device.mainDeviceInfo.deviceId == deviceID)
                    {
                        device.mainDeviceInfo.workmode = workmode;
                        hotplugObj.devicePID = device.mainDeviceInfo.pid;
                    }
                    if (device.dongleDeviceInfo.deviceId == deviceID)
                    {
                        device.dongleDeviceInfo.workmode = workmode;
                        hotplugObj.devicePID = device.dongleDeviceInfo.pid;
                    }
                    if (workmode != 0)
                    {
                        device.isEnable = true;

                        device.mainDeviceInfo.ver = string.Join(".", res);
                        device.mainDeviceInfo.ver += ".0";

                        dynamic report = new ExpandoObject();
                        report.deviceId = deviceID;
                        // Here both modes 2 and 3 are posted as not wireless.
                        if (workmode == 2 || workmode == 3)
                        {
                            report.isWifi = false;
                            CZNotification.Post("RATE", report);
                        }
                        else
                        {
                            report.isWifi = true;
                            CZNotification.Post("RATE", report);
                        }
                        device.battery = battery;
                        hotplugObj.remove = false;
                    }
                    else
                    {
                        device.isEnable = false;
                        hotplugObj.remove = true;
                    }
                }
            }
        }

        /// <summary>
        /// 刷新鼠标列表
        /// </summary>
        /// <param name="isMain"></param>
        /// <param name="pid"></param>
        /// <param name="deviceId"></param>
        /// <param name="sVer"></param>
        private void RefreshMouseList(bool isMain, int pid, int deviceId, string sVer)
        {
            // A mouse-side match sets work mode 2 and marks the entry connected and enabled at
            // once. A dongle-side match only marks it connected and leaves isEnable to a later
            // status report. Both loops stop at the first PID match.
            if (isMain)
            {
                foreach (Config.Device device in Config.MouseDevices)
                {
                    if (device.mainDeviceInfo.pid == pid)
                    {
                        device.mainDeviceInfo.deviceId = deviceId;
                        device.mainDeviceInfo.ver = sVer;
                        device.mainDeviceInfo.workmode = 2;
                        device.isConnect = true;
                        device.isEnable = true;
                        break;
                    }
                }
            }
            else
            {
                foreach (Config.Device device in Config.MouseDevices)
                {
                    if (device.dongleDeviceInfo.pid == pid)
                    {
                        device.dongleDeviceInfo.deviceId = deviceId;
                        device.dongleDeviceInfo.ver = sVer;
                        device.isConnect = true;
                        break;
                    }
                }
            }
        }

        private void ChangeDeviceStatus()
        {
            // Posts whatever hotplugObj the last hotplug or report handler built.
            CZNotification.Post("DEVICEREFRESH", hotplugObj);
        }
        #endregion

        /// <summary>
        /// 选中设备进入对应页面
        /// </summary>
        private void Border_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The clicked Border's Tag is turned into a string and matched against the tag cases
            // in JumpToTarget.
            Border border = (Border)sender;
            JumpToTarget(border.Tag.ToString());
        }

        /// <summary>
        /// The frame is shown before the switch runs, so an unknown tag leaves the frame visible
        /// with its earlier content. Each click creates a new page instance.
        /// </summary>
        private void JumpToTarget(string tag)
        {
            MainFrame.Visibility = Visibility.Visible;
            img_logo.Visibility = Visibility.Visible;
            Grid_DeviceList.Visibility = Visibility.Collapsed;
            switch (tag)
            {
                case "11":
                    MainFrame.NavigationService.Navigate(new L8Air.MainPage());
                    break;
                case "22":
                    MainFrame.NavigationService.Navigate(new L8Max.MainPage());
                    break;
                case "33":
                    MainFrame.NavigationService.Navigate(new EvsaTro.MainPage());
                    break;
                case "44":
                    MainFrame.NavigationService.Navigate(new DrateMex.MainPage());
                    break;
                case "55":
                    MainFrame.NavigationService.Navigate(new SelvoVio.MainPage());
                    break;
                case "66":
                    MainFrame.NavigationService.Navigate(new DrateMex3950.MainPage());
                    break;
                case "77":
                    MainFrame.NavigationService.Navigate(new L7DorriRix.MainPage());
                    break;
            }
        }

        private void Navigation_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Back navigation in the frame is cancelled. Returning to the list goes through the
            // GOBACK notification rather than the frame's history.
            if (e.NavigationMode == NavigationMode.Back)
            {
                e.Cancel = true;//后退键屏蔽
            }
        }

        /// <summary>
        /// 窗口只打开一个
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void win_SourceInitialized(object sender, EventArgs e)
        {
            // The hook attaches only if the window is backed by an HwndSource.
            var source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
                source.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // handled is left false and IntPtr.Zero is returned, so the message is still
                // passed on to other handlers.
                case WM_PROCESSISRUNNING: //进程运行
                    this.Show();
                    this.WindowState = WindowState.Normal;
                    break;

                default:
                    break;
            }

            return IntPtr.Zero;
        }

        #region 托盘相关
        /// <summary>
        /// 窗口最小化
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing never ends the window: the close is cancelled, a tray icon is added and the
            // window is only hidden.
            App.AddTrayIcon();
            this.Hide();
            e.Cancel = true;
        }
        #endregion

        /// <summary>
        /// 切换语言
        /// </summary>
        private void Btn_ChangeLan_Click(object sender, RoutedEventArgs e)
        {
            // Toggles only between "ru" and "zh-cn", whatever language was set before.
            if (Config.language == "ru")
            {
                Config.language = "zh-cn";
            }
            else
            {
                Config.language = "ru";
            }

            //切换语言
            string requestedCulture = "pack://application:,,,/L8 Driver;component/Languages/" + Config.language + ".xaml";
            List<ResourceDictionary> dicList = new List<ResourceDictionary>();
            foreach (ResourceDictionary dic in Application.Current.Resources.MergedDictionaries)
            {
                // Collects the merged dictionaries whose Source contains one of the language
                // codes. The exact file is then picked from these by its full pack URI.
                if (dic.Source.ToString().Contains("en-us") || dic.Source.ToString().Contains("zh-cn") || dic.Source.ToString().Contains("es") || dic.Source.ToString().Contains("pt") || dic.Source.ToString().Contains("ru") || dic.Source.ToString().Contains("jp"))
                    dicList.Add(dic);
            }

            Config.resourceDictionary = dicList.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
            // Removing and re-adding the dictionary moves it to the end of MergedDictionaries. WPF
            // searches later merged dictionaries first, so its keys win.
            Application.Current.Resources.MergedDictionaries.Remove(Config.resourceDictionary);
            Application.Current.Resources.MergedDictionaries.Add(Config.resourceDictionary);

            //保存语言到配置文件
            var path = AppDomain.CurrentDomain.BaseDirectory + "\\systemsetting.ini";
            // The whole file is lowercased, so every setting is written back in lower case. Each
            // line containing "language=" is replaced as a whole, and all lines are rejoined with
            // CRLF.
            var s = File.ReadAllText(path).ToLower();
            var conf = s.Replace("\r", "").Split('\n');
            var languageKey = "language=";
            var content = "";
            foreach (var c in conf)
            {
                if (!c.Contains(languageKey))
                {
                    content += c + "\r\n";
                }
                else
                {
                    content += languageKey + Config.language + "\r\n";
                }
            }
            File.WriteAllText(path, content);

            // Tells open pages that the language resources have changed.
            CZNotification.Post("CHANGELANGUAGE", true);
        }
    }
}
