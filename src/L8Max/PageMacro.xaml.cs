/*
 * Runs a WPF page where the user keeps a list of macros, records keyboard steps into the selected
 * one, edits single steps, and imports, exports, renames or deletes macros. Each macro in
 * JsonData.mouseMacro keeps its steps as strings of six space-separated fields: id, interval,
 * device, flag, key and key_message. Selecting a macro in list_box parses those strings into
 * macroInfos, which list_info shows and which recording, editing and interval modes change in
 * place. SaveCurMacro checks that presses and releases pair up and writes the strings back.
 * record_mode decides whether Page_PreviewKeyDown/Up send keys to ScanerHook_KeborderEvent, and
 * Button_Click dispatches every toolbar action by the button's Tag.
 */
using L8Driver;
using L8Max.Common;
using MessageBoxDemo.Components;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace L8Max
{
    /// <summary>
    /// PageMacro.xaml 的交互逻辑
    /// </summary>
    public partial class PageMacro : Page
    {

        #region 变量
        /// <summary>
        /// Backing field for instance, created on the first read of that property.
        /// </summary>
        private static PageMacro _instance;

        /// <summary>
        /// Used with HWND_BROADCAST to post an input-language change request to top-level windows
        /// after LoadKeyboardLayout has loaded and activated a layout.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        private static extern bool PostMessage(int hwnd, uint msg, IntPtr wparam, IntPtr lparam);

        [DllImport("user32.dll", EntryPoint = "LoadKeyboardLayout")]
        static extern IntPtr LoadKeyboardLayout(string pwszKLID, uint flags);

        /// <summary>
        /// Win32 message that asks a window to change its input language; its lparam carries the
        /// layout handle returned by LoadKeyboardLayout.
        /// </summary>
        static uint WM_INPUTLANGCHANGEREQUEST = 0x0050u;
        static int HWND_BROADCAST = 0xffff;
        /// <summary>
        /// Layout identifier strings passed to LoadKeyboardLayout: en is activated when insert
        /// recording starts, and cn is activated again when it stops if languageBack is set.
        /// </summary>
        static string en = "00000409";
        static string cn = "00000804";
        static uint KLF_ACTIVATE = 1;

        /// <summary>
        /// Bound as the page DataContext; a new instance replaces it each time the page is shown
        /// with no macro selected.
        /// </summary>
        public MacroButtonStatus buttonStatus { get; set; }
        /// <summary>
        /// Steps of the selected macro parsed from its strings; null while no macro is selected or
        /// after the page is hidden.
        /// </summary>
        private ObservableCollection<MacroInfo> macroInfos;
        private Macro selMacro;
        /// <summary>
        /// Millisecond timestamp of the last recorded step; 0 means no step has been recorded since
        /// recording or inserting started.
        /// </summary>
        private long previous = 0;
        private int record_mode = -1; //-1：未录制；1：录制；2：插入录制；3：停止录制
        /// <summary>
        /// Position in macroInfos where the next inserted step goes; list_info selection sets it
        /// and each inserted step moves it one on.
        /// </summary>
        private int insert_index = 0;
        /// <summary>
        /// Keys pressed but not yet released while SaveCurMacro walks the steps; whatever is left
        /// at the end is reported.
        /// </summary>
        private List<string> key_checks;
        /// <summary>
        /// Interval mode for the selected macro ("0" normal, "1" locked, "2" zero), written to
        /// selMacro.status when the macro is saved.
        /// </summary>
        private string curStatus = "";

        /// <summary>
        /// Returns the shared page, creating it on first access.
        /// </summary>
        public static PageMacro instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PageMacro();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Called with true after SaveCurMacro has stored the macro and before it is written with
        /// JsonData.SaveMacro.
        /// </summary>
        public Action<bool> tip_action;
        #endregion

        #region 宏录制
        /// <summary>
        /// Returns the culture name of the current input language, for example "zh-CN"; insert mode
        /// compares it to decide whether to restore the cn layout later.
        /// </summary>
        private static string GetCultureType()
        {
            System.Windows.Forms.InputLanguage language = System.Windows.Forms.InputLanguage.CurrentInputLanguage;
            CultureInfo culture = language.Culture;
            return culture.Name;
        }

        #endregion

        #region 页面事件
        /// <summary>
        /// Maps every localized mouse button label that cb_button may show, plus the English names
        /// themselves, to the English name. Stored steps keep the English name as key, so lookups
        /// work from either the shown label or a stored key.
        /// </summary>
        Dictionary<string, string> dictMouseButton = new Dictionary<string, string>
        {
            {"鼠标左键","Left"},
            {"鼠标右键","Right"},
            {"鼠标中键","Middle"},
            {"前进键","Forward"},
            {"后退键","Backward"},
            {"Left","Left"},
            {"Right","Right"},
            {"Middle","Middle"},
            {"Forward","Forward"},
            {"Backward","Backward" },
            {"ЛКМ","Left"},
            {"ПКМ","Right"},
            {"СКМ","Middle"},
            {"Вперед","Forward"},
            {"Назад","Backward" },
            { "Izquierda","Left"},
            { "Derecha","Right"},
            { "Medio","Middle"},
            { "Adelante","Forward"},
            { "Atrás","Backward" },
            { "Esquerda","Left"},
            { "Direita","Right"},
            { "Meio","Middle"},
            { "Avançar","Forward"},
            { "Voltar","Backward" },
            { "マウスの左ボタン","Left"},
            { "マウスの右ボタン","Right"},
            { "マウスのミドルボタン","Middle"},
            { "前進キー","Forward"},
            { "後退キー","Backward" }

        };
        /// <summary>
        /// Mouse code written as key_message for a button press; FindKeyPair builds the release
        /// code from its first two characters plus "0000", for example "040200" becomes "040000".
        /// </summary>
        Dictionary<string, string> dictMouseButtonValue = new Dictionary<string, string>{
            {"Left","040100" },
            {"Right","040200"},
            {"Middle","040400"},
            {"Forward","040800"},
            {"Backward","041000" },
        };

        /// <summary>
        /// Set when insert mode starts while the input language is zh-CN, so that stopping insert
        /// mode activates the cn layout again.
        /// </summary>
        bool languageBack = false;

        public PageMacro()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ENABLE switches the whole page on or off, and MODULECHANGE drops the selected macro;
        /// Dispatcher.Invoke clears list_info on the page's UI thread, whatever thread raises the
        /// notification.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            CZNotification.Add("ENABLE", obj => { IsEnabled = (bool)obj; });
            CZNotification.Add("MODULECHANGE", obj =>
            {
                selMacro = null;
                Dispatcher.Invoke(() =>
                {
                    list_info.DataContext = null;
                });
            });


            // Index 0 of cb_operation means mouse and index 1 means keyboard; the "8" edit case
            // and cb_operation_SelectionChanged rely on that order.
            cb_operation.Items.Clear();
            cb_operation.Items.Add(Utility.LanguageString("macro_mouse_buttons"));
            cb_operation.Items.Add(Utility.LanguageString("macro_keyboard_keys"));
            cb_operation.SelectedIndex = 0;
            // The five buttons are added in the same order as the first five values of
            // dictMouseButton (Left, Right, Middle, Forward, Backward), so a stored key's index
            // among those values is its cb_button index.
            cb_button.Items.Clear();
            cb_button.Items.Add(Utility.LanguageString("button_left"));
            cb_button.Items.Add(Utility.LanguageString("button_right"));
            cb_button.Items.Add(Utility.LanguageString("button_middle"));
            cb_button.Items.Add(Utility.LanguageString("button_forward"));
            cb_button.Items.Add(Utility.LanguageString("button_backward"));
            cb_button.SelectedIndex = 0;

        }

        /// <summary>
        /// On show, restores enabled state and button states and binds the macro list; on hide,
        /// drops the selection, closes the rename and edit panels and stops any recording in
        /// progress.
        /// </summary>
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            if ((bool)e.NewValue)
            {
                InitUI();

                // With no macro selected, the buttons get their no-macro look; otherwise their
                // states are recomputed from the current steps.
                if (selMacro == null)
                {
                    buttonStatus = new MacroButtonStatus();
                    buttonStatus.nomacro_style();
                }
                else
                {
                    buttonStatus.check_selmacro(macroInfos, true);
                }
                list_box.DataContext = JsonData.mouseMacro;
                // Set after buttonStatus may have been replaced, so bindings pick up the current
                // instance.
                DataContext = buttonStatus;

            }
            else
            {
                selMacro = null;
                macroInfos = null;
                list_box.SelectedIndex = -1;
                Grid_Rename.Visibility = Visibility.Collapsed;
                Grid_Edit.Visibility = Visibility.Hidden;
                // Hiding the page while recording or inserting stops it through that button's own
                // toggle, which restores its look, the button states and the keyboard layout.
                if (record_mode == 1)
                {
                    Button_Click(btn_record, null);
                }
                else if (record_mode == 2)
                {
                    Button_Click(btn_insert, null);
                }
            }
        }

        #endregion

        #region 基本设置点击事件

        /// <summary>
        /// Dispatches toolbar actions by the button's Tag string. Several cases toggle record_mode
        /// and rely on buttonStatus to enable or disable the other controls.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            Focus();
            switch (btn.Tag.ToString())   //宏录制列表
            {
                case "1":  //开始录制
                    // Recording needs a selected macro to take the steps; stopping always works.
                    if (macroInfos == null && record_mode != 1) break;
                    // Toggles between recording (1) and stopped (3), for example -1 → 1, 1 → 3, 3
                    // → 1; clicking it during insert mode (2) also starts recording.
                    record_mode = (record_mode != 1) ? 1 : 3;
                    Txt_StartRecord.Text = (record_mode == 1 ? Utility.LanguageString("macro_record_stop")
                        : Utility.LanguageString("macro_record_start"));
                    if (record_mode == 1)
                    {

                        //开始录制，只有保存按钮可点击
                        buttonStatus.enable21 = false;
                        Img_StartRecord.Visibility = Visibility.Collapsed;
                        Img_StartRecord_s.Visibility = Visibility.Visible;
                        btn_record.Background = Brushes.Red;
                    }
                    else
                    {
                        buttonStatus.enable21 = true;
                        Img_StartRecord.Visibility = Visibility.Visible;
                        Img_StartRecord_s.Visibility = Visibility.Collapsed;
                        btn_record.Background = Brushes.Transparent;
                    }
                    // Lets buttonStatus set the other buttons for the new mode; list_box then
                    // follows enablelist so another macro can't be picked mid-recording.
                    buttonStatus.record_style(record_mode, macroInfos);
                    list_box.IsEnabled = buttonStatus.enablelist;
                    // Resets the timing so the first step recorded after this gets a 0ms interval.
                    previous = 0;

                    break;
                case "3"://插入按键 不能编辑上面的按键内容
                    // Toggles between inserting (2) and stopped (3) the same way the record button
                    // toggles 1 and 3.
                    record_mode = (record_mode != 2) ? 2 : 3;
                    Txt_Insert.Text = (record_mode == 2 ? Utility.LanguageString("macro_insert_stop")
                         : Utility.LanguageString("macro_insert_key"));
                    buttonStatus.insert_style(record_mode, macroInfos);
                    list_box.IsEnabled = buttonStatus.enablelist;
                    if (record_mode == 2)
                    {
                        btn_insert.Background = Brushes.Red;
                    }
                    else
                    {
                        btn_insert.Background = Brushes.Transparent;
                    }
                    if (record_mode == 2)
                    {
                        Console.WriteLine(GetCultureType());
                        // Remembers whether the input language was zh-CN before switching, because
                        // the layout is only restored when it was.
                        if (GetCultureType() == "zh-CN")
                        {
                            languageBack = true;
                        }
                        else
                        {
                            languageBack = false;
                        }
                        // Requests the en layout so keys arrive with that layout while steps are
                        // inserted.
                        PostMessage(HWND_BROADCAST, WM_INPUTLANGCHANGEREQUEST, IntPtr.Zero, LoadKeyboardLayout(en, KLF_ACTIVATE));
                        Console.WriteLine(GetCultureType());
                        previous = 0;
                        // Selecting the first step raises list_info_SelectionChanged, which sets
                        // insert_index to 0, so inserted steps go in from the top of the list.
                        list_info.SelectedIndex = 0;
                    }
                    else
                    {
                        if (languageBack)
                        {
                            PostMessage(HWND_BROADCAST, WM_INPUTLANGCHANGEREQUEST, IntPtr.Zero, LoadKeyboardLayout(cn, KLF_ACTIVATE));
                        }
                    }
                    break;
                case "4": //撤销最后一步
                    // Picks the step with the largest id, which is its recording time in
                    // milliseconds, so the most recently recorded step is undone even if it was
                    // inserted in the middle; on equal ids the later one in the list wins because
                    // of <=.
                    MacroInfo last = null;
                    foreach (MacroInfo step in macroInfos)
                    {
                        if (last == null)
                        {
                            last = step;
                        }
                        else
                        {
                            if (last.id <= step.id)
                            {
                                last = step;
                            }
                        }
                    }
                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, macroInfos);
                    // On an empty list last stays null and nothing is removed.
                    macroInfos.Remove(last);

                    break;

                case "5":  //清空录制
                    // Clearing also leaves any recording mode, so later key presses are not
                    // captured.
                    record_mode = -1;
                    macroInfos.Clear();
                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, macroInfos);
                    break;

                case "6":  //保存宏
                    // record_mode is reset before saving, so recording has stopped even when
                    // SaveCurMacro rejects the steps.
                    record_mode = -1;
                    SaveCurMacro();
                    break;
                case "7":  // 编辑保存
                    if (buttonStatus.selInfo != null)
                    {
                        // An empty interval box is stored as "0ms" rather than "ms".
                        if (text_interval.Text.Length == 0)
                        {
                            text_interval.Text = "0";
                        }
                        buttonStatus.selInfo.interval = text_interval.Text + "ms";
                        // Renames the selected step and its matching press or release to the key
                        // or button now shown in text_button.
                        FindKeyPair();
                        Grid_Edit.Visibility = Visibility.Hidden;
                    }
                    break;
                case "8": //编辑
                    if (buttonStatus.selInfo != null)
                    {
                        if (text_interval.Text.Equals(""))
                        {
                            text_interval.Text = "0";
                        }
                        buttonStatus.selInfo.interval = text_interval.Text + "ms";
                        // Seeds newKeyMessage with the step's current code, so saving without
                        // pressing a new key keeps that code.
                        newKeyMessage = buttonStatus.selInfo.key_message;
                        // A mouse step has a mouse code ("04xxxx") as key_message; the Left and
                        // Right arrow keys share its name but store a virtual-key number.
                        bool ishave = false;
                        // A step counts as mouse only if its key is a mouse button name and its
                        // code starts with "04"; this keeps the Left and Right arrow keys, which
                        // store a virtual-key number, on the keyboard side.
                        foreach (string key in dictMouseButton.Keys)
                        {
                            if (key == buttonStatus.selInfo.key && buttonStatus.selInfo.key_message.StartsWith("04"))
                            {
                                ishave = true;
                                break;
                            }
                        }
                        if (ishave)
                        {
                            cb_operation.SelectedIndex = 0;
                            // Stored mouse keys are English names, so for example "Middle" is
                            // found at index 2 and the third cb_button item is selected.
                            int index = dictMouseButton.Values.ToList().IndexOf(buttonStatus.selInfo.key);
                            cb_button.SelectedIndex = index;
                            cb_button.Visibility = Visibility.Visible;
                            text_button.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            cb_operation.SelectedIndex = 1;
                            text_button.Text = buttonStatus.selInfo.key;
                            cb_button.Visibility = Visibility.Collapsed;
                            text_button.Visibility = Visibility.Visible;
                        }
                        buttonStatus.enable6 = true;
                        buttonStatus.IsEdit = true;
                        Grid_Edit.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        MessageBoxHelper.Info(Utility.LanguageString("macro_record_tips5"), Utility.LanguageString("tips"), callback =>
                        {

                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    }
                    break;
                case "10":   //新建宏
                    Grid_Rename.Visibility = Visibility.Visible;
                    // Tag "0" tells SaveMacroName to create a new macro; tag "1" in the rename
                    // case tells it to rename selMacro.
                    Grid_Rename.Tag = "0";
                    CreateMacro();
                    Txt_NewName.Focus();
                    buttonStatus.create_style(true, macroInfos);
                    break;
                case "11":   //重命名
                    Grid_Rename.Visibility = Visibility.Visible;
                    Grid_Rename.Tag = "1";
                    RenameMacro();
                    buttonStatus.create_style(true, macroInfos);
                    break;
                case "12":  // 删除宏
                    if (selMacro != null)
                    {
                        DeleteSelectMacro();
                    }
                    break;
                case "13": //导入宏
                    // The imported macro is written out immediately, without the confirm button.
                    ReadOtherConfig();
                    JsonData.SaveMacro();
                    break;
                case "14": //导出宏
                    SaveMacorFile();
                    break;
                case "20":  //确定按钮
                    SaveMacroName();
                    buttonStatus.create_style(false, macroInfos);
                    list_box.IsEnabled = true;
                    break;

                case "21":  //取消按钮
                    InitUI();
                    list_box.IsEnabled = true;
                    Grid_Rename.Visibility = Visibility.Collapsed;
                    buttonStatus.create_style(false, macroInfos);
                    break;
            }
        }

        /// <summary>
        /// 保存宏名称
        /// </summary>
        private void SaveMacroName()
        {

            // Only spaces are removed before the emptiness test, so a name made of spaces alone is
            // rejected.
            if (Txt_NewName.Text.Replace(" ", "").Equals(""))
            {
                MessageBoxHelper.Info(Utility.LanguageString("macro_enter_name_tips"), Utility.LanguageString("tips"), callback =>
                {
                }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                return;
            }

            // Titles must be unique; on a clash the user is told and the panel stays open.
            Macro curMacro = JsonData.mouseMacro.FirstOrDefault((ma) => { return ma.title.Equals(Txt_NewName.Text); });
            if (curMacro != null)
            {
                MessageBoxHelper.Info(string.Format((string)System.Windows.Application.Current.Resources["macro_enter_name_tips2"], Txt_NewName.Text), Utility.LanguageString("tips"), callback =>
                {

                }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                InitUI();
                return;
            }

            string command = Grid_Rename.Tag.ToString();
            switch (command)
            {
                case "0":
                    Macro tempMacro = new Macro();
                    tempMacro.id = DateTime.Now.Ticks.ToString();
                    tempMacro.title = Txt_NewName.Text;
                    tempMacro.MacroInfos = new string[] { };
                    JsonData.mouseMacro.Add(tempMacro);
                    // Selecting the new last entry raises list_box_SelectionChanged, which makes
                    // the new macro selMacro before the title checks below use it.
                    list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                    break;
                case "1":
                    selMacro.title = Txt_NewName.Text.Trim();
                    break;
            }

            JsonData.SaveMacro();

            // Each button binding that points at this macro id gets the new title, so the names
            // shown for the buttons match the macro list.
            if (Config.Configs.Param.left.macro_id == selMacro.id)
            {
                Config.Configs.Param.left.title = selMacro.title;
            }

            if (Config.Configs.Param.right.macro_id == selMacro.id)
            {
                Config.Configs.Param.right.title = selMacro.title;
            }

            if (Config.Configs.Param.wheel_click.macro_id == selMacro.id)
            {
                Config.Configs.Param.wheel_click.title = selMacro.title;
            }

            if (Config.Configs.Param.wheel_down.macro_id == selMacro.id)
            {
                Config.Configs.Param.wheel_down.title = selMacro.title;
            }

            if (Config.Configs.Param.wheel_up.macro_id == selMacro.id)
            {
                Config.Configs.Param.wheel_up.title = selMacro.title;
            }

            if (Config.Configs.Param.key_4.macro_id == selMacro.id)
            {
                Config.Configs.Param.key_4.title = selMacro.title;
            }

            if (Config.Configs.Param.key_5.macro_id == selMacro.id)
            {
                Config.Configs.Param.key_5.title = selMacro.title;
            }

            if (Config.Configs.Param.dpi_key.macro_id == selMacro.id)
            {
                Config.Configs.Param.dpi_key.title = selMacro.title;
            }

            // Closing the panel and calling InitUI re-enables the list and details that
            // CreateMacro or RenameMacro disabled.
            Grid_Rename.Visibility = Visibility.Collapsed;
            InitUI();
        }

        /// <summary>
        /// 创建宏
        /// </summary>
        private void CreateMacro()
        {
            Stack_MacroList.IsEnabled = false;
            Grid_MacroDetails.IsEnabled = false;
            Grid_Rename.Visibility = Visibility.Visible;
            Txt_NewName.Text = "";
            list_box.IsEnabled = false;
        }

        /// <summary>
        /// 重命名
        /// </summary>
        private void RenameMacro()
        {
            Stack_MacroList.IsEnabled = false;
            Grid_MacroDetails.IsEnabled = false;
            Grid_Rename.Visibility = Visibility.Visible;
            Txt_NewName.Text = selMacro.title;
            list_box.IsEnabled = false;
        }

        /// <summary>
        /// 删除宏
        /// </summary>
        private void DeleteSelectMacro()
        {
            MessageBoxHelper.Ask(string.Format((string)System.Windows.Application.Current.Resources["macro_delete_tips"], selMacro.title), Utility.LanguageString("tips"), callback =>
            {
                if (callback == MessageBoxResult.OK)
                {
                    foreach (Macro m in JsonData.mouseMacro)
                    {
                        if (m.id == selMacro.id)
                        {
                            // The loop ends right after Remove because a foreach over a collection
                            // that has just been changed fails on its next step.
                            JsonData.mouseMacro.Remove(m);
                            list_box.SelectedIndex = -1;
                            // With null arguments the handler takes its empty-click branch; since
                            // selMacro's id is no longer in the list, selection, steps and buttons
                            // are all cleared.
                            list_box_SelectionChanged(null, null);
                            break;
                        }
                    }
                    JsonData.SaveMacro();
                    InitUI();
                }
            }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OKCancel);

        }
        /// <summary>
        /// 导出宏文件
        /// </summary>
        private void SaveMacorFile()
        {
            if (selMacro != null)
            {
                if (selMacro.MacroInfos.Length == 0)
                {
                    MessageBoxHelper.Info(Utility.LanguageString("macro_export_tips"), Utility.LanguageString("tips"), callback =>
                    {

                    }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    return;
                }

                Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog
                {
                    Title = Utility.LanguageString("macro_save_other"),
                    DefaultExt = "macro",
                    Filter = "macro files (*.macro)|*.macro"
                };

                if (dialog.ShowDialog() == true)
                {
                    // For example a title "Jump" with steps "1 0ms  ↓ A 65" and "2 80ms  ↑ A 65"
                    // gives "Jump↖1 0ms  ↓ A 65↖2 80ms  ↑ A 65".
                    string exportText = string.Join("↖", selMacro.MacroInfos);
                    exportText = selMacro.title + "↖" + exportText;
                    File.WriteAllText(dialog.FileName, exportText);
                }
            }
        }
        /// <summary>
        /// 导入宏
        /// </summary>
        private void ReadOtherConfig()
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Title = Utility.LanguageString("macro_select_file");
            dialog.Filter = "macro files (*.macro)|*.macro";
            if (dialog.ShowDialog() == true)
            {
                // FileName is the first of the selected files, so one macro is imported per use.
                string fileText = File.ReadAllText(dialog.FileName);

                if (!string.IsNullOrEmpty(fileText))
                {

                    string[] datas = fileText.Split('↖');
                    if (datas.Length > 0)
                    {
                        string title = datas[0];
                        Macro curMacro = JsonData.mouseMacro.FirstOrDefault((ma) => { return ma.title.Equals(title); });
                        if (curMacro != null)
                        {
                            // On a title clash, tries "title(1)", "title(2)" and so on and takes
                            // the first free one; if every suffix up to 9999 is taken, the title
                            // stays as read.
                            for (int i = 1; i < 10000; i++)
                            {
                                curMacro = JsonData.mouseMacro.FirstOrDefault((ma) => { return ma.title.Equals(string.Format("{0}({1})", title, i)); });
                                if (curMacro == null)
                                {
                                    title = string.Format("{0}({1})", title, i);
                                    break;
                                }
                            }
                        }
                        Macro macro = new Macro();
                        macro.id = DateTime.Now.Ticks.ToString();
                        macro.title = title;
                        // Everything after the title becomes the step list, copied as raw strings;
                        // malformed entries only show up when the macro is selected and parsing
                        // stops.
                        macro.MacroInfos = new string[datas.Length - 1];
                        Array.Copy(datas, 1, macro.MacroInfos, 0, macro.MacroInfos.Length);
                        JsonData.mouseMacro.Add(macro);
                        // Selecting the new entry parses its steps into macroInfos through
                        // list_box_SelectionChanged.
                        list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                    }


                }
            }
        }

        /// <summary>
        /// 保存当前宏
        /// </summary>
        private void SaveCurMacro()
        {
            try
            {
                string[] infos = new string[macroInfos.Count];
                key_checks = new List<string>();
                for (int index = 0; index < macroInfos.Count; index++)
                {
                    MacroInfo info = macroInfos[index];
                    if (info.flag.Equals("↓"))
                    {
                        // Repeated presses of one key are each added, so each needs its own
                        // release; for example A↓, A↓, A↑ leaves one "A" open.
                        key_checks.Add(info.key);
                    }
                    else
                    {

                        // A release with no open press of the same key stops the save and names
                        // that key.
                        if (key_checks.Contains(info.key))
                        {
                            key_checks.Remove(info.key);
                        }
                        else
                        {
                            MessageBoxHelper.Info(string.Format((string)System.Windows.Application.Current.Resources["macro_record_tips2"], info.key),
                                Utility.LanguageString("tips"), callback =>
                            {

                            }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                            return;
                        }
                    }
                    // The shown interval becomes the base that normal mode restores later, so a
                    // locked or zero interval saved here replaces the recorded timing.
                    info.interval_orginal = info.interval;
                    if (info.key_message == "")
                    {
                        MessageBoxHelper.Info(string.Format((string)System.Windows.Application.Current.Resources["macro_record_tips3"], info.key),
                            Utility.LanguageString("tips"), callback =>
                            {

                            }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                        return;
                    }
                    // The fields are joined with single spaces, so an empty device gives two
                    // spaces in a row, which list_box_SelectionChanged reads back as an empty
                    // field.
                    infos[index] = string.Format("{0} {1} {2} {3} {4} {5}", info.id, info.interval,
                        info.device, info.flag, info.key, info.key_message);
                }

                // For example A↓, B↓, A↑ leaves "B" here, and the message lists it.
                if (key_checks.Count > 0)
                {
                    MessageBoxHelper.Info(string.Format((string)System.Windows.Application.Current.Resources["macro_record_tips1"], string.Join(",", key_checks)),
                        Utility.LanguageString("tips"), callback =>
                        {

                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    return;
                }
                selMacro.MacroInfos = infos;
                selMacro.status = curStatus;


                bool replaced = false;
                // Replaces the stored macro with the same id, or appends it if none matches.
                for (int index = 0; index < JsonData.mouseMacro.Count; index++)
                {
                    Macro tempMacro = JsonData.mouseMacro[index];
                    if (tempMacro.id == selMacro.id)
                    {
                        JsonData.mouseMacro[index] = selMacro;
                        replaced = true;
                        break;
                    }
                }

                if (!replaced)
                {
                    JsonData.mouseMacro.Add(selMacro);
                }
                tip_action?.Invoke(true);
                JsonData.SaveMacro();
                InitUI();

            }
            catch (Exception ex)
            {
                // Any exception during the save is only written to the console; the user sees no
                // message.
                Console.WriteLine(ex.Message);
            }

        }

        /// <summary>
        /// 基本设置页面 UI初始化
        /// </summary>
        private void InitUI()
        {
            Stack_MacroList.IsEnabled = true;
            list_box.IsEnabled = true;
            if (selMacro != null)
            {
                list_box.SelectedItem = selMacro;
            }
            Grid_MacroDetails.IsEnabled = true;
        }
        #endregion

        #region 键盘事件

        /// <summary>
        /// Turns one keyboard event into a step while recording or inserting. It skips repeats of
        /// the same key state, stops at 50 steps and derives the interval from the time since the
        /// previous step.
        /// </summary>
        private void ScanerHook_KeborderEvent(KeyEventArgs keyEvent)
        {
            // Keys held with Alt arrive as Key.System, and the real key is in SystemKey.
            Key key = keyEvent.Key == Key.System ? keyEvent.SystemKey : keyEvent.Key;
            string keyState = string.Format("{0} {1}", key, keyEvent.IsDown);
            buttonStatus.IsEdit = true;
            // k_event holds the last "Key IsDown" pair, for example "A True"; auto-repeat while a
            // key is held sends the same pair again, so only the first press and the release
            // become steps.
            if (k_event == null)
            {
                k_event = keyState;
            }
            else
            {
                if (!k_event.Equals(keyState))
                {
                    k_event = keyState;
                }
                else
                {
                    return;
                }
            }

            // A macro holds at most 50 steps; further keys only bring up a message.
            if (macroInfos.Count >= 50)
            {

                MessageBoxHelper.Info(Utility.LanguageString("macro_record_tips4"),
                    Utility.LanguageString("tips"), callback =>
                        {

                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                return;
            }
            else
            {
                MacroInfo step = new MacroInfo();
                // Ticks are 100ns units, so dividing by 10000 gives a millisecond timestamp that
                // serves as both id and timing source.
                step.id = DateTime.Now.Ticks / 10000;
                step.key = key.ToString();
                // Digit keys are stored without their prefix, for example "D5" → "5" and "NumPad5"
                // → "5".
                if (step.key.Length == 2 && step.key.StartsWith("D"))
                {
                    step.key = step.key.Replace("D", "");
                }
                step.key = step.key.Replace("NumPad", "");
                // The code stored for a keyboard step is its Windows virtual-key number as decimal
                // text.
                step.key_message = KeyInterop.VirtualKeyFromKey(key).ToString();

                step.flag = keyEvent.IsDown ? "↓" : "↑";
                // previous is reset when recording or insert mode starts, so the first step after
                // that gets 0ms.
                if (previous == 0)
                {
                    step.interval_orginal = "0ms";
                }
                else
                {
                    // For example a step at id 1500 after a previous id of 1200 gets "300ms".
                    step.interval_orginal = string.Format("{0}ms", step.id - previous);
                }
                // The shown interval follows the chosen mode: the recorded time, the locked value
                // from text_lock, or zero.
                if (radio_normal.IsChecked.Value)
                {
                    step.interval = step.interval_orginal;
                }
                else if (radio_lock.IsChecked.Value)
                {
                    step.interval = text_lock.Text + "ms";
                }
                else
                {
                    step.interval = "0ms";
                }
                previous = step.id;
                step.device = "";
                // In insert mode each new step goes at insert_index, which then moves on, so
                // consecutive inserted steps keep their order.
                if (record_mode == 2)
                {
                    macroInfos.Insert(insert_index, step);
                    insert_index++;
                }
                else
                {
                    macroInfos.Add(step);
                }
            }
        }

        #endregion

        #region UI事件

        /// <summary>
        /// A selected macro has its step strings parsed into a new macroInfos, and its interval
        /// mode is restored on the radio buttons. A click on empty space keeps the current macro
        /// unless it no longer exists in JsonData.mouseMacro.
        /// </summary>
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e != null && e.AddedItems.Count > 0)  //点击宏列表
            {
                string interval = "";
                selMacro = new Macro();
                selMacro = (Macro)e.AddedItems[0];
                list_info.DataContext = null;
                buttonStatus.IsEdit = false;
                buttonStatus.enable22 = false;

                macroInfos = new ObservableCollection<MacroInfo>();
                for (int index = 0; index < selMacro.MacroInfos.Length; index++)
                {
                    string k_info = selMacro.MacroInfos[index];
                    // An entry like "638 0ms  ↓ A 65" splits into "638", "0ms", "", "↓", "A",
                    // "65", which are the six fields read below.
                    string[] infos = k_info.Split(' ');
                    // An entry with fewer than six fields or a non-numeric id ends loading here,
                    // before the steps are bound to list_info.
                    if (infos.Length < 6 || !long.TryParse(infos[0], out long id))
                    {
                        return;
                    }
                    MacroInfo step = new MacroInfo();
                    step.id = id;
                    step.interval = infos[1];
                    step.interval_orginal = infos[1];
                    step.device = infos[2];
                    step.flag = infos[3];
                    step.key = infos[4];
                    step.key_message = infos[5];
                    macroInfos.Add(step);
                    // Keeps the last step's interval so that locked mode can show it as the lock
                    // value.
                    interval = step.interval;
                }
                buttonStatus.enable21 = true;
                // Macros without a stored mode are treated as normal mode "0".
                if (selMacro.status == null)
                {
                    selMacro.status = "0";
                }
                curStatus = selMacro.status;
                // Checking a radio button can raise radio_Checked, which rewrites each step's
                // interval for that mode. For locked mode the lock box then shows the last step's
                // interval, for example "120ms" → "120".
                switch (curStatus)
                {
                    case "1":
                        radio_lock.IsChecked = true;
                        text_lock.Text = interval.Replace("ms", "");
                        break;
                    case "2":
                        radio_zero.IsChecked = true;
                        text_lock.Text = "50";
                        break;
                    default:
                        radio_normal.IsChecked = true;
                        text_lock.Text = "50";
                        break;
                }

                list_info.DataContext = macroInfos;
                buttonStatus.check_selmacro(macroInfos, true);
            }
            else //点击空白区域
            {
                Macro lastmacro = null;
                if (selMacro != null)
                {
                    lastmacro = JsonData.mouseMacro.FirstOrDefault((m) => { return m.id.Equals(selMacro.id); });
                }
                // Clears the steps and buttons only when the selected macro has been removed from
                // the list, as after a delete.
                if (lastmacro == null)
                {
                    selMacro = null;
                    list_info.DataContext = null;
                    buttonStatus.selInfo = null;
                    buttonStatus.nomacro_style();
                }
            }
        }

        /// <summary>
        /// Makes the clicked step the one to edit, shows its interval without "ms", and points
        /// insert_index at it. Edit buttons are enabled only while not recording or inserting.
        /// </summary>
        private void list_info_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                buttonStatus.selInfo = ((MacroInfo)e.AddedItems[0]);
                text_interval.Text = buttonStatus.selInfo.interval.Replace("ms", "");
                insert_index = macroInfos.IndexOf(buttonStatus.selInfo);
                if (!(record_mode == 1 || record_mode == 2))
                {
                    buttonStatus.enable7 = true;
                    buttonStatus.enable22 = true;
                }
            }
            else
            {
                buttonStatus.selInfo = null;
                buttonStatus.enable7 = false;
            }
        }

        /// <summary>
        /// The list grows as steps are added, so this keeps the newest step in view when recording
        /// and the insertion point in view when inserting.
        /// </summary>
        private void list_info_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (record_mode == 1)
            {
                list_info.SelectedIndex = list_info.Items.Count - 1;
                list_info.ScrollIntoView(list_info.SelectedItem);
            }
            else if (record_mode == 2)
            {
                list_info.SelectedIndex = insert_index;
                list_info.ScrollIntoView(list_info.SelectedItem);
            }
            else if (list_info.Items.Count == 0 && buttonStatus != null)
            {
                buttonStatus.enable3 = false;
                buttonStatus.enable4 = false;
            }
        }

        #endregion

        #region 快捷键

        /// <summary>
        /// While recording or inserting, every key down and key up becomes a step, and marking the
        /// event handled keeps it away from the page's controls.
        /// </summary>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (record_mode == 1 || record_mode == 2)
            {
                ScanerHook_KeborderEvent(e);
                e.Handled = true;
            }
        }

        private void Page_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (record_mode == 1 || record_mode == 2)
            {
                ScanerHook_KeborderEvent(e);
                e.Handled = true;
            }
        }
        #endregion

        #region 键盘延迟输入

        /// <summary>
        /// Blocks any typed text that does not parse as a short, so letters and a lone '-' never
        /// reach the interval box.
        /// </summary>
        private void text_interval_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            short t;
            if (!(short.TryParse(e.Text, out t))) e.Handled = true;
        }
        /// <summary>
        /// Lets only Back, Delete, the top-row digits and the keypad digits through; the Key enum
        /// keeps D0–D9 and NumPad0–NumPad9 as continuous ranges, which the range checks rely on.
        /// </summary>
        private void text_interval_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            int inputKey = (int)e.Key;
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                e.Handled = false;
            }
            else
            {
                if (inputKey >= (int)Key.D0 && inputKey <= (int)Key.D9)
                {
                    e.Handled = false;
                }
                else
                {
                    if (inputKey >= (int)Key.NumPad0 && inputKey <= (int)Key.NumPad9)
                    {
                        e.Handled = false;
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
            }
        }
        #endregion 

        #region 修改属性

        /// <summary>
        /// k_event is the last "Key IsDown" pair recorded, used to drop repeats; newKeyMessage is
        /// the code that FindKeyPair writes for a keyboard step.
        /// </summary>
        string k_event = null;
        string newKeyMessage = "";
        /// <summary>
        /// Mouse shows the button list and puts the English name of its item into text_button;
        /// keyboard shows the text box. FindKeyPair later uses the visibility of cb_button to tell
        /// the two apart.
        /// </summary>
        private void cb_operation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                if (e.AddedItems[0].ToString() == Utility.LanguageString("macro_mouse_buttons"))
                {
                    text_button.Visibility = Visibility.Collapsed;
                    if (cb_button.SelectedItem != null)
                    {
                        text_button.Text = dictMouseButton[cb_button.SelectedItem.ToString()];
                    }
                    cb_button.SelectedIndex = 0;
                    cb_button.Visibility = Visibility.Visible;
                }
                else
                {
                    cb_button.Visibility = Visibility.Collapsed;
                    text_button.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Puts the English button name into text_button, which FindKeyPair stores as key and looks
        /// up in dictMouseButtonValue.
        /// </summary>
        private void cb_button_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                text_button.Text = dictMouseButton[e.AddedItems[0].ToString()];
                Console.WriteLine(text_button.Text);
            }
        }

        /// <summary>
        /// Each entry is a key name and the text shown for it, separated by one space;
        /// text_button_PreviewKeyDown splits them into dic_escapes on first use.
        /// </summary>
        string[] escapes = { "LeftCtrl Ctrl", "RightCtrl Ctrl", "LeftShift Shift", "RightShift Shift", "LeftAlt Alt", "RightAlt Alt",
            "LWin Win","RWin Win","Oem3 `","OemMinus -","OemPlus =",
            "Subtract -",  "Add +","Decimal .","OemQuestion /","OemPeriod .", "OemComma ,","OemQuotes '","Oem1 ;","Oem5 \\",
            "Oem6 ]","OemOpenBrackets [","Divide /","Multiply *"};
        /// <summary>
        /// Modifier keys that text_button shows by their own name and tracks in listSystemKey.
        /// </summary>
        Key[] systemKeys = { Key.LeftAlt, Key.RightAlt, Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift, Key.LWin, Key.RWin };

        Dictionary<string, string> dic_escapes = null;

        List<Key> listSystemKey = null;
        /// <summary>
        /// Shows the pressed key in text_button and sets newKeyMessage to its virtual-key number.
        /// Modifiers are shown by name, symbol keys by their character, and digits without their
        /// prefix.
        /// </summary>
        private void text_button_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (string item in escapes)
                {
                    string[] info = item.Split(' ');
                    if (info.Length == 2)
                    {
                        dic_escapes.Add(info[0], info[1]);
                    }
                }
            }
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;

            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>();
            }

            if (systemKeys.Contains(key))
            {
                if (e.IsDown)
                {
                    bool isin = false;
                    foreach (Key ke in listSystemKey)
                    {
                        // Compares the last three letters of the names, for example "trl" for
                        // LeftCtrl and RightCtrl, so the left and right keys of one modifier are
                        // tracked once.
                        string suffix = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
                        if (ke.ToString().ToLower().Contains(suffix))
                        {
                            isin = true;
                            break;
                        }
                    }
                    if (!isin)
                    {
                        listSystemKey.Add(key);
                    }
                }
                else
                {
                    if (listSystemKey.Contains(key))
                    {
                        listSystemKey.Remove(key);
                    }
                }
                // Modifiers are shown by their raw name, for example "LeftCtrl", because this
                // branch returns before the dic_escapes lookup.
                text_button.Text = key.ToString();

                newKeyMessage = KeyInterop.VirtualKeyFromKey(key).ToString();
                return;
            }

            TextBox textBox = (TextBox)sender;
            int inputKey = (int)key;
            string showKey = "";
            // For example OemMinus is shown as "-" and Divide as "/".
            if (dic_escapes.ContainsKey(key.ToString()))
            {
                showKey = dic_escapes[key.ToString()];
            }
            else
            {

                if (inputKey >= (int)Key.D0 && inputKey <= (int)Key.D9)
                {
                    // D7 is shown as "7" by its offset from D0, and "NumPad3" becomes "3" once the
                    // prefix is stripped.
                    showKey = (inputKey - (int)Key.D0).ToString();
                }
                else
                {
                    showKey = key.ToString();
                }
                showKey = showKey.Replace("NumPad", "");

            }
            textBox.Text = showKey;

            newKeyMessage = KeyInterop.VirtualKeyFromKey(key).ToString();
            // Handled stops the key's own character from also being typed into the box, so it
            // shows only the text set above.
            e.Handled = true;
        }

        #endregion

        #region 按键配对
        /// <summary>
        /// Applies the edited key to the selected step and to its partner: the nearest earlier
        /// press for a release, or the nearest later release for a press. Both must change together
        /// or SaveCurMacro will find an unmatched pair.
        /// </summary>
        private void FindKeyPair()
        {
            MacroInfo keyInfo = new MacroInfo();
            Console.WriteLine(buttonStatus.selInfo.key);
            int position = -1;
            string flag = "";
            // The selected step is found by id to get its position and flag.
            for (int index = 0; index < macroInfos.Count; index++)
            {
                MacroInfo step = macroInfos[index];
                if (step.id == buttonStatus.selInfo.id)
                {
                    position = index;
                    flag = step.flag;
                    break;
                }
            }

            if (flag == "↑")
            {
                for (int index = position - 1; index >= 0; index--)
                {
                    keyInfo = macroInfos[index];
                    // The partner is matched on the old key, so this search has to run before the
                    // selected step's key is overwritten below.
                    if (keyInfo.key == buttonStatus.selInfo.key && keyInfo.flag != flag)
                    {
                        macroInfos[index].key = text_button.Text;
                        if (cb_button.Visibility == Visibility.Visible)
                        {
                            // The partner of a release is a press, so it gets the full button
                            // code.
                            macroInfos[index].key_message = dictMouseButtonValue[text_button.Text]; ;
                        }
                        else
                        {
                            macroInfos[index].key_message = newKeyMessage;
                        }
                        break;
                    }
                }
            }
            else
            {
                for (int index = position + 1; index < macroInfos.Count; index++)
                {
                    keyInfo = macroInfos[index];
                    if (keyInfo.key == buttonStatus.selInfo.key && keyInfo.flag != flag)
                    {
                        macroInfos[index].key = text_button.Text;
                        if (cb_button.Visibility == Visibility.Visible)
                        {
                            // The partner of a press is a release, so it gets the button code's
                            // first two characters plus "0000", for example "041000" → "040000".
                            macroInfos[index].key_message = dictMouseButtonValue[text_button.Text].Substring(0, 2) + "0000";
                        }
                        else
                        {
                            macroInfos[index].key_message = newKeyMessage;
                        }
                        break;
                    }
                }
            }
            // The selected step gets the text up to the first space as its key, and a press or
            // release code matching its own flag.
            buttonStatus.selInfo.key = text_button.Text.Split(' ')[0];
            if (cb_button.Visibility == Visibility.Visible)
            {
                if (buttonStatus.selInfo.flag == "↑")
                {
                    buttonStatus.selInfo.key_message = dictMouseButtonValue[text_button.Text].Substring(0, 2) + "0000";
                }
                else
                {
                    buttonStatus.selInfo.key_message = dictMouseButtonValue[text_button.Text];
                }
            }
            else
            {
                buttonStatus.selInfo.key_message = newKeyMessage;
            }

        }

        #endregion
        #region 录制设置
        /// <summary>
        /// Manually keeps the three radio buttons exclusive and rewrites each step's shown
        /// interval: the recorded value, the locked value (50 if the box is empty), or 0ms. It then
        /// records the mode if there are steps.
        /// </summary>
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton btn = (RadioButton)sender;
            switch (btn.Tag)
            {
                case "0": //默认录制间隔
                    radio_lock.IsChecked = false;
                    radio_zero.IsChecked = false;
                    foreach (MacroInfo macro in macroInfos)
                    {
                        macro.interval = macro.interval_orginal;
                    }
                    break;
                case "1"://间隔锁定
                    radio_normal.IsChecked = false;
                    radio_zero.IsChecked = false;
                    if (text_lock.Text.Length == 0)
                    {
                        text_lock.Text = "50";
                    }

                    foreach (MacroInfo macro in macroInfos)
                    {
                        macro.interval = text_lock.Text + "ms";
                    }
                    break;
                case "2"://间隔为零
                    radio_normal.IsChecked = false;
                    radio_lock.IsChecked = false;
                    foreach (MacroInfo macro in macroInfos)
                    {
                        macro.interval = "0ms";
                    }
                    break;
            }

            if (macroInfos.Count != 0)
            {
                MarkStatus(btn.Tag.ToString());
            }
        }

        /// <summary>
        /// 记录当前状态
        /// </summary>
        /// <param name="tag"></param>
        private void MarkStatus(string tag)
        {
            if (selMacro == null)
            {
                return;
            }
            curStatus = tag;
            if (curStatus != selMacro.status)
            {
                buttonStatus.enable6 = true;
            }
            else
            {
                buttonStatus.enable6 = false;
            }
        }

        /// <summary>
        /// Strips spaces from the lock value and, in locked mode, applies it at once to each step
        /// and enables save.
        /// </summary>
        private void text_lock_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            textBox.Text = textBox.Text.Replace(" ", "");
            if (macroInfos == null || !radio_lock.IsChecked.Value)
            {
                return;
            }
            foreach (MacroInfo macro in macroInfos)
            {
                macro.interval = textBox.Text + "ms";
            }
            if (macroInfos.Count != 0)
            {
                buttonStatus.enable6 = true;
            }
        }

        #endregion

        #region 输入法切换

        /// <summary>
        /// Switches the current input language to the installed one whose culture name matches
        /// cultureType; if none is installed, nothing changes.
        /// </summary>
        private static void SwitchToLanguageMode(string cultureType)
        {
            var cultures = System.Windows.Forms.InputLanguage.InstalledInputLanguages;
            if (cultures.Cast<System.Windows.Forms.InputLanguage>().Any(i => i.Culture.Name == cultureType))
            {
                System.Windows.Forms.InputLanguage.CurrentInputLanguage = System.Windows.Forms.InputLanguage.FromCulture(System.Globalization.CultureInfo.GetCultureInfo(cultureType));
            }
        }

        #endregion
    }
}
