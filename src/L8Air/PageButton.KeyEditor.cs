/*
 * Drives the key-assignment editor of a button page. Keystrokes in a text box and the modifier
 * check boxes build up listSystemKey, and SendKeyGroup turns that list plus the typed key into a
 * label and a HID code for KeySet. Predefined keys, macros and preset texts also end in KeySet,
 * each with its own code string and cycle value. Shared fields (dic_escapes, listSystemKey,
 * checkedCount, selKey, curMacro, curMacroTitle, curMacroCode) carry state between the handlers.
 * dic_escapes is filled lazily by TextBox_PreviewKeyDown or Checkbox_Click before either one calls
 * SendKeyGroup, and tabviewClose clears the selection state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using L8Air.Common;
using L8Driver;
using L8Max;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MessageBox = System.Windows.MessageBox;
using ProgressBar = System.Windows.Controls.ProgressBar;
using RadioButton = System.Windows.Controls.RadioButton;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
using Window = System.Windows.Window;

namespace L8Air
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        #region 文本、自定义键
        /// <summary>
        /// 对预定义、自定义、文本的处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Builds the name-to-label map once from escapes: each entry is split on a single
            // space, and entries that do not give exactly two parts are skipped.
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                for (int i = 0; i < escapes.Length; i++)
                {
                    string[] pair = escapes[i].Split(' ');
                    if (pair.Length == 2)
                    {
                        dic_escapes.Add(pair[0], pair[1]);
                    }
                }
            }
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey, so Alt
            // combinations are read as their actual key.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (listSystemKey == null)
            {
                listSystemKey = new List<System.Windows.Input.Key>();
            }
            // Keys in systemKeys only change the held-modifier list; every other key becomes the
            // main key shown in the text box.
            if (systemKeys.Contains(key))
            {
                if (e.IsDown)
                {
                    bool Isadd = false;
                    foreach (var item in listSystemKey) //根据按键添加到列表
                    {
                        // Compares the last three letters of the key names, e.g. LeftCtrl and
                        // RightCtrl both end in "trl" and LWin and RWin in "win", so only the
                        // first-pressed side of a modifier is kept.
                        string keySuffix = key.ToString().ToLower().Substring((key.ToString().Length - 3), 3);
                        //判断左右是否重复
                        if (item.ToString().ToLower().Contains(keySuffix))
                        {
                            Isadd = true;
                            break;
                        }
                    }
                    if (!Isadd)
                    {
                        listSystemKey.Add(key);
                    }
                }
                else
                {
                    // On release only that exact key is removed, so a modifier added by a check
                    // box stays until it is unticked.
                    if (listSystemKey.Contains(key))
                    {
                        listSystemKey.Remove(key);
                    }
                }
                //win 组合键 手动添加显示
                if (e.IsDown && (key == System.Windows.Input.Key.LWin || key == System.Windows.Input.Key.RWin)) //Win键
                {
                    // Win is pushed right away because it reaches no other path that updates the
                    // display. Its release sends nothing, so that binding stays.
                    SendKeyGroup(Key.None);
                }
            }
            else
            {
                // Main-key path: the label comes from dic_escapes if the key name is mapped, else
                // D0–D9 become digits (D7 gives 7 − 0 = "7"), else the enum name is used with
                // "NumPad" removed, so NumPad5 shows as "5".
                var target = (TextBox)sender;
                var keyValue = (int)key;
                string text = "";
                if (dic_escapes.ContainsKey(key.ToString()))
                {
                    text = dic_escapes[key.ToString()];
                }
                else
                {
                    if (keyValue >= (int)Key.D0 && keyValue <= (int)Key.D9)
                    {
                        text = (keyValue - (int)Key.D0).ToString();
                    }
                    else
                    {
                        text = key.ToString();
                    }
                    text = text.Replace("NumPad", "");
                }
                //存在修饰键-启用状态更改
                if (listSystemKey.Count > 0)
                {
                    CheckSelectedSystemKey();
                }
                target.Text = text;
                // selKey is remembered so that later check box clicks resend the combination with
                // this main key.
                selKey = key;
                SendKeyGroup(key);
            }

            // Marks the key as handled so it is not typed into the box; the text was already set
            // above.
            e.Handled = true;
        }

        /// <summary>
        /// Toggles a modifier from a check box, whose Tag is a 1-based index into checkKeys; the
        /// list is capped at three, and after each change the combination is resent with the
        /// current selKey.
        /// </summary>
        private void Checkbox_Click(object sender, RoutedEventArgs e)
        {
            if (listSystemKey == null)
            {
                listSystemKey = new List<System.Windows.Input.Key>();
            }
            // 预定义映射
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                for (int i = 0; i < escapes.Length; i++)
                {
                    string[] pair = escapes[i].Split(' ');
                    if (pair.Length == 2)
                    {
                        dic_escapes.Add(pair[0], pair[1]);
                    }
                }
            }
            var checkBoxControl = (CheckBox)sender;
            var isChecked = checkBoxControl.IsChecked.Value;
            if (isChecked)
            {
                // A fourth modifier is not added and nothing is sent.
                if (listSystemKey.Count < 3)
                {
                    listSystemKey.Add(checkKeys[int.Parse(checkBoxControl.Tag.ToString()) - 1]);
                }
                else
                {
                    return;
                }
            }
            else
            {
                //取消选中状态
                var uncheckedKey = checkKeys[int.Parse(checkBoxControl.Tag.ToString()) - 1];
                // Unticking keeps only entries whose name does not share the unticked key's last
                // three letters, so a Ctrl box also drops a RightCtrl that came from the keyboard.
                List<System.Windows.Input.Key> listCurrent = new List<System.Windows.Input.Key>();
                foreach (var item in listSystemKey)
                {
                    string keySuffix = uncheckedKey.ToString().ToLower().Substring((uncheckedKey.ToString().Length - 3), 3);
                    //判断左右是否重复
                    if (!item.ToString().ToLower().Contains(keySuffix))
                    {
                        listCurrent.Add(item);
                    }
                }
                listSystemKey = listCurrent;
            }
            // Keeps the counter in step with the list so Checkbox_SystemKey_Checked can enforce
            // the limit.
            checkedCount = listSystemKey.Count;
            SendKeyGroup(selKey);
        }

        private void Checkbox_SystemKey_Checked(object sender, RoutedEventArgs e)
        {
            if (listSystemKey == null)
            {
                // Starts the counter at zero together with a fresh list.
                checkedCount = 0;
                listSystemKey = new List<System.Windows.Input.Key>();
            }
            // checkedCount is kept by Checkbox_Click, CheckSelectedSystemKey and MatchCustomKey;
            // once it reaches three, a further check is reverted here.
            if (checkedCount >= 3)
            {
                // Setting IsChecked to false undoes the tick, and Handled stops the Checked event
                // from routing further.
                CheckBox checkBoxControl = (CheckBox)sender;
                //第三个选项注销
                checkBoxControl.IsChecked = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// 选中修饰键处理
        /// </summary>
        private void CheckSelectedSystemKey()
        {
            // Trims the list to its first three keys, clears all four boxes, then ticks one box
            // per key by finding "ctrl", "shift", "alt" or "win" in its dic_escapes label and
            // recounts; every key in listSystemKey needs an entry in dic_escapes here.
            string strKey = "";
            //清空索引
            checkedCount = 0;
            // This is the same list object; when it is longer than three it is replaced by a new
            // list that holds its first three keys.
            var listAddSystemKey = listSystemKey;
            //判断选中按键大于3
            if (listAddSystemKey.Count > 3)
            {
                listSystemKey = new List<System.Windows.Input.Key>();
                for (int i = 0; i < 3; i++)
                {
                    var key = listAddSystemKey[i];
                    listSystemKey.Add(key);
                }
            }
            InitCustomKeyGroup();//处理修饰键启用状态
            foreach (var key in listSystemKey)
            {
                strKey += dic_escapes[key.ToString()] + "+";
                //选中系统按键显示
                if (dic_escapes[key.ToString()].ToLower().Contains("ctrl"))
                {
                    Check_Ctrl.IsChecked = true;
                    checkedCount++;
                }
                else if (dic_escapes[key.ToString()].ToLower().Contains("shift"))
                {
                    Check_Shift.IsChecked = true;
                    checkedCount++;
                }
                else if (dic_escapes[key.ToString()].ToLower().Contains("alt"))
                {
                    Check_Alt.IsChecked = true;
                    checkedCount++;
                }
                else if (dic_escapes[key.ToString()].ToLower().Contains("win"))
                {
                    Check_Win.IsChecked = true;
                    checkedCount++;
                }
            }
        }
        /// <summary>
        /// 修饰键与自定义键组合
        /// </summary>
        /// <param name="curKey">当前选中自定义键</param>
        private void SendKeyGroup(Key curKey)
        {
            // Joins the modifier labels in list order with "+" and appends the custom text;
            // TrimEnd drops the last "+" when the text is empty, e.g. two modifiers labelled X and
            // Y with text "A" give "X+Y+A", and with no text "X+Y".
            var strKey = "";
            foreach (var key in listSystemKey)
            {
                strKey += dic_escapes[key.ToString()] + "+";
            }
            // The HID code takes the virtual key of curKey (Key.None for a lone Win) and one flag
            // for each left and right Ctrl, Shift, Alt and Win; the other KeySet fields are left
            // empty.
            KeySet((strKey + text_custom.Text).TrimEnd('+'),
                HidMouseList.GetHidCode(KeyInterop.VirtualKeyFromKey(curKey), false,
                          listSystemKey.Contains(Key.LeftCtrl), listSystemKey.Contains(Key.LeftShift), listSystemKey.Contains(Key.LeftAlt),
                          listSystemKey.Contains(Key.LWin), listSystemKey.Contains(Key.RightCtrl),
                                          listSystemKey.Contains(Key.RightShift), listSystemKey.Contains(Key.RightAlt),
                                          listSystemKey.Contains(Key.RWin)), "", "", "", "", "");

        }

        /// <summary>
        /// Clears the counter and unticks all four modifier boxes without touching listSystemKey;
        /// callers reset or rebuild the list themselves.
        /// </summary>
        private void InitCustomKeyGroup()
        {
            //修饰键禁用
            checkedCount = 0;
            Check_Ctrl.IsChecked = false;
            Check_Shift.IsChecked = false;
            Check_Win.IsChecked = false;
            Check_Alt.IsChecked = false;
        }

        private void MatchCustomKey()
        {
            // The list is rebuilt from the label alone, so keys held or ticked earlier do not
            // carry over.
            listSystemKey = new List<System.Windows.Input.Key>();
            //按键初始化
            InitCustomKeyGroup();
            //预定义截取
            text_custom.Text = "";
            selKey = Key.None;
            // Rebuilds the custom editor from the current label, e.g. "Ctrl+Alt+A" checks Ctrl and
            // Alt and puts "A" in the text box. The key is converted back into selKey, a longer
            // name (F5, Space) as a Key name.
            string label = ((TextBlock)button_select.Content).Text;
            // Modifier names are matched case-insensitively after trimming; each one ticks its box
            // and adds its checkKeys entry (0 Ctrl, 1 Alt, 2 Shift, 3 Win).
            string[] parts = label.Split('+');
            for (int i = 0; i < parts.Length; i++)
            {
                var key = parts[i];
                switch (key.Trim().ToLower())
                {
                    case "win":
                        Check_Win.IsChecked = true;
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
                        // Parts that are Chinese or listed in listPredefine are skipped, which
                        // leaves the text box empty and selKey None; if several parts qualify, the
                        // last one wins.
                        if (!Utility.isChinese(key) && (!listPredefine.Contains(key))) //判断特殊键和空格
                        {
                            text_custom.Text = key;
                            // A single character goes through KeyConverter, and any conversion
                            // failure falls back to Key.None.
                            if (text_custom.Text.Length == 1)
                            {
                                try
                                {
                                    KeyConverter kc = new KeyConverter();
                                    selKey = (Key)kc.ConvertFromString(key);//自定义键获取
                                }
                                catch (System.Exception)
                                {
                                    selKey = Key.None;
                                }
                            }
                            else
                            {
                                // An unknown name leaves selKey as None.
                                Enum.TryParse<Key>(key, out selKey);
                            }

                        }
                        break;
                }
            }
            // The boxes ticked from the label count toward the three-modifier limit.
            checkedCount = listSystemKey.Count;
        }
        #endregion
        #region 鼠标录制
        /// <summary>
        /// 选择录制json后加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void list_record_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting a recording switches the module to the last character of its title, saves
            // it, reloads the JSON tables, reloads this page with null arguments and posts a
            // MODULECHANGE notification.
            if (e.AddedItems.Count > 0)
            {
                RecordFiles record = (RecordFiles)e.AddedItems[0];
                #region 切换模式
                //切换模式-UI及赋值
                Config.Configs.Module.module = record.title.Substring(record.title.Length - 1);
                //json 切换模式
                Config.SaveModule();
                //读取模式表
                JsonData.Init();

                //加载页
                Page_Loaded(null, null);
                CZNotification.Post("MODULECHANGE", true);

                #endregion
            }

        }
        #endregion

        /// <summary>
        /// 选中预定义或自定义键赋值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (e.AddedItems.Count > 0)
            {

                // The localized "custom" and "default" names pick special handling; any other
                // entry sends its own name and code unchanged.
                PredefinedKey predefinedKey = (PredefinedKey)e.AddedItems[0];
                if (predefinedKey.name.Equals(Utility.LanguageString("button_custom")))
                {
                    custom.Visibility = Visibility.Visible;
                    // Shows the custom editor prefilled from the button's current label.
                    MatchCustomKey();
                }
                else if (predefinedKey.name.Equals(Utility.LanguageString("button_default")))
                {
                    custom.Visibility = Visibility.Collapsed;
                    // Restores the default binding and refreshes the title shown on the button.
                    KeySet_Default();
                    RefreshButtonTitle();
                }
                else
                {
                    custom.Visibility = Visibility.Collapsed;
                    //输入框焦点
                    text_custom.Focus();

                    //自定义按键键值处理
                    KeySet(predefinedKey.name, predefinedKey.code, "", "", "", "", "");
                }
            }
        }
        #region 宏设置
        private void combo_Macros_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Starts from an empty Macro so an unmatched title still has an object; if several
                // macros share the title, the last match is used.
                curMacro = new Macro();
                curMacroTitle = (string)e.AddedItems[0];

                foreach (Macro item in JsonData.mouseMacro)
                {
                    if (item.title == curMacroTitle)
                    {
                        curMacro = item;
                    }
                }
                // A macro with no steps shows the tips4 warning with its title.
                if (curMacro.MacroInfos.Length == 0)
                {
                    lblUnable.Content = string.Format((string)Application.Current.Resources["button_macro_tips4"], curMacro.title);
                    lblUnable.Visibility = Visibility.Visible;
                }
                else
                {
                    lblUnable.Visibility = Visibility.Collapsed;
                }
                // Cycle values: 0 by default, 10001 for press, 10002 for release, or the trimmed
                // count text.
                string cycle = "0";
                if (radio_press.IsChecked.Value)
                {
                    cycle = "10001";
                }
                else if (radio_release.IsChecked.Value)
                {
                    cycle = "10002";
                }
                else if (radio_count.IsChecked.Value)
                {
                    cycle = text_count.Text.Trim();
                }
                // The code is "10", the button Tag padded to two digits, then "77", e.g. Tag 3
                // gives "100377".
                curMacroCode = "10" + button_select.Tag.ToString().PadLeft(2, '0') + "77";
                KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", cycle);
            }
        }
        #endregion
        #region 文本


        /// <summary>
        /// 选中预置文本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void combo_Preset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Looks up the preset by title, the last match winning; its id and content fill
                // the fifth and sixth KeySet fields.
                PresetText curPreset = new PresetText();
                string curPresetTitle = (string)e.AddedItems[0];
                foreach (PresetText item in JsonData.mousePresetText)
                {
                    if (item.title == curPresetTitle)
                    {
                        curPreset = item;
                    }
                }
                // The Tag is inserted without padding here, e.g. Tag 3 gives "062300".
                KeySet(curPresetTitle, $"062{button_select.Tag}00", "", "", curPreset.id, curPreset.content, "");
            }
        }
        #endregion

        #region 宏设置 radio cycle

        /// <summary>
        /// Keeps the four cycle radios mutually exclusive by hand, keyed on Tag 0–3, and uses the
        /// same cycle values as the macro combo.
        /// </summary>
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            string cycle = "0";
            RadioButton radiobutton = (RadioButton)sender;
            radiobutton.IsChecked = true;
            switch (radiobutton.Tag.ToString())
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
                    cycle = "10001";
                    break;
                case "2":
                    radio_count.IsChecked = false;
                    radio_default.IsChecked = false;
                    radio_press.IsChecked = false;
                    cycle = "10002";
                    break;
                case "3":
                    radio_default.IsChecked = false;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    cycle = text_count.Text.Trim();
                    break;
            }
            // Resends only while a macro is selected; tabviewClose clears the title.
            if (curMacroTitle != null)
            {
                KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", cycle);
            }
        }

        /// <summary>
        /// Any edit selects the count radio; this may raise its Checked handler, which also sends
        /// the macro.
        /// </summary>
        private void text_count_TextChanged(object sender, TextChangedEventArgs e)
        {
            radio_count.IsChecked = true;
            radio_default.IsChecked = false;
            radio_release.IsChecked = false;
            radio_press.IsChecked = false;
            int count;
            // Clamps the count to 1–10000, e.g. 12000 becomes "10000" and 0 becomes "1"; the
            // assignment raises this handler again with an in-range value, and the caret is moved
            // back to the end.
            if (int.TryParse(text_count.Text, out count) && count >= 10001)
            {
                text_count.Text = "10000";
                text_count.CaretIndex = text_count.Text.Length;
            }
            else if (int.TryParse(text_count.Text, out count) && count <= 0)
            {
                text_count.Text = "1";
                text_count.CaretIndex = text_count.Text.Length;
            }
            // Sends the trimmed text as the cycle; text that is not a number is sent as it is.
            if (curMacroTitle != null)
            {
                KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", text_count.Text.Trim());
            }

        }

        private void text_count_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any typed input that contains a character other than 0–9.
            e.Handled = new System.Text.RegularExpressions.Regex("[^0-9]+").IsMatch(e.Text);
        }
        #endregion

        private void Img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            tabviewClose();
        }

        /// <summary>
        /// Deselects the button, hides the warning and panel, and clears selKey and curMacroTitle
        /// so the cycle handlers stop sending.
        /// </summary>
        private void tabviewClose()
        {
            ChangeButtonSelect(button_select, false);
            lblUnable.Visibility = Visibility.Collapsed;
            tabview.Visibility = Visibility.Collapsed;
            selKey = Key.None;
            curMacroTitle = null;
        }
    }
}
