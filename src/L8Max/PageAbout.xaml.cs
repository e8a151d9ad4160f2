/*
 * Runs the About page: it shows the device name, the mouse and dongle firmware versions and an
 * auto-startup toggle, and it offers firmware upgrades. The upgrade packages are chosen once, at
 * construction, as the highest-versioned zip in the fw and dongle folders under targetPath. An
 * upgrade click checks the device version against its package through rtkCfu, asks the user to
 * confirm, switches the page into update mode with ShowUpdateUI and runs the update on a
 * background task. rtkCfu reports back through InfoCallback and ProgressCallback, which hand their
 * UI work to the page's dispatcher. The closing message box then either relaunches the driver or
 * restores the page, and the ENABLE, UPDATING and DEVICEREFRESH notifications keep other listeners
 * in step.
 */
using L8Driver;
using L8Driver.Common;
using MessageBoxDemo.Components;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using windows_daltazo_cfu;

namespace L8Max
{
    /// <summary>
    /// PageAbout.xaml 的交互逻辑
    /// </summary>
    public partial class PageAbout : Page
    {
        #region 静态实例
        /// <summary>
        /// Backing field for the lazily created shared page; the constructor is public, so other
        /// instances can still be made directly.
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
        #endregion


        /// <summary>
        /// Root folder whose fw and dongle subfolders FindFilePath scans for upgrade packages.
        /// </summary>
        public static string targetPath = AppDomain.CurrentDomain.BaseDirectory + "\\L8MaxDaltazo\\";
        /// <summary>
        /// Both package paths are set only in the constructor and stay empty when no zip name
        /// carries a version, so packages added later are seen only by a new instance.
        /// </summary>
        string fwFilePath = "";
        string dongleFilePath = "";

        private RtkCfu rtkCfu = new RtkCfu();
        public PageAbout()
        {
            InitializeComponent();

            fwFilePath = FindFilePath();
            dongleFilePath = FindFilePath(false);
            rtkCfu.SetDeviceType(false);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

            // The handler sets this page's IsEnabled from the posted bool, so whatever posts
            // ENABLE enables or disables the page.
            CZNotification.Add("ENABLE", (obj) =>
            {
                this.IsEnabled = (bool)obj;
            });


            CZNotification.Add("DEVICEREFRESH", (obj) =>
            {
                // The refresh runs through the dispatcher so the labels and buttons are touched on
                // the UI thread, whatever thread posts DEVICEREFRESH.
                this.Dispatcher.Invoke(() =>
                {
                    InitMouseFwData();
                    InitDongleFwData();
                });
            });


            // The progress bar and tip stay hidden until ShowUpdateUI makes them visible for an
            // update.
            Progress_FW.Visibility = Visibility.Collapsed;
            Lbl_Tips.Visibility = Visibility.Collapsed;
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            
            // Versions are read again each time the page becomes visible, so the labels and button
            // states follow the current device.
            if ((bool)e.NewValue == true)
            {
                string deviceName = "L8 Max 8k Daltazo";
                label_device_name.Content = Utility.LanguageString("about_device_name")+ deviceName;

                InitMouseFwData();
                InitDongleFwData();
                Check_AutoStartup.IsChecked = Config.isStartup;
            }

        }

        private void InitMouseFwData()
        {
            L8Max.Common.JsonData.firmware = L8Max.Common.Config.CurrentDevice.mainDeviceInfo.ver;

            // When the stored version equals this exact value, the version is read again through
            // rtkCfu; the new reading replaces it only if it is non-empty.
            if (L8Max.Common.JsonData.firmware == "0.0.32.0")
            {
                string firmwareVer = rtkCfu.GetMouseFirmwareRevision();
                if (firmwareVer.Length > 0)
                {
                    L8Max.Common.JsonData.firmware = firmwareVer;
                }
            }

            label_fw.Content = Utility.LanguageString("about_fw_ver")+L8Max.Common.JsonData.firmware;
            if (L8Max.Common.JsonData.firmware.Replace("0", "").Replace(".", "").Length == 0)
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
            // The dongle version is kept in Config.sDongleVer because Btn_DongleUpgrade_Click
            // later passes it to CheckDongleUpdate; the zero-only rule that follows is the same as
            // for the mouse.
            L8Max.Common.Config.sDongleVer = L8Max.Common.Config.CurrentDevice.dongleDeviceInfo.ver;

            label_dongle_fw.Content = (string)Application.Current.Resources["about_dongle_fw_ver"] + L8Max.Common.Config.sDongleVer;
            if (L8Max.Common.Config.sDongleVer.Replace("0", "").Replace(".", "").Length == 0)
            {
                Btn_DongleUpgrade.IsEnabled = false;
            }
            else
            {
                Btn_DongleUpgrade.IsEnabled = true;
            }
        }

        private string FindFilePath(bool isMouse = true)
        {
            string filePath = "";

            string updatePath = "";
            if (isMouse)
            {
                updatePath = targetPath + "\\fw";
            }
            else
            {
                updatePath = targetPath + "\\dongle";
            }

            string[] filePaths = Directory.GetFiles(updatePath, "*.zip", SearchOption.AllDirectories);

            Dictionary<string, Version> fileVersions = new Dictionary<string, Version>();
            string pattern = @"V(\d+\.\d+\.\d+\.\d+)"; // 匹配 V1.0.0.3 这样的版本号

            foreach (string zipPath in filePaths)
            {
                string fileName = System.IO.Path.GetFileName(zipPath);
                Match match = Regex.Match(fileName, pattern);

                if (match.Success)
                {
                    string versionString = match.Groups[1].Value;
                    Version version = new Version(versionString);
                    fileVersions[zipPath] = version;
                }
            }

            if (fileVersions.Count > 0)
            {
                // Sorting Version values compares numerically, not as text, which is why the
                // version is parsed rather than sorted as a string.
                filePath = fileVersions.OrderByDescending(v => v.Value).First().Key;
            }

            return filePath;
        }

        private void Btn_FwUpgrade_Click(object sender, RoutedEventArgs e)
        {

            // A mouse upgrade is refused while Config.isOpenMouse is false, and likewise for a
            // zero-only version, before any package check runs.
            if (L8Max.Common.Config.isOpenMouse == false)
            {
                MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["about_fw_upgrade_unable1"],"\r\n"), (string)Application.Current.Resources["tips"], (callback)=> { }, MessageBoxWindow.ButtonType.OK);

                return;
            }

            if (L8Max.Common.JsonData.firmware.Replace("0", "").Replace(".", "").Length == 0)
            {
                MessageBoxHelper.Info((string)Application.Current.Resources["about_fw_upgrade_unable2"], (string)Application.Current.Resources["tips"], (callback) => { }, MessageBoxWindow.ButtonType.OK);
                return ;
            }
            bool result;
            string latestVersion;
            // CheckMouseUpdate fills latestVersion from the package; IsUpgradeNeeded is consulted
            // only when it returns true, so both must agree before the user is asked.
            result = rtkCfu.CheckMouseUpdate(fwFilePath, L8Max.Common.JsonData.firmware, out latestVersion);
            if(result == true)
            {
                result = IsUpgradeNeeded(L8Max.Common.JsonData.firmware , latestVersion);
            }

            if (result == false)
            {
                MessageBoxHelper.Info((string)Application.Current.Resources["about_fw_upgrade_unable3"], (string)Application.Current.Resources["tips"], (callback) => { }, MessageBoxWindow.ButtonType.OK);
            }
            else
            {
                // Nothing changes unless the user answers OK; the update UI is shown before the
                // task starts, so the buttons are disabled while it runs.
                MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["about_fw_upgrade_confirm"], latestVersion), (string)Application.Current.Resources["tips"], (callback) =>
                {
                    if (callback == MessageBoxResult.OK)
                    {
                        ShowUpdateUI(string.Format((string)Application.Current.Resources["about_fw_updating"],"\r\n"));
                        StartOTA();
                    }
                }, MessageBoxWindow.ButtonType.OKCancel);
            }
        }

        private void Btn_DongleUpgrade_Click(object sender, RoutedEventArgs e)
        {
            bool result;
            string latestVersion;
            // The dongle path has neither the open-device check nor IsUpgradeNeeded and relies on
            // CheckDongleUpdate alone.
            result = rtkCfu.CheckDongleUpdate(dongleFilePath, L8Max.Common.Config.sDongleVer, out latestVersion);
            if (result == false)
            {
                MessageBoxHelper.Info(Utility.LanguageString("about_fw_upgrade_unable3"), Utility.LanguageString("tips"), (callback) => { }, MessageBoxWindow.ButtonType.OK);
            }
            else
            {
                MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["about_dongle_fw_upgrade_confirm"], latestVersion), (string)Application.Current.Resources["tips"], (callback) =>
                {
                    if (callback == MessageBoxResult.OK)
                    {
                        ShowUpdateUI(string.Format((string)Application.Current.Resources["about_dongle_fw_updating"],"\r\n"));
                        StartOTA(false);
                    }
                }, MessageBoxWindow.ButtonType.OKCancel);
            }
        }
        bool IsUpgradeNeeded(string deviceVersion, string latestVersion, string minUpgradeVersion= "0.0.33.0")
        {

            Version device = new Version(deviceVersion);
            Version latest = new Version(latestVersion);
            Version minUpgrade = new Version(minUpgradeVersion);

            bool result = false;

            if (device < minUpgrade && latest < minUpgrade)
            {
                if (device < latest)
                {
                    result = true;
                }
            }

            if (device >= minUpgrade && latest >= minUpgrade)
            {
                if (device < latest)
                {
                    result = true;
                }
            }

            return result;
        }


       private void StartOTA(bool isMouse = true)
        {
            LogHelper.logInfo("StartOTA");
            Progress_FW.Value = 0;
            // The callbacks are attached before the task starts, so no report from the update can
            // arrive unhandled.
            rtkCfu.InfoCallback = InfoCallback;
            rtkCfu.ProgressCallback = ProgressCallback;

            if (isMouse)
            {
                // The task is not awaited; the outcome reaches the page only through InfoCallback
                // and ProgressCallback. The mouse passes false and the dongle passes true as the
                // second argument.
                Task.Run(() => { rtkCfu.Update8762GDevice(fwFilePath,false); });
            }
            else
            {

                Task.Run(() => { rtkCfu.Update8762GDevice(dongleFilePath,true); });
            }
        }

        /// <summary>
        /// Maps rtkCfu's info text, compared in lower case, to a localized message box. The failure
        /// tests come before "update done", and the first match decides.
        /// </summary>
        private void InfoCallback(int state,string info)
        {
            LogHelper.logInfo(info);
            this.Dispatcher.Invoke(() =>
            {
                if (info.ToLower() == @"find no device")
                {
                    ShowMsgBox(Utility.LanguageString("about_no_device"));
                }
                else if (info.ToLower().Contains("no need"))
                {
                    ShowMsgBox(Utility.LanguageString("about_fw_upgrade_unable3"));
                }
                else if (info.ToLower().Contains("update fail"))
                {
                    ShowMsgBox(Utility.LanguageString("about_upgrade_failed"));
                }
                else if (info.ToLower().Contains("update error"))
                {
                    ShowMsgBox(Utility.LanguageString("about_upgrade_failed"));
                }
                else if (info.ToLower().Contains("update done"))
                {
                    // Only the success text gets about_restart appended; ShowMsgBox looks for that
                    // restart word to choose between relaunching and restoring the page.
                    Lbl_Tips.Content = Utility.LanguageString("about_upgrade_success");
                    ShowMsgBox(Utility.LanguageString("about_upgrade_success") + Utility.LanguageString("about_restart"));
                }
            });
        }


        private void ProgressCallback(int index, int progress, uint status)
        {
            LogHelper.logInfo(string.Format("progress: {0}", progress));
            // Only progress is used; it passes to UpdateProgress, which does the dispatching.
            UpdateProgress(progress);
        }

        private delegate void DelegateProgress(int percent);
        private void UpdateProgress(int percent)
        {
            // Values outside 0–100 reset the bar to 0 rather than being clamped, so 150 shows as
            // 0.
            if (percent < 0 || percent > 100)
            {
                percent = 0;
            }
            // WPF controls may only be changed on their UI thread, so the value is set through the
            // dispatcher.
            this.Dispatcher.Invoke(() =>
            {
                Progress_FW.Value = percent;
            });
        }

        /// <summary>
        /// Every update outcome with a message ends here, and the follow-up runs only when the user
        /// presses OK.
        /// </summary>
        private void ShowMsgBox(string details)
        {
            MessageBoxHelper.Ask(details, Utility.LanguageString("tips"), (callback) =>
            {
                if (callback == MessageBoxResult.OK)
                {
                    // Only the success message has about_restart appended, so finding the restart
                    // word in any supported language tells success from failure. On success the
                    // driver is relaunched from the program's own folder and this instance shuts
                    // down.
                    if (details.Contains("重启") || 
                    details.ToLower().Contains("restart")||
                    details.ToLower().Contains("reiniciará")||
                    details.ToLower().Contains("reiniciado")||
                    details.ToLower().Contains("перезапущено")||
                    details.ToLower().Contains("再起動"))
                    {

                        // The relaunch path is built from the entry assembly's folder, so it works
                        // wherever the driver is installed.
                        string programFolder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
                        Process.Start(programFolder + "\\L8 Driver.exe");
                        System.Windows.Application.Current.Shutdown();
                    }
                    else
                    {
                        // Undoes ShowUpdateUI, restoring both upgrade buttons from the device's
                        // versions, and posts the opposite notifications so other pages become
                        // usable again.
                        InitMouseFwData();
                        InitDongleFwData();
                        Progress_FW.Visibility = Visibility.Collapsed;
                        Lbl_Tips.Visibility = Visibility.Collapsed;
                        CZNotification.Post("ENABLE",true);
                        CZNotification.Post("UPDATING",false);

                    }



                }
            }, MessageBoxWindow.ButtonType.OK);
        }

        /// <summary>
        /// Enters update mode: it posts UPDATING true and ENABLE false to the listeners, disables
        /// both upgrade buttons and shows the progress bar with the given tip. ShowMsgBox's failure
        /// branch undoes each of these steps.
        /// </summary>
        private void ShowUpdateUI(string details)
        {
            CZNotification.Post("UPDATING",true);
            CZNotification.Post("ENABLE", false);
            Btn_FwUpgrade.IsEnabled = false;
            Btn_DongleUpgrade.IsEnabled = false;
            Progress_FW.Visibility = Visibility.Visible;
            Lbl_Tips.Visibility = Visibility.Visible;
            Lbl_Tips.Content = details;
        }

        private void Check_AutoStartup_Click(object sender, RoutedEventArgs e)
        {
            // Passes the checkbox state to Config.CheckAutoStartup; the box is filled from
            // Config.isStartup each time the page becomes visible.
            Config.CheckAutoStartup(Check_AutoStartup.IsChecked.Value);
        }
    }
}
