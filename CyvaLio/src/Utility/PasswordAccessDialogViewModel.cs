/*
 * Backs a password-change dialog: it exposes the shared singletons for binding, decides whether
 * the current password must be typed, and performs the change. In advanced mode the old-password
 * field is disabled and shows the device's stored password. ChangePassword checks its inputs in
 * order, switches the connection to oneshot mode, writes the new value to EEPROM, then restarts
 * the connection.
 */
using PelneTia;
using UniversalConnect.Memory;
using UniversalConnect.StdCommands;

namespace CyvaLio.Utility;

public class PasswordAccessDialogViewModel : ObservableObject
{
    static PasswordAccessDialogViewModel _instance;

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
            // Advanced mode fills the old-password hint with the stored value itself, which is why
            // OldPasswordEnabled turns the field off in the same case.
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
            if (CommonResources.Instance.AdvancedMode)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Checks the current password (given unless it is shown, in advanced mode) and the new one,
    /// typed twice, then writes the new one to the device. Null when done, else why not.
    /// </summary>
    public async System.Threading.Tasks.Task<string> ChangePassword(string oldPassword, string newPassword, string confirmPassword)
    {
        WritableUInt32TargetVariable password = UserInterface.Password;
        if (password == null || Connection.portHandler == null) return "No device connected";
        if (!CheckPassword(oldPassword)) return "Wrong password";
        // Text is compared before nothing else: "0012" parses to 12, but only passes if
        // confirmPassword is exactly "0012"; negatives or values above 4294967295 fail TryParse.
        if (!uint.TryParse(newPassword, out uint value) || newPassword != confirmPassword) return "The new password must be the same number twice";
        await Connection.OneshotMode();
        // The shared variable takes the new value before the write is attempted, and Start below
        // runs whatever the write returned.
        password.Value = value;
        bool written = ConnectionManager.Ok(await ConnectionManager.Exec(new WriteEEPROM(Connection.portHandler) { Variable = password }));
        Connection.Start();
        return written ? null : "Write failed";
    }

    /// <summary>The password given is the device's (always, in advanced mode).</summary>
    private bool CheckPassword(string password)
        => !OldPasswordEnabled || (uint.TryParse(password, out uint value) && UserInterface.Password != null && value == UserInterface.Password.Value);
}
