/*
 * Turns keystrokes, modifier checkboxes and list, macro, preset and repeat-mode choices into
 * KeySet calls for the button held in button_select. The handlers share listSystemKey,
 * dic_escapes, checkedCount, selKey, curMacro and curMacroTitle, and whichever handler runs first
 * creates dic_escapes and listSystemKey. The keystroke and checkbox paths both end in
 * SendKeyGroup, which rebuilds the label and HID code from listSystemKey and text_custom.
 * MatchCustomKey reloads that state from the button's current label, and tabviewClose clears the
 * selection so later radio or count changes stop sending.
 */
using EvsaTro.Common;
using L8Driver;
using L8Max;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvsaTro
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        /// <summary>
        /// 自定义键值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewKeyDown( object sender, KeyEventArgs e )
        {

            // dic_escapes maps a Key name to its display text and is built once from the escapes
            // entries.
            if ( dic_escapes == null )
            {
                dic_escapes = new Dictionary<string, string> { };
                foreach ( var escape in escapes )
                {
                    // Only entries with exactly two space-separated parts are kept; any other
                    // entry is skipped.
                    string[] content = escape.Split( ' ' );
                    if ( content.Length == 2 )
                    {
                        dic_escapes.Add( content[ 0 ], content[ 1 ] );
                    }
                }
            }
            // Alt combinations arrive as Key.System, so the real key is read from SystemKey.
            Key curKey = e.Key == Key.System ? e.SystemKey : e.Key;
            if ( listSystemKey == null )
            {
                listSystemKey = new List<Key> { };
            }
            // Modifier keys only change listSystemKey and never become the main key or the text in
            // the box.
            if ( systemKeys.Contains( curKey ) )
            {
                if ( e.IsDown )
                {
                    bool exist = false;
                    foreach ( var key in listSystemKey )
                    {
                        // Keys are compared by the last three letters of their names, so LeftCtrl
                        // and RightCtrl both give "trl" and count as one modifier. Holding both
                        // Ctrl keys therefore stores only the first one.
                        string substring = curKey.ToString().ToLower().Substring( curKey.ToString().Length - 3, 3 );
                        if ( key.ToString().ToLower().Contains( substring ) )
                        {
                            exist = true;
                            break;
                        }
                    }
                    if ( !exist )
                    {
                        listSystemKey.Add( curKey );
                    }
                }
                else
                {
                    // The release path removes only the exact key. It does not use the suffix
                    // match.
                    if ( listSystemKey.Contains( curKey ) )
                    {
                        listSystemKey.Remove( curKey );
                    }
                }

                // A Win key press sends the modifier set at once, with no main key; its release
                // sends nothing, so that binding stays.
                if ( e.IsDown && ( curKey == Key.LWin || curKey == Key.RWin ) )
                {
                    SendKeyGroup( Key.None );
                }
            }
            else
            {
                TextBox textbox = (TextBox)sender;
                int enumValue = (int)curKey;
                string content = string.Empty;
                // An escape entry takes precedence. Otherwise D0–D9 become digits (Key.D7 gives
                // "7"), and NumPad names lose their prefix (NumPad5 gives "5").
                if ( dic_escapes.ContainsKey( curKey.ToString() ) )
                {
                    content = dic_escapes[ curKey.ToString() ];
                }
                else
                {
                    if ( enumValue >= (int)Key.D0 && enumValue <= (int)Key.D9 )
                    {
                        content = ( enumValue - (int)Key.D0 ).ToString();
                    }
                    else
                    {
                        content = curKey.ToString();
                    }
                    content = content.Replace( "NumPad", "" );
                }
                // Held modifiers are shown on the checkboxes. This also trims the list to three
                // entries before the label is built.
                if ( listSystemKey.Count > 0 )
                {
                    CheckSelectedSystemKey();
                }
                textbox.Text = content;
                // selKey is kept so that a later checkbox click can resend the same main key with
                // the new modifier set.
                selKey = curKey;
                SendKeyGroup( curKey );
            }
            // Marking the event handled stops the TextBox from inserting the typed character, so
            // the text set above is all it shows.
            e.Handled = true;
        }
        /// <summary>
        /// 点击自定键值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Checkbox_Click( object sender, RoutedEventArgs e )
        {
            if ( listSystemKey == null )
            {
                listSystemKey = new List<Key> { };
            }
            if ( dic_escapes == null )
            {
                dic_escapes = new Dictionary<string, string> { };
                foreach ( var escape in escapes )
                {
                    string[] content = escape.Split( ' ' );
                    if ( content.Length == 2 )
                    {
                        dic_escapes.Add( content[ 0 ], content[ 1 ] );
                    }
                }
            }
            CheckBox checkbox = (CheckBox)sender;
            // WPF raises Checked before Click. When three modifiers are already counted,
            // Checkbox_SystemKey_Checked has already unticked the box, so this branch is not
            // reached for a fourth box.
            if ( checkbox.IsChecked.Value )
            {
                if ( listSystemKey.Count >= 3 )
                {
                    return;
                }
                // Tag is a 1-based index into checkKeys. MatchCustomKey uses 0 for Ctrl, 1 for
                // Alt, 2 for Shift and 3 for Win.
                listSystemKey.Add( checkKeys[ int.Parse( checkbox.Tag.ToString() ) - 1 ] );

            }
            else
            {
                // Unticking removes every entry with the same three-letter suffix, so unticking
                // Ctrl drops both LeftCtrl and RightCtrl.
                Key key = checkKeys[ int.Parse( checkbox.Tag.ToString() ) - 1 ];
                List<Key> list = new List<Key> { };
                foreach ( var item in listSystemKey )
                {
                    string substring = key.ToString().ToLower().Substring( key.ToString().Length - 3, 3 );
                    if ( !item.ToString().ToLower().Contains( substring ) )
                    {
                        list.Add( item );
                    }
                }
                listSystemKey = list;
            }
            checkedCount = listSystemKey.Count;
            // The main key is resent with the new modifier set. When no key has been chosen,
            // selKey is Key.None.
            SendKeyGroup( selKey );
        }
        /// <summary>
        /// 选中计数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Checkbox_SystemKey_Checked( object sender, RoutedEventArgs e )
        {
            if ( listSystemKey == null )
            {
                checkedCount = 0;
                listSystemKey = new List<Key> { };
            }
            // When three modifiers are already counted, this unticks the fourth box as soon as it
            // is ticked.
            if ( checkedCount >= 3 )
            {
                CheckBox checkBox = (CheckBox)sender;
                checkBox.IsChecked = false;
                e.Handled = true;
            }
        }
        /// <summary>
        /// 选中逻辑
        /// </summary>
        private void CheckSelectedSystemKey()
        {
            string stringKey = string.Empty;
            checkedCount = 0;
            var tempKeys = listSystemKey;
            // Only the first three held modifiers are kept. With four keys held, for example, the
            // fourth is discarded from listSystemKey.
            if ( tempKeys.Count > 3 )
            {
                listSystemKey = new List<Key> { };
                for ( int i = 0; i < 3; i++ )
                {
                    Key key = tempKeys[ i ];
                    listSystemKey.Add( key );
                }
            }
            // All boxes are cleared first, so only the modifiers still in the list end up ticked.
            InitCustomKeyGroup();
            foreach ( var item in listSystemKey )
            {
                // Every key in listSystemKey must have an entry in dic_escapes, or the indexer
                // throws KeyNotFoundException.
                stringKey += dic_escapes[ item.ToString() ] + '+';
                // The box is chosen from the escape text and not from the Key. Ctrl is tested
                // first, then Shift, Alt and Win.
                if ( dic_escapes[ item.ToString() ].ToLower().Contains( "ctrl" ) )
                {
                    Check_Ctrl.IsChecked = true;
                    checkedCount++;
                }
                else if ( dic_escapes[ item.ToString() ].ToLower().Contains( "shift" ) )
                {
                    Check_Shift.IsChecked = true;
                    checkedCount++;
                }
                else if ( dic_escapes[ item.ToString() ].ToLower().Contains( "alt" ) )
                {
                    Check_Alt.IsChecked = true;
                    checkedCount++;
                }
                else if ( dic_escapes[ item.ToString() ].ToLower().Contains( "win" ) )
                {
                    Check_Win.IsChecked = true;
                    checkedCount++;
                }
            }
        }
        /// <summary>
        /// 发送指令逻辑
        /// </summary>
        /// <param name="curKey"></param>
        private void SendKeyGroup( Key curKey )
        {
            string stringKey = string.Empty;
            foreach ( var item in listSystemKey )
            {
                // Each modifier's escape text is followed by '+'. For example, with texts "Ctrl"
                // and "Shift" and text_custom "A", the label is "Ctrl+Shift+A".
                stringKey += dic_escapes[ item.ToString() ] + '+';
            }
            // TrimEnd drops the trailing '+' when text_custom is empty, so a Win-only binding is
            // labelled with the Win text alone. The HID code comes from the virtual key of curKey
            // plus eight flags, one for each left or right modifier.
            KeySet( ( stringKey + text_custom.Text ).TrimEnd( '+' ), HidMouseList.GetHidCode( KeyInterop.VirtualKeyFromKey( curKey ), false, listSystemKey.Contains( Key.LeftCtrl ), listSystemKey.Contains( Key.LeftShift ), listSystemKey.Contains( Key.LeftAlt ), listSystemKey.Contains( Key.LWin ), listSystemKey.Contains( Key.RightCtrl ), listSystemKey.Contains( Key.RightShift ), listSystemKey.Contains( Key.RightAlt ), listSystemKey.Contains( Key.RWin ) ) );
        }
        /// <summary>
        /// 初始化选中状态
        /// </summary>
        private void InitCustomKeyGroup()
        {
            // This resets only the boxes and the count; listSystemKey is left unchanged.
            checkedCount = 0;
            Check_Ctrl.IsChecked = Check_Shift.IsChecked = Check_Win.IsChecked = Check_Alt.IsChecked = false;
        }
        /// <summary>
        /// 匹配按键
        /// </summary>
        private void MatchCustomKey()
        {
            // All editor state is reset before parsing, so nothing from the previous button
            // carries over.
            listSystemKey = new List<Key> { };
            InitCustomKeyGroup();
            text_custom.Text = "";
            selKey = Key.None;
            string content = ( (TextBlock)button_select.Content ).Text;
            // The button label is split on '+'. For example, "Ctrl+Alt+F5" ticks Ctrl and Alt,
            // adds checkKeys[0] and checkKeys[1], and puts "F5" in text_custom.
            string[] keys = content.Split( '+' );
            for ( int i = 0; i < keys.Length; i++ )
            {
                string key = keys[ i ];
                switch ( key.Trim().ToLower() )
                {
                    case "win":
                        Check_Win.IsChecked = true;
                        listSystemKey.Add( checkKeys[ 3 ] );
                        break;
                    case "ctrl":
                        Check_Ctrl.IsChecked = true;
                        listSystemKey.Add( checkKeys[ 0 ] );
                        break;
                    case "alt":
                        Check_Alt.IsChecked = true;
                        listSystemKey.Add( checkKeys[ 1 ] );

                        break;
                    case "shift":
                        listSystemKey.Add( checkKeys[ 2 ] );
                        Check_Shift.IsChecked = true;
                        break;
                    default:
                        // A segment that is Chinese text or a predefined key name is not treated
                        // as a main key. If several segments qualify, the last one wins.
                        if ( !key.isChinese() && !listPredefine.Contains( key ) )
                        {
                            text_custom.Text = key;
                            // A one-character key is converted by KeyConverter and a longer name
                            // such as "F5" is parsed as a Key name. An unknown one gives Key.None.
                            if ( text_custom.Text.Length == 1 )
                            {
                                try
                                {
                                    KeyConverter keyConverter = new KeyConverter();
                                    selKey = (Key)keyConverter.ConvertFromString( key );
                                }
                                catch ( Exception )
                                {
                                    selKey = Key.None;
                                }
                            }
                            else
                            {
                                Enum.TryParse( key, out selKey );
                            }
                        }
                        break;
                }
            }
            // The boxes ticked from the label count toward the limit of three.
            checkedCount = listSystemKey.Count;
        }
        /// <summary>
        /// 录制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void list_record_SelectionChanged( object sender, System.Windows.Controls.SelectionChangedEventArgs e )
        {
            if ( e.AddedItems.Count > 0 )
            {
                RecordFiles files = (RecordFiles)e.AddedItems[ 0 ];
                // The module id is the last character of the record title, so a title ending in
                // "2" selects module "2". The title must not be empty.
                Config.Configs.Module.module = files.title.Substring( files.title.Length - 1 );
                Config.SaveModule();
                // The data is reloaded and the page rebuilt with null arguments before other
                // listeners are told through the MODULECHANGE notification.
                JsonData.Init();
                Page_Loaded( null, null );
                CZNotification.Post( "MODULECHANGE", true );
            }
        }
        /// <summary>
        /// 预置按键列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void list_box_SelectionChanged( object sender, System.Windows.Controls.SelectionChangedEventArgs e )
        {
            if ( e.AddedItems.Count > 0 )
            {
                PredefinedKey key = (PredefinedKey)e.AddedItems[ 0 ];
                // Entries are matched by their localized names: "custom" opens the editor,
                // "default" restores the default binding, and any other entry applies its own name
                // and code.
                if ( key.name.Equals( L8Driver.Utility.LanguageString( "button_custom" ) ) )
                {
                    custom.Visibility = Visibility.Visible;
                    MatchCustomKey();
                }
                else if ( key.name.Equals( L8Driver.Utility.LanguageString( "button_default" ) ) )
                {
                    custom.Visibility = Visibility.Collapsed;
                    KeySet_Default();
                    RefreshButtonTitle();
                }
                else
                {
                    custom.Visibility = Visibility.Collapsed;
                    text_custom.Focus();
                    KeySet( key.name, key.code );
                }
            }
        }
        /// <summary>
        /// 切换宏选项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void combo_Macros_SelectionChanged( object sender, System.Windows.Controls.SelectionChangedEventArgs e )
        {
            if ( e.AddedItems.Count > 0 )
            {
                curMacro = new Macro { };
                curMacroTitle = (string)e.AddedItems[ 0 ];
                // The macro is looked up by title and the last match is used. If there is no
                // match, an empty Macro is used.
                foreach ( var item in JsonData.mouseMacro )
                {
                    if ( item.title == curMacroTitle )
                    {
                        curMacro = item;
                    }
                }
                // A macro with no steps can still be assigned, but the warning label shows its
                // title.
                if ( curMacro.MacroInfos.Length == 0 )
                {
                    lblUnable.Content = string.Format( (string)( Application.Current.Resources[ "button_macro_tips4" ] ), curMacro.title );
                    lblUnable.Visibility = Visibility.Visible;
                }
                else
                {
                    lblUnable.Visibility = Visibility.Collapsed;
                }

                // The repeat value follows the radio buttons: "0" for default, "10001" for press,
                // "10002" for release, or the typed count.
                string loopCount = "0";
                if ( radio_press.IsChecked.Value )
                {
                    loopCount = "10001";
                }
                else if ( radio_release.IsChecked.Value )
                {
                    loopCount = "10002";
                }
                else if ( radio_count.IsChecked.Value )
                {
                    loopCount = text_count.Text.Trim();
                }
                // The macro code embeds the button tag padded to two digits. For example, tag 3
                // gives "100377".
                curMacroCode = "10" + button_select.Tag.ToString().PadLeft( 2, '0' ) + "77";
                KeySet( curMacroTitle, curMacroCode, curMacro.id, "", "", "", loopCount );
            }
        }
        /// <summary>
        ///  切换预设操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void combo_Preset_SelectionChanged( object sender, System.Windows.Controls.SelectionChangedEventArgs e )
        {
            if ( e.AddedItems.Count > 0 )
            {
                PresetText text = new PresetText { };
                string select = (string)e.AddedItems[ 0 ];
                foreach ( var item in JsonData.mousePresetText )
                {
                    if ( item.title == select )
                    {
                        text = item;
                    }
                }
                // Unlike the macro code, the tag is not padded here, so tag 4 gives "062400". An
                // unmatched title sends an empty PresetText's id and content.
                KeySet( select, string.Format( "062{0}00", button_select.Tag ), "", "", text.id, text.content );
            }
        }
        /// <summary>
        /// 切换宏模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radio_Checked( object sender, RoutedEventArgs e )
        {
            string loopCount = "0";
            RadioButton radioButton = (RadioButton)sender;
            // The four radio buttons are cleared by hand according to Tag, so only the one clicked
            // stays checked.
            radioButton.IsChecked = true;
            switch ( radioButton.Tag.ToString() )
            {
                case "0":
                    radio_count.IsChecked = radio_release.IsChecked = radio_press.IsChecked = false;
                    break;
                case "1":
                    radio_count.IsChecked = radio_release.IsChecked = radio_default.IsChecked = false;
                    loopCount = "10001";
                    break;
                case "2":
                    radio_count.IsChecked = radio_default.IsChecked = radio_press.IsChecked = false;
                    loopCount = "10002";
                    break;
                case "3":
                    radio_default.IsChecked = radio_release.IsChecked = radio_press.IsChecked = false;
                    loopCount = text_count.Text.Trim();
                    break;
            }
            // curMacroTitle is null until a macro is chosen and again after tabviewClose, so
            // nothing is sent in those states.
            if ( curMacroTitle != null )
            {
                KeySet( curMacroTitle, curMacroCode, curMacro.id, "", "", "", loopCount );
            }
        }
        /// <summary>
        /// 切换宏数量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void text_count_TextChanged( object sender, TextChangedEventArgs e )
        {
            // Any edit to the count switches to count mode.
            radio_count.IsChecked = true;
            radio_default.IsChecked = radio_release.IsChecked = radio_press.IsChecked = false;
            // The count is clamped to 1–10000: "20000" becomes "10000" and "0" becomes "1".
            // Setting Text raises this handler again with the clamped value, and the caret moves
            // to the end. Text that does not parse, such as an empty box, is sent as it stands.
            if ( int.TryParse( text_count.Text, out int count ) )
            {
                if ( count > 10000 )
                {
                    text_count.Text = "10000";
                    text_count.CaretIndex = text_count.Text.Length;
                }
                else if ( count <= 0 )
                {
                    text_count.Text = "1";
                    text_count.CaretIndex = text_count.Text.Length;
                }
            }
            if ( curMacroTitle != null )
            {
                KeySet( curMacroTitle, curMacroCode, curMacro.id, "", "", "", text_count.Text.Trim() );
            }
        }
        /// <summary>
        /// 只允许输入数字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void text_count_PreviewTextInput( object sender, TextCompositionEventArgs e )
        {
            // Input containing any character other than a digit is rejected.
            e.Handled = new Regex( "[^0-9]+" ).IsMatch( e.Text );
        }
        /// <summary>
        /// 关闭修改弹窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_MouseUp( object sender, MouseButtonEventArgs e )
        {
            tabviewClose();
        }
        /// <summary>
        /// 关闭修改弹窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Img_MouseDown( object sender, MouseButtonEventArgs e )
        {
            tabviewClose();
        }
        private void tabviewClose()
        {
            // Clearing selKey and curMacroTitle stops later radio or count changes from sending a
            // binding to a button that is no longer selected.
            ChangeButtonSelect( button_select, false );
            lblUnable.Visibility = Visibility.Collapsed;
            tabview.Visibility = Visibility.Collapsed;
            selKey = Key.None;
            curMacroTitle = null;
        }
    }
}
