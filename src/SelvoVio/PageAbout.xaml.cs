/*
 * Shows the connected mouse and dongle firmware versions and runs a firmware upgrade for either
 * one. At construction it picks the highest-versioned .bin file in the fw and dongle folders and
 * reads the version stored inside each file. When the page becomes visible, or a DEVICEREFRESH
 * notification arrives, it reads the connected versions and enables each upgrade button only for a
 * nonzero version. An upgrade click compares the file version with the device version, asks for
 * confirmation, sets isMouse and calls StartOTA, which launches an external flashing tool with
 * redirected output. P_OutputDataReceived turns that output into progress, success or failure, and
 * ShowMsgBox then either relaunches the driver executable or restores the page.
 */
using L8Driver;
using SelvoVio.Common;
using MessageBoxDemo.Components;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace SelvoVio
{
    /// <summary>
    /// PageAbout.xaml 的交互逻辑
    /// </summary>
    public partial class PageAbout : Page
    {
        /// <summary>
        /// Single page object, created on the first read of instance and returned on every later
        /// read.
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
        /// <summary>
        /// Root folder for bundled firmware; FindFilePath appends fw or dongle to it.
        /// </summary>
        public static string targetPath = AppDomain.CurrentDomain.BaseDirectory + "\\SelvoVio\\";
        /// <summary>
        /// Chosen firmware file paths and the versions read from inside them. InitFwFileDatas fills
        /// them once in the constructor, and the click handlers and StartOTA read them.
        /// </summary>
        private string mouseFwFilePath = "";
        private string fileMouseFwVer = "";
        private string dongleFwFilePath = "";
        private string fileDongleFwVer = "";

        /// <summary>
        /// isMouse selects which file and product id StartOTA uses, so it must be set before each
        /// StartOTA call. isUpdating is true from StartOTA until a failure is reported.
        /// isWaitingReconnect becomes true on a done line and stops P_Exited from reporting
        /// failure.
        /// </summary>
        bool isMouse;
        bool isWaitingReconnect;
        bool isNoti;
        bool isUpdating;

        public PageAbout()
        {
            InitializeComponent();
            // Runs before any page event, so the bundled file versions are ready before an upgrade
            // button can be clicked.
            InitFwFileDatas();

            isWaitingReconnect = false;
            isUpdating = false;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // ENABLE expects a bool payload. DEVICEREFRESH re-reads both versions through the
            // Dispatcher, so labels and buttons change on the UI thread whatever thread posts it.
            CZNotification.Add("ENABLE", (obj) => { this.IsEnabled = (bool)obj; });
            CZNotification.Add("DEVICEREFRESH", (obj)=>
            {
                Dispatcher.Invoke(new Action(()=>
                {
                    InitMouseFwData();
                    InitDongleFwData();
                }));
            });

            // Progress bar and tip label stay hidden until ShowUpdateUI shows them.
            Progress_FW.Visibility = Visibility.Hidden;
            Lbl_Tips.Visibility = Visibility.Hidden;
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to visible refreshes; hiding the page does nothing.
            if (((bool)e.NewValue) == true)
            {
                string modelname = "L8 Air 4k NearLink";
                label_device_name.Content = Utility.LanguageString("about_device_name") + modelname;

                InitMouseFwData();
                InitDongleFwData();
                Check_AutoStartup.IsChecked = L8Driver.Common.Config.isStartup;
            }
        }

        private void InitMouseFwData()
        {
            // Copies the connected version into JsonData.firmware, which Btn_FwUpgrade_Click
            // checks again before upgrading.
            JsonData.firmware = Config.CurrentDevice.mainDeviceInfo.ver;
            label_fw.Content = Utility.LanguageString("about_fw_ver") + JsonData.firmware;
            // A version made only of zeros and dots counts as no device. For example, "0.0.0" and
            // "" both reduce to empty and disable the button, while "1.0.0" leaves "1" and enables
            // it.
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
            // Same pattern for the dongle, with the version kept in Config.sDongleVer for
            // Btn_DongleUpgrade_Click.
            Config.sDongleVer = Config.CurrentDevice.dongleDeviceInfo.ver;
            label_dongle_fw.Content = Application.Current.Resources["about_dongle_fw_ver"] + Config.sDongleVer;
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
            // The mouse folder is FindFilePath's default; false selects the dongle folder. An
            // empty path makes GetFwVerFromBin return an empty version.
            mouseFwFilePath = FindFilePath();
            fileMouseFwVer = GetFwVerFromBin(mouseFwFilePath);
            dongleFwFilePath = FindFilePath(false);
            fileDongleFwVer = GetFwVerFromBin(dongleFwFilePath);
        }

        private string FindFilePath(bool isMouse = true)
        {
            // Stays empty when no .bin file beats "0.0", so callers get an empty path.
            string filePath = "";
            var dir = "";
            if (isMouse)
            {
                dir = targetPath + "\\fw";
            }
            else
            {
                dir = targetPath + "\\dongle";
            }

            // Subfolders are searched too, so the newest file anywhere under the folder wins.
            string[] allfiles = Directory.GetFiles(dir, "*.bin", SearchOption.AllDirectories);
            String maxFileVersion = "0.0";

            foreach (string file in allfiles)
            {
                string filename = Path.GetFileNameWithoutExtension(file);

                // A name with no dash yields a single part, so the whole name is taken as the
                // version.
                string[] splits = filename.Split('-');

                // The version is the last dash-separated part of the file name, with a leading "V"
                // removed, compared part by part as numbers. For example, "X-V1.0.5" beats the
                // starting "0.0". A name whose version cannot be read is skipped.
                if (Utility.IsNewerVersion(splits[splits.Length - 1].ToUpper().Replace("V", ""), maxFileVersion))
                {
                    maxFileVersion = splits[splits.Length - 1].ToUpper().Replace("V", "");
                    filePath = file;
                }
            }

            return filePath;
        }

        private string GetFwVerFromBin(string path)
        {
            string fwVersion = "";
            try
            {

                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {

                    // Reads up to 38 bytes starting at byte offset 2048; a shorter file gives
                    // fewer bytes, and read holds the count actually decoded.
                    long startPosition = 2048;

                    fileStream.Seek(startPosition, SeekOrigin.Begin);

                    int bytesLength = 38;

                    byte[] buffer = new byte[bytesLength];

                    int read = fileStream.Read(buffer, 0, bytesLength);

                    //提取文件内版本信息

                    if (read > 0)
                    {
                        Console.WriteLine(BitConverter.ToString(buffer));
                        string str = System.Text.Encoding.ASCII.GetString(buffer, 0, read);

                        string[] splits = str.Split('_');

                        if (splits.Length >= 2)
                        {

                            string verStr = splits[1];
                            string[] verSplit = verStr.Split('.');

                            for (int i = 0; i < verSplit.Length; i++)
                            {
                                // A part that is not a whole number throws, and the catch below
                                // then leaves the version empty, because fwVersion is only set
                                // after the loop.
                                verSplit[i] = Int32.Parse(verSplit[i]) + "";
                            }
                            fwVersion = String.Join(".", verSplit);
                            fwVersion += ".0";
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
                // A missing file, an empty path and parse errors all end here, and the method
                // returns an empty string.
                Console.WriteLine(ex.Message);
            }
            return fwVersion;
        }

        private void Btn_FwUpgrade_Click(object sender, RoutedEventArgs e)
        {
            // Three checks in order: the mouse must be open, its version must be nonzero, and the
            // bundled file must be newer. Each failed check shows a message and stops.
            if (!Config.isOpenMouse)
            {
                MessageBoxDemo.Components.MessageBoxHelper.Info(Utility.LanguageString("about_fw_upgrade_unable1"), Utility.LanguageString("tips"), new Action<System.Windows.MessageBoxResult>((callback) =>
                {
                }), MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                return;
            }

            if (JsonData.firmware.Replace("0", "").Replace(".", "").Length == 0)
            {
                MessageBoxDemo.Components.MessageBoxHelper.Info(Utility.LanguageString("about_fw_upgrade_unable2"), Utility.LanguageString("tips"), new Action<System.Windows.MessageBoxResult>((callback) =>
                {
                }), MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                return;
            }
            // Versions are compared part by part as numbers. For example, a file at "1.10.0" is
            // newer than a device at "1.9.0". An empty file version is never newer.
            if (!Utility.IsNewerVersion(fileMouseFwVer, JsonData.firmware))
            {
                MessageBoxDemo.Components.MessageBoxHelper.Info(Application.Current.Resources["about_fw_upgrade_unable3"] + "", Utility.LanguageString("tips"), new Action<System.Windows.MessageBoxResult>((callback) =>
                {
                }), MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                return;
            }

            // Passed as the format argument of the confirmation text.
            string explain = fileMouseFwVer;

            MessageBoxDemo.Components.MessageBoxHelper.Ask(string.Format(Application.Current.Resources["about_fw_upgrade_confirm"] + "", explain), Utility.LanguageString("tips"), new Action<System.Windows.MessageBoxResult>((callback) =>
            {
                if (callback == System.Windows.MessageBoxResult.OK)
                {
                    // The UI is locked before the tool starts. isMouse is set before StartOTA
                    // because StartOTA reads it to pick the file and product id.
                    ShowUpdateUI(string.Format(Application.Current.Resources["about_fw_updating"] + "", "\r\n"));
                    isMouse = true;
                    StartOTA();
                }
            }), MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OKCancel);
        }




        private void Btn_DongleUpgrade_Click(object sender, RoutedEventArgs e)
        {

            // The same part-by-part comparison is used as for the mouse. An equal, older or
            // unreadable bundled file is refused.
            if (!Utility.IsNewerVersion(fileDongleFwVer, Config.sDongleVer))
            {
                MessageBoxDemo.Components.MessageBoxHelper.Info(Utility.LanguageString("about_fw_upgrade_unable3"), Utility.LanguageString("tips"), new Action<System.Windows.MessageBoxResult>((callback) =>
                {
                }), MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                return;
            }

            // Only the version comparison gates the dongle upgrade here; an all-zero dongle
            // version has already disabled the button in InitDongleFwData.
            string explain = fileDongleFwVer;

            MessageBoxDemo.Components.MessageBoxHelper.Ask(string.Format(Application.Current.Resources["about_dongle_fw_upgrade_confirm"] + "", explain), Utility.LanguageString("tips"), new Action<System.Windows.MessageBoxResult>((callback) =>
            {
                if (callback == System.Windows.MessageBoxResult.OK)
                {
                    ShowUpdateUI(string.Format(Application.Current.Resources["about_dongle_fw_updating"] + "", "\r\n"));
                    // false makes StartOTA use the dongle file and the second product id.
                    isMouse = false;
                    StartOTA();
                }
            }), MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OKCancel);
        }

        private void StartOTA()
        {
            LogHelper.logInfo("StartOTA");
            // P_Exited checks this flag together with isWaitingReconnect.
            isUpdating = true;
            Progress_FW.Value = 0;
            string vid = "0x369B";
            var filePath = isMouse ? mouseFwFilePath : dongleFwFilePath;
            var pid = isMouse ? "0x0133" : "0x0154";
            /*OTA*/
            ProcessStartInfo psi = new ProcessStartInfo();

            psi.FileName = AppDomain.CurrentDomain.BaseDirectory + "\\BurnTool\\BurnTool.exe";
            // With the mouse selected this gives: -bs25dfu -vid:0x369B -pid:0x0133 -usage:0x01
            // -usagepage:0xffb1 -bin:"<path>". The path is quoted so a folder name with spaces
            // stays one argument.
            psi.Arguments = "-bs25dfu -vid:" + vid + " -pid:" + pid + " -usage:0x01 -usagepage:0xffb1 " + "-bin:\"" + filePath + "\"";


            psi.CreateNoWindow = true;
            // Redirection needs UseShellExecute false, set below; CreateNoWindow keeps the tool's
            // console hidden.
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            psi.RedirectStandardInput = true;
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.UseShellExecute = false;
            psi.Verb = "RunAs";

            Process p = new Process();
            p.StartInfo = psi;
            p.OutputDataReceived += new DataReceivedEventHandler(P_OutputDataReceived);
            p.ErrorDataReceived += new DataReceivedEventHandler(P_ErrorDataReceived);
            p.Exited += new EventHandler(P_Exited);
            // Without EnableRaisingEvents the Exited handler would not run. BeginOutputReadLine
            // and BeginErrorReadLine must follow Start; they begin the asynchronous line events,
            // which arrive on a worker thread.
            p.EnableRaisingEvents = true;
            p.Start();
            p.BeginOutputReadLine();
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

        /// <summary>
        /// Error lines are only echoed to the console; failure and success are detected from
        /// standard output alone.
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
                LogHelper.logInfo(e.Data);

                // The checks run in order, so a line containing both "failed" and progress text
                // counts as a failure.
                if (e.Data.Contains("failed") || e.Data.Contains("Error during download"))
                {
                    ShowMsgBox(Utility.LanguageString("about_upgrade_failed"));
                    isUpdating = false;
                }
                else if (e.Data.Contains("Download") && e.Data.Contains("%") && e.Data.Contains("bytes"))
                {
                    // For a line such as "[Download] 45 % of 1024 bytes", removing spaces gives
                    // "[Download]45%of1024bytes". The part after the first ']' is
                    // "45%of1024bytes", and the text before '%' gives 45.
                    string[] datas = e.Data.Replace(" ", "").Split(']');
                    var progress = datas[1].Split('%');

                    // Progress_FW belongs to the UI thread and this handler runs on a worker
                    // thread, so the value is set through the Dispatcher.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        if (Int32.Parse(progress[0]) == 100)
                        {
                            Progress_FW.Value = 99;//防止回报：[Loader:Sussunce]还在烧录重启产生异常
                        }
                        else
                        {
                            Progress_FW.Value = Int32.Parse(progress[0]);
                        }
                    }));
                }
                else if (e.Data.ToLower().Contains("download done"))
                {
                    // Set before the message box so that P_Exited, when the tool exits after a
                    // done line, does not also report failure.
                    isWaitingReconnect = true;
                    isNoti = false;
                    ShowMsgBox(Utility.LanguageString("about_upgrade_success") + Utility.LanguageString("about_restart"));
                }
            }
        }
        private void ShowMsgBox(string details)
        {
            // Callable from any thread, because the box is shown through the Dispatcher. Only OK
            // triggers either follow-up.
            Dispatcher.Invoke(new Action(() =>
            {
                MessageBoxDemo.Components.MessageBoxHelper.Ask(details, Utility.LanguageString("tips"), new Action<System.Windows.MessageBoxResult>((callback) =>
                {
                    if (callback == System.Windows.MessageBoxResult.OK)
                    {
                        // The message text decides the follow-up. Wording for a restart in several
                        // languages starts the driver executable from the base directory and shuts
                        // this application down. Any other text, such as the failure message,
                        // re-reads the versions and undoes ShowUpdateUI.
                        if (details.Contains("重启") || details.ToLower().Contains("restart") || details.ToLower().Contains("reiniciará")
                        || details.ToLower().Contains("reiniciado") || details.ToLower().Contains("перезапущено") || details.ToLower().Contains("再起動"))
                        {
                            String basePath = AppDomain.CurrentDomain.BaseDirectory;
                            Process.Start(basePath + "\\L8 Driver.exe");
                            Application.Current.Shutdown();
                        }
                        else
                        {
                            // Re-reading the versions also re-enables the upgrade buttons that
                            // ShowUpdateUI disabled, unless a version is all zeros.
                            InitMouseFwData();
                            InitDongleFwData();

                            Progress_FW.Visibility = Visibility.Hidden;
                            Lbl_Tips.Visibility = Visibility.Hidden;
                            CZNotification.Post("ENABLE", true);
                            CZNotification.Post("UPDATING", false);
                            isNoti = false;

                        }

                    }
                }), MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
            }));
        }
        private void ShowUpdateUI(string details)
        {
            // Posts UPDATING true and ENABLE false, then disables both upgrade buttons so a second
            // upgrade cannot start while one runs. The non-restart path of ShowMsgBox reverses
            // these steps.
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
            // Passes the checkbox state after the click to the auto-start setting.
            L8Driver.Common.Config.CheckAutoStartup((bool)Check_AutoStartup.IsChecked);
        }
    }
}
