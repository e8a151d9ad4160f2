/*
 * Shows the firmware versions reported by the connected mouse and dongle, finds the newest
 * firmware .bin file for each under the app folder, and flashes a file with the external BurnTool
 * process when it is newer than the device's version. The constructor scans the files once, and
 * each time the page becomes visible it reads the device versions again. An upgrade runs from a
 * button click through a confirm dialog to ShowUpdateUI and StartOTA, and then BurnTool's output
 * lines drive the progress bar and the final message. The isMouse, isUpdating and
 * isWaitingReconnect fields are shared between the click handlers and the process callbacks. The
 * callbacks run on thread-pool threads, so they reach the UI through Dispatcher.Invoke.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using L8Driver;
using EvsaTro.Common;
using HandyControl.Controls;
using L8Driver.Common;
using System.Diagnostics;
using MessageBoxDemo.Components;
using System.IO;

namespace EvsaTro
{
    /// <summary>
    /// PageAbout.xaml 的交互逻辑
    /// </summary>
    public partial class PageAbout : Page
    {

        /// <summary>
        /// Created on first read of instance. The constructor is also public, so other code can
        /// make separate instances that have their own file data.
        /// </summary>
        private static PageAbout _instance;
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
        //true 为升级鼠标，false 为升级 dongle
        bool isMouse;
        /// <summary>
        /// Set when BurnTool reports a finished download. P_Exited reads it so that a normal exit
        /// after success shows no failure message.
        /// </summary>
        bool isWaitingReconnect;
        bool isNoti;
        /// <summary>
        /// True from StartOTA until a failure line is handled. Clearing it stops P_Exited from
        /// showing a second failure message after the one already shown.
        /// </summary>
        bool isUpdating;

        /// <summary>
        /// FindFilePath appends "\\fw" or "\\dongle" to this, so the path holds a doubled
        /// backslash, which Windows path APIs accept.
        /// </summary>
        public static string targetPath = AppDomain.CurrentDomain.BaseDirectory + "\\EvsaTro\\";
        /// <summary>
        /// The four path and version fields are filled once by InitFwFileDatas. Each stays "" when
        /// no .bin file is found or no version can be read from it.
        /// </summary>
        string mouseFwFilePath = "";
        string fileMouseFwVer = "";
        string dongleFwFilePath = "";
        string fileDongleFwVer = "";

        /// <summary>
        /// The firmware folders are scanned here only, so .bin files added later are not seen by
        /// this instance. If the fw or dongle folder is missing, Directory.GetFiles throws and
        /// construction fails.
        /// </summary>
        public PageAbout()
        {
            InitializeComponent();
            InitFwFileDatas();
            isWaitingReconnect = false;
            isUpdating = false;
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

            // ENABLE sets IsEnabled on the whole page from a bool payload. DEVICEREFRESH may be
            // posted from another thread, so it re-reads both versions through the Dispatcher.
            CZNotification.Add("ENABLE", (obj) =>
            {
                IsEnabled = (bool)obj;
            });
            CZNotification.Add("DEVICEREFRESH",(obj) =>
            {
                Dispatcher.Invoke(() =>
                {
                    InitMouseFwData();
                    InitDongleFwData();
                });
            });

            // Kept hidden until ShowUpdateUI shows them for an upgrade.
            Progress_FW.Visibility = Visibility.Hidden;
            Lbl_Tips.Visibility = Visibility.Hidden;

        }
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // The device name is fixed text appended to the localized label prefix.
                string nDeviceName = "L8 Air";
                label_device_name.Content = Utility.LanguageString("about_device_name") + nDeviceName;
                InitMouseFwData();
                InitDongleFwData();
                Check_AutoStartup.IsChecked = L8Driver.Common.Config.isStartup;
            }
        }

        private void InitMouseFwData()
        {
            // JsonData.firmware holds the version that Btn_FwUpgrade_Click later compares with the
            // file version.
            JsonData.firmware = Common.Config.CurrentDevice.mainDeviceInfo.ver ;
            label_fw.Content = Utility.LanguageString("about_fw_ver") + JsonData.firmware;
            // A version made only of '0' and '.' counts as no device info. "0.0.0" strips to ""
            // and disables the button, while "1.0.0" strips to "1" and enables it.
            if (JsonData.firmware.Replace("0", "").Replace(".", "").Length==0)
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
            // Stored in Config.sDongleVer, which Btn_DongleUpgrade_Click compares with the dongle
            // file version. The same all-zero rule then sets the button.
            Common.Config.sDongleVer = Common.Config.CurrentDevice.dongleDeviceInfo.ver;
            label_dongle_fw.Content = (string)Application.Current.Resources["about_dongle_fw_ver"] + Common.Config.sDongleVer;
            if (Common.Config.sDongleVer.Replace("0", "").Replace(".", "").Length == 0)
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
            mouseFwFilePath = FindFilePath();
            fileMouseFwVer = GetFwVerFromBin(mouseFwFilePath);

            dongleFwFilePath = FindFilePath(false);
            fileDongleFwVer = GetFwVerFromBin(dongleFwFilePath);

        }

        /// <summary>
        /// The parameter hides the isMouse field, and only the parameter is read here.
        /// </summary>
        private string FindFilePath(bool isMouse=true)
        {
            string pathReturn = "";
            string path = "";

            if (isMouse)
            {
                path = targetPath + "\\fw";
            }
            else
            {
                path = targetPath + "\\dongle";
            }

            // AllDirectories also collects .bin files in subfolders of fw or dongle.
            string[] filePaths = Directory.GetFiles(path, "*.bin", SearchOption.AllDirectories);

            // Starting at "0.0" means a file is picked only if its version is newer than 0.0.
            string maxVer = "0.0";

            foreach (string filePath in filePaths)  
            {
                String filenameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);

                // Split always returns at least one element, so a name without '-' uses the whole
                // file name as its version segment.
                string[] names = filenameWithoutExtension.Split('-');

                // The last '-' segment is read as the version, with 'V' stripped, and compared
                // part by part as numbers ("x-V1.10" beats "x-V1.9"). A segment that is not a
                // version is skipped. With no .bin files the result is "".
                if (Utility.IsNewerVersion(names[names.Length-1].ToUpper().Replace("V", ""), maxVer)) 
                {
                    maxVer = names[names.Length - 1].ToUpper().Replace("V", "");
                    pathReturn = filePath;
                }
            }

            return pathReturn;

        }

        /// <summary>
        /// Reads 38 bytes at offset 0x800 as ASCII and takes the field between the first and second
        /// '_'. Each dotted part is parsed as an int, which drops leading zeros, and ".0" is
        /// appended. So "a_01.02_b" gives "01.02", then "1.2", then "1.2.0". An empty path, a short
        /// file, or a non-numeric part leaves the result "".
        /// </summary>
        private string GetFwVerFromBin(string path)
        {

            string fileversion = "";

            try  
            {  
                // 打开 BIN 文件  
                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))  
                {  
                    // 跳过前 0x800 字节  
                    long offset = 0x800;  
                    // Seeking past the end is allowed. The read then returns 0 bytes and the else
                    // branch logs an error.
                    fileStream.Seek(offset, SeekOrigin.Begin);  

                    // 读取接下来的38个字符
                    int length = 38;
                    byte[] buffer = new byte[length];  
                    int bytesRead = fileStream.Read(buffer, 0, length);
  

                    if (bytesRead > 0)  
                    {
                        // Writes the raw bytes as hex to the console for diagnostics only.
                        Console.WriteLine(BitConverter.ToString(buffer));
                        string message = Encoding.ASCII.GetString(buffer, 0, bytesRead);  
              
                        string[] arr = message.Split('_');

                        // With no '_' in the text there is no second field, so the version stays
                        // "".
                        if (arr.Length >= 2)
                        {
                            string v = arr[1];
                            string[] sArr = v.Split('.');

                            for (int i = 0; i < sArr.Length; ++i)
                            {
                                sArr[i] = int.Parse(sArr[i]).ToString();
                            }
                            fileversion = string.Join(".", sArr);
                            fileversion = fileversion + ".0";
                        }
                    }  
                    else  
                    {  
                        Console.WriteLine("读取设备信息出错");  
                    }      
                }  
            }  
            catch (Exception ex)  
            {  
                Console.WriteLine(ex.Message);  
            }

            return fileversion;
        }

        /// <summary>
        /// Checks run in order: the mouse-open flag, then an all-zero device version, then whether
        /// the file version is newer than JsonData.firmware. Only the last check can lead to an
        /// upgrade.
        /// </summary>
        private void Btn_FwUpgrade_Click(object sender, RoutedEventArgs e)
        {
            if (!(Common.Config.isOpenMouse))
            {
                MessageBoxHelper.Info(Utility.LanguageString("about_fw_upgrade_unable1"), Utility.LanguageString("tips"), (callback) =>
                {
                }, MessageBoxWindow.ButtonType.OK);
            }
            else if (JsonData.firmware.Replace("0", "").Replace(".", "").Length == 0)
            {
                MessageBoxHelper.Info(Utility.LanguageString("about_fw_upgrade_unable2"), Utility.LanguageString("tips"), (callback) =>
                {
                }, MessageBoxWindow.ButtonType.OK);
            }
            else
            {
                bool isNewRelease = Utility.IsNewerVersion(fileMouseFwVer, JsonData.firmware);
                if (!(isNewRelease))
                {
                    MessageBoxHelper.Info((string)Application.Current.Resources["about_fw_upgrade_unable3"], Utility.LanguageString("tips"), (callback) =>
                    {
                    }, MessageBoxWindow.ButtonType.OK);
                }
                else
                {
                    MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["about_fw_upgrade_confirm"], fileMouseFwVer), Utility.LanguageString("tips"), (callback) =>
                    {
                        if (callback == MessageBoxResult.OK)
                        {
                            ShowUpdateUI(string.Format((string)Application.Current.Resources["about_fw_updating"], "\r\n"));
                            // StartOTA reads isMouse to pick the file and product id, so it must
                            // be set first.
                            isMouse = true;
                            StartOTA();
                        }

                    }, MessageBoxWindow.ButtonType.OKCancel);
                }
            }
        }

        private void Btn_DongleUpgrade_Click(object sender, RoutedEventArgs e)
        {
            // The dongle button has no connection or all-zero check here. An empty or unreadable
            // file version counts as not newer.
            bool isNewRelease = Utility.IsNewerVersion(fileDongleFwVer, Common.Config.sDongleVer);
            if (!(isNewRelease))
            {
                MessageBoxHelper.Info(Utility.LanguageString("about_fw_upgrade_unable3"), Utility.LanguageString("tips"), (callback) =>
                {
                }, MessageBoxWindow.ButtonType.OK);
            }
            else
            {
                MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["about_dongle_fw_upgrade_confirm"], fileDongleFwVer), Utility.LanguageString("tips"), (callback) =>
                {
                    if (callback == MessageBoxResult.OK)
                    {
                        ShowUpdateUI(string.Format((string)Application.Current.Resources["about_dongle_fw_updating"],"\r\n"));
                        isMouse = false;
                        StartOTA();
                    }

                }, MessageBoxWindow.ButtonType.OKCancel);
            }
        }

        /// <summary>
        /// Starts BurnTool with a command line such as -bs25dfu -vid:0x369B -pid:0x0053 -usage:0x01
        /// -usagepage:0xffb1 -bin:"path". The bin path is quoted so it can hold spaces. Output and
        /// errors are read line by line asynchronously, and the handlers decide the outcome.
        /// </summary>
        private void StartOTA()
        {
            LogHelper.logInfo("StartOTA");

            isUpdating = true;
            // Clears the bar left from any earlier run.
            Progress_FW.Value = 0;

            string vid = "0x369B";
            string pid;
            string filePath;

            if (isMouse)
            {
                filePath = mouseFwFilePath;
                pid = "0x0053";
            }
            else
            {
                filePath = dongleFwFilePath;
                pid = "0x0054";
            }

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "\\BurnTool\\BurnTool.exe";
            startInfo.Arguments = "-bs25dfu -vid:" + vid + " -pid:" + pid + " -usage:0x01 -usagepage:0xffb1 -bin:\"" + filePath + "\"";
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.RedirectStandardInput = true;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.UseShellExecute = false;
            startInfo.Verb = "RunAs";

            Process pro = new Process();
            pro.StartInfo = startInfo;
            pro.OutputDataReceived += new DataReceivedEventHandler(P_OutputDataReceived);
            pro.ErrorDataReceived += new DataReceivedEventHandler(P_ErrorDataReceived);
            pro.Exited += new EventHandler(P_Exited);
            // Exited is raised only when EnableRaisingEvents is true, so it is set before Start.
            pro.EnableRaisingEvents = true;
            pro.Start();
            // The line events fire only after these calls, and they need the streams redirected
            // above.
            pro.BeginOutputReadLine();
            pro.BeginErrorReadLine();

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

        /// <summary>
        /// Lines on standard error are only written to the console and do not affect the progress
        /// bar or the result.
        /// </summary>
        private void P_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                Console.WriteLine(e.Data);
            }
        }

        private void P_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                LogHelper.logInfo(e.Data.ToString());

                // The match is case-sensitive. Any line containing "failed" or "Error during
                // download" ends the upgrade with the failure dialog.
                if (e.Data.Contains("failed")|| e.Data.Contains("Error during download"))
                {
                    ShowMsgBox(Utility.LanguageString("about_upgrade_failed"));
                    isUpdating = false;
                }
                else if (e.Data.Contains("Download") && e.Data.Contains("%") && e.Data.Contains("bytes"))
                {
                    // Spaces are removed, the text after the first ']' is taken, and the part
                    // before '%' is parsed. For example, "[x] 45% of 900 bytes" gives
                    // "[x]45%of900bytes", then "45%of900bytes", then "45".
                    string[] arr = e.Data.Replace(" ", "").Split(']');
                    string[] progress = arr[1].Split('%');

                    Dispatcher.Invoke(() =>
                    {
                        if (int.Parse(progress[0]) == 100)
                        {
                            // A reported 100 is shown as 99, so in this file the bar never reaches
                            // 100.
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
                    isWaitingReconnect = true;
                    isNoti = false;

                    // The success text includes the localized restart string, and ShowMsgBox
                    // relies on that string to choose the restart path.
                    ShowMsgBox(Utility.LanguageString("about_upgrade_success") + Utility.LanguageString("about_restart"));
                }
            }
        }

        /// <summary>
        /// Marshals to the UI thread and shows a single OK dialog. The text of the message decides
        /// what happens after OK.
        /// </summary>
        private void ShowMsgBox(string details)
        {
            Dispatcher.Invoke(() =>
            {
                MessageBoxHelper.Ask(details, Utility.LanguageString("tips"), (callback) =>
                {
                    if (callback == MessageBoxResult.OK)
                    {
                        // This depends on the localized about_restart text containing one of these
                        // words. A translation without any of them falls through to the restore
                        // branch.
                        if (details.Contains("重启") || details.ToLower().Contains("restart")
                            || details.ToLower().Contains("reiniciará") || details.ToLower().Contains("reiniciado")
                            || details.ToLower().Contains("перезапущено") || details.ToLower().Contains("再起動"))
                        {
                            // The executable is looked up in the program's own folder. It is
                            // launched before the shutdown.
                            string programFolder = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
                            Process.Start(programFolder+  "\\L8 Driver.exe");
                            Application.Current.Shutdown();
                        }
                        else
                        {
                            // After the failure message this restores the page, sets both upgrade
                            // buttons from the device's versions and re-enables the rest of the app.
                            InitMouseFwData();
                            InitDongleFwData();
                            Progress_FW.Visibility = Visibility.Hidden;
                            Lbl_Tips.Visibility = Visibility.Hidden;
                            // Undoes the ENABLE false and UPDATING true posted by ShowUpdateUI.
                            CZNotification.Post("ENABLE",true);
                            CZNotification.Post("UPDATING", false);
                            isNoti = false;
                        }

                    }
                }, MessageBoxWindow.ButtonType.OK);
            });
        }

        /// <summary>
        /// Posts ENABLE false, which this page's own handler applies to the page as well. The
        /// upgrade buttons come back only through InitMouseFwData and InitDongleFwData, from
        /// ShowMsgBox's restore branch or a DEVICEREFRESH.
        /// </summary>
        private void ShowUpdateUI(string details)
        {
            CZNotification.Post("UPDATING", true);
            CZNotification.Post("ENABLE", false);
            Btn_FwUpgrade.IsEnabled = false;
            Btn_DongleUpgrade.IsEnabled = false;
            Progress_FW.Visibility = Visibility.Visible;
            Lbl_Tips.Visibility = Visibility.Visible;
            Lbl_Tips.Content = details;
        }

        private void Check_AutoStartup_Click(object sender, RoutedEventArgs e)
        {
            // Passes the checkbox's new state straight to Config.CheckAutoStartup. The checkbox is
            // set from Config.isStartup each time the page becomes visible.
            L8Driver.Common.Config.CheckAutoStartup(Check_AutoStartup.IsChecked.Value);
        }
    }
}
