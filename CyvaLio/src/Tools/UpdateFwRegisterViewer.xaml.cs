/*
 * Opens a WPF window whose XAML-declared bindings read from its own newly created view model.
 */
using System.Windows;

namespace CyvaLio.Tools
{
    /// <summary>
    /// Interaction logic for UpdateFwRegisterViewer.xaml
    /// </summary>
    public partial class UpdateFwRegisterViewer : Window
    {
        public UpdateFwRegisterViewer()
        {
            InitializeComponent();

            // Each window gets a new view model, so two open viewers share no state through it.
            DataContext = new UpdateFwRegisterViewerViewModel();
        }
    }
}
