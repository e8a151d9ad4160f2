/*
 * Code-behind for a page that edits button assignments, reached through a lazily created shared
 * instance. When the page loads it subscribes to three named notifications, then binds its lists
 * to the stored key, record and parameter data. The notifications clear the interchange check box,
 * hide the tab view and set whether the page is enabled, or refresh the button titles. Each time
 * the page becomes visible, the macro and preset combo boxes are refilled from the stored lists.
 * When the page is hidden, the tab view is hidden too.
 */
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using L8Air.Common;
using L8Driver;
using L8Max;
using Button = System.Windows.Controls.Button;
//按键自定义界面
namespace L8Air
{
    public partial class PageButton : Page
    {
        static PageButton _instance;
        public Action<bool, bool> jump_action;  // 跳转到主界面的回调函数
        Button button_select = null;
        private Dictionary<string, string> dic_escapes;
        /// <summary>
        /// Each entry is a key name, a space, then the text shown for that key; the names match
        /// members of the WPF Key enumeration, so OemMinus is shown as -.
        /// </summary>
        private string[] escapes = { "LeftCtrl Ctrl", "RightCtrl Ctrl", "LeftShift Shift", "RightShift Shift", "LeftAlt Alt", "RightAlt Alt",
            "LWin Win", "RWin Win", "Oem3 `", "OemMinus -", "OemPlus =", "Subtract -", "Add +",  "Decimal .", // 转移序列
            "OemQuestion /", "OemPeriod .", "OemComma ,", "OemQuotes '", "Oem1 ;", "Oem5 \\", "Oem6 ]", "OemOpenBrackets [",
            "Divide /", "Multiply *"
        };

        private List<string> listPredefine; // 预定义按键列表

        int curSelectKeyTag;  // 当前选中的按键tag
        List<Key> listSystemKey; //系统按键
        int checkedCount = 0;  // 当前选中的组合键的数量
        Key[] systemKeys = { Key.LeftAlt, Key.RightAlt, Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift, Key.LWin, Key.RWin }; // 系统组合键
        /// <summary>
        /// Only the left-hand modifiers are listed here, while systemKeys holds both sides.
        /// </summary>
        Key[] checkKeys = { Key.LeftCtrl, Key.LeftAlt, Key.LeftShift, Key.LWin }; // 组合键
        Key selKey = Key.None;  // 当前选中的按键
        Macro curMacro; // 当前选中的宏
        string curMacroTitle;  // 当前选中的宏名称
        string curMacroCode;  // 当前选中的宏内容
        bool txtInit = true; //combo_Macros的SelectionChanged函数里使用
        public static PageButton instance
        {
            get
            {
                // The page is created on first access and later reads return the same page, so its
                // state is kept between visits.
                if(_instance==null)
                {
                    _instance = new PageButton();
                }

                return _instance;
            }
        }

        public PageButton()
        {
            InitializeComponent();
           
        }


        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            CZNotification.Add("UNCHECK", new Action<object>(obj =>
            {
                Check_Interchange.IsChecked = false;
            }));

            CZNotification.Add("ENABLE", new Action<object>(obj =>
            {
                tabview.Visibility = Visibility.Hidden;
                // The payload must be a boxed bool, otherwise the cast throws.
                this.IsEnabled = (bool)(obj);
            }));

            CZNotification.Add("REFRESHKEY", new Action<object>(obj =>
            {
                RefreshButtonTitle();
            }));

            LoadUI();
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            
            if ((bool)e.NewValue)
            {
                //此处需要清除combobox中多余的项，否则会重复添加项
                combo_Macros.Items.Clear();
                foreach (Macro macro in JsonData.mouseMacro)
                {
                    combo_Macros.Items.Add(macro.title);
                }

                combo_Preset.Items.Clear();
                foreach (PresetText tt in JsonData.mousePresetText)
                {
                    combo_Preset.Items.Add(tt.title);
                }
            }
            else
            {
                tabview.Visibility = Visibility.Hidden;
            }
        }

        void LoadUI()
        {
            // The selection handler is detached while the default record is selected below and
            // reattached at the end, so setting SelectedItem here does not run
            // list_record_SelectionChanged.
            this.list_record.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(this.list_record_SelectionChanged);
            RefreshButtonTitle();
            
            this.list_box.DataContext = JsonData.predefinedKeys;
            this.DataContext = Config.Configs.Param;
            this.list_record.DataContext = JsonData.recordFiles;
            // This picks the record whose title ends with the current module number as a single
            // character; for module 2, a title ending in 2 matches. If none matches, the next line
            // falls back to the first record.
            RecordFiles record = JsonData.recordFiles.FirstOrDefault(r => r.title.Substring(r.title.Length - 1).Equals(Config.Configs.Module.module.ToString()));  // 默认配置
            record = record == null ? JsonData.recordFiles[0] : record;
            this.list_record.SelectedItem = record;
            // An empty interchange setting counts as unchecked; any other value is converted to
            // bool.
            if ((Convert.ToString(L8Air.Common.Config.Configs.Param.interchange) == ""))
            {
                Check_Interchange.IsChecked = false;
            }
            else
            {
                Check_Interchange.IsChecked = L8Air.Common.Config.Configs.Param.interchange.ToObject<bool>();
            }
            this.list_record.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.list_record_SelectionChanged);
        }
    }
}
