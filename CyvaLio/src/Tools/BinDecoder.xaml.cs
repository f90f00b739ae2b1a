/*
 * Code-behind for a WPF window that binds a new BinDecoderViewModel.
 */
using System.Windows;

namespace CyvaLio.Tools
{
    public partial class BinDecoder : Window
    {

        public BinDecoder()
        {
            InitializeComponent();
            this.DataContext = new BinDecoderViewModel();
        }

    }
}
