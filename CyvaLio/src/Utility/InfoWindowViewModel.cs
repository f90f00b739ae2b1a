using System.Reflection;

namespace CyvaLio.Utility;

/// <summary>
/// The program's name, description, maker, copyright and version from its assembly, and the key of
/// this computer (the one a temporary licence is bound to).
/// </summary>
public class InfoWindowViewModel : ObservableObject
{
    private static readonly Assembly Program = typeof(InfoWindowViewModel).Assembly;

    public string Product => Program.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
    public string Description => Program.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description;
    public string Company => Program.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company;
    public string Copyright => Program.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;
    public string Version => CommonResources.Instance.AppVersion;
    public string Key => CommonResources.Instance.HwKey;
}
