/*
 * Loads the window's XAML layout, then sets a new MC608RecoveryViewModel as its binding source.
 */
using System.Windows;

namespace CyvaLio.Tools
{
    public partial class MC608Recovery : Window
    {
        public MC608Recovery()
        {
            InitializeComponent();
            DataContext = new MC608RecoveryViewModel();
        }
    }
}
