/*
 * 软件界面：关于
 */
using L8Driver;
using L7DorriRix.Common;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Security.AccessControl;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Reflection;
using MessageBoxDemo.Components;

namespace L7DorriRix
{
    public partial class PageAbout : Page
    {
        /// <summary>
        /// Created on the first read of instance and then reused, so every caller shares one page
        /// together with its firmware paths and update flags.
        /// </summary>
        static PageAbout _instance;
        public static PageAbout instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PageAbout();
                }
                return _instance;
            }
        }
        /// <summary>
        /// These four values are set once, by InitFwFileDatas in the constructor. They are not
        /// re-read afterwards, so a firmware file added later is not seen while this page instance
        /// lives.
        /// </summary>
        string mouseFwFilePath = "";
        string fileMouseFwVer = "";
        string dongleFwFilePath = "";
        string fileDongleFwVer = "";

        /// <summary>
        /// Set by the click handler just before StartOTA. StartOTA reads it to choose the file path
        /// and pid for that run.
        /// </summary>
        bool isMouse;
        public static string targetPath = AppDomain.CurrentDomain.BaseDirectory + "\\L7DorriRix\\";
        /// <summary>
        /// Becomes true when the tool reports "download done". P_Exited checks it so that a
        /// successful run is not reported as a failure when the process ends.
        /// </summary>
        bool isWaitingReconnect;
        private bool isNoti = false;
        /// <summary>
        /// True from StartOTA until a failure is reported. P_Exited and the output handler clear
        /// it, so one run shows at most one failure box.
        /// </summary>
        bool isUpdating;
        /// <summary>
        /// Both firmware folders must exist under targetPath before the page is built, because
        /// Directory.GetFiles inside InitFwFileDatas throws for a missing folder.
        /// </summary>
        public PageAbout()
        {
            InitializeComponent();
            InitFwFileDatas();   //初始化ota固件信息数据
            isWaitingReconnect = false;
            isUpdating = false;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            //状态变化消息监听
            CZNotification.Add("ENABLE", (obj) => 
            {
                // The payload must be a bool, or this cast throws. ShowUpdateUI posts false and
                // the OK path of ShowMsgBox posts true, which disables and re-enables the whole
                // page around an upgrade.
                this.IsEnabled = (bool)obj;
            });

            //重连设备消息监听
            CZNotification.Add("DEVICEREFRESH", (obj) => 
            {
                // Dispatcher.Invoke runs the refresh on the page's UI thread, which the label and
                // button updates require.
                this.Dispatcher.Invoke(() => 
                {
                    InitMouseFwData();
                    InitDongleFwData();
                });
            });

            // The progress bar and tip label stay hidden until ShowUpdateUI shows them at the
            // start of an upgrade.
            Progress_FW.Visibility = Visibility.Collapsed;
            Lbl_Tips.Visibility = Visibility.Collapsed;
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs only when the page becomes visible, so the versions and the startup checkbox
            // are refreshed each time the user opens it.
            if ((bool)e.NewValue)
            {
                string nDeviceName = "L7 Air NearLink";
                label_device_name.Content = $"{Utility.LanguageString("about_device_name")}{nDeviceName}";

                //修正刷新鼠标状态
                InitMouseFwData();   //初始化固件数据
                InitDongleFwData(); //初始化dongle固件数据

                Check_AutoStartup.IsChecked = L8Driver.Common.Config.isStartup;
            }
        }

        private void InitMouseFwData()
        {
            // JsonData.firmware is stored here and read again by Btn_FwUpgrade_Click, so that
            // check sees the version last shown on this page.
            JsonData.firmware = Config.CurrentDevice.mainDeviceInfo.ver;
            label_fw.Content = $"{Utility.LanguageString("about_fw_ver")}{JsonData.firmware}";
            // Removing every '0' and '.' leaves nothing for "0.0.0" or "", so the button is
            // disabled. "1.0.0" leaves "1" and "10.0" also leaves "1", so both enable it.
            if (JsonData.firmware.Replace("0", "").Replace(".", "").Length == 0)
            {
                Btn_FwUpgrade.IsEnabled = false;
            }
            else
            {
                Btn_FwUpgrade.IsEnabled = true;
            }
        }
        private void InitDongleFwData()
        {
            // Same rule as InitMouseFwData, applied to the dongle version kept in
            // Config.sDongleVer, which Btn_DongleUpgrade_Click compares against.
            Config.sDongleVer = Config.CurrentDevice.dongleDeviceInfo.ver;
            label_dongle_fw.Content = $"{Application.Current.Resources["about_dongle_fw_ver"]}{Config.sDongleVer}";
            if (Config.sDongleVer.Replace("0", "").Replace(".", "").Length == 0)
            {
                Btn_DongleUpgrade.IsEnabled = false;
            }
            else
            {
                Btn_DongleUpgrade.IsEnabled = true;
            }
        }

        //初始化固件信息数据
        private void InitFwFileDatas()
        {
            // The default argument true selects the mouse folder. The second call passes false for
            // the dongle folder.
            mouseFwFilePath = FindFilePath();
            fileMouseFwVer = GetFwVerFromBin(mouseFwFilePath);

            dongleFwFilePath = FindFilePath(false);
            fileDongleFwVer = GetFwVerFromBin(dongleFwFilePath);
        }

        //查找路径
        private string FindFilePath(bool isMouse = true)
        {
            string filePath = "";
            string folderPath = "";
            if (isMouse)
            {
                folderPath = targetPath + "\\fw";
            }
            else
            {
                folderPath = targetPath + "\\dongle";
            }

            // AllDirectories also searches subfolders, so a .bin file in a nested folder can be
            // chosen too.
            string[] binFiles = Directory.GetFiles(folderPath, "*.bin", SearchOption.AllDirectories);
            string maxVer = "0.0";
            //选出版本最高的文件
            foreach (string file in binFiles)
            {
                string fileName = Path.GetFileNameWithoutExtension(file);
                string[] words = fileName.Split('-');

                // Only the text after the last '-' in the file name counts. "V" is stripped and
                // the rest is compared part by part as numbers, so "fw-V1.10" beats "fw-V1.9" and
                // both beat the starting "0.0". A segment that is not a version is skipped.
                if (Utility.IsNewerVersion(words[words.Length - 1].ToUpper().Replace("V", ""), maxVer))
                {
                    maxVer = words[words.Length - 1].ToUpper().Replace("V", "");
                    filePath = file;
                }
            }

            // Stays "" when no .bin file is found or none is newer than "0.0".
            return filePath;
        }

        //获取字符串版本号
        private string GetFwVerFromBin(string path)
        {
            string strVer = "";
            try
            {
                // An empty path, which FindFilePath returns when nothing matched, makes the
                // FileStream constructor throw. The catch below then leaves the result as "".
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    // 设置要读取的起始位置为0x800
                    long startPos = 0x800;
                    // The version text is read from this fixed offset. If the file is shorter than
                    // that, Read returns 0 and the else branch logs the error.
                    fs.Seek(startPos, SeekOrigin.Begin);
                    // 要读取的字节数
                    int bytesToRead = 38;
                    byte[] buffer = new byte[bytesToRead];
                    int bytesRead = fs.Read(buffer, 0, bytesToRead);
                    if (bytesRead > 0)
                    {
                        Console.WriteLine(BitConverter.ToString(buffer));
                        string ch = Encoding.ASCII.GetString(buffer, 0, bytesRead);
                        var values = ch.Split('_');
                        if (values.Length >= 2)
                        {
                            string tmp = values[1];
                            var targets = tmp.Split('.');
                            for (var i = 0; i < targets.Length; ++i)
                            {
                                // A part that is not a plain integer, such as trailing padding in
                                // the 38 bytes, makes int.Parse throw. The catch then returns ""
                                // because strVer is assigned only after the loop.
                                int num = int.Parse(targets[i]);
                                targets[i] = num.ToString();   //过滤多余的0
                            }
                            strVer = string.Join(".", targets);
                            strVer += ".0";
                        }
                    }
                    else
                    {
                        Console.WriteLine("读取设备信息出错");
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return strVer;
        }

        //升级鼠标固件
        private void Btn_FwUpgrade_Click(object sender, RoutedEventArgs e)
        {
            // The upgrade is refused with a message while Config.isOpenMouse is false.
            if (!Config.isOpenMouse)
            {
                MessageBoxHelper.Info(Utility.LanguageString("about_fw_upgrade_unable1"), Utility.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }

            // Uses the same all-zeros rule as InitMouseFwData, so a device reporting "0.0" or an
            // empty version cannot be upgraded.
            if (JsonData.firmware.Replace("0", "").Replace(".", "").Length == 0)
            {
                MessageBoxHelper.Info(Utility.LanguageString("about_fw_upgrade_unable2"), Utility.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }
            // Versions are compared part by part as numbers, so "1.10.0" is newer than "1.9.0".
            // A missing or unreadable file version counts as not newer.
            // Only a strictly newer file is offered. An equal version is refused like an older
            // one.
            bool isNewer = Utility.IsNewerVersion(fileMouseFwVer, JsonData.firmware);
            if (!isNewer)
            {
                MessageBoxHelper.Info($"{Application.Current.Resources["about_fw_upgrade_unable3"]}", Utility.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }
            // details stays empty, so the tip shows the updating text followed only by a line
            // break.
            var details = "";
            var fileVer = fileMouseFwVer;
            // The resource text is used as a format string, and its {0} receives the file version
            // shown in the confirmation.
            MessageBoxHelper.Ask(string.Format($"{Application.Current.Resources["about_fw_upgrade_confirm"]}", fileVer), Utility.LanguageString("tips"), (callback) =>
            {
                if (callback == MessageBoxResult.OK)
                {
                    ShowUpdateUI(string.Format($"{Application.Current.Resources["about_fw_updating"]}", "\r\n" + details));
                    // isMouse has to be set before StartOTA, because StartOTA picks the path and
                    // pid from it.
                    isMouse = true;
                    StartOTA();
                }
            }, MessageBoxWindow.ButtonType.OKCancel);
        }

        //升级dongle固件
        private void Btn_DongleUpgrade_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the mouse path, only this version comparison guards the dongle upgrade.
            bool isNewer = Utility.IsNewerVersion(fileDongleFwVer, Config.sDongleVer);//对比大小
            if (!isNewer)
            {
                MessageBoxHelper.Info(Utility.LanguageString("about_fw_upgrade_unable3"), Utility.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }

            var details = "";

            var fileVer = fileDongleFwVer;
            MessageBoxHelper.Ask(string.Format($"{Application.Current.Resources["about_dongle_fw_upgrade_confirm"]}", fileVer), Utility.LanguageString("tips"), (callback) =>
            {
                if (callback == MessageBoxResult.OK)
                {
                    ShowUpdateUI(string.Format($"{Application.Current.Resources["about_dongle_fw_updating"]}", "\r\n" + details));

                    isMouse = false;
                    StartOTA();
                }
            }, MessageBoxWindow.ButtonType.OKCancel);
        }

        // 启动OTA
        //使用另外一个exe 进程
        private void StartOTA()
        {
            LogHelper.logInfo("StartOTA");
            // Set before the tool starts, so that P_Exited can tell an unfinished run from an idle
            // page.
            isUpdating = true;

            Progress_FW.Value = 0;

            //执行burntool命令做升级的功能，dfu升级工具配置参数
            string vid, pid, path;
            vid = "0x369B";
            path = isMouse ? mouseFwFilePath : dongleFwFilePath;
            // The vid is the same for both targets. Only the pid and the bin path change with
            // isMouse.
            pid = isMouse ? "0x01b3" : "0x0204";

            //定义ProcessStartInfo对象
            ProcessStartInfo info = new ProcessStartInfo();
            //获取或设置要启动的应用程序或文档
            info.FileName = AppDomain.CurrentDomain.BaseDirectory + "\\BurnTool\\BurnTool.exe";
            // The bin path is wrapped in quotes so that folders with spaces reach the tool as one
            // argument.
            info.Arguments = "-bs25dfu -vid:" + vid + " -pid:" + pid + " -usage:0x01 -usagepage:0xffb1 -bin:\"" + path + "\"";
            info.CreateNoWindow = true;//不创建窗口
            info.RedirectStandardOutput = true;//重定向输出
            info.RedirectStandardError = true;
            info.RedirectStandardInput = true;
            info.WindowStyle = ProcessWindowStyle.Hidden;//隐藏窗口
            info.UseShellExecute = false;
            info.Verb = "RunAs";//管理员权限运行

            Process p = new Process();
            p.StartInfo = info;
            // The handlers are attached before Start. EnableRaisingEvents is required for Exited
            // to fire, and BeginOutputReadLine and BeginErrorReadLine must come after Start for
            // the line events to arrive.
            p.OutputDataReceived += new DataReceivedEventHandler(P_OutputDataReceived);
            p.ErrorDataReceived += new DataReceivedEventHandler(P_ErrorDataReceived);
            p.Exited += new EventHandler(P_Exited);
            p.EnableRaisingEvents = true;
            p.Start();//启动进程
            p.BeginOutputReadLine();//开始异步读取输出
            p.BeginErrorReadLine();
        }

        private void P_Exited(object sender, EventArgs e)
        {
            // Waits until the last output line is handled. A tool that left without a failure or
            // done line is reported as a failed upgrade.
            ((Process)sender).WaitForExit();
            if (isUpdating && !isWaitingReconnect)
            {
                ShowMsgBox(Utility.LanguageString("about_upgrade_failed"));
                isUpdating = false;
            }
        }

        private void P_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Error output is only written to the console. Success and failure are decided from
            // standard output alone.
            if (e.Data != null)
            {
                Console.WriteLine(e.Data);
            }
        }

        //子进程输出结果显示事件处理
        private void P_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                LogHelper.logInfo(e.Data.ToString());
                // Clearing isUpdating here stops P_Exited from showing a second failure box when
                // the tool then exits.
                if (e.Data.Contains("failed") || e.Data.Contains("Error during download"))
                {
                    ShowMsgBox(Utility.LanguageString("about_upgrade_failed"));
                    isUpdating = false;
                }
                else if (e.Data.Contains("Download") && e.Data.Contains("%") && e.Data.Contains("bytes"))
                {

                    // Progress is taken from the text between ']' and '%' after all spaces are
                    // removed. For example, "[Download] 45 % (1000 bytes)" becomes
                    // "[Download]45%(1000bytes)", which gives "45".
                    var tmp = e.Data.Replace(" ", "").Split(']');
                    var progress = tmp[1].Split('%');

                    // These output events do not arrive on the UI thread, so the progress bar is
                    // set through the Dispatcher.
                    this.Dispatcher.Invoke(() =>
                    {
                        if (int.Parse(progress[0]) == 100)
                        {
                            // A reported 100 is held at 99. The bar is hidden only through the OK
                            // path of ShowMsgBox or by the restart.
                            Progress_FW.Value = 99;
                        }
                        else
                        {
                            Progress_FW.Value = int.Parse(progress[0]);
                        }
                    });
                }
                else if (e.Data.ToLower().Contains("download done"))
                {
                    // Marks the run as finished so that P_Exited stays silent. The message built
                    // here includes the restart text that ShowMsgBox looks for.
                    isWaitingReconnect = true;
                    isNoti = false;
                    ShowMsgBox(Utility.LanguageString("about_upgrade_success") + Utility.LanguageString("about_restart"));
                }
            }
        }

        //展示消息弹框
        private void ShowMsgBox(string details)
        {
            Dispatcher.Invoke(() =>
            {
                MessageBoxHelper.Ask(details, Utility.LanguageString("tips"), (callback) =>
                {
                    if (callback == MessageBoxResult.OK)
                    {
                        // Chooses the restart path when the text contains the restart word in any
                        // of the checked languages. Any other text, such as the failure message,
                        // takes the else branch.
                        if (details.Contains("重启") || details.ToLower().Contains("restart") || details.ToLower().Contains("reiniciará") || details.ToLower().Contains("reiniciado") || details.ToLower().Contains("перезапущено") || details.ToLower().Contains("再起動"))
                        {//固件升级完需要重启软件

                            Assembly exeAssembly = Assembly.GetEntryAssembly();
                            string currentPath = Path.GetDirectoryName(exeAssembly.Location);
                            // A new instance is launched from the program's own folder before
                            // shutting down, so the new firmware is read fresh at startup.
                            Process.Start($"{currentPath}\\L8 Driver.exe");
                            Application.Current.Shutdown();
                        } else
                        {
                            // Re-reading both versions also re-enables the upgrade buttons that
                            // ShowUpdateUI disabled. The ENABLE and UPDATING posts then undo the
                            // two posts made by ShowUpdateUI.
                            InitMouseFwData();
                            InitDongleFwData();
                            Progress_FW.Visibility = Visibility.Collapsed;
                            Lbl_Tips.Visibility = Visibility.Collapsed;
                            CZNotification.Post("ENABLE", true);
                            CZNotification.Post("UPDATING", false);
                            isNoti = false;
                        }
                    }
                }, MessageBoxWindow.ButtonType.OK);
            });
            return;
        }

        //展示升级UI
        private void ShowUpdateUI(string details)
        {
            // Other listeners, and this page through its ENABLE handler, are told that an upgrade
            // is running and that input should be blocked.
            CZNotification.Post("UPDATING", true);
            CZNotification.Post("ENABLE", false);

            // The buttons stay disabled until InitMouseFwData and InitDongleFwData run again,
            // either on a device refresh or through the OK path of ShowMsgBox.
            Btn_FwUpgrade.IsEnabled = false;
            Btn_DongleUpgrade.IsEnabled = false;
            Progress_FW.Visibility = Visibility.Visible;
            Lbl_Tips.Visibility = Visibility.Visible;
            Lbl_Tips.Content = details;
        }

        //Check AutoStartup
        private void Check_AutoStartup_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox's new state is passed straight to
            // L8Driver.Common.Config.CheckAutoStartup. When the page becomes visible again, the
            // box is set back from L8Driver.Common.Config.isStartup.
            L8Driver.Common.Config.CheckAutoStartup(Check_AutoStartup.IsChecked.Value);
        }
    }
}
