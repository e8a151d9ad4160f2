/*
 * Builds the button-mapping page's controls in code, wires their events, and turns choices in the
 * popup into KeySet calls for the button in button_select. A custom combination comes from shared
 * state: listSystemKey holds the modifiers, selKey the main key and text_custom its label, and
 * dic_escapes gives each modifier's display text. The key handler, the modifier boxes and
 * MatchCustomKey all read and rewrite this state. Macro and preset handlers build fixed-format
 * codes from button_select.Tag, and the repeat controls resend the current macro while
 * curMacroTitle is set. InitializeComponent must run before any handler.
 */
using L8Driver;
using L8Max;
using DrateMex3950.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DrateMex3950
{
    public partial class PageButton : Page
    {
        //页面控件，由InitializeComponent创建
        private bool _contentLoaded;
        /// <summary>
        /// Holds the six buttons added by AddMouseButton, each followed by its image, in tag order
        /// 1, 2, 3, 8, 6, 7.
        /// </summary>
        private Canvas Canvas_MouseButtons;
        private Canvas Canvas_Profiles;
        /// <summary>
        /// Tags 6, 7 and 8 go with the titles for key 5, key 4 and the DPI key, so tag numbers do
        /// not follow the title names.
        /// </summary>
        private Image key1, key2, key3, key6, key7, key8;
        private TextBlock btn_left_title, btn_right_title, btn_wheel_click_title, btn_dpi_key_title, btn_key_5_title, btn_key_4_title;
        private CheckBox Check_Interchange;
        /// <summary>
        /// Profile list bound to the DataContext itself, showing each item's title, whose last
        /// character becomes the module number on selection.
        /// </summary>
        private ListBox list_record;
        private StackPanel tabview;
        /// <summary>
        /// Popup tabs are tagged 0 to 3 (hotkey, macro, launch, preset text), plus a tab tagged 666
        /// with a close mark as header.
        /// </summary>
        private TabControl Tab_Default;
        private TabItem Tab_Macro;
        private ListBox list_box;
        /// <summary>
        /// Must exist before CreateSystemKeyCheckBox runs, because that helper adds each box into
        /// this panel.
        /// </summary>
        private StackPanel custom;
        private CheckBox Check_Ctrl, Check_Alt, Check_Shift, Check_Win;
        private TextBox text_custom;
        private HandyControl.Controls.ComboBox combo_Macros;
        private Label lblUnable;
        /// <summary>
        /// Repeat modes tagged 0 to 3, sent as repeat value 0, 10001, 10002 or the loop count.
        /// </summary>
        private RadioButton radio_default, radio_press, radio_release, radio_count;
        /// <summary>
        /// Five characters at most, digits only by PreviewTextInput, and clamped to 1..10000 on
        /// each change.
        /// </summary>
        private TextBox text_count;
        private RadioButton radio_cmd, radio_url;
        private HandyControl.Controls.TextBox text_exe;
        private Button button_exe;
        private HandyControl.Controls.TextBox text_url;
        private HandyControl.Controls.ComboBox combo_Preset;

        /// <summary>
        /// 构建页面布局并关联事件
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;

            Loaded += Page_Loaded;
            IsVisibleChanged += Page_IsVisibleChanged;

            Grid root = new Grid();

            //鼠标按键区域
            Canvas_MouseButtons = new Canvas();
            btn_left_title = new TextBlock();
            key1 = new Image();
            AddMouseButton("1", btn_left_title, key1);
            btn_right_title = new TextBlock();
            key2 = new Image();
            AddMouseButton("2", btn_right_title, key2);
            btn_wheel_click_title = new TextBlock();
            key3 = new Image();
            AddMouseButton("3", btn_wheel_click_title, key3);
            btn_dpi_key_title = new TextBlock();
            key8 = new Image();
            AddMouseButton("8", btn_dpi_key_title, key8);
            btn_key_5_title = new TextBlock();
            key6 = new Image();
            AddMouseButton("6", btn_key_5_title, key6);
            btn_key_4_title = new TextBlock();
            key7 = new Image();
            AddMouseButton("7", btn_key_4_title, key7);
            root.Children.Add(Canvas_MouseButtons);

            //配置文件区域
            Canvas_Profiles = new Canvas();
            Check_Interchange = new CheckBox();
            Check_Interchange.SetResourceReference(ContentControl.ContentProperty, "keyMapping_exchange_left_right");
            Canvas.SetLeft(Check_Interchange, 300);
            Check_Interchange.Click += CheckBoxChange_Click;
            Canvas_Profiles.Children.Add(Check_Interchange);
            list_record = new ListBox();
            Canvas.SetLeft(list_record, 300);
            Canvas.SetTop(list_record, 30);
            list_record.DisplayMemberPath = "title";
            list_record.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding());
            list_record.SelectionChanged += list_record_SelectionChanged;
            Canvas_Profiles.Children.Add(list_record);
            root.Children.Add(Canvas_Profiles);

            //按键设置弹窗
            tabview = new StackPanel();
            tabview.Visibility = Visibility.Collapsed;
            tabview.MouseUp += Page_MouseUp;

            Tab_Default = new TabControl();
            Tab_Default.MouseUp += TabControl_MouseUp;

            //默认与自定义按键
            StackPanel panelDefault = new StackPanel();
            list_box = new ListBox();
            list_box.DisplayMemberPath = "name";
            list_box.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding());
            list_box.SelectionChanged += list_box_SelectionChanged;
            panelDefault.Children.Add(list_box);

            custom = new StackPanel();
            custom.Visibility = Visibility.Collapsed;
            Check_Ctrl = CreateSystemKeyCheckBox("1", "Ctrl");
            Check_Alt = CreateSystemKeyCheckBox("2", "Alt");
            Check_Shift = CreateSystemKeyCheckBox("3", "Shift");
            Check_Win = CreateSystemKeyCheckBox("4", "Win");
            text_custom = new TextBox();
            text_custom.PreviewKeyDown += TextBox_PreviewKeyDown;
            text_custom.PreviewKeyUp += TextBox_PreviewKeyDown;
            custom.Children.Add(text_custom);
            panelDefault.Children.Add(custom);
            TabItem tabKey = new TabItem { Tag = "0", Content = panelDefault };
            tabKey.SetResourceReference(HeaderedContentControl.HeaderProperty, "keyMapping_title_hotkey");
            Tab_Default.Items.Add(tabKey);

            //宏设置
            StackPanel panelMacro = new StackPanel();
            combo_Macros = new HandyControl.Controls.ComboBox();
            combo_Macros.SelectionChanged += combo_Macros_SelectionChanged;
            panelMacro.Children.Add(combo_Macros);
            lblUnable = new Label();
            lblUnable.Visibility = Visibility.Collapsed;
            panelMacro.Children.Add(lblUnable);
            Label labelMacro = new Label();
            labelMacro.Tag = "1";
            labelMacro.SetResourceReference(ContentControl.ContentProperty, "menu_macro");
            labelMacro.MouseDown += Label_MouseDown;
            panelMacro.Children.Add(labelMacro);
            radio_default = CreateRepeatRadioButton("0");
            radio_default.SetResourceReference(ContentControl.ContentProperty, "keyMapping_marco_execute_default");
            panelMacro.Children.Add(radio_default);
            radio_press = CreateRepeatRadioButton("1");
            radio_press.SetResourceReference(ContentControl.ContentProperty, "keyMapping_marco_execute_down");
            panelMacro.Children.Add(radio_press);
            radio_release = CreateRepeatRadioButton("2");
            radio_release.SetResourceReference(ContentControl.ContentProperty, "keyMapping_marco_execute_up");
            panelMacro.Children.Add(radio_release);
            radio_count = CreateRepeatRadioButton("3");
            radio_count.SetResourceReference(ContentControl.ContentProperty, "keyMapping_marco_loop");
            panelMacro.Children.Add(radio_count);
            text_count = new TextBox { MaxLength = 5 };
            text_count.TextChanged += text_count_TextChanged;
            text_count.PreviewTextInput += text_count_PreviewTextInput;
            panelMacro.Children.Add(text_count);
            Tab_Macro = new TabItem { Tag = "1", Content = panelMacro };
            Tab_Macro.SetResourceReference(HeaderedContentControl.HeaderProperty, "keyMapping_title_marco");
            Tab_Default.Items.Add(Tab_Macro);

            //程序与网址
            StackPanel panelLaunch = new StackPanel();
            radio_cmd = new RadioButton();
            // RadioButton_Checked tells the two apart by this text.
            radio_cmd.SetResourceReference(ContentControl.ContentProperty, "button_run_program");
            radio_cmd.Checked += RadioButton_Checked;
            panelLaunch.Children.Add(radio_cmd);
            radio_url = new RadioButton();
            radio_url.SetResourceReference(ContentControl.ContentProperty, "button_open_url");
            radio_url.Checked += RadioButton_Checked;
            panelLaunch.Children.Add(radio_url);
            text_exe = new HandyControl.Controls.TextBox();
            panelLaunch.Children.Add(text_exe);
            button_exe = new Button();
            button_exe.Content = "...";
            button_exe.Click += Button_Click_1;
            panelLaunch.Children.Add(button_exe);
            text_url = new HandyControl.Controls.TextBox();
            text_url.TextChanged += text_url_TextChanged;
            panelLaunch.Children.Add(text_url);
            TabItem tabLaunch = new TabItem { Tag = "2", Content = panelLaunch };
            tabLaunch.SetResourceReference(HeaderedContentControl.HeaderProperty, "keyMapping_marco_exe");
            Tab_Default.Items.Add(tabLaunch);

            //预设文字
            StackPanel panelPreset = new StackPanel();
            combo_Preset = new HandyControl.Controls.ComboBox();
            combo_Preset.SelectionChanged += combo_Preset_SelectionChanged;
            panelPreset.Children.Add(combo_Preset);
            Label labelPreset = new Label();
            labelPreset.Tag = "2";
            labelPreset.SetResourceReference(ContentControl.ContentProperty, "menu_preset_text");
            labelPreset.MouseDown += Label_MouseDown;
            panelPreset.Children.Add(labelPreset);
            TabItem tabPreset = new TabItem { Tag = "3", Content = panelPreset };
            tabPreset.SetResourceReference(HeaderedContentControl.HeaderProperty, "keyMapping_title_text");
            Tab_Default.Items.Add(tabPreset);

            //关闭
            Tab_Default.Items.Add(new TabItem { Tag = "666", Header = "×" });

            tabview.Children.Add(Tab_Default);

            Image imageClose = new Image();
            imageClose.MouseDown += Img_MouseDown;
            tabview.Children.Add(imageClose);

            root.Children.Add(tabview);

            Content = root;
        }

        //添加鼠标按键，按键文字作为按钮内容
        private void AddMouseButton(string tag, TextBlock title, Image image)
        {
            Button button = new Button();
            button.Tag = tag;
            // MatchCustomKey casts button_select.Content to TextBlock, which holds for buttons
            // built here.
            button.Content = title;
            // The offset uses the child count and each call adds two children, so the six buttons
            // land at 0, 40, 80, 120, 160 and 200.
            Canvas.SetTop(button, Canvas_MouseButtons.Children.Count * 20);
            button.Click += Button_Click;
            button.MouseEnter += Button_MouseEnter;
            button.MouseLeave += Button_MouseLeave;
            Canvas_MouseButtons.Children.Add(button);
            Canvas_MouseButtons.Children.Add(image);
        }

        //创建自定义系统按键多选框
        private CheckBox CreateSystemKeyCheckBox(string tag, string title)
        {
            CheckBox checkBox = new CheckBox();
            checkBox.Tag = tag;
            checkBox.Content = title;
            checkBox.Click += Checkbox_Click;
            // When the user ticks a box, Checked is raised before Click, so the limit check runs
            // first and may clear the box before Checkbox_Click reads IsChecked.
            checkBox.Checked += Checkbox_SystemKey_Checked;
            // The tags 1 to 4 serve Checkbox_Click as a one-based index into checkKeys.
            custom.Children.Add(checkBox);
            return checkBox;
        }

        //创建宏重复方式单选框
        private RadioButton CreateRepeatRadioButton(string tag)
        {
            RadioButton radioButton = new RadioButton();
            radioButton.Tag = tag;
            // No GroupName is set; radio_Checked clears the other three itself and sends the new
            // repeat value.
            radioButton.Checked += radio_Checked;
            return radioButton;
        }

        #region 按键替换与绑定

        //============================================================Start
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The table is built once: each escapes entry is split on spaces and kept only with
            // exactly two words, and a repeated first word would make Dictionary.Add throw.
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (var item in escapes)
                {
                    var parts = item.Split(' ');
                    if (parts.Length == 2)
                    {
                        dic_escapes.Add(parts[0], parts[1]);
                    }
                }
            }

            //获取所有系统按键
            var key = e.Key == Key.System ? e.SystemKey : e.Key;

            //系统集合为空则初始化
            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>();
            }

            //判断是否长按系统按键，若是，则过滤
            if (systemKeys.Contains(key))
            {
                //按键按下，若集合中不存在该按键，则添加进系统集合
                if (e.IsDown)
                {
                    //若有相同键（按键ctrl时，实际有左右两个ctrl键值）
                    bool isexit = false;
                    // This runs on every key-down while a modifier is held, so auto-repeat adds
                    // nothing new.
                    foreach (var item in listSystemKey)
                    {
                        // Sides are matched by the last three letters: LeftCtrl and RightCtrl both
                        // end in trl, LeftShift and RightShift in ift, LWin and RWin in win, so
                        // holding both sides stores only the first.
                        var suffix = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
                        if (item.ToString().ToLower().Contains(suffix))
                        {
                            isexit = true;
                            break;
                        }
                    }

                    if (isexit == false)
                    {
                        listSystemKey.Add(key);
                    }
                }
                else//按键弹起，若集合中存在该按键，则移除系统集合
                {
                    // Release removes only the exact key, unlike the suffix match used on press.
                    if (listSystemKey.Contains(key))
                    {
                        listSystemKey.Remove(key);
                    }
                }

                if (e.IsDown && (key == Key.LWin || key == Key.RWin))
                {
                    // A pressed Win key sends the group at once with no main key, so a combination
                    // made only of modifiers is applied. Its release sends nothing and keeps it.
                    SendKeyGroup(Key.None);
                }
            }
            //当按下其他键时，作为有效按键，增加到自定义集合中，并设置静态按键的选中状态
            else
            {
                //替换自定义快捷键显示文字
                TextBox text = (TextBox)sender;
                // Without an escape entry, digit-row keys show their number, e.g. Key.D7 minus
                // Key.D0 gives 7, NumPad7 becomes 7 once NumPad is stripped, and other keys show
                // their enum name.
                var keyValue = (int)key;
                string title_key = string.Empty;
                // Escape text is used as it stands, without the NumPad stripping.
                if (dic_escapes.ContainsKey(key.ToString()))
                {
                    title_key = dic_escapes[key.ToString()];
                }
                else
                {
                    if (keyValue >= (int)Key.D0 && keyValue <= (int)Key.D9)
                    {
                        title_key = $"{keyValue - (int)Key.D0}";
                    }
                    else
                    {
                        title_key = key.ToString();
                    }

                    title_key = title_key.Replace("NumPad", "");
                }

                //如果选择了系统按键，则同步系统按键的选中状态
                if (listSystemKey.Count > 0)
                {
                    //设置选中右击菜单checkBox
                    CheckSelectedSystemKey();
                }

                // SendKeyGroup reads text_custom.Text, so the label must be set before the call.
                text.Text = title_key;
                selKey = key;
                SendKeyGroup(key);
            }

            // Handling both events keeps the text box from typing the key itself; because key-up
            // reaches this handler too, a main key is applied on press and again on release with
            // the same values.
            e.Handled = true;
        }

        /// <summary>
        /// 最新，右击菜单自定义系统键，多选按键
        /// 同时过滤已选择多于三个选项的多选框
        /// </summary>
        private void Checkbox_Click(object sender, RoutedEventArgs e)
        {
            //存储选择的系统键
            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>();
            }

            //最新自定义替换转义字符
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (var item in escapes)
                {
                    var parts = item.Split(' ');
                    if (parts.Length == 2)
                    {
                        dic_escapes.Add(parts[0], parts[1]);
                    }
                }
            }

            //关联自定义系统按键弹窗值
            CheckBox checkBox = (CheckBox)sender;
            // At three keys a new tick returns at once, leaving listSystemKey, checkedCount and
            // the sent key as they were.
            if (checkBox.IsChecked.Value)
            {
                if (listSystemKey.Count < 3)
                {
                    // The tag picks the key, e.g. Tag 3 gives checkKeys[2].
                    listSystemKey.Add(checkKeys[int.Parse(checkBox.Tag.ToString()) - 1]);
                }
                else
                {
                    return;
                }
            }
            else
            {
                Key key = checkKeys[int.Parse(checkBox.Tag.ToString()) - 1];

                List<Key> tempList = new List<Key>();
                foreach (var item in listSystemKey)
                {
                    // Unticking drops every entry sharing the last three letters, so both sides
                    // go, e.g. unticking Ctrl removes LeftCtrl and RightCtrl.
                    var suffix = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
                    if (!item.ToString().ToLower().Contains(suffix))
                    {
                        tempList.Add(item);
                    }
                }

                listSystemKey = tempList;
            }

            //重新计算已选数量
            checkedCount = listSystemKey.Count;

            // Resends with the current main key, which is Key.None until one is typed or read back
            // by MatchCustomKey.
            SendKeyGroup(selKey);
        }

        //勾选系统键checkbox事件
        private void Checkbox_SystemKey_Checked(object sender, RoutedEventArgs e)
        {
            //校验系统按键已选个数
            if (listSystemKey == null)
            {
                checkedCount = 0;
                listSystemKey = new List<Key>();
            }

            //系统按键选择>=3，则取消当前checkbox的勾选
            if (checkedCount >= 3)
            {
                // Undoing the tick makes the following Click see the box unchecked and take its
                // removal branch.
                CheckBox checkBox = (CheckBox)sender;
                checkBox.IsChecked = false;
                e.Handled = true;
            }
        }

        //校验已选中的自定义系统按键
        private void CheckSelectedSystemKey()
        {
            string text = "";

            //初始化清空监听系统按键的选中状态，防止多选
            checkedCount = 0;

            //若用户多次选择了多于系统键个数的按键，这里则只取前三个
            List<Key> _list = listSystemKey;
            // Held keys are not capped while typing, so here only the first three are kept in
            // order, e.g. LeftCtrl, LeftShift, LeftAlt, LWin keeps the first three.
            if (_list.Count > 3)
            {
                listSystemKey = new List<Key>();
                for (int i = 0; i < 3; i++)
                {
                    var _key = _list[i];
                    listSystemKey.Add(_key);
                }
                _list = listSystemKey;
            }

            // All boxes are cleared and checkedCount reset, then each tick raises checkedCount
            // afterwards, so the limit in Checkbox_SystemKey_Checked never trips here.
            InitCustomKeyGroup();

            //根据已选中的系统按键，设置对应checkBox的选中状态
            foreach (var item in _list)
            {
                // Each kept key needs a dic_escapes entry or the lookup throws; the box is chosen
                // by the escape text containing ctrl, shift, alt or win, tested in that order.
                text += $"{dic_escapes[item.ToString()]}+";
                if (dic_escapes[item.ToString()].ToLower().Contains("ctrl"))
                {
                    Check_Ctrl.IsChecked = true;
                    checkedCount++;
                }
                else if (dic_escapes[item.ToString()].ToLower().Contains("shift"))
                {
                    Check_Shift.IsChecked = true;
                    checkedCount++;
                }
                else if (dic_escapes[item.ToString()].ToLower().Contains("alt"))
                {
                    Check_Alt.IsChecked = true;
                    checkedCount++;
                }
                else if (dic_escapes[item.ToString()].ToLower().Contains("win"))
                {
                    Check_Win.IsChecked = true;
                    checkedCount++;
                }
            }
        }

        //自定义键码，修改确定并返回感应区
        private void SendKeyGroup(Key curKey)
        {
            string text = "";
            foreach (var item in listSystemKey)
            {
                // Each modifier's escape text plus '+' comes first, then the typed label, and
                // trailing '+' is trimmed: with escapes Ctrl and Shift and A typed this gives
                // Ctrl+Shift+A, and a Win-only group with empty text gives Win.
                text += $"{dic_escapes[item.ToString()]}+";
            }

            // The HID code takes the virtual key of curKey and eight modifier flags with left and
            // right kept apart, so a RightCtrl entry sets only the right-control flag.
            KeySet((text + text_custom.Text).TrimEnd('+'), HidMouseList.GetHidCode(KeyInterop.VirtualKeyFromKey(curKey), false, listSystemKey.Contains(Key.LeftCtrl), listSystemKey.Contains(Key.LeftShift), listSystemKey.Contains(Key.LeftAlt), listSystemKey.Contains(Key.LWin), listSystemKey.Contains(Key.RightCtrl), listSystemKey.Contains(Key.RightShift), listSystemKey.Contains(Key.RightAlt), listSystemKey.Contains(Key.RWin)), "", "", "", "", "");
        }

        //初始化系统按键选择
        private void InitCustomKeyGroup()
        {
            // Clearing a box raises Unchecked, not Checked or Click, so listSystemKey is not
            // changed here.
            checkedCount = 0;
            Check_Ctrl.IsChecked = false;
            Check_Shift.IsChecked = false;
            Check_Win.IsChecked = false;
            Check_Alt.IsChecked = false;
        }

        //按键点击弹窗中，反显主界面已选按键的值
        private void MatchCustomKey()
        {
            // Starts empty so the popup shows only what the selected button's label holds.
            listSystemKey = new List<Key>();

            InitCustomKeyGroup();
            text_custom.Text = "";
            selKey = Key.None;

            //读取主界面的按键值
            string button_text = ((TextBlock)button_select.Content).Text;
            // Splits the label on '+', e.g. Ctrl+Shift+A gives Ctrl, Shift and A; modifier names
            // match after trimming and lower-casing, in any order.
            var list = button_text.Split('+');

            for (int i = 0; i < list.Length; i++)
            {
                string text = list[i];
                switch (text.Trim().ToLower())
                {
                    case "win":
                        Check_Win.IsChecked = true;
                        // The checkKeys order is Ctrl, Alt, Shift, Win, which matches the Check_Interchange
                        // tags 1 to 4.
                        listSystemKey.Add(checkKeys[3]);
                        break;
                    case "ctrl":
                        Check_Ctrl.IsChecked = true;
                        listSystemKey.Add(checkKeys[0]);
                        break;
                    case "alt":
                        Check_Alt.IsChecked = true;
                        listSystemKey.Add(checkKeys[1]);
                        break;
                    case "shift":
                        Check_Shift.IsChecked = true;
                        listSystemKey.Add(checkKeys[2]);
                        break;
                    default:
                        // Chinese parts and parts equal to a listPredefine entry are skipped; any
                        // other part overwrites text_custom, so with several the last one wins.
                        if (!Utility.isChinese(text) && !listPredefine.Contains(text))
                        {
                            text_custom.Text = text;
                            // A single-character key is converted back to selKey and a longer
                            // name such as "F5" is parsed as a Key name. A failed conversion leaves
                            // Key.None.
                            if (text_custom.Text.Length == 1)
                            {
                                try
                                {
                                    KeyConverter keyConverter = new KeyConverter();
                                    selKey = (Key)keyConverter.ConvertFromString(text);
                                }
                                catch (Exception)
                                {
                                    selKey = Key.None;
                                }
                            }
                            else
                            {
                                Enum.TryParse(text, out selKey);
                            }
                        }
                        break;
                }
            }
            // The boxes ticked from the label count toward the limit of three.
            checkedCount = listSystemKey.Count;
        }
        //============================================================End

        //
        //预设区域响应事件
        //
        private void list_record_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Only the first added item is used and only the title's final character is taken,
                // so a title ending in 12 gives module 2.
                RecordFiles item = e.AddedItems[0] as RecordFiles;
                Config.Configs.Module.module = item.title.Substring(item.title.Length - 1);
                Config.SaveModule();
                // Data is reloaded after the module is saved, Page_Loaded reruns with null
                // arguments to refresh the page, and then the MODULECHANGE notice is posted.
                JsonData.Init();
                Page_Loaded(null, null);
                CZNotification.Post("MODULECHANGE", true);
            }
        }

        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                PredefinedKey item = (PredefinedKey)e.AddedItems[0];
                //自定义按键
                if (item.name.Equals(Utility.LanguageString("button_custom")))
                {
                    custom.Visibility = Visibility.Visible;
                    MatchCustomKey();
                }
                //默认按键
                else if (item.name.Equals(Utility.LanguageString("button_default")))
                {
                    custom.Visibility = Visibility.Collapsed;
                    KeySet_Default();
                    RefreshButtonTitle();
                }
                else
                {
                    custom.Visibility = Visibility.Collapsed;

                    text_custom.Focus();
                    // Any other predefined entry is sent straight with its own name and code.
                    KeySet(item.name, item.code, "", "", "", "", "");
                }
            }
        }

        private void combo_Macros_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                curMacro = new Macro();
                curMacroTitle = e.AddedItems[0] as string;
                // The loop does not stop early, so the last macro with a matching title wins; with
                // no match curMacro stays a new Macro.
                foreach (var item in JsonData.mouseMacro)
                {
                    if (item.title == curMacroTitle)
                    {
                        curMacro = item;
                    }
                }

                // A macro with no steps shows the button_macro_tips4 message with its title but is
                // still assigned below.
                if(curMacro.MacroInfos.Length == 0)
                {
                    lblUnable.Content = string.Format(Application.Current.Resources[$"button_macro_tips4"] as string, curMacro.title);
                    lblUnable.Visibility = Visibility.Visible;
                }
                else
                {
                    lblUnable.Visibility = Visibility.Collapsed;
                }

                //同时设置重复属性
                string macroRepeat = "0";
                // The loop count is kept in 1..10000 by text_count_TextChanged, so it never equals
                // the press and release markers 10001 and 10002.
                if (radio_press.IsChecked.Value)
                {
                    macroRepeat = "10001";
                }
                else if (radio_release.IsChecked.Value)
                {
                    macroRepeat = "10002";
                }
                else if (radio_count.IsChecked.Value)
                {
                    macroRepeat = text_count.Text.Trim();
                }

                // Code is 10, the tag padded to two digits, then 77: Tag 3 gives 100377 and Tag 8
                // gives 100877.
                curMacroCode = $"10{button_select.Tag.ToString().PadLeft(2, '0')}77";
                KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", macroRepeat);
            }
        }

        private void combo_Preset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                PresetText presetText = new PresetText();
                string title = e.AddedItems[0] as string;
                foreach (var item in JsonData.mousePresetText)
                {
                    if (item.title == title)
                    {
                        presetText = item;
                    }
                }

                // Code is 062, the tag, then 00, e.g. Tag 6 gives 062600; the last matching preset
                // wins, and an unknown title sends an empty PresetText.
                KeySet(title, $"062{button_select.Tag}00", "", "", presetText.id, presetText.content, "");
            }
        }

        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            string macroRepeat = "0";

            RadioButton radioButton = (RadioButton)sender;

            radioButton.IsChecked = true;
            // Clearing the other three raises only Unchecked, so this handler does not run again
            // for them.
            switch (radioButton.Tag.ToString())
            {
                case "0":
                    radio_count.IsChecked = false;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    break;
                case "1":
                    radio_count.IsChecked = false;
                    radio_release.IsChecked = false;
                    radio_default.IsChecked = false;
                    macroRepeat = "10001";
                    break;
                case "2":
                    radio_count.IsChecked = false;
                    radio_default.IsChecked = false;
                    radio_press.IsChecked = false;
                    macroRepeat = "10002";
                    break;
                case "3":
                    radio_default.IsChecked = false;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    macroRepeat = text_count.Text.Trim();
                    break;
            }

            // With no macro chosen, or after tabviewClose, only the radios change and nothing is
            // sent.
            if (curMacroTitle == null)
            {
                return;
            }
            KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", macroRepeat);
        }

        private void text_count_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Ticking radio_count raises radio_Checked, which already sends the current text
            // before any clamping.
            radio_count.IsChecked = true;
            radio_default.IsChecked = false;
            radio_release.IsChecked = false;
            radio_press.IsChecked = false;

            // Out-of-range values are rewritten, e.g. 20000 becomes 10000 and 00000 becomes 1; the
            // rewrite re-enters this handler, so the clamped value is sent there and again below.
            // Empty text matches neither test and is sent as it is.
            if (int.TryParse(text_count.Text, out int result) && result >= 10001)
            {
                text_count.Text = "10000";
                text_count.CaretIndex = text_count.Text.Length;
            }
            else if (int.TryParse(text_count.Text, out result) && result <= 0)
            {
                text_count.Text = "1";
                text_count.CaretIndex = text_count.Text.Length;
            }

            if (curMacroTitle == null)
            {
                return;
            }
            KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", text_count.Text.Trim());
        }

        private void text_count_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any typed text that contains a non-digit, so letters and minus signs never
            // enter.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void Page_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A mouse-up that bubbles up to the popup panel closes it.
            tabviewClose();
        }
        private void Img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            tabviewClose();
        }

        void tabviewClose()
        {
            // Clears the selected button's highlight before the popup is hidden.
            ChangeButtonSelect(button_select, false);

            lblUnable.Visibility = Visibility.Collapsed;
            tabview.Visibility = Visibility.Collapsed;

            selKey = Key.None;
            // A null curMacroTitle stops radio_Checked and text_count_TextChanged from sending to
            // a button after the popup closes.
            curMacroTitle = null;
        }
        #endregion
    }
}
