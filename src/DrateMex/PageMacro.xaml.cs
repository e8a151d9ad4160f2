/*
 * Edits keyboard and mouse macros on a WPF page. The user picks a macro from JsonData.mouseMacro
 * in list_box, and its stored step records are parsed into MacroInfo rows for list_info. Key
 * events caught while recording or inserting become new rows. Button_Click dispatches every
 * toolbar action by the button's Tag, and record_mode decides whether Page_PreviewKeyDown and
 * Page_PreviewKeyUp feed ScanerHook_KeborderEvent. selMacro, macroInfos, insert_index, curStatus
 * and buttonStatus are shared by all handlers, and buttonStatus is created in
 * Page_IsVisibleChanged. The edit panel pairs text_button_PreviewKeyDown with FindKeyPair to
 * rename a step and its matching press or release, and SaveCurMacro checks that keys are pressed
 * and released in pairs before writing the rows back and calling JsonData.SaveMacro.
 */
using L8Driver;
using DrateMex.Common;
using Microsoft.Win32;
using Newtonsoft.Json;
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

namespace DrateMex
{
    /// <summary>
    /// PageMacro.xaml 的交互逻辑
    /// </summary>
    public partial class PageMacro : Page
    {
        /// <summary>
        /// Win32 PostMessage queues the message and returns without waiting for it to be handled;
        /// case "3" uses it to request an input language change.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        static extern bool PostMessage(int hwnd, uint msg, IntPtr wparam, IntPtr lparam);

        /// <summary>
        /// Posting WM_INPUTLANGCHANGEREQUEST to the HWND_BROADCAST handle sends the language change
        /// request to top-level windows instead of one window.
        /// </summary>
        private static uint WM_INPUTLANGCHANGEREQUEST = 0x50;
        private static int HWND_BROADCAST = 0xffff;
        /// <summary>
        /// With KLF_ACTIVATE, LoadKeyboardLayout loads the layout named by a layout identifier
        /// string, activates it for the calling thread and returns its handle, which case "3"
        /// passes as the lParam of the posted request.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "LoadKeyboardLayout")]
        static extern IntPtr LoadKeyboardLayout(string pwszKLID, uint flags);
        /// <summary>
        /// Layout identifiers for LoadKeyboardLayout: en is loaded when insert mode starts, and cn
        /// when it stops with languageBack set.
        /// </summary>
        private static string en = "00000409";
        private static string cn = "00000804";
        private static uint KLF_ACTIVATE = 1;
        
        /// <summary>
        /// 获取按钮状态组
        /// </summary>
        public MacroButtonStatus buttonStatus { get; set; }

        /// <summary>
        /// Created on the first read of instance and reused after that; pages built through the
        /// public constructor do not share its state.
        /// </summary>
        private static PageMacro _instance;
        public static PageMacro instance
        {
            get
            {
                if (_instance == null) _instance = new PageMacro();
                return _instance;
            }
        }

        /// <summary>
        /// Rows of the selected macro as shown in list_info. list_box_SelectionChanged rebuilds it
        /// from selMacro.MacroInfos on each selection, so unsaved edits are dropped when another
        /// macro is picked. It is null before the first selection and after the page is hidden.
        /// </summary>
        ObservableCollection<MacroInfo> macroInfos;
        /// <summary>
        /// The macro picked in list_box. SaveCurMacro writes rows back into it, and SaveMacroName,
        /// DeleteSelectMacro and the title updates match on its id.
        /// </summary>
        Macro selMacro = null;
        /// <summary>
        /// Position in macroInfos where the next inserted step goes. list_info_SelectionChanged
        /// sets it to the selected row, and ScanerHook_KeborderEvent advances it after each insert.
        /// </summary>
        int insert_index = 0;
        /// <summary>
        /// Interval mode that SaveCurMacro stores as the macro's status: "0" keeps recorded gaps,
        /// "1" uses the fixed value in text_lock and "2" uses zero. These values are also the Tags
        /// of the three radio buttons.
        /// </summary>
        string curStatus = "";
        
        /// <summary>
        /// Invoked with true after each successful SaveCurMacro. When it is unset, the
        /// null-conditional call does nothing.
        /// </summary>
        public Action<bool> tip_action;

        public PageMacro()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registers the page's notification handlers and fills both drop-downs with localized
        /// labels. The item order matters: case "8" selects cb_operation index 0 for mouse and 1
        /// for keyboard, and it picks cb_button by the position of an English name among
        /// dictMouseButton values, whose first five follow this same Left, Right, Middle, Forward,
        /// Backward order.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // ENABLE sets the whole page's IsEnabled to the bool it carries.
            CZNotification.Add("ENABLE", obj => this.IsEnabled = obj);
            // MODULECHANGE drops the current macro. Clearing list_info's DataContext goes through
            // Dispatcher.Invoke, so it runs on the page's UI thread.
            CZNotification.Add("MODULECHANGE", obj =>
            {
                selMacro = null;
                this.Dispatcher.Invoke(() => {
                    list_info.DataContext = null;
                });
            });

            // 设置操作类型下拉框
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
        /// Returns the culture name of the current input language, e.g. "zh-CN". Case "3" compares
        /// it to decide whether stopping insert mode should switch back.
        /// </summary>
        private static string GetCultureType()
        {
            System.Windows.Forms.InputLanguage ilCurrent = System.Windows.Forms.InputLanguage.CurrentInputLanguage;
            System.Globalization.CultureInfo ciCurrent = ilCurrent.Culture;
            
            return ciCurrent.Name;
        }

        /// <summary>
        /// Maps every localized label cb_button can show to the English name used as key in
        /// dictMouseButtonValue. cb_button_SelectionChanged indexes it directly, so a label from a
        /// new language that is missing here throws KeyNotFoundException. English names map to
        /// themselves, so a step whose key is already "Left" with a mouse code counts as a mouse
        /// button in case "8".
        /// </summary>
        Dictionary<string, string> dictMouseButton = new Dictionary<string, string>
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
            { "ЛКМ", "Left" },
            { "ПКМ", "Right" },
            { "СКМ", "Middle" },
            { "Вперед", "Forward" },
            { "Назад", "Backward" },
            { "Izquierda", "Left" },
            { "Derecha", "Right" },
            { "Medio", "Middle" },
            { "Adelante", "Forward" },
            { "Atrás", "Backward" },
            { "Esquerda", "Left" },
            { "Direita", "Right" },
            { "Meio", "Middle" },
            { "Avançar", "Forward" },
            { "Voltar", "Backward" },
            { "マウスの左ボタン", "Left" },
            { "マウスの右ボタン", "Right" },
            { "マウスのミドルボタン", "Middle" },
            { "前進キー", "Forward" },
            { "後退キー", "Backward" } };

        /// <summary>
        /// Maps an English button name to the mouse code stored as key_message of a press step.
        /// FindKeyPair builds the release code from the first two characters plus "0000", e.g.
        /// "040800" becomes "040000".
        /// </summary>
        Dictionary<string, string> dictMouseButtonValue = new Dictionary<string, string> {
            { "Left", "040100" },
            { "Right", "040200"},
            { "Middle", "040400" },
            { "Forward", "040800" },
            { "Backward", "041000" },
        };
        /// <summary>
        /// Set when insert mode starts while the input language is zh-CN, so stopping insert mode
        /// posts the cn layout again. Otherwise the layout stays as switched.
        /// </summary>
        bool languageBack = false;
        /// <summary>
        /// Runs the toolbar action chosen by the clicked button's Tag. Only the sender is read,
        /// which lets Page_IsVisibleChanged call it with a null event argument. Tags "1" and "3"
        /// toggle recording and inserting between their active mode and 3, and "5" and "6" reset
        /// record_mode to -1. The other tags edit, create, rename, delete, import or export macros.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            this.Focus();
            switch (btn.Tag.ToString())
            {
                case "1":
                    
                    // 开始录制
                    // Recording needs a selected macro to take the steps; stopping always works.
                    if (macroInfos == null && record_mode != 1) break;
                    // 1 becomes 3, and any other mode becomes 1, including 2 from an active
                    // insert.
                    record_mode = record_mode == 1 ? 3 : 1;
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
                    
                    // list_box takes whatever buttonStatus.enablelist holds after record_style has
                    // run for the new mode.
                    buttonStatus.record_style(record_mode, macroInfos);
                    list_box.IsEnabled = buttonStatus.enablelist;
                    previous = 0;
                    break;
                case "3":
                    // 2 becomes 3, and any other mode becomes 2, including an active recording.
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
                    if (record_mode == 2)
                    {
                        // As at recording start, the first inserted step gets "0ms".
                        previous = 0;
                        Console.WriteLine(GetCultureType());
                        // The culture is read before the layout switch, so stopping insert mode
                        // returns to the cn layout only if the culture was zh-CN when the insert
                        // started.
                        if (GetCultureType() == "zh-CN")
                        {
                            languageBack = true;
                        } else
                        {
                            languageBack = false;
                        }
                        // Asks the top-level windows to switch to the layout loaded from en;
                        // LoadKeyboardLayout has already activated that layout for this thread.
                        PostMessage(HWND_BROADCAST, WM_INPUTLANGCHANGEREQUEST, IntPtr.Zero, LoadKeyboardLayout(en, KLF_ACTIVATE));
                        Console.WriteLine(GetCultureType());
                        // If this changes the selection, list_info_SelectionChanged sets
                        // insert_index to 0, so inserted steps start at the top of the list.
                        list_info.SelectedIndex = 0;
                    } else
                    {
                        if (languageBack)
                        {
                            PostMessage(HWND_BROADCAST, WM_INPUTLANGCHANGEREQUEST, IntPtr.Zero, LoadKeyboardLayout(cn, KLF_ACTIVATE));
                        }
                    }
                    break;
                case "4":
                    {
                        // 撤销上一条
                        MacroInfo cur = null;
                        // Finds the step with the largest id rather than the last row, because
                        // after inserts the newest step can sit mid-list. On equal ids the later
                        // row wins. On an empty list cur stays null and Remove removes nothing.
                        foreach (MacroInfo item in macroInfos)
                        {
                            if (cur == null)
                            {
                                cur = item;
                            } else
                            {
                                if (cur.id > item.id)
                                {
                                    continue;
                                }
                                cur = item;
                            }
                        }
                        buttonStatus.IsEdit = true;
                        buttonStatus.insert_style(record_mode, macroInfos);
                        macroInfos.Remove(cur);
                    }
                    break;
                case "5":
                    // 撤销所有
                    record_mode = -1;
                    // Removes every step of the current macro in memory only; nothing is stored
                    // until a save.
                    macroInfos.Clear();
                    buttonStatus.IsEdit = true;
                    buttonStatus.insert_style(record_mode, macroInfos);
                    break;
                case "6":
                    record_mode = -1;
                    // record_mode returns to -1 even when SaveCurMacro refuses the rows and
                    // returns early.
                    SaveCurMacro();
                    break;
                case "7":
                    // 确认修改时间
                    if (buttonStatus.selInfo != null)
                    {
                        // An empty box counts as zero, so "" is stored as "0ms".
                        if (text_interval.Text.Length == 0)
                        {
                            text_interval.Text = "0";
                        }
                        buttonStatus.selInfo.interval = text_interval.Text + "ms";
                        // FindKeyPair matches the partner step by the old key name, so it has to
                        // run before it overwrites selInfo.key with text_button's value.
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
                        buttonStatus.selInfo.interval = text_interval.Text + "ms";

                        // Starting from the stored key_message means that confirming without
                        // pressing a new key keeps the step's code in the keyboard case.
                        newKeyMessage = buttonStatus.selInfo.key_message;
                        bool isButton = false;
                        // A mouse step has a mouse code ("04xxxx") as key_message; the Left and
                        // Right arrow keys share its name but store a virtual-key number.
                        foreach (string name in dictMouseButton.Keys)
                        {
                            if (name == buttonStatus.selInfo.key && buttonStatus.selInfo.key_message.StartsWith("04"))
                            {
                                isButton = true;
                                break;
                            }
                        }
                        if (isButton)
                        {
                            // cb_operation is set before cb_button because switching it to the
                            // mouse entry resets cb_button to its first item. The index is the
                            // first position of the English name among dictMouseButton values,
                            // e.g. "Middle" gives 2, the third label added in Page_Loaded.
                            cb_operation.SelectedIndex = 0;
                            int curIndex = dictMouseButton.Values.ToList().IndexOf(buttonStatus.selInfo.key);
                            cb_button.SelectedIndex = curIndex;
                            cb_button.Visibility = Visibility.Visible;
                            text_button.Visibility = Visibility.Collapsed;
                        } else
                        {
                            // Keyboard steps show their stored name in text_button, where
                            // text_button_PreviewKeyDown replaces it with the next key pressed.
                            cb_operation.SelectedIndex = 1;
                            text_button.Text = buttonStatus.selInfo.key;
                            cb_button.Visibility = Visibility.Collapsed;
                            text_button.Visibility = Visibility.Visible;
                        }
                        buttonStatus.enable6 = true;
                        buttonStatus.IsEdit = true;
                        Grid_Edit.Visibility = Visibility.Visible;
                    } else
                    {
                        // Shown when no step is selected in list_info.
                        MessageBoxDemo.Components.MessageBoxHelper.Info(Utility.LanguageString("macro_record_tips5"), Utility.LanguageString("tips"), callback =>
                        {
                            
                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    }
                    break;
                case "10":
                    // Tag "0" tells SaveMacroName to create a new macro instead of renaming
                    // selMacro.
                    Grid_Rename.Visibility = Visibility.Visible;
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
                    // Deletion asks for confirmation first, and nothing happens without a selected
                    // macro.
                    if (selMacro != null)
                        DeleteSelectMacro();

                    break;
                case "13":
                    // ReadOtherConfig only adds to JsonData.mouseMacro; the JsonData.SaveMacro
                    // call right after stores it.
                    ReadOtherConfig();
                    JsonData.SaveMacro();
                    
                    break;
                case "14":
                    SaveMacorFile();
                    break;

                case "20":
                    // SaveMacroName hides the name panel only on success, but the macro list is
                    // re-enabled in either case.
                    SaveMacroName();
                    buttonStatus.create_style(false, macroInfos);
                    list_box.IsEnabled = true;
                    break;
                case "21":
                    // Cancelling the name panel restores the lists without touching any macro.
                    InitUI();
                    list_box.IsEnabled = true;
                    Grid_Rename.Visibility = Visibility.Collapsed;
                    buttonStatus.create_style(false, macroInfos);
                    break;
            }

        }

        /// <summary>
        /// Creates or renames a macro from Txt_NewName, depending on Grid_Rename.Tag ("0" creates,
        /// "1" renames). A name made only of spaces, or one equal to any existing title, is refused
        /// with a message and the panel stays open. The duplicate check uses the untrimmed text and
        /// includes the macro being renamed, so keeping the same name is refused as well. After
        /// storing, every button slot whose macro_id matches selMacro gets the new title, and
        /// InitUI runs in all cases.
        /// </summary>
        private void SaveMacroName()
        {
            if (Txt_NewName.Text.Replace(" ", "").Equals(""))
            {
                MessageBoxDemo.Components.MessageBoxHelper.Info(Utility.LanguageString("macro_enter_name_tips"), Utility.LanguageString("tips"), callback =>
                {
                }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
            }
            else
            {
                var duplicate = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(Txt_NewName.Text));
                if (duplicate != null)
                {
                    MessageBoxDemo.Components.MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["macro_enter_name_tips2"], Txt_NewName.Text), Utility.LanguageString("tips"), callback =>
                    {
                    }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                }
                else
                {
                    string tag = Grid_Rename.Tag.ToString();
                    switch (tag)
                    {
                        case "0":
                            Macro macro = new Macro();
                            macro.id = DateTime.Now.Ticks.ToString();
                            macro.title = Txt_NewName.Text;
                            macro.MacroInfos = new string[0];
                            JsonData.mouseMacro.Add(macro);
                            // Selecting the last list item runs list_box_SelectionChanged, which
                            // sets selMacro to that item, and the title updates below compare
                            // against its id.
                            list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                            break;
                        case "1":
                            // Renames store the trimmed name.
                            selMacro.title = Txt_NewName.Text.Trim();
                            break;
                    }
                    JsonData.SaveMacro();
                    // Each button slot keeps its own copy of the macro title, so a rename has to
                    // be copied into every slot whose macro_id matches.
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
            }
            InitUI();
        }

        /// <summary>
        /// Locks the macro list and the details and opens the name panel with an empty name. Case
        /// "20" or "21" unlocks them again through InitUI.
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
        /// Works like CreateMacro but prefills the current title, so it needs selMacro.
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
        /// After an OK answer, removes the macro with selMacro's id, clears the list selection and
        /// saves. Calling list_box_SelectionChanged with null arguments takes its else branch,
        /// which finds the id gone and resets the step list and buttonStatus. The loop breaks right
        /// after Remove, so enumeration never continues over the changed list.
        /// </summary>
        private void DeleteSelectMacro()
        {
            MessageBoxDemo.Components.MessageBoxHelper.Ask(string.Format((string)Application.Current.Resources["macro_delete_tips"], selMacro.title), Utility.LanguageString("tips"), callback =>
            {
                if (callback == MessageBoxResult.OK)
                {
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

        /// <summary>
        /// Exports the selected macro as a single string: the title followed by each stored step
        /// record, all joined by "↖". Macros with no stored records are refused. Only
        /// selMacro.MacroInfos is written, so rows not yet saved by SaveCurMacro are left out.
        /// </summary>
        private void SaveMacorFile()
        {
            if (selMacro != null)
            {
                if (selMacro.MacroInfos.Length == 0)
                {
                    MessageBoxDemo.Components.MessageBoxHelper.Info(Utility.LanguageString("macro_export_tips"), Utility.LanguageString("tips"), callback =>
                    {

                    }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    return;
                }
                SaveFileDialog saveFile = new SaveFileDialog()
                {
                    Title = Utility.LanguageString("macro_save_other"),
                    DefaultExt = "macro",
                    Filter = "macro files (*.macro)|*.macro"
                };

                bool isPopUp = saveFile.ShowDialog().GetValueOrDefault();

                if (isPopUp)
                {
                    string jsonSave = string.Join("↖", selMacro.MacroInfos);
                    jsonSave = selMacro.title + "↖" + jsonSave;
                    File.WriteAllText(saveFile.FileName, jsonSave);
                }
            }
        }

        /// <summary>
        /// Imports a file in the form SaveMacorFile writes. The text before the first "↖" is the
        /// title, and every later piece becomes one stored step record without any format check. A
        /// title already in use gets the lowest free suffix from "(1)" to "(9999)", e.g. "Test"
        /// becomes "Test(2)" when "Test" and "Test(1)" exist. The new macro is appended and
        /// selected but not saved here.
        /// </summary>
        private void ReadOtherConfig()
        {
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Multiselect = true;
            openFile.Title = Utility.LanguageString("macro_select_file");
            openFile.Filter = "macro files (*.macro)|*.macro";

            if (openFile.ShowDialog().GetValueOrDefault())
            {
                string macroContent = File.ReadAllText(openFile.FileName);
                if (!string.IsNullOrEmpty(macroContent))
                {
                    string[] arr = macroContent.Split('↖');
                    if (arr.Length > 0)
                    {
                        string title = arr[0];
                        var duplicate = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(title));
                        if (duplicate != null)
                        {
                            for (int i = 1; i < 10000; i++)
                            {
                                duplicate = JsonData.mouseMacro.FirstOrDefault(ma => ma.title.Equals(string.Format("{0}({1})", title, i)));
                                if (duplicate == null)
                                {
                                    title = string.Format("{0}({1})", title, i);
                                    break;
                                }
                            }
                        }
                        Macro macro = new Macro();
                        macro.id = DateTime.Now.Ticks.ToString();
                        macro.title = title;
                        macro.MacroInfos = new string[arr.Length - 1];
                        Array.Copy(arr, 1, macro.MacroInfos, 0, macro.MacroInfos.Length);
                        JsonData.mouseMacro.Add(macro);
                        list_box.SelectedIndex = JsonData.mouseMacro.Count - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Validates the rows and writes them back to selMacro. Every release must follow an
        /// unreleased press of the same key, and every press must be released by the end: for A↓ B↓
        /// A↑, key_checks goes [A], [A, B], [B], and the leftover B is reported. Rows with an empty
        /// key_message are refused too. On success the macro replaces its entry with the same id in
        /// JsonData.mouseMacro, or is appended, and everything is saved. Exceptions are only
        /// written to the console.
        /// </summary>
        private void SaveCurMacro()
        {
            try
            {
                string[] infos = new string[macroInfos.Count];
                key_checks = new List<string>();
                for (int i = 0; i < macroInfos.Count; i++)
                {
                    MacroInfo info = macroInfos[i];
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
                            MessageBoxDemo.Components.MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["macro_record_tips2"], info.key), Utility.LanguageString("tips"), callback =>
                            {
                            }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                            return;
                        }
                    }
                    // Copying the shown interval into interval_orginal makes it the value that
                    // normal mode restores later, so fixed or zero intervals become the base once
                    // saved.
                    info.interval_orginal = info.interval;
                    if (info.key_message == "")
                    {
                        MessageBoxDemo.Components.MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["macro_record_tips3"], info.key), Utility.LanguageString("tips"), callback =>
                        {
                            
                        }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                        return;
                    }
                    // Recorded steps have an empty device, so their record holds two spaces in a
                    // row; splitting on single spaces still yields six fields when it is loaded.
                    infos[i] = string.Format("{0} {1} {2} {3} {4} {5}", info.id, info.interval, info.device, info.flag, info.key, info.key_message);
                }
                if (key_checks.Count > 0)
                {
                    MessageBoxDemo.Components.MessageBoxHelper.Info(string.Format((string)Application.Current.Resources["macro_record_tips1"], string.Join(",", key_checks)), Utility.LanguageString("tips"), callback =>
                    {
                    }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                    return;
                }
                // Only here does selMacro take the new records and interval mode, so any earlier
                // return leaves its stored records unchanged.
                selMacro.MacroInfos = infos;
                selMacro.status = curStatus;
                bool isExis = false;
                for (int i = 0; i < JsonData.mouseMacro.Count; i++)
                {
                    Macro macro = JsonData.mouseMacro[i];
                    if (macro.id == selMacro.id)
                    {
                        JsonData.mouseMacro[i] = selMacro;
                        isExis = true;
                        break;
                    }
                }
                if (!isExis)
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
        /// Unlocks the macro list and details after the name panel or a save, and reselects
        /// selMacro so list_box still shows the macro being edited.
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
        /// The last key event as "Key IsDown", e.g. "A True". An identical event text is ignored,
        /// which drops the repeated key downs sent while a key is held.
        /// </summary>
        string k_event = null;
        /// <summary>
        /// Time stamp in milliseconds of the last recorded step; 0 means none yet.
        /// </summary>
        long previous = 0;
        /// <summary>
        /// Keys pressed but not yet released, filled while SaveCurMacro checks the rows.
        /// </summary>
        List<string> key_checks;
        /// <summary>
        /// Built on first use from escapes, mapping a key name to the label shown in text_button.
        /// </summary>
        Dictionary<string, string> dic_escapes;
        /// <summary>
        /// The key_message given to the edited step when a keyboard key is chosen. Case "8" sets it
        /// from the stored value, and each key pressed in text_button replaces it.
        /// </summary>
        string newKeyMessage = "";
        /// <summary>
        /// Turns one key down or up into a MacroInfo row while recording or inserting. Alt
        /// combinations arrive as Key.System, so the real key comes from SystemKey. Repeats are
        /// skipped, a macro is capped at 50 rows, and the row's interval follows the checked radio
        /// button: the recorded gap, the text_lock value or 0.
        /// </summary>
        private void ScanerHook_KeborderEvent(KeyEventArgs keyEvent)
        {
            Key realkey = keyEvent.Key == Key.System ? keyEvent.SystemKey : keyEvent.Key;
            string curEvent = string.Format("{0} {1}", realkey, keyEvent.IsDown);

            buttonStatus.IsEdit = true;
            if (k_event == null)
            {
                k_event = curEvent;
            }
            else
            {
                if (!k_event.Equals(curEvent))
                {
                    k_event = curEvent;
                }
                else
                {
                    return;
                }
            }

            if (macroInfos.Count >= 50)
            {
                MessageBoxDemo.Components.MessageBoxHelper.Info(Utility.LanguageString("macro_record_tips4"), Utility.LanguageString("tips"), callback =>
                {
                }, MessageBoxDemo.Components.MessageBoxWindow.ButtonType.OK);
                return;
            }

            MacroInfo info = new MacroInfo();
            // DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds, and the gap to
            // previous is therefore in ms.
            info.id = DateTime.Now.Ticks / 10000;
            info.key = realkey.ToString(); 
            // Digit keys are named "D0" to "D9", so "D5" becomes "5", while longer names such as
            // "Down" keep their D. NumPad keys lose their prefix, so "NumPad5" also becomes "5",
            // but key_message still tells the two apart.
            if (info.key.Length == 2 && info.key.StartsWith("D"))
            {
                info.key = info.key.Replace("D", "");
            }
            info.key = info.key.Replace("NumPad", "");
            // key_message is the Win32 virtual-key code as a decimal string.
            info.key_message = KeyInterop.VirtualKeyFromKey(realkey).ToString();
            info.flag = keyEvent.IsDown ? "↓" : "↑";

            if (previous == 0)
            {
                info.interval_orginal = "0ms";
            }
            else
            {
                // The recorded delay is the gap to the previous event, e.g. ids 1500 and 1620 give
                // "120ms". previous is reset to 0 when recording is toggled or insert mode
                // starts, so the first step after that gets "0ms".
                info.interval_orginal = string.Format("{0}ms", info.id - previous);
            }

            // interval_orginal always keeps the recorded gap, so switching back to normal mode
            // restores it even when fixed or zero was checked during recording.
            if (radio_normal.IsChecked.Value)
            {
                info.interval = info.interval_orginal;
            }
            else
            {
                if (radio_lock.IsChecked.Value)
                {
                    
                    info.interval = text_lock.Text + "ms";
                }
                else
                {
                    info.interval = "0ms";
                }
            }
            previous = info.id;
            // Recorded steps get an empty device field.
            info.device = "";
            // Insert mode puts the step at insert_index and moves the index past it, so a run of
            // inserted keys stays in typing order.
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
        /// Loads the picked macro's stored records into a fresh macroInfos and restores its
        /// interval mode from status, where null counts as "0". The else branch runs when nothing
        /// was added, including the null call from DeleteSelectMacro. It clears the page only if
        /// selMacro is gone from JsonData.mouseMacro, so a plain deselection keeps the loaded
        /// steps.
        /// </summary>
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e != null && e.AddedItems.Count > 0)
            {
                string lastInterval = "";
                selMacro = new Macro();
                selMacro = (Macro)e.AddedItems[0];

                list_info.DataContext = null;
                buttonStatus.IsEdit = false;
                buttonStatus.enable22 = false;
                macroInfos = new ObservableCollection<MacroInfo>();

                for (int i = 0; i < selMacro.MacroInfos.Length; i++)
                {
                    string content = selMacro.MacroInfos[i];
                    string[] lists = content.Split(' ');
                    // A record with fewer than six fields or a non-numeric id stops loading at
                    // that point. Earlier steps stay in macroInfos, but list_info is left without
                    // a DataContext.
                    if (lists.Length < 6 || !long.TryParse(lists[0], out long id))
                    {
                        return;
                    }
                    MacroInfo info = new MacroInfo();
                    info.id = id;
                    info.interval = lists[1];
                    info.interval_orginal = lists[1];
                    info.device = lists[2];
                    info.flag = lists[3];
                    info.key = lists[4];
                    info.key_message = lists[5];
                    macroInfos.Add(info);
                    // In fixed mode all steps share the interval, so the last one fills text_lock,
                    // e.g. "50ms" gives "50".
                    lastInterval = info.interval;
                }
                buttonStatus.enable21 = true;
                if (selMacro.status == null)
                {
                    selMacro.status = "0";
                }
                curStatus = selMacro.status;
                switch (curStatus)
                {
                    case "1":
                        radio_lock.IsChecked = true;
                        text_lock.Text = lastInterval.Replace("ms", "");
                        break;
                    case "2":
                        radio_zero.IsChecked = true;
                        // The other modes reset text_lock to the default of 50.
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
                Macro existing = null;
                if (selMacro != null)
                {
                    existing = JsonData.mouseMacro.FirstOrDefault(m => m.id.Equals(selMacro.id));
                }
                if (existing == null)
                {
                    selMacro = null;
                    list_info.DataContext = null;
                    buttonStatus.selInfo = null;
                    buttonStatus.nomacro_style();
                }
            }
        }

        /// <summary>
        /// Tracks the selected row: its interval without "ms" fills text_interval, and its index
        /// becomes insert_index. enable7 and enable22 are only switched on while neither recording
        /// nor inserting.
        /// </summary>
        private void list_info_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                buttonStatus.selInfo = (MacroInfo)e.AddedItems[0];
                text_interval.Text = buttonStatus.selInfo.interval.Replace("ms","");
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
        /// -1 after load, save or clear; 1 while recording; 2 while inserting; 3 after either is
        /// stopped. Only 1 and 2 make the page capture keys.
        /// </summary>
        int record_mode = -1;
        /// <summary>
        /// While recording, keeps the newest row selected and scrolled into view. While inserting,
        /// keeps insert_index selected, which after an insert is the row following the new step.
        /// When idle with an empty list, it turns off enable3 and enable4, checking for null
        /// because buttonStatus may not exist yet.
        /// </summary>
        private void list_info_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (record_mode == 1)
            {
                list_info.SelectedIndex = list_info.Items.Count - 1;
                list_info.ScrollIntoView(list_info.SelectedItem);
            } else if (record_mode == 2)
            {
                list_info.SelectedIndex = insert_index;
                list_info.ScrollIntoView(list_info.SelectedItem);
            } else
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
        /// While recording or inserting, every key down goes to ScanerHook_KeborderEvent and is
        /// marked handled, so controls inside the page do not receive it.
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
        /// Key releases are handled the same way and become "↑" rows.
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
        /// Typed text that does not parse as a short is dropped, so single characters other than
        /// digits never reach text_interval.
        /// </summary>
        private void text_interval_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            short temp;
            if (!short.TryParse(e.Text, out temp))
                e.Handled = true;
        }

        private void text_interval_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Back, Delete and the two key ranges below pass. The first range is the one
            // text_button_PreviewKeyDown turns into digits by subtracting Key.D0. Every other key,
            // including Tab and the arrows, is blocked.
            int keyValue = (int)e.Key;
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                e.Handled = false;
            }
            else if ((keyValue >= (int)Key.D0 && keyValue <= (int)Key.D9) || (keyValue >= (int)Key.NumPad0 && keyValue <= (int)Key.NumPad9))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Switches the editor between the mouse drop-down and the key box. Choosing the mouse
        /// entry first copies the English name of the current cb_button label into text_button,
        /// then selects the first button. Choosing keyboard leaves text_button as it is until a key
        /// is pressed.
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
                } else
                {
                    cb_button.Visibility = Visibility.Collapsed;
                    text_button.Visibility = Visibility.Visible;
                    
                }
            }
        }

        /// <summary>
        /// Puts the English name of the chosen label into text_button, where FindKeyPair later
        /// looks it up in dictMouseButtonValue.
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
        /// Each entry holds a key name and its shown label separated by one space, and
        /// text_button_PreviewKeyDown keeps only entries that split into exactly two parts. Some
        /// labels repeat, e.g. OemMinus and Subtract both show "-", and only key_message tells them
        /// apart.
        /// </summary>
        string[] escapes =
        {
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
        /// The eight modifier keys, which text_button_PreviewKeyDown shows by their full key name.
        /// </summary>
        Key[] systemKeys = { Key.LeftAlt, Key.RightAlt, Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift, Key.LWin, Key.RWin };
        /// <summary>
        /// Modifiers held while a key is chosen in text_button, with at most one entry per kind
        /// regardless of side.
        /// </summary>
        List<Key> listSystemKey;
        /// <summary>
        /// Lets the user pick a step's new key by pressing it. Modifiers show their full name, e.g.
        /// "LeftCtrl", and are not marked handled. Other keys show an escapes label, a digit for D0
        /// to D9, or their name without "NumPad", and are marked handled so nothing is typed. In
        /// both cases newKeyMessage gets the virtual-key code of the pressed key for FindKeyPair.
        /// </summary>
        private void text_button_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (string ev in escapes)
                {
                    string[] vals = ev.Split(' ');
                    if (vals.Length == 2)
                    {
                        dic_escapes.Add(vals[0], vals[1]);
                    }
                }
            }
            Key k = e.Key == Key.System ? e.SystemKey : e.Key;
            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>();
            }
            if (systemKeys.Contains(k))
            {
                if (e.IsDown)
                {
                    bool contains = false;
                    foreach (Key item in listSystemKey)
                    {
                        // Compares the last three letters of the names, so left and right versions
                        // count as one: "LeftCtrl" and "RightCtrl" both give "trl", and "LWin"
                        // gives "win".
                        string newName = k.ToString().ToLower().Substring(k.ToString().Length - 3, 3);
                        if (item.ToString().ToLower().Contains(newName))
                        {
                            contains = true;
                            break;
                        }
                    }
                    if (!contains)
                    {
                        listSystemKey.Add(k);
                    }

                } else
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
                TextBox tb = (TextBox)sender;
                int keyValue = (int)k;
                string newVal = "";

                if (dic_escapes.ContainsKey(k.ToString()))
                {
                    newVal = dic_escapes[k.ToString()];
                } else
                {
                    // keyValue - Key.D0 turns this range into its digit, e.g. Key.D5 gives "5".
                    if (keyValue >= (int)Key.D0 && keyValue <= (int)Key.D9)
                    {
                        newVal = (keyValue - (int)Key.D0).ToString();
                    }
                    else
                    {
                        newVal = k.ToString();
                    }
                    newVal = newVal.Replace("NumPad", "");
                }

                tb.Text = newVal;
                newKeyMessage = KeyInterop.VirtualKeyFromKey(k).ToString();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Renames the selected step and its partner to the key in text_button. Mouse keys get
        /// their code from dictMouseButtonValue, the full code for a press and the first two
        /// characters plus "0000" for a release. Keyboard keys get newKeyMessage. The selected row
        /// is found by id, so the first row with that id is used.
        /// </summary>
        private void FindKeyPair()
        {
            MacroInfo curInfo = new MacroInfo();
            Console.WriteLine(buttonStatus.selInfo.key);
            int index = -1;
            string actType = "";
            for (int i = 0; i < macroInfos.Count; i++)
            {
                MacroInfo info = macroInfos[i];
                if (info.id == buttonStatus.selInfo.id)
                {
                    index = i;
                    actType = info.flag;
                    break;
                }
            }
            // A release searches backward for the nearest press of the old key, and a press
            // searches forward for its release. For rows A↓, B↓, A↑ with the third selected, the
            // search starts at the second row, skips B and changes the first row.
            if (actType == "↑")
            {
                for (int i = index - 1; i >= 0; i--)
                {
                    curInfo = macroInfos[i];
                    if (curInfo.key == buttonStatus.selInfo.key && curInfo.flag != actType)
                    {
                        macroInfos[i].key = text_button.Text;
                        if (cb_button.Visibility == Visibility.Visible)
                        {
                            macroInfos[i].key_message = dictMouseButtonValue[text_button.Text];
                        } else
                        {
                            macroInfos[i].key_message = newKeyMessage;
                        }
                        break;
                    }
                }
            } else
            {
                for (int i = index + 1; i < macroInfos.Count; i++)
                {
                    curInfo = macroInfos[i];
                    if (curInfo.key == buttonStatus.selInfo.key && curInfo.flag != actType)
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
            // Only the text before the first space becomes the key name.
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
        /// Applies the interval mode named by the clicked radio button's Tag to every row and
        /// unchecks the other two buttons. "0" restores each interval_orginal, "1" uses text_lock
        /// (50 when it is empty), and "2" uses 0ms. The mode is compared with the saved one only
        /// when rows exist.
        /// </summary>
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton radioBtn = (RadioButton)sender;

            switch (radioBtn.Tag as string)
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
            }

            if (macroInfos.Count != 0)
            {
                MarkStatus(radioBtn.Tag.ToString());
            }
        }

        /// <summary>
        /// Records the chosen mode in curStatus and sets enable6 when it differs from the saved
        /// status. For example, a macro saved with "0" and switched to "2" sets it, and switching
        /// back clears it. Does nothing without a selected macro.
        /// </summary>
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
        /// Removes spaces, then in fixed mode gives every row the new interval, e.g. "80" makes all
        /// rows "80ms", and sets enable6 when rows exist. Without macroInfos, or outside fixed
        /// mode, only the space removal happens.
        /// </summary>
        private void text_lock_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            tb.Text = tb.Text.Replace(" ", "");
            if (macroInfos == null || !radio_lock.IsChecked.Value)
            {
                return;
            }

            foreach (MacroInfo info in macroInfos)
            {
                info.interval = tb.Text + "ms";
            }

            if (macroInfos.Count != 0)
            {
                buttonStatus.enable6 = true;
            }
        }

        /// <summary>
        /// If no installed input language has that culture name, the current input language stays
        /// unchanged.
        /// </summary>
        static void SwitchToLanguageMode(string cultureType)
        {
            //获取当前InputLanguageCollection(已安装输入语言集合)对象;  
            System.Windows.Forms.InputLanguageCollection ilCollection = System.Windows.Forms.InputLanguage.InstalledInputLanguages;
            //逐项检测其CultureInfo对象的名称是否为cultureType;  
            if (ilCollection.Cast<System.Windows.Forms.InputLanguage>().Any(i => i.Culture.Name == cultureType))
            {
                //获取已存在的CultureInfo对象  
                System.Globalization.CultureInfo ciTemp = System.Globalization.CultureInfo.GetCultureInfo(cultureType);
                //根据CultureInfo对象，创建指定输入语言对象  
                System.Windows.Forms.InputLanguage ilTemp = System.Windows.Forms.InputLanguage.FromCulture(ciTemp);
                //切换到该输入语言  
                System.Windows.Forms.InputLanguage.CurrentInputLanguage = ilTemp;
            }
        }//方法定义结束  
        /// <summary>
        /// Showing the page reselects the macro and creates a new buttonStatus only when no macro
        /// is selected. It then binds list_box to JsonData.mouseMacro and the page to buttonStatus.
        /// Hiding the page drops the selection and step list, closes both panels and stops any
        /// recording or insert.
        /// </summary>
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                InitUI();
                if (selMacro == null)
                {
                    buttonStatus = new MacroButtonStatus();
                    buttonStatus.nomacro_style();
                } else
                {
                    buttonStatus.check_selmacro(macroInfos, true);
                }
                list_box.DataContext = JsonData.mouseMacro;
                this.DataContext = buttonStatus;
            }
            else
            {
                selMacro = null;
                macroInfos = null;
                // With selMacro already null, the resulting list_box_SelectionChanged finds no
                // existing macro and resets list_info and buttonStatus.
                list_box.SelectedIndex = -1;
                Grid_Rename.Visibility = Visibility.Collapsed;
                Grid_Edit.Visibility = Visibility.Hidden;
                // A recording or insert still running is stopped by replaying a click on its
                // button; Button_Click reads only the sender.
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
    }
}
