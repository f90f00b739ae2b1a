using System.Configuration;
using System.Globalization;
using Xunit;

namespace CyvaLio.Tests;

/// <summary>
/// What MainWindowViewModel's start reads and writes beneath the window: the application settings. The
/// rest (ini file, folders, database, licence check, Bluetooth list) runs inside CommonResources, whose
/// WPF fields keep it and its nested types from loading on Linux; it is followed by reading.
/// </summary>
public sealed class StartUpTests
{
    [Fact]
    public void ApplicationSettingsAreReadAndSaved()
    {
        // Properties.Settings is internal: reached through its Default as the program does.
        var settings = (ApplicationSettingsBase)typeof(SqLiteDataAccess).Assembly.GetType("CyvaLio.Properties.Settings").GetProperty("Default").GetValue(null);
        Assert.Equal((true, false, true), ((bool)settings["EnableVerificator"], (bool)settings["DebugMode"], (bool)settings["ShowReleaseNotes"]));
        try
        {
            // LoadIniFile saves the ini's culture, the DebugMode setter its flag.
            settings["CurrentCulture"] = CultureInfo.GetCultureInfo("it-IT");
            settings["DebugMode"] = true;
            settings.Save();
            settings.Reload();
            Assert.Equal(("it-IT", true), (((CultureInfo)settings["CurrentCulture"]).Name, (bool)settings["DebugMode"]));
        }
        finally
        {
            settings.Reset();
            File.Delete(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath);
        }
    }
}
