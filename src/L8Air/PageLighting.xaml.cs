/*
 * Lazily creates one PageLighting page and hands that same page out through the static instance
 * property, so callers reuse it rather than building new ones.
 */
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
	public partial class PageLighting : Page
	{
		private static PageLighting _instance;

		public static PageLighting instance
		{
			get
			{
				// The first read creates and stores the page, and later reads return that stored
				// object.
				if (_instance == null)
				{
					_instance = new PageLighting();
				}
				return _instance;
			}
		}

		public PageLighting()
		{
			InitializeComponent();
		}
	}
}
