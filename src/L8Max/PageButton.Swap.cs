namespace L8Max
{
    public partial class PageButton
    {
        #region
        /// <summary>
        /// Swaps every setting between the left and right button. All values are read before any is
        /// written; writing first would overwrite one side before it is copied to the other.
        /// </summary>
        private void interchange()
        {
            //上
            dynamic pass = L8Max.Common.Config.Configs.Param.left.title;
            string color = L8Max.Common.Config.Configs.Param.left.code;
            // A code starting with "06" must be at least three characters long, and no code may be
            // null, or this check and the cut below throw.
            if(color.StartsWith("06"))
            {
                // The left code goes to the right side, so it gets the "200" ending: "0611"
                // becomes "061200". Everything after the third character is dropped.
                color = color.Substring(0, 3) + "200";
            }

            dynamic passright = L8Max.Common.Config.Configs.Param.right.title;
            string colorright = L8Max.Common.Config.Configs.Param.right.code;
            if(colorright.StartsWith("06"))
            {
                // The right code goes to the left side, so it gets the "100" ending.
                colorright = colorright.Substring(0, 3) + "100";
            }


            //下

            dynamic passdown = L8Max.Common.Config.Configs.Param.left.enable;
            dynamic colordown = L8Max.Common.Config.Configs.Param.right.enable;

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
            L8Max.Common.Config.Configs.Param.right.title= pass;
            L8Max.Common.Config.Configs.Param.left.title= passright;

            L8Max.Common.Config.Configs.Param.right.code= color;
            L8Max.Common.Config.Configs.Param.left.code= colorright;

            /// <summary>
            /// 下
            /// </summary>
            L8Max.Common.Config.Configs.Param.left.enable= colordown;
            L8Max.Common.Config.Configs.Param.right.enable= passdown;

            L8Max.Common.Config.Configs.Param.left.macro_id= macro_id_right;
            L8Max.Common.Config.Configs.Param.right.macro_id= macro_id;

            L8Max.Common.Config.Configs.Param.left.macro_loop_count = macro_loop_count_loop_right;
            L8Max.Common.Config.Configs.Param.right.macro_loop_count = macro_loop_count;

            L8Max.Common.Config.Configs.Param.left.message = message_right;
            L8Max.Common.Config.Configs.Param.right.message = message;

            L8Max.Common.Config.Configs.Param.left.preset_id = preset_id_right;
            L8Max.Common.Config.Configs.Param.right.preset_id = preset_id;

            L8Max.Common.Config.Configs.Param.left.preset_txt = preset_txt_right;
            L8Max.Common.Config.Configs.Param.right.preset_txt = preset_txt;
        }
        #endregion
    }
}
