/*
 * Edits what a selected button does: a predefined key, the default, a custom key combination, a
 * macro with a repeat mode, or a preset text. Each choice ends in a KeySet call with a display
 * label and a code string. Modifier keys are kept in listSystemKey, which is shared by keyboard
 * capture in the text box, the Ctrl/Shift/Alt/Win checkboxes and the parsing of the current button
 * label. dic_escapes is built from escapes on first use, and its indexer is used for every stored
 * modifier. Picking a record file switches the module and reloads the page, and closing the panel
 * clears selKey and curMacroTitle.
 */
using L7DorriRix.Common;
using L8Driver;
using L8Max;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace L7DorriRix
{
    /// <summary>
    /// Interaction logic for PageButton.xaml
    /// </summary>
    public partial class PageButton : Page
    {
        #region records 

        /// <summary>
        /// when the record file changed,this will run function
        /// </summary>
        /// <param name="sender">the object</param>
        /// <param name="e">the selected items</param>
        private void list_record_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a newly added item is acted on, so a selection change that only removes items
            // does nothing.
            if (e.AddedItems.Count > 0)
            {
                RecordFiles file = ((RecordFiles)e.AddedItems[0]);
                // The module is the last character of the record title, so "Record2" gives "2"; an
                // empty title would make Substring throw.
                Config.Configs.Module.module = file.title.Substring(file.title.Length - 1);
                // The order is to save, reload the data, rebuild the page and then post
                // MODULECHANGE; Page_Loaded gets a null sender and args, so it must not depend on
                // them.
                Config.SaveModule();
                JsonData.Init();
                Page_Loaded(null, null);
                CZNotification.Post("MODULECHANGE", true);
            }
        }
        #endregion

        #region list_box select Change function

        /// <summary>
        /// send the selected item to mcu
        /// </summary>
        /// <param name="sender">the object</param>
        /// <param name="e">the seleted item</param>
        private void list_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                PredefinedKey predefined = (PredefinedKey)e.AddedItems[0];
                // Entries are matched by display name against the localized strings, so "custom"
                // and "default" are recognised only in the current language.
                if (predefined.name.Equals(Utility.LanguageString("button_custom")))
                {
                    custom.Visibility = Visibility.Visible;
                    // The custom panel is filled from the current button label before the user
                    // edits it.
                    MatchCustomKey();
                }
                else if (predefined.name.Equals(Utility.LanguageString("button_default")))
                {
                    custom.Visibility = Visibility.Collapsed;
                    KeySet_Default();
                    RefreshButtonTitle();
                }
                else
                {
                    custom.Visibility = Visibility.Collapsed;
                    text_custom.Focus();
                    // Any other predefined entry passes its own name and code straight to KeySet.
                    KeySet(predefined.name, predefined.code);
                }
            }
        }
        #endregion

        #region Me single implementation functions

        /// <summary>
        /// convert any single key to our mouse key.
        /// </summary>
        /// <param name="sender">the object</param>
        /// <param name="e">the key event</param>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Each escapes entry is split on a space, and only entries with exactly two parts are
            // added as name to label; a repeated first part would make Add throw.
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (string item in escapes)
                {
                    string[] vkeys = item.Split(' ');
                    if (vkeys.Length == 2)
                        dic_escapes.Add(vkeys[0], vkeys[1]);
                }
            }
            // A key pressed with Alt arrives as Key.System, and the real key is in SystemKey.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (listSystemKey == null)
                listSystemKey = new List<Key>();
            if (systemKeys.Contains(key))
            {
                if (e.IsDown)
                {
                    bool added = false;
                    foreach (Key value in listSystemKey)
                    {
                        // Keys are compared by their last three lowercase letters: LeftCtrl and
                        // RightCtrl both give "trl", and LeftShift gives "ift". So a second key of
                        // the same modifier kind, left or right, is not added.
                        string tempKey = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
                        if (value.ToString().ToLower().Contains(tempKey))
                        {
                            added = true;
                            break;
                        }
                    }
                    if (!added)
                        listSystemKey.Add(key);
                }
                else
                {
                    // If the event reports the key as not down, it is dropped from the stored
                    // modifiers.
                    if (listSystemKey.Contains(key))
                        listSystemKey.Remove(key);
                }
                // A Win key press sends at once with no main key; its release sends nothing, so
                // that binding stays.
                if (e.IsDown && (key == Key.LWin || key == Key.RWin))
                    SendKeyGroup(Key.None);
            }
            else
            {
                // The text for a main key comes from dic_escapes if listed, else from the digit
                // for D0 to D9, else from the Key name without "NumPad". Key.D7 gives "7", NumPad3
                // gives "3" and F5 gives "F5".
                TextBox tb = (TextBox)sender;
                int vkey = (int)key;
                string str = "";
                if (dic_escapes.ContainsKey(key.ToString()))
                    str = dic_escapes[key.ToString()];
                else
                {
                    if (vkey >= (int)Key.D0 && vkey <= (int)Key.D9)
                    {
                        str = (vkey - (int)Key.D0).ToString();
                    }
                    else
                    {
                        str = key.ToString();
                    }
                    str = str.Replace("NumPad", "");
                }

                if (listSystemKey.Count > 0)
                {
                    // Trims the list to three keys and ticks the matching checkboxes before the
                    // combination is sent.
                    CheckSelectedSystemKey();
                }
                tb.Text = str;
                // selKey is kept so that checkbox clicks can resend the combination with the same
                // main key.
                selKey = key;
                SendKeyGroup(key);
            }
            // Marking the event handled stops the TextBox from inserting the character itself,
            // because its text has already been set above.
            e.Handled = true;
        }

        /// <summary>
        /// Match my checkbox
        /// </summary>
        /// <param name="sender">the object</param>
        /// <param name="e">the events</param>
        private void Checkbox_Click(object sender, RoutedEventArgs e)
        {
            if (listSystemKey == null)
                listSystemKey = new List<Key>();
            if (dic_escapes == null)
            {
                dic_escapes = new Dictionary<string, string>();
                foreach (string item in escapes)
                {
                    string[] vkeys = item.Split(' ');
                    if (vkeys.Length == 2)
                        dic_escapes.Add(vkeys[0], vkeys[1]);
                }
            }
            CheckBox checkBox = (CheckBox)sender;
            // The checkbox Tag is a 1-based index into checkKeys, so Tag "1" gives checkKeys[0];
            // MatchCustomKey uses 0 for Ctrl, 1 for Alt, 2 for Shift and 3 for Win.
            if (checkBox.IsChecked.Value)
            {
                // With three modifiers already stored, a new tick adds nothing and nothing is
                // sent.
                if (listSystemKey.Count >= 3)
                    return;
                listSystemKey.Add(checkKeys[int.Parse(checkBox.Tag.ToString()) - 1]);
            }
            else
            {
                // Unticking drops every stored key with the same last three letters, so clearing
                // Ctrl removes both LeftCtrl and RightCtrl.
                Key key = checkKeys[int.Parse(checkBox.Tag.ToString()) - 1];
                List<Key> keep = new List<Key>();
                foreach (Key value in listSystemKey)
                {
                    string tempKey = key.ToString().ToLower().Substring(key.ToString().Length - 3, 3);
                    if (!value.ToString().ToLower().Contains(tempKey))
                    {
                        keep.Add(value);
                    }
                }
                listSystemKey = keep;
            }
            // checkedCount follows the list size, and Checkbox_SystemKey_Checked uses it to
            // enforce the limit.
            checkedCount = listSystemKey.Count;
            // The combination is resent with the last main key, or with Key.None if none has been
            // chosen yet.
            SendKeyGroup(selKey);
        }
        #endregion

        #region Checkbox_SystemKey Function

        /// <summary>
        /// this check user custom keys.only select 3
        /// </summary>
        /// <param name="sender">the object</param>
        /// <param name="e">the even</param>
        private void Checkbox_SystemKey_Checked(object sender, RoutedEventArgs e)
        {
            if (listSystemKey == null)
            {
                checkedCount = 0;
                listSystemKey = new List<Key>();
            }
            // This limit is read from checkedCount rather than from the list, so the two must be
            // kept in step by the other handlers.
            if (checkedCount >= 3)
            {
                ((CheckBox)sender).IsChecked = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// find selected  system key via listSystemKey.
        /// </summary>
        private void CheckSelectedSystemKey()
        {
            string strTemp = "";
            checkedCount = 0;
            List<Key> listTemp = listSystemKey;
            // Only the first three keys are kept, in the order they were pressed.
            if (listTemp.Count > 3)
            {
                listSystemKey = new List<Key>();
                for (int i = 0; i < 3; i++)
                {
                    Key key = listTemp[i];
                    listSystemKey.Add(key);
                }
            }
            // The boxes are cleared and then ticked again from the list. Each key's label is
            // checked for ctrl, shift, alt and win in that order, and a key missing from
            // dic_escapes makes the indexer throw.
            InitCustomKeyGroup();
            foreach (Key key in listSystemKey)
            {
                strTemp = strTemp + dic_escapes[key.ToString()] + "+";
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
        #endregion

        #region key Algorithm

        /// <summary>
        /// change the keycode to our keys and send it to mcu
        /// </summary>
        /// <param name="curKey">the selected key</param>
        private void SendKeyGroup(Key curKey)
        {
            // Modifier labels are joined with "+" ahead of the main key text. If the stored keys
            // map to "Ctrl" and "Shift" and the box holds "A", the label is "Ctrl+Shift+A"; with
            // an empty box, TrimEnd leaves "Ctrl+Shift".
            string strTemp = "";
            foreach (Key key in listSystemKey)
            {
                strTemp = strTemp + dic_escapes[key.ToString()] + "+";
            }
            string text = (strTemp + text_custom.Text).TrimEnd('+');
            // The HID code is built from curKey's virtual key, a false flag, and eight flags: the
            // left Ctrl, Shift, Alt and Win, then the right ones in the same order.
            KeySet(
                text,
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
        #endregion

        #region  InitCustomKeyGroup

        /// <summary>
        /// clear the system key checkboxes and the checked count
        /// </summary>
        private void InitCustomKeyGroup()
        {
            // listSystemKey is left as it is here; callers rebuild it themselves after clearing
            // the boxes.
            checkedCount = 0;
            Check_Ctrl.IsChecked = false;
            Check_Shift.IsChecked = false;
            Check_Win.IsChecked = false;
            Check_Alt.IsChecked = false;
        }
        #endregion

        #region  MatchCustomKey

        /// <summary>
        /// check my system,input my system key and click my system keys.
        /// </summary>
        private void MatchCustomKey()
        {
            listSystemKey = new List<Key>();
            InitCustomKeyGroup();
            text_custom.Text = "";
            selKey = Key.None;
            // The label is split on '+', and each part is trimmed and lowercased before matching.
            // "Ctrl+Alt+F5" ticks Ctrl and Alt and leaves "F5" as the main key.
            string selectedtext = ((TextBlock)button_select.Content).Text;
            string[] temps = selectedtext.Split('+');
            for (int i = 0; i < temps.Length; i++)
            {
                string selectChar = temps[i];
                switch (selectChar.Trim().ToLower())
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
                        // Parts that contain Chinese text or appear in listPredefine are not taken
                        // as a main key, and when several parts qualify the last one wins.
                        if (!Utility.isChinese(selectChar) && !listPredefine.Contains(selectChar))
                        {
                            text_custom.Text = selectChar;
                            // A single-character part is converted by KeyConverter and a longer
                            // part such as "F5" is parsed as a Key name. If either fails,
                            // Key.None is used.
                            if (text_custom.Text.Length == 1)
                            {
                                try
                                {
                                    KeyConverter converter = new KeyConverter();
                                    selKey = (Key)converter.ConvertFromString(selectChar);
                                }
                                catch (Exception)
                                {
                                    selKey = Key.None;
                                }
                            }
                            else
                            {
                                Enum.TryParse(selectChar, out selKey);
                            }
                            break;
                        }
                        break;
                }
            }
            // The boxes ticked from the label count toward the limit of three.
            checkedCount = listSystemKey.Count;
        }
        #endregion

        #region Macro Function

        /// <summary>
        /// when the macro combobox changed,this function run
        /// the function get the selected macro,convert it,send to mcu 
        /// </summary>
        /// <param name="sender">the object</param>
        /// <param name="e">the selected events</param>
        private void combo_Macros_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // A new Macro is the fallback when no stored macro has the title, and if titles
                // repeat the last match is used.
                curMacro = new Macro();
                curMacroTitle = ((string)e.AddedItems[0]);
                foreach (Macro item in JsonData.mouseMacro)
                {
                    if (item.title == curMacroTitle)
                    {
                        curMacro = item;
                    }
                }
                // A macro with no steps shows the warning with its title, but it is still sent
                // below.
                if (curMacro.MacroInfos.Length == 0)
                {
                    lblUnable.Content = string.Format((string)Application.Current.Resources["button_macro_tips4"], curMacro.title);
                    lblUnable.Visibility = Visibility.Visible;
                }
                else
                {
                    lblUnable.Visibility = Visibility.Collapsed;
                }
                // The loop count is "10001" for press, "10002" for release, the typed number for
                // count, and "0" otherwise.
                string count = "0";//set count
                if (radio_press.IsChecked.Value)
                    count = "10001";
                else if (radio_release.IsChecked.Value)
                    count = "10002";
                else if (radio_count.IsChecked.Value)
                    count = text_count.Text.Trim();
                // The code is "10", then the button Tag padded to two digits, then "77", so Tag
                // "3" gives "100377".
                curMacroCode = "10" + button_select.Tag.ToString().PadLeft(2, '0') + "77";
                KeySet(curMacroTitle, curMacroCode, curMacro.id, macroloopcount: count);
            }
        }
        #endregion

        #region combo_Preset Function

        /// <summary>
        /// when the combo_Preset combobox changed,this function run
        /// the function get the selected combo_Preset,convert it,send to mcu 
        /// </summary>
        /// <param name="sender">the object</param>
        /// <param name="e">the selected events</param>
        private void combo_Preset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                PresetText curPresetText = new PresetText();
                string item = (string)e.AddedItems[0];
                foreach (PresetText p in JsonData.mousePresetText)
                {
                    if (p.title == item)
                    {
                        curPresetText = p;
                    }
                }
                // The preset code is "062" + Tag + "00" with no padding, so Tag "3" gives "062300"
                // and Tag "12" gives "0621200". A missing title falls back to a new PresetText.
                KeySet(item, string.Format("062{0}00", button_select.Tag), presetid: curPresetText.id, presettxt: curPresetText.content);
            }
        }
        #endregion

        #region radio function

        /// <summary>
        /// when the user clicked the radio then convert it and send to mcu 
        /// </summary>
        /// <param name="sender">the object</param>
        /// <param name="e">the event</param>
        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            string count = "0";
            RadioButton radio = (RadioButton)sender;
            radio.IsChecked = true;
            // Tags 0 to 3 mean default, press, release and count. Each case clears the other three
            // radios by hand, and an unknown tag leaves the count at "0".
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
                    count = "10001";
                    break;

                case "2":
                    radio_count.IsChecked = false;
                    radio_default.IsChecked = false;
                    radio_press.IsChecked = false;
                    count = "10002";
                    break;

                case "3":
                    radio_default.IsChecked = false;
                    radio_release.IsChecked = false;
                    radio_press.IsChecked = false;
                    count = text_count.Text.Trim();
                    break;
            }
            // The macro is resent only while one is selected; tabviewClose clears curMacroTitle to
            // stop this.
            if (curMacroTitle != null)
                KeySet(curMacroTitle, curMacroCode, curMacro.id, macroloopcount: count);
        }
        #endregion

        #region text conut function

        /// <summary>
        /// when the text change then change the radio to the count radio and keep the count between 1 and 10000.
        /// </summary>
        /// <param name="sender">the object</param>
        /// <param name="e">the event</param>
        private void text_count_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing a count always switches the mode to the count radio.
            radio_count.IsChecked = true;
            radio_default.IsChecked = false;
            radio_release.IsChecked = false;
            radio_press.IsChecked = false;
            int _count;
            // The value is clamped, so "25000" becomes "10000" and "0" becomes "1". Setting Text
            // raises this handler again, and the second pass is already in range. Empty or
            // unparsable text is left as is and sent.
            if (int.TryParse(text_count.Text, out _count) && _count > 10000)
            {
                text_count.Text = "10000";
                // The caret is moved to the end, because replacing the text would otherwise move
                // it.
                text_count.CaretIndex = text_count.Text.Length;
            }
            else if (int.TryParse(text_count.Text, out _count) && _count <= 0)
            {
                text_count.Text = "1";
                text_count.CaretIndex = text_count.Text.Length;
            }

            if (curMacroTitle != null)
                KeySet(curMacroTitle, curMacroCode, curMacro.id, macroloopcount: text_count.Text.Trim());
        }
        /// <summary>
        /// Allows only numbers to be entered on the text boxes
        /// </summary>
        /// <param name="sender">the object</param>
        /// <param name="e">the event</param>
        private void text_count_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any typed text containing a character other than 0-9 is rejected before it reaches
            // the box.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }
        #endregion

        #region  Window Close Handle

        /// <summary>
        /// Releasing the mouse anywhere on the page closes the key editor.
        /// </summary>
        private void Page_MouseUp(object sender, MouseButtonEventArgs e)
        {
            tabviewClose();
        }

        /// <summary>
        /// Pressing on the image also closes the key editor.
        /// </summary>
        private void Img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            tabviewClose();
        }
        /// <summary>
        /// close tadview
        /// </summary>
        private void tabviewClose()
        {
            // Besides hiding the panel, clearing selKey and curMacroTitle stops later checkbox,
            // radio and count events from sending for this button.
            ChangeButtonSelect(button_select, false);
            lblUnable.Visibility = Visibility.Collapsed;
            tabview.Visibility = Visibility.Collapsed;
            selKey = Key.None;
            curMacroTitle = null;
        }
        #endregion
    }
}
