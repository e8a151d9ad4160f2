/*
 * Edits the binding of the selected mouse button on this page from key presses, modifier
 * checkboxes, predefined entries, macros and preset texts. Held modifiers live in listSystemKey
 * (at most one per modifier kind) and the main key in selKey. SendKeyGroup turns both into a label
 * and a HID code for KeySet. Macro and preset choices build their own codes and call KeySet
 * directly. MatchCustomKey rebuilds this state from the button's label, and tabviewClose clears
 * it.
 */
using L8Driver;
using L8Max.Common;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace L8Max
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : System.Windows.Controls.Page
    {
        /// <summary>
        /// 按下键盘按键获取到的键值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The escape table is built on first use from escapes entries, whose first part is
            // matched against Key names and whose second is the text shown. Entries that don't
            // split into exactly two space-separated parts are skipped, and a repeated first part
            // makes Add throw.
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (string item in escapes)
                {
                    string[] pair = item.Split(' ');
                    if (pair.Length == 2)
                    {
                        dic_escapes.Add(pair[0], pair[1]);
                    }
                }
            }
            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;

            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>();
            }
            if (systemKeys.Contains(key))
            {
                if (e.IsDown)
                {
                    bool have = false;
                    foreach (Key item in listSystemKey)
                    {
                        // Keys are compared by the last three letters of their names, so
                        // LeftCtrl/RightCtrl ("trl"), LeftShift/RightShift ("ift"),
                        // LeftAlt/RightAlt ("alt") and LWin/RWin ("win") count as one modifier.
                        // The second side of a modifier already held is not added.
                        string suffix = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
                        if (item.ToString().ToLower().Contains(suffix))
                        {
                            have = true;
                            break;
                        }
                    }
                    if (!have)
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
                // A Win key press is sent at once with no main key; its release sends nothing, so
                // that binding stays.
                if (e.IsDown && (key == Key.LWin || key == Key.RWin))
                {
                    SendKeyGroup(Key.None);
                }
            }
            else
            {
                TextBox text = (TextBox)sender;
                int val = (int)key;
                string str = "";
                // The label comes from the escape table first. Otherwise D0 to D9 become digits,
                // so Key.D7 gives 7 - 0 = "7", and any other key uses its enum name with "NumPad"
                // removed, so NumPad5 shows "5".
                if (dic_escapes.ContainsKey(key.ToString()))
                {
                    str = dic_escapes[key.ToString()];
                }
                else
                {
                    if (val >= (int)Key.D0 && val <= (int)Key.D9)
                    {
                        str = (val - (int)Key.D0).ToString();
                    }
                    else
                    {
                        str = key.ToString();
                    }
                    str = str.Replace("NumPad", "");
                }

                // With modifiers held, their checkboxes are re-ticked to match and the list is cut
                // to three before sending.
                if(listSystemKey.Count>0)
                {
                    CheckSelectedSystemKey();
                }

                text.Text = str;
                selKey = key;
                SendKeyGroup(key);
            }
            // Marking the event handled keeps the TextBox from inserting the typed character, so
            // its text is only the label set above.
            e.Handled = true;
        }

        private void Checkbox_Click(object sender, RoutedEventArgs e)
        {
            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>();
            }
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (string item in escapes)
                {
                    string[] pair = item.Split(' ');
                    if (pair.Length == 2)
                    {
                        dic_escapes.Add(pair[0], pair[1]);
                    }
                }
            }
            CheckBox check = (CheckBox)sender;
            if (check.IsChecked.Value)
            {
                // A fourth modifier is not added, so the list stays at three.
                if (listSystemKey.Count >= 3)
                {
                    return;
                }
                else
                {
                    // The checkbox Tag is a 1-based index into checkKeys, so Tag "1" selects
                    // checkKeys[0].
                    listSystemKey.Add(checkKeys[int.Parse(check.Tag.ToString()) - 1]);
                }
            }
            else
            {
                // Unticking removes every held key with the same last three letters, so clearing
                // Ctrl drops both LeftCtrl and RightCtrl.
                Key curKey = checkKeys[int.Parse(check.Tag.ToString()) - 1];
                List<Key> keysTemp = new List<Key>();
                foreach (Key item in listSystemKey)
                {
                    string suffix = curKey.ToString().ToLower().Substring(curKey.ToString().Length - 3, 3);
                    if (!item.ToString().ToLower().Contains(suffix))
                    {
                        keysTemp.Add(item);
                    }
                }
                listSystemKey = keysTemp;
            }

            // checkedCount follows the list length so Checkbox_SystemKey_Checked can enforce the
            // limit.
            checkedCount = listSystemKey.Count;
            // Resends with the current main key, which is Key.None if none has been chosen.
            SendKeyGroup(selKey);
        }

        private void Checkbox_SystemKey_Checked(object sender, RoutedEventArgs e)
        {
            if(listSystemKey==null)
            {
                checkedCount = 0;
                listSystemKey = new List<Key>();
            }
            // Once three modifiers are counted, a newly ticked box is unticked again.
            if (checkedCount >= 3)
            {
                CheckBox check = (CheckBox)sender;
                check.IsChecked = false;
                e.Handled = true;
            }
        }

        //检查所选按键的值
        private void CheckSelectedSystemKey()
        {
            string str = "";
            checkedCount = 0;
            // keyTemp refers to the same list. When it holds more than three, listSystemKey is
            // replaced by a new list of the first three, so [LeftCtrl, LeftShift, LeftAlt, LWin]
            // loses LWin.
            List<Key> keyTemp= listSystemKey;
            if(keyTemp.Count > 3)
            {
                listSystemKey = new List<Key> ();
                for (int i=0;i<3;i++)
                {
                    Key key = keyTemp[i];
                    listSystemKey.Add(key);
                }
            }
            // All boxes are cleared first, so only the kept keys end up ticked.
            InitCustomKeyGroup();
            foreach (Key item in listSystemKey)
            {
                // Every key in listSystemKey needs an entry in dic_escapes, or the indexer throws
                // KeyNotFoundException.
                str += dic_escapes[item.ToString()] + "+";
                // The box is chosen by its label containing ctrl, shift, alt or win,
                // case-insensitive, tested in that order.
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

        //发送自定义按键创放代码
        private void SendKeyGroup(Key curKey)
        {
            // If LeftCtrl and LeftShift map to "Ctrl" and "Shift" and text_custom holds "A", the
            // label is "Ctrl+Shift+A". With empty text it is "Ctrl+Shift+", and TrimEnd turns that
            // into "Ctrl+Shift".
            string str = "";
            foreach (Key item in listSystemKey)
            {
                str += dic_escapes[item.ToString()] + "+";
            }
            // The HID code combines curKey's virtual key with one flag for each side of each
            // modifier. Key.None, used for a lone Win press, maps to virtual key 0.
            KeySet((str + text_custom.Text).TrimEnd('+'), HidMouseList.GetHidCode(KeyInterop.VirtualKeyFromKey(curKey),
                false, listSystemKey.Contains(Key.LeftCtrl), listSystemKey.Contains(Key.LeftShift), listSystemKey.Contains(Key.LeftAlt),
                listSystemKey.Contains(Key.LWin), listSystemKey.Contains(Key.RightCtrl), listSystemKey.Contains(Key.RightShift)
                , listSystemKey.Contains(Key.RightAlt), listSystemKey.Contains(Key.RWin)), "", "", "", "", "");
        }

        //初始化折叠选项
        private void InitCustomKeyGroup()
        {
            // Only the boxes and the count are reset; callers manage listSystemKey themselves.
            checkedCount = 0;
            Check_Ctrl.IsChecked = false;
            Check_Shift.IsChecked = false;
            Check_Win.IsChecked = false;
            Check_Alt.IsChecked = false;
        }

        //匹配折叠选项
        void MatchCustomKey()
        {
            // Resets all custom state, then rebuilds it from the button's current label.
            listSystemKey = new List<Key>();
            InitCustomKeyGroup();
            text_custom.Text = "";
            selKey = Key.None;
            string label = ((TextBlock)button_select.Content).Text;
            // "Ctrl+Shift+A" ticks Ctrl (checkKeys[0]) and Shift (checkKeys[2]), puts "A" in
            // text_custom and sets selKey to Key.A through KeyConverter.
            string[] parts = label.Split('+');
            for (int i = 0; i < parts.Length; i++)
            {
                var item = parts[i];
                // Parts are compared trimmed and lowercased. Win, ctrl, alt and shift map to
                // checkKeys[3], [0], [1] and [2].
                if (item.Trim().ToLower().Equals("win"))
                {
                    Check_Win.IsChecked = true;
                    listSystemKey.Add(checkKeys[3]);
                }
                else if (item.Trim().ToLower().Equals("ctrl"))
                {
                    Check_Ctrl.IsChecked = true;
                    listSystemKey.Add(checkKeys[0]);
                }
                else if (item.Trim().ToLower().Equals("alt"))
                {
                    Check_Alt.IsChecked = true;
                    listSystemKey.Add(checkKeys[1]);
                }
                else if (item.Trim().ToLower().Equals("shift"))
                {
                    Check_Shift.IsChecked = true;
                    listSystemKey.Add(checkKeys[2]);
                }
                else if (!Utility.isChinese(item) && !listPredefine.Contains(item))
                {
                    // Only parts that are not Chinese and not in listPredefine become the custom
                    // key. If several qualify, the last one wins, and its untrimmed text is kept.
                    text_custom.Text = item;
                    // A one-character name goes through KeyConverter, a longer one (F5, Space) is
                    // parsed as a Key name. If the conversion fails, selKey becomes Key.None.
                    if (text_custom.Text.Length == 1)
                    {
                        try
                        {
                            KeyConverter kc = new KeyConverter();
                            selKey = (Key)kc.ConvertFromString(item);
                        }
                        catch (Exception)
                        {
                            selKey = Key.None;
                        }
                    }
                    else
                    {
                        // This overload of Enum.TryParse is case-sensitive, so "space" does not
                        // match Key.Space.
                        Enum.TryParse<Key>(item, out selKey);
                    }
                }
            }
            // The boxes ticked from the label count toward the three-modifier limit.
            checkedCount = listSystemKey.Count;
        }

        //配置模式选择
        private void list_record_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                RecordFiles item = (RecordFiles)e.AddedItems[0];
                // The module id is the last character of the selected title, so a title ending in
                // "2" gives module "2".
                Config.Configs.Module.module = item.title.Substring(item.title.Length - 1);
                // The module is saved and the data reloaded before Page_Loaded, so the page is
                // rebuilt from the new module. Page_Loaded gets null arguments and must not rely
                // on them.
                Config.SaveModule();
                JsonData.Init();
                Page_Loaded(null, null);
                CZNotification.Post("MODULECHANGE", true);
            }
        }

        //按键出厂选择
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                PredefinedKey item = ((PredefinedKey)e.AddedItems[0]);
                // Names are compared with localized strings, so the custom and default entries are
                // recognised in the current language.
                if (item.name.Equals(Utility.LanguageString("button_custom")))
                {
                    custom.Visibility = Visibility.Visible;
                    MatchCustomKey();
                }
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
                    // Any other entry sends its predefined name and code unchanged.
                    KeySet(item.name, item.code, "", "", "", "","");
                }
            }
        }

        //宏录制选择
        private void combo_Macros_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // If no macro has the title, the new empty Macro is used. If several match, the
                // last one wins.
                curMacro = new Macro();
                curMacroTitle = (string)e.AddedItems[0];
                foreach (Macro item in JsonData.mouseMacro)
                {
                    if (item.title == curMacroTitle)
                    {
                        curMacro = item;
                    }
                }

                //若宏录制客户端未编辑有任何动作
                if (curMacro.MacroInfos.Length == 0)
                {
                    lblUnable.Content = String.Format((string)Application.Current.Resources["button_macro_tips4"], curMacro.title);
                    lblUnable.Visibility = Visibility.Visible;
                }
                else
                {
                    lblUnable.Visibility = Visibility.Collapsed;
                }
                // cmdCount is "0" for default, "10001" for press, "10002" for release and the
                // typed count otherwise; radio_Checked uses the same values.
                string cmdCount = "0";
                if (radio_press.IsChecked.Value)
                {
                    cmdCount = "10001";
                }
                else if (radio_release.IsChecked.Value)
                {
                    cmdCount = "10002";
                }
                else if (radio_count.IsChecked.Value)
                {
                    cmdCount = text_count.Text.Trim();
                }

                // Tag "3" gives "100377" and Tag "12" gives "101277".
                curMacroCode = "10" + button_select.Tag.ToString().PadLeft(2, '0') + "77";
                KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", cmdCount);
            }
        }

        //预置文本选择
        private void combo_Preset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                PresetText item = new PresetText();
                string title = (string)e.AddedItems[0];
                foreach (PresetText info in JsonData.mousePresetText)
                {
                    if (info.title == title)
                    {
                        item = info;
                    }
                }
                // The preset code pads nothing, so Tag 3 gives "062300". If no preset matches, an
                // empty PresetText supplies the id and content.
                KeySet(title, string.Format("062{0}00", button_select.Tag), "", "", item.id, item.content, "");
            }
        }

        //循环状态选择
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            string cmdCount = "0";
            RadioButton radio = (RadioButton)sender;
            radio.IsChecked = true;
            // Tags "0" to "3" select default, press, release and count. Each case unticks the
            // other three, so the radios act as one group. An unknown tag leaves cmdCount at "0".
            switch (radio.Tag.ToString())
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
                    cmdCount = "10001";
                    break;
                case "2":
                    radio_count.IsChecked = false;
                    radio_default.IsChecked = false;
                    radio_press.IsChecked = false;
                    cmdCount = "10002";
                    break;
                case "3":
                    radio_default.IsChecked = false;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    cmdCount = text_count.Text.Trim();
                    break;
            }
            // Nothing is sent until a macro is chosen; tabviewClose sets the title back to null.
            if (curMacroTitle != null)
                KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", cmdCount);
        }

        private void text_count_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing a count switches to count mode.
            radio_count.IsChecked = true;
            radio_default.IsChecked = false;
            radio_release.IsChecked = false;
            radio_press.IsChecked = false;
            // The count is clamped to 1..10000, so "25000" becomes "10000" and "0" becomes "1".
            // Setting Text raises this handler again, and that pass is in range. Text that doesn't
            // parse, such as an empty box, is sent unchanged.
            if (int.TryParse(text_count.Text, out int num) && num > 10000)
            {
                text_count.Text = "10000";
                text_count.CaretIndex = text_count.Text.Length;
            }
            else if (int.TryParse(text_count.Text, out num) && num <= 0)
            {
                text_count.Text = "1";
                text_count.CaretIndex = text_count.Text.Length;
            }
            if (curMacroTitle != null)
                KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", text_count.Text.Trim());
        }

        private void text_count_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any input containing a non-digit character is rejected by marking it handled.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void Img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            tabviewClose();
        }

        private void tabviewClose()
        {
            // Clearing selKey and curMacroTitle stops the radio and count handlers from sending
            // for the closed button.
            ChangeButtonSelect(button_select, false);
            lblUnable.Visibility = Visibility.Collapsed;
            tabview.Visibility = Visibility.Collapsed;
            selKey = Key.None;
            curMacroTitle = null;
        }
    }
}
