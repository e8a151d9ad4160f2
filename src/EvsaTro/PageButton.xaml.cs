/*
 * A WPF page for button and key settings, reached through a single lazily created instance. When
 * loaded, it registers handlers for the UNCHECK, ENABLE and REFRESHKEY notifications and then
 * binds its lists to the JSON data and configuration. Each time it becomes visible, it refills the
 * macro and preset combo boxes. When hidden, it collapses the label and hides the tab view.
 */
using EvsaTro.Common;
using L8Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvsaTro {
  /// <summary>
  /// Interaction logic for PageButton.xaml
  /// </summary>
  public partial class PageButton : Page {
    private static PageButton _instance;
    /// <summary>
    /// Built on first access, and every later access returns that same page.
    /// </summary>
    public static PageButton instance {
      get {
        if (_instance == null) {
          _instance = new PageButton();
        }
        return _instance;
      }
    }
    public Action<bool, bool> jump_action;
    private Button button_select;
    /// <summary>
    /// Each entry is a key name and its display text, separated by one space, such as "OemPlus =".
    /// </summary>
    private string[] escapes = new string[] {
      "LeftCtrl Ctrl",
      "RightCtrl Ctrl",
      "LeftShift Shift",
      "RightShift Shift",
      "LeftAlt Alt",
      "RightAlt Alt",
      "LWin Win",
      "RWin Win",
      "Oem3 `",
      "OemMinus -",
      "OemPlus =",
      "Subtract -",
      "Add +",
      "Decimal .",
      "OemQuestion /",
      "OemPeriod .",
      "OemComma ,",
      "OemQuotes '",
      "Oem1 ;",
      "Oem5 \\",
      "Oem6 ]",
      "OemOpenBrackets [",
      "Divide /",
      "Multiply *"
    };
    private Dictionary<string, string> dic_escapes;
    private List<string> listPredefine;
    //当前选择按钮
    private int curSelectKeyTag;
    private bool txtInit = true;

    private List<Key> listSystemKey;
    private Key[] systemKeys = new Key[] {
      Key.LeftAlt , Key.RightAlt, Key.LeftCtrl,
      Key.RightCtrl, Key.LeftShift, Key.RightShift,
      Key.LWin, Key.RWin
    };
    /// <summary>
    /// Holds one key from each modifier pair: the left Ctrl, Alt and Shift, plus the left Windows
    /// key.
    /// </summary>
    private Key[] checkKeys = new Key[] {
      Key.LeftCtrl, Key.LeftAlt, Key.LeftShift, Key.LWin
    };
    private int checkedCount = 0;
    private Key selKey;
    private Macro curMacro;
    private string curMacroTitle;
    private string curMacroCode;

    public PageButton() {
      InitializeComponent();
    }

    private void Page_Loaded(object sender, RoutedEventArgs e) {
      CZNotification.Add("UNCHECK", (obj) => {
        Check_Interchange.IsChecked = false;
      });
      CZNotification.Add("ENABLE", (obj) => {
        lblUnable.Visibility = Visibility.Collapsed;
        tabview.Visibility = Visibility.Hidden;
        // The payload must be a boxed bool, or the cast throws.
        IsEnabled = (bool)obj;
      });
      CZNotification.Add("REFRESHKEY", (obj) => {
        RefreshButtonTitle();
      });
      LoadUI();
    }

    private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
      if ((bool)e.NewValue) {
        // Clearing first keeps repeated visibility changes from adding duplicate titles.
        combo_Macros.Items.Clear();
        foreach (var item in JsonData.mouseMacro) {
          combo_Macros.Items.Add(item.title);
        }
        combo_Preset.Items.Clear();
        foreach (var item in JsonData.mousePresetText) {
          combo_Preset.Items.Add(item.title);
        }
      } else {
        lblUnable.Visibility = Visibility.Collapsed;
        tabview.Visibility = Visibility.Hidden;
      }
    }

    private void LoadUI() {
      // Detached so that setting the initial selection below does not run the selection handler.
      list_record.SelectionChanged -= list_record_SelectionChanged;
      RefreshButtonTitle();
      list_box.DataContext = JsonData.predefinedKeys;
      DataContext = Config.Configs.Param;
      list_record.DataContext = JsonData.recordFiles;
      // Matches on the title's last character, so module 2 selects a record whose title ends in
      // "2".
      var select = JsonData.recordFiles.FirstOrDefault(r => r.title.Substring(r.title.Length - 1).Equals(Config.Configs.Module.module.ToString()));
      // Falls back to the first record file, so the list must have at least one entry.
      select = select == null ? JsonData.recordFiles[0] : select;
      list_record.SelectedItem = select;
      // An empty interchange value counts as unchecked; any other value is converted to a bool.
      if (Config.Configs.Param.interchange.ToString() == "") {
        Check_Interchange.IsChecked = false;
      } else {
        Check_Interchange.IsChecked = Config.Configs.Param.interchange.ToObject<bool>();
      }
      // Reattached only after the setup selection, so later changes reach the handler.
      list_record.SelectionChanged += list_record_SelectionChanged;
    }
  }
}
