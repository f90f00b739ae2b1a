namespace CyvaLio.Utility;

/// <summary>
///     Logica di interazione per InfoWindow.xaml
/// </summary>
public partial class InfoWindow
{
    #region Constructors

    public InfoWindow()
    {
        InitializeComponent();
        // The product, version and key text blocks bind to this view model.
        DataContext = new InfoWindowViewModel();
    }

    #endregion
}
