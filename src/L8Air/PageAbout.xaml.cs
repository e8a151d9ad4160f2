/*
 * Runs the About page of a mouse configuration app: it shows the mouse and dongle firmware
 * versions, lets the user update either firmware, and toggles auto-start. On construction it picks
 * the newest zip package for each device from folders under targetPath. An upgrade click checks
 * the device state and asks rtkCfu whether the package can be applied. After the user confirms, it
 * locks the UI through ShowUpdateUI and runs the update on a worker thread via StartOTA. rtkCfu
 * reports back through InfoCallback and ProgressCallback, which hand their work to the UI thread,
 * and the final message box either relaunches the program or restores the page.
 */
using L8Air.Common;
using L8Driver;
using L8Driver.Common;
using MessageBoxDemo.Components;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace L8Air
{
    /// <summary>
    /// PageAbout.xaml 的交互逻辑
    /// </summary>
    public partial class PageAbout : Page
    {
        /// <summary>
        /// Root folder of the firmware packages, under the application base directory; FindFilePath
        /// searches its fw and dongle subfolders.
        /// </summary>
        public static string targetPath = System.AppDomain.CurrentDomain.BaseDirectory + "\\L8AirDaltazo\\";

        /// <summary>
        /// Zip chosen by FindFilePath(true) at construction and passed both to CheckMouseUpdate and
        /// to the mouse update in StartOTA, so the check and the update act on the same package; it
        /// stays empty when no qualifying zip exists.
        /// </summary>
        private string fwFilePath = "";

        /// <summary>
        /// Zip chosen by FindFilePath(false), used the same way as fwFilePath for the dongle check
        /// and dongle update.
        /// </summary>
        private string dongleFilePath = "";

        private static PageAbout _instance;
        /// <summary>
        /// Lazily created shared page; the constructor is public as well, so other instances can be
        /// made besides this one.
        /// </summary>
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
        /// One helper serves the version query, both update checks and both updates; its callbacks
        /// are set in StartOTA.
        /// </summary>
        private windows_daltazo_cfu.RtkCfu rtkCfu = new windows_daltazo_cfu.RtkCfu();

        public PageAbout()
        {
            InitializeComponent();

            // Package paths are resolved only here, so zips added later are not seen until a new
            // page is built.
            fwFilePath = FindFilePath(true);
            dongleFilePath = FindFilePath(false);

            rtkCfu.SetDeviceType(true);
        }


        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Handlers are registered on every Load; ENABLE lets other code switch the whole page
            // on or off, as ShowUpdateUI and ShowMsgBox do.
            CZNotification.Add("ENABLE", delegate (object obj)
            {
                IsEnabled = (bool)obj;
            });

            CZNotification.Add("DEVICEREFRESH", delegate (object obj)
            {
                // The handler updates controls, so the refresh is run on the UI thread.
                Dispatcher.Invoke(delegate
                {
                    InitMouseFwData();
                    InitDongleFwData();
                });
            });

            // Progress bar and status label stay hidden until ShowUpdateUI reveals them.
            Progress_FW.Visibility = Visibility.Hidden;
            Lbl_Tips.Visibility = Visibility.Hidden;
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Refreshes only when the page becomes visible, not when it is hidden.
            if ((bool)e.NewValue)
            {
                string sDeviceName = "L8 Air 8k Daltazo";
                label_device_name.Content = Utility.LanguageString("about_device_name") + sDeviceName;
                InitMouseFwData();
                InitDongleFwData();
                Check_AutoStartup.IsChecked = L8Driver.Common.Config.isStartup;
            }
        }

        private void InitMouseFwData()
        {
            // The mouse version is stored in the shared JsonData.firmware, which
            // Btn_FwUpgrade_Click checks again later.
            L8Air.Common.JsonData.firmware = L8Air.Common.Config.CurrentDevice.mainDeviceInfo.ver;
            // For this one reported version, the revision read through rtkCfu is shown instead,
            // unless that read returns an empty string.
            if (L8Air.Common.JsonData.firmware == "0.0.32.0")
            {
                string revision = rtkCfu.GetMouseFirmwareRevision();

                if (revision.Length != 0)
                {
                    L8Air.Common.JsonData.firmware = revision;
                }
            }
            label_fw.Content = Utility.LanguageString("about_fw_ver") + L8Air.Common.JsonData.firmware;

            if (L8Air.Common.JsonData.firmware.Replace("0", "").Replace(".", "").Length == 0)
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
            L8Air.Common.Config.sDongleVer = L8Air.Common.Config.CurrentDevice.dongleDeviceInfo.ver;
            label_dongle_fw.Content = (string)Application.Current.Resources["about_dongle_fw_ver"] + L8Air.Common.Config.sDongleVer;
            // Same zero-and-dot test as InitMouseFwData, applied to the dongle version and button.
            if (L8Air.Common.Config.sDongleVer.Replace("0", "").Replace(".", "").Length == 0)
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
            string checkPathDevice = "";
            if (isMouse)
            {
                checkPathDevice = targetPath + "\\fw";
            }
            else
            {
                checkPathDevice = targetPath + "\\dongle";
            }

            // Subfolders are searched too; Directory.GetFiles throws if the folder does not exist,
            // and the constructor calls this method for both folders.
            string[] files = Directory.GetFiles(checkPathDevice, "*.zip", SearchOption.AllDirectories);
            int highestNumber = 0;
            foreach (var file in files)
            {
                string fileName = Path.GetFileNameWithoutExtension(file);
                string[] nameParts = fileName.Split('_');
                // Picks the zip whose last underscore-separated name part is the highest integer.
                // For example, pkg_3.zip and pkg_12.zip give pkg_12.zip. A non-numeric last part
                // makes int.Parse throw. On a tie the first file found is kept. Because highestNumber starts
                // at 0, a part of 0 or below is never chosen, and an empty result comes back when
                // nothing qualifies.
                if (int.Parse(nameParts[nameParts.Length - 1]) > highestNumber)
                {
                    filePath = file;
                    highestNumber = int.Parse(nameParts[nameParts.Length - 1]);
                }
            }
            return filePath;
        }

        private void Btn_FwUpgrade_Click(object sender, RoutedEventArgs e)
        {
            // The mouse must be open before any other check; the placeholder in the message
            // receives a line break.
            if (!L8Air.Common.Config.isOpenMouse)
            {
                string sLang;
                sLang = string.Format((string)Application.Current.Resources["about_fw_upgrade_unable1"], "\r\n");

                MessageBoxHelper.Info(sLang,
                    (string)Application.Current.Resources["tips"],
                    delegate (MessageBoxResult callback)
                    {
                    }, MessageBoxWindow.ButtonType.OK);
                return;
            }

            // Same all-zero test as InitMouseFwData, refusing the update when the version has no
            // nonzero digit.
            if (L8Air.Common.JsonData.firmware.Replace("0", "").Replace(".", "").Length == 0)
            {
                string sLang;
                sLang = (string)Application.Current.Resources["about_fw_upgrade_unable2"];

                MessageBoxHelper.Info(sLang,
                    (string)Application.Current.Resources["tips"],
                    delegate (MessageBoxResult callback)
                    {
                    }, MessageBoxWindow.ButtonType.OK);
                return;
            }


            bool canUpdate;
            string fileVersion;
            // fileVersion receives the version that is shown in the confirmation prompt.
            canUpdate = rtkCfu.CheckMouseUpdate(fwFilePath, L8Air.Common.JsonData.firmware, out fileVersion);

            // A false result stops here without touching the UI.
            if (!canUpdate)
            {
                string sLang;
                sLang = (string)Application.Current.Resources["about_fw_upgrade_unable3"];
                MessageBoxHelper.Info(sLang,
                    (string)Application.Current.Resources["tips"],
                    delegate (MessageBoxResult callback)
                    {
                    }, MessageBoxWindow.ButtonType.OK);
                return;
            }


            MessageBoxHelper.Ask(
                string.Format((string)Application.Current.Resources["about_fw_upgrade_confirm"], fileVersion),
                (string)Application.Current.Resources["tips"],
                delegate (MessageBoxResult callback)
                {
                    // Only OK starts the update; ShowUpdateUI runs before StartOTA so both buttons
                    // and the page are disabled while the update runs.
                    if (callback == MessageBoxResult.OK)
                    {
                        ShowUpdateUI(string.Format((string)Application.Current.Resources["about_fw_updating"], "\r\n"));
                        StartOTA(true);
                    }
                }, MessageBoxWindow.ButtonType.OKCancel);
        }

        private void Btn_DongleUpgrade_Click(object sender, RoutedEventArgs e)
        {
            bool canUpdate;
            string fileVersion;
            // Unlike the mouse path, no open-device or zero-version check runs first; a zero
            // dongle version only disables the button in InitDongleFwData.
            canUpdate = rtkCfu.CheckDongleUpdate(dongleFilePath, L8Air.Common.Config.sDongleVer, out fileVersion);

            if (!canUpdate)
            {
                MessageBoxHelper.Info(
                    Utility.LanguageString("about_fw_upgrade_unable3"),
                    Utility.LanguageString("tips"),
                    (MessageBoxResult callback) =>
                    {
                    }, MessageBoxWindow.ButtonType.OK);
                return;
            }

            MessageBoxHelper.Ask(
                string.Format((string)Application.Current.Resources["about_dongle_fw_upgrade_confirm"], fileVersion),
                (string)Application.Current.Resources["tips"],
                delegate (MessageBoxResult callback)
                {
                    if (callback == MessageBoxResult.OK)
                    {
                        ShowUpdateUI(string.Format((string)Application.Current.Resources["about_dongle_fw_updating"], "\r\n"));
                        StartOTA(false);
                    }
                }, MessageBoxWindow.ButtonType.OKCancel);
        }

        private void StartOTA(bool isMouse = true)
        {
            LogHelper.logInfo("StartOTA");
            // The bar is reset and the callbacks hooked before the worker starts, so the first
            // reports reach this page.
            Progress_FW.Value = 0;

            rtkCfu.InfoCallback = InfoCallback;
            rtkCfu.ProgressCallback = ProgressCallback;
            if (isMouse)
            {
                // The task is not awaited; the outcome is learned only through InfoCallback. The
                // second argument of Update8762GDevice is false for the mouse and true for the
                // dongle.
                Task.Run(delegate
                {
                    //升级鼠标固件
                    rtkCfu.Update8762GDevice(fwFilePath, false);
                });
            }
            else
            {
                Task.Run(delegate
                {
                    //升级Dongle固件
                    rtkCfu.Update8762GDevice(dongleFilePath, true);
                });
            }
        }

        /// <summary>
        /// Maps rtkCfu's text messages to outcomes by lower-cased matching, testing the exact find
        /// no device text first and then substrings in order. Messages matching none of them are
        /// only logged. Every matched case ends in ShowMsgBox, which decides between restart and
        /// restore.
        /// </summary>
        private void InfoCallback(int state, string info)
        {
            LogHelper.logInfo(info);
            Dispatcher.Invoke(delegate
            {
                if (info.ToLower() == "find no device")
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
                    // The status label shows success, and the prompt text appends the restart
                    // phrase that ShowMsgBox looks for to relaunch.
                    Lbl_Tips.Content = Utility.LanguageString("about_upgrade_success");

                    ShowMsgBox(Utility.LanguageString("about_upgrade_success") + Utility.LanguageString("about_restart"));
                }
            });
        }

        private delegate void DelegateProgress(int percent);
        /// <summary>
        /// index and status are ignored; only the percentage is logged and shown.
        /// </summary>
        private void ProgressCallback(int index, int progress, uint status)
        {
            LogHelper.logInfo($"progress: {progress}");
            UpdateProgress(progress);
        }

        private void UpdateProgress(int percent)
        {
            // Out-of-range values, for example -1 or 150, reset the bar to 0 rather than being
            // clamped to the nearest end.
            if (percent < 0 || percent > 100)
            {
                percent = 0;
            }
            Dispatcher.Invoke(delegate
            {
                Progress_FW.Value = percent;
            });
        }

        private void ShowMsgBox(string details)
        {
            MessageBoxHelper.Ask(details,
                Utility.LanguageString("tips"),
                (MessageBoxResult callback) =>
                {
                    if (callback == MessageBoxResult.OK)
                    {
                        // The branch is chosen by text: a message containing any of these restart
                        // words relaunches the program, so each language's success text must keep
                        // one of them; any other message restores the page.
                        if (details.Contains("重启") || details.ToLower().Contains("restart") || details.ToLower().Contains("reiniciará") ||
                            details.ToLower().Contains("reiniciado") || details.ToLower().Contains("перезапущено") || details.ToLower().Contains("再起動"))
                        {
                            Assembly asm = Assembly.GetEntryAssembly();
                            // The executable is resolved against the program's own folder, not
                            // the current working directory.
                            string path = Path.GetDirectoryName(asm.Location);
                            // The new process is started before this one shuts down.
                            Process.Start(path + "\\L8 Driver.exe");
                            Application.Current.Shutdown();
                        }
                        else
                        {
                            // Both upgrade buttons are restored from the device's versions, as
                            // when the page is shown.
                            InitMouseFwData();
                            InitDongleFwData();
                            // Hides the update UI and posts ENABLE true and UPDATING false,
                            // undoing what ShowUpdateUI set.
                            Progress_FW.Visibility = Visibility.Hidden;
                            Lbl_Tips.Visibility = Visibility.Hidden;
                            CZNotification.Post("ENABLE", true);
                            CZNotification.Post("UPDATING", false);
                        }
                    }
                }, MessageBoxWindow.ButtonType.OK);
        }

        private void ShowUpdateUI(string details)
        {
            // ENABLE false disables this page through the handler set in Page_Loaded, and the
            // buttons are also disabled directly; only the non-restart branch of ShowMsgBox undoes
            // this.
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
            // IsChecked.Value expects the checkbox to hold true or false; a null state would
            // throw.
            L8Driver.Common.Config.CheckAutoStartup(Check_AutoStartup.IsChecked.Value);
        }
    }
}
