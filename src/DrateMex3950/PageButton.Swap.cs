/*
 * Swaps the left and right parameter groups in the shared dynamic Config.Configs object: title,
 * code, enable flag, macro id, macro loop count, message and preset fields. Left values are cached
 * in locals before right's values overwrite them, then written into the right group. Codes
 * starting with "06" get their tail rewritten for their new side.
 */
using System;
using System.Windows;
using DrateMex3950.Common;
using System.Windows.Controls;
using DrateMex3950;

namespace DrateMex3950
{
    /// <summary>
    /// PageButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageButton : Page
    {
        private void interchange()
        {
            dynamic configs = Config.Configs;

            //左侧数据
            dynamic left_title = configs.Param.left.title;
            string left_code = configs.Param.left.code;

            // A left code such as "06x123" becomes "06x200" as it moves right; a code of exactly
            // "06" makes Substring(0, 3) throw ArgumentOutOfRangeException.
            if (left_code.StartsWith("06"))
            {
                left_code = left_code.Substring(0, 3) + "200";
            }

            dynamic left_enable = configs.Param.left.enable;//左侧数据使能
            dynamic left_macro_id = configs.Param.left.macro_id;//左侧宏id
            dynamic left_macro_loop_count = configs.Param.left.macro_loop_count;//左侧宏轮数
            dynamic left_message = configs.Param.left.message;
            dynamic left_preset_id = configs.Param.left.preset_id;//左侧预置电平
            dynamic left_preset_txt = configs.Param.left.preset_txt;//左侧文本

            // Safe to overwrite only because left_title was read above.
            configs.Param.left.title = configs.Param.right.title;

            //右侧数据
            string right_code = configs.Param.right.code;

            if (right_code.StartsWith("06"))
            {
                // Mirror rule: "06x200" moving left becomes "06x100".
                right_code = right_code.Substring(0, 3) + "100";
            }
            configs.Param.left.code = right_code;
            configs.Param.left.enable = configs.Param.right.enable;
            configs.Param.left.macro_id = configs.Param.right.macro_id;//左侧宏id
            configs.Param.left.macro_loop_count = configs.Param.right.macro_loop_count;//左侧宏轮数
            configs.Param.left.message = configs.Param.right.message;
            configs.Param.left.preset_id = configs.Param.right.preset_id;//左侧预置电平
            configs.Param.left.preset_txt = configs.Param.right.preset_txt;//左侧文本

            // Cached left values complete the swap.
            configs.Param.right.title = left_title;
            configs.Param.right.code = left_code;
            configs.Param.right.enable = left_enable;
            configs.Param.right.macro_id = left_macro_id;//右测宏id
            configs.Param.right.macro_loop_count = left_macro_loop_count;//右侧宏轮数
            configs.Param.right.message = left_message;
            configs.Param.right.preset_id = left_preset_id;//右侧预置电平
            configs.Param.right.preset_txt = left_preset_txt;//右侧文本
        }
    }
}
