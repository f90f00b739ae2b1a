/*
 * Code-behind for a WPF window that only loads its XAML.
 */
using System.Windows;


namespace CyvaLio.Tools
{
    public partial class AutoScrollText : Window
    {
        public AutoScrollText()
        {
            InitializeComponent();
        }
    }
}
