using CyvaLio.Tools;
using MaterialDesignThemes.Wpf;
using ZedGraph;

// ReSharper disable ArrangeTypeMemberModifiers

namespace CyvaLio.Utility;

/// <summary>
///     Logica di interazione per FlipperFront.xaml
/// </summary>
public partial class FlipperFront
{
    #region Costruttore

    /// <summary>
    /// Each page instance creates its own MagicViewModel, and every binding in the page's XAML
    /// resolves against it.
    /// </summary>
    public FlipperFront()
    {
        InitializeComponent();

        // Create and set a new ViewModel as DataContext
        DataContext = new MagicViewModel();
    }

    private void ZeroCalibRecall_Click(object sender, System.Windows.RoutedEventArgs e)
    {
    }

    #endregion
}
