using System.Windows;

namespace CyvaLio
{
    /// <summary>
    /// Tools run on the connected device.
    /// </summary>
    public partial class ToolsWindow : Window
    {
        public ToolsWindow()
        {
            InitializeComponent();
            DataContext = new ToolsWindowViewModel();
        }
    }
}
