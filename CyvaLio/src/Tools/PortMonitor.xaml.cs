using System.Windows;
using CyvaLio.Utility;

namespace CyvaLio.Tools
{
    /// <summary>
    /// Lists the frames sent to and received from the device, decoded.
    /// </summary>
    public partial class PortMonitor : Window
    {
        public PortMonitor()
        {
            InitializeComponent();
            DataContext = PortMonitorViewModel.Instance;
        }
    }
}
