/*
 * Exposes the shared skin, interface, common resource and read-only device parameter objects
 * through one view model, reading each from its own Instance property on every access.
 */
using MaterialDesignThemes.Wpf;

namespace CyvaLio.ViewModels;

public class UserControlGraphViewModel : ObservableObject
{
    private static UserControlGraphViewModel? _instance;

    /// <summary>
    /// Created on the first read and stored, so later reads return that same object.
    /// </summary>
    public static UserControlGraphViewModel Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UserControlGraphViewModel();
            }

            return _instance;
        }
    }

    public UserControlGraphViewModel()
    {
        var color = ActiveSkin.BrandMainColor;
    }

    public PelneTia.SkinData ActiveSkin => PelneTia.SkinData.Instance;

    public UIElements UserInterface => UIElements.Instance;

    public CommonResources CommResources => CommonResources.Instance;

    public PelneTia.ReadOnlyParameters DeviceMeasures => PelneTia.ReadOnlyParameters.Instance;
}
