/*
 * Mouse-button settings page, reached through a lazily created shared instance. Page_Loaded
 * subscribes to the UNCHECK, ENABLE and REFRESHKEY notifications and then calls LoadUI. LoadUI
 * binds the page's lists to JsonData and Config and selects the record file for the current
 * module. Each time the page becomes visible, the macro and preset combo boxes are refilled from
 * JsonData. When the page is hidden, the tab view is hidden too.
 */
using HandyControl.Controls;
using L8Driver;
using L8Max.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace L8Max
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        private static PageButton _instance;

        public static PageButton instance
        {
            get
            {
                // The instance is created on first access and reused for every later call.
                if (_instance == null) { _instance = new PageButton(); }
                return _instance;
            }
        }        

        /// <summary>
        /// Each entry is a key name and its display text, separated by one space, such as "Oem3 `".
        /// The "\\" is one escaped backslash.
        /// </summary>
        private string[] escapes = new string[] { 
                "LeftCtrl Ctrl", "RightCtrl Ctrl", 
                "LeftShift Shift", "RightShift Shift",
                "LeftAlt Alt", "RightAlt Alt",
                "LWin Win", "RWin Win",
                "Oem3 `","OemMinus -","OemPlus =",
                "Subtract -", "Add +", "Decimal .",
                "OemQuestion /","OemPeriod .","OemComma ,", "OemQuotes '",
                "Oem1 ;","Oem5 \\", "Oem6 ]", "OemOpenBrackets [",
                "Divide /","Multiply *"
        };

        private Dictionary<string, string> dic_escapes;

        private bool txtInit = true;

        public Action<bool, bool> jump_action;

        private List<string> listPredefine;

        private Button button_select;

        /// <summary>
        /// Lists the left and right variants of Alt, Ctrl and Shift, plus both Windows keys.
        /// </summary>
        private Key[] systemKeys = new Key[] { Key.LeftAlt, Key.RightAlt, Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift, Key.LWin, Key.RWin };

        // 记录已经修改的快捷键
        private int curSelectKeyTag;

        private List<Key> listSystemKey;

        private int checkedCount = 0;

        private Key selKey;

        private Macro curMacro;

        private string curMacroTitle;

        private string curMacroCode;
        /// Predefined Keys 复选框组
        private Key[] checkKeys = new Key[] { Key.LeftCtrl, Key.LeftAlt, Key.LeftShift, Key.LWin };

        public PageButton()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            CZNotification.Add("UNCHECK", obj =>
            {
                Check_Interchange.IsChecked = false;
            });

            CZNotification.Add("ENABLE", obj =>
            {
                tabview.Visibility = Visibility.Hidden;
                // The notification payload must be a boolean, or this cast throws.
                this.IsEnabled = (bool)obj;
            });

            CZNotification.Add("REFRESHKEY", obj =>
            {
                RefreshButtonTitle();
            });

            LoadUI();
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // The combo box is cleared first so that repeated visibility changes do not add
                // the same titles again.
                combo_Macros.Items.Clear();
                foreach(Macro m in JsonData.mouseMacro)
                {
                    combo_Macros.Items.Add(m.title);
                }

                combo_Preset.Items.Clear();
                foreach(var p in JsonData.mousePresetText)
                {
                    combo_Preset.Items.Add(p.title);
                }
            }
            else
            {                
                // Hiding the page also hides the tab view, so it starts hidden the next time the
                // page is shown.
                this.tabview.Visibility = Visibility.Hidden;
            }
        }

        private void LoadUI()
        {
            // The handler is detached while the bindings and the selection are set, so loading
            // does not trigger it. It is attached again at the end.
            list_record.SelectionChanged -= list_record_SelectionChanged;
            
            RefreshButtonTitle();

            list_box.DataContext = JsonData.predefinedKeys;
            this.DataContext = Config.Configs.Param;
            list_record.DataContext = JsonData.recordFiles;
            // Only the last character of a title is compared with the module number. For example,
            // module 2 matches a title ending in "2".
            var recordFile = JsonData.recordFiles.FirstOrDefault(r => r.title.Substring(r.title.Length - 1).Equals(Config.Configs.Module.module.ToString()));
            // If no title matches, the first record file is used, so recordFiles must not be
            // empty.
            recordFile = recordFile == null ? JsonData.recordFiles[0] : recordFile;
            list_record.SelectedItem = recordFile;

            // An empty string value for interchange leaves the checkbox unchecked. Any other value
            // is read as a boolean.
            if (Config.Configs.Param.interchange.ToString() == "")
            {
                Check_Interchange.IsChecked = false;
            }
            else
            {
                Check_Interchange.IsChecked = Config.Configs.Param.interchange.ToObject<bool>();
            }

            list_record.SelectionChanged += list_record_SelectionChanged;
        }
    }
}
