/*
 * Drives a WPF page for building keyboard and mouse macros. It lists the macros in
 * JsonData.mouseMacro and loads the selected one into an editable list of steps. While a record
 * mode is active it captures key presses and releases as steps, lets one step's key and delay be
 * edited, and writes the result back through JsonData.SaveMacro. Selecting a macro parses each
 * stored step string of six space-separated fields into a MacroInfo; saving reverses that after
 * checking that every press has a matching release. The record_mode field is shared by the click
 * handler, the key preview handlers and the list handlers. Export and import use one text file in
 * which the title and each step string are joined by '↖'.
 */
using HandyControl.Tools.Extension;
using L7DorriRix.Common;
using L8Driver;
using MessageBoxDemo.Components;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace L7DorriRix
{
    /// <summary>
    /// PageMacro.xaml 的交互逻辑
    /// </summary>
    public partial class PageMacro : Page
    {
        /// <summary>
        /// Backing field for the page returned by instance.
        /// </summary>
        private static PageMacro _instance;

        /// <summary>
        /// Holds the button enable flags and styles, and becomes the page DataContext when the page
        /// is shown. A new object is made only when no macro is selected at that moment, so an
        /// existing one carries its flags across visibility changes.
        /// </summary>
        public MacroButtonStatus buttonStatus { get; set; }
        /// <summary>
        /// Creates the page on first access and returns that same object afterwards. The public
        /// constructor still allows other instances to exist.
        /// </summary>
        public static PageMacro instance
        {
            get
            {
                if (_instance == null) _instance = new PageMacro();
                return _instance;
            }
        }

        /// <summary>
        /// Steps of the selected macro as shown in list_info. It is rebuilt on every macro
        /// selection and set to null when the page is hidden, so handlers that walk it need a macro
        /// to be loaded first.
        /// </summary>
        private ObservableCollection<MacroInfo> macroInfos;
        /// <summary>
        /// Macro chosen in list_box. Its MacroInfos strings are replaced only by SaveCurMacro;
        /// edits made in macroInfos stay in memory until then.
        /// </summary>
        private Macro selMacro;
        /// <summary>
        /// Time in milliseconds of the last captured key event. Zero marks the next event as the
        /// first one, which gets a 0ms delay.
        /// </summary>
        private long previous = 0;
        /// <summary>
        /// -1 means idle, 1 recording at the end of the list, 2 inserting at insert_index, and 3
        /// stopped after either. Only 1 and 2 make the key previews capture input.
        /// </summary>
        private int record_mode = -1;
        /// <summary>
        /// Position in macroInfos where inserted steps go. It is set from the selected step and
        /// advanced by one after each insert, so consecutive keys keep their order.
        /// </summary>
        private int insert_index;

        /// <summary>
        /// Invoked with true after a macro's steps pass the checks in SaveCurMacro and are stored.
        /// </summary>
        public Action<bool> tip_action;
        /// <summary>
        /// Keys pressed but not yet released while SaveCurMacro walks the steps; anything left in
        /// it at the end blocks the save.
        /// </summary>
        private List<string> key_checks;
        /// <summary>
        /// Built on first use in text_button_PreviewKeyDown from escapes. It maps a key name to the
        /// text shown for that key.
        /// </summary>
        private Dictionary<string, string> dic_escapes;
        /// <summary>
        /// Maps each displayed mouse button name, in several languages and in English, to its
        /// English name. cb_button items and stored step keys are both looked up here. The first
        /// five values, Left, Right, Middle, Forward and Backward, match the order of cb_button's
        /// items.
        /// </summary>
        private Dictionary<string, string> dictMouseButton = new Dictionary<string, string>()
        {
            { "鼠标左键","Left" },{ "鼠标右键","Right" },{ "鼠标中键","Middle" },{ "前进键","Forward" },{ "后退键","Backward" },
            { "Left","Left" },{ "Right","Right" },{ "Middle","Middle" },{ "Forward","Forward" },{ "Backward","Backward" },
            { "ЛКМ","Left" },{ "ПКМ","Right" },{ "СКМ","Middle" },{ "Вперед","Forward" },{ "Назад","Backward" },
            { "Izquierda","Left" },{ "Derecha","Right" },{ "Medio","Middle" },{ "Adelante","Forward" },{ "Atrás","Backward" },
            { "Esquerda","Left" },{ "Direita","Right" },{ "Meio","Middle" },{ "Avançar","Forward" },{ "Voltar","Backward" },
             { "マウスの左ボタン","Left" },{ "マウスの右ボタン","Right" },{ "マウスのミドルボタン","Middle" },{ "前進キー","Forward" },{ "後退キー","Backward" }
        };
        /// <summary>
        /// Maps an English button name to the key_message stored for a pressed mouse button. The
        /// release code keeps the first two characters and appends "0000", so "040100" becomes
        /// "040000".
        /// </summary>
        private Dictionary<string, string> dictMouseButtonValue = new Dictionary<string, string>()
        {
             { "Left","040100" },{ "Right","040200" },{ "Middle","040400" },{ "Forward","040800" },{ "Backward","041000" }
        };
        /// <summary>
        /// Modifier keys currently held while typing into text_button; the list is created on the
        /// first key press there.
        /// </summary>
        private List<Key> listSystemKey;
        /// <summary>
        /// Set when inserting starts while the input language is zh-CN, so that stopping the insert
        /// posts the cn layout again.
        /// </summary>
        private bool languageBack = false;
        /// <summary>
        /// Holds the last captured "key IsDown" pair. An identical repeat, such as the auto-repeat
        /// of a held key, is ignored, so a held key gives one press step.
        /// </summary>
        private string k_event = null;
        /// <summary>
        /// Each entry is a key name, then a space, then its shown text; it is split on the space
        /// into dic_escapes. "Oem5 \\" also gives two parts, because the escaped backslash is a
        /// single character.
        /// </summary>
        private string[] escapes = new string[]
        {
            "LeftCtrl Ctrl","RightCtrl Ctrl","LeftShift Shift","RightShift Shift","LeftAlt Alt","RightAlt Alt","LWin Win",
            "RWin Win","Oem3 `","OemMinus -","OemPlus =","Subtract -","Add +","Decimal .","OemQuestion /",
            "OemPeriod .","OemComma ,","OemQuotes '","Oem1 ;","Oem5 \\","Oem6 ]","OemOpenBrackets [","Divide /","Multiply *"
        };
        /// <summary>
        /// Virtual-key number, as text, of the key last typed into text_button; FindKeyPair writes
        /// it into edited keyboard steps. Opening the editor seeds it with the selected step's own
        /// key_message, so an untouched key keeps its value.
        /// </summary>
        private string newKeyMessage = "";

        /// <summary>
        /// Modifier keys that text_button tracks in listSystemKey instead of converting them to
        /// symbol text.
        /// </summary>
        private Key[] systemKeys = new Key[] { Key.LeftAlt, Key.RightAlt, Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift, Key.LWin, Key.RWin };

        /// <summary>
        /// Window message posted to ask windows to change their input language; sent to
        /// HWND_BROADCAST in Button_Click.
        /// </summary>
        private static uint WM_INPUTLANGCHANGEREQUEST = 0x50;
        private static int HWND_BROADCAST = 0xffff;
        /// <summary>
        /// Keyboard layout identifiers handed to LoadKeyboardLayout. en is used when inserting
        /// starts, and cn when it ends after a zh-CN start.
        /// </summary>
        private static string en = "00000409";
        private static string cn = "00000804";
        private static uint KLF_ACTIVATE = 1u;
        /// <summary>
        /// Delay mode of the loaded steps as a radio Tag string: "0" recorded delays, "1" fixed
        /// delay, "2" zero delay. It is copied into selMacro.status on save.
        /// </summary>
        private string curStatus = "";

        public PageMacro()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subscribes to the ENABLE and MODULECHANGE notifications and fills both combo boxes with
        /// localized text. cb_button's item order has to match the first five values of
        /// dictMouseButton, because the edit case maps a key name to an index by that order.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            CZNotification.Add("ENABLE", obj => { IsEnabled = (bool)obj; });
            CZNotification.Add("MODULECHANGE", (obj) =>
            {
                // On a module change the selected macro is dropped. The binding change goes
                // through Dispatcher.Invoke so it runs on the page's UI thread.
                selMacro = null;
                Dispatcher.Invoke(() => { list_info.DataContext = null; });
            });
            // Items are cleared first so that a repeated Loaded event does not add the same
            // entries twice.
            cb_operation.Items.Clear();
            cb_operation.Items.Add(Utility.LanguageString("macro_mouse_buttons"));
            cb_operation.Items.Add(Utility.LanguageString("macro_keyboard_keys"));
            cb_operation.SelectedIndex = 0;

            cb_button.Items.Clear();
            cb_button.Items.Add(Utility.LanguageString("button_left"));
            cb_button.Items.Add(Utility.LanguageString("button_right"));
            cb_button.Items.Add(Utility.LanguageString("button_middle"));
            cb_button.Items.Add(Utility.LanguageString("button_forward"));
            cb_button.Items.Add(Utility.LanguageString("button_backward"));
            cb_button.SelectedIndex = 0;
        }

        /// <summary>
        /// Showing the page rebinds list_box to the stored macros and refreshes the button states.
        /// Hiding it drops the selection and the steps, closes the rename and edit panels, and ends
        /// any capture still running.
        /// </summary>
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                InitUI();
                if (selMacro == null)
                {
                    // With no selected macro a fresh button-state object is styled for the empty
                    // case. Otherwise the existing one is re-checked against the loaded steps.
                    buttonStatus = new MacroButtonStatus();
                    buttonStatus.nomacro_style();
                }
                else
                {
                    buttonStatus.check_selmacro(macroInfos);
                }
                // DataContext is set after buttonStatus is ready, so the bindings see the current
                // object.
                list_box.DataContext = JsonData.mouseMacro;
                DataContext = buttonStatus;
            }
            else
            {
                selMacro = null;
                macroInfos = null;
                list_box.SelectedIndex = -1;

                Grid_Rename.Visibility = Visibility.Hidden;
                Grid_Edit.Visibility = Visibility.Collapsed;
                // A recording or insert still running is stopped through its normal toggle (1 or 2
                // becomes 3), so the button visuals and keyboard layout reset too.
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
        /// Dispatches on the button's Tag string; each case keeps record_mode, buttonStatus and
        /// list_box consistent. It is also called directly with a null event argument, which none
        /// of the cases reads.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            Focus();
            switch (btn.Tag.ToString())
            {
                case "1":/*开始录制*/
                    // Toggles between 1 and 3. previous is reset below, so the first captured
                    // event gets a 0ms delay.
                    // Recording needs a selected macro to take the steps; stopping always works.
                    if (macroInfos == null && record_mode != 1) break;
                    record_mode = record_mode == 1 ? 3 : 1;
                    Txt_StartRecord.Text = record_mode == 1 ? Utility.LanguageString("macro_record_stop") : Utility.LanguageString("macro_record_start");
                    if (record_mode == 1)
                    {
                        buttonStatus.enable21 = false;
                        Img_StartRecord.Visibility = Visibility.Hidden;
                        Img_StartRecord_s.Visibility = Visibility.Visible;
                        btn_record.Background = Brushes.Red;
                    }
                    else
                    {
                        buttonStatus.enable21 = true;
                        Img_StartRecord.Visibility = Visibility.Visible;
                        Img_StartRecord_s.Visibility = Visibility.Hidden;
                        btn_record.Background = Brushes.Transparent;
                    }
                    // list_box follows buttonStatus.enablelist as record_style sets it for the new
                    // mode.
                    buttonStatus.record_style(record_mode, macroInfos);
                    list_box.IsEnabled = buttonStatus.enablelist;
                    previous = 0;
                    break;
                case "3"://插入
                    // Toggles between 2 and 3. New keys are inserted at insert_index, which comes
                    // from the step selected in list_info.
                    record_mode = record_mode == 2 ? 3 : 2;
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
                    //切换成英语模式
                    if (record_mode == 2)
                    {
                        Console.WriteLine(GetCultureType());
                        // Only a zh-CN starting language is remembered for restoring; with any
                        // other language, the English layout stays after the insert ends.
                        if (GetCultureType() == "zh-CN")
                        {
                            languageBack = true;
                        }
                        else
                        {
                            languageBack = false;
                        }
                        // Posts WM_INPUTLANGCHANGEREQUEST to HWND_BROADCAST with the layout loaded
                        // from en, before any keys are captured.
                        PostMessage(HWND_BROADCAST, WM_INPUTLANGCHANGEREQUEST, IntPtr.Zero, LoadKeyboardLayout(en, KLF_ACTIVATE));
                        Console.WriteLine(GetCultureType());
                        // When setting SelectedIndex changes the selection,
                        // list_info_SelectionChanged sets insert_index to 0, so inserts begin at
                        // the top of the list.
                        previous = 0;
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
                case "4"://撤销
                    // Undo removes the step with the largest id, which is the most recently
                    // captured one rather than the last in the list, since inserted steps carry
                    // newer timestamps. A step whose id is equal to the current maximum replaces
                    // it, so with ids 100, 250, 250 the third step goes. An empty list leaves
                    // maxInfo null, and Remove then finds nothing.
                    MacroInfo maxInfo = null;
                    foreach (var info in macroInfos)
                    {
                        if (maxInfo == null)
                        {
                            maxInfo = info;
                        }
                        else
                        {
                            if (maxInfo.id > info.id)
                            {
                            }
                            else
                            {
                                maxInfo = info;
                            }
                        }
                    }
                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, macroInfos);
                    macroInfos.Remove(maxInfo);
                    break;
                case "5"://清空
                    // Clearing empties the steps and returns to idle; the stored macro changes
                    // only when it is saved.
                    record_mode = -1;
                    macroInfos.Clear();
                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, macroInfos);
                    break;
                case "6"://保存
                    record_mode = -1;
                    SaveCurMacro();
                    break;
                case "7"://保存编辑
                    // Applies the edit panel. An empty delay box becomes 0, so the interval is
                    // "0ms", and "120" is stored as "120ms". FindKeyPair then rewrites the key of
                    // this step and its matching press or release.
                    if (buttonStatus.selInfo != null)
                    {
                        if (text_interval.Text.Length == 0)
                        {
                            text_interval.Text = "0";
                        }
                        buttonStatus.selInfo.interval = text_interval.Text + "ms";
                        FindKeyPair();
                        Grid_Edit.Visibility = Visibility.Collapsed;
                    }
                    break;
                case "8"://编辑
                    // Opens the edit panel for the selected step. Its delay is taken from
                    // text_interval, which list_info_SelectionChanged filled, and the panel shows
                    // either the mouse button list or the key box.
                    if (buttonStatus.selInfo != null)
                    {
                        if (text_interval.Text.Equals(""))
                        {
                            text_interval.Text = "0";
                        }
                        buttonStatus.selInfo.interval = text_interval.Text + "ms";
                        newKeyMessage = buttonStatus.selInfo.key_message;

                        // A step counts as a mouse step when its key matches any localized or
                        // English button name and its key_message is a mouse code ("04xxxx"); the
                        // Left and Right arrow keys share the name but store a virtual-key number.
                        bool isMouse = false;
                        foreach (var item in dictMouseButton.Keys)
                        {
                            if (item == buttonStatus.selInfo.key && buttonStatus.selInfo.key_message.StartsWith("04"))
                            {
                                isMouse = true;
                                break;
                            }
                        }
                        if (isMouse)
                        {
                            cb_operation.SelectedIndex = 0;
                            // Maps the stored English name to a cb_button index through the first
                            // matching value. For key "Middle" IndexOf returns 2, which is the
                            // middle-button item.
                            var index = dictMouseButton.Values.ToList().IndexOf(buttonStatus.selInfo.key);
                            cb_button.SelectedIndex = index;
                            cb_button.Visibility = Visibility.Visible;
                            text_button.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            cb_operation.SelectedIndex = 1;
                            // A keyboard step shows its stored key name for retyping in
                            // text_button.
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
                        MessageBoxHelper.Info(Utility.LanguageString("macro_record_tips5"), Utility.LanguageString("tips"), (callback) => { });
                    }
                    break;
                case "10"://新建宏
                    // Tag "0" tells SaveMacroName to create a new macro, and "1" tells it to
                    // rename selMacro.
                    Grid_Rename.Visibility = Visibility.Visible;
                    Grid_Rename.Tag = "0";
                    CreateMacro();
                    Txt_NewName.Focus();
                    buttonStatus.create_style(true, macroInfos);
                    break;
                case "11"://重命名
                    Grid_Rename.Visibility = Visibility.Visible;
                    Grid_Rename.Tag = "1";
                    RenameMacro();
                    buttonStatus.create_style(true, macroInfos);
                    break;
                case "12"://删除宏
                    if (selMacro != null)
                    {
                        DeleteSelectMacro();
                    }
                    break;
                case "13"://导入
                    // The macro list is written to disk right after ReadOtherConfig returns,
                    // whether or not a file was imported.
                    ReadOtherConfig();
                    JsonData.SaveMacro();
                    break;
                case "14"://导出
                    SaveMacorFile();
                    break;
                case "20"://确定
                    // Confirming the name panel calls SaveMacroName and resets the create style,
                    // but the panel closes only if the name was accepted.
                    SaveMacroName();
                    buttonStatus.create_style(false, macroInfos);
                    list_box.IsEnabled = true;
                    break;
                case "21"://取消
                    // Cancelling re-enables the lists through InitUI and hides the name panel
                    // without changing any macro.
                    InitUI();
                    list_box.IsEnabled = true;
                    Grid_Rename.Visibility = Visibility.Hidden;
                    buttonStatus.create_style(false, macroInfos);
                    break;
            }
        }

        /// <summary>
        /// Validates the typed name, then creates or renames the macro depending on
        /// Grid_Rename.Tag, saves, and copies the title into every button slot that points at the
        /// selected macro. A name made only of spaces is refused. A name equal to any existing
        /// title, the macro's own included, shows the duplicate message and leaves the panel open.
        /// </summary>
        private void SaveMacroName()
        {
            if (Txt_NewName.Text.Replace(" ", "").Equals(""))
            {
                MessageBoxHelper.Info(Utility.LanguageString("macro_enter_name_tips"), Utility.LanguageString("tips"), (callback) => { });
                return;
            }
            Macro macro = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(Txt_NewName.Text));
            if (macro != null)
            {
                MessageBoxHelper.Info(string.Format(Application.Current.Resources["macro_enter_name_tips2"] as string, Txt_NewName.Text), Utility.LanguageString("tips"), (callback) => { });
            }
            else
            {
                switch (Grid_Rename.Tag.ToString())
                {
                    case "0":
                        Macro newMacro = new Macro();
                        // The id is DateTime.Now.Ticks as text; other code matches macros by this
                        // id rather than by title.
                        newMacro.id = DateTime.Now.Ticks.ToString();
                        newMacro.title = Txt_NewName.Text;
                        newMacro.MacroInfos = new string[] { };
                        JsonData.mouseMacro.Add(newMacro);
                        // Selecting the new last item makes it selMacro through
                        // list_box_SelectionChanged. The title updates below read selMacro.id
                        // after this.
                        list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                        break;
                    case "1":
                        selMacro.title = Txt_NewName.Text.Trim();
                        break;
                }
                JsonData.SaveMacro();
                // Each of the eight button slots in Config.Configs.Param is checked on its own, so
                // every slot bound to this macro's id gets the new title.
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
            }
            InitUI();
        }

        /// <summary>
        /// Locks the macro list and details and opens an empty name panel. Button_Click cases "20"
        /// and "21" unlock them again through InitUI.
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
        /// Same as CreateMacro, but the name box starts with the selected macro's current title, so
        /// a macro must be selected.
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
        /// Asks for confirmation, then removes the first stored macro whose id matches selMacro.
        /// Calling list_box_SelectionChanged with nulls then finds no stored macro with that id and
        /// resets the page to the no-macro state. The break right after Remove ends the foreach
        /// before it steps over the changed collection.
        /// </summary>
        private void DeleteSelectMacro()
        {
            MessageBoxHelper.Ask(string.Format(Application.Current.Resources["macro_delete_tips"] as string, selMacro.title), Utility.LanguageString("tips"), callback =>
            {
                if (callback == MessageBoxResult.OK)
                {
                    foreach (var item in JsonData.mouseMacro)
                    {
                        if (item.id == selMacro.id)
                        {
                            JsonData.mouseMacro.Remove(item);
                            list_box.SelectedIndex = -1;
                            list_box_SelectionChanged(null, null);
                            break;
                        }
                    }
                    JsonData.SaveMacro();
                    InitUI();
                }
            }, MessageBoxWindow.ButtonType.OKCancel);
        }

        /// <summary>
        /// Writes the title followed by each stored step string, joined by '↖', into one file; a
        /// macro titled Copy with steps s1 and s2 gives "Copy↖s1↖s2". It exports
        /// selMacro.MacroInfos, so steps not yet saved are left out. A macro with no stored steps
        /// shows a message and writes nothing.
        /// </summary>
        private void SaveMacorFile()
        {
            if (selMacro != null)
            {
                if (selMacro.MacroInfos.Length == 0)
                {
                    MessageBoxHelper.Info(Utility.LanguageString("macro_export_tips"), Utility.LanguageString("tips"), (callback) => { });
                    return;
                }
                SaveFileDialog saveFileDialog = new SaveFileDialog()
                {
                    Title = Utility.LanguageString("macro_save_other"),
                    DefaultExt = "macro",
                    Filter = "macro files (*.macro)|*.macro",
                };
                if (saveFileDialog.ShowDialog() == true)
                {
                    string info = string.Join("↖", selMacro.MacroInfos);
                    info = selMacro.title + "↖" + info;
                    File.WriteAllText(saveFileDialog.FileName, info);
                }
            }
        }

        /// <summary>
        /// Reads FileName, which is the first of the selected files. The first '↖' part becomes the
        /// title and the remaining parts become step strings of a new macro. The step strings are
        /// not checked here; list_box_SelectionChanged stops loading at the first malformed one.
        /// </summary>
        private void ReadOtherConfig()
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Multiselect = true;
            fileDialog.Title = Utility.LanguageString("macro_select_file");
            fileDialog.Filter = "macro files (*.macro)|*.macro";
            if (fileDialog.ShowDialog() == true)
            {
                string text = File.ReadAllText(fileDialog.FileName);
                if (!string.IsNullOrEmpty(text))
                {
                    var array = text.Split('↖');
                    if (array.Length > 0)
                    {
                        var title = array[0];
                        var macro = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(title));
                        if (macro != null)
                        {
                            // A title that is already taken gets the first free suffix: with
                            // "Copy" and "Copy(1)" stored, the import is named "Copy(2)". If
                            // suffixes 1 through 9999 are all taken, the plain title is kept.
                            for (int i = 1; i < 10000; i++)
                            {
                                macro = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(string.Format("{0}({1})", title, i)));
                                if (macro == null)
                                {
                                    title = string.Format("{0}({1})", title, i);
                                    break;
                                }
                            }
                        }
                        Macro newMacro = new Macro();
                        newMacro.id = DateTime.Now.Ticks.ToString();
                        newMacro.title = title;
                        // Array.Copy skips part 0, the title, so a file holding only a title gives
                        // a macro with no steps.
                        newMacro.MacroInfos = new string[array.Length - 1];
                        Array.Copy(array, 1, newMacro.MacroInfos, 0, newMacro.MacroInfos.Length);
                        JsonData.mouseMacro.Add(newMacro);
                        list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Checks that presses and releases pair up and that every step has a key_message, and
        /// formats each step. Only after all checks pass does it replace selMacro.MacroInfos and
        /// status and write JsonData. A failed check shows a message and returns with nothing
        /// stored, though interval_orginal is already updated for the steps before the failing one.
        /// </summary>
        private void SaveCurMacro()
        {
            try
            {
                string[] infos = new string[macroInfos.Count];
                key_checks = new List<string>();
                for (int i = 0; i < macroInfos.Count; i++)
                {
                    var info = macroInfos[i];
                    // A "↓" step adds its key, and any other flag must find the same key still
                    // pending. A↓, B↓, A↑, B↑ leaves the list as [A], [A,B], [B], [] and the save
                    // goes on. A release with no earlier press stops it at once.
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
                            MessageBoxHelper.Info(string.Format(Application.Current.Resources["macro_record_tips2"] as string, info.key), Utility.LanguageString("tips"), (callback) => { });
                            return;
                        }
                    }

                    // The current interval becomes the baseline that the "0" recorded-delay radio
                    // restores later, so a fixed delay saved now stays after switching modes.
                    info.interval_orginal = info.interval;
                    if (info.key_message == "")
                    {
                        MessageBoxHelper.Info(string.Format(Application.Current.Resources["macro_record_tips3"] as string, info.key), Utility.LanguageString("tips"), (callback) => { });
                        return;
                    }
                    // Step with id 9, interval "120ms", empty device, flag "↓", key "A" and
                    // key_message "65" gives "9 120ms  ↓ A 65". The double space keeps the empty
                    // device as its own field when the string is split again.
                    infos[i] = string.Format("{0} {1} {2} {3} {4} {5}", info.id, info.interval, info.device, info.flag, info.key, info.key_message);
                }

                if (key_checks.Count > 0)
                {
                    MessageBoxHelper.Info(string.Format(Application.Current.Resources["macro_record_tips1"] as string, string.Join(",", key_checks)), Utility.LanguageString("tips"), (callback) => { });
                    return;
                }
                selMacro.MacroInfos = infos;
                selMacro.status = curStatus;

                bool isExit = false;
                // Replaces the stored macro that has the same id, or appends selMacro if none has
                // it.
                for (int i = 0; i < JsonData.mouseMacro.Count; i++)
                {
                    var info = JsonData.mouseMacro[i];
                    if (info.id == selMacro.id)
                    {
                        JsonData.mouseMacro[i] = selMacro;
                        isExit = true;
                        break;
                    }
                }
                if (!isExit)
                {
                    JsonData.mouseMacro.Add(selMacro);
                }
                tip_action?.Invoke(true);
                JsonData.SaveMacro();
                InitUI();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Re-enables the macro list and details. Setting SelectedItem raises
        /// list_box_SelectionChanged only when it changes the selection, and that reload would
        /// rebuild the steps from their stored strings.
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

        /// <summary>
        /// Turns one key event into a step and appends it, or inserts it at insert_index in mode 2.
        /// A step's id is the event time in milliseconds. Its delay is the gap since the previous
        /// captured event, unless the fixed or zero delay radio is checked.
        /// </summary>
        private void ScanerHook_KeborderEvent(KeyEventArgs keyEvent)
        {
            // With Alt held, WPF reports Key.System, and the real key is in SystemKey.
            var key = keyEvent.Key == Key.System ? keyEvent.SystemKey : keyEvent.Key;
            var curEvent = string.Format("{0} {1}", key, keyEvent.IsDown);
            buttonStatus.IsEdit = true;
            if (k_event == null)
            {
                k_event = curEvent;
            }
            else
            {
                if (k_event.Equals(curEvent))
                {
                    return;
                }
                else
                {
                    k_event = curEvent;
                }
            }
            // No more than 50 steps are kept. At the limit a message is shown and the event is
            // dropped after k_event has already been updated.
            if (macroInfos.Count >= 50)
            {
                MessageBoxHelper.Info(Utility.LanguageString("macro_record_tips4"), Utility.LanguageString("tips"), (callback) => { });
                return;
            }
            MacroInfo info = new MacroInfo();
            info.id = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

            info.key = key.ToString();
            // A two-character name starting with D is a top-row digit, so "D5" becomes "5". NumPad
            // digits lose their prefix too, so NumPad5 also becomes "5", while "Down" is left
            // alone.
            if (info.key.Length == 2 && info.key.StartsWith("D"))
            {
                info.key = info.key.Replace("D", "");
            }
            info.key = info.key.Replace("NumPad", "");

            // key_message is the Win32 virtual-key number as decimal text; Key.A gives 65.
            info.key_message = KeyInterop.VirtualKeyFromKey(key).ToString();
            info.flag = keyEvent.IsDown ? "↓" : "↑";

            if (previous == 0)
            {
                info.interval_orginal = "0ms";
            }
            else
            {
                // With previous at 1000 and this event at 1120, the recorded delay is "120ms".
                info.interval_orginal = string.Format("{0}ms", info.id - previous);
            }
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
            // insert_index moves on by one so the next key lands after this one: A↓ and A↑
            // inserted at index 2 end up at 2 and 3.
            if (record_mode == 2)
            {
                macroInfos.Insert(insert_index, info);
                insert_index += 1;
            }
            else
            {
                macroInfos.Add(info);
            }
        }

        /// <summary>
        /// When a macro is newly selected, this parses each stored step into macroInfos, applies
        /// the saved delay mode to the radios and binds list_info. When called with nulls, or when
        /// the selection is cleared, it only checks whether selMacro still exists in
        /// JsonData.mouseMacro, and resets the page to the no-macro state if it does not.
        /// </summary>
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e != null && e.AddedItems.Count > 0)
            {
                var time = "";
                selMacro = new Macro();
                selMacro = (Macro)e.AddedItems[0];
                list_info.DataContext = null;
                buttonStatus.IsEdit = false;
                buttonStatus.enable22 = false;
                macroInfos = new ObservableCollection<MacroInfo>();
                for (int i = 0; i < selMacro.MacroInfos.Length; i++)
                {
                    var devInfo = selMacro.MacroInfos[i];
                    // A step splits on single spaces into id, interval, device, flag, key and
                    // key_message, in that order.
                    var devArr = devInfo.Split(' ');
                    if (devArr.Length < 6 || !long.TryParse(devArr[0], out long id))
                    {
                        // A step with fewer than six fields or a non-numeric id stops the load;
                        // list_info stays unbound and the delay mode is not applied.
                        return;
                    }
                    MacroInfo info = new MacroInfo();
                    info.id = id;
                    info.interval = devArr[1];
                    info.interval_orginal = devArr[1];
                    info.device = devArr[2];
                    info.flag = devArr[3];
                    info.key = devArr[4];
                    info.key_message = devArr[5];
                    macroInfos.Add(info);
                    // time ends as the last step's interval. Mode "1" shows it as the fixed delay,
                    // so a last step of "80ms" puts 80 in text_lock.
                    time = info.interval;
                }
                buttonStatus.enable21 = true;
                if (selMacro.status == null)
                {
                    // A macro with no stored status is treated as mode "0", recorded delays.
                    selMacro.status = "0";
                }
                curStatus = selMacro.status;
                // Checking a radio raises radio_Checked when its state changes, and that handler
                // rewrites the intervals for the mode. In mode "1", setting text_lock afterwards
                // also runs text_lock_TextChanged.
                switch (curStatus)
                {
                    case "1":
                        radio_lock.IsChecked = true;
                        text_lock.Text = time.Replace("ms", "");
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
                // list_info is bound only after all steps are loaded and the mode is applied.
                list_info.DataContext = macroInfos;
                buttonStatus.check_selmacro(macroInfos);
            }
            else
            {
                var select_macro = selMacro == null ? null : JsonData.mouseMacro.FirstOrDefault(m => m.id.Equals(selMacro.id));
                if (select_macro == null)
                {
                    selMacro = null;
                    list_info.DataContext = null;
                    buttonStatus.selInfo = null;
                    buttonStatus.nomacro_style();
                }
            }
        }

        /// <summary>
        /// Tracks the chosen step: its delay is copied without "ms" into text_interval, and
        /// insert_index becomes its position. The edit flags are turned on only outside recording
        /// and inserting; clearing the selection turns enable7 off.
        /// </summary>
        private void list_info_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                buttonStatus.selInfo = (MacroInfo)e.AddedItems[0];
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
        /// Runs as captured steps make the list grow. It keeps the newest step selected and in
        /// view: the last one while recording, or the one at insert_index while inserting.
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
            else
            {
                if (list_info.Items.Count == 0)
                {
                    // buttonStatus is created only in Page_IsVisibleChanged, and a size change can
                    // come earlier.
                    if (buttonStatus != null)
                    {
                        buttonStatus.enable3 = false;
                        buttonStatus.enable4 = false;
                    }
                }
            }
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While recording or inserting, each key press reaching the page becomes a step.
            // Marking it handled keeps it from also acting on the focused control.
            if (record_mode == 1 || record_mode == 2)
            {
                ScanerHook_KeborderEvent(e);
                e.Handled = true;
            }
        }

        private void Page_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Releases are captured the same way, so every step pairs up with the press recorded
            // by Page_PreviewKeyDown.
            if (record_mode == 1 || record_mode == 2)
            {
                ScanerHook_KeborderEvent(e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Typed text is kept only when it parses as a short, so single typed characters other than
        /// digits are dropped.
        /// </summary>
        private void text_interval_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            short temp;
            if (!(short.TryParse(e.Text, out temp)))
                e.Handled = true;
        }

        /// <summary>
        /// Lets through Backspace, Delete, and the top-row and numpad digits. Every other key,
        /// arrows and Tab included, is swallowed; both digit ranges are contiguous in the Key enum.
        /// </summary>
        private void text_interval_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            int key = (int)e.Key;
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                e.Handled = false;
            }
            else
            {
                if ((key >= (int)Key.D0 && key <= (int)Key.D9) || ((key >= (int)Key.NumPad0) && (key <= (int)Key.NumPad9)))
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
        }

        #region cb_operation
        /// <summary>
        /// Switches the edit panel between picking a mouse button and typing a key. Picking mouse
        /// copies the current button's English name into text_button and then resets cb_button to
        /// its first item. When that reset changes the index, cb_button_SelectionChanged overwrites
        /// text_button again.
        /// </summary>
        private void cb_operation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // The comparison works because Page_Loaded filled the items from the same
                // localized resource.
                if (e.AddedItems[0].ToString() == Utility.LanguageString("macro_mouse_buttons"))
                {
                    text_button.Visibility = Visibility.Hidden;
                    if (cb_button.SelectedItem != null)
                    {
                        text_button.Text = dictMouseButton[cb_button.SelectedItem.ToString()];
                    }
                    cb_button.SelectedIndex = 0;
                    cb_button.Visibility = Visibility.Visible;
                }
                else
                {
                    cb_button.Visibility = Visibility.Hidden;
                    text_button.Visibility = Visibility.Visible;
                }
            }
        }
        #endregion

        #region cb_button
        private void cb_button_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Looks up the English name for the chosen item, so "鼠标中键" gives "Middle". The
                // item text must be one of dictMouseButton's keys for the lookup to succeed.
                text_button.Text = dictMouseButton[e.AddedItems[0].ToString()];
                Console.WriteLine(text_button.Text);
            }
        }
        #endregion

        #region text_button
        /// <summary>
        /// Turns a key pressed in text_button into the name shown for the step, and records its
        /// virtual-key number in newKeyMessage for FindKeyPair. Modifier keys are shown by name and
        /// tracked in listSystemKey. Other keys go through dic_escapes or lose their D or NumPad
        /// prefix.
        /// </summary>
        private void text_button_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (var esc_str in escapes)
                {
                    var strs = esc_str.Split(' ');
                    if (strs.Length == 2)
                    {
                        dic_escapes.Add(strs[0], strs[1]);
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
                    var isEqual = false;
                    foreach (var item in listSystemKey)
                    {
                        // temp_key is the last three letters of the name in lower case, so
                        // LeftCtrl and RightCtrl both give "trl". A held Left Ctrl therefore keeps
                        // Right Ctrl from being added.
                        var temp_key = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
                        if (item.ToString().ToLower().Contains(temp_key))
                        {
                            isEqual = true;
                            break;
                        }
                    }
                    if (!isEqual)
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
                // Modifier events are not marked handled, unlike the other keys below.
                text_button.Text = key.ToString();
                newKeyMessage = KeyInterop.VirtualKeyFromKey(key).ToString();
            }
            else
            {
                TextBox textBox = (TextBox)sender;
                int k = (int)key;
                string text = "";
                // Keys in dic_escapes show their symbol: OemMinus shows "-" and Multiply shows
                // "*".
                if (dic_escapes.ContainsKey(key.ToString()))
                {
                    text = dic_escapes[key.ToString()];
                }
                else
                {
                    // Top-row digits become their number, so D7 gives "7". Other names are kept
                    // with NumPad removed: NumPad3 gives "3" and F5 stays "F5".
                    if (k >= (int)Key.D0 && k <= (int)Key.D9)
                    {
                        text = (k - (int)Key.D0).ToString();
                    }
                    else
                    {
                        text = key.ToString();
                    }
                    text = text.Replace("NumPad", "");
                }

                textBox.Text = text;
                newKeyMessage = KeyInterop.VirtualKeyFromKey(key).ToString();
                // Handled keeps the key from typing its own character, so only the name set here
                // stays in the box.
                e.Handled = true;
            }
        }
        #endregion

        /// <summary>
        /// Applies the edited key to the selected step and to its partner. For a release, the
        /// partner is the nearest earlier step with the same old key and a different flag; for a
        /// press, it is the next such step after it. Mouse edits store the full button code on the
        /// press and the zeroed code on the release: choosing Middle for a Left press gives
        /// "040400" there and "040000" on its release.
        /// </summary>
        private void FindKeyPair()
        {
            MacroInfo macroInfo = new MacroInfo();
            Console.WriteLine(buttonStatus.selInfo.key);
            int index = -1;
            string flag = "";
            for (int i = 0; i < macroInfos.Count; i++)
            {
                MacroInfo info = macroInfos[i];
                if (info.id == buttonStatus.selInfo.id)
                {
                    index = i;
                    flag = info.flag;
                    break;
                }
            }
            // selInfo.key is still the old key here, because it is changed only after the partner
            // search.
            if (flag == "↑")
            {
                for (int i = index - 1; i >= 0; i--)
                {
                    macroInfo = macroInfos[i];
                    if (macroInfo.key == buttonStatus.selInfo.key && macroInfo.flag != flag)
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
                for (int i = index + 1; i < macroInfos.Count; i++)
                {
                    macroInfo = macroInfos[i];
                    if (macroInfo.key == buttonStatus.selInfo.key && macroInfo.flag != flag)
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
            // Only the part before the first space becomes the key, so the saved step still splits
            // into exactly six fields.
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
        /// Applies a delay mode to every step. "0" restores each step's interval_orginal, "1" sets
        /// all to the value in text_lock (50 when empty), and "2" sets all to 0ms. The other two
        /// radios are unchecked here.
        /// </summary>
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radio = (RadioButton)sender;
            switch ((radio.Tag as string))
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
            // With no steps, the mode is neither recorded in curStatus nor marked as a change.
            if (macroInfos.Count != 0)
            {
                MarkStatus(radio.Tag.ToString());
            }
        }

        /// <summary>
        /// Turns enable6 on only when the chosen mode differs from selMacro.status, so switching
        /// back to the saved mode turns it off again.
        /// </summary>
        private void MarkStatus(string tag)
        {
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

        /// <summary>
        /// Strips spaces from the fixed delay box and, while the fixed mode is checked, copies the
        /// value into every step. Assigning the stripped text raises TextChanged again when a space
        /// was removed; the nested call finds none left and leaves the text as it is.
        /// </summary>
        private void text_lock_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            textBox.Text = textBox.Text.Replace(" ", "");
            if (macroInfos == null || !radio_lock.IsChecked.Value) return;
            foreach (var item in macroInfos)
            {
                item.interval = textBox.Text + "ms";
            }
            if (macroInfos.Count != 0)
            {
                buttonStatus.enable6 = true;
            }
        }

        /// <summary>
        /// Sets the process input language to the named culture, such as "en-US", only when that
        /// language is installed; otherwise nothing changes.
        /// </summary>
        private static void SwitchToLanguageMode(string cultureType)
        {
            var currentInputLanguages = System.Windows.Forms.InputLanguage.InstalledInputLanguages;
            if (currentInputLanguages.Cast<System.Windows.Forms.InputLanguage>().Any(i => i.Culture.Name == cultureType))
            {
                System.Windows.Forms.InputLanguage.CurrentInputLanguage =
                    System.Windows.Forms.InputLanguage.FromCulture(
                        System.Globalization.CultureInfo.GetCultureInfo(cultureType));
            }
        }

        /// <summary>
        /// The window handle is declared as int so HWND_BROADCAST can be passed directly.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool PostMessage(int hwnd, uint msg, IntPtr wparam, IntPtr lparam);

        /// <summary>
        /// Returns a handle to the layout for the given identifier, which the callers pass as the
        /// lParam of WM_INPUTLANGCHANGEREQUEST.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr LoadKeyboardLayout(string pwszKLID, uint flags);

        /// <summary>
        /// Culture name of the current input language, such as "zh-CN". Case "3" compares it to
        /// decide whether to switch the layout back.
        /// </summary>
        private static string GetCultureType()
        {
            var culture = System.Windows.Forms.InputLanguage.CurrentInputLanguage;
            return culture.Culture.Name;
        }
    }
}
