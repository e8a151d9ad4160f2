/*
 * A WPF page that keeps one shared instance, created the first time instance is read and returned
 * on every later read.
 */
using System.Windows;
using System.Windows.Controls;

namespace L8Max
{
    /// <summary>
    /// PageSet.xaml 的交互逻辑
    /// </summary>
    public partial class PageSet : Page
    {
        public static PageSet instance
        {
            get
            {
                // Only the first read builds the page, so its XAML loads at that moment.
                if (_instance == null)
                    _instance = new PageSet();
                return PageSet._instance;
            }
        }

        private static PageSet _instance;

        public PageSet()
        {
            InitializeComponent();
        }
    }
}
