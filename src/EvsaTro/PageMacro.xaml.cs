/*
 * Lets the user keep a list of named macros, record or insert key steps into the selected one,
 * edit single steps, and save, import or export them. Picking a macro in list_box parses its
 * stored step strings into macroInfos, which list_info shows and every edit, recording and timing
 * handler changes in place. record_mode is shared by the button, key and list handlers: while it
 * is 1 (recording) or 2 (inserting), the page's preview key events become new steps. Nothing is
 * written back into the Macro until SaveCurMacro checks that each key release follows a press of
 * the same key and then serializes the steps for JsonData.SaveMacro.
 */
using HandyControl.Tools.Extension;
using EvsaTro.Common;
using L8Driver;
using MessageBoxDemo.Components;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace EvsaTro
{
    /// <summary>
    /// PageMacro.xaml 的交互逻辑
    /// </summary>
    ///
    public partial class PageMacro : Page
    {
        /// <summary>
        /// Called with true after SaveCurMacro has stored the steps and before they are saved to
        /// disk.
        /// </summary>
        public Action<bool> tip_action = null;
        /// <summary>
        /// Editable steps of the selected macro, rebuilt from selMacro.MacroInfos on each list_box
        /// selection. It is set to null when the page is hidden.
        /// </summary>
        ObservableCollection<MacroInfo> macroInfos = null;
        /// <summary>
        /// Macro picked in list_box. MODULECHANGE, hiding the page, or a selection that no longer
        /// exists in JsonData.mouseMacro resets it to null.
        /// </summary>
        Macro selMacro = null;
        /// <summary>
        /// Backing field for instance, filled on first access.
        /// </summary>
        private static PageMacro _instance = null;
        public MacroButtonStatus buttonStatus { get; set; }
        /// <summary>
        /// Creates the page on first read and returns that same object on every later read.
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
        /// Used only to post WM_INPUTLANGCHANGEREQUEST to HWND_BROADCAST, so the posted layout
        /// request goes to every top-level window.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.None, CallingConvention = CallingConvention.StdCall, EntryPoint = "PostMessage")]
        private static extern bool PostMessage(int hwnd, uint msg, IntPtr wparam, IntPtr lparam);
        //加载本地键盘布局

        [DllImport("user32.dll", EntryPoint = "LoadKeyboardLayout")]
        private static extern IntPtr LoadKeyboardLayout(string pwszKLID, UInt32 flags);
        // 定义不同语言的常量
        private static UInt32 WM_INPUTLANGCHANGEREQUEST = 0x0050;

        /// <summary>
        /// Win32 broadcast handle, used as the PostMessage target.
        /// </summary>
        private static int HWND_BROADCAST = 0xffff;
        /// <summary>
        /// Layout identifier strings passed to LoadKeyboardLayout: en is activated when insert mode
        /// starts, and cn is activated again when it ends if the previous culture was zh-CN.
        /// </summary>
        private static string en = "00000409";
        private static string cn = "00000804";
        private static uint KLF_ACTIVATE = 1;
        /// <summary>
        /// Reads the culture name (for example "zh-CN") of the input language now active, through
        /// Windows Forms InputLanguage.
        /// </summary>
        private static string GetCultureType()
        {
            System.Windows.Forms.InputLanguage input = System.Windows.Forms.InputLanguage.CurrentInputLanguage;
            System.Globalization.CultureInfo cultureInfo = input.Culture;
            return cultureInfo.Name;
        }

        public PageMacro()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subscribes to ENABLE, which enables or disables the whole page, and to MODULECHANGE,
        /// which drops the selected macro and clears list_info through the Dispatcher. Then it
        /// fills the two edit combo boxes with localized texts.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            CZNotification.Add("ENABLE", obj => { IsEnabled = (bool)obj; });
            CZNotification.Add("MODULECHANGE", obj =>
            {
                selMacro = null;
                this.Dispatcher.Invoke(() =>
                {
                    list_info.DataContext = null;
                });
            });
            // The order matters: index 0 is the mouse-button mode and index 1 the keyboard mode,
            // as set by case "8".
            cb_operation.Items.Clear();
            cb_operation.Items.Add(Utility.LanguageString("macro_mouse_buttons"));
            cb_operation.Items.Add(Utility.LanguageString("macro_keyboard_keys"));
            cb_operation.SelectedIndex = 0;

            // The item order Left, Right, Middle, Forward, Backward matches the order of the first
            // five dictMouseButton values, which case "8" uses as an index into this combo.
            cb_button.Items.Clear();
            cb_button.Items.Add(Utility.LanguageString("button_left"));
            cb_button.Items.Add(Utility.LanguageString("button_right"));
            cb_button.Items.Add(Utility.LanguageString("button_middle"));
            cb_button.Items.Add(Utility.LanguageString("button_forward"));
            cb_button.Items.Add(Utility.LanguageString("button_backward"));
            cb_button.SelectedIndex = 0;
        }

        /// <summary>
        /// Maps each localized mouse-button label, plus the English names themselves, to one of
        /// five canonical names. The canonical names are the keys of dictMouseButtonValue.
        /// cb_button items must appear here as keys, because the selection handlers index this
        /// dictionary directly.
        /// </summary>
        private Dictionary<string, string> dictMouseButton = new Dictionary<string, string>()
        {
            {"鼠标左键","Left" },
            {"鼠标右键","Right" },
            {"鼠标中键","Middle" },
            {"前进键","Forward" },
            {"后退键","Backward" },

            {"Left","Left" },
            {"Right","Right" },
            {"Middle","Middle" },
            {"Forward","Forward" },
            {"Backward","Backward" },

            {"ЛКМ","Left" },
            {"ПКМ","Right" },
             {"СКМ","Middle" },
            {"Вперед","Forward" },
            {"Назад","Backward" },

            { "Izquierda","Left" },
            { "Derecha","Right" },
             {"Medio","Middle" },
            {"Adelante","Forward" },
            {"Atrás","Backward" },

            { "Esquerda","Left" },
            { "Direita","Right" },
             {"Meio","Middle" },
            {"Avançar","Forward" },
            {"Voltar","Backward" },

            { "マウスの左ボタン","Left" },
            { "マウスの右ボタン","Right" },
             {"マウスのミドルボタン","Middle" },
            {"前進キー","Forward" },
            {"後退キー","Backward" },
        };

        /// <summary>
        /// Step code stored as key_message for a mouse-button press. The matching release code
        /// keeps the first two characters and appends "0000": "040200" becomes "040000".
        /// </summary>
        private Dictionary<string, string> dictMouseButtonValue = new Dictionary<string, string>()
        {
            {"Left","040100" },
            {"Right","040200" },
            {"Middle","040400" },
            {"Forward","040800" },
            {"Backward","041000" },
        };
        /// <summary>
        /// Millisecond timestamp of the last recorded step. 0 means there is no earlier step, so
        /// the next step's interval is 0ms.
        /// </summary>
        long previous = 0;
        /// <summary>
        /// True when the input language was zh-CN as insert mode started, so ending insert mode
        /// activates the cn layout again.
        /// </summary>
        bool languageBack = false;
        /// <summary>
        /// -1 means idle or reset, 1 recording, 2 inserting, and 3 recording or inserting just
        /// stopped. Only 1 and 2 turn key events into steps.
        /// </summary>
        int record_mode = -1;
        /// <summary>
        /// Last key event seen by the recorder as "&lt;Key&gt; &lt;IsDown&gt;". An identical event
        /// right after it is dropped.
        /// </summary>
        string k_event = null;
        /// <summary>
        /// Timing mode chosen by the radio buttons ("0" normal, "1" fixed, "2" zero). SaveCurMacro
        /// stores it as selMacro.status.
        /// </summary>
        string curStatus = "";

        /// <summary>
        /// When the page is shown, it re-enables the lists and sets button states from the current
        /// selection. On the first show selMacro is null, so buttonStatus is created there before
        /// it is bound as DataContext.
        /// </summary>
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                InitUI();
                if (selMacro is null)
                {
                    buttonStatus = new MacroButtonStatus();
                    buttonStatus.nomacro_style();
                }
                else
                {
                    buttonStatus.check_selmacro(macroInfos, true);
                }
                list_box.DataContext = JsonData.mouseMacro;
                this.DataContext = buttonStatus;
            }
            else
            {
                // When the page is hidden, it drops the selection and closes the rename and edit
                // panels. An active recording is stopped through the same toggle path as a click,
                // so images, colours and button states are restored.
                selMacro = null;
                macroInfos = null;
                list_box.SelectedIndex = -1;
                Grid_Rename.Visibility = Visibility.Collapsed;
                Grid_Edit.Visibility = Visibility.Hidden;
                if (record_mode == 1)
                {
                    Button_Click(btn_record, null);
                }
                else if (record_mode == 2)
                {
                    // Insert mode is ended by its toggle too, which restores the keyboard layout.
                    Button_Click(btn_insert, null);
                }
            }
        }

        /// <summary>
        /// Handles every toolbar button, told apart by Tag. It calls Focus first so the page, and
        /// not the button, receives the preview key events that recording relies on.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            Focus();
            switch (b.Tag.ToString())
            {
                case "1":
                    // Recording needs a selected macro to take the steps; stopping always works.
                    if (macroInfos == null && record_mode != 1) break;
                    // The same button starts and stops recording: any mode other than 1 becomes 1,
                    // and 1 becomes 3.
                    record_mode = record_mode != 1 ? 1 : 3;
                    Txt_StartRecord.Text = record_mode == 1 ? Utility.LanguageString("macro_record_stop") : Utility.LanguageString("macro_record_start");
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
                    // The list of macros is disabled while recording, as decided by
                    // buttonStatus.enablelist, so the selection cannot change under the steps
                    // being recorded.
                    buttonStatus.record_style(record_mode, macroInfos);
                    list_box.IsEnabled = buttonStatus.enablelist;
                    // Resetting the timestamp gives the first step of this recording an interval
                    // of 0ms.
                    previous = 0;
                    break;

                case "3":
                    // Toggles insert mode: any mode other than 2 becomes 2, and 2 becomes 3.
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
                        Console.WriteLine(GetCultureType()); ;
                        // The culture is recorded before the layout is switched, so that stopping
                        // can restore the cn layout only when it was active before.
                        if (GetCultureType() == "zh-CN")
                        {
                            languageBack = true;
                        }
                        else
                        {
                            languageBack = false;
                        }
                        // Asks all windows to switch to the layout loaded from en for as long as
                        // insert mode lasts.
                        PostMessage(HWND_BROADCAST, WM_INPUTLANGCHANGEREQUEST, IntPtr.Zero, LoadKeyboardLayout(en, KLF_ACTIVATE));
                        Console.WriteLine(PageMacro.GetCultureType());
                        previous = 0;
                        // Selecting the first step sets insert_index to 0 through
                        // list_info_SelectionChanged, so without another selection the inserted
                        // steps go to the top of the list.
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

                case "4":
                    // Removes the step with the largest id, which is the latest timestamp. With
                    // equal ids, the later step in the list wins, because only a strictly larger
                    // id is skipped.
                    MacroInfo delInfo = null;
                    foreach (MacroInfo info in macroInfos)
                    {
                        if (delInfo is null)
                        {
                            delInfo = info;
                        }
                        else
                        {
                            if (delInfo.id > info.id)
                            {
                                continue;
                            }
                            delInfo = info;
                        }
                    }
                    // Marks the macro as edited before the step is removed, so the button states
                    // reflect unsaved changes.
                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, macroInfos);
                    macroInfos.Remove(delInfo);
                    break;

                case "5":
                    record_mode = -1;
                    // Clears all steps and leaves any recording mode (-1). The stored macro keeps
                    // its steps until case "6" saves.
                    macroInfos.Clear();
                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, macroInfos);
                    break;

                case "6":
                    // Ends any recording mode and writes macroInfos back into selMacro if the
                    // press and release checks pass.
                    record_mode = -1;
                    SaveCurMacro();
                    break;

                case "7":
                    // Applies the edit panel to the selected step. An empty interval becomes "0",
                    // so the stored value is always a number followed by "ms", for example "0ms".
                    if (buttonStatus.selInfo != null)
                    {
                        if (text_interval.Text.Length == 0)
                        {
                            text_interval.Text = "0";
                        }
                        buttonStatus.selInfo.interval = $"{text_interval.Text}ms";
                        // FindKeyPair runs after the interval is set and before the panel closes.
                        // It also renames the matching press or release step so the pair stays
                        // consistent.
                        FindKeyPair();
                        Grid_Edit.Visibility = Visibility.Hidden;
                    }

                    break;

                case "8":
                    if (buttonStatus.selInfo != null)
                    {
                        if (text_interval.Text.Equals(""))
                        {
                            text_interval.Text = "0";
                        }
                        buttonStatus.selInfo.interval = $"{text_interval.Text}ms";
                        // Starts from the step's current code, so the code stays unchanged when
                        // the user confirms without pressing a new key in text_button.
                        newKeyMessage = buttonStatus.selInfo.key_message;
                        // A mouse step has a mouse code ("04xxxx") as key_message; the Left and
                        // Right arrow keys share its name but store a virtual-key number.
                        bool isMouseStep = false;
                        foreach (string k in dictMouseButton.Keys)
                        {
                            if (k == buttonStatus.selInfo.key && buttonStatus.selInfo.key_message.StartsWith("04"))
                            {
                                isMouseStep = true;
                                break;
                            }
                        }
                        if (isMouseStep)
                        {
                            cb_operation.SelectedIndex = 0;
                            // The canonical name is looked up among the values: "Middle" is first
                            // found at position 2, which selects the third cb_button item.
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
                        // Without a selected step there is nothing to edit, so only a hint is
                        // shown.
                        MessageBoxHelper.Info(Utility.LanguageString("macro_record_tips5"), Utility.LanguageString("tips"), (callback) =>
                        {
                        });
                    }
                    break;

                case "10":
                    Grid_Rename.Visibility = Visibility.Visible;
                    // Tag "0" tells SaveMacroName to create a new macro, and Tag "1" to rename
                    // selMacro.
                    Grid_Rename.Tag = "0";
                    CreateMacro();
                    Txt_NewName.Focus();
                    buttonStatus.create_style(true, macroInfos);
                    break;

                case "11":
                    Grid_Rename.Visibility = Visibility.Visible;
                    Grid_Rename.Tag = "1";
                    RenameMacro();
                    buttonStatus.create_style(true, macroInfos);
                    break;

                case "12":
                    if (selMacro != null)
                    {
                        DeleteSelectMacro();
                    }
                    
                    break;

                case "13":
                    // Imports a .macro file into JsonData.mouseMacro and then saves the whole
                    // macro list.
                    ReadOtherConfig();
                    JsonData.SaveMacro();
              
                    break;

                case "14":
                    if (selMacro != null)
                    {
                        SaveMacorFile();
                    }
                    break;

                case "20":
                    // Confirms the rename panel. The panel is closed inside SaveMacroName only
                    // when the name was accepted.
                    SaveMacroName();
                    buttonStatus.create_style(false, macroInfos);
                    list_box.IsEnabled = true;
                    break;

                case "21":
                    // Cancels the rename panel and re-enables the list controls that CreateMacro
                    // or RenameMacro disabled.
                    InitUI();
                    list_box.IsEnabled = true;
                    Grid_Rename.Visibility = Visibility.Collapsed;
                    buttonStatus.create_style(false, macroInfos);
                    break;
            }
        }

        /// <summary>
        /// Checks the typed name, then either creates an empty macro or renames selMacro, saves the
        /// list, and copies the new title into every button binding that refers to selMacro's id.
        /// </summary>
        private void SaveMacroName()
        {
            // A name made only of spaces counts as empty: "   " becomes "" and the hint is shown.
            if (Txt_NewName.Text.Replace(" ", "").Equals(""))
            {
                MessageBoxHelper.Info(Utility.LanguageString("macro_enter_name_tips"), Utility.LanguageString("tips"), (callback) =>
                {
                });
            }
            else
            {
                // A title must be unique. The comparison is exact and case-sensitive against the
                // text as typed, including spaces.
                Macro macro = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(Txt_NewName.Text));
                if (macro != null)
                {
                    MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["macro_enter_name_tips2"], Txt_NewName.Text), Utility.LanguageString("tips"), (callback) =>
                    {
                    });
                }
                else
                {
                    // 判断是创建还是重命名
                    switch (Grid_Rename.Tag.ToString())
                    {
                        // 创建
                        case "0":
                            Macro newmacro = new Macro();
                            // The current tick count serves as the id, so macros created at
                            // different moments get different ids.
                            newmacro.id = DateTime.Now.Ticks.ToString();
                            newmacro.title = Txt_NewName.Text;
                            newmacro.MacroInfos = new string[0];
                            JsonData.mouseMacro.Add(newmacro);
                            // Selecting the new last item raises list_box_SelectionChanged, which
                            // makes the new macro selMacro before the binding titles are updated
                            // below.
                            list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                            break;
                        // 重命名
                        case "1":
                            // Renaming stores the trimmed text, unlike the uniqueness check above.
                            selMacro.title = Txt_NewName.Text.Trim();
                            break;
                    }

                    JsonData.SaveMacro();
                    // Each assignable button slot holds a copy of the title next to macro_id. Each
                    // slot whose id matches gets the new title, so the names shown for the slots
                    // follow the rename.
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
                // Runs whether the name was accepted or rejected, and restores the list selection
                // to selMacro.
                InitUI();
            }
        }

        /// <summary>
        /// Disables the macro list and the details, and empties the name box for a new name. The
        /// controls are enabled again by InitUI.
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
        /// Like CreateMacro, but fills the name box with the current title.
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
        /// Asks for confirmation, then removes the macro whose id matches selMacro, saves the list
        /// and refreshes the page.
        /// </summary>
        private void DeleteSelectMacro()
        {
            MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["macro_delete_tips"], selMacro.title), Utility.LanguageString("tips"), (callback) =>
            {
                if (callback == MessageBoxResult.OK)
                {
                    // The loop stops right after Remove, because changing the collection during
                    // foreach would make the next step of the loop fail.
                    foreach (Macro info in JsonData.mouseMacro)
                    {
                        if (info.id == selMacro.id)
                        {
                            JsonData.mouseMacro.Remove(info);
                            list_box.SelectedIndex = -1;
                            // Passing nulls leads into the else branch, which finds that
                            // selMacro's id is gone and clears the step list and the button state.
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
        /// Exports the selected macro as text. Nothing is written when the macro has no steps.
        /// </summary>
        private void SaveMacorFile()
        {
            if (selMacro != null)
            {
                if (selMacro.MacroInfos.Length == 0)
                {
                    MessageBoxHelper.Info(Utility.LanguageString("macro_export_tips"), Utility.LanguageString("tips"), (callback) =>
                    {
                    });
                }
                else
                {
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Title = Utility.LanguageString("macro_save_other");
                    saveFileDialog.DefaultExt = "macro";
                    saveFileDialog.Filter = "macro files (*.macro)|*.macro";
                    if (saveFileDialog.ShowDialog().GetValueOrDefault())
                    {
                        // The format is the title followed by each step string, all joined by '↖':
                        // "Name↖s1↖s2". ReadOtherConfig reads this format.
                        string content = string.Join("↖", selMacro.MacroInfos);
                        content = selMacro.title + "↖" + content;
                        System.IO.File.WriteAllText(saveFileDialog.FileName, content);
                    }
                }
            }
        }

        /// <summary>
        /// Imports one .macro file. The first '↖' part becomes the title and the remaining parts
        /// become the step strings of a new macro.
        /// </summary>
        private void ReadOtherConfig()
        {
            Microsoft.Win32.OpenFileDialog openFile = new Microsoft.Win32.OpenFileDialog();
            openFile.Multiselect = true;
            openFile.Title = Utility.LanguageString("macro_select_file");
            openFile.Filter = "macro files (*.macro)|*.macro";
            if (openFile.ShowDialog().GetValueOrDefault())
            {
                // Reads the file named by FileName.
                string result = System.IO.File.ReadAllText(openFile.FileName);
                if (!string.IsNullOrEmpty(result))
                {
                    // "Name↖s1↖s2" splits into three parts: the title "Name" and the two steps.
                    string[] parts = result.Split('↖');
                    if (parts.Length >= 1)
                    {
                        string title = parts[0];
                        Macro existing = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(title));
                        if (existing != null)
                        {
                            // A title that is already taken gets the first free suffix: with
                            // "Name" and "Name(1)" taken, the import becomes "Name(2)". Suffixes
                            // from 1 to 9999 are tried.
                            for (int i = 1; i < 10000; i++)
                            {
                                existing = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals($"{title}({i})"));
                                if (existing is null)
                                {
                                    title = $"{title}({i})";
                                    break;
                                }
                            }
                        }
                        Macro info = new Macro();
                        info.id = DateTime.Now.Ticks.ToString();
                        info.title = title;
                        // Copies every part after the title. A file holding only a title gives a
                        // macro with no steps.
                        info.MacroInfos = new string[parts.Length - 1];
                        Array.Copy(parts, 1, info.MacroInfos, 0, info.MacroInfos.Length);
                        JsonData.mouseMacro.Add(info);
                        // Selecting the imported macro loads its steps through
                        // list_box_SelectionChanged.
                        list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Checks that every release follows an earlier press of the same key, that every step has
        /// a code, and that no key is left held. Only then does it serialize the steps into
        /// selMacro and store it in JsonData.mouseMacro. Any failed check shows a hint and leaves
        /// the stored macro unchanged.
        /// </summary>
        private void SaveCurMacro()
        {
            try
            {
                string[] infos = new string[macroInfos.Count];
                // Keys pressed but not yet released while scanning in order. For example, A↓ B↓ A↑
                // B↑ passes, while a leading A↑ stops the save.
                key_checks = new List<string>();
                for (int i = 0; i < macroInfos.Count; i++)
                {
                    MacroInfo info = macroInfos[i];
                    // A press adds its key. Any other flag counts as a release and must remove a
                    // matching held key.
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
                            MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["macro_record_tips2"], info.key), Utility.LanguageString("tips"), (callback) =>
                            {
                            });
                            return;
                        }
                    }
                    // The interval shown, whatever the timing mode, becomes the new original
                    // value, which the normal mode restores later.
                    info.interval_orginal = info.interval;
                    if (info.key_message == "")
                    {
                        MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["macro_record_tips3"], info.key), Utility.LanguageString("tips"), (callback) =>
                        {
                        });
                        return;
                    }
                    // Six space-separated fields: id, interval, device, flag, key and code. With
                    // an empty device this gives "123 10ms  ↓ A 65", which splits back into six
                    // fields with an empty third field.
                    infos[i] = $"{info.id} {info.interval} {info.device} {info.flag} { info.key} {info.key_message}";
                }
                // Any key still held at the end, for example "Ctrl,A", is reported, and the save
                // stops.
                if (key_checks.Count > 0)
                {
                    MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["macro_record_tips1"], string.Join(",", key_checks)), Utility.LanguageString("tips"), (callback) =>
                    {
                    });
                    return;
                }
                // The step strings and the timing mode are written into the selected Macro object
                // only after every check above has passed.
                selMacro.MacroInfos = infos;
                selMacro.status = curStatus;
                bool isexist = false;
                // Replaces the macro with the same id in the list, or appends it if no id matches.
                for (int i = 0; i < JsonData.mouseMacro.Count; i++)
                {
                    Macro macro = JsonData.mouseMacro[i];
                    if (macro.id == selMacro.id)
                    {
                        JsonData.mouseMacro[i] = selMacro;
                        isexist = true;
                        break;
                    }
                }
                if (!isexist)
                {
                    JsonData.mouseMacro.Add(selMacro);
                }
                tip_action?.Invoke(true);
                JsonData.SaveMacro();

                InitUI();
            }
            catch (System.Exception ex)
            {
                // Any exception ends the save after the message is written to the console. No hint
                // is shown.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Re-enables the macro list and the details after create, rename, delete or save, and
        /// selects selMacro again so its steps stay shown.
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
        /// Used only inside SaveCurMacro, where it is recreated on each call.
        /// </summary>
        List<string> key_checks;

        /// <summary>
        /// Filled from escapes on first use in text_button_PreviewKeyDown, mapping a Key name to
        /// the text shown for it.
        /// </summary>
        Dictionary<string, string> dic_escapes;
        /// <summary>
        /// Each entry is "&lt;Key name&gt; &lt;shown text&gt;", split at the single space:
        /// "OemMinus -" maps OemMinus to "-".
        /// </summary>
        string[] escapes = { "LeftCtrl Ctrl", "RightCtrl Ctrl", "LeftShift Shift", "RightShift Shift", "LeftAlt Alt", "RightAlt Alt", "LWin Win", "RWin Win", "Oem3 `",
                              "OemMinus -","OemPlus =","Subtract -","Add +","Decimal .","OemQuestion /","OemPeriod .","OemComma ,","OemQuotes '","Oem1 ;","Oem5 \\","Oem6 ]","OemOpenBrackets [","Divide /","Multiply *"};

        /// <summary>
        /// Modifier keys, handled apart in text_button_PreviewKeyDown.
        /// </summary>
        Key[] systemKeys = { Key.LeftAlt,Key.RightAlt,Key.LeftCtrl,Key.RightCtrl,Key.LeftShift, Key.RightShift ,Key.LWin ,Key.RWin };

        /// <summary>
        /// Modifier keys seen as pressed in text_button, created on first use.
        /// </summary>
        List<Key> listSystemKey;

        /// <summary>
        /// Turns one key event into a step while recording or inserting. The new step is appended
        /// when recording and placed at insert_index when inserting, with an interval set by the
        /// chosen timing mode.
        /// </summary>
        private void ScanerHook_KeborderEvent(KeyEventArgs keyEvent)
        {
            // Alt combinations arrive as Key.System, with the real key in SystemKey.
            Key k = keyEvent.Key == Key.System ? keyEvent.SystemKey : keyEvent.Key;
            string currentEvent = $"{k} {keyEvent.IsDown}";
            buttonStatus.IsEdit = true;
            // Only an event identical to the one just before it is ignored. Holding A repeats "A
            // True", but only the first one becomes a step.
            if (k_event is null)
            {
                k_event = currentEvent;
            }
            else
            {
                if (!k_event.Equals(currentEvent))
                {
                    k_event = currentEvent;
                }
                else
                {
                    return;
                }
            }
            // A macro holds at most 50 steps. Further events only show a hint.
            if (macroInfos.Count >= 50)
            {
                MessageBoxHelper.Info(Utility.LanguageString("macro_record_tips4"), Utility.LanguageString("tips"), (callback) =>
                {
                });
            }
            else
            {
                MacroInfo info = new MacroInfo();

                // The id is a timestamp in milliseconds (ticks / 10000). The interval is the
                // difference from the previous recorded step. When previous is 0, which is right
                // after recording is toggled or insert mode starts, the step gets 0ms.
                info.id = DateTime.Now.Ticks / 10000;
                info.key = k.ToString();
                // Digit keys lose the "D" prefix and keypad keys the "NumPad" prefix, so D3 and
                // NumPad3 are both shown as "3".
                if (info.key.Length == 2 && info.key.StartsWith("D"))
                {
                    info.key = info.key.Replace("D", "");
                }
                info.key = info.key.Replace("NumPad", "");
                // The code stored for a key step is the Windows virtual-key number as a decimal
                // string.
                info.key_message = KeyInterop.VirtualKeyFromKey(k).ToString();
                info.flag = keyEvent.IsDown ? "↓" : "↑";
                if (previous == 0)
                {
                    info.interval_orginal = $"{0}ms";
                }
                else
                {
                    info.interval_orginal = $"{info.id - previous}ms";
                }
                // Normal keeps the measured gap, fixed uses text_lock (for example "50ms"), and
                // zero stores 0ms. The measured gap is kept in interval_orginal in every mode.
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
                    info.interval = $"{0}ms";
                }
                // The gap of the next step is measured from this one: ids 1000 and 1250 give
                // "250ms".
                previous = info.id;
                info.device = "";
                // Each inserted step moves insert_index forward, so steps inserted in a row keep
                // their order before the step that was selected.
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
        }

        /// <summary>
        /// Position in macroInfos where insert mode places the next step. It is set from the
        /// list_info selection.
        /// </summary>
        int insert_index = 0;

        /// <summary>
        /// A new pick parses the macro's step strings into a fresh macroInfos and sets the timing
        /// radios from status. Without an added item, or when called with nulls, it only checks
        /// whether selMacro still exists.
        /// </summary>
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e != null && e.AddedItems.Count > 0)
            {
                string time = "";
                selMacro = new Macro();
                selMacro = (Macro)e.AddedItems[0];
                list_info.DataContext = null;
                buttonStatus.IsEdit = false;
                buttonStatus.enable22 = false;
                macroInfos = new ObservableCollection<MacroInfo>();
                // Each step string is split into id, interval, device, flag, key and code, the
                // format SaveCurMacro writes.
                for (int i = 0; i < selMacro.MacroInfos.Length; i++)
                {
                    string item = selMacro.MacroInfos[i];
                    string[] fields = item.Split(' ');
                    if (fields.Length < 6 || !long.TryParse(fields[0], out long id))
                    {
                        // A step string with fewer than six fields or a non-numeric id stops
                        // parsing. list_info is then left without data.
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
                    // Ends up holding the last step's interval, which becomes the fixed value when
                    // the status is "1".
                    time = info.interval;
                }

                buttonStatus.enable21 = true;
                // A macro without status counts as normal timing ("0").
                if (selMacro.status == null)
                {
                    selMacro.status = "0";
                }
                curStatus = selMacro.status;
             
                // Setting a radio to checked raises radio_Checked, which rewrites the intervals in
                // macroInfos for that mode.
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
            
                list_info.DataContext = macroInfos;
                buttonStatus.check_selmacro(macroInfos, true);
            }
            else
            {
                // 检测一下选择项是否被删除
                Macro storedMacro;
                // The selection is kept when selMacro's id is still in the list. If the id is
                // gone, or nothing was selected, the step list and the button state are cleared.
                if (selMacro != null)
                {
                    storedMacro = JsonData.mouseMacro.FirstOrDefault(m => m.id.Equals(selMacro.id));
                }
                else
                {
                    storedMacro = null;
                }
                if (storedMacro == null)
                {
                    selMacro = null;
                    list_info.DataContext = null;
                    buttonStatus.selInfo = null;
                    buttonStatus.nomacro_style();
                }
            }
        }

        /// <summary>
        /// Tracks the selected step for the edit panel and as the insert position. Edit buttons are
        /// enabled only when not recording or inserting.
        /// </summary>
        private void list_info_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                buttonStatus.selInfo = (MacroInfo)e.AddedItems[0];
                text_interval.Text = buttonStatus.selInfo.interval.Replace("ms", "");
                // insert_index is the index of the selected step, so inserted steps go in front of
                // it.
                insert_index = this.macroInfos.IndexOf(buttonStatus.selInfo);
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
        /// The list grows as steps are added, so the selection and scroll follow the newest step
        /// (recording) or the insert point (inserting). When idle and empty, the delete buttons are
        /// disabled.
        /// </summary>
        private void list_info_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // 滚动到选中状态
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
                    if (buttonStatus != null)
                    {
                        buttonStatus.enable3 = false;
                        buttonStatus.enable4 = false;
                    }
                }
            }
        }

        /// <summary>
        /// Recording takes key events at the preview stage and marks them handled, so the keys do
        /// not also act on the page's controls.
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

        /// <summary>
        /// Each piece of typed text must parse as a short, which rejects letters and signs.
        /// </summary>
        private void text_interval_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!(short.TryParse(e.Text, out _)))
                e.Handled = true;
        }

        /// <summary>
        /// Only Backspace, Delete and the digit keys are let through.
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
                // Both ranges rely on the digit members of the WPF Key enum being numbered in
                // order, D0 to D9 and NumPad0 to NumPad9.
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

        /// <summary>
        /// Switches the edit panel between the mouse-button combo and the key box. The mode is
        /// found by comparing the item to the localized mouse label.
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
                        // The current combo label is turned into its canonical name, such as
                        // "Left", before the combo is set back to its first item.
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
        /// The canonical name of the picked mouse button goes into text_button. FindKeyPair reads
        /// it from there and looks up its code in dictMouseButtonValue.
        /// </summary>
        private void cb_button_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                text_button.Text = dictMouseButton[e.AddedItems[0].ToString()];
                System.Console.WriteLine(text_button.Text);
            }
        }

        /// <summary>
        /// Virtual-key code of the key last pressed in text_button. Case "8" sets it first to the
        /// step's current code.
        /// </summary>
        string newKeyMessage = "";
        /// <summary>
        /// Captures the key for an edited step. The key name is shown in text_button, and its
        /// virtual-key code goes into newKeyMessage.
        /// </summary>
        private void text_button_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The lookup table is built once, on the first key press.
            if (dic_escapes is null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (string escape in escapes)
                {
                    string[] parts = escape.Split(' ');
                    if (parts.Length == 2)
                    {
                        dic_escapes.Add(parts[0], parts[1]);
                    }
                }
            }
            Key k = e.Key == Key.System ? e.SystemKey : e.Key;
            if (listSystemKey is null)
            {
                listSystemKey = new List<Key>();
            }
            // Modifiers are shown by their own name, and the event is not marked handled.
            if (systemKeys.Contains(k))
            {
                if (e.IsDown)
                {
                    bool exist = false;
                    foreach (Key heldKey in listSystemKey)
                    {
                        // The last three lowercase letters name the modifier kind: LeftCtrl and
                        // RightCtrl both give "trl". A Ctrl is not added again while the other
                        // Ctrl is held.
                        string substring = k.ToString().ToLower().Substring(k.ToString().Length - 3,3);
                        if (heldKey.ToString().ToLower().Contains(substring))
                        {
                            exist = true;
                            break;
                        }
                    }
                    if (!exist)
                    {
                        listSystemKey.Add(k);
                    }
                }
                else
                {
                    if (listSystemKey.Contains(k))
                    {
                        listSystemKey.Remove(k);
                    }
                }
                text_button.Text = k.ToString();

                newKeyMessage = KeyInterop.VirtualKeyFromKey(k).ToString();
            }
            else
            {
                // For other keys, the shown text comes from the escapes table, then from the digit
                // mapping, then from the Key name without "NumPad".
                TextBox tb = (TextBox)sender;
                int key = (int)k;
                string text = "";
                if (dic_escapes.ContainsKey(k.ToString()))
                {
                    text = dic_escapes[k.ToString()];
                }
                else
                {
                    // D0 to D9 become "0" to "9" by their offset from D0: D7 gives "7".
                    if (key >= (int)Key.D0 && key <= (int)Key.D9)
                    {
                        text = (key - (int)Key.D0).ToString();
                    }
                    else
                    {
                        text = k.ToString();
                    }
                    text = text.Replace("NumPad", "");
                }
                tb.Text = text;

                newKeyMessage = KeyInterop.VirtualKeyFromKey(k).ToString();
                // Marking the event handled keeps the TextBox from also inserting the typed
                // character, so only the computed text remains.
                e.Handled = true;
            }
        }


        /// <summary>
        /// Finds the selected step by id and its partner: the nearest earlier press of the same key
        /// for a release, or the nearest later release for a press. It renames both to
        /// text_button's value and gives them matching codes.
        /// </summary>
        private void FindKeyPair()
        {
            MacroInfo candidate = new MacroInfo();
            Console.WriteLine(buttonStatus.selInfo.key);
            // The loop below takes the selected step's position and flag, which decide which way
            // to look for its partner.
            int selIndex = -1;
            string flag = "";
            // 弄清楚当前操作的是up还是down
            for (int i = 0; i < macroInfos.Count; i++)
            {
                MacroInfo info = macroInfos[i];
                if (info.id == buttonStatus.selInfo.id)
                {
                    selIndex = i;
                    flag = info.flag;
                    break;
                }
            }
            // The partner is matched by the selected step's old key, so the selected step is
            // renamed only after the search.
            if (flag == "↑")
            {
                for (int i = selIndex - 1; i >= 0; i--)
                {
                    candidate = macroInfos[i];
                    if (candidate.key == buttonStatus.selInfo.key)
                    {
                        if (candidate.flag != flag)
                        {
                            macroInfos[i].key = text_button.Text;
                            if (cb_button.Visibility == Visibility.Visible)
                            {
                                // The partner here is the press, so it gets the full code, for
                                // example "040100".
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
            }
            else
            {
                for (int i = selIndex + 1; i < macroInfos.Count; i++)
                {
                    candidate = macroInfos[i];
                    if (candidate.key == buttonStatus.selInfo.key)
                    {
                        if (candidate.flag != flag)
                        {
                            macroInfos[i].key = text_button.Text;
                            if (cb_button.Visibility == Visibility.Visible)
                            {
                                // The partner here is the release, so it gets the code prefix plus
                                // "0000", for example "041000" becomes "040000".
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
            }
            // Only the text before the first space is kept as the key name.
            buttonStatus.selInfo.key = text_button.Text.Split(' ')[0];
            if (cb_button.Visibility == Visibility.Visible)
            {
                // The selected step gets the press code or the release code, by its own flag, in
                // the same way as its partner.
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
        /// The three timing radios, told apart by Tag. Each one unchecks the other two and rewrites
        /// every interval in macroInfos: the original values, the text_lock value (50 when empty),
        /// or 0ms.
        /// </summary>
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton button = (RadioButton)sender;
            switch (button.Tag as string)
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
                    if (text_lock.Text.Length == 0)
                    {
                        text_lock.Text = "50";
                    }
                    foreach (MacroInfo info in macroInfos)
                    {
                        info.interval = $"{text_lock.Text}ms";
                    }
                    break;
                case "2":
                    radio_normal.IsChecked = false;
                    radio_lock.IsChecked = false;
                    foreach (MacroInfo info in macroInfos)
                    {
                        info.interval = $"{0}ms";
                    }
                    break;
            }
            // With steps present, the chosen mode is compared with the stored one to decide
            // whether Save is enabled.
            if (macroInfos.Count != 0)
            {
                MarkStatus(button.Tag.ToString());
            }
        }

        /// <summary>
        /// Records the chosen timing mode in curStatus and enables Save only when it differs from
        /// selMacro.status. It does nothing when no macro is selected.
        /// </summary>
        private void MarkStatus(string tag)
        {
            if (selMacro is null)
            {
                // Nothing to do...
            }
            else
            {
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
        }

        /// <summary>
        /// Strips spaces, and while fixed timing is chosen applies the typed value to every step:
        /// "120" gives "120ms" and enables Save.
        /// </summary>
        private void text_lock_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tbox = (TextBox)sender;
            tbox.Text = tbox.Text.Replace(" ", "");
            if (macroInfos != null && radio_lock.IsChecked.Value)
            {
                foreach (MacroInfo info in macroInfos)
                {
                    info.interval = $"{tbox.Text}ms";
                }
                if (macroInfos.Count != 0)
                {
                    buttonStatus.enable6 = true;
                }
            }
        }
    }
}
