/*
 * Edits the key bound to the selected button and passes each result to KeySet. The result can be a
 * key combination, a predefined entry, the default, a macro with its trigger mode or repeat count,
 * or a preset text. The key box and the modifier check boxes share listSystemKey, checkedCount,
 * selKey and the escape table dic_escapes; each change rebuilds the label and HID code through
 * SendKeyGroup. MatchCustomKey loads that state back from the button's label when the custom entry
 * is chosen. tabviewClose clears the selection state, which stops later macro-option edits from
 * calling KeySet.
 */
using L8Driver;
using L8Max;
using DrateMex.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace DrateMex
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 文本框按键事件
            if (null == dic_escapes)
            {
                // The escape table is built on first use from the "name label" lines in escapes; a
                // line that does not split into exactly two parts on a space is skipped.
                dic_escapes = new Dictionary<string, string>();
                foreach (var item in escapes)
                {
                    string[] esp = item.Split(' ');
                    if (esp.Length == 2)
                        dic_escapes.Add(esp[0], esp[1]);
                }
            }

            // When Alt is held, WPF reports Key.System and puts the real key in SystemKey, so the
            // real key is read from there.
            var curKey = e.Key == Key.System ? e.SystemKey : e.Key;
            if (null == listSystemKey)
            {
                listSystemKey = new List<Key>();
            }
            // Modifier keys only change listSystemKey; any other key becomes the main key of the
            // combination.
            if (systemKeys.Contains(curKey))
            {
                if (e.IsDown)
                {
                    bool contains = false;
                    foreach (var item in listSystemKey)
                    {
                        // Left and right variants are matched by the last three letters of the key
                        // name. For example, pressing LeftCtrl while RightCtrl is listed gives the
                        // suffix "trl", which is found, so LeftCtrl is not added.
                        string suffix = curKey.ToString().ToLower().Substring(curKey.ToString().Length - 3, 3);
                        if (item.ToString().ToLower().Contains(suffix))
                        {
                            contains = true;
                            break;
                        }
                    }
                    if (contains == false)
                    {
                        listSystemKey.Add(curKey);
                    }
                }
                else
                {
                    // On release the exact key is removed, so the list always matches the
                    // modifiers still held.
                    if (listSystemKey.Contains(curKey))
                        listSystemKey.Remove(curKey);
                }
                // A pressed Win key is sent at once as a group with no main key; its release sends
                // nothing, so that binding stays. Other modifiers only update the list.
                if (e.IsDown && (curKey == Key.LWin || curKey == Key.RWin))
                {
                    SendKeyGroup(Key.None);
                }
            }
            else
            {
                TextBox textbox = (TextBox)sender;
                Int32 iKeyValue = (Int32)curKey;

                string strKey = "";
                if (dic_escapes.ContainsKey(curKey.ToString()))
                {
                    strKey = dic_escapes[curKey.ToString()];
                }
                else
                {
                    // Top-row digits are shown as plain digits, e.g. Key.D7 gives 7 - 0 = 7, so
                    // "7".
                    if (iKeyValue >= (Int32)Key.D0 && iKeyValue <= (int)Key.D9)
                    {
                        strKey = (iKeyValue - (int)Key.D0).ToString();
                    }
                    else
                    {
                        strKey = curKey.ToString();
                    }
                    // Numeric keypad keys lose their prefix, e.g. "NumPad7" becomes "7".
                    strKey = strKey.Replace("NumPad", "");
                }
                if (listSystemKey.Count > 0)
                {
                    // This syncs the check boxes with the held modifiers and keeps at most three
                    // of them before the group is sent.
                    CheckSelectedSystemKey();
                }
                textbox.Text = strKey;
                // selKey is kept so that a later click on a modifier box can resend the same main
                // key with the new modifiers.
                selKey = curKey;
                SendKeyGroup(curKey);
            }
            // The key is always marked handled, so the text box never inserts the typed character
            // itself.
            e.Handled = true;
        }

        private void Checkbox_Click(object sender, RoutedEventArgs e)
        {
            if (null == listSystemKey)
            {
                listSystemKey = new List<Key>();
            }

            // 辅助键 checkbox点击事件
            if (null == dic_escapes)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (var item in escapes)
                {
                    string[] esp = item.Split(' ');
                    if (esp.Length == 2)
                        dic_escapes.Add(esp[0], esp[1]);
                }
            }
            CheckBox checkBox = (CheckBox)sender;
            // Ticking is ignored once three modifiers are listed, so the list never grows past
            // three through the boxes.
            if ((bool)checkBox.IsChecked)
            {
                if (listSystemKey.Count >= 3)
                {
                    return;
                }
                // Each box's Tag is a 1-based index into checkKeys, e.g. Tag "2" selects
                // checkKeys[1].
                listSystemKey.Add(checkKeys[int.Parse(checkBox.Tag.ToString()) - 1]);
            }
            else
            {
                var curKey = checkKeys[int.Parse(checkBox.Tag.ToString()) - 1];
                List<Key> newList = new List<Key>();
                foreach (var item in listSystemKey)
                {
                    // Unticking drops every listed key with the same three-letter suffix, so both
                    // the left and right variants of that modifier are removed.
                    string suffix = curKey.ToString().ToLower().Substring(curKey.ToString().Length - 3, 3);
                    if (!item.ToString().ToLower().Contains(suffix))
                    {
                        newList.Add(item);
                    }
                }
                listSystemKey = newList;
            }
            checkedCount = listSystemKey.Count;
            SendKeyGroup(selKey);
        }

        private void Checkbox_SystemKey_Checked(object sender, RoutedEventArgs e)
        {
            // 勾选辅助功能按键事件
            if (null == listSystemKey)
            {
                // 初始化
                checkedCount = 0;
                listSystemKey = new List<Key>();
            }
            // The Checked handler rejects a fourth modifier by unticking the box. checkedCount is
            // maintained by Checkbox_Click, CheckSelectedSystemKey and MatchCustomKey.
            if (checkedCount >= 3)
            {
                CheckBox cb = (CheckBox)sender;
                cb.IsChecked = false;
                e.Handled = true;
                return;
            }
        }

        private void CheckSelectedSystemKey()
        {
            string prekey = "";
            checkedCount = 0;
            // This variable refers to the same list. Only when there are more than three entries
            // is a new list built from the first three. For example, four held modifiers keep the
            // first three in the order they were pressed.
            List<Key> listSystemKeyNew = listSystemKey;
            if (listSystemKeyNew.Count > 3)
            {
                listSystemKey = new List<Key>();
                for (int i = 0; i < 3; i++)
                {
                    var item = listSystemKeyNew[i];
                    listSystemKey.Add(item);
                }
            }
            // All boxes are cleared first, so only the kinds still in the list end up ticked.
            InitCustomKeyGroup();
            foreach (var item in listSystemKey)
            {
                // Each listed key must have an entry in dic_escapes; the labels are then matched
                // by the text ctrl, shift, alt or win, in that order.
                prekey += dic_escapes[item.ToString()] + "+";
                if (dic_escapes[item.ToString()].ToLower().Contains("ctrl"))
                {
                    Check_Ctrl.IsChecked = true;
                    checkedCount++;
                    continue;
                }
                if (dic_escapes[item.ToString()].ToLower().Contains("shift"))
                {
                    Check_Shift.IsChecked = true;
                    checkedCount++;
                    continue;
                }
                if (dic_escapes[item.ToString()].ToLower().Contains("alt"))
                {
                    Check_Alt.IsChecked = true;
                    checkedCount++;
                    continue;
                }
                if (dic_escapes[item.ToString()].ToLower().Contains("win"))
                {
                    Check_Win.IsChecked = true;
                    checkedCount++;
                    continue;
                }
            }
        }

        private void SendKeyGroup(Key curKey)
        {
            string prekey = "";
            foreach (var item in listSystemKey)
            {
                prekey += dic_escapes[item.ToString()] + "+";
            }
            // The label joins the modifier labels with '+' and then the text in text_custom. With
            // an empty main key the trailing '+' is trimmed, so a Win-only group shows just the
            // modifier. The HID code takes the main key's virtual-key code and one flag per left
            // and right Ctrl, Shift, Alt and Win.
            KeySet((prekey + text_custom.Text).TrimEnd('+'),
                HidMouseList.GetHidCode(KeyInterop.VirtualKeyFromKey(curKey),
                false,
                listSystemKey.Contains(Key.LeftCtrl),
                listSystemKey.Contains(Key.LeftShift),
                listSystemKey.Contains(Key.LeftAlt),
                listSystemKey.Contains(Key.LWin),
                listSystemKey.Contains(Key.RightCtrl),
                listSystemKey.Contains(Key.RightShift),
                listSystemKey.Contains(Key.RightAlt),
                listSystemKey.Contains(Key.RWin)));
        }

        private void InitCustomKeyGroup()
        {
            // Only the box state and the count are reset here; listSystemKey is left to the
            // caller.
            checkedCount = 0;
            Check_Ctrl.IsChecked = false;
            Check_Shift.IsChecked = false;
            Check_Win.IsChecked = false;
            Check_Alt.IsChecked = false;
        }

        private void MatchCustomKey()
        {
            // 解析自定义按键到界面
            listSystemKey = new List<Key>();
            InitCustomKeyGroup();
            text_custom.Text = "";
            selKey = Key.None;
            // The label is parsed piece by piece on '+'. For example, "Ctrl+Shift+A" ticks Ctrl
            // and Shift and makes "A" the main key.
            var buttonText = ((TextBlock)button_select.Content).Text;

            string[] keyGroup = buttonText.Split('+');
            for (int i = 0; i < keyGroup.Length; i++)
            {
                string keyItem = keyGroup[i];
                switch (keyItem.Trim().ToLower())
                {
                    case "win":
                        Check_Win.IsChecked = true;
                        // Win, Ctrl, Alt and Shift map to checkKeys indices 3, 0, 1 and 2.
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
                        // Pieces that are Chinese text or the name of a predefined entry are not
                        // treated as a main key.
                        if (!Utility.isChinese(keyItem) && !listPredefine.Contains(keyItem))
                        {
                            text_custom.Text = keyItem;
                            // A single character is converted by KeyConverter and a longer name
                            // such as "F5" is parsed as a Key name. An unknown one gives Key.None.
                            if (text_custom.Text.Length == 1)
                            {
                                try
                                {
                                    KeyConverter kc = new KeyConverter();
                                    selKey = (Key)kc.ConvertFromString(keyItem);
                                }
                                catch (Exception)
                                {
                                    selKey = Key.None;
                                }
                            }
                            else
                            {
                                Enum.TryParse(keyItem, out selKey);
                            }
                        }
                        break;
                }
            }
            // The boxes ticked from the label count toward the limit of three.
            checkedCount = listSystemKey.Count;
        }

        private void list_record_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // 切换配置模块
                RecordFiles model = (RecordFiles)e.AddedItems[0];
                // The module id is the last character of the record title; for example, a title
                // ending in "2" selects module "2". The module is saved before JsonData is
                // reloaded, the page is refreshed and MODULECHANGE is posted.
                Config.Configs.Module.module = model.title.Substring(model.title.Length - 1);
                Config.SaveModule();
                JsonData.Init();
                Page_Loaded(null, null);
                CZNotification.Post("MODULECHANGE", true);
            }
        }

        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // 预设列表值
                PredefinedKey model = (PredefinedKey)e.AddedItems[0];
                // The entry is matched by its localized name: the custom entry opens the editor,
                // the default entry restores the default binding, and any other entry is sent with
                // its own code.
                if (model.name.Equals(Utility.LanguageString("button_custom")))
                {
                    custom.Visibility = Visibility.Visible;
                    // 初始化 自定义按键项
                    MatchCustomKey();
                }
                else if (model.name.Equals(Utility.LanguageString("button_default")))
                {
                    custom.Visibility = Visibility.Collapsed;
                    KeySet_Default();
                    RefreshButtonTitle();
                }
                else
                {
                    custom.Visibility = Visibility.Collapsed;
                    text_custom.Focus();
                    KeySet(model.name, model.code);
                }

            }
        }
        private void combo_Macros_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                curMacro = new Macro();
                curMacroTitle = (string)e.AddedItems[0];
                // The loop does not stop at the first hit, so if several macros share the title,
                // the last one is used. If none matches, an empty Macro is kept.
                foreach (var item in JsonData.mouseMacro)
                {
                    if (item.title == curMacroTitle)
                    {
                        curMacro = item;
                    }
                }

                if (curMacro.MacroInfos.Length == 0)
                {
                    lblUnable.Content = string.Format(
                       (string)Application.Current.Resources["button_macro_tips4"], curMacro.title);
                    lblUnable.Visibility = Visibility.Visible;
                }
                else
                {
                    lblUnable.Visibility = Visibility.Collapsed;
                }

                // The trigger value is "0" for the default choice, "10001" for press, "10002" for
                // release, or the repeat count typed in text_count.
                string cnum = "0";
                if ((bool)radio_press.IsChecked)
                {
                    cnum = "10001";
                }
                else if ((bool)radio_release.IsChecked)
                {
                    cnum = "10002";
                }
                else if ((bool)radio_count.IsChecked)
                {
                    cnum = text_count.Text.Trim();
                }
                // The button's Tag is padded to two digits, e.g. Tag "3" gives "10" + "03" + "77"
                // = "100377". The code is stored for the radio and count handlers to reuse.
                curMacroCode = "10" + button_select.Tag.ToString().PadLeft(2, '0') + "77";
                KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", cnum);
            }
        }

        private void combo_Preset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // 自定文本输出
                PresetText model = new PresetText();
                string presetTitle = (string)e.AddedItems[0];
                // As with macros, the last preset with a matching title wins; with no match, an
                // empty PresetText supplies the id and content.
                foreach (var item in JsonData.mousePresetText)
                {
                    if (item.title == presetTitle)
                    {
                        model = item;
                    }
                }

                // Tag "3", for example, gives the code "062300".
                KeySet(presetTitle, $"062{button_select.Tag}00", "", "", model.id, model.content);
            }
        }

        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            string num = "0";
            // 单选框
            RadioButton radioButton = (RadioButton)sender;
            // The four radio buttons are kept exclusive by hand: Tag "0" to "3" unticks the other
            // three and selects the matching trigger value.
            radioButton.IsChecked = true;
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
                    num = "10001";
                    break;
                case "2":
                    radio_count.IsChecked = false;
                    radio_default.IsChecked = false;
                    radio_press.IsChecked = false;
                    num = "10002";
                    break;
                case "3":
                    radio_default.IsChecked = false;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    num = text_count.Text.Trim();
                    break;
            }
            // Without a selected macro (none chosen yet, or cleared by tabviewClose) only the
            // radio state changes.
            if (curMacroTitle == null) return;
            KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", num);
        }

        private void text_count_TextChanged(object sender, TextChangedEventArgs e)
        {
            //文本框
            radio_count.IsChecked = true;
            radio_default.IsChecked = false;
            radio_release.IsChecked = false;
            radio_press.IsChecked = false;

            // The count is clamped to 1..10000. Setting Text raises this handler again with the
            // clamped value, which then passes unchanged, and the caret is moved to the end. Text
            // that does not parse, such as an empty box, is sent as typed after trimming.
            if (int.TryParse(text_count.Text, out int num) && num >= 10001)
            {
                text_count.Text = "10000";
                text_count.CaretIndex = text_count.Text.Length;
            }
            else if (int.TryParse(text_count.Text, out int num2) && num2 <= 0)
            {
                text_count.Text = "1";
                text_count.CaretIndex = text_count.Text.Length;
            }

            if (curMacroTitle == null) return;
            KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "",
                text_count.Text.Trim());
        }

        private void text_count_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // 筛选数字
            var regex = new Regex("[^0-9]+");
            // Any input piece containing a non-digit is rejected, so typed text can only add
            // digits.
            e.Handled = regex.IsMatch(e.Text);
        }

        private void Page_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // 本页面按键
            tabviewClose();
        }

        private void Img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // 关闭按键
            tabviewClose();
        }

        private void tabviewClose()
        {
            //关闭托盘
            ChangeButtonSelect(button_select, false);
            // Clearing selKey and curMacroTitle makes the next editing session start fresh and
            // stops the radio and count handlers from sending until a macro is chosen again.
            lblUnable.Visibility = Visibility.Collapsed;
            tabview.Visibility = Visibility.Collapsed;
            selKey = Key.None;
            curMacroTitle = null;
        }
    }
}
