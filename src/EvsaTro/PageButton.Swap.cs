/*
 * Swaps every setting between the left and right entries of Config.Configs.Param in place. Codes
 * starting with "06" have their tail rewritten on the way, so it matches the new side.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using HandyControl.Controls;
using EvsaTro.Common;
using Newtonsoft.Json.Linq;
using Path = System.IO.Path;

namespace EvsaTro;

/// <summary>
/// PageButton.xaml 的交互逻辑
/// </summary>
public partial class PageButton : Page
{
    private void interchange()
    {
        // Left's values are saved first because the next block overwrites them. Without these
        // copies, right would get its own values back.
        var title = Config.Configs.Param.left.title;
        string code = Config.Configs.Param.left.code;
        if (code.StartsWith("06"))
        {
            // This keeps the first three characters and replaces the rest, so "06A999" becomes
            // "06A200" on its way to right. A code shorter than three characters throws here.
            code = code.Substring(0, 3) + "200";
        }//转码协议退 换

        var enable = Config.Configs.Param.left.enable;
        //macro_id
        var macroId = Config.Configs.Param.left.macro_id;
        //macro_loop_count
        var macroLoopCount = Config.Configs.Param.left.macro_loop_count;
        var messagee = Config.Configs.Param.left.message;
        //preset_id
        var presetId = Config.Configs.Param.left.preset_id;
        //preset_txt
        var presetTxt = Config.Configs.Param.left.preset_txt;

        Config.Configs.Param.left.title = Config.Configs.Param.right.title;
        string right = Config.Configs.Param.right.code;
        if (right.StartsWith("06"))
        {
            // This mirrors the left rewrite, so "06A999" becomes "06A100" before it lands in left.
            right = right.Substring(0, 3) + "100";
        }//转码协议退 换
        Config.Configs.Param.left.code = right;
        Config.Configs.Param.left.enable = Config.Configs.Param.right.enable;
        Config.Configs.Param.left.macro_id = Config.Configs.Param.right.macro_id;
        Config.Configs.Param.left.macro_loop_count = Config.Configs.Param.right.macro_loop_count;
        Config.Configs.Param.left.message = Config.Configs.Param.right.message;
        Config.Configs.Param.left.preset_id = Config.Configs.Param.right.preset_id;
        Config.Configs.Param.left.preset_txt = Config.Configs.Param.right.preset_txt;

        // These values come from the saved locals, since left now holds right's data.
        Config.Configs.Param.right.title = title;
        Config.Configs.Param.right.code = code;
        Config.Configs.Param.right.enable = enable;
        Config.Configs.Param.right.macro_id = macroId;
        Config.Configs.Param.right.macro_loop_count = macroLoopCount;
        Config.Configs.Param.right.message = messagee;
        Config.Configs.Param.right.preset_id = presetId;
        Config.Configs.Param.right.preset_txt = presetTxt;
    }
}
