/*
 * Drives a WPF page for recording, editing, saving, importing and exporting mouse macros, each a
 * named list of timed key and mouse-button steps. The selected Macro (selMacro) holds its steps as
 * space-separated text lines. Selecting it in list_box parses them into macroInfos, which
 * list_info shows, and SaveCurMacro writes them back before persisting through JsonData.SaveMacro.
 * record_mode decides whether the page's preview key events become new steps: appended while
 * recording (1) or inserted at insert_index while inserting (2). buttonStatus is the page's
 * DataContext and receives the enable flags after each action.
 */
using L8Driver;
using DrateMex3950.Common;
using MessageBoxDemo.Components;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Clipboard = System.Windows.Clipboard;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MessageBox = System.Windows.MessageBox;


namespace DrateMex3950
{
    /// <summary>
    /// PageMacro.xaml 的交互逻辑
    /// </summary>
    public partial class PageMacro : Page
    {
        private static PageMacro _instance;
        /// <summary>
        /// Editable steps of the selected macro, bound to list_info; null while the page is hidden
        /// and rebuilt from the stored lines on every selection.
        /// </summary>
        private ObservableCollection<MacroInfo> macroInfos;
        /// <summary>
        /// The stored macro currently picked in list_box; null when nothing is selected, after a
        /// module change and while the page is hidden.
        /// </summary>
        private Macro selMacro;

        /// <summary>
        /// Position in macroInfos where the next inserted step goes; it follows the selected step
        /// and advances after each insert.
        /// </summary>
        private int insert_index;


        /// <summary>
        /// 弹出提示窗
        /// </summary>
        public Action<bool> tip_action;

        /// <summary>
        /// Win32 imports used by insert mode to ask every top-level window to switch keyboard
        /// layout and to switch back afterwards.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        private static extern bool PostMessage(int hwnd, uint msg, IntPtr wparam, IntPtr lparam);
        [DllImport("user32.dll", EntryPoint = "LoadKeyboardLayout")]
        private static extern IntPtr LoadKeyboardLayout(string pwszKLID, uint flags);
        /// <summary>
        /// Standard Win32 values: the input-language change request message and the broadcast
        /// window handle.
        /// </summary>
        static uint WM_INPUTLANGCHANGEREQUEST = 0x0050;
        static int HWND_BROADCAST = 0xffff;
        /// <summary>
        /// Keyboard layout identifier strings passed to LoadKeyboardLayout, one named en and one
        /// named cn.
        /// </summary>
        static string en = "00000409", cn = "00000804";
        static uint KLF_ACTIVATE = 1;

        /// <summary>
        /// 检测已经按下了几个Key
        /// </summary>
        private List<string> key_checks;


        //鼠标按键字典
        Dictionary<string, string> dictMouseButton = new Dictionary<string, string>()
        {
            { "鼠标左键", "Left" },
            { "鼠标右键", "Right"},
            { "鼠标中键", "Middle"},
            { "前进键", "Forward"},
            { "后退键", "Backward"},
            { "Left", "Left" },
            { "Right", "Right"},
            { "Middle", "Middle"},
            { "Forward", "Forward"},
            { "Backward", "Backward"},
            { "ЛКМ", "Left"},
            { "ПКМ", "Right"},
            { "СКМ", "Middle"},
            { "Вперед", "Forward"},
            { "Назад", "Backward"},
            { "Izquierda", "Left"},
            { "Derecha", "Right"},
            { "Medio", "Middle"},
            { "Adelante", "Forward"},
            { "Atrás", "Backward"},
            { "Esquerda", "Left"},
            { "Direita", "Right"},
            { "Meio", "Middle"},
            { "Avançar", "Forward"},
            { "Voltar", "Backward"},
            { "マウスの左ボタン", "Left"},
            { "マウスの右ボタン", "Right"},
            { "マウスのミドルボタン", "Middle"},
            { "前進キー", "Forward"},
            { "後退キー", "Backward"},
        };

        //鼠标按键值字典
        Dictionary<string, string> dictMouseButtonValue = new Dictionary<string, string>()
        {
            { "Left", "040100" },
            { "Right", "040200"},
            { "Middle", "040400"},
            { "Forward", "040800"},
            { "Backward", "041000" },
        };

        /// <summary>
        /// Binding source for the page; its enable flags and selInfo (the selected step) are
        /// updated by nearly every handler here.
        /// </summary>
        public MacroButtonStatus buttonStatus { get; set; }

        /// <summary>
        /// Lazily creates one shared page on first access and returns that same object afterwards.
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
        /// Returns the culture name of the active input language, for example "zh-CN", which insert
        /// mode compares against.
        /// </summary>
        private static string GetCultureType()
        {
            System.Windows.Forms.InputLanguage culture = System.Windows.Forms.InputLanguage.CurrentInputLanguage;
            return culture.Culture.Name;
        }

        public PageMacro()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registers the two notification callbacks and fills both editor combo boxes with
        /// localized text.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The ENABLE payload must be a bool; the cast throws on anything else.
            CZNotification.Add("ENABLE", obj => this.IsEnabled = (bool)obj);

            // After a module change no macro stays selected; clearing list_info's context is
            // marshalled to the UI thread because the callback may run on another thread.
            CZNotification.Add("MODULECHANGE", obj =>
            {
                selMacro = null;
                this.Dispatcher.Invoke(() =>
                {
                    list_info.DataContext = null;
                });
            });

            this.cb_operation.Items.Clear();
            this.cb_operation.Items.Add(Utility.LanguageString("macro_mouse_buttons"));
            this.cb_operation.Items.Add(Utility.LanguageString("macro_keyboard_keys"));
            this.cb_operation.SelectedIndex = 0;
            // The order here (left, right, middle, forward, backward) matches the first five
            // values of dictMouseButton, so an index found in that value list selects the right
            // combo item in the edit case.
            this.cb_button.Items.Clear();
            this.cb_button.Items.Add(Utility.LanguageString("button_left"));
            this.cb_button.Items.Add(Utility.LanguageString("button_right"));
            this.cb_button.Items.Add(Utility.LanguageString("button_middle"));
            this.cb_button.Items.Add(Utility.LanguageString("button_forward"));
            this.cb_button.Items.Add(Utility.LanguageString("button_backward"));
            this.cb_button.SelectedIndex = 0;
        }

        /// <summary>
        /// Showing the page resets enablement and the bindings; hiding it drops the selection and
        /// editors so the next show starts clean.
        /// </summary>
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                InitUI();

                if (selMacro == null)
                {
                    // Without a selected macro a fresh status object is created, which discards
                    // any earlier flags.
                    buttonStatus = new MacroButtonStatus();
                    buttonStatus.nomacro_style();
                }
                else
                {
                    buttonStatus.check_selmacro(macroInfos, true);
                }

                // list_box shows the shared macro collection directly, so adding or removing from
                // JsonData.mouseMacro updates the list.
                list_box.DataContext = JsonData.mouseMacro;
                this.DataContext = buttonStatus;
            }
            else
            {
                // Nulling macroInfos makes text_lock_TextChanged and the record button ignore
                // input until a macro is chosen again.
                selMacro = null;
                macroInfos = null;

                list_box.SelectedIndex = -1;
                Grid_Rename.Visibility = Visibility.Hidden;
                Grid_Edit.Visibility = Visibility.Collapsed;

                // Recording or inserting is stopped when the page hides, by replaying the record
                // button's click (Tag "1" toggles mode 1 off) or the insert button's (Tag "3"
                // toggles mode 2 off).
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
        /// Millisecond timestamp of the last captured key event; 0 means the next step is the first
        /// and gets a 0ms interval.
        /// </summary>
        private long previous = 0;
        private int record_mode = -1; // 1:录制 2:插入
        /// <summary>
        /// One click handler for every button, dispatched on the button's Tag string. It is also
        /// called directly with a null event (from the visibility handler) to stop recording or
        /// inserting.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;

            this.Focus();

            switch (btn.Tag.ToString())
            {
                case "1":    //开始、暂停录制
                    // record_mode is -1 when idle after save or clear, 1 while recording, 2 while
                    // inserting and 3 once stopped by a toggle. The key handlers act only on 1 and
                    // 2, and pressing record while inserting switches straight to 1.
                    // Recording needs a selected macro to take the steps; stopping always works.
                    if (macroInfos == null && record_mode != 1) break;
                    // Toggles between 1 (recording) and 3 (stopped); enable21 is turned off while
                    // recording.
                    record_mode = record_mode != 1 ? 1 : 3;

                    Txt_StartRecord.Text = record_mode == 1 ? Utility.LanguageString("macro_record_stop") : Utility.LanguageString("macro_record_start");

                    if (record_mode == 1)
                    {
                        buttonStatus.enable21 = false;
                        Img_StartRecord.Visibility = Visibility.Hidden;
                        Img_StartRecord_s.Visibility = Visibility.Visible;
                        this.btn_record.Background = Brushes.Red;
                    }
                    else
                    {
                        buttonStatus.enable21 = true;
                        Img_StartRecord.Visibility = Visibility.Visible;
                        Img_StartRecord_s.Visibility = Visibility.Hidden;
                        this.btn_record.Background = Brushes.Transparent;
                    }

                    // record_style recomputes the other button states from the new mode and the
                    // current steps, and list_box follows its enablelist so another macro cannot
                    // be picked mid-recording.
                    buttonStatus.record_style(record_mode, macroInfos);
                    list_box.IsEnabled = buttonStatus.enablelist;

                    previous = 0;
                    break;
                // Tag "3" toggles insert mode between 2 and 3; while in mode 2, captured keys go
                // in at insert_index instead of at the end.
                case "3":   //插入、停止插入
                    record_mode = record_mode != 2 ? 2 : 3;

                    Txt_Insert.Text = record_mode == 2 ? Utility.LanguageString("macro_insert_stop") : Utility.LanguageString("macro_insert_key");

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
                        // As at recording start, the first inserted step gets 0ms.
                        previous = 0;
                        Console.WriteLine(GetCultureType());
                        // Remembers whether the input language was zh-CN before insert mode
                        // starts, so stopping can switch back to the cn layout.
                        if (GetCultureType() == "zh-CN")
                        {
                            this.languageBack = true;
                        }
                        else
                        {
                            this.languageBack = false;
                        }
                        // Loads and activates the en layout and broadcasts a language change
                        // request to all top-level windows while keys are being inserted.
                        PostMessage(HWND_BROADCAST, WM_INPUTLANGCHANGEREQUEST, IntPtr.Zero, LoadKeyboardLayout(en, KLF_ACTIVATE));
                        Console.WriteLine(GetCultureType());
                        // Selecting the first step sets insert_index to 0 through
                        // list_info_SelectionChanged, so inserts start at the top of the list.
                        list_info.SelectedIndex = 0;
                    }
                    else
                    {
                        // Switches back to the cn layout only when the language was zh-CN at
                        // insert start; otherwise the current layout is left as it is.
                        if (languageBack)
                        {
                            PostMessage(HWND_BROADCAST, WM_INPUTLANGCHANGEREQUEST, IntPtr.Zero, LoadKeyboardLayout(cn, KLF_ACTIVATE));
                        }
                    }

                    break;
                // Undo: finds the step with the largest id (its millisecond timestamp) and removes
                // it, whatever its position in the list.
                case "4":   //撤销上一步
                    {
                        MacroInfo maxMacroInfo = null;
                        foreach (MacroInfo item in macroInfos)
                        {
                            if (maxMacroInfo == null)
                            {
                                maxMacroInfo = item;
                            }
                            else
                            {
                                // With <= a later step with an equal id wins, so of two steps
                                // captured in the same millisecond the one further down is
                                // removed.
                                if (maxMacroInfo.id <= item.id)
                                {
                                    maxMacroInfo = item;
                                }
                            }
                        }

                        //移除它
                        buttonStatus.IsEdit = true;
                        buttonStatus.insert_style(record_mode, macroInfos);

                        // Removing from the ObservableCollection updates list_info at once;
                        // nothing is persisted until Save.
                        macroInfos.Remove(maxMacroInfo);
                    }
                    break;
                // Clear drops every step in memory and returns to idle mode -1; the stored macro
                // changes only on Save.
                case "5":   //清空全部
                    record_mode = -1;
                    macroInfos.Clear();


                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, macroInfos);
                    break;
                // Save goes back to idle mode -1 before validating and storing; a failed
                // validation keeps mode -1.
                case "6":   //保存当前
                    record_mode = -1;
                    SaveCurMacro();
                    break;
                // Confirm in the step editor: an empty delay counts as 0, then FindKeyPair
                // rewrites this step and its matching press or release.
                case "7":   //确定
                    if (buttonStatus.selInfo != null)
                    {
                        if (text_interval.Text.Length == 0)
                        {
                            text_interval.Text = "0";
                        }
                        buttonStatus.selInfo.interval = text_interval.Text + "ms";
                        // Must run after interval is set and while selInfo.key still holds the old
                        // key, because FindKeyPair matches the partner step by that key.
                        FindKeyPair();
                        Grid_Edit.Visibility = Visibility.Collapsed;
                    }
                    break;
                // Edit opens the step editor, preset from the selected step; without a selected
                // step it only shows a hint.
                case "8":   //编辑
                    if (buttonStatus.selInfo != null)
                    {
                        if (text_interval.Text.Equals(""))
                        {
                            text_interval.Text = "0";
                        }
                        buttonStatus.selInfo.interval = text_interval.Text + "ms";
                        // Starts from the step's current code, so confirming without pressing a
                        // new key keeps the stored key_message.
                        newKeyMessage = buttonStatus.selInfo.key_message;

                        //判断是不是鼠标键
                        var ifMouse = false;

                        // A mouse step has a mouse code ("04xxxx") as key_message; the Left and
                        // Right arrow keys share its name but store a virtual-key number.
                        foreach (var macro_button in dictMouseButton.Keys)
                        {
                            if (macro_button == buttonStatus.selInfo.key && buttonStatus.selInfo.key_message.StartsWith("04"))
                            {
                                ifMouse = true;
                                break;
                            }
                        }

                        if (ifMouse)
                        {
                            this.cb_operation.SelectedIndex = 0;
                            // The first five dictMouseButton values are Left, Right, Middle,
                            // Forward, Backward, so IndexOf yields 0-4 in cb_button order; for
                            // example "Middle" gives 2.
                            var i = dictMouseButton.Values.ToList().IndexOf(buttonStatus.selInfo.key);
                            this.cb_button.SelectedIndex = i;
                            cb_button.Visibility = Visibility.Visible;
                            text_button.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            // Any other step is treated as a keyboard key and its name goes into
                            // text_button for retyping.
                            this.cb_operation.SelectedIndex = 1;
                            text_button.Text = buttonStatus.selInfo.key;
                            cb_button.Visibility = Visibility.Hidden;
                            text_button.Visibility = Visibility.Visible;
                        }
                        buttonStatus.enable6 = true;

                        buttonStatus.IsEdit = true;
                        Grid_Edit.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        MessageBoxHelper.Info(Utility.LanguageString("macro_record_tips5"), Utility.LanguageString("tips"), (callback) => { },
                      MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    }
                    break;
                // Tag "0" on Grid_Rename tells SaveMacroName to create a new macro instead of
                // renaming selMacro.
                case "10":  //创建新的宏
                    Grid_Rename.Visibility = Visibility.Visible;
                    Grid_Rename.Tag = "0";
                    CreateMacro();
                    Txt_NewName.Focus();
                    buttonStatus.create_style(true, macroInfos);
                    break;
                // Tag "1" makes SaveMacroName rename selMacro; RenameMacro reads selMacro.title,
                // so a macro must be selected.
                case "11":  //重命名宏
                    Grid_Rename.Visibility = Visibility.Visible;
                    Grid_Rename.Tag = "1";
                    RenameMacro();
                    buttonStatus.create_style(true, macroInfos);
                    break;
                case "12":  //删除宏
                    if (selMacro != null)
                    {
                        DeleteSelectMacro();
                    }
                    break;
                // Import adds a macro from a .macro file, then the whole collection is persisted.
                case "13":  //导入其他配置
                    ReadOtherConfig();
                    JsonData.SaveMacro();
                    break;
                case "14":  //导出选择的宏
                    SaveMacorFile();
                    break;
                // Confirm in the name dialog: create or rename per Grid_Rename.Tag, then restore
                // normal button states.
                case "20":
                    SaveMacroName();
                    buttonStatus.create_style(false, macroInfos);
                    list_box.IsEnabled = true;
                    break;
                // Cancel in the name dialog: hides it and re-enables the lists without saving
                // anything.
                case "21":
                    InitUI();
                    list_box.IsEnabled = true;
                    Grid_Rename.Visibility = Visibility.Hidden;
                    buttonStatus.create_style(false, macroInfos);
                    break;
                default:
                    break;
            }
        }

        private void SaveMacroName()
        {
            // A name made only of spaces is rejected, for example "   " becomes "" and shows the
            // enter-name hint.
            if (Txt_NewName.Text.Replace(" ", "").Equals(""))
            {
                MessageBoxHelper.Info(Utility.LanguageString("macro_enter_name_tips"), Utility.LanguageString("tips"), (callback) => { },
                                       MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                return;
            }

            // Titles must be unique; the exact, case-sensitive comparison uses the untrimmed text,
            // and a clash shows a hint and ends here.
            var existing = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(Txt_NewName.Text));

            if (existing != null)
            {
                MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["macro_enter_name_tips2"], Txt_NewName.Text), Utility.LanguageString("tips"), (callback) => { },
                                       MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                InitUI();
                return;
            }

            switch (Grid_Rename.Tag.ToString())
            {
                // New macros get the current tick count as id and no steps, then are added at the
                // end of the collection.
                case "0":
                    Macro macro = new Macro();
                    macro.id = DateTime.Now.Ticks.ToString();
                    macro.title = Txt_NewName.Text;
                    macro.MacroInfos = new string[0];

                    JsonData.mouseMacro.Add(macro);

                    // Selecting the new last entry raises list_box_SelectionChanged, which makes
                    // it selMacro before the title propagation below reads selMacro.id.
                    list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                    break;
                case "1":
                    // Rename stores the trimmed text, so " Copy " is saved as "Copy".
                    selMacro.title = Txt_NewName.Text.Trim();
                    break;
                default:
                    break;
            }
            JsonData.SaveMacro();

            // Every button assignment bound to this macro's id gets the new title copied into its
            // own stored title.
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

            Grid_Rename.Visibility = Visibility.Hidden;

            InitUI();
        }

        /// <summary>
        /// Locks the macro list and details while the name dialog is open and starts with an empty
        /// name.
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
        /// Same locking as CreateMacro but prefilled with the selected macro's title.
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
        /// Asks for confirmation first; only OK removes the macro, persists the collection and
        /// resets the UI.
        /// </summary>
        private void DeleteSelectMacro()
        {
            MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["macro_delete_tips"], selMacro.title), Utility.LanguageString("tips"), (callback) =>
            {
                if (callback == MessageBoxResult.OK)
                {
                    foreach (var item in JsonData.mouseMacro)
                    {
                        if (item.id == selMacro.id)
                        {
                            // The loop stops right after the removal so enumeration does not
                            // continue over the changed collection.
                            JsonData.mouseMacro.Remove(item);

                            list_box.SelectedIndex = -1;
                            // Calling the selection handler with null arguments takes its else
                            // branch, which finds the macro gone and clears selMacro and
                            // list_info.
                            list_box_SelectionChanged(null, null);

                            break;
                        }
                    }

                    JsonData.SaveMacro();

                    InitUI();
                }
            },
            MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OKCancel);
        }

        /// <summary>
        /// Exports the selected macro's stored lines; a macro with no steps shows a hint and writes
        /// no file.
        /// </summary>
        private void SaveMacorFile()
        {
            if (selMacro != null)
            {
                if (selMacro.MacroInfos.Length == 0)
                {
                    MessageBoxHelper.Info(Utility.LanguageString("macro_export_tips"), Utility.LanguageString("tips"), (callback) => { },
                                       MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    return;
                }
                SaveFileDialog saveFileDialog = new SaveFileDialog()
                {
                    Title = Utility.LanguageString("macro_save_other"),
                    DefaultExt = "macro",
                    Filter = "macro files (*.macro)|*.macro"
                };

                if (saveFileDialog.ShowDialog().GetValueOrDefault())
                {
                    // File content is the title followed by each stored line, all joined by '↖';
                    // for example title "Copy" with lines L1 and L2 gives "Copy↖L1↖L2".
                    string content = string.Join("↖", selMacro.MacroInfos);
                    content = selMacro.title + "↖" + content;
                    System.IO.File.WriteAllText(saveFileDialog.FileName, content);
                }
            }
        }

        /// <summary>
        /// Reads a file in the export format and appends it as a new macro with a fresh id; the
        /// lines are not checked here.
        /// </summary>
        private void ReadOtherConfig()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Title = Utility.LanguageString("macro_select_file");
            dialog.Filter = "macro files (*.macro)|*.macro";

            if (dialog.ShowDialog().GetValueOrDefault())
            {
                string content = System.IO.File.ReadAllText(dialog.FileName);
                if (!string.IsNullOrEmpty(content))
                {
                    // The first part is the title; every following part becomes one stored step
                    // line.
                    string[] parts = content.Split('↖');
                    if (parts.Length != 0)
                    {
                        string title = parts[0];
                        var existing = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(title));

                        if (existing != null)
                        {
                            // A clashing title gets the smallest free suffix from 1 to 9999; for
                            // example with "Copy" and "Copy(1)" present, the import is named
                            // "Copy(2)".
                            for (int i = 1; i < 10000; i++)
                            {
                                existing = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(string.Format("{0}({1})", title, i)));

                                if (existing == null)
                                {
                                    title = string.Format("{0}({1})", title, i);
                                    break;
                                }
                            }
                        }

                        Macro macro = new Macro();
                        macro.id = DateTime.Now.Ticks.ToString();
                        macro.title = title;
                        // Copies parts[1..] as the steps; a file holding only a title gives a
                        // macro with no steps.
                        macro.MacroInfos = new string[parts.Length - 1];
                        Array.Copy(parts, 1, macro.MacroInfos, 0, macro.MacroInfos.Length);

                        JsonData.mouseMacro.Add(macro);
                        list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                    }
                }
            }
        }

        /// <summary>
        /// 保存当前宏，1.检验完整性，2.保存或着替换宏为新的宏
        /// </summary>
        private void SaveCurMacro()
        {
            // Validates press/release pairing and codes, serializes every step, stores the lines
            // and delay mode in selMacro and persists. Any validation failure shows a hint and
            // leaves the stored macro unchanged.
            try
            {
                string[] infos = new string[macroInfos.Count];

                // Collects keys that are pressed and not yet released while walking the steps in
                // order.
                key_checks = new List<string>();

                for (int i = 0; i < macroInfos.Count; i++)
                {
                    MacroInfo item = macroInfos[i];

                    // A release must match an earlier unreleased press of the same key; for
                    // example A↓ then B↑ stops the save with B named in the hint.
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
                            MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["macro_record_tips2"], item.key), Utility.LanguageString("tips"), (callback) => { },
                                       MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                            return;
                        }
                    }

                    // The current delay becomes the new original, so switching to the
                    // recorded-delay mode later restores the saved values.
                    item.interval_orginal = item.interval;

                    if (item.key_message == "")
                    {
                        MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["macro_record_tips3"], item.key), Utility.LanguageString("tips"), (callback) => { },
                                       MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                        return;
                    }
                    // Six space-separated fields; recorded steps have an empty device, for example
                    // "1000 0ms  ↓ A 65" with two spaces, which still splits into six fields when
                    // loaded.
                    infos[i] = string.Format("{0} {1} {2} {3} {4} {5}", item.id, item.interval, item.device, item.flag, item.key, item.key_message);
                }

                // Keys pressed but never released block saving; for example A↓ B↓ A↑ leaves B and
                // names it in the hint.
                if (key_checks.Count > 0)
                {
                    MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["macro_record_tips1"], string.Join(",", key_checks)), Utility.LanguageString("tips"), (callback) => { },
                                       MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    return;
                }

                // selMacro is the object taken from the list on selection, so these assignments
                // already change the stored entry.
                selMacro.MacroInfos = infos;
                selMacro.status = curStatus;

                // Replaces the entry with the same id, or appends selMacro when no entry has that
                // id.
                bool replaced = false;
                for (int i = 0; i < JsonData.mouseMacro.Count; i++)
                {
                    Macro item = JsonData.mouseMacro[i];
                    if (item.id == selMacro.id)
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

                // tip_action is raised with true only after validation passed, just before
                // persisting.
                tip_action?.Invoke(true);
                JsonData.SaveMacro();
                InitUI();
            }
            catch (Exception ex)
            {
                // Any exception during save is written to the console and the save is abandoned
                // without a message box.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// 特定操作后的UI初始化状态
        /// </summary>
        private void InitUI()
        {
            // Re-enables the macro list and details and reselects selMacro, which may raise
            // list_box_SelectionChanged and reload its steps.
            Stack_MacroList.IsEnabled = true;
            list_box.IsEnabled = true;
            if (selMacro != null)
            {
                list_box.SelectedItem = selMacro;
            }
            Grid_MacroDetails.IsEnabled = true;
        }

        #region 录制与插入

        /// <summary>
        /// 获取键盘输入
        /// </summary>
        /// <param name="keyEvent"></param>
        private void ScanerHook_KeborderEvent(KeyEventArgs keyEvent)
        {
            // With Alt held WPF reports Key.System, so the real key is read from SystemKey.
            Key key = keyEvent.Key == Key.System ? keyEvent.SystemKey : keyEvent.Key;
            string k_eventNew = string.Format("{0} {1}", key, keyEvent.IsDown);

            buttonStatus.IsEdit = true;

            // Only a change of key or direction is recorded; auto-repeat sends the same "key True"
            // string again and is dropped.
            if (k_event == null)
            {
                k_event = k_eventNew;
            }
            else
            {
                if (!k_event.Equals(k_eventNew))
                {
                    k_event = k_eventNew;
                }
                else
                {
                    return;
                }
            }

            // A macro holds at most 50 steps; further key events only show a hint.
            if (macroInfos.Count >= 50)
            {
                MessageBoxHelper.Info(Utility.LanguageString("macro_record_tips4"), Utility.LanguageString("tips"), (callback) => { },
                                       MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);

                return;
            }

            MacroInfo info = new MacroInfo();
            // The id is the current time in milliseconds; undo treats the largest id as the last
            // step, and delays are differences of ids.
            info.id = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            info.key = key.ToString();
            // Main-row digit names like "D5" become "5", and NumPad names like "NumPad5" become
            // "5".
            if (info.key.Length == 2 && info.key.StartsWith("D"))
            {
                info.key = info.key.Replace("D", "");
            }
            info.key = info.key.Replace("NumPad", "");
            // key_message holds the key's Windows virtual-key code as decimal text, for example
            // "65" for A.
            info.key_message = KeyInterop.VirtualKeyFromKey(key).ToString();

            info.flag = keyEvent.IsDown ? "↓" : "↑";

            // previous is reset to 0 when recording is toggled or insert mode starts, so the
            // first recorded or inserted step gets 0ms.
            if (previous == 0)
            {
                info.interval_orginal = "0ms";
            }
            else
            {
                // The delay is the gap to the previous event; for example previous 1000 and id
                // 1250 give "250ms".
                info.interval_orginal = string.Format("{0}ms", info.id - previous);
            }

            // The stored delay follows the chosen mode: measured gap, the fixed text_lock value,
            // or 0ms; interval_orginal always keeps the measured gap.
            if (radio_normal.IsChecked.Value)
            {
                info.interval = info.interval_orginal;
            }
            else if (radio_lock.IsChecked.Value)
            {
                info.interval = text_lock.Text + "ms";
            }
            else
            {
                info.interval = "0ms";
            }
            previous = info.id;

            info.device = "";

            // In insert mode the step goes in at insert_index, which then advances so consecutive
            // key events stay in typing order.
            if (record_mode == 2)
            {
                macroInfos.Insert(insert_index, info);
                insert_index++;
            }
            else
            {
                macroInfos.Add(info);
            }
        }

        /// <summary>
        /// 宏列表选项变化后触发的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A newly selected macro is parsed line by line into a fresh step list; its delay-mode
            // radio and buttons are then set from the stored data.
            if (e != null && e.AddedItems.Count > 0)
            {
                string interval = "";

                selMacro = new Macro();
                selMacro = (Macro)e.AddedItems[0];

                list_info.DataContext = null;

                buttonStatus.IsEdit = false;

                buttonStatus.enable22 = false;

                macroInfos = new ObservableCollection<MacroInfo>();

                // Each stored line is "id interval device flag key key_message" split on single
                // spaces.
                for (int i = 0; i < selMacro.MacroInfos.Length; i++)
                {
                    string msg = selMacro.MacroInfos[i];
                    string[] fields = msg.Split(' ');

                    // A line with fewer than six fields or a non-numeric id stops loading here.
                    // list_info stays unbound, and the delay mode and buttons are not refreshed
                    // for this macro.
                    if (fields.Length < 6 || !long.TryParse(fields[0], out long id))
                    {
                        return;
                    }
                    MacroInfo macroInfo = new MacroInfo();
                    macroInfo.id = id;
                    macroInfo.interval = fields[1];
                    macroInfo.interval_orginal = fields[1];
                    macroInfo.device = fields[2];
                    macroInfo.flag = fields[3];
                    macroInfo.key = fields[4];
                    macroInfo.key_message = fields[5];

                    macroInfos.Add(macroInfo);

                    // After the loop this holds the last step's delay, used to fill the
                    // fixed-delay box when the macro is in fixed mode.
                    interval = macroInfo.interval;
                }

                buttonStatus.enable21 = true;

                // A macro without a stored status counts as status "0", the recorded-delay mode.
                if (selMacro.status == null)
                {
                    selMacro.status = "0";
                }
                curStatus = selMacro.status;
                // Status "1" is fixed delay, "2" zero delay, anything else recorded delay;
                // checking a radio raises radio_Checked, which rewrites the delays of the steps
                // just loaded.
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

                // Binding only after all steps are parsed and the mode is applied shows the final
                // delays at once.
                list_info.DataContext = macroInfos;

                buttonStatus.check_selmacro(macroInfos, true);
            }
            else
            {
                // On a cleared selection, selMacro is kept if it is still in the collection; only
                // a removed macro resets the page to the no-macro state.
                Macro listed = selMacro == null ? null : JsonData.mouseMacro.FirstOrDefault(m => m.id.Equals(selMacro.id));
                if (listed == null)
                {
                    selMacro = null;
                    list_info.DataContext = null;
                    buttonStatus.selInfo = null;

                    buttonStatus.nomacro_style();
                }
            }
        }

        /// <summary>
        /// 宏详情选项改变时触发的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void list_info_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tracks the selected step for editing and makes it the insert point.
            if (e.AddedItems.Count > 0)
            {
                buttonStatus.selInfo = (MacroInfo)e.AddedItems[0];
                text_interval.Text = buttonStatus.selInfo.interval.Replace("ms", "");

                // Inserted steps go before the selected one; for example selecting the third step
                // makes insert_index 2.
                insert_index = macroInfos.IndexOf(buttonStatus.selInfo);

                // Editing-related flags enable7 and enable22 are turned on only when not recording
                // or inserting.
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
        /// 宏详情界面大小变化后触发的事件，主要用于录制和插入宏时列表向下滚动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void list_info_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Runs as list_info grows, keeping the newest step (recording) or the insert point
            // (inserting) selected and visible.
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
            else
            {
                // When idle with an empty list, enable3 and enable4 are turned off.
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

        /// <summary>
        /// 在“宏录制”与“宏插入”状态下响应页面上按下键的事件，主要是为了在程序内部阻止一些快捷键的触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only in modes 1 and 2 are key presses recorded; marking them handled stops the
            // page's controls from reacting to them.
            if (record_mode == 1 || record_mode == 2)
            {
                ScanerHook_KeborderEvent(e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 在“宏录制”与“宏插入”状态下响应页面上抬起键的事件，主要是为了在程序内部阻止一些快捷键的触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Releases are captured the same way, giving each press its ↑ partner step.
            if (record_mode == 1 || record_mode == 2)
            {
                ScanerHook_KeborderEvent(e);
                e.Handled = true;
            }
        }

        private void text_interval_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text must parse as a short number, so letters and symbols are dropped; digits
            // pass one at a time.
            if (!short.TryParse(e.Text, out short number))
                e.Handled = true;
        }

        private void text_interval_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Allows only Backspace, Delete and main-row or NumPad digits; every other key,
            // including arrows and Tab, is swallowed.
            int key = (int)e.Key;

            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                e.Handled = false;
            }
            else
            {
                if ((key >= (int)Key.D0 && key <= (int)Key.D9) || (key >= (int)Key.NumPad0 && key <= (int)Key.NumPad9))
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
        }
        #endregion

        //鼠标键或键盘键选中
        private void cb_operation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Picking the mouse option shows the button combo and resets it to the first button;
            // the keyboard option shows the text box for pressing a key.
            if (e.AddedItems.Count > 0)
            {
                if (e.AddedItems[0].ToString() == Utility.LanguageString("macro_mouse_buttons"))
                {
                    this.text_button.Visibility = Visibility.Hidden;
                    if (cb_button.SelectedItem != null)
                    {
                        text_button.Text = dictMouseButton[cb_button.SelectedItem.ToString()];
                    }
                    this.cb_button.SelectedIndex = 0;
                    this.cb_button.Visibility = Visibility.Visible;
                }
                else
                {
                    this.cb_button.Visibility = Visibility.Hidden;
                    this.text_button.Visibility = Visibility.Visible;
                }
            }
        }
        //鼠标键选中
        private void cb_button_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // The display text is looked up in dictMouseButton, which maps localized names in
                // several languages to Left, Right, Middle, Forward or Backward; the indexer
                // throws for text with no entry.
                text_button.Text = dictMouseButton[e.AddedItems[0].ToString()];
                Console.WriteLine(text_button.Text);
            }
        }

        /// <summary>
        /// Pairs of "WPF key name" and display text, separated by a space, for keys whose names
        /// differ from what they type.
        /// </summary>
        private static string[] escapes = { "LeftCtrl Ctrl", "RightCtrl Ctrl", "LeftShift Shift", "RightShift Shift", "LeftAlt Alt", "RightAlt Alt", "LWin Win", "RWin Win",
            "Oem3 `", "OemMinus -", "OemPlus =", "Subtract -", "Add +", "Decimal .", "OemQuestion /", "OemPeriod .","OemComma ,", "OemQuotes '", "Oem1 ;", "Oem5 \\", "Oem6 ]", "OemOpenBrackets [", "Divide /", "Multiply *"  }; // 转义按键
        /// <summary>
        /// Built from escapes on the first key press in text_button; pairs that do not split into
        /// exactly two parts are skipped.
        /// </summary>
        private Dictionary<string, string> dic_escapes; // 转义按键
        /// <summary>
        /// Modifier keys currently held while text_button has focus; it starts empty on first use.
        /// </summary>
        private List<Key> listSystemKey;
        /// <summary>
        /// Modifier keys handled apart from other keys in text_button_PreviewKeyDown: their name is
        /// shown as is.
        /// </summary>
        private Key[] systemKeys = { Key.LeftAlt, Key.RightAlt, Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift, Key.LWin, Key.RWin }; // 系统按键
        /// <summary>
        /// Delay mode chosen on the page ("0", "1" or "2"), stored into selMacro.status on save and
        /// compared with it by MarkStatus.
        /// </summary>
        private string curStatus = "";
        /// <summary>
        /// Captures the key pressed in the step editor: text_button gets a display name and
        /// newKeyMessage the matching virtual-key code for FindKeyPair.
        /// </summary>
        private void text_button_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (dic_escapes == null)  //空表
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (string escape in escapes)
                {
                    string[] arr = escape.Split(' ');
                    if (arr.Length == 2)
                    {
                        dic_escapes.Add(arr[0], arr[1]);
                    }
                }
            }

            Key key = e.Key == Key.System ? e.SystemKey : e.Key;  //如果是系统按键则取:SystemKey

            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>();
            }

            if (systemKeys.Contains(key))   // 判断按下的是不是系统按键
            {
                if (e.IsDown)
                {
                    bool isListed = false;

                    foreach (Key sk in listSystemKey)
                    {
                        // Compares the last three letters of the key names, so a left or right
                        // variant of a modifier already in the list counts as listed; for example
                        // "RightCtrl" gives "trl", matching "LeftCtrl".
                        string suffix = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
                        if (sk.ToString().ToLower().Contains(suffix))
                        {
                            isListed = true;
                            break;
                        }
                    }

                    if (!isListed)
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

                // Modifiers show their full name, for example "LeftShift"; this branch does not
                // mark the event handled.
                text_button.Text = key.ToString();
                newKeyMessage= KeyInterop.VirtualKeyFromKey(key).ToString();
            }
            else
            {
                TextBox textBox = (TextBox)sender;
                int keyValue = (int)key;
                string keyStr = "";
                // Escape entries give typed symbols, for example OemMinus shows "-".
                if (dic_escapes.ContainsKey(key.ToString()))     //判断是否为转义键
                {
                    keyStr = dic_escapes[key.ToString()];
                }
                else
                {
                    if (keyValue >= (int)Key.D0 && keyValue <= (int)Key.D9)    // 主键盘数字键转为数字
                    {
                        // Key.D0 to Key.D9 are consecutive, so the offset from D0 is the digit;
                        // for example Key.D7 gives "7".
                        keyStr = (keyValue - (int)Key.D0).ToString();
                    }
                    else
                    {
                        keyStr = key.ToString();
                    }
                    keyStr = keyStr.Replace("NumPad", "");
                }

                textBox.Text = keyStr;
                newKeyMessage = KeyInterop.VirtualKeyFromKey(key).ToString();
                // Handled stops the typed character from also being added to the text box, which
                // keeps only the display name.
                e.Handled = true;
            }
        }


        /// <summary>
        /// Key name and direction of the last captured event, for example "A True", used to drop
        /// repeats.
        /// </summary>
        private string k_event = null;
        /// <summary>
        /// Whether the input language was zh-CN when insert mode began, deciding if stopping
        /// switches back to the cn layout.
        /// </summary>
        private bool languageBack = false;
        /// <summary>
        /// Virtual-key code of the key last pressed in the step editor, written to the edited step
        /// and its partner when no mouse button is chosen.
        /// </summary>
        private string newKeyMessage="";

        /// <summary>
        /// Applies the editor's key to the selected step and to its matching partner: the nearest
        /// earlier press for a release, or the nearest later release for a press, found by the old
        /// key name and the opposite flag.
        /// </summary>
        private void FindKeyPair()
        {
            MacroInfo macroInfo = new MacroInfo();

            int index_up = -1;
            string flag = "";
            for (int i = 0; i < macroInfos.Count; i++)
            {
                var item = macroInfos[i];
                if (item.id == buttonStatus.selInfo.id)
                {
                    index_up = i;
                    flag = item.flag;
                    break;
                }
            }
            Console.WriteLine(buttonStatus.selInfo.key);

            // A release searches backward for its press; anything else searches forward for its
            // release.
            if (flag == "↑")
            {
                for (int i = index_up - 1; i >= 0; i--)
                {
                    macroInfo = macroInfos[i];
                    if (macroInfo.key == buttonStatus.selInfo.key && macroInfo.flag != flag)
                    {
                        macroInfos[i].key = text_button.Text;
                        if (cb_button.Visibility == Visibility.Visible)
                        {
                            // The partner of a release is a press and gets the full code from
                            // dictMouseButtonValue.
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
                for (int i = index_up + 1; i < macroInfos.Count; i++)
                {
                    macroInfo = macroInfos[i];
                    if (macroInfo.key == buttonStatus.selInfo.key && macroInfo.flag != flag)
                    {
                        macroInfos[i].key = text_button.Text;
                        if (cb_button.Visibility == Visibility.Visible)
                        {
                            // The partner of a press is a release: the first two characters of the
                            // code followed by "0000", for example "040200" becomes "040000".
                            macroInfos[i].key_message= dictMouseButtonValue[text_button.Text].Substring(0, 2) + "0000";
                        }
                        else
                        {
                            macroInfos[i].key_message = newKeyMessage;
                        }
                        break;
                    }
                }

            }
            // Only the first space-separated word of text_button is stored as the key.
            buttonStatus.selInfo.key = text_button.Text.Split(' ')[0];
            // The selected step's own code follows the same rule: a release gets the two-character
            // prefix plus "0000", a press the full code.
            if (cb_button.Visibility == Visibility.Visible)
            {
                if (buttonStatus.selInfo.flag=="↑")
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

        /// <summary>
        /// 间隔方案选择 原始，固定，无
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            // Radio group handled by hand: checking one clears the other two, then every step's
            // delay is rewritten for the chosen mode.
            RadioButton radio = (RadioButton)sender;
            switch (radio.Tag as string)
            {
                case "0":
                    radio_lock.IsChecked = false;
                    radio_zero.IsChecked = false;
                    foreach (MacroInfo info in macroInfos)
                    {
                        info.interval = info.interval_orginal;
                    }
                    break;
                case "1":
                    radio_normal.IsChecked = false;
                    radio_zero.IsChecked = false;
                    // An empty fixed-delay box falls back to 50, so every step gets "50ms".
                    if (text_lock.Text.Length == 0)
                    {
                        text_lock.Text = "50";
                    }
                    foreach (MacroInfo info in macroInfos)
                    {
                        info.interval = text_lock.Text + "ms";
                    }
                    break;
                case "2":
                    radio_normal.IsChecked = false;
                    radio_lock.IsChecked = false;
                    foreach (MacroInfo info in macroInfos)
                    {
                        info.interval = "0ms";
                    }
                    break;
                default:
                    break;
            }
           
            // Mode changes count toward enable6 only when the macro has steps.
            if (macroInfos.Count != 0)
            {
                MarkStatus(radio.Tag.ToString());
            }
        }

        private void MarkStatus(string tag)
        {
            // Without a selected macro the mode is neither recorded in curStatus nor compared.
            if (selMacro == null)
            {
                return;
            }
            curStatus = tag;
            // enable6 turns on when the chosen mode differs from the one stored with the macro and
            // off when it matches again.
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
        /// 输入指定时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void text_lock_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Spaces are stripped from the fixed delay; in fixed mode each change rewrites every
            // step's delay and turns on enable6 when steps exist.
            TextBox textBox = (TextBox)sender;
            textBox.Text = textBox.Text.Replace(" ", "");
            if (macroInfos == null)
            {
                return;
            }
            if (radio_lock.IsChecked.Value)
            {
                foreach (MacroInfo info in macroInfos)
                {
                    info.interval = text_lock.Text + "ms";
                }
                if (macroInfos.Count != 0)
                {
                    buttonStatus.enable6 = true;
                }
            }
        }

        /// <summary>
        /// Switches the current input language to the given culture name only when such an input
        /// language is installed; otherwise nothing changes.
        /// </summary>
        private static void SwitchToLanguageMode(string cultureType)
        {
            var inputLanguages = System.Windows.Forms.InputLanguage.InstalledInputLanguages;
            var isInstalled = inputLanguages.Cast<System.Windows.Forms.InputLanguage>().Any(i => i.Culture.Name == cultureType);
            if (isInstalled)
            {

                System.Windows.Forms.InputLanguage.CurrentInputLanguage = System.Windows.Forms.InputLanguage.FromCulture(System.Globalization.CultureInfo.GetCultureInfo(cultureType));
            }
        }
    }
}
