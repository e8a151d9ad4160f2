/*
 * Shows the device and receiver firmware versions, picks the newest .bin image for each from
 * folders beside the program, and flashes one by running an external command-line tool. At
 * construction the page finds each image's path and reads the version embedded in it. When the
 * page is shown, or DEVICEREFRESH is posted, it reads the connected versions from
 * Config.CurrentDevice and enables each upgrade button only when that version is not all zeros. An
 * upgrade click compares the file version with the device version, asks for confirmation, sets
 * isMouse and starts the tool, whose output lines drive the progress bar and the success or
 * failure dialog. The isUpdating and isWaitingReconnect flags are shared by the output and exit
 * callbacks and decide whether a tool exit is reported as a failure.
 */
using L8Driver;
using DrateMex.Common;
using MessageBoxDemo.Components;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace DrateMex
{
    /// <summary>
    /// PageAbout.xaml 的交互逻辑
    /// </summary>
    public partial class PageAbout : Page
    {
        /// <summary>
        /// Single shared page, created on the first read of instance; later reads return the same
        /// object, so its fields and chosen file paths persist across navigations.
        /// </summary>
        private static PageAbout _instance;
        public static PageAbout instance { 
            get {
                if (_instance == null)
                {
                    _instance = new PageAbout();
                }
                return _instance;
            } 
        }
        /// <summary>
        /// Root folder for firmware images; FindFilePath looks in its fw and dongle subfolders.
        /// </summary>
        public static string targetPath = AppDomain.CurrentDomain.BaseDirectory + "\\DrateMex\\";
        /// <summary>
        /// Set by the upgrade click just before StartOTA, which reads it to choose the product id
        /// and image path passed to the tool.
        /// </summary>
        private bool isMouse = false;
        /// <summary>
        /// Set when the tool reports "download done"; while it is true the exit callback reports no
        /// failure. Only the constructor sets it back to false.
        /// </summary>
        private bool isWaitingReconnect = false;
        private bool isNoti = false;
        /// <summary>
        /// True from StartOTA until a failure is shown; the exit callback reports failure only
        /// while it is still true.
        /// </summary>
        private bool isUpdating = false;
        private string mouseFwFilePath = "";
        private string fileMouseFwVer = "";
        private string dongleFwFilePath = "";
        private string fileDongleFwVer = "";
        public PageAbout()
        {
            InitializeComponent();
            // Images are located once, here, so files added to the folders later are not seen by
            // this instance.
            InitFwFileDatas();
            isWaitingReconnect = false;
            isUpdating = false;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Any Post of "ENABLE" with a bool sets the whole page's IsEnabled, including the
            // Posts made by ShowUpdateUI and ShowMsgBox on this page.
            CZNotification.Add("ENABLE", delegate (dynamic obj) { 
                IsEnabled = (bool)obj;
            });
            CZNotification.Add("DEVICEREFRESH", delegate (dynamic obj) { 
                // The labels and buttons are refreshed through the dispatcher because
                // DEVICEREFRESH may be posted from a thread other than the UI thread.
                Dispatcher.Invoke(new Action(() => { 
                    InitMouseFwData();
                    InitDongleFwData();
                }));
            });

            Progress_FW.Visibility = Visibility.Hidden;         //默认进度条隐藏
            Lbl_Tips.Visibility = Visibility.Hidden;          //提示默认隐藏
        }

        
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)  
        { 
            // Only the change to visible triggers a refresh; hiding the page does nothing.
            if((bool)e.NewValue)
            {
                string DeviceName = "L8 Max";
                label_device_name.Content = Utility.LanguageString("about_device_name") + DeviceName;
                InitMouseFwData();
                InitDongleFwData();
                Check_AutoStartup.IsChecked = L8Driver.Common.Config.isStartup;
            }
        }

        /// <summary>
        /// 鼠标固件更新相关
        /// </summary>
        void InitMouseFwData()
        {
            JsonData.firmware = Config.CurrentDevice.mainDeviceInfo.ver;    //获取固件版本,保存
            label_fw.Content = Utility.LanguageString("about_fw_ver") + JsonData.firmware;    //界面固件版本显示

            // Treats a version made only of zeros and dots as unread: "0.0.0" becomes "" and
            // disables the button, while "1.0" becomes "1" and enables it. An empty version also
            // disables it.
            if (JsonData.firmware.Replace("0", "").Replace(".", "").Length == 0) //如果数据异常，则更新按钮不可用
            {
                Btn_FwUpgrade.IsEnabled = false;
            }
            else
            {
                Btn_FwUpgrade.IsEnabled = true;
            }
        }

        /// <summary>
        /// 动态接收器更新
        /// </summary>
        private void InitDongleFwData()
        {
            // Config.sDongleVer is also what the receiver upgrade click compares against the file
            // version.
            Config.sDongleVer = Config.CurrentDevice.dongleDeviceInfo.ver;
            label_dongle_fw.Content = (string)Application.Current.Resources["about_dongle_fw_ver"] + Config.sDongleVer;
            if (Config.sDongleVer.Replace("0", "").Replace(".", "").Length == 0) //如果数据异常，则更新按钮不可用
            {
                Btn_DongleUpgrade.IsEnabled = false;
            }
            else
            {
                Btn_DongleUpgrade.IsEnabled = true;
            }
        }

        /// <summary>
        /// 获取固件数据
        /// </summary>
        private void InitFwFileDatas()
        {
            // FindFilePath returns "" when no file qualifies; GetFwVerFromBin then fails to open
            // that path and returns "".
            mouseFwFilePath = FindFilePath();
            fileMouseFwVer = GetFwVerFromBin(mouseFwFilePath);

            dongleFwFilePath = FindFilePath(false);
            fileDongleFwVer = GetFwVerFromBin(dongleFwFilePath);
        }

        //mouse:true, dongle:false
        private string FindFilePath(bool isMouse = true){
            // Stays "" when the folder has no .bin file or none is newer than the starting
            // version.
            string filepath = "";
            string dir = "";
            if (isMouse)
            {
                dir = targetPath + "\\fw";
            }
            else
            {
                dir = targetPath + "\\dongle";
            }
            // SearchOption.AllDirectories includes nested subfolders, and the newest version among
            // all of them is chosen.
            string[] allfiles = Directory.GetFiles(dir, "*.bin", SearchOption.AllDirectories);

            // Starting floor: a file is chosen only if its version is newer than "0.0".
            string curVer = "0.0";
            foreach (string file in allfiles)
            {
                string filename = Path.GetFileNameWithoutExtension(file);
                string[] fileStrs = filename.Split('-');
                // Only the text after the last '-' in the file name is read, with 'V' removed and
                // the rest compared part by part as numbers. For example, "x-V1.10" beats "x-V1.9".
                // A name whose last segment is not a version is skipped.
                if (Utility.IsNewerVersion(fileStrs[fileStrs.Length - 1].ToUpper().Replace("V", ""), curVer))
                {
                    curVer = fileStrs[fileStrs.Length - 1].ToUpper().Replace("V", "");
                    filepath = file;
                }
            }

            return filepath;
        }

        //从bin文件写入进行字符串截取，增强灵活性
        private string GetFwVerFromBin(string path)
        {
            // Stays "" when the file cannot be opened, the bytes read hold no underscore, or a
            // part fails to parse; any exception is caught below.
            string fwver = "";
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    // 直接定位到偏移量 0x0800（即 2048 字节处）
                    long offset = 0x0800;
                    // Seeking past the end of a shorter file is allowed; Read then returns 0 and
                    // the else branch logs an error.
                    fs.Seek(offset, SeekOrigin.Begin);

                    // 读取版本号（最多读取 38 字节）
                    int maxVersionLength = 38;
                    byte[] versionBytes = new byte[maxVersionLength];
                    // Fewer than 38 bytes come back when the file ends sooner, and only the
                    // bytesRead bytes are decoded.
                    int bytesRead = fs.Read(versionBytes, 0, maxVersionLength);

                    if (bytesRead > 0)
                    {
                        // 打印读取到的字节用于调试
                        Console.WriteLine(BitConverter.ToString(versionBytes));

                        // 转换为字符串并截取有效部分
                        string rawVersion = Encoding.ASCII.GetString(versionBytes, 0, bytesRead);
                        //拆分下划线，提取版本部分
                        string[] versionParts = rawVersion.Split('_');
                        // Only the text between the first and second underscores is used; with no
                        // underscore Split yields one part and fwver stays "".
                        if (versionParts.Length >= 2)
                        {
                            string versionWithDash = versionParts[1]; // 下划线后的版本部分

                            // 按点拆分版本号
                            string[] finalNums = versionWithDash.Split('.');

                            //进行字符串去0
                            for (int i = 0; i < finalNums.Length; i++)
                            {
                                // Example: if the read text is "AB_01.02.03_rest", the second part
                                // "01.02.03" becomes "1", "2", "3". A part that is not a plain
                                // number makes int.Parse throw, which is caught below and leaves
                                // fwver "".
                                finalNums[i] = int.Parse(finalNums[i]).ToString();
                            }

                            fwver = string.Join(".", finalNums);
                            fwver = fwver + ".0";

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
            
            return fwver;
        }

        /// <summary>
        /// 鼠标固件更新按钮
        /// </summary>
        private void Btn_FwUpgrade_Click(object sender, RoutedEventArgs e)
        {
            // This check is made only for the mouse; when Config.isOpenMouse is false the upgrade
            // stops with a notice.
            if (!Config.isOpenMouse)
            {
                MessageBoxHelper.Info(Utility.LanguageString("about_fw_upgrade_unable1"), Utility.LanguageString("tips"), delegate (MessageBoxResult callback) {
                }, MessageBoxWindow.ButtonType.OK);
                return;
            }

            // Repeats the all-zero test from InitMouseFwData and shows a notice instead of
            // upgrading.
            if (JsonData.firmware.Replace("0", "").Replace(".", "").Length == 0)
            {
                MessageBoxHelper.Info(Utility.LanguageString("about_fw_upgrade_unable2"), Utility.LanguageString("tips"), delegate (MessageBoxResult callback) {
                }, MessageBoxWindow.ButtonType.OK);
                return;
            }

            //比较版本信息
            bool isNewer = Utility.IsNewerVersion(fileMouseFwVer, JsonData.firmware);

            // The image must be newer than the device's version; otherwise a notice is shown and
            // nothing is flashed.
            if (!isNewer)
            {
                MessageBoxHelper.Info((string)Application.Current.Resources["about_fw_upgrade_unable3"], Utility.LanguageString("tips"), delegate (MessageBoxResult callback) {
                }, MessageBoxWindow.ButtonType.OK);
                return;
            }

            //显示版本更新信息
            string strVer = fileMouseFwVer;
            MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["about_fw_upgrade_confirm"], strVer),
                Utility.LanguageString("tips"), delegate (MessageBoxResult callback) 
                {
                    // Any result other than OK leaves the page unchanged; only OK locks the UI and
                    // starts flashing.
                    if (callback == MessageBoxResult.OK)
                    {
                        //开始
                        ShowUpdateUI(string.Format((string)Application.Current.Resources["about_fw_updating"], "\r\n"));
                        // Must be set before StartOTA, which reads it to choose the product id and
                        // image.
                        isMouse = true;
                        StartOTA();
                    }
            }, MessageBoxWindow.ButtonType.OKCancel);
        }

        /// <summary>
        /// 动态接收器升级按钮
        /// </summary>
        private void Btn_DongleUpgrade_Click(object sender, RoutedEventArgs e)
        {
            //比较版本信息
            bool isNewer = Utility.IsNewerVersion(fileDongleFwVer, Config.sDongleVer);

            if (!isNewer)
            {
                MessageBoxHelper.Info(Utility.LanguageString("about_fw_upgrade_unable3"), Utility.LanguageString("tips"), delegate (MessageBoxResult callback) {
                }, MessageBoxWindow.ButtonType.OK);
                return;
            }

            //显示版本更新信息
            string strVer = fileDongleFwVer;
            MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["about_dongle_fw_upgrade_confirm"], strVer),
                Utility.LanguageString("tips"), delegate (MessageBoxResult callback)
                {
                    if (callback == MessageBoxResult.OK)
                    {
                        //开始
                        ShowUpdateUI(string.Format((string)Application.Current.Resources["about_dongle_fw_updating"], "\r\n"));
                        isMouse = false;
                        StartOTA();
                    }
                }, MessageBoxWindow.ButtonType.OKCancel);
        }

        private void StartOTA()
        {
            LogHelper.logInfo("StartOTA");
            isUpdating = true;

            Progress_FW.Value = 0;

            // The tool finds the device by these ids together with the usage and usage page given
            // in the arguments.
            string vid = "0x369B";
            string pid;
            if(isMouse) pid = "0x0043";
            else pid = "0x0044";

            string fileName;
            if(isMouse)  fileName = mouseFwFilePath;
            else fileName = dongleFwFilePath;

            ProcessStartInfo start = new ProcessStartInfo();
            start.FileName = AppDomain.CurrentDomain.BaseDirectory + "\\BurnTool\\BurnTool.exe";
            // The image path is wrapped in quotes so a path with spaces stays one argument.
            start.Arguments = "-bs25dfu -vid:"+ vid + " -pid:"+ pid + " -usage:0x01 -usagepage:0xffb1 -bin:\"" + fileName + "\"";
            start.CreateNoWindow = true;
            start.RedirectStandardOutput = true; //重定向标准输出流
            start.RedirectStandardError = true;//重定向错误输出流
            start.RedirectStandardInput = true;
            start.WindowStyle = ProcessWindowStyle.Hidden;
            // UseShellExecute must be false for the output redirection set above to work.
            start.UseShellExecute = false;
            start.Verb = "RunAs";//获取管理员权限
            Process p = new Process();
            p.StartInfo = start;
            p.OutputDataReceived += P_OutputDataReceived;
            p.ErrorDataReceived += P_ErrorDataReceived;
            p.Exited += P_Exited;
            // Without this, Exited is never raised and an exit with no final line would go
            // unreported.
            p.EnableRaisingEvents = true;           // 启用 Exited 事件   
            // Start returns at once; the flash runs in the background, and the callbacks below are
            // raised on threads other than the UI thread.
            p.Start();//启动程序
            //异步读取标准输出，启用新的线程
            p.BeginOutputReadLine();
            // Both streams are read asynchronously, so neither redirected buffer can fill up and
            // stall the tool.
            p.BeginErrorReadLine();
        }
        //程序退出回调函数
        private void P_Exited(object sender, EventArgs e)
        {
            // Waits until the last output line is handled. A tool that left without a failure or
            // done line is reported as a failed upgrade.
            ((Process)sender).WaitForExit();
            // A "failed" line has already cleared isUpdating and "download done" has set
            // isWaitingReconnect, so either one keeps a second dialog from appearing here.
            if (isUpdating && !isWaitingReconnect)
            {
                ShowMsgBox(Utility.LanguageString("about_upgrade_failed"));
                isUpdating = false;
            }
        }
        private void P_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null) //e.Data是不是为null很重要，否则会有很多无用信息输出界面，
            {
                Console.WriteLine(e.Data);
            }
        }
        //输出数据回调函数
        private void P_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                LogHelper.logInfo(e.Data.ToString());
                // The failure check comes first, so a line containing both "failed" and progress
                // text counts as a failure.
                if (e.Data.Contains("failed") || e.Data.Contains("Error during download"))
                {
                    ShowMsgBox(Utility.LanguageString("about_upgrade_failed"));
                    isUpdating = false;
                }
                else if(e.Data.Contains("Download") && e.Data.Contains("%") && e.Data.Contains("bytes"))
                {
                    // Expects the percentage right after the first ']'. Example: "[Download] 45%
                    // (1024 bytes)" loses its spaces to "[Download]45%(1024bytes)", part 1 is
                    // "45%(1024bytes)", and the text before '%' is "45". Other layouts make
                    // int.Parse throw.
                    string[] progress = e.Data.Replace(" ", "").Split(']');
                    string[] percentParts = progress[1].Split('%');

                    Dispatcher.Invoke((Action)(() =>    //直接使用子线程不能对控件进行操作，需要开启一个UI线程
                    {
                        // A reported 100 is shown as 99, so the bar never reaches full while
                        // downloading.
                        if (int.Parse(percentParts[0]) == 100)
                        {
                            Progress_FW.Value = 99;
                        }
                        else
                        {
                            Progress_FW.Value = int.Parse(percentParts[0]);
                        }
                    }));
                }
                else if (e.Data.ToLower().Contains("download done"))
                {
                    // Set before the dialog, so the exit callback that follows when the tool ends
                    // does not also report failure.
                    isWaitingReconnect = true;
                    isNoti = false;
                    ShowMsgBox(Utility.LanguageString("about_upgrade_success") + Utility.LanguageString("about_restart"));
                }
            }
        }

        
        void ShowMsgBox(string details)
        {
            // Called from the tool's output and exit threads, so the dialog is shown on the UI
            // thread; Invoke blocks the calling thread until this delegate has run.
            Dispatcher.Invoke(new Action(()=> {
                MessageBoxHelper.Ask(details, Utility.LanguageString("tips"), delegate (MessageBoxResult callback) {
                    if (callback == MessageBoxResult.OK)
                    {
                        // The restart path is chosen by matching these words in the message text,
                        // so it is taken only when the localized text, such as the success message
                        // with about_restart appended, contains one of them.
                        if (details.Contains("重启") || details.ToLower().Contains("restart") || details.ToLower().Contains("reiniciará")
                            || details.ToLower().Contains("reiniciado") ||  details.ToLower().Contains("перезапущено") 
                            || details.ToLower().Contains("再起動"))
                        {
                            // Launches the driver executable and then shuts this instance down;
                            // Process.Start does not wait for the new process.
                            Assembly assembly = Assembly.GetEntryAssembly();
                            // The executable is looked up in the program's own folder.
                            string dir = Path.GetDirectoryName(assembly.Location);
                            Process.Start(dir + "\\L8 Driver.exe");
                            Application.Current.Shutdown();
                        }
                        else
                        {
                            // Re-reads the connected versions, which re-enables upgrade buttons
                            // for non-zero versions, and undoes what ShowUpdateUI posted.
                            InitMouseFwData();
                            InitDongleFwData();
                            Progress_FW.Visibility = Visibility.Hidden;
                            Lbl_Tips.Visibility = Visibility.Hidden;
                            CZNotification.Post("ENABLE", true);
                            CZNotification.Post("UPDATING", false);
                            isNoti = false;
                        }
                    }
                }, MessageBoxWindow.ButtonType.OK);
            }));
        }

        private void ShowUpdateUI(string details)
        {
            // Reversed by the Posts in ShowMsgBox's else branch; ENABLE false also disables this
            // page through the handler registered in Page_Loaded.
            CZNotification.Post("UPDATING", true);
            CZNotification.Post("ENABLE", false);
            //进度条显示
            Btn_FwUpgrade.IsEnabled = false;
            Btn_DongleUpgrade.IsEnabled = false;
            Progress_FW.Visibility = Visibility.Visible;
            Lbl_Tips.Visibility = Visibility.Visible;
            Lbl_Tips.Content = details;
        }

        /// <summary>
        /// 开机自启动
        /// </summary>
        private void Check_AutoStartup_Click(object sender, RoutedEventArgs e)
        {
            // Passes the checked state as it stands right after the click has toggled it.
            L8Driver.Common.Config.CheckAutoStartup(Check_AutoStartup.IsChecked.Value);
        }
    }
}
