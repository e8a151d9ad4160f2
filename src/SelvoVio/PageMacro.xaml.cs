/*
 * Runs the macro editor page: a list of saved macros (JsonData.mouseMacro) and, for the selected
 * one, its steps as MacroInfo rows. The steps can be recorded from the keyboard, inserted, undone,
 * cleared, edited one at a time and saved. Selecting a macro parses its space-separated entry
 * strings into macroInfos. While recording or inserting, the page's preview key events go to
 * ScanerHook_KeborderEvent, which adds steps; SaveCurMacro checks that presses and releases pair
 * up, writes the steps back as strings and calls JsonData.SaveMacro. record_mode, selMacro,
 * macroInfos and the MacroButtonStatus in buttonStatus carry state between the handlers, and
 * Button_Click dispatches on each button's Tag.
 */
using System.Collections.Generic;

namespace SelvoVio
{
    using L8Driver;
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using SelvoVio.Common;
    using System.Runtime.InteropServices;
    using System.Linq;
    using System.Globalization;
    using MessageBoxDemo.Components;

    public partial class PageMacro : System.Windows.Controls.Page
    {
        /// <summary>
        /// Backing field of instance; created on the first read of instance and returned on every
        /// later read.
        /// </summary>
        private static PageMacro _instance;
        /// <summary>
        /// Win32 WM_INPUTLANGCHANGEREQUEST and the HWND_BROADCAST handle; Button_Click posts this
        /// pair to ask top-level windows to switch to the layout returned by LoadKeyboardLayout.
        /// </summary>
        private const uint WM_INPUTLANGCHANGEREQUEST = 0x0050;
        private const int HWND_BROADCAST = 0xffff;
        /// <summary>
        /// Keyboard layout identifiers passed to LoadKeyboardLayout: en is loaded when inserting
        /// starts, cn when inserting stops and the input language had been zh-CN.
        /// </summary>
        const string en = "00000409";
        const string cn = "00000804";
        /// <summary>
        /// Flag for LoadKeyboardLayout that also activates the loaded layout.
        /// </summary>
        const uint KLF_ACTIVATE = 1;


        /// <summary>
        /// Steps of the selected macro, rebuilt from selMacro.MacroInfos in
        /// list_box_SelectionChanged and bound to list_info; null while no macro is loaded or after
        /// the page is hidden.
        /// </summary>
        private ObservableCollection<MacroInfo> macroInfos;

        /// <summary>
        /// Macro picked in list_box. SaveCurMacro writes the steps into it, and SaveMacroName uses
        /// its id to update button binding titles.
        /// </summary>
        private Macro selMacro=null;
        //切换状态
        public MacroButtonStatus buttonStatus { get; set; }

        /// <summary>
        /// Returns the PageMacro kept in _instance, constructing it on first access.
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

        public PageMacro()
        {
            InitializeComponent();
        }

        [DllImport("user32.dll")]
        static extern bool PostMessage(int hwnd, uint msg, IntPtr wparam, IntPtr lparam);
        [DllImport("user32.dll")]
        private static extern IntPtr LoadKeyboardLayout(string pwszKLID, uint flags);

        /// <summary>
        /// Time in milliseconds of the last recorded step, used to compute the next step's delay; 0
        /// means the next step is treated as the first and gets 0ms.
        /// </summary>
        private long previous = 0;

        /// <summary>
        /// -1 idle (initial, after clear or save), 1 recording, 2 inserting, 3 stopped after a
        /// record or insert toggle. Only 1 and 2 make the page capture keys.
        /// </summary>
        private int record_mode = -1; //录制模式
        /// <summary>
        /// Set from the selected row in list_info_SelectionChanged and advanced after each insert,
        /// so several inserted steps keep the order they were typed in.
        /// </summary>
        private int insert_index;//插入下标

        /// <summary>
        /// Invoked with true after a macro's steps pass the checks and are stored.
        /// </summary>
        public Action<bool> tip_action;

        /// <summary>
        /// Keys pressed but not yet released while SaveCurMacro walks the steps; anything left at
        /// the end is reported as unclosed.
        /// </summary>
        private List<string> key_checks; //自动检测记录是否有上下键缺失

        /// <summary>
        /// Built from escapes on the first key typed into text_button: key name to displayed text,
        /// e.g. OemMinus to -.
        /// </summary>
        private Dictionary<string, string> dic_escapes;

        /// <summary>
        /// Maps each localized mouse button label shown in cb_button, and the English names
        /// themselves, to Left, Right, Middle, Forward or Backward. The combo handlers index it
        /// with the item text, so every label Utility.LanguageString returns for the button items
        /// needs an entry here or the indexer throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, string> dictMouseButton = new Dictionary<string, string>()
        {
            { "鼠标左键", "Left" },
            { "鼠标右键", "Right" },
            { "鼠标中键", "Middle" },
            { "前进键", "Forward" },
            { "后退键", "Backward" },
            { "Left", "Left" },
            { "Right", "Right" },
            { "Middle", "Middle" },
            { "Forward", "Forward" },
            { "Backward", "Backward" },
            { "ЛКМ","Left"},
            { "ПКМ","Right"},
            { "СКМ","Middle"},
            { "Вперед","Forward"},
            { "Назад","Backward"},
            { "Izquierda","Left"},
            { "Derecha","Right"},
            { "Medio","Middle"},
            { "Adelante","Forward"},
            { "Atrás","Backward"},
            { "Esquerda","Left"},
            { "Direita","Right"},
            { "Meio","Middle"},
            { "Avançar","Forward"},
            { "Voltar","Backward"},
            { "マウスの左ボタン","Left"},
            { "マウスの右ボタン","Right"},
            { "マウスのミドルボタン","Middle"},
            { "前進キー","Forward"},
            { "後退キー","Backward"},
            
        };

        /// <summary>
        /// key_message codes stored for a mouse button press. The release code is the first two
        /// characters plus 0000, e.g. Left 040100 gives 040000; the 04 prefix is how case 8 tells a
        /// mouse step from a keyboard step.
        /// </summary>
        private Dictionary<string, string> dictMouseButtonValue = new Dictionary<string, string>()
        {
            { "Left", "040100" },
            { "Right", "040200" },
            { "Middle", "040400" },
            { "Forward", "040800" },
            { "Backward", "041000" }
        };



        /// <summary>
        /// Set when inserting starts while the input language is zh-CN, so that stopping the insert
        /// requests the cn layout again.
        /// </summary>
        private bool languageBack=false;

        /// <summary>
        /// Subscribes the page to the ENABLE and MODULECHANGE notifications and fills the two combo
        /// boxes of the step editor with localized labels.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // ENABLE enables or disables the whole page from its payload, which must be a bool for
            // the cast to succeed.
            CZNotification.Add("ENABLE", new Action<object>(obj =>
            {
                this.IsEnabled = (bool)obj;
            }));


            // MODULECHANGE drops the selected macro; the binding is cleared through
            // Dispatcher.Invoke so it runs on the page's UI thread even when the notification is
            // raised from another thread.
            CZNotification.Add("MODULECHANGE", new Action<object>(obj =>
            {
                this.selMacro = null;
                this.Dispatcher.Invoke(() =>
                {
                    list_info.DataContext = null;
                });
            }));


            cb_operation.Items.Clear();
            cb_operation.Items.Add(Utility.LanguageString("macro_mouse_buttons"));
            cb_operation.Items.Add(Utility.LanguageString("macro_keyboard_keys"));
            cb_operation.SelectedIndex = 0;


            // Item order Left, Right, Middle, Forward, Backward matches the first five values of
            // dictMouseButton, which case 8 relies on to turn a stored button name into an index.
            cb_button.Items.Clear();
            cb_button.Items.Add(Utility.LanguageString("button_left"));
            cb_button.Items.Add(Utility.LanguageString("button_right"));
            cb_button.Items.Add(Utility.LanguageString("button_middle"));
            cb_button.Items.Add(Utility.LanguageString("button_forward"));
            cb_button.Items.Add(Utility.LanguageString("button_backward"));
            cb_button.SelectedIndex = 0;
        }

        /// <summary>
        /// Last key event seen while recording, as "Key IsDown", e.g. "A True"; an event with the
        /// same text as this one is skipped.
        /// </summary>
        string k_event = null;
        /// <summary>
        /// Key code chosen in the step editor: case 8 seeds it with the step's current key_message,
        /// text_button_PreviewKeyDown replaces it with the virtual key of a typed key, and
        /// FindKeyPair writes it into keyboard steps.
        /// </summary>
        string newKeyMessage = "";

        /// <summary>
        /// Each entry is a WPF key name and its display text separated by one space; entries that
        /// do not split into exactly two parts are skipped when dic_escapes is built.
        /// </summary>
        private string[] escapes =new string[]{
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
            "Multiply *",
            
        };

        /// <summary>
        /// Culture name of the current input language, e.g. zh-CN; case 3 compares it to decide
        /// whether to switch back when inserting stops.
        /// </summary>
        static string GetCultureType()
        {
            System.Windows.Forms.InputLanguage inputLanguage = System.Windows.Forms.InputLanguage.CurrentInputLanguage;
            CultureInfo info = inputLanguage.Culture;
            return info.Name;
        }

        /// <summary>
        /// Modifier keys; text_button_PreviewKeyDown tracks them in listSystemKey and shows their
        /// raw names instead of going through dic_escapes.
        /// </summary>
        private Key[] systemKeys = new Key[]
        {
            Key.LeftAlt,
            Key.RightAlt,
            Key.LeftCtrl,
            Key.RightCtrl,
            Key.LeftShift,
            Key.RightShift,
            Key.LWin,
            Key.RWin,
        };

        /// <summary>
        /// On show, re-enables the panels, sets up buttonStatus and binds the macro list; on hide,
        /// drops the selection and steps and ends any running record or insert.
        /// </summary>
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                this.InitUI();

                if (this.selMacro == null)
                {
                    // A new status object is created only when no macro is selected; with a
                    // selection the existing one is refreshed against macroInfos.
                    buttonStatus = new MacroButtonStatus();
                    buttonStatus.nomacro_style();
                }
                else
                {
                    buttonStatus.check_selmacro(this.macroInfos, true);

                }
                list_box.DataContext = JsonData.mouseMacro;
                // Assigned after buttonStatus may have been replaced above, so the page binds the
                // current object.
                this.DataContext = buttonStatus;
            }
            else
            {
                // These are cleared before the stop calls below; the record case still lets the
                // stop through with macroInfos null because record_mode is still 1 at that point.
                selMacro = null;
                macroInfos = null;
                list_box.SelectedIndex = -1;
                Grid_Rename.Visibility = Visibility.Collapsed;
                Grid_Edit.Visibility = Visibility.Visible;
                // Hiding the page while recording or inserting stops it through the record or
                // insert button's own path, whose Tag is "1" or "3".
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

        string curStatus = "";
        /// <summary>
        /// Dispatches on the clicked button's Tag string: 1 record, 3 insert, 4 undo, 5 clear, 6
        /// save, 7 apply edit, 8 open editor, 10 new, 11 rename, 12 delete, 13 import, 14 export,
        /// 20 confirm name, 21 cancel name. Page_IsVisibleChanged also calls it with null event
        /// args, so only sender is read.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            this.Focus();
            switch (btn.Tag.ToString())
            {
                //开始记录
                case "1":
                    // The record button toggles between recording (1) and stopped (3).
                    // Recording needs a selected macro to take the steps; stopping always works.
                    if (macroInfos == null && record_mode != 1) break;
                    // Any value other than 1 becomes 1, and 1 becomes 3, so a stopped, idle or
                    // inserting page starts recording.
                    record_mode = record_mode == 1 ? 3 : 1; //记录模式
                    this.Txt_StartRecord.Text = record_mode == 1 ? Utility.LanguageString("macro_record_stop") : Utility.LanguageString("macro_record_start"); //按钮文字
                    if (record_mode == 1)
                    {
                        buttonStatus.enable21 = false;
                        this.Img_StartRecord.Visibility = Visibility.Collapsed;
                        this.Img_StartRecord_s.Visibility = Visibility.Visible;
                        this.btn_record.Background = Brushes.Red;
                    }
                    else
                    {
                        buttonStatus.enable21 = true;
                        this.Img_StartRecord.Visibility = Visibility.Visible;
                        this.Img_StartRecord_s.Visibility = Visibility.Collapsed;
                        this.btn_record.Background = Brushes.Transparent;
                    }
                    // record_style decides enablelist, which is copied to list_box so the macro
                    // list locks while recording and unlocks when it stops.
                    buttonStatus.record_style(record_mode, this.macroInfos);
                    this.list_box.IsEnabled = this.buttonStatus.enablelist;
                    // The first step after starting, or after restarting, gets a 0ms delay.
                    previous = 0;
                    break;
                //插入按键
                case "3":
                    // Same toggle for inserting: any value other than 2 becomes 2, and 2 becomes
                    // 3.
                    record_mode = (record_mode == 2) ? 3 : 2;

                    this.Txt_Insert.Text = record_mode == 2 ? Utility.LanguageString("macro_insert_stop") : Utility.LanguageString("macro_insert_key");
                    buttonStatus.insert_style(record_mode, this.macroInfos);
                    this.list_box.IsEnabled = this.buttonStatus.enablelist;
                    if (record_mode == 2)
                    {
                        this.btn_insert.Background = Brushes.Red;
                    }
                    else
                    {
                        this.btn_insert.Background = Brushes.Transparent;
                    }

                    //切换为英文键盘布局
                    if (record_mode==2)
                    {
                        Console.WriteLine(GetCultureType());
                        // Remembers whether the language was zh-CN before the switch below, since
                        // after it GetCultureType may report the new language.
                        if (GetCultureType() == "zh-CN")
                        {
                            languageBack = true;
                        }
                        else
                        {
                            languageBack = false;
                        }
                       
                        // Posts the request to all top-level windows with the en layout handle as
                        // lParam; PostMessage returns without waiting for the switch to happen.
                        PostMessage(HWND_BROADCAST, WM_INPUTLANGCHANGEREQUEST, IntPtr.Zero, LoadKeyboardLayout(en, KLF_ACTIVATE));
                        Console.WriteLine( GetCultureType());
                        previous = 0;
                        // If this changes the selection, list_info_SelectionChanged moves
                        // insert_index to the first row's position.
                        this.list_info.SelectedIndex = 0;
                    }
                    else
                    {
                        if (languageBack)
                        {
                            // Requests the cn layout only when the language was zh-CN at the start
                            // of the insert.
                            PostMessage(HWND_BROADCAST, WM_INPUTLANGCHANGEREQUEST, IntPtr.Zero, LoadKeyboardLayout(cn, KLF_ACTIVATE));
                        }
                    }
                    break;

                //撤销上一步
                case "4":
                    // Undo removes the step with the largest id, not the last row. Ids are
                    // recording times in milliseconds, so this is the most recently recorded step;
                    // on equal ids the later row wins because of <=. E.g. ids 10, 40, 25 remove
                    // the 40 step even if an insert placed it in the middle.
                    MacroInfo lastOne = null;
                    foreach (var info in macroInfos)
                    {
                        if (lastOne == null)
                        {
                            lastOne = info;
                        }
                        else
                        {
                            if (lastOne.id <= info.id)
                            {
                                lastOne = info;
                            }
                        }
                    }
                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, this.macroInfos);
                    // On an empty list lastOne stays null and Remove finds nothing to remove.
                    macroInfos.Remove(lastOne);
                    break;
                //清除所有
                case "5":
                    // Setting -1 stops key capture, since only modes 1 and 2 record.
                    record_mode = -1;
                    macroInfos.Clear();
                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, this.macroInfos);
                    break;
                //保存录制
                case "6":
                    // The mode goes to idle before SaveCurMacro runs, even if the save then stops
                    // on a failed check.
                    record_mode = -1;
                    SaveCurMacro();
                    break;
                //恢复编辑状态
                case "7":
                    // Applies the edit: the interval box becomes the step's interval (empty counts
                    // as 0), then FindKeyPair rewrites the step and its matching press or release
                    // with the chosen key.
                    if (buttonStatus.selInfo != null)
                    {
                        if (text_interval.Text.Length == 0)
                        {
                            text_interval.Text = "0";
                        }

                        // Intervals are kept as text with an ms suffix, e.g. 120 becomes 120ms;
                        // other handlers read them back by stripping ms.
                        buttonStatus.selInfo.interval = text_interval.Text + "ms";

                        FindKeyPair();
                        Grid_Edit.Visibility = Visibility.Visible;

                    }
                    break;
                    //编辑按键
                case "8":
                    // Opens the step editor for the selected row, showing the combo box for a
                    // mouse step and the text box for a keyboard step; with no row selected it
                    // shows a tip instead.
                    if (buttonStatus.selInfo != null)
                    {
                        if (text_interval.Text.Equals(""))
                        {
                            text_interval.Text = "0";
                        }
                        //设置间隔
                        buttonStatus.selInfo.interval = text_interval.Text + "ms";

                        //保存原始值
                        //复制上一个单元的key_message;
                        newKeyMessage = buttonStatus.selInfo.key_message;

                        //用于显示操作类型

                        bool isMouseButton = false;

                        // A step is edited as a mouse button when its key matches a label in
                        // dictMouseButton and its key_message is a mouse code ("04..."), so the
                        // Left and Right arrow keys stay keyboard keys. Any other step is edited
                        // as a keyboard key.
                        foreach (var key in dictMouseButton.Keys)
                        {
                            if (key == buttonStatus.selInfo.key && buttonStatus.selInfo.key_message.StartsWith("04"))
                            {
                                isMouseButton = true;
                                break;
                            }
                        }

                        if (isMouseButton)
                        {
                            cb_operation.SelectedIndex = 0;
                            // Stored mouse keys are English names, so IndexOf over the values
                            // finds the first match at 0 to 4, lining up with cb_button's item
                            // order; e.g. Middle gives 2.
                            int itemIndex = dictMouseButton.Values.ToList().IndexOf(buttonStatus.selInfo.key);
                            cb_button.SelectedIndex = itemIndex;
                            cb_button.Visibility = Visibility.Visible;
                            text_button.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            cb_operation.SelectedIndex = 1;
                            // Shows the current key name, which the user replaces by pressing a
                            // key in the box.
                            text_button.Text = buttonStatus.selInfo.key;
                            cb_button.Visibility = Visibility.Collapsed;
                            text_button.Visibility = Visibility.Visible;
                        }

                        buttonStatus.enable6 = true;
                        buttonStatus.IsEdit = true;
                        // Grid_Edit stays hidden until case 7 applies the edit.
                        Grid_Edit.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        MessageBoxDemo.Components.MessageBoxHelper.Info(Utility.LanguageString("macro_record_tips5"), Utility.LanguageString("tips"),
                           (MessageBoxResult callback) =>
                           {
                           }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    }
                    break;
                case "10":
                    // Tag 0 on Grid_Rename tells SaveMacroName to create a new macro; Tag 1 in
                    // case 11 tells it to rename selMacro.
                    this.Grid_Rename.Visibility = Visibility.Visible;
                    this.Grid_Rename.Tag = "0";
                    CreateMacro();
                    this.Txt_NewName.Focus();
                    buttonStatus.create_style(true, this.macroInfos);
                    break;
                case "11":
                    this.Grid_Rename.Visibility = Visibility.Visible;
                    this.Grid_Rename.Tag = "1";
                    // RenameMacro reads selMacro.title, so this case needs a selected macro.
                    RenameMacro();
                    buttonStatus.create_style(true, this.macroInfos);
                    break;
                case "12":
                    if (selMacro != null)
                    {
                        DeleteSelectMacro();
                    }
                    break;
                case "13":
                    // Import may add a macro to JsonData.mouseMacro; the list is then saved, also
                    // when the dialog was cancelled.
                    this.ReadOtherConfig();
                    JsonData.SaveMacro();
                    break;
                case "14":
                    this.SaveMacorFile();
                    break;
                case "20":
                    // SaveMacroName keeps the rename grid open on an invalid name, but the list is
                    // unlocked and create_style reset either way.
                    this.SaveMacroName();
                    buttonStatus.create_style(false, this.macroInfos);
                    this.list_box.IsEnabled = true;
                    break;
                case "21":
                    // Cancel discards the typed name and restores the panels that CreateMacro or
                    // RenameMacro disabled.
                    this.InitUI();
                    this.list_box.IsEnabled = true;
                    this.Grid_Rename.Visibility = Visibility.Collapsed;
                    buttonStatus.create_style(false, this.macroInfos);
                    break;
            }
        }

        /// <summary>
        /// Validates Txt_NewName and either adds a new empty macro or renames selMacro, depending
        /// on Grid_Rename.Tag, then saves and copies the title to every button binding that points
        /// at this macro.
        /// </summary>
        private void SaveMacroName()
        {
            // Spaces are removed only for the emptiness test, so "  " is rejected but " a b "
            // passes.
            if (Txt_NewName.Text.Replace(" ", "").Equals(""))
            {

                MessageBoxDemo.Components.MessageBoxHelper.Info(Utility.LanguageString("macro_enter_name_tips"), Utility.LanguageString("tips"),
                       (MessageBoxResult callback) =>
                       {
                       }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);

            }
            else
            {
                // The duplicate check is an exact, case-sensitive match on the untrimmed text, so
                // renaming a macro to its own current title is also reported as taken.
                Macro findMacro = JsonData.mouseMacro.FirstOrDefault((ma) =>
                {
                    return ma.title.Equals(Txt_NewName.Text);
                });

                if (findMacro != null)
                {
                    MessageBoxDemo.Components.MessageBoxHelper.Info(string.Format(Application.Current.Resources["macro_enter_name_tips2"] as string, Txt_NewName.Text), Utility.LanguageString("tips"),
                    (MessageBoxResult callback) =>
                    {

                    }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                }
                else
                {
                    string tag = Grid_Rename.Tag.ToString();
                    switch (tag)
                    {
                        case "0":
                            Macro info = new Macro();
                            // The tick count at creation becomes the id string; macros are found
                            // later by this id, not by title.
                            info.id = DateTime.Now.Ticks.ToString();
                            info.title = Txt_NewName.Text;
                            info.MacroInfos = new string[] { };
                            JsonData.mouseMacro.Add(info);
                            // Selects the appended macro, which is the last item.
                            this.list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                            break;
                        case "1":
                            // Renames trim the name; new macros keep it as typed.
                            this.selMacro.title = Txt_NewName.Text.Trim();
                            break;
                    }
                    JsonData.SaveMacro();
                    // Each of the eight button bindings in Config.Configs.Param whose macro_id
                    // equals the macro's id receives the new title.
                    if (SelvoVio.Common.Config.Configs.Param.left.macro_id == selMacro.id)
                    {
                        SelvoVio.Common.Config.Configs.Param.left.title = selMacro.title;
                    }
                    if (SelvoVio.Common.Config.Configs.Param.right.macro_id == selMacro.id)
                    {
                        SelvoVio.Common.Config.Configs.Param.right.title = selMacro.title;
                    }
                    if (SelvoVio.Common.Config.Configs.Param.wheel_click.macro_id == selMacro.id)
                    {
                        SelvoVio.Common.Config.Configs.Param.wheel_click.title = selMacro.title;
                    }
                    if (SelvoVio.Common.Config.Configs.Param.wheel_down.macro_id == selMacro.id)
                    {
                        SelvoVio.Common.Config.Configs.Param.wheel_down.title = selMacro.title;
                    }
                    if (SelvoVio.Common.Config.Configs.Param.wheel_up.macro_id == selMacro.id)
                    {
                        SelvoVio.Common.Config.Configs.Param.wheel_up.title = selMacro.title;
                    }
                    if (SelvoVio.Common.Config.Configs.Param.key_4.macro_id == selMacro.id)
                    {
                        SelvoVio.Common.Config.Configs.Param.key_4.title = selMacro.title;
                    }
                    if (SelvoVio.Common.Config.Configs.Param.key_5.macro_id == selMacro.id)
                    {
                        SelvoVio.Common.Config.Configs.Param.key_5.title = selMacro.title;
                    }
                    if (SelvoVio.Common.Config.Configs.Param.dpi_key.macro_id == selMacro.id)
                    {
                        SelvoVio.Common.Config.Configs.Param.dpi_key.title = selMacro.title;
                    }
                    this.Grid_Rename.Visibility = Visibility.Collapsed;
                }

                // Runs after both the success and the duplicate path, re-enabling the panels; only
                // a blank name skips it.
                this.InitUI();
            }
        }

        /// <summary>
        /// Locks the macro list and details while a new name is typed, starting from an empty box.
        /// </summary>
        private void CreateMacro()
        {
            this.Stack_MacroList.IsEnabled = false;
            this.Grid_MacroDetails.IsEnabled = false;
            this.Grid_Rename.Visibility = Visibility.Visible;
            this.Txt_NewName.Text = "";
            this.list_box.IsEnabled = false;
        }

        /// <summary>
        /// Same lock as CreateMacro, with the box prefilled with the current title.
        /// </summary>
        private void RenameMacro()
        {
            this.Stack_MacroList.IsEnabled = false;
            this.Grid_MacroDetails.IsEnabled = false;
            this.Grid_Rename.Visibility = Visibility.Visible;
            this.Txt_NewName.Text = selMacro.title;
            this.list_box.IsEnabled = false;
        }

        //删除选中的配置
        private void DeleteSelectMacro()
        {
            // Asks for confirmation; only OK removes the macro by id, saves and resets the page.
            MessageBoxDemo.Components.MessageBoxHelper.Ask(string.Format(Application.Current.Resources["macro_delete_tips"] as string, selMacro.title), Utility.LanguageString("tips"),
            (MessageBoxResult callback) =>
            {
                if (callback == MessageBoxResult.OK)
                {
                    foreach (var info in JsonData.mouseMacro)
                    {
                        if (info.id == selMacro.id)
                        {
                            // The loop breaks right after Remove so enumeration does not continue
                            // over the changed collection.
                            JsonData.mouseMacro.Remove(info);
                            list_box.SelectedIndex = -1;
                            // Called with null args to run the else branch, which no longer finds
                            // selMacro's id and so clears the selection, steps and button state.
                            list_box_SelectionChanged(null, null);
                            break;
                        }
                    }
                    JsonData.SaveMacro();
                    this.InitUI();
                }
            }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OKCancel);

        }
        //保存到文件
        private void SaveMacorFile()
        {
            // Exports the saved entries in selMacro.MacroInfos, not unsaved changes in macroInfos;
            // a macro with no entries shows a tip instead.
            if (selMacro == null) { return; }
            if (selMacro.MacroInfos.Length == 0)
            {
                MessageBoxDemo.Components.MessageBoxHelper.Info(Utility.LanguageString("macro_export_tips"), Utility.LanguageString("tips"),
                (MessageBoxResult callback) =>
                {
                }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
            }
            else
            {
                Microsoft.Win32.SaveFileDialog saveFile = new Microsoft.Win32.SaveFileDialog()
                {
                    Title = Utility.LanguageString("macro_save_other"),
                    DefaultExt = "macro",
                    Filter = "macro files (*.macro)|*.macro",
                };
                if (saveFile.ShowDialog() == true)
                {
                    // The file text is the title followed by each entry, joined by ↖; e.g. title
                    // Combo with entries "1 0ms  ↓ A 65" and "2 80ms  ↑ A 65" becomes "Combo↖1 0ms
                    // ↓ A 65↖2 80ms  ↑ A 65". ReadOtherConfig splits on the same character.
                    var task = string.Join("↖", selMacro.MacroInfos);
                    task = selMacro.title + "↖" + task;
                    System.IO.File.WriteAllText(saveFile.FileName, task);
                }

            }
        }
        //其他导入配置
        private void ReadOtherConfig()
        {
            // Imports a .macro file in the format SaveMacorFile writes: the first ↖-separated part
            // is the title, the rest are entry strings copied as they are. Entries are not parsed
            // here; list_box_SelectionChanged parses them when the macro is selected.
            Microsoft.Win32.OpenFileDialog openFile = new Microsoft.Win32.OpenFileDialog();
            openFile.Multiselect = true;
            openFile.Title = Utility.LanguageString("macro_select_file");
            openFile.Filter = "macro files (*.macro)|*.macro";
            if (openFile.ShowDialog() == true)
            {
                // Only openFile.FileName is read, and an empty file adds nothing.
                var filetask = System.IO.File.ReadAllText(openFile.FileName);
                if (!string.IsNullOrEmpty(filetask))
                {

                    var datas = filetask.Split('↖');
                    if (datas.Length == 0) return;

                    var title = datas[0];

                    var find = JsonData.mouseMacro.FirstOrDefault((ma) =>
                    {
                        return ma.title.Equals(title);
                    });

                    if (find != null)
                    {

                        // A taken title gets the first free suffix: if Fire and Fire(1) exist, the
                        // import is named Fire(2). If every suffix up to 9999 is taken, the title
                        // stays as read.
                        for (int i = 1; i < 10000; i++)
                        {
                            find = JsonData.mouseMacro.FirstOrDefault((ma) =>
                            {
                                return ma.title.Equals(string.Format("{0}({1})", title, i));
                            });

                            if (find == null)
                            {
                                title = string.Format("{0}({1})", title, i);
                                break;
                            }
                        }

                    }

                    Macro info = new Macro();
                    info.id = DateTime.Now.Ticks.ToString();
                    info.title = title;
                    // Every part after the title becomes an entry; a file holding only a title
                    // gives a macro with no steps.
                    info.MacroInfos = new string[datas.Length - 1];
                    Array.Copy(datas, 1, info.MacroInfos, 0, info.MacroInfos.Length);
                    JsonData.mouseMacro.Add(info);
                    this.list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                }

            }
        }

        //保存当前配置
        private void SaveCurMacro()
        {
            // Checks the steps in order and stops with a tip at the first release with no open
            // press of that key, the first step with an empty key_message, or, after the loop, any
            // press never released. Pairing is by key name, so A↓ B↓ A↑ B↑ passes, a leading A↑
            // fails on A, and a lone A↓ is listed as unclosed. Any exception is printed to the
            // console and the method ends.
            try
            {
                // One string per step, in macroInfos order.
                var newInfos = new string[macroInfos.Count];
                //自动检测key_check个数，为零则可进行下一步动作


                key_checks = new List<string>();
                for (int i = 0; i < macroInfos.Count; i++)
                {
                    MacroInfo info = macroInfos[i];
                    //将检测出没有闭合的上下键存入checks
                    if (info.flag.Equals("↓"))
                    {
                        key_checks.Add(info.key);
                    }
                    else
                    {
                        if (key_checks.Contains(info.key))
                        {
                            key_checks.Remove(info.key);
                        }
                        else
                        {

                            MessageBoxDemo.Components.MessageBoxHelper.Info(string.Format(Application.Current.Resources["macro_record_tips2"] as string, info.key), Utility.LanguageString("tips"),
                            (MessageBoxResult callback) =>
                            {
                            }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);

                            return;
                        }

                    }
                    //保存初始值
                    info.interval_orginal = info.interval;
                    if (info.key_message == "")
                    {
                        MessageBoxDemo.Components.MessageBoxHelper.Info(string.Format(Application.Current.Resources["macro_record_tips3"] as string, info.key), Utility.LanguageString("tips"),
                        (MessageBoxResult callback) =>
                        {
                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);

                        return;
                    }

                    // Six space-separated fields: id, interval, device, flag, key, key_message,
                    // which list_box_SelectionChanged splits back in that order. With an empty
                    // device there are two spaces, e.g. "637 120ms  ↓ A 65", which still splits
                    // into six fields.
                    newInfos[i] = string.Format("{0} {1} {2} {3} {4} {5}", info.id, info.interval, info.device, info.flag, info.key, info.key_message);
                }

                //检测未闭合的按键
                if (key_checks.Count > 0)
                {

                    MessageBoxDemo.Components.MessageBoxHelper.Info(string.Format(Application.Current.Resources["macro_record_tips1"] as string, string.Join(",", key_checks)), Utility.LanguageString("tips"),
                    (MessageBoxResult callback) =>
                    {
                    }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);

                    return;
                }
                // The entries and status are replaced only after every step has passed the checks
                // above.
                this.selMacro.MacroInfos = newInfos;
                // curStatus is the interval mode chosen with the radio buttons: 0 normal, 1
                // locked, 2 zero.
                this.selMacro.status = curStatus;
                bool exist = false;
                // Replaces the stored macro with the same id, or appends selMacro if no id
                // matches.
                for (int i = 0; i < JsonData.mouseMacro.Count; i++)
                {
                    Macro info = JsonData.mouseMacro[i];
                    if (info.id == selMacro.id)
                    {
                        JsonData.mouseMacro[i] = selMacro;
                        exist = true;
                        break;
                    }
                }
                if (!exist)
                {
                    JsonData.mouseMacro.Add(selMacro);
                }

                tip_action?.Invoke(true);
                JsonData.SaveMacro();
                this.InitUI();
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        //重置状态
        private void InitUI()
        {
            // Re-enables the panels that CreateMacro and RenameMacro lock, and reselects selMacro
            // in list_box if there is one.
            this.Stack_MacroList.IsEnabled = true;
            this.list_box.IsEnabled = true;
            if (selMacro != null)
            {
                list_box.SelectedItem = selMacro;
            }

            this.Grid_MacroDetails.IsEnabled = true;
        }





        //标记改变
        void MarkStatus(string tag)
        {
            // Stores the chosen interval mode in curStatus and sets enable6 only when it differs
            // from the mode saved in selMacro.status; e.g. saved 0, switching to 1 sets it and
            // back to 0 clears it.
            if (selMacro == null) return;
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

        //录制时按键触发函数
        private void ScanerHook_KeborderEvent(KeyEventArgs keyEvent)
        {
            // Turns one captured key event into a MacroInfo step. With Alt held WPF reports
            // Key.System and puts the real key in SystemKey, so that one is used.
            var key = keyEvent.Key == Key.System ? keyEvent.SystemKey : keyEvent.Key;


            string nowStatus = $"{key} {keyEvent.IsDown}";
            buttonStatus.IsEdit = true;

            //判断当前按下的键和上一个键是否是一样的
            if (k_event == null)
            {
                k_event = nowStatus;
            }
            else
            {
                if (!k_event.Equals(nowStatus))
                {
                    k_event = nowStatus;
                }
                else
                {
                    // Holding a key repeats the same down event; only the first is recorded, e.g.
                    // "A True" three times then "A False" gives two steps.
                    return;
                }
            }

            // A macro takes at most 50 steps; further events show a tip and add nothing.
            if (macroInfos.Count >= 50)
            {
                MessageBoxDemo.Components.MessageBoxHelper.Info(Utility.LanguageString("macro_record_tips4"), Utility.LanguageString("tips"),
                (MessageBoxResult callback) =>
                {
                }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                return;
            }

            MacroInfo info = new MacroInfo();
            // Ticks are 100 ns units, so dividing by 10000 gives milliseconds; this id is the
            // recording time used for delays and for undo order.
            info.id = DateTime.Now.Ticks / 10000;
            info.key = key.ToString();
            // Digit keys D0 to D9 are stored as the digit alone, e.g. D5 becomes 5, and NumPad7
            // becomes 7; other names are kept.
            if (info.key.Length == 2 && info.key.StartsWith("D"))
            {
                info.key = info.key.Replace("D", "");
            }
            info.key = info.key.Replace("NumPad", "");
            // key_message is the Win32 virtual key code as a decimal string, e.g. 65 for A.
            info.key_message = KeyInterop.VirtualKeyFromKey(key).ToString();
            info.flag = keyEvent.IsDown ? "↓" : "↑";
            // previous is reset to 0 whenever recording starts or stops and when inserting starts,
            // so the first step of either has no delay.
            if (previous == 0)
            {
                info.interval_orginal = "0ms";
            }
            else
            {
                // Delay since the previous step, e.g. steps at 1000 and 1120 ms give 120ms.
                info.interval_orginal = string.Format("{0}ms", info.id - previous);
            }
            // The shown interval follows the selected mode: the measured delay, the fixed
            // text_lock value, or 0ms; interval_orginal keeps the measured delay for switching
            // back to normal.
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
            // The step goes at insert_index, in front of the row there, and the index moves past
            // it so the next inserted step follows it.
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
        /// Loads the chosen macro's entries into a new macroInfos and restores the interval mode
        /// from selMacro.status. With no added item (null args from DeleteSelectMacro, or a cleared
        /// selection) it only resets the page if the selected macro's id is no longer in
        /// JsonData.mouseMacro.
        /// </summary>
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e != null && e.AddedItems.Count > 0)
            {
                string interval = "";
                selMacro = new Macro();
                selMacro = (Macro)e.AddedItems[0];
                list_info.DataContext = null;
                this.buttonStatus.IsEdit = false;
                this.buttonStatus.enable22 = false;
                
                macroInfos = new ObservableCollection<MacroInfo>();
                for (int i = 0; i < selMacro.MacroInfos.Length; i++)
                {
                    var entry = selMacro.MacroInfos[i];
                    var fields = entry.Split(' ');
                    // An entry with fewer than six fields, or whose id is not a number, ends the
                    // load here. Later entries are skipped and list_info is not bound.
                    if (fields.Length < 6 || !long.TryParse(fields[0], out long id))
                    {
                        return;
                    }

                    MacroInfo info = new MacroInfo();
                    info.id = id;
                    info.interval = fields[1];
                    info.interval_orginal = fields[1];
                    info.device = fields[2];
                    info.flag = fields[3];
                    info.key = fields[4];
                    info.key_message = fields[5];
                    macroInfos.Add(info);
                    // Keeps the last entry's interval, used below to refill text_lock in locked
                    // mode.
                    interval = info.interval;
                }

                this.buttonStatus.enable21 = true;
               
                // A macro without a status is treated as normal mode 0.
                if (this.selMacro.status == null)
                {
                    this.selMacro.status = "0";
                }

                curStatus = selMacro.status;
                switch (curStatus)
                {
                    case "1":
                        this.radio_lock.IsChecked = true;
                        // Locked mode shows the stored fixed value, e.g. a last entry of 80ms
                        // gives 80; the other modes reset text_lock to 50.
                        this.text_lock.Text = interval.Replace("ms", "");
                        break;
                    case "2":
                        this.radio_zero.IsChecked = true;
                        this.text_lock.Text = "50";
                        break;
                    default:
                        radio_normal.IsChecked = true;
                        this.text_lock.Text = "50";
                        break;
                }
                list_info.DataContext = macroInfos;
                this.buttonStatus.check_selmacro(this.macroInfos, true);
            }
            else
            {
                Macro macro;
                if (selMacro != null)
                {
                    macro = JsonData.mouseMacro.FirstOrDefault((m) =>
                    {
                        return m.id.Equals(selMacro.id);
                    });
                }
                else
                {
                    macro = null;
                }

                if (macro == null)
                {
                    selMacro = null;
                    list_info.DataContext = null;
                    buttonStatus.selInfo = null;
                    buttonStatus.nomacro_style();
                }
            }
        }

        /// <summary>
        /// Tracks the selected step: it becomes buttonStatus.selInfo, its interval fills
        /// text_interval without ms, and its position becomes insert_index. Edit buttons are
        /// enabled only when not recording or inserting.
        /// </summary>
        private void list_info_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                this.buttonStatus.selInfo = (MacroInfo)e.AddedItems[0];
                this.text_interval.Text = buttonStatus.selInfo.interval.Replace("ms", "");
                this.insert_index = this.macroInfos.IndexOf((MacroInfo)e.AddedItems[0]);
                if (record_mode != 1 && record_mode != 2)
                {
                    buttonStatus.enable7 = true;
                    buttonStatus.enable22 = true;
                }
            }
            else
            {
                this.buttonStatus.selInfo = null;
                buttonStatus.enable7 = false;
            }
        }

        /// <summary>
        /// When list_info resizes while recording it selects and scrolls to the last row, while
        /// inserting to insert_index; otherwise an empty list turns off enable3 and enable4.
        /// </summary>
        private void list_info_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (record_mode == 1)
            {
                list_info.SelectedIndex = list_info.Items.Count - 1;//这种方式是选中最后一行  
                list_info.ScrollIntoView(list_info.SelectedItem);
            }
            else if (record_mode == 2)
            {
                // insert_index already points past the inserted steps, at the row they were
                // inserted in front of.
                list_info.SelectedIndex = this.insert_index;
                list_info.ScrollIntoView(list_info.SelectedItem);
            }
            else
            {
                if (list_info.Items.Count == 0)
                {
                    // buttonStatus is null until Page_IsVisibleChanged first creates it.
                    if (buttonStatus != null)
                    {
                        buttonStatus.enable3 = false;
                        buttonStatus.enable4 = false;
                    }
                }
            }
        }

        /// <summary>
        /// While recording or inserting, each key press goes to ScanerHook_KeborderEvent and is
        /// marked handled, so no control on the page reacts to it.
        /// </summary>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (record_mode == 1 || record_mode == 2)
            {
                ScanerHook_KeborderEvent(e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same for key releases, which become the ↑ steps.
        /// </summary>
        private void Page_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (record_mode == 1 || record_mode == 2)
            {
                ScanerHook_KeborderEvent(e);
                e.Handled = true;
            }
        }

       

        /// <summary>
        /// Accepts typed text only if it parses as a short, so digits pass and letters or a lone
        /// minus sign are dropped.
        /// </summary>
        private void text_interval_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!short.TryParse(e.Text, out var v))
                e.Handled = true;
        }

        /// <summary>
        /// Allows only Back, Delete and digit keys from the main row or the numpad; every other
        /// key, arrows and Tab included, is swallowed. The ranges rely on D0 to D9 and NumPad0 to
        /// NumPad9 being consecutive in the Key enum.
        /// </summary>
        private void text_interval_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            int key = (int)e.Key;
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                e.Handled = false;
            }
            else if (key >= (int)Key.D0 && key <= (int)Key.D9 || (key >= (int)Key.NumPad0 && key <= (int)Key.NumPad9))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }

        }

        /// <summary>
        /// Choosing mouse buttons hides the text box, shows cb_button and resets it to the first
        /// button; choosing keyboard keys shows text_button for typing a key.
        /// </summary>
        private void cb_operation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                //按键类型有变化,需刷新物理键选择框
                

                if (e.AddedItems[0].ToString() == Utility.LanguageString("macro_mouse_buttons"))
                {
                    text_button.Visibility = Visibility.Collapsed;
                    if (cb_button.SelectedItem != null)
                    {
                       // Puts the English name of the current combo item into text_button, which
                       // FindKeyPair looks up in dictMouseButtonValue.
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
        /// Each combo choice is stored in text_button as its English name, e.g. 鼠标右键 becomes Right.
        /// </summary>
        private void cb_button_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
     

            if (e.AddedItems.Count>0)
            {
                text_button.Text = dictMouseButton[e.AddedItems[0].ToString()];
                Console.WriteLine(text_button.Text);
            }
        }

        /// <summary>
        /// Captures the key pressed in text_button as the new key for the edited step: the box
        /// shows a display name and newKeyMessage gets the key's virtual key code.
        /// </summary>
        private void text_button_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach(var escape in escapes)
                {
                    var t = escape.Split(' ');
                    if (t.Length == 2)
                    {
                        dic_escapes.Add(t[0], t[1]);
                    }
                }
            }

            //组合按键必须先放置SystemKey属性判断
            var key = e.Key == Key.System ? e.SystemKey : e.Key;

            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>();
            }

            // Modifiers update listSystemKey and show their raw name, e.g. LeftCtrl; the event is
            // not marked handled.
            if (systemKeys.Contains(key))
            {
                
                if (e.IsDown)
                {
                    bool isExists = false;
                    foreach(Key keyd in listSystemKey)
                    {
                        // Left and right versions are matched by the last three letters of the
                        // name, e.g. LeftCtrl and RightCtrl both give trl, so only one key of each
                        // modifier kind is kept in the list.
                        string subKey = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
                        if (keyd.ToString().ToLower().Contains(subKey))
                        {
                            isExists = true;
                            break;
                        }
                    }
                    if (!isExists)
                    {
                        listSystemKey.Add(key);
                    }
                    
                }
                else
                {
                    //移除该按键
                    if (listSystemKey.Contains(key))
                    {
                        listSystemKey.Remove(key);
                    }
                }

                this.text_button.Text = key.ToString();
                this.newKeyMessage= KeyInterop.VirtualKeyFromKey(key).ToString();
            }
            else
            {
                
                TextBox textBox = (TextBox)sender;
                int keyNum = (int)key;
                string text = "";
                // Other keys show their escape text if listed, e.g. OemComma as a comma; otherwise
                // digit keys show 0 to 9, and any other key shows its name without NumPad, e.g.
                // NumPad3 as 3.
                if (dic_escapes.ContainsKey(key.ToString()))
                {
                    text = dic_escapes[key.ToString()];
                }
                else
                {
                    if (keyNum >= (int)Key.D0 && keyNum <= (int)Key.D9)
                    {
                        text = (keyNum - (int)Key.D0).ToString();

                    }
                    else
                    {
                        text = key.ToString();
                    }
                    text = text.Replace("NumPad", "");
                }
                textBox.Text = text;
                this.newKeyMessage = KeyInterop.VirtualKeyFromKey(key).ToString();
                
                // Marked handled so the typed character is not also inserted into the box.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Modifier keys currently held while typing into text_button, at most one per modifier
        /// kind.
        /// </summary>
        private List<Key> listSystemKey;


        /// <summary>
        /// Applies the edited key to the selected step and its partner: for a release it searches
        /// back for the nearest earlier press of the same old key, for a press forward for the
        /// nearest later release. Only the first match changes; with none, only the selected step
        /// does. Mouse presses get the full code and releases the prefix plus 0000, e.g. a Left
        /// press edited to Right gets 040200 and its release 040000.
        /// </summary>
        private void FindKeyPair()
        {
           
            MacroInfo other = new MacroInfo();
            Console.WriteLine(buttonStatus.selInfo.key);
            int curIndex = -1;
            string direction = "";
           
            for(int i = 0; i < macroInfos.Count; i++)
            {
                var m = macroInfos[i];
                if (m.id == buttonStatus.selInfo.id)
                {
                    curIndex = i;
                    direction = m.flag;
                    break;
                }
            }
            if (direction == "↑")
            {
                //向上寻找键对
                for (int i = curIndex-1; i >= 0; i--)
                {
                    other = macroInfos[i];
                    // Partners are matched by the selected step's old key, so selInfo.key is
                    // changed only after this search.
                    if (other.key == buttonStatus.selInfo.key && other.flag != direction)
                    {
                        macroInfos[i].key = text_button.Text;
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
                //向下寻找键对
                for (int i = curIndex + 1; i < macroInfos.Count; i++)
                {
                    other = macroInfos[i];
                    if (other.key == buttonStatus.selInfo.key && other.flag != direction)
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
            // Only the first word of the box is kept as the key.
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


        /// <summary>
        /// Sets the interval mode from the radio's Tag: 0 restores each step's measured interval, 1
        /// gives every step text_lock's value (50 if empty), 2 sets all to 0ms. The other two
        /// radios are unchecked here, and with at least one step MarkStatus compares the mode with
        /// the saved one.
        /// </summary>
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            var radio = (RadioButton)sender;
            switch (radio.Tag)
            {
                case "0":
                    this.radio_lock.IsChecked = false;
                    this.radio_zero.IsChecked = false;
                    foreach (var info in macroInfos)
                    {
                        info.interval = info.interval_orginal;
                    }
                    break;
                case "1":
                    this.radio_normal.IsChecked = false;
                    this.radio_zero.IsChecked = false;
                    if (text_lock.Text.Length == 0)
                    {
                        text_lock.Text = "50";
                    }
                    foreach (var info in macroInfos)
                    {
                        info.interval = this.text_lock.Text + "ms";
                    }
                    break;
                case "2":
                    this.radio_normal.IsChecked = false;
                    this.radio_lock.IsChecked = false;
                    foreach (var info in macroInfos)
                    {
                        info.interval = "0ms";
                    }
                    break;
            }

            if (macroInfos.Count != 0)
            {
                MarkStatus(radio.Tag.ToString());
            }
        }

        /// <summary>
        /// Spaces are stripped from the lock value; in locked mode each change is copied to every
        /// step as value plus ms, and enable6 is set when there are steps.
        /// </summary>
        private void text_lock_TextChanged(object sender, TextChangedEventArgs e)
        {
            var text = (TextBox)sender;
            text.Text = text.Text.Replace(" ", "");
            if (macroInfos == null || !this.radio_lock.IsChecked.Value)
            {
                return;
            }

            foreach (var info in macroInfos)
            {
                info.interval = text.Text + "ms";
            }
            if (macroInfos.Count != 0)
            {
                buttonStatus.enable6 = true;
            }
        }


        //修改键盘指示器状态
        private static void SwitchToLanguageMode(string cultureType)
        {
           // Makes the given culture the current input language only if an installed input
           // language has that culture name; otherwise nothing changes.
           System.Windows.Forms.InputLanguageCollection installedLanguages = System.Windows.Forms.InputLanguage.InstalledInputLanguages;
            if (installedLanguages.Cast<System.Windows.Forms.InputLanguage>().Any(i => i.Culture.Name == cultureType))
            {
                System.Windows.Forms.InputLanguage.CurrentInputLanguage = System.Windows.Forms.InputLanguage.FromCulture(CultureInfo.GetCultureInfo(cultureType));
            }

        }

    }
}
