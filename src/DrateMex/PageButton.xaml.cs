/*
 * A WPF page for configuring buttons and keys, reachable through a shared instance that is created
 * on first use. When the page loads it subscribes to three CZNotification messages and then calls
 * LoadUI, which binds its lists and check box to JsonData and Config. Each time the page becomes
 * visible, the macro and preset combo boxes are refilled from JsonData. When it is hidden, the tab
 * view and the unable label are hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using Newtonsoft.Json;
using L8Driver;
using DrateMex.Common;

using Timer = System.Windows.Forms.Timer;
using Action = System.Action;

namespace DrateMex
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        private static PageButton _instance;
        /// <summary>
        /// The instance is built on first access; a page made with the public constructor is a
        /// separate object from it.
        /// </summary>
        public static PageButton instance => _instance ?? (_instance = new PageButton());

        public Action<bool, bool> jump_action;

        Button button_select;

        Dictionary<string, string> dic_escapes;
        /// <summary>
        /// Each entry is a key name and its display text separated by one space, for example
        /// "OemMinus -".
        /// </summary>
        string[] escapes = new string[] { "LeftCtrl Ctrl","RightCtrl Ctrl","LeftShift Shift","RightShift Shift","LeftAlt Alt"
            ,"RightAlt Alt","LWin Win","RWin Win","Oem3 `","OemMinus -","OemPlus =","Subtract -","Add +",
            "Decimal .","OemQuestion /","OemPeriod .","OemComma ,","OemQuotes '","Oem1 ;","Oem5 \\","Oem6 ]","OemOpenBrackets [","Divide /","Multiply *"};

        List<string> listPredefine;

        int curSelectKeyTag = 0;

        bool txtInit = true;
        List<Key> listSystemKey;
        readonly Key[] systemKeys = new Key[] { Key.LeftAlt, Key.RightAlt, Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift, Key.LWin, Key.RWin };
        /// <summary>
        /// Holds only the left-hand modifiers, while systemKeys holds both sides.
        /// </summary>
        readonly Key[] checkKeys = new Key[] { Key.LeftCtrl, Key.LeftAlt, Key.LeftShift, Key.LWin };
        int checkedCount = 0;

        private Key selKey;

        private Macro curMacro;
        private string curMacroTitle;
        private string curMacroCode;

        public PageButton()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            CZNotification.Add("UNCHECK", (obj)=>Check_Interchange.IsChecked=false);
            CZNotification.Add("ENABLE",(obj)=> {
                lblUnable.Visibility = Visibility.Collapsed;
                tabview.Visibility = Visibility.Hidden;
                // The payload is cast dynamically, so at runtime it must convert to bool or the
                // assignment throws.
                IsEnabled = (dynamic)obj;
                });
            CZNotification.Add("REFRESHKEY",(obj)=> { RefreshButtonTitle(); });
            LoadUI();
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Clearing first stops duplicate titles from piling up when the page is shown
                // again.
                combo_Macros.Items.Clear();
                foreach (var item in JsonData.mouseMacro) combo_Macros.Items.Add(item.title);
                combo_Preset.Items.Clear();
                foreach (var item in JsonData.mousePresetText) combo_Preset.Items.Add(item.title);
            }
            else
            {
                lblUnable.Visibility = Visibility.Collapsed;
                tabview.Visibility = Visibility.Hidden;
            }
        }

        private void LoadUI()
        {
            //取消原有数据绑定
            list_record.SelectionChanged -= new SelectionChangedEventHandler(list_record_SelectionChanged);

            //刷新按键名
            RefreshButtonTitle();

            //先前定义按键
            list_box.DataContext = JsonData.predefinedKeys;

            DataContext = Config.Configs.Param;

            //绑定配置文件数据
            list_record.DataContext = JsonData.recordFiles;
            // Compares the last character of each title with the module number, so module 3
            // matches a title ending in "3"; a two-digit module never matches.
            var select = JsonData.recordFiles.FirstOrDefault(r =>      //默认选择已保存的配置
            r.title.Substring(r.title.Length - 1).Equals(Config.Configs.Module.module.ToString()));
            // JsonData.recordFiles must not be empty, or the index throws.
            select = select ?? JsonData.recordFiles[0];    //未找到，则默认第一个
            list_record.SelectedItem = select;

            // An empty interchange value counts as unset and leaves the box unchecked; any other
            // value is converted to bool.
            if (Config.Configs.Param.interchange.ToString() == "")
                Check_Interchange.IsChecked = false;
            else
                Check_Interchange.IsChecked = Config.Configs.Param.interchange.ToObject<bool>();

            //绑定数据更改事件
            list_record.SelectionChanged += new SelectionChangedEventHandler(list_record_SelectionChanged);
        }
    }
}
