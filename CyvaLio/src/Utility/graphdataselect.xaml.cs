/*
 * Dialog that stores the user's import choice in the shared CommonResources flag and then closes,
 * so code that reads the flag afterwards knows whether to import graph data.
 */
using System.Windows;

namespace CyvaLio.Utility;

/// <summary>
///     Logica di interazione per GraphDataSelect.xaml
/// </summary>
public partial class GraphDataSelect
{
    #region Constructors

    public GraphDataSelect()
    {
        InitializeComponent();
        DataContext = new GraphDataSelectViewModel();
    }

    #endregion

    #region UICallback

    private void CancelBtn_Click(object sender, RoutedEventArgs e)
    {
        // Cancel sets false explicitly because the shared flag keeps any value left by an earlier
        // dialog.
        CommonResources.Instance.ImportGraphDataOk = false;
        Close();
    }

    private void ImportBtn_Click(object sender, RoutedEventArgs e)
    {
        CommonResources.Instance.ImportGraphDataOk = true;
        Close();
    }

    #endregion
}
