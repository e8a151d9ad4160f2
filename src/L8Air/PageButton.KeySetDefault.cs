/*
 * Resets one button's key assignment to its defaults in the shared Common.Config.Configs.Param
 * object, choosing the button by the Tag of button_select. The method only changes those in-memory
 * fields and neither saves the configuration nor redraws the page, so a caller that wants the
 * reset shown or kept must do that afterwards. Every handled button gets the same treatment: the
 * title is copied from default_title, code becomes "ffffff", and the macro, message and preset
 * fields are emptied.
 */
using System.Windows.Controls;

namespace L8Air
{
    public partial class PageButton : Page
    {
        /// <summary>
        /// 選択したボタンのキー設定を初期値に戻す
        /// </summary>
        private void KeySet_Default()
        {
            // 選択したボタンタグ取得
            if (button_select.Tag is null)
                return;

            // The Tag is compared as a string, so a Tag such as the integer 3 still matches case
            // "3"; a null Tag has already returned above.
            switch (button_select.Tag.ToString())
            {
                // Tag "1" maps to the left entry; each case touches only its own entry and leaves
                // the others unchanged.
                case "1":
                    Common.Config.Configs.Param.left.title = Common.Config.Configs.Param.left.default_title;
                    // Every case writes the same literal "ffffff" to code, so changing the default
                    // means editing all six cases.
                    Common.Config.Configs.Param.left.code = "ffffff";
                    // The remaining fields are set to empty strings rather than null, including
                    // macro_loop_count, which is kept as a string.
                    Common.Config.Configs.Param.left.macro_id = "";
                    Common.Config.Configs.Param.left.message = "";
                    Common.Config.Configs.Param.left.macro_loop_count = "";
                    Common.Config.Configs.Param.left.preset_id = "";
                    Common.Config.Configs.Param.left.preset_txt = "";
                    break;
                case "2":
                    Common.Config.Configs.Param.right.title = Common.Config.Configs.Param.right.default_title;
                    Common.Config.Configs.Param.right.code = "ffffff";
                    Common.Config.Configs.Param.right.macro_id = "";
                    Common.Config.Configs.Param.right.macro_loop_count = "";
                    Common.Config.Configs.Param.right.message = "";
                    Common.Config.Configs.Param.right.preset_id = "";
                    Common.Config.Configs.Param.right.preset_txt = "";
                    break;
                case "3":
                    Common.Config.Configs.Param.wheel_click.title = Common.Config.Configs.Param.wheel_click.default_title;
                    Common.Config.Configs.Param.wheel_click.code = "ffffff";
                    Common.Config.Configs.Param.wheel_click.macro_id = "";
                    Common.Config.Configs.Param.wheel_click.macro_loop_count = "";
                    Common.Config.Configs.Param.wheel_click.message = "";
                    Common.Config.Configs.Param.wheel_click.preset_id = "";
                    Common.Config.Configs.Param.wheel_click.preset_txt = "";
                    break;
                // The mapping is not in order: Tag "6" resets key_5 while Tag "7" resets key_4.
                case "6":
                    Common.Config.Configs.Param.key_5.title = Common.Config.Configs.Param.key_5.default_title;
                    Common.Config.Configs.Param.key_5.code = "ffffff";
                    Common.Config.Configs.Param.key_5.macro_id = "";
                    Common.Config.Configs.Param.key_5.macro_loop_count = "";
                    Common.Config.Configs.Param.key_5.message = "";
                    Common.Config.Configs.Param.key_5.preset_id = "";
                    Common.Config.Configs.Param.key_5.preset_txt = "";
                    break;
                case "7":
                    Common.Config.Configs.Param.key_4.title = Common.Config.Configs.Param.key_4.default_title;
                    Common.Config.Configs.Param.key_4.code = "ffffff";
                    Common.Config.Configs.Param.key_4.macro_id = "";
                    Common.Config.Configs.Param.key_4.macro_loop_count = "";
                    Common.Config.Configs.Param.key_4.message = "";
                    Common.Config.Configs.Param.key_4.preset_id = "";
                    Common.Config.Configs.Param.key_4.preset_txt = "";
                    break;
                case "8":
                    Common.Config.Configs.Param.dpi_key.title = Common.Config.Configs.Param.dpi_key.default_title;
                    Common.Config.Configs.Param.dpi_key.code = "ffffff";
                    Common.Config.Configs.Param.dpi_key.macro_id = "";
                    Common.Config.Configs.Param.dpi_key.macro_loop_count = "";
                    Common.Config.Configs.Param.dpi_key.message = "";
                    Common.Config.Configs.Param.dpi_key.preset_id = "";
                    Common.Config.Configs.Param.dpi_key.preset_txt = "";
                    break;
                // Any other Tag, including "4" and "5", matches no case, so the method returns
                // without changing anything.
                default:
                    break;
            }
        }
    }
}
