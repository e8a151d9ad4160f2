using System.Windows;
using System.Windows.Controls;
using Microsoft.CSharp.RuntimeBinder;

namespace L8Max
{
    /// <summary>
    /// Logica di interazione per PageButton.xaml
    /// </summary>
    public partial class PageButton : Page
    {
    }
}
