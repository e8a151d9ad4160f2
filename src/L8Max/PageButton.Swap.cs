/*
 * Swaps the left and right button settings held in the shared Configs.Param object, which is read
 * and written through dynamic members. The swapped fields are title, code, enable, macro_id,
 * macro_loop_count, message, preset_id and preset_txt. A code that begins with "06" is rewritten
 * on the way across rather than copied as it is.
 */
namespace L8Max
{
    public partial class PageButton
    {
        #region
        private void interchange()
        {
            //上
            dynamic title = L8Max.Common.Config.Configs.Param.left.title;
            string code = L8Max.Common.Config.Configs.Param.left.code;
            // A left code starting with "06" keeps its first three characters and takes "200" as
            // the rest; for example "061100" becomes "061200" before it is moved to the right
            // side.
            if(code.StartsWith("06"))
            {
                code = code.Substring(0, 3) + "200";
            }

            dynamic title_right = L8Max.Common.Config.Configs.Param.right.title;
            string code_right = L8Max.Common.Config.Configs.Param.right.code;
            // The right code gets the same treatment with "100", so "061200" becomes "061100"
            // before it is moved to the left side.
            if(code_right.StartsWith("06"))
            {
                code_right = code_right.Substring(0, 3) + "100";
            }


            //下

            dynamic enable = L8Max.Common.Config.Configs.Param.left.enable;
            // Every value from both sides is read into locals before any write, because assigning
            // one side first would overwrite the value the other side still needs.
            dynamic enable_right = L8Max.Common.Config.Configs.Param.right.enable;

            dynamic macro_id = L8Max.Common.Config.Configs.Param.left.macro_id;
            dynamic macro_id_right = L8Max.Common.Config.Configs.Param.right.macro_id;

            dynamic macro_loop_count = L8Max.Common.Config.Configs.Param.left.macro_loop_count;
            dynamic macro_loop_count_loop_right = L8Max.Common.Config.Configs.Param.right.macro_loop_count;

            dynamic message = L8Max.Common.Config.Configs.Param.left.message;
            dynamic message_right = L8Max.Common.Config.Configs.Param.right.message;

            dynamic preset_id = L8Max.Common.Config.Configs.Param.left.preset_id;
            dynamic preset_id_right = L8Max.Common.Config.Configs.Param.right.preset_id;

            dynamic preset_txt = L8Max.Common.Config.Configs.Param.left.preset_txt;
            dynamic preset_txt_right = L8Max.Common.Config.Configs.Param.right.preset_txt;

            /// <summary>
            ///  上
            /// </summary>
            L8Max.Common.Config.Configs.Param.right.title= title;
            L8Max.Common.Config.Configs.Param.left.title= title_right;

            // The codes cross over already rewritten: the right side ends with the "200" form of
            // the old left code, and the left side ends with the "100" form of the old right code.
            L8Max.Common.Config.Configs.Param.right.code= code;
            L8Max.Common.Config.Configs.Param.left.code= code_right;

            /// <summary>
            /// 下
            /// </summary>
            L8Max.Common.Config.Configs.Param.left.enable= enable_right;
            L8Max.Common.Config.Configs.Param.right.enable= enable;

            L8Max.Common.Config.Configs.Param.left.macro_id= macro_id_right;
            L8Max.Common.Config.Configs.Param.right.macro_id= macro_id;

            L8Max.Common.Config.Configs.Param.left.macro_loop_count = macro_loop_count_loop_right;
            L8Max.Common.Config.Configs.Param.right.macro_loop_count = macro_loop_count;

            L8Max.Common.Config.Configs.Param.left.message = message_right;
            L8Max.Common.Config.Configs.Param.right.message = message;

            L8Max.Common.Config.Configs.Param.left.preset_id = preset_id_right;
            L8Max.Common.Config.Configs.Param.right.preset_id = preset_id;

            L8Max.Common.Config.Configs.Param.left.preset_txt = preset_txt_right;
            // Writes go straight to the shared Param object, so later readers of Configs see the
            // swapped sides at once.
            L8Max.Common.Config.Configs.Param.right.preset_txt = preset_txt;
        }
        #endregion
    }
}
