/*
 * Edits mouse macros: a list of named macros, each stored as an array of space-separated step
 * strings, and for the selected one an editable list of key and mouse steps. Selecting a macro in
 * list_box parses its strings into macroInfos, which list_info shows. Recording and insert modes
 * capture the page's key events into that collection, and edit, delete and timing actions change
 * it until SaveCurMacro checks the press/release pairing and writes it back into
 * JsonData.mouseMacro. Button_Click dispatches every toolbar action by the button's Tag, and
 * record_mode, selMacro, macroInfos and insert_index are the state those handlers share. Macros
 * can also be created, renamed, deleted, exported to and imported from "↖"-separated text files,
 * and insert mode swaps the system keyboard layout while it runs.
 */
using L8Driver;
using L8Air.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace L8Air
{
    /// <summary>
    /// PageMacro.xaml 的交互逻辑
    /// </summary>
    public partial class PageMacro : Page
    {
        private static PageMacro _instance;

        /// <summary>
        /// Returns one shared page, building it on the first read and returning the same object on
        /// every later read.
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
        /// Holds the enable flags and styles the toolbar binds to. It becomes the page's
        /// DataContext when the page is shown, and a new one replaces it whenever the page appears
        /// with no macro selected.
        /// </summary>
        public MacroButtonStatus buttonStatus { get; set; }

        /// <summary>
        /// Steps of the selected macro, parsed by list_box_SelectionChanged. It is null while no
        /// macro is loaded or the page is hidden, which is why record start checks it.
        /// </summary>
        private ObservableCollection<MacroInfo> macroInfos;//存放的宏段

        /// <summary>
        /// Set from list_box's selection; SaveCurMacro writes the steps back into this object and
        /// then into JsonData.mouseMacro by matching id.
        /// </summary>
        private Macro selMacro;// 当前选中的宏
        /// <summary>
        /// Position in macroInfos where insert mode puts the next captured step;
        /// list_info_SelectionChanged sets it to the selected step's index and each insert advances
        /// it by one.
        /// </summary>
        private int insert_index;//宏插入位置

        #region win10加载系统指定输入法
        /// <summary>  
        /// 向窗口投递消息  
        /// </summary>  
        /// <param name="hwnd">窗口句柄</param>  

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        private extern static bool PostMessage(int hwnd, uint msg, IntPtr wparam, IntPtr lparam);//解决win10更改lppakl无效

        /// <summary>  
        /// 加载新键盘布局
        /// </summary>  
        /// <param name="pwszKLID">键盘布局字符串</param> 
        /// <param name="flags">控制选项</param> 
        [DllImport("user32.dll", EntryPoint = "LoadKeyboardLayout")]
        private static extern IntPtr LoadKeyboardLayout(string pwszKLID, uint flags);
        #endregion

        /// <summary>
        /// Called with true after a successful SaveCurMacro; it may be left null.
        /// </summary>
        public Action<bool> tip_action;

        /// <summary>
        /// Keys pressed but not yet released while SaveCurMacro walks the steps; any still listed
        /// at the end are reported to the user.
        /// </summary>
        private List<string> key_checks;
        /// <summary>
        /// Maps a key name to its displayed text; built from escapes on first use by
        /// text_button_PreviewKeyDown.
        /// </summary>
        Dictionary<string, string> dic_escapes;
        /// <summary>
        /// Modifier keys currently held in the step editor, with at most one entry per modifier
        /// kind by the suffix check in text_button_PreviewKeyDown.
        /// </summary>
        List<Key> listSystemKey; //判断记录系统按键，是否需要重复（最终实现一键多组合）

        public PageMacro()
        {
            InitializeComponent();
        }

        int checkedCount = 0;

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // An "ENABLE" notification switches the whole page on or off with its payload, which
            // is cast dynamically to bool.
            CZNotification.Add("ENABLE", obj => IsEnabled = (dynamic)obj);

            // On "MODULECHANGE" the selected macro is dropped and the step list unbound; the
            // unbinding goes through Dispatcher.Invoke so it runs on the page's UI thread
            // whichever thread raises the notification.
            CZNotification.Add("MODULECHANGE", obj =>
            {
                selMacro = null;
                this.Dispatcher.Invoke(() =>
                {
                    list_info.DataContext = null;
                });
            });

            // Index 0 is the mouse choice and 1 the keyboard choice; the step editor in
            // Button_Click case "8" sets these same indexes.
            cb_operation.Items.Clear();
            cb_operation.Items.Add(L8Driver.Utility.LanguageString("macro_mouse_buttons"));
            cb_operation.Items.Add(L8Driver.Utility.LanguageString("macro_keyboard_keys"));
            cb_operation.SelectedIndex = 0;

            // The five buttons are added in the order Left, Right, Middle, Forward, Backward, the
            // same order as the first five values of dictMouseButton, so an index found among
            // those values selects the matching item.
            cb_button.Items.Clear();
            cb_button.Items.Add(L8Driver.Utility.LanguageString("button_left"));
            cb_button.Items.Add(L8Driver.Utility.LanguageString("button_right"));
            cb_button.Items.Add(L8Driver.Utility.LanguageString("button_middle"));
            cb_button.Items.Add(L8Driver.Utility.LanguageString("button_forward"));
            cb_button.Items.Add(L8Driver.Utility.LanguageString("button_backward"));
            cb_button.SelectedIndex = 0;
        }

        /// <summary>
        /// Showing the page re-enables the lists and restores button state; hiding it drops the
        /// selection and ends any recording or insert run.
        /// </summary>
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                InitUI();

                // With no selection a fresh button state gets the no-macro style; otherwise the
                // existing one is rechecked against the loaded steps.
                if (selMacro == null)
                {
                    buttonStatus = new MacroButtonStatus();
                    buttonStatus.nomacro_style();
                }
                else
                {
                    buttonStatus.check_selmacro(macroInfos, true);
                }

                // Binds the macro list and the toolbar on each show, so a newly created
                // buttonStatus reaches the bindings.
                list_box.DataContext = JsonData.mouseMacro;
                this.DataContext = buttonStatus;
            }
            else
            {
                // Forgetting selMacro and macroInfos means the next show starts with no macro, and
                // record start is refused until one is chosen.
                selMacro = null;
                macroInfos = null;
                list_box.SelectedIndex = -1;

                Grid_Rename.Visibility = Visibility.Collapsed;
                Grid_Edit.Visibility = Visibility.Hidden;

                // This stops recording or insert mode when the page is hidden. The null event
                // args are fine because neither branch reads them.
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

        /// <summary>
        /// Value 3 is what a toggle-off leaves behind; every check in this page tests only for 1 or
        /// 2, so 3 behaves like idle.
        /// </summary>
        private int record_mode = -1;//-1-空闲 1-录制 2-插入 3-停止
        /// <summary>
        /// This is the ms timestamp of the last recorded step; 0 means none since recording started
        /// or stopped, or insert mode started.
        /// </summary>
        long previous = 0;
        /// <summary>
        /// Dispatches all toolbar buttons by their Tag string. The hide path in
        /// Page_IsVisibleChanged also calls it directly with the record or insert button to toggle
        /// those modes off.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;

            this.Focus();

            switch (button.Tag.ToString())
            {
                case "1":// start record
                    // Recording needs a selected macro to take the steps; stopping always works.
                    if (macroInfos == null && record_mode != 1) break;
                    // Toggles between recording (1) and the stopped state (3).
                    record_mode = record_mode == 1 ? 3 : 1;

                    // The label, the two images and the red or transparent background mirror the
                    // new state; enable21 is cleared while recording and set again when it stops.
                    Txt_StartRecord.Text = (record_mode == 1 ? L8Driver.Utility.LanguageString("macro_record_stop") : L8Driver.Utility.LanguageString("macro_record_start"));
                    if (record_mode == 1)
                    {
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

                    buttonStatus.record_style(record_mode, macroInfos);
                    list_box.IsEnabled = buttonStatus.enablelist;
                    previous = 0;
                    break;
                case "3"://insert
                    // Toggles insert mode (2) and the stopped state (3).
                    record_mode = record_mode == 2 ? 3 : 2;

                    Txt_Insert.Text = record_mode == 2 ? L8Driver.Utility.LanguageString("macro_insert_stop") : L8Driver.Utility.LanguageString("macro_insert_key");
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

                        // On entering insert mode the current input language's culture name is
                        // checked, and languageBack remembers whether it was "zh-CN" so stopping
                        // can switch back.
                        Console.WriteLine(GetCultureType());
                        if (GetCultureType() == "zh-CN")
                        {
                            languageBack = true;
                        }
                        else
                        {
                            languageBack = false;
                        }
                        // Broadcasts an input-language change request to all top-level windows,
                        // passing the handle of the layout loaded and activated from the en string
                        // as lParam.
                        PostMessage(HWND_BROADCAST, WM_INPUTLANGCHANGEREQUEST, IntPtr.Zero, LoadKeyboardLayout(en, KLF_ACTIVATE));//改变当前输入法

                        Console.WriteLine(GetCultureType());
                        previous = 0;

                        // Moves the selection to the first step; list_info_SelectionChanged
                        // derives insert_index from whichever step is selected.
                        list_info.SelectedIndex = 0;
                    }
                    else
                    {
                        // Only loads the cn layout if the language was "zh-CN" when insert mode
                        // began; otherwise the layout is left as it is.
                        if (languageBack)
                        {
                            PostMessage(HWND_BROADCAST, WM_INPUTLANGCHANGEREQUEST, IntPtr.Zero, LoadKeyboardLayout(cn, KLF_ACTIVATE));//改变当前输入法
                        }
                    }

                    break;
                case "4"://删除插入
                    // Finds the step with the largest id; for recorded steps ids are millisecond
                    // capture times, so this is the latest captured. With equal ids the later one
                    // in the list wins because of <=. For ids 500, 900 and 700 the 900 step is
                    // removed.
                    MacroInfo last = null;
                    foreach (MacroInfo info in macroInfos)
                    {
                        if (last == null)
                        {
                            last = info;
                        }
                        else
                        {
                            if (last.id <= info.id)
                            {
                                last = info;
                            }
                        }
                    }

                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, macroInfos);

                    // With an empty step list, last stays null and nothing is removed.
                    macroInfos.Remove(last);
                    break;
                case "5"://删除
                    // Clears every step of the loaded macro and returns to idle; the stored macro
                    // keeps its steps until a save.
                    record_mode = -1;
                    macroInfos.Clear();
                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, macroInfos);
                    break;
                case "6"://保存
                    record_mode = -1;

                    SaveCurMacro();
                    break;
                case "7":
                    // Applies the edit grid: the interval box becomes the step's interval, with an
                    // empty box giving "0ms", then FindKeyPair renames the step and its partner
                    // press or release.
                    if (buttonStatus.selInfo != null)
                    {
                        if (text_interval.Text.Length == 0)
                        {
                            text_interval.Text = "0";
                        }

                        buttonStatus.selInfo.interval = text_interval.Text + "ms";

                        FindKeyPair();

                        Grid_Edit.Visibility = Visibility.Hidden;
                    }
                    break;
                case "8":
                    // Opens the edit grid for the selected step, filled from it; with no selected
                    // step a tip is shown instead.
                    if (buttonStatus.selInfo != null)
                    {
                        if (text_interval.Text.Equals(""))
                        {
                            text_interval.Text = "0";
                        }

                        buttonStatus.selInfo.interval = text_interval.Text + "ms";

                        // Starts from the step's current code, so applying the edit without
                        // pressing a new key keeps the code unchanged.
                        newKeyMessage = buttonStatus.selInfo.key_message;
                        //左右键 需要修改按键映射值
                        // A mouse step has a mouse code ("04xxxx") as key_message; the Left and
                        // Right arrow keys share its name but store a virtual-key number.
                        bool isMouseStep = false;
                        // For example, key "Left" with a key_message starting "04" opens as a
                        // mouse step; key "Left" with a code not starting "04" opens as a keyboard
                        // step.
                        foreach (string key in dictMouseButton.Keys)
                        {
                            if (key == buttonStatus.selInfo.key && buttonStatus.selInfo.key_message.StartsWith("04"))
                            {
                                isMouseStep = true;
                                break;
                            }
                        }

                        if (isMouseStep)
                        {
                            cb_operation.SelectedIndex = 0;
                            // Values are scanned in the order written, so "Middle" is first found
                            // at index 2, which is the middle-button item added in Page_Loaded.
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
                        MessageBoxDemo.Components.MessageBoxHelper.Info(L8Driver.Utility.LanguageString("macro_record_tips5"), L8Driver.Utility.LanguageString("tips"), (callback) => { }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    }

                    break;
                case "10":// create
                    // Tag "0" tells SaveMacroName to create a new macro from the typed name; "1",
                    // set for rename, makes it change selMacro's title instead.
                    Grid_Rename.Visibility = Visibility.Visible;
                    Grid_Rename.Tag = "0";
                    CreateMacro();
                    Txt_NewName.Focus();

                    buttonStatus.create_style(true, macroInfos);

                    break;
                case "11":// rename
                    Grid_Rename.Visibility = Visibility.Visible;
                    Grid_Rename.Tag = "1";
                    RenameMacro();

                    buttonStatus.create_style(true, macroInfos);
                    break;
                case "12":// delete
                    if (selMacro != null)
                    {
                        DeleteSelectMacro();
                    }
                    break;
                case "13":// import
                    // Persists the macro list straight after the import, so the imported macro is
                    // stored without a separate save.
                    ReadOtherConfig();
                    L8Air.Common.JsonData.SaveMacro();

                    break;
                case "14":// export
                    SaveMacorFile();
                    break;
                case "20":// save
                    // SaveMacroName leaves the rename grid open on a blank or duplicate name; the
                    // button style and list are restored either way.
                    SaveMacroName();

                    buttonStatus.create_style(false, macroInfos);
                    list_box.IsEnabled = true;
                    break;
                case "21":// cancel
                    // Cancel re-enables the macro list and details and reselects selMacro through
                    // InitUI.
                    InitUI();
                    list_box.IsEnabled = true;
                    Grid_Rename.Visibility = Visibility.Collapsed;

                    buttonStatus.create_style(false, macroInfos);
                    break;
            }
        }

        //保存名称
        private void SaveMacroName()
        {
            // Spaces are removed only for this emptiness test, so a name of only spaces is
            // rejected while "a b" passes.
            if (Txt_NewName.Text.Replace(" ", "").Equals(""))
            {

                            MessageBoxDemo.Components.MessageBoxHelper.Info(L8Driver.Utility.LanguageString("macro_enter_name_tips"),L8Driver.Utility.LanguageString("tips"), (callback) => { }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
            }
            else
            {
                // 重名检查
                Macro macro = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(Txt_NewName.Text));
                // The duplicate check compares the raw text exactly against every existing title.
                if (macro != null)
                {
                            MessageBoxDemo.Components.MessageBoxHelper.Info(string.Format( (string)Application.Current.Resources[("macro_enter_name_tips2")],Txt_NewName.Text),L8Driver.Utility.LanguageString("tips"), (callback) => { }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                }
                else
                {
                    switch (Grid_Rename.Tag.ToString())
                    {
                        case "0":// 创建
                            Macro new_macro = new Macro();
                            // The creation time in ticks, as text, becomes the id that saves and
                            // button assignments match on.
                            new_macro.id = DateTime.Now.Ticks.ToString();
                            new_macro.title = Txt_NewName.Text;
                            new_macro.MacroInfos = new string[0];

                            JsonData.mouseMacro.Add(new_macro);
                            // Selects the macro just added, which is the last entry.
                            list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                            break;
                        case "1":// 名称修改
                            // A rename stores the text trimmed.
                            selMacro.title = Txt_NewName.Text.Trim();
                            break;
                    }

                    JsonData.SaveMacro();
                    // Each of the eight button slots checked here that is bound to this macro's id
                    // takes the new title, so the names shown for assignments stay current.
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



                    Grid_Rename.Visibility = Visibility.Collapsed;
                }

                // Runs after any non-blank name, even a duplicate, restoring the lists and the
                // selection.
                InitUI();
            }
        }

        //创建宏
        private void CreateMacro()
        {
            // Locks the macro list and details while the name grid is open; button "20" or "21"
            // unlocks them.
            Stack_MacroList.IsEnabled = false;
            Grid_MacroDetails.IsEnabled = false;
            Grid_Rename.Visibility = Visibility.Visible;
            Txt_NewName.Text = "";

            list_box.IsEnabled = false;
        }

        //改变宏
        private void RenameMacro()
        {
            // Same lock as CreateMacro, with the name box prefilled by the current title.
            Stack_MacroList.IsEnabled = false;
            Grid_MacroDetails.IsEnabled = false;
            Grid_Rename.Visibility = Visibility.Visible;
            Txt_NewName.Text = selMacro.title;

            list_box.IsEnabled = false;

        }

        //删除宏
        private void DeleteSelectMacro()
        {
                // Asks for confirmation; every change happens inside the callback and only after
                // OK.
                MessageBoxDemo.Components.MessageBoxHelper.Ask( string.Format((string)Application.Current.Resources["macro_delete_tips"],selMacro.title), L8Driver.Utility.LanguageString("tips"), (callback) => 
                {
                    if (callback == MessageBoxResult.OK)
                    {
                        // The loop stops right after Remove instead of enumerating the changed
                        // collection further. Clearing the selection and calling
                        // list_box_SelectionChanged with nulls takes its else branch, which finds
                        // the macro gone and resets the step view.
                        foreach (Macro macro in JsonData.mouseMacro)
                        {
                            if (macro.id == selMacro.id)
                            {
                                JsonData.mouseMacro.Remove(macro);
                                list_box.SelectedIndex = -1;
                                list_box_SelectionChanged(null, null);
                                break;
                            }
                        }

                        JsonData.SaveMacro();

                        InitUI();
                    }
                }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OKCancel);
        }

        //导出
        private void SaveMacorFile()
        {
            // Exports the selected macro as its title followed by every stored step, all joined by
            // "↖": a macro "M1" with steps s1 and s2 is written as "M1↖s1↖s2". A macro with no
            // steps is refused with a tip.
            if (selMacro != null)
            {
                if (selMacro.MacroInfos.Length == 0)
                {
                    MessageBoxDemo.Components.MessageBoxHelper.Info(L8Driver.Utility.LanguageString("macro_export_tips"), L8Driver.Utility.LanguageString("tips"), (callback) => { }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                }
                else
                {
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Title = L8Driver.Utility.LanguageString("macro_save_other");
                    saveFileDialog.DefaultExt = "macro";
                    saveFileDialog.Filter = "macro files (*.macro)|*.macro";
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        string macroinfos_string = string.Join("↖", selMacro.MacroInfos);
                        macroinfos_string = selMacro.title + "↖" + macroinfos_string;

                        File.WriteAllText(saveFileDialog.FileName, macroinfos_string);
                    }
                }
            }
        }

        /// <summary>
        /// Reads a .macro file in the export format and adds it as a new macro: the first "↖" part
        /// is the title and the rest are step strings copied as they are.
        /// </summary>
        private void ReadOtherConfig()
        {
            OpenFileDialog openfile = new OpenFileDialog();
            openfile.Multiselect = true;
            openfile.Title = L8Driver.Utility.LanguageString("macro_select_file");
            openfile.Filter = "macro files (*.macro)|*.macro";

            if (openfile.ShowDialog() == true)
            {
                string config_string = File.ReadAllText(openfile.FileName);
                if (!string.IsNullOrEmpty(config_string))
                {
                    string[] parts = config_string.Split('↖');

                    if (parts.Length != 0)
                    {
                        string macro_title = parts[0];
                        Macro macro = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(macro_title));
                        // A clashing title gets the lowest free numbered suffix: if "M1" and
                        // "M1(1)" exist the import is named "M1(2)". If every suffix up to 9999 is
                        // taken, the title stays as read.
                        if (macro != null)
                        {
                            for (int i = 1; i < 10000; i++)
                            {
                                macro = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals($"{macro_title}({i})"));
                                if (macro == null)
                                {
                                    macro_title = $"{macro_title}({i})";
                                    break;
                                }
                            }
                        }

                        Macro new_macro = new Macro();
                        // New id from the current ticks, as in SaveMacroName.
                        new_macro.id = DateTime.Now.Ticks.ToString();
                        new_macro.title = macro_title;
                        // One step string per part after the title, so "M1↖s1↖s2" gives two steps
                        // and a file holding only a title gives none.
                        new_macro.MacroInfos = new string[parts.Length - 1];

                        Array.Copy(parts, 1, new_macro.MacroInfos, 0, new_macro.MacroInfos.Length);

                        JsonData.mouseMacro.Add(new_macro);
                        list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Timing mode of the loaded steps: "0" keeps measured gaps, "1" locks them to text_lock
        /// and "2" sets all to 0ms; it is stored into selMacro.status on save.
        /// </summary>
        private string curStatus = "";

        //保存宏文件
        private void SaveCurMacro()
        {
            // Validates the steps, then writes them back. Each release must match a still-open
            // press of the same key, each step needs a key_message, and no press may be left open
            // at the end; any failure shows a tip and leaves the stored macro unchanged.
            try
            {
                string[] infos = new string[macroInfos.Count];

                key_checks = new List<string>();

                for (int i = 0; i < macroInfos.Count; i++)
                {
                    MacroInfo item = macroInfos[i];
                    // Every flag other than "↓" counts as a release. A↓, B↓, A↑ leaves B open, so
                    // the end check names "B"; a leading A↑ stops at once with the tips2 message
                    // for A.
                    if (item.flag.Equals("↓"))
                    {
                        key_checks.Add(item.key);
                    }
                    else
                    {
                        if (key_checks.Contains(item.key))
                        {
                            key_checks.Remove(item.key);
                        }
                        else
                        {
                            MessageBoxDemo.Components.MessageBoxHelper.Info(string.Format((string)Application.Current.Resources[("macro_record_tips2")], item.key),L8Driver.Utility.LanguageString("tips"), (callback) => { }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                            return;
                        }
                    }


                    // The shown interval becomes the one the normal-timing radio restores, so with
                    // lock at 50 every step's original gap becomes "50ms".
                    item.interval_orginal = item.interval;

                    if (item.key_message == "")
                    {
                        MessageBoxDemo.Components.MessageBoxHelper.Info(string.Format((string)Application.Current.Resources[("macro_record_tips3")], item.key),L8Driver.Utility.LanguageString("tips"), (callback) => { }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                        return;
                    }

                    // Fields are joined by single spaces in the order list_box_SelectionChanged
                    // parses them back. With an empty device, id 1000, interval 120ms, flag ↓, key
                    // A and code 65 give "1000 120ms  ↓ A 65", and the double space splits into an
                    // empty third field, keeping six parts.
                    infos[i] = $"{item.id} {item.interval} {item.device} {item.flag} {item.key} {item.key_message}";
                }

                if (key_checks.Count > 0)
                {
                    MessageBoxDemo.Components.MessageBoxHelper.Info(string.Format((string)Application.Current.Resources[("macro_record_tips1")], string.Join(",", key_checks)),L8Driver.Utility.LanguageString("tips"), (callback) => { }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                }
                else
                {
                    // The macro replaces the entry with the same id in JsonData.mouseMacro, or is
                    // appended if none has that id, before the list is saved to storage.
                    selMacro.MacroInfos = infos;
                    selMacro.status = curStatus;
                    bool replaced = false;
                    for (int i = 0; i < JsonData.mouseMacro.Count; i++)
                    {
                        Macro macro = JsonData.mouseMacro[i];
                        if (macro.id == selMacro.id)
                        {
                            JsonData.mouseMacro[i] = selMacro;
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
            }
            catch (Exception e)
            {
                // An exception is only written to the console; no tip is shown and the stored
                // macro keeps its previous steps.
                Console.WriteLine(e.Message);
            }
        }

        //设置界面的可操作性
        private void InitUI()
        {
            // Re-enables the list and details and reselects selMacro; it is the common end of
            // create, rename, delete, cancel and save.
            Stack_MacroList.IsEnabled = true;
            list_box.IsEnabled = true;

            if (selMacro != null)
            {
                list_box.SelectedItem = selMacro;
            }

            Grid_MacroDetails.IsEnabled = true;
        }

        /// <summary>
        /// Text of the last captured key event, in the form "Key IsDown"; an identical following
        /// event is dropped.
        /// </summary>
        string lastEventText = null;

        /// <summary>
        /// Code for the key chosen in the step editor; FindKeyPair writes it when a keyboard step
        /// is edited.
        /// </summary>
        string newKeyMessage = "";

        //监听按键
        private void ScanerHook_KeborderEvent(KeyEventArgs keyEvent)
        {
            // Alt combinations arrive as Key.System with the real key in SystemKey.
            Key key = keyEvent.Key == Key.System ? keyEvent.SystemKey : keyEvent.Key;
            string eventText = string.Format("{0} {1}", key, keyEvent.IsDown);

            buttonStatus.IsEdit = true;

            // Holding a key produces repeated identical down events, and only the first is kept:
            // "A True" twice records one press. The release gives "A False", which differs and is
            // kept.
            if (lastEventText == null)
            {
                lastEventText = eventText;
            }
            else
            {
                if (!lastEventText.Equals(eventText))
                {
                    lastEventText = eventText;
                }
                else return;
            }

            // At 50 steps nothing more is added; each further distinct event shows the limit tip.
            if (macroInfos.Count >= 50)
            {
                MessageBoxDemo.Components.MessageBoxHelper.Info(L8Driver.Utility.LanguageString("macro_record_tips4"), L8Driver.Utility.LanguageString("tips"), (callback) => { }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
            }
            else
            {
                MacroInfo step = new MacroInfo();
                // Ticks divided by 10000 gives milliseconds, used both as the step id and for the
                // gap to the previous step.
                step.id = DateTime.Now.Ticks / 10000;
                step.key = key.ToString();
                // Digit-row names lose their D, so Key.D5 gives "5"; numpad names lose "NumPad",
                // so NumPad5 gives "5". Names such as "Left" stay as they are.
                if (step.key.Length == 2 && step.key.StartsWith("D"))
                {
                    step.key = step.key.Replace("D", "");
                }
                step.key = step.key.Replace("NumPad", "");
                // The stored code is the Windows virtual-key number as decimal text.
                step.key_message = KeyInterop.VirtualKeyFromKey(key).ToString();

                step.flag = keyEvent.IsDown ? "↓" : "↑";

                if (previous == 0)
                {
                    step.interval_orginal = "0ms";
                }
                else
                {
                    // This is the gap to the previous step in ms; for example, ids 1000 and 1120
                    // give "120ms". previous is 0 right after recording starts or stops, or
                    // insert mode starts, so the first step gets "0ms".
                    step.interval_orginal = $"{(step.id - previous)}ms";
                }

                // The stored interval follows the timing radio: the measured gap, the text_lock
                // value, or 0ms; interval_orginal keeps the measured gap in every case.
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
                // Captured keyboard steps carry an empty device, which becomes the empty third
                // field when saved.
                step.device = "";


                // In insert mode each step lands at insert_index and the index moves past it, so a
                // run keeps its order: from index 2 the first goes to 2 and the next to 3, both
                // ahead of the step that was at 2. Otherwise steps are appended.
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

        /// <summary>
        /// Loads the chosen macro into macroInfos and the timing radios; with null arguments or no
        /// added item it only clears the view when selMacro has left the list.
        /// </summary>
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e != null && e.AddedItems.Count > 0)
            {
                string interval = "";

                selMacro = new Macro();
                selMacro = (Macro)e.AddedItems[0];

                list_info.DataContext = null;
                buttonStatus.IsEdit = false;
                buttonStatus.enable22 = false;

                // A fresh collection per selection, so unsaved edits to the previous macro are
                // dropped on switching.
                macroInfos = new ObservableCollection<MacroInfo>();//读取时清空
                List<string> keys = new List<string>();

                for (int i = 0; i < selMacro.MacroInfos.Length; i++)
                {

                    string entry = selMacro.MacroInfos[i];

                    // Splitting on single spaces matches the format SaveCurMacro writes, with the
                    // empty device giving an empty fields[2].
                    string[] fields = entry.Split(' ');
                    // A stored step with fewer than six parts or a non-numeric id ends loading
                    // here. That happens before the steps are bound to list_info and before the
                    // timing mode is read, so the step list stays empty for this macro.
                    if (fields.Length < 6 || !long.TryParse(fields[0], out long id))// 缺少
                    {
                        return;
                    }

                    MacroInfo step = new MacroInfo();
                    step.id = id;
                    step.interval = fields[1];         //"0ms";
                    step.interval_orginal = fields[1]; //"0ms";
                    step.device = fields[2];           //"";
                    step.flag = fields[3];             //"↓";
                    step.key = fields[4];              //"Up";
                    step.key_message = fields[5];      //"38";
                    macroInfos.Add(step);

                    // Remembers the last step's interval; in lock mode all steps share one value,
                    // so it refills text_lock.
                    interval = step.interval;

                }

                buttonStatus.enable21 = true;

                // A macro saved without a status loads as normal timing "0".
                if (selMacro.status == null)
                {
                    selMacro.status = "0";
                }
                curStatus = selMacro.status;

                // For example, status "1" with a last interval of "80ms" checks the lock radio and
                // puts "80" in text_lock; the other modes reset text_lock to 50.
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
            else
            {
                // Clears the view only when selMacro is null or no longer in JsonData.mouseMacro;
                // a plain deselection of a still-existing macro keeps its steps shown.
                Macro macro = selMacro != null ? JsonData.mouseMacro.FirstOrDefault(m => m.id.Equals(selMacro.id)) : null;
                if (macro == null)
                {
                    selMacro = null;
                    list_info.DataContext = null;
                    buttonStatus.selInfo = null;
                    buttonStatus.nomacro_style();
                }
            }
        }

        private void list_info_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tracks the selected step for the editor and as the insert position; the editing
            // buttons are enabled only outside record and insert modes.
            if (e.AddedItems.Count > 0)
            {
                buttonStatus.selInfo = (MacroInfo)e.AddedItems[0];
                // The interval box shows the number without "ms": "120ms" gives "120".
                text_interval.Text = buttonStatus.selInfo.interval.Replace("ms", "");

                insert_index = macroInfos.IndexOf(buttonStatus.selInfo);

                if (record_mode != 1 && record_mode != 2)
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
        /// When the list's size changes during recording the newest step is selected and scrolled
        /// into view; during insert the step at insert_index is.
        /// </summary>
        private void list_info_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (record_mode == 1)
            {
                list_info.SelectedIndex = list_info.Items.Count - 1;
                list_info.ScrollIntoView(list_info.SelectedItem);
            }
            else if (record_mode == 2)//如果是插入模式，选择插入的目标
            {
                list_info.SelectedIndex = insert_index;
                list_info.ScrollIntoView(list_info.SelectedItem);
            }
            else
            {
                // Outside those modes an empty list turns off enable3 and enable4; buttonStatus
                // can still be null before the page is first shown.
                if (list_info.Items.Count == 0)
                {
                    if (buttonStatus != null)
                    {
                        buttonStatus.enable3 = false;
                        buttonStatus.enable4 = false;
                    }
                }
            }
        }

        #region 热键
        /// <summary>
        /// While recording or inserting, every key down on the page is captured and marked handled,
        /// so it does not reach the focused control.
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

        #region 属性修改
        private void text_interval_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks typed text that does not parse as a short, so digits pass while letters and
            // signs do not.
            if (!short.TryParse(e.Text, out _))
                e.Handled = true;
        }

        private void text_interval_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Allows only Backspace, Delete and digit keys from either row; every other key,
            // arrows and Tab included, is swallowed.
            int keyValue = (int)e.Key;
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                e.Handled = false;//删除
            }
            else if ((keyValue >= (int)Key.D0 && keyValue <= (int)Key.D9) || (keyValue >= (int)Key.NumPad0 && keyValue <= (int)Key.NumPad9))
            {
                e.Handled = false;//数字
            }
            else
            {
                e.Handled = true;//其他
            }
        }

        /// <summary>
        /// Switches the editor between the mouse button list and the key box. For mouse,
        /// text_button first gets the name dictMouseButton gives the current button label, then the
        /// list is reset to the first button.
        /// </summary>
        private void cb_operation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                if (e.AddedItems[0].ToString() == L8Driver.Utility.LanguageString("macro_mouse_buttons"))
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
        /// Translates the picked label to the name dictMouseButton maps it to, such as "Right";
        /// FindKeyPair uses that name to look up the mouse code.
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
        /// Captures the key pressed in the step editor box, showing a display name in text_button
        /// and storing the key's virtual-key number in newKeyMessage for FindKeyPair.
        /// </summary>
        private void text_button_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Builds the escape table once; entries that do not split into exactly two parts are
            // skipped.
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (string line in escapes)
                {
                    string[] pair = line.Split(' ');
                    if (pair.Length == 2)
                    {
                        dic_escapes.Add(pair[0], pair[1]);
                    }
                }
            }



            Key key = e.Key == Key.System ? e.SystemKey : e.Key;

            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>();
            }

            // Modifier keys update listSystemKey and show their own name; this branch does not
            // mark the event handled.
            if (systemKeys.Contains(key))//用于组合键记录系统键
            {
                if (e.IsDown)
                {
                    bool alreadyHeld = false;
                    foreach (var item in listSystemKey)
                    {
                        // Two modifiers count as the same kind when the held one's name contains
                        // the last three letters of the new one: LeftCtrl and RightCtrl share
                        // "trl", LWin and RWin share "win", so pressing the second while the first
                        // is held adds nothing.
                        string keySuffix = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
                        if (item.ToString().ToLower().Contains(keySuffix))
                        {
                            alreadyHeld = true;
                            break;
                        }
                    }
                    if (!alreadyHeld) listSystemKey.Add(key);
                }
                else
                {
                    // A release removes only that exact key.
                    if (listSystemKey.Contains(key))
                    {
                        listSystemKey.Remove(key);
                    }
                }

                text_button.Text = key.ToString();
                newKeyMessage = KeyInterop.VirtualKeyFromKey(key).ToString();
            }
            else//非功能键
            {
                TextBox box = (TextBox)sender;
                int keyValue = (int)key;
                string text = "";
                // Other keys show their escape text if listed, so OemComma shows ","; digit-row
                // keys show their digit, D7 as "7"; anything else shows its name with "NumPad"
                // removed, NumPad7 as "7".
                if (dic_escapes.ContainsKey(key.ToString()))
                {
                    text = dic_escapes[key.ToString()];
                }
                else
                {
                    if (keyValue >= (int)Key.D0 && keyValue <= (int)Key.D9)//主键盘上数字键
                    {
                        text = (keyValue - (int)Key.D0).ToString();
                    }
                    else//key
                    {
                        text = key.ToString();
                    }

                    text = text.Replace("NumPad", "");
                }

                box.Text = text;
                newKeyMessage = KeyInterop.VirtualKeyFromKey(key).ToString();

                // Marked handled so the box holds only the text set here, not the typed character.
                e.Handled = true;
            }
        }

        //配对修改 确保正确性
        private void FindKeyPair()
        {
            // Renames the selected step and its partner to text_button's value with matching
            // codes. The partner is the nearest step with the same key and a different flag,
            // searched backward from a release and forward from anything else.
            MacroInfo m = new MacroInfo();
            Console.WriteLine(buttonStatus.selInfo.key);

            int pos = -1;
            string flag = "";

            // Locates the selected step by id; with duplicate ids the first match is used.
            for (int i = 0; i < macroInfos.Count; i++)
            {
                MacroInfo item = macroInfos[i];
                if (item.id == buttonStatus.selInfo.id)
                {
                    pos = i;
                    flag = item.flag;
                    break;
                }
            }

            if (flag == "↑")
            {
                for (int i = pos - 1; i >= 0; i--)
                {
                    m = macroInfos[i];
                    if (m.key == buttonStatus.selInfo.key && m.flag != flag)
                    {
                        macroInfos[i].key = text_button.Text;
                        // A visible button list means a mouse step: the press gets the full code
                        // from dictMouseButtonValue and the release keeps its first two characters
                        // plus "0000", so "040200" becomes "040000"; a keyboard step gets
                        // newKeyMessage for both.
                        if (cb_button.Visibility == Visibility.Visible)
                        {
                            macroInfos[i].key_message = dictMouseButtonValue[text_button.Text];
                        }
                        else
                        {
                            macroInfos[i].key_message = newKeyMessage;
                        }
                        break;
                    }
                }
            }
            else
            {
                for (int i = pos + 1; i < macroInfos.Count; i++)
                {
                    m = macroInfos[i];
                    if (m.key == buttonStatus.selInfo.key && m.flag != flag)
                    {
                        macroInfos[i].key = text_button.Text;
                        if (cb_button.Visibility == Visibility.Visible)
                        {
                            macroInfos[i].key_message = dictMouseButtonValue[text_button.Text].Substring(0, 2) + "0000";
                        }
                        else
                        {
                            macroInfos[i].key_message = newKeyMessage;
                        }
                        break;
                    }
                }
            }

            // Only the part before the first space becomes the selected step's key.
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

        /// <summary>
        /// Applies a timing mode to every loaded step by the radio's Tag and unchecks the other two
        /// radios: "0" restores each interval_orginal, "1" uses text_lock (50 if empty), "2" sets
        /// 0ms.
        /// </summary>
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioBtn = (RadioButton)sender;

            switch (radioBtn.Tag)
            {
                case "0":
                    radio_lock.IsChecked = false;
                    radio_zero.IsChecked = false;

                    foreach (var item in macroInfos)
                    {
                        item.interval = item.interval_orginal;
                    }

                    break;
                case "1":
                    radio_normal.IsChecked = false;
                    radio_zero.IsChecked = false;

                    if (text_lock.Text.Length == 0)
                    {
                        text_lock.Text = "50";
                    }

                    foreach (var item in macroInfos)
                    {
                        item.interval = text_lock.Text + "ms";
                    }

                    break;
                case "2":
                    radio_normal.IsChecked = false;
                    radio_lock.IsChecked = false;

                    foreach (var item in macroInfos)
                    {
                        item.interval = "0ms";
                    }

                    break;
            }

            // Mode changes are recorded only when steps exist.
            if (macroInfos.Count != 0)
            {
                MarkStatus(radioBtn.Tag.ToString());
            }
        }

        /// <summary>
        /// Records the chosen mode and sets enable6 only when it differs from the mode stored on
        /// selMacro; returning to the stored mode clears it again.
        /// </summary>
        private void MarkStatus( string tag)
        {
            if(selMacro == null)
            { return; }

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
        /// Keeps text_lock free of spaces and, in lock mode, applies its value to every step, so
        /// "75" sets all intervals to "75ms" and enables enable6 when steps exist.
        /// </summary>
        private void text_lock_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox box = (TextBox)sender;
            box.Text = box.Text.Replace(" ", "");
            if (macroInfos == null || !radio_lock.IsChecked.Value) { return; }

            foreach (var item in macroInfos)
            {
                item.interval = box.Text + "ms";
            }

            if (macroInfos.Count != 0)
            {
                buttonStatus.enable6 = true;
            }
        }

        #region 输入法
        /// <summary>
        /// Message and broadcast target used with PostMessage to ask windows to change input
        /// language.
        /// </summary>
        private static UInt32 WM_INPUTLANGCHANGEREQUEST = 0x0050;
        private static int HWND_BROADCAST = 0xffff;//win标志

        /// <summary>
        /// Keyboard layout identifier strings passed to LoadKeyboardLayout when insert mode starts
        /// (en) and, if languageBack is set, when it stops (cn).
        /// </summary>
        private static string en = "00000409";
        private static string cn = "00000804";

        private static UInt32 KLF_ACTIVATE = 0x00000001;//启动参数：启动

        /// <summary>
        /// Set on insert start when the current culture name is "zh-CN"; decides whether stopping
        /// loads the cn layout.
        /// </summary>
        private bool languageBack = false;//是否跳回中文输入法


        /// <summary>
        /// 获取输入法类型
        /// </summary>
        /// <returns></returns>
        private static string GetCultureType()
        {
            // Returns the culture name of the current input language, such as "zh-CN".
            System.Windows.Forms.InputLanguage currentInputLanguage = System.Windows.Forms.InputLanguage.CurrentInputLanguage;
            System.Globalization.CultureInfo cultureInfo = currentInputLanguage.Culture;
            return cultureInfo.Name;
        }

        /// <summary>
        /// 设置输入法
        /// </summary>
        /// <param name="cultureType"></param>
        private static void SwitchToLanguageMode(string cultureType)
        {
            // Switches the current input language to the given culture only when that language is
            // installed; otherwise nothing changes.
            System.Windows.Forms.InputLanguageCollection allInputLanguage = System.Windows.Forms.InputLanguage.InstalledInputLanguages;
            if (allInputLanguage.Cast<System.Windows.Forms.InputLanguage>().Any(i => i.Culture.Name == cultureType))
                System.Windows.Forms.InputLanguage.CurrentInputLanguage = System.Windows.Forms.InputLanguage.FromCulture(System.Globalization.CultureInfo.GetCultureInfo(cultureType));
        }
        #endregion

        #region 常用
        /// <summary>
        /// 读取映射值对应的按钮
        /// </summary>
        private Dictionary<string, string> dictMouseButton = new Dictionary<string, string>()
        {
            {"鼠标左键","Left" },
            {"鼠标右键","Right" },
            {"鼠标中键", "Middle" },
            {"前进键", "Forward" },
            {"后退键", "Backward"},
            {"Left","Left" },
            {"Right","Right" },
            {"Middle", "Middle" },
            {"Forward", "Forward" },
            {"Backward", "Backward"},
            {"ЛКМ","Left" },
            {"ПКМ","Right" },
            {"СКМ", "Middle" },
            {"Вперед", "Forward" },
            {"Назад", "Backward"},
            {"Izquierda","Left" },
            {"Derecha","Right" },
            {"Medio", "Middle" },
            {"Adelante", "Forward" },
            {"Atrás", "Backward"},
            {"Esquerda","Left" },           
            {"Direita","Right" },
            {"Meio", "Middle" },
            {"Avançar", "Forward" },
            {"Voltar", "Backward"},
            {"マウスの左ボタン", "Left" },
            {"マウスの右ボタン", "Right" },
            {"マウスのミドルボタン", "Middle" },
            {"前進キー", "Forward" },
            {"後退キー", "Backward"}
        };

        /// <summary>
        /// 按钮对应  读取映射值
        /// </summary>
        private Dictionary<string, string> dictMouseButtonValue = new Dictionary<string, string>()
        {
            {"Left","040100" },
            {"Right","040200" },
            {"Middle", "040400" },
            {"Forward", "040800" },
            {"Backward", "041000"}
        };

        //System Key 与 key 多个映射值
        string[] escapes = {
            "LeftCtrl Ctrl","RightCtrl Ctrl","LeftShift Shift","RightShift Shift","LeftAlt Alt","RightAlt Alt","LWin Win","RWin Win",
            "Oem3 `","OemMinus -","OemPlus =","Subtract -","Add +","Decimal .","OemQuestion /","OemPeriod .","OemComma ,","OemQuotes '",
            "Oem1 ;","Oem5 \\","Oem6 ]","OemOpenBrackets [","Divide /","Multiply *" };

        /// <summary>
        /// The eight modifier keys that text_button_PreviewKeyDown records in listSystemKey instead
        /// of treating as ordinary keys.
        /// </summary>
        Key[] systemKeys = { Key.LeftAlt, Key.RightAlt, Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift, Key.LWin, Key.RWin };
        #endregion
    }
}
