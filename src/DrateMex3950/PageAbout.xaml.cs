/*
 * Shows the connected device's mouse and dongle firmware versions on an About page and flashes
 * newer firmware found in local .bin files. On construction it picks the newest .bin in each of
 * the fw and dongle folders and reads a version string from inside each file. When the page
 * becomes visible or a DEVICEREFRESH notification arrives, it reads the device's current versions
 * and enables each upgrade button only if that version is not all zeros. An upgrade button
 * compares versions, asks for confirmation, sets isMouse and calls StartOTA, which runs an
 * external tool and reads its output for progress, failure or completion. ShowUpdateUI posts
 * UPDATING true and ENABLE false, and ShowMsgBox either restarts the application or posts them
 * back.
 */
using L8Driver;
using DrateMex3950.Common;
using MessageBoxDemo.Components;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace DrateMex3950
{
    public partial class PageAbout : Page
    {
        /// <summary>
        /// Backing field for the lazily created shared page; the getter builds it on first access
        /// and returns the same object afterwards.
        /// </summary>
        private static PageAbout _instance;
        /// <summary>
        /// Selects the upgrade target for StartOTA: true flashes the mouse file, false the dongle
        /// file; each button sets it just before calling StartOTA.
        /// </summary>
        private bool isMouse;
        /// <summary>
        /// Set once the tool reports "download done", so that P_Exited does not also report a
        /// failure when the tool exits after success.
        /// </summary>
        private bool isWaitingReconnect = false;
        private bool isNoti;
        /// <summary>
        /// True from StartOTA until a failure is reported; P_Exited reports failure only while it
        /// is still true.
        /// </summary>
        private bool isUpdating = false;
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

        #region 鼠标固件数据
        /// <summary>
        /// Path and version of the newest mouse .bin, filled once by InitFwFileDatas; both stay
        /// empty when no usable file is found.
        /// </summary>
        string mouseFwFilePath = "";
        private string fileMouseFwVer = "";
        #endregion

        #region Dongle 固件数据
        string dongleFwFilePath = "";
        private string fileDongleFwVer = "";
        #endregion

        /// <summary>
        /// Root folder for the firmware files; FindFilePath searches its fw and dongle subfolders.
        /// </summary>
        public static string targetPath = AppDomain.CurrentDomain.BaseDirectory + "\\DrateMex3950\\";


        /// <summary>
        /// The file versions are read only here, so a .bin added later is seen only by a new page
        /// object, not by the shared one.
        /// </summary>
        public PageAbout()
        {
            InitializeComponent();
            InitFwFileDatas();
            isWaitingReconnect = false;
            isUpdating = false;
        }
        /// <summary>
        /// Subscribes this page to global notifications: ENABLE toggles the whole page, and
        /// DEVICEREFRESH re-reads the device versions.
        /// </summary>
        void Page_Loaded(object sender, RoutedEventArgs e)
        {

            CZNotification.Add("ENABLE", obj => { IsEnabled = (bool)obj; });
            CZNotification.Add("DEVICEREFRESH", obj => {
                // Marshals onto the UI thread because the labels and buttons may only be touched
                // there, whatever thread posts the notification.
                Dispatcher.Invoke(() =>
                {
                    InitMouseFwData();
                    InitDongleFwData();
                });
            });

            // The progress bar and tip label stay hidden until ShowUpdateUI shows them.
            Progress_FW.Visibility = Visibility.Collapsed;
            Lbl_Tips.Visibility = Visibility.Collapsed;

        }
        void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs only when the page becomes visible, refreshing the labels and the auto-start
            // checkbox from current config.
            if ((bool)e.NewValue)
            {
                string app = "L8 Max 4k NearLink";
                label_device_name.Content = L8Driver.Utility.LanguageString("about_device_name") + app;
                InitMouseFwData();
                InitDongleFwData();
                Check_AutoStartup.IsChecked = L8Driver.Common.Config.isStartup;
            }
        }

        private void InitMouseFwData()
        {
            // Copies the device's mouse version into JsonData.firmware, which Btn_FwUpgrade_Click
            // later checks and compares against the file version.
            JsonData.firmware = Config.CurrentDevice.mainDeviceInfo.ver;
            label_fw.Content = L8Driver.Utility.LanguageString("about_fw_ver") + JsonData.firmware;
            // A version made only of zeros and dots means no valid firmware was read: "0.0.0"
            // becomes ".." and then "", length 0, so the button is disabled; "1.0.2" leaves "12"
            // and enables it.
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
            // Stores the dongle version in Config.sDongleVer, the value Btn_DongleUpgrade_Click
            // compares against; the same all-zero rule decides the button state.
            Config.sDongleVer = Config.CurrentDevice.dongleDeviceInfo.ver;
            label_dongle_fw.Content = (string)Application.Current.Resources["about_dongle_fw_ver"] + Config.sDongleVer;
            if (Config.sDongleVer.Replace("0", "").Replace(".", "").Length == 0)
            {
                Btn_DongleUpgrade.IsEnabled = false;
            }
            else
            {
                Btn_DongleUpgrade.IsEnabled = true;
            }
        }


        private void InitFwFileDatas()
        {
            mouseFwFilePath = FindFilePath(true);
            fileMouseFwVer = GetFwVerFromBin(mouseFwFilePath);

            dongleFwFilePath = FindFilePath(false);
            fileDongleFwVer = GetFwVerFromBin(dongleFwFilePath);
        }


        /// <summary>
        /// Returns the path of the .bin with the highest version under fw (isMouse true) or dongle
        /// (false), searching subfolders too, or an empty string if none beats "0.0".
        /// </summary>
        string FindFilePath(bool isMouse = true)
        {
            string filePath = "";

            string basePath = "";
            if (isMouse)
            {
                basePath = targetPath + "\\fw";
            }
            else
            {
                basePath = targetPath + "\\dongle";
            }


            string[] files = System.IO.Directory.GetFiles(basePath, "*.bin", System.IO.SearchOption.AllDirectories);

            //遍历路径，分析并找到最新的固件
            string fmVersionInCurrent = "0.0";
            foreach (string f in files)
            {
                string fileName = System.IO.Path.GetFileNameWithoutExtension(f);
                // The version is the last '-' segment of the name with every "V" removed after
                // upper-casing: "fw-v1.2.3" gives "1.2.3".
                string[] strSplit = fileName.Split('-');
                // Versions are compared part by part as numbers, so "fw-V1.10" beats "fw-V1.9". A
                // file name whose last '-' segment is not a version is skipped.
                if (L8Driver.Utility.IsNewerVersion(strSplit[strSplit.Length - 1].ToUpper().Replace("V", ""), fmVersionInCurrent))
                {
                    // Only a strictly newer version replaces the current pick, so among equal
                    // versions the first file listed wins.
                    fmVersionInCurrent = strSplit[strSplit.Length - 1].ToUpper().Replace("V", "");
                    filePath = f;
                }
            }

            return filePath;
        }


        /// <summary>
        /// 从二进制文件读取版本号信息
        /// </summary>
        private string GetFwVerFromBin(string path)
        {
            // Stays empty unless the whole parse succeeds; a missing or empty path, a short file
            // or a bad number throws or skips, and the catch returns "".
            string version = "";
            try
            {
                using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    byte[] buffer = new byte[38];
                    // The version text is read as ASCII from a fixed region: up to 38 bytes
                    // starting at offset 2048.
                    fs.Seek(2048, System.IO.SeekOrigin.Begin);
                    int bytesRead = fs.Read(buffer, 0, buffer.Length);
                    if (bytesRead > 0)
                    {
                        Console.WriteLine(BitConverter.ToString(buffer));
                        string verInfo = Encoding.ASCII.GetString(buffer, 0, bytesRead);

                        //取特征码
                        string[] strSplit = verInfo.Split('_');
                        // The version is the text between the first and second '_'; with fewer
                        // than two pieces the result stays empty.
                        if (strSplit.Length >= 2)
                        {
                            string sFwVersion = strSplit[1];
                            string[] sFwSubs = sFwVersion.Split('.');
                            for (int i = 0; i < sFwSubs.Length; i++)
                            {
                                // Parsing each part as an integer drops leading zeros, so "01.02"
                                // becomes "1.2", and then ".0" gives "1.2.0".
                                sFwSubs[i] = int.Parse(sFwSubs[i]).ToString();
                            }
                            version = string.Join(".", sFwSubs);
                            version += ".0"; //末尾加上修订版本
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
            return version;
        }

        /// <summary>
        /// Checks in order that the mouse is open, that the device reported a non-zero version, and
        /// that the file is newer; only then does it ask to confirm.
        /// </summary>
        private void Btn_FwUpgrade_Click(object sender, RoutedEventArgs e)
        {
            #region 前置判断

            if (!Config.isOpenMouse)
            {
                MessageBoxHelper.Info(L8Driver.Utility.LanguageString("about_fw_upgrade_unable1"), L8Driver.Utility.LanguageString("tips"), callback => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }

            if (JsonData.firmware.Replace("0", "").Replace(".", "").Length == 0)
            {
                MessageBoxHelper.Info(L8Driver.Utility.LanguageString("about_fw_upgrade_unable2"), L8Driver.Utility.LanguageString("tips"), callback => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }

            // Both versions are compared part by part as numbers, so "1.10.0" is newer than
            // "1.9.0". An empty or unreadable file version counts as not newer.
            bool isNeedUpgrade = L8Driver.Utility.IsNewerVersion(fileMouseFwVer, JsonData.firmware);
            if (!isNeedUpgrade)
            {
                MessageBoxHelper.Info((string)Application.Current.Resources["about_fw_upgrade_unable3"], L8Driver.Utility.LanguageString("tips"), callback => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }

            #endregion

            string latestVersion = fileMouseFwVer;
            MessageBoxHelper.Ask($"{string.Format((string)Application.Current.Resources["about_fw_upgrade_confirm"], latestVersion)}", L8Driver.Utility.LanguageString("tips"), callback =>
            {
                if (callback == MessageBoxResult.OK)
                {
                    ShowUpdateUI(string.Format((string)Application.Current.Resources["about_fw_updating"], "\r\n"));
                    // isMouse must be set before StartOTA, which reads it to choose the file and
                    // product id.
                    isMouse = true;

                    StartOTA();
                }
            }, MessageBoxWindow.ButtonType.OKCancel);
        }

        private void Btn_DongleUpgrade_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the mouse button, this path only checks that the file version is newer before
            // asking.
            bool isNeedUpgrade = L8Driver.Utility.IsNewerVersion(fileDongleFwVer, Config.sDongleVer);
            if (!isNeedUpgrade)
            {
                MessageBoxHelper.Info(L8Driver.Utility.LanguageString("about_fw_upgrade_unable3"), L8Driver.Utility.LanguageString("tips"), callback => { }, MessageBoxWindow.ButtonType.OK);
                return;
            }

            string latestVersion = fileDongleFwVer;
            MessageBoxHelper.Ask($"{string.Format((string)Application.Current.Resources["about_dongle_fw_upgrade_confirm"], latestVersion)}", L8Driver.Utility.LanguageString("tips"), callback =>
            {
                if (callback == MessageBoxResult.OK)
                {
                    ShowUpdateUI(string.Format((string)Application.Current.Resources["about_dongle_fw_updating"], "\r\n"));
                    isMouse = false;
                    StartOTA();
                }
            }, MessageBoxWindow.ButtonType.OKCancel);
        }

        /// <summary>
        /// Launches the external flashing tool for the target chosen by isMouse and streams its
        /// output into the handlers below; it returns at once and the update goes on
        /// asynchronously.
        /// </summary>
        private void StartOTA()
        {
            LogHelper.logInfo("StartOTA");
            isUpdating = true;
            Progress_FW.Value = 0;

            string firmwarepath, pid;
            string vid = "0x369B";
            // The file and pid both follow isMouse, so the two must agree with the target the user
            // confirmed.
            firmwarepath = isMouse ? mouseFwFilePath : dongleFwFilePath;
            pid = isMouse ? "0x0123" : "0x0144";

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = System.AppDomain.CurrentDomain.BaseDirectory + "\\BurnTool\\BurnTool.exe"; //exe文件路径
            // The firmware path is quoted so that a path with spaces stays one argument.
            startInfo.Arguments = "-bs25dfu -vid:" + vid + " -pid:" + pid + " -usage:0x01 -usagepage:0xffb1 -bin:" + "\"" + firmwarepath + "\"";
            startInfo.CreateNoWindow = true;//不创建窗口 
            startInfo.RedirectStandardOutput = true; //重定向输出
            startInfo.RedirectStandardError = true; //重定向输出错误
            startInfo.RedirectStandardInput = true; //重定向输入
            startInfo.WindowStyle = ProcessWindowStyle.Hidden; //隐藏窗口 
            // Shell execution must be off for standard output and error to be redirected to the
            // handlers.
            startInfo.UseShellExecute = false;//是否使用shell执行 
            startInfo.Verb = "RunAs";
            Process process = new Process();
            process.StartInfo = startInfo;
            process.OutputDataReceived += new DataReceivedEventHandler(P_OutputDataReceived);
            process.ErrorDataReceived += new DataReceivedEventHandler(P_ErrorDataReceived);
            process.Exited += new EventHandler(P_Exited);
            // Without this the Exited event would not be raised and P_Exited would never run.
            process.EnableRaisingEvents = true;
            process.Start();
            // Asynchronous line reading can only begin after Start; each line then arrives on a
            // worker thread.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        private void P_Exited(object sender, EventArgs e)
        {
            // Waits until the last output line is handled. A tool that left without a failure or
            // done line is reported as a failed upgrade.
            ((Process)sender).WaitForExit();
            // A failure line has already cleared isUpdating and a done line has set
            // isWaitingReconnect, so this box appears only when neither was seen.
            if (isUpdating && !isWaitingReconnect)
            {
                ShowMsgBox(L8Driver.Utility.LanguageString("about_upgrade_failed"));
                isUpdating = false;
            }
        }

        private void P_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            //异常
            if (e.Data != null)
            {
                Console.WriteLine(e.Data);
            }
        }

        /// <summary>
        /// Handles one line of tool output on a worker thread; a failure line is checked first, so
        /// a line matching both failure and progress counts as failure.
        /// </summary>
        private void P_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                //判断异常
                LogHelper.logInfo(e.Data.ToString());
                if (e.Data.Contains("failed") || e.Data.Contains("Error during download"))
                {
                    ShowMsgBox(L8Driver.Utility.LanguageString("about_upgrade_failed"));
                    isUpdating = false;
                    return;
                }
                // Progress lines are recognised by containing "Download", "%" and "bytes", all
                // case-sensitive.
                if (e.Data.Contains("Download") && e.Data.Contains("%") && e.Data.Contains("bytes"))
                {
                    // For a line like "[x] 45% 100/200 bytes", removing spaces and splitting on
                    // ']' gives "45%100/200bytes", and splitting that on '%' gives "45".
                    string[] strSplit = e.Data.Replace(" ", "").Split(']');
                    string[] progress = strSplit[1].Split('%');
                    Dispatcher.Invoke(() =>
                    {
                        // 100 is shown as 99, so the bar never shows full from a progress line.
                        if (int.Parse(progress[0]) == 100)
                        {
                            Progress_FW.Value = 99;
                        }
                        else
                        {
                            Progress_FW.Value = int.Parse(progress[0]);
                        }
                    });

                    return;
                }
                // The done check ignores case; the success text has the restart string appended,
                // which ShowMsgBox uses to choose a restart.
                if (e.Data.ToLower().Contains("download done"))
                {
                    isWaitingReconnect = true;
                    isNoti = false;
                    ShowMsgBox(L8Driver.Utility.LanguageString("about_upgrade_success") + L8Driver.Utility.LanguageString("about_restart"));
                    return;
                }

            }
        }

        /// <summary>
        /// Shows a one-button box on the UI thread, since callers run on the tool's worker threads;
        /// the OK action depends on the message text.
        /// </summary>
        private void ShowMsgBox(string details)
        {
            Dispatcher.Invoke(() =>
            {
                MessageBoxHelper.Ask($"{details}", L8Driver.Utility.LanguageString("tips"), callback =>
                {
                    if (callback == MessageBoxResult.OK)
                    {
                        // Restarts when the text contains a restart word in one of several
                        // languages, so this depends on the localized about_restart string
                        // containing one of them.
                        if (details.Contains("重启") || details.ToLower().Contains("restart") || details.ToLower().Contains("reiniciará") || details.ToLower().Contains("reiniciado") || details.ToLower().Contains("перезапущено") || details.ToLower().Contains("再起動"))
                        {
                            string path = AppDomain.CurrentDomain.BaseDirectory;
                            Process.Start(path + "\\L8 Driver.exe");
                            Application.Current.Shutdown();
                        }
                        else
                        {
                            // Otherwise undoes ShowUpdateUI: re-reads the versions, which also
                            // re-enables the buttons, hides the progress UI and posts ENABLE true
                            // and UPDATING false.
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
        }

        private void ShowUpdateUI(string details)
        {
            // Posting ENABLE false also disables this page through its own ENABLE subscription;
            // both upgrade buttons are disabled as well, until ShowMsgBox restores them.
            CZNotification.Post("UPDATING", true);
            CZNotification.Post("ENABLE", false);
            Btn_FwUpgrade.IsEnabled = false;
            Btn_DongleUpgrade.IsEnabled = false;
            Progress_FW.Visibility = Visibility.Visible;
            Lbl_Tips.Visibility = Visibility.Visible;
            Lbl_Tips.Content = details;
        }

        /// <summary>
        /// Passes the checkbox state on to the config, which applies the auto-start setting.
        /// </summary>
        private void Check_AutoStartup_Click(object sender, RoutedEventArgs e)
        {
            L8Driver.Common.Config.CheckAutoStartup((bool)Check_AutoStartup.IsChecked);
        }
    }
}
