/*
 * Builds the window's XAML UI, then binds it to a new view model.
 */
using System.Windows;

namespace CyvaLio;

public partial class AdvancedToolsWindow : Window
{
    public AdvancedToolsWindow()
    {
        InitializeComponent();
        DataContext = new AdvancedToolsWindowViewModel();
    }

}
