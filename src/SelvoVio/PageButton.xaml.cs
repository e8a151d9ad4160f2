/*
 * Code-behind for a WPF page that edits button settings, reached through a lazily created shared
 * instance. When the page loads, it registers handlers for the "UNCHECK", "ENABLE" and
 * "REFRESHKEY" notifications and then runs LoadUI. LoadUI binds the predefined keys, config
 * parameters and record files, and selects the record file for the current module. Each time the
 * page becomes visible, the macro and preset combo boxes are rebuilt from JsonData.
 */
using SelvoVio.Common;
using L8Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelvoVio
{
    public partial class PageButton
    {
        /// <summary>
        /// Created on the first read of instance; the constructor is public, so other instances can
        /// still exist beside this one.
        /// </summary>
        private static PageButton _instance;
        public Action<bool, bool> jump_action;

        public static PageButton instance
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

        private Button button_select;

        /// <summary>
        /// Each entry holds a Key name and a display label separated by one space, e.g. "OemMinus
        /// -" pairs Key.OemMinus with "-".
        /// </summary>
        private string[] escapes =
        {
            "LeftCtrl Ctrl", "RightCtrl Ctrl", "LeftShift Shift", "RightShift Shift", "LeftAlt Alt", "RightAlt Alt", "LWin Win", "RWin Win",
            "Oem3 `", "OemMinus -", "OemPlus =", "Subtract -", "Add +", "Decimal .", "OemQuestion /", "OemPeriod .", "OemComma ,",
            "OemQuotes '", "Oem1 ;", "Oem5 \\", "Oem6 ]", "OemOpenBrackets [", "Divide /", "Multiply *", 
        };
        private Dictionary<string, string> dic_escapes;
        private List<string> listPredefine;

        private int curSelectKeyTag = 0;

        private List<Key> listSystemKey;
        /// <summary>
        /// Lists both the left and right variant of each modifier, while checkKeys below lists only
        /// the left variants.
        /// </summary>
        private Key[] systemKeys =
        {
            Key.LeftAlt, Key.RightAlt, Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift, Key.LWin, Key.RWin 
        };
        private Key[] checkKeys =
        {
            Key.LeftCtrl, Key.LeftAlt, Key.LeftShift, Key.LWin 
        };
        private int checkedCount = 0;
        private Key selKey;
        private Macro curMacro = null;
        private string curMacroTitle, curMacroCode;
        private bool txtInit = true;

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
            CZNotification.Add("ENABLE", (obj) =>
            {
                lblUnable.Visibility = Visibility.Hidden;
                tabview.Visibility = Visibility.Hidden;
                this.IsEnabled = obj;
            });
            CZNotification.Add("REFRESHKEY", (obj) =>
            {
                RefreshButtonTitle();
            });
            LoadUI();
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clearing before refilling keeps the combo boxes from collecting duplicates, and
            // picks up macros or presets changed while the page was hidden.
            if ((bool)e.NewValue)
            {
                combo_Macros.Items.Clear();
                foreach (Macro macro in JsonData.mouseMacro)
                {
                    combo_Macros.Items.Add(macro.title);
                }
                combo_Preset.Items.Clear();
                foreach (var text in JsonData.mousePresetText)
                {
                    combo_Preset.Items.Add(text.title);
                }
            }
            else
            {
                lblUnable.Visibility = Visibility.Hidden;
                tabview.Visibility = Visibility.Hidden;
            }
        }

        private void LoadUI()
        {
            // Detached so that setting SelectedItem below does not fire the handler during
            // loading; it is reattached at the end of this method.
            list_record.SelectionChanged -= list_record_SelectionChanged;

            RefreshButtonTitle();

            list_box.DataContext = JsonData.predefinedKeys;
            this.DataContext = Config.Configs.Param;
            list_record.DataContext = JsonData.recordFiles;
            var recordFile = JsonData.recordFiles.FirstOrDefault(r =>
            {
                // Compares the title's last character with the module number, e.g. module 2
                // matches a title ending in "2".
                return r.title.Substring(r.title.Length - 1).Equals(Config.Configs.Module.module.ToString());
            });
            // Falls back to the first record file when no title matches.
            recordFile = recordFile == null ? JsonData.recordFiles[0] : recordFile;
            list_record.SelectedItem = recordFile;
            // An empty stored value counts as unchecked; anything else is converted to bool
            // through ToObject.
            if (Config.Configs.Param.interchange.ToString() == "")
                Check_Interchange.IsChecked = false;
            else
                Check_Interchange.IsChecked = Config.Configs.Param.interchange.ToObject<bool>();
            list_record.SelectionChanged += list_record_SelectionChanged;
        }
    }
}
