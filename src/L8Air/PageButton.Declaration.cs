using HandyControl.Controls;
using L8Air;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Window = System.Windows.Window;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace L8Air
{
	public partial class PageButton : System.Windows.Controls.Page
	{
	}
}
