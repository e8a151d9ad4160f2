/*
 * Builds the button settings page as one shared instance that is created on first use. When the
 * page loads, it registers handlers with CZNotification: "UNCHECK" clears the interchange box,
 * "ENABLE" sets whether the page is enabled, and "REFRESHKEY" redraws the button titles. It then
 * binds its lists and settings in LoadUI. Each time the page is shown, the macro and preset combo
 * boxes are refilled from JsonData. When it is hidden, the unable label is collapsed and the tab
 * view is hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using L7DorriRix.Common;
using L8Driver;
using System.Windows.Input;

namespace L7DorriRix
{
    public partial class PageButton : Page
    {
        private static PageButton _instance;

        public Action<bool, bool> jump_action;

        Button button_select; 

        /// <summary>
        /// Creates the page on the first read and returns that same object on every later read.
        /// </summary>
        static public PageButton instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PageButton();
                }
                return _instance;
            }
        }




        /// <summary>
        /// Each entry holds a key name and its display label, separated by one space, such as
        /// "OemMinus -".
        /// </summary>
        string[] escapes = new string[] { "LeftCtrl Ctrl", "RightCtrl Ctrl", "LeftShift Shift", "RightShift Shift","LeftAlt Alt","RightAlt Alt",
            "LWin Win","RWin Win","Oem3 `", "OemMinus -", "OemPlus =", "Subtract -", "Add +",
            "Decimal .", "OemQuestion /", "OemPeriod .", "OemComma ,", "OemQuotes '", "Oem1 ;",
            "Oem5 \\", "Oem6 ]","OemOpenBrackets [","Divide /","Multiply *"};
        Dictionary<string, string> dic_escapes;
        List<string> listPredefine = new List<string>();
        int curSelectKeyTag = 0;

        bool txtInit = true;
        List<Key> listSystemKey = new List<Key>();

        Key[] systemKeys = new Key[]
        {
            Key.LeftAlt, Key.RightAlt, Key.LeftCtrl, Key.RightCtrl,
            Key.LeftShift, Key.RightShift, Key.LWin, Key.RWin
        };
         
        int checkedCount = 0;
        Key[] checkKeys = new Key[] { Key.LeftCtrl, Key.LeftAlt, Key.LeftShift, Key.LWin };
        Key selKey;

        public PageButton()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            CZNotification.Add("UNCHECK", (obj) =>
            {
                Check_Interchange.IsChecked = false;
            });
            // The payload must be a bool, because the cast throws on anything else.
            CZNotification.Add("ENABLE", (obj) =>
            {
                lblUnable.Visibility = Visibility.Collapsed;
                tabview.Visibility = Visibility.Hidden;
                this.IsEnabled = (bool)obj;
            });
            CZNotification.Add("REFRESHKEY", (obj) =>
            {
                RefreshButtonTitle();
            });
            LoadUI();
        }

        Macro curMacro;
        string curMacroTitle;
        string curMacroCode;

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clearing each combo box before filling it stops the titles from stacking up across
            // repeated shows.
            if ((bool)e.NewValue)
            {
                //导入宏
                combo_Macros.Items.Clear();
                foreach (var m in JsonData.mouseMacro)
                {
                    combo_Macros.Items.Add(m.title);
                }

                combo_Preset.Items.Clear();
                foreach (var p in JsonData.mousePresetText)
                {
                    combo_Preset.Items.Add(p.title);
                }

            }
            else
            {
                lblUnable.Visibility = Visibility.Collapsed;
                tabview.Visibility = Visibility.Hidden;
            }
        }

        private void LoadUI()
        {
            list_record.SelectionChanged -= list_record_SelectionChanged;

            RefreshButtonTitle();

            //加载预定义
            list_box.DataContext = JsonData.predefinedKeys;

            this.DataContext = Config.Configs.Param;
            list_record.DataContext = JsonData.recordFiles;
            // Matches the last character of each title against the module number. For example,
            // module 2 picks a title ending in "2". Each title needs at least one character for
            // Substring to work.
            RecordFiles rf = JsonData.recordFiles.FirstOrDefault(r => {
                return r.title.Substring(r.title.Length - 1).Equals(Config.Configs.Module.module.ToString());
            });
            // With no match, the first record is used, so recordFiles must not be empty.
            rf = rf == null ? JsonData.recordFiles[0] : rf;
            list_record.SelectedItem = rf;

            // An empty stored value counts as unchecked. Setting IsChecked raises no Click, so
            // CheckBoxChange_Click does not swap the buttons here.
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
