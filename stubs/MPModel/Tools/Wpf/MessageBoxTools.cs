// Stand-in for MPModel's MessageBoxTools (the outside MPModel library can't be had here).
// It shows a WPF box, which does not exist under Mono.
using System.Windows;

namespace MPModel.Tools.Wpf
{
    public enum EModalMessageBoxButton
    {
        Ok
    }

    public static class MessageBoxTools
    {
        public static void ShowModal(string text, string caption, EModalMessageBoxButton button, MessageBoxImage image)
        {
            MessageBox.Show(text, caption, MessageBoxButton.OK, image);
        }
    }
}
