using PelneTia;
using UniversalConnect.Memory;

namespace CyvaLio.Utility;

public class PasswordAccessDialogViewModel : ObservableObject
{
    static PasswordAccessDialogViewModel _instance;

    /// <summary>
    /// Created on first read; the public constructor still allows separate instances.
    /// </summary>
    public static PasswordAccessDialogViewModel Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PasswordAccessDialogViewModel();
            }
            return _instance;
        }
    }

    public PasswordAccessDialogViewModel()
    {
    }

    public Parameters DeviceParameters
    {
        get
        {
            return Parameters.Instance;
        }
    }

    public SkinData ActiveSkin
    {
        get
        {
            return SkinData.Instance;
        }
    }

    public CommonResources CommResources
    {
        get
        {
            return CommonResources.Instance;
        }
    }

    public ConnectionManager Connection
    {
        get
        {
            return ConnectionManager.Instance;
        }
    }

    public UIElements UserInterface
    {
        get
        {
            return UIElements.Instance;
        }
    }

    public string PasswordHint
    {
        get { return "Insert New Device Access Password"; }
    }

    public string OldPasswordHint
    {
        get
        {
            // In advanced mode the hint carries the stored password from UIElements, so the
            // old-password field appears filled in.
            if (CommonResources.Instance.AdvancedMode)
            {
                return UIElements.Instance.Password.ValAsString;
            }
            return "Insert Device Access Password"; 
        }
    }

    public bool OldPasswordEnabled
    {
        get
        {
            // Always the inverse of AdvancedMode, so the field is locked exactly when
            // OldPasswordHint shows the stored value.
            if (CommonResources.Instance.AdvancedMode)
            {
                return false;
            }
            return true;
        }
    }
}
