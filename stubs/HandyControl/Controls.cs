// Stand-in for the HandyControl WPF control library (not served by NuGet). It holds only what the
// program uses: each control is a plain subclass of the WPF control it stands for.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Controls
{
    // Main window base (L8Driver/DeviceListWindow).
    public class Window : System.Windows.Window
    {
    }

    // hc:ComboBox in the macro and performance pages; built in code in DrateMex3950/PageButton.Layout.
    public class ComboBox : System.Windows.Controls.ComboBox
    {
    }

    // hc:TextBox in the performance pages and L7DorriRix/PageButton; built in code in DrateMex3950/PageButton.Layout.
    public class TextBox : System.Windows.Controls.TextBox
    {
    }

    // Holds the navigation Frame of each MainPage; shows its content as a ContentControl does.
    public class TransitioningContentControl : System.Windows.Controls.ContentControl
    {
    }

    // Type of the sideMenuItem field in the MainPage files.
    public class SideMenuItem : System.Windows.Controls.MenuItem
    {
    }

    // hc:ColorPicker on the lighting pages (L8Max/PageLighting, L8Air/PageLighting).
    public class ColorPicker : System.Windows.Controls.Control
    {
    }

    // hc:BorderElement.CornerRadius attached property set on hc:TextBox in L7DorriRix/PageButton.xaml.
    public static class BorderElement
    {
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.RegisterAttached(
            "CornerRadius", typeof(CornerRadius), typeof(BorderElement), new FrameworkPropertyMetadata(new CornerRadius()));

        public static void SetCornerRadius(DependencyObject element, CornerRadius value)
        {
            element.SetValue(CornerRadiusProperty, value);
        }

        public static CornerRadius GetCornerRadius(DependencyObject element)
        {
            return (CornerRadius)element.GetValue(CornerRadiusProperty);
        }
    }
}
