/*
 * WPF code-behind for a page reached through a lazily created shared instance, while the public
 * constructor can still build separate copies.
 */
using System.Windows;
using System.Windows.Controls;

namespace L8Max {
    /// <summary>
    /// Logica di interazione per PageLighting.xaml
    /// </summary>
    public partial class PageLighting : Page {
        private static PageLighting _instance;
        public static PageLighting instance
        {
            get {
                // Created on first read; later reads return that same page.
                if (_instance == null) {
                    _instance = new PageLighting();
                }
                return PageLighting._instance;
            }
        }
        public PageLighting() {
            InitializeComponent();
        }
    }
}
