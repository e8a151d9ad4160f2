using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace L8Driver
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public class App : System.Windows.Application
    {
        private const string TitleName = "L8 Driver";
        Mutex mutex;
        private static NotifyIcon trayIcon = null;
        public const int WM_PROCESSISRUNNING = 0x0465;
        public static bool toTray = false;
        Process process;
        private bool _contentLoaded;
        private string QuickName = "L8 Driver.exe";
        void ApplicationStartup(object sender, StartupEventArgs e)
        {
            for (int i = 0; i < e.Args.Length; i++) {
                if (e.Args[i] == "-minimize") {
                    toTray = true;
                }
            }
            mutex = new Mutex(true, TitleName, out bool createdNew);
            ChangeLanguage();
            if (!createdNew)
            {
                process = Process.GetCurrentProcess();
                Process[] arrayProcess = Process.GetProcessesByName(process.ProcessName);
                for (int i = 0; i < arrayProcess.Length; i++)
                {
                    if (arrayProcess[i].Id != process.Id)
                    {
                        HandleRunningInstance(arrayProcess[i]);
                    }
                }
                Environment.Exit(-1);
            }
            else
            {
                AddTrayIcon();
            }
            AutoStartup();
        }
        void ApplicationExit(object sender, ExitEventArgs e)
        {
            RemoveTrayIcon();
        }
        #region minimized
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [System.Runtime.InteropServices.DllImport("User32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int GetWindowThreadProcessId(IntPtr hwnd, out int ID);

        public static void HandleRunningInstance(Process process)
        {
            IntPtr hWnd = process.MainWindowHandle;
            if (hWnd == IntPtr.Zero)
            {
                hWnd = FindWindow(null, TitleName);
                int id = -1;
                GetWindowThreadProcessId(hWnd, out id);
                if (id == process.Id)
                {
                    SendMessage(hWnd, WM_PROCESSISRUNNING, 0, 0);
                }
            }
            else
            {
                SendMessage(hWnd, WM_PROCESSISRUNNING, 0, 0);
            }
        }

        //MainWindow is the application main window (you can show and hide it as you need)
        public static void AddTrayIcon()
        {
            if (trayIcon != null)
                RemoveTrayIcon();
            trayIcon = new System.Windows.Forms.NotifyIcon();
            // trayIcon 是开启是否托盘的全局的一个变量 来判断如果托盘没有开启需要重新给他赋值，表示已经打开托盘
            trayIcon.Icon = new System.Drawing.Icon(AppDomain.CurrentDomain.BaseDirectory + "\\Image\\icon.ico");
            trayIcon.Text = TitleName;
            trayIcon.Visible = true;
            // 双击打开窗口  
            trayIcon.DoubleClick += (s, args) =>
            {
                Current.MainWindow.Show();
                Current.MainWindow.WindowState = WindowState.Normal;
            };


            // 右键单击进行的菜单选择，比如退出选项
            System.Windows.Forms.ContextMenu contextMenu = new System.Windows.Forms.ContextMenu();

            var exitItem = new System.Windows.Forms.MenuItem();
            exitItem.Text = Utility.LanguageString("button_exit");
            exitItem.Click += (s, args) =>
            {
                Current.Shutdown();
            };

            System.Windows.Forms.MenuItem subItem = new System.Windows.Forms.MenuItem();
            subItem.Text = TitleName;
            subItem.Click += (s, args) => {
                Current.MainWindow.Show();
                Current.MainWindow.WindowState = WindowState.Normal;
            };
            contextMenu.MenuItems.Add(subItem);
            contextMenu.MenuItems.Add("-");
            contextMenu.MenuItems.Add(exitItem);
            trayIcon.ContextMenu = contextMenu;
        }

        public static void RemoveTrayIcon()
        {
            if(trayIcon != null)
            {
                trayIcon.Visible = false;
                trayIcon.Dispose();
                trayIcon = null;
            }
        }
        #endregion
        /// <summary>
        /// 切换语言
        /// </summary>
        private void ChangeLanguage()
        {
            string language = "zh-cn";
            //语言设置读取
            string filePath = AppDomain.CurrentDomain.BaseDirectory + "\\systemsetting.ini";
            string str = File.ReadAllText(filePath).ToLower();
            string[] strs = str.Replace("\r", "").Split('\n');
            string languageKey = "language=";
            foreach (var item in strs)
            {
                if (item.Contains(languageKey))
                {
                    language = item.Replace(languageKey, "");
                    break;
                }
            }
            L8Driver.Common.Config.language = language;
            string requestedCulture = @"pack://application:,,,/L8 Driver;component/Languages/" + language + ".xaml";
            var languageDictionaries = new List<ResourceDictionary>();
            foreach (ResourceDictionary item in System.Windows.Application.Current.Resources.MergedDictionaries)
            {
                if (item.Source.ToString().Contains("en-us") || item.Source.ToString().Contains("zh-cn") || item.Source.ToString().Contains("es")
                    || item.Source.ToString().Contains("pt") || item.Source.ToString().Contains("ru") || item.Source.ToString().Contains("jp"))
                {
                    languageDictionaries.Add(item);
                }
            }
            Common.Config.resourceDictionary = languageDictionaries.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
            if (Common.Config.resourceDictionary != null)
            {
                System.Windows.Application.Current.Resources.MergedDictionaries.Remove(Common.Config.resourceDictionary);
                System.Windows.Application.Current.Resources.MergedDictionaries.Add(Common.Config.resourceDictionary);
            }
        }

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            #pragma warning disable 436
            this.Startup += new System.Windows.StartupEventHandler(this.ApplicationStartup);
            this.Exit += new System.Windows.ExitEventHandler(this.ApplicationExit);
            this.StartupUri = new System.Uri("L8Driver/DeviceListWindow.xaml", System.UriKind.Relative);
            System.Uri resourceLocater = new System.Uri("/L8 Driver;component/app.xaml", System.UriKind.Relative);
            #pragma warning restore 436
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            L8Driver.App app = new L8Driver.App();
            app.InitializeComponent();
            app.Run();
        }
        void AutoStartup()
        {
            L8Driver.Common.Config.isStartup = false;
            string filePath = AppDomain.CurrentDomain.BaseDirectory + "\\systemsetting.ini";
            string str = File.ReadAllText(filePath).ToLower();
            string startupKey = "startup=";
            if (str.Contains(startupKey))
            {
                int index = str.IndexOf(startupKey);
                L8Driver.Common.Config.isStartup = str.Substring(index + startupKey.Length, 1) == "1";
                SetMeAutoStart(L8Driver.Common.Config.isStartup);
            }
        }
        string sysStartPath { get { return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup); } }
        string appAllPath
        {
            get { return System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName; }
        }
        string desktopPath { get { return System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory); } }
        public void SetMeAutoStart(bool onOff = true)
        {
            if (onOff)
            {//设置开机自启动
                //快捷方式的目录 
                System.Collections.Generic.List<string> shortcuts = GetQuickFromFolder(sysStartPath, appAllPath);
                if (shortcuts.Count >= 2)
                {//如果不止一个,就要修复一下
                    //修复
                    for (int i = 1; i < shortcuts.Count; i++)
                    {
                        DeleteFile(shortcuts[i]);
                    }

                }
                else if (shortcuts.Count < 1)
                {//如果一个也没有
                    CreateShortcut(sysStartPath, QuickName, appAllPath, QuickName);
                    //创建
                }
            }
            else
            {//取消，则删除快捷方式
                System.Collections.Generic.List<string> shortcuts = GetQuickFromFolder(sysStartPath, appAllPath);
                if (shortcuts.Count > 0)
                {
                    for (int i = 0; i < shortcuts.Count; i++)
                    {
                        DeleteFile(shortcuts[i]);
                    }
                }
            }
        }

        /// <summary>
        /// 创建快捷方式
        /// </summary>
        /// <param name="directory">快捷方式的目录</param>
        /// <param name="shortcutName">快捷方式的名称</param>
        /// <param name="targetPath">快捷方式的目标对象的全路径</param>
        /// <param name="description">快捷方式的描述</param>
        /// <param name="iconLocation">快捷方式的图标路径(格式必须为：exe文件或dll文件或ico文件的路径, 图标索引)</param>
        /// <returns></returns>
        bool CreateShortcut(string directory, string shortcutName, string targetPath, string description = null, string iconLocation = null)
        {
            try
            {
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                string shortcutPath = Path.Combine(directory, string.Format("{0}.lnk", shortcutName));
                IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutPath);//创建快捷方式对象
                shortcut.TargetPath = targetPath;//指定目标路径
                shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);//设置起始位置
                shortcut.WindowStyle = 1;//设置窗口样式
                shortcut.Description = description;//设置备注
                shortcut.IconLocation = string.IsNullOrWhiteSpace(iconLocation) ? targetPath : iconLocation;//设置图标路径
                shortcut.Save();//保存快捷方式
                return true;
            }
            catch (Exception)
            {
            }

            return false;

        }
        //查看某文件夹里面指定指向的快捷方式
        private System.Collections.Generic.List<string> GetQuickFromFolder(string directory, string targetPath)
        {
            System.Collections.Generic.List<string> shortcuts = new System.Collections.Generic.List<string>();
            shortcuts.Clear();
            string quickTargetPath = null;
            string[] quicks = System.IO.Directory.GetFiles(directory, "*.lnk");
            if ((quicks == null) || (quicks.Length < 1))
            {
                return shortcuts;
            }

            for (int i = 0; i < quicks.Length; i++)
            {
                quickTargetPath = this.GetAppPathFromQuick(quicks[i]);
                if (quickTargetPath == targetPath)
                {
                    shortcuts.Add(quicks[i]);
                }
            }
            return shortcuts;
        }
        //通过快捷方式的存放路径来读取快捷方式的目标路径(如果没有找到就返回"")
        private string GetAppPathFromQuick(string shortcutPath)
        {
            if (File.Exists(shortcutPath))
            {
                IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutPath);
                return shortcut.TargetPath;
            }
            else
                return "";
        }

        //最高机制 如果项目是文件夹类型的，直接删除文件夹，如果是文件模式的，直接删除。
        private void DeleteFile(string path)
        {
            System.IO.FileAttributes attributes = System.IO.File.GetAttributes(path);
            if (attributes == System.IO.FileAttributes.Directory)
            {
                System.IO.Directory.Delete(path, true);
            }
            else
            {
                System.IO.File.Delete(path);
            }
        }
    }

}
