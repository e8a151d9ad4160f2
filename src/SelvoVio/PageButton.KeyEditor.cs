/*
 * Handles the key-assignment editor on the page. Captured keystrokes and modifier checkboxes build
 * a shortcut, while list and combo selections pick a predefined key, a recorded-file module, a
 * macro or a text preset, and each choice goes to KeySet as a label and a code. Modifier state
 * lives in listSystemKey, which is capped at three entries and mirrored by checkedCount and the
 * Ctrl, Shift, Alt and Win boxes. dic_escapes is built lazily from escapes and turns key names
 * into display text. selKey, curMacroTitle, curMacro and curMacroCode carry the current choice
 * between handlers, and tabviewClose clears selKey and curMacroTitle.
 */
using HandyControl.Controls;
using SelvoVio.Common;
using L8Driver;
using L8Max;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelvoVio
{
    /// <summary>
    /// 按键设置
    /// </summary>
    public partial class PageButton : System.Windows.Controls.Page
    {
        #region 按键定义
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Builds the name-to-display-text table on first use. Each escapes entry is split on a
            // space, and only entries with exactly two parts are kept, so an entry "Name Text"
            // maps Name to Text. A repeated first part would make Add throw.
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (var item in escapes)
                {
                    var str = item.Split(' ');
                    if (str.Length == 2)
                    {
                        dic_escapes.Add(str[0], str[1]);
                    }
                }
            }
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey, so Alt
            // combinations are read as the key actually pressed.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>() { };
            }
            if (systemKeys.Contains(key))
            {
                if (e.IsDown)
                {
                    bool disable = false;
                    foreach (Key curKey in listSystemKey)
                    {
                        // Left and right variants of one modifier are treated as the same by
                        // comparing the last three letters of their names. LeftCtrl and RightCtrl
                        // both end in "trl", and LWin and RWin both end in "win", so pressing
                        // RightCtrl while LeftCtrl is held adds nothing.
                        var keynew = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
                        if (curKey.ToString().ToLower().Contains(keynew))
                        {
                            disable = true;
                            break;
                        }
                    }
                    if (!disable)
                    {
                        listSystemKey.Add(key);
                    }

                }
                else
                {
                    // Releasing a modifier drops only that exact key from the held set.
                    if (listSystemKey.Contains(key))
                    {
                        listSystemKey.Remove(key);
                    }
                }
                // A pressed Win key resends the modifier set with no main key; its release sends
                // nothing, so that binding stays.
                if (e.IsDown && (key == Key.LWin || key == Key.RWin))
                {
                    SendKeyGroup(Key.None);
                }
            }
            else
            {
                var tb = (System.Windows.Controls.TextBox)sender;
                int keyNum = (int)key;
                var text = "";
                // The escape table takes priority. Otherwise a digit-row key such as D7 becomes
                // "7", and a keypad name loses its prefix, so NumPad7 also shows as "7".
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
                // When modifiers are held, the checkboxes are resynced and the held set is trimmed
                // to three before the binding is sent.
                if (listSystemKey.Count > 0)
                {
                    CheckSelectedSystemKey();
                }
                tb.Text = text;

                selKey = key;
                SendKeyGroup(key);

            }
            // Marking the event handled keeps the key from also being typed into the box, so the
            // box shows only the text set above.
            e.Handled = true;
        }
        private void Checkbox_Click(object sender, RoutedEventArgs e)
        {
            if (listSystemKey == null)
            {
                listSystemKey = new List<Key>() { };
            }
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (var item in escapes)
                {
                    var str = item.Split(' ');
                    if (str.Length == 2)
                    {
                        dic_escapes.Add(str[0], str[1]);
                    }
                }
            }
            var checkbox = (CheckBox)sender;
            if (checkbox.IsChecked.Value)
            {
                // A fourth modifier is refused: the key is not added and nothing is resent. Tag is
                // a 1-based index into checkKeys, and MatchCustomKey uses index 0 for Ctrl, 1 for
                // Alt, 2 for Shift and 3 for Win.
                if (listSystemKey.Count >= 3)
                {
                    return;
                }
                listSystemKey.Add(checkKeys[int.Parse(checkbox.Tag.ToString()) - 1]);
            }
            else
            {
                var key = checkKeys[int.Parse(checkbox.Tag.ToString()) - 1];
                var keyNew = new List<Key>() { };
                foreach (Key curKey in listSystemKey)
                {
                    // Unticking removes every held key that shares the last three letters, so
                    // clearing Ctrl drops both LeftCtrl and RightCtrl.
                    var text = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
                    if (!curKey.ToString().ToLower().Contains(text))
                    {
                        keyNew.Add(curKey);
                    }
                }
                listSystemKey = keyNew;
            }
            checkedCount = listSystemKey.Count;
            // Resends with the last main key, so the stored binding follows checkbox changes as
            // well as keystrokes.
            SendKeyGroup(selKey);
        }
        private void Checkbox_SystemKey_Checked(object sender, RoutedEventArgs e)
        {
            if (listSystemKey == null)
            {
                checkedCount = 0;
                listSystemKey = new List<Key>() { };
            }
            // Once three modifiers are counted, a newly ticked box is unticked again straight
            // away.
            if (checkedCount >= 3)
            {
                var checkbox = (CheckBox)sender;
                checkbox.IsChecked = false;
                e.Handled = true;
            }

        }
        private void CheckSelectedSystemKey()
        {
            string newKey = "";
            checkedCount = 0;
            var listSelKeys = listSystemKey;
            // If more than three keys are held, only the first three, in the order they were
            // added, are kept.
            if (listSelKeys.Count > 3)
            {
                listSystemKey = new List<Key>() { };
                for (int i = 0; i < 3; i++)
                {
                    var item = listSelKeys[i];
                    listSystemKey.Add(item);
                }
            }
            // The boxes are cleared and then ticked again from each remaining key's display text,
            // and checkedCount counts only keys whose text contains ctrl, shift, alt or win. Every
            // key in listSystemKey needs an entry in dic_escapes, or the lookup throws.
            InitCustomKeyGroup();
            foreach (Key curKey in listSystemKey)
            {
                newKey += dic_escapes[curKey.ToString()] + "+";
                if (dic_escapes[curKey.ToString()].ToLower().Contains("ctrl"))
                {
                    Check_Ctrl.IsChecked = true;
                    checkedCount++;
                    continue;
                }
                if (dic_escapes[curKey.ToString()].ToLower().Contains("shift"))
                {
                    Check_Shift.IsChecked = true;
                    checkedCount++;

                    continue;
                }
                if (dic_escapes[curKey.ToString()].ToLower().Contains("alt"))
                {
                    Check_Alt.IsChecked = true;
                    checkedCount++;
                    continue;
                }
                if (dic_escapes[curKey.ToString()].ToLower().Contains("win"))
                {
                    Check_Win.IsChecked = true;
                    checkedCount++;
                    continue;
                }
            }
        }
        private void SendKeyGroup(Key curKey)
        {
            string curKeyStr = "";
            foreach (Key curKeyItem in listSystemKey)
            {
                // Each modifier's display text is followed by "+". With modifiers shown as m1 and
                // m2 and custom text A, the label is "m1+m2+A". With empty custom text, TrimEnd
                // turns "m1+m2+" into "m1+m2".
                curKeyStr += dic_escapes[curKeyItem.ToString()] + "+";
            }

            // The HID code is built from the main key's virtual-key code plus eight flags: left
            // Ctrl, Shift, Alt and Win, then the right-hand four. Key.None still yields a code
            // carrying only the modifier flags.
            KeySet((curKeyStr + text_custom.Text).TrimEnd('+'), HidMouseList.GetHidCode(KeyInterop.VirtualKeyFromKey(curKey), false, listSystemKey.Contains(Key.LeftCtrl), listSystemKey.Contains(Key.LeftShift), listSystemKey.Contains(Key.LeftAlt), listSystemKey.Contains(Key.LWin), listSystemKey.Contains(Key.RightCtrl), listSystemKey.Contains(Key.RightShift), listSystemKey.Contains(Key.RightAlt), listSystemKey.Contains(Key.RWin)), "", "", "", "", "");
        }
        private void InitCustomKeyGroup()
        {
            checkedCount = 0;
            Check_Ctrl.IsChecked = false;
            Check_Shift.IsChecked = false;
            Check_Win.IsChecked = false;
            Check_Alt.IsChecked = false;
        }
        private void MatchCustomKey()
        {
            // Rebuilds the editor from the current button label, resetting modifiers, boxes,
            // custom text and selKey first.
            listSystemKey = new List<Key>() { };
            InitCustomKeyGroup();
            text_custom.Text = "";
            selKey = Key.None;
            string btnStr = (button_select.Content as TextBlock).Text;
            // For example, "Ctrl+Shift+F5" ticks Ctrl and Shift, adds checkKeys[0] and
            // checkKeys[2], puts "F5" in the text box and parses selKey to Key.F5.
            var keyGroup = btnStr.Split('+');
            for (int i = 0; i < keyGroup.Length; i++)
            {
                var key = keyGroup[i];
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
                        // Chinese text and predefined names are not taken as the main key. If
                        // several parts qualify, the last one wins.
                        if (!Utility.isChinese(key) && !listPredefine.Contains(key))
                        {
                            text_custom.Text = key;
                            // A single character goes through KeyConverter; a longer name such as
                            // "F5" or "Space" is read as a Key name, and an unknown one gives none.
                            if (text_custom.Text.Length == 1)
                            {
                                try
                                {
                                    var tryKey = new KeyConverter();
                                    selKey = (Key)tryKey.ConvertFromString(key);
                                }
                                catch (Exception)
                                {
                                    selKey = Key.None;
                                }
                            }
                            else
                            {
                                // On failure, TryParse leaves selKey as Key.None.
                                Enum.TryParse(key, out selKey);
                            }
                        }
                        break;
                }
            }
            // The boxes ticked from the label count toward the limit of three.
            checkedCount = listSystemKey.Count;
        }
        #endregion
        #region 宏组合选择
        /// <summary>
        /// 选择录制文件
        /// </summary>
        private void list_record_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var selItem = (RecordFiles)e.AddedItems[0];
                // The module is the last character of the selected title, so a title ending in "2"
                // gives module "2". The module is saved before the data is reinitialised, the page
                // is reloaded with null arguments and the change is announced.
                Config.Configs.Module.module = selItem.title.Substring(selItem.title.Length - 1);
                Config.SaveModule();
                JsonData.Init();
                Page_Loaded(null, null);
                CZNotification.Post("MODULECHANGE", true);
            }
        }
        #endregion

        #region 高级设置
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var value = (PredefinedKey)e.AddedItems[0];
                // Entries are matched against localised resource strings, so the comparison
                // follows the current language.
                if (value.name.Equals(Utility.LanguageString("button_custom")))
                {
                    custom.Visibility = Visibility.Visible;

                    MatchCustomKey();
                }
                else if (value.name.Equals(Utility.LanguageString("button_default")))
                {
                    custom.Visibility = Visibility.Collapsed;
                    KeySet_Default();
                    RefreshButtonTitle();
                }
                else
                {
                    custom.Visibility = Visibility.Collapsed;
                    text_custom.Focus();
                    // Any other entry is sent with its own name and code.
                    KeySet(value.name, value.code, "", "", "", "", "");
                }
            }
        }
        #endregion

        #region 宏
        private void combo_Macros_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                curMacro = new Macro();
                curMacroTitle = (string)e.AddedItems[0];
                // If several macros share the title, the last one wins. If none matches, curMacro
                // stays a new, empty Macro.
                foreach (var item in JsonData.mouseMacro)
                {
                    if (item.title == curMacroTitle)
                    {
                        curMacro = item;
                    }
                }
                if (curMacro.MacroInfos.Length == 0)
                {

                    lblUnable.Content = string.Format((string)Application.Current.Resources["button_macro_tips4"], curMacro.title);
                    lblUnable.Visibility = Visibility.Visible;
                }
                else
                {
                    lblUnable.Visibility = Visibility.Collapsed;
                }

                // The loop mode is encoded as "0" for default, "10001" for press, "10002" for
                // release, or the typed repeat count.
                var curRadio = "0";
                if (radio_press.IsChecked.Value)
                {
                    curRadio = "10001";
                }
                else if (radio_release.IsChecked.Value)
                {
                    curRadio = "10002";
                }
                else if (radio_count.IsChecked.Value)
                {
                    curRadio = text_count.Text.Trim();
                }
 
                // The code pads the button tag to two digits, so tag 3 gives "100377" and tag 12
                // gives "101277".
                curMacroCode = "10" + button_select.Tag.ToString().PadLeft(2, '0') + "77";
                KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", curRadio);
            }
        }
        #endregion
        #region 文本宏
        private void combo_Preset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                PresetText curPreset = new PresetText();
                string curPresetTitle = (string)e.AddedItems[0];
                foreach (var item in JsonData.mousePresetText)
                {
                    if (item.title == curPresetTitle)
                    {
                        curPreset = item;
                    }
                }
                // The tag is not padded here, so tag 5 gives "062500" and tag 12 gives "0621200".
                // The preset id and content go in KeySet's fifth and sixth arguments.
                KeySet(curPresetTitle, string.Format("062{0}00", button_select.Tag), "", "", curPreset.id, curPreset.content, "");
            }

        }
        #endregion

        #region 轮询设置
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            var radio = (RadioButton)sender;
            // The four radios are kept exclusive by hand. The sender is re-ticked, and the other
            // three are cleared according to its Tag.
            radio.IsChecked = true;
            string loopCount = "0";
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
                    loopCount = "10001";
                    break;
                case "2":
                    radio_count.IsChecked = false;
                    radio_default.IsChecked = false;
                    radio_press.IsChecked = false;
                    loopCount = "10002";
                    break;
                case "3":
                    radio_default.IsChecked = false;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    loopCount = text_count.Text.Trim();
                    break;
            }
            // curMacroTitle is null until a macro is chosen and again after tabviewClose, so
            // loop-mode changes made then are not sent.
            if (curMacroTitle == null)
                return;
            KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", loopCount);
        }

        private void text_count_TextChanged(object sender, TextChangedEventArgs e)
        {
            radio_count.IsChecked = true;
            radio_default.IsChecked = false;
            radio_release.IsChecked = false;
            radio_press.IsChecked = false;
            // The count is clamped to between 1 and 10000: "25000" becomes "10000" and "0" becomes
            // "1". Setting Text raises this handler again, which then finds the value in range and
            // sends it. Empty or non-numeric text fails TryParse and is sent unchanged.
            if (int.TryParse(text_count.Text, out int value))
            {
                if (value > 10000)
                {
                    text_count.Text = "10000";
                    text_count.CaretIndex = text_count.Text.Length;
                }
                else if (value <= 0)
                {
                    text_count.Text = "1";
                    text_count.CaretIndex = text_count.Text.Length;
                }
            }
            if (curMacroTitle == null)
                return;
            KeySet(curMacroTitle, curMacroCode, curMacro.id, "", "", "", text_count.Text.Trim());
        }

        private void text_count_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed input containing any non-digit is rejected, so only 0 to 9 reach the box by
            // typing.
            e.Handled = new System.Text.RegularExpressions.Regex("[^0-9]+").IsMatch(e.Text);
        }
        #endregion

        private void Page_MouseUp(object sender, MouseButtonEventArgs e)
        {
            tabviewClose();
        }
        private void Img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            tabviewClose();
        }
        private void tabviewClose()
        {
            //全部关闭
            ChangeButtonSelect(button_select, false);
            lblUnable.Visibility = Visibility.Collapsed;
            tabview.Visibility = Visibility.Collapsed;
            // Clearing selKey and curMacroTitle means later checkbox, radio or count changes send
            // no main key and no macro.
            selKey = Key.None;
            curMacroTitle = null;
        }
    }
}
