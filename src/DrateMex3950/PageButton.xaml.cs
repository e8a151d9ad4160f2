/*
 * Sets up the WPF page for button and key settings, shared through one lazily created instance. On
 * load it subscribes to three named notifications, then runs LoadUI to bind its lists to JsonData
 * and the page to the config parameters. LoadUI also selects the record file that matches the
 * current module. Each time the page becomes visible it refills the macro and preset combo boxes.
 * When the page is hidden it collapses the unable label and hides the tab view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using L8Driver;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DrateMex3950.Common;

namespace DrateMex3950
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        /// <summary>
        /// Each entry holds a key name, one space, then a shorter display text, so "OemPlus ="
        /// pairs OemPlus with "=".
        /// </summary>
        private readonly string[] escapes = { "LeftCtrl Ctrl", "RightCtrl Ctrl", "LeftShift Shift", "RightShift Shift",
                                             "LeftAlt Alt", "RightAlt Alt", "LWin Win", "RWin Win", "Oem3 `", "OemMinus -", "OemPlus =",
                                             "Subtract -", "Add +", "Decimal .", "OemQuestion /", "OemPeriod .", "OemComma ,", "OemQuotes '", "Oem1 ;",
                                             "Oem5 \\", "Oem6 ]", "OemOpenBrackets [", "Divide /", "Multiply *" };
        
        private static PageButton _instance = null;
        /// <summary>
        /// The page is built on the first read of this property and the same object is returned
        /// afterwards.
        /// </summary>
        public static PageButton instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new PageButton();
                }
                return _instance;
            }
        }

        public Action<bool,bool> jump_action;

        private Button button_select;
        private bool txtInit = true;
        private Dictionary<string, string> dic_escapes = null;

        private List<string> listPredefine = null;
        private int curSelectKeyTag = 0;
        private List<System.Windows.Input.Key> listSystemKey = null;
        private Key[] systemKeys = new Key[] { Key.LeftAlt, Key.RightAlt, Key.LeftCtrl, Key.RightCtrl,Key.LeftShift,Key.RightShift,Key.LWin,Key.RWin};
        private Key[] checkKeys = new Key[] { Key.LeftCtrl, Key.LeftAlt, Key.LeftShift, Key.LWin};
        
        private int checkedCount = 0;
        Key selKey = Key.None;
        Macro curMacro = null;
        string curMacroTitle = "";
        string curMacroCode = "";

        public PageButton()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The notifications clear the interchange box, hide the tab view and set the enabled
            // state, or rebuild the button titles.
            CZNotification.Add("UNCHECK", delegate (object obj)
            {
                Check_Interchange.IsChecked = false;
            });
            CZNotification.Add("ENABLE", delegate (object obj)
            {
                lblUnable.Visibility = Visibility.Collapsed;
                tabview.Visibility = Visibility.Hidden;
                // The payload is unboxed as a bool, so any other payload type throws
                // InvalidCastException.
                this.IsEnabled = (bool)obj;
            });
            CZNotification.Add("REFRESHKEY", delegate (object obj)
            {
                RefreshButtonTitle();
            });
            LoadUI();
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // The combo box is cleared before it is refilled, so showing the page repeatedly
                // does not duplicate entries.
                combo_Macros.Items.Clear();
                foreach (var item in JsonData.mouseMacro)
                {
                    combo_Macros.Items.Add(item.title);
                }
                combo_Preset.Items.Clear();
                foreach (var item in JsonData.mousePresetText)
                {
                    combo_Preset.Items.Add(item.title);
                }
            }
            else
            {
                lblUnable.Visibility = Visibility.Collapsed;
                tabview.Visibility = Visibility.Hidden;
            }
        }

        void LoadUI()
        {
            // The handler is detached while the selection is set programmatically below and
            // reattached at the end, so list_record_SelectionChanged does not fire during setup.
            list_record.SelectionChanged -= list_record_SelectionChanged;
            RefreshButtonTitle();
            list_box.DataContext = JsonData.predefinedKeys;
            this.DataContext = Config.Configs.Param;
            list_record.DataContext = JsonData.recordFiles;
            // Only the last character of the title is compared with the module's string form, so
            // module 3 matches a title ending in "3".
            RecordFiles curSelect = JsonData.recordFiles.FirstOrDefault(r => (bool)r.title.Substring(r.title.Length - 1).Equals(Config.Configs.Module.module.ToString()));
            
            if (curSelect == null)
            {
                // When no title matches, the first record file is selected instead.
                curSelect = JsonData.recordFiles[0];
            }
            list_record.SelectedItem = curSelect;

            // An empty interchange value leaves the box unchecked instead of being converted to a
            // bool.
            if (Config.Configs.Param.interchange.ToString() != "")
            {
                Check_Interchange.IsChecked = Config.Configs.Param.interchange.ToObject<bool>();
            }
            else
            {
                Check_Interchange.IsChecked = false;
            }
            list_record.SelectionChanged += list_record_SelectionChanged;
        }

    }
}
