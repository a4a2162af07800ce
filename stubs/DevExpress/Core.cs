// Stand-in for DevExpress.Xpf.Core: only what DXMainWindow uses, built on plain WPF controls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/docking", "DevExpress.Xpf.Docking")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]

namespace DevExpress.Xpf.Core
{
    public class DXWindow : Window
    {
    }

    public static class DXMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // Shows the plain WPF MessageBox, without the DevExpress theme that the real
            // DXMessageBox applies.
            return MessageBox.Show(messageBoxText, caption, button, icon);
        }
    }

    public class SimpleButton : Button
    {
    }
}
