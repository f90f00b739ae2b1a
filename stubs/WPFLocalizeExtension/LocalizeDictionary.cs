// Stand-in for WPFLocalizeExtension's LocalizeDictionary: looks texts up in the calling assembly's .resx resources.
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;

namespace WPFLocalizeExtension.Engine;

public class LocalizeDictionary
{
    private readonly ConcurrentDictionary<Assembly, ResourceManager[]> _managers = new();

    public static LocalizeDictionary Instance { get; } = new();

    public CultureInfo Culture { get; set; } = CultureInfo.CurrentUICulture;

    // The invariant culture plus each culture the program ships a satellite resource assembly for.
    public ObservableCollection<CultureInfo> MergedAvailableCultures { get; } = new(FindCultures());

    // Returns the key itself when no resource of the caller holds it.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public object GetLocalizedObject(string key, object target, CultureInfo culture)
    {
        foreach (var manager in _managers.GetOrAdd(Assembly.GetCallingAssembly(), Managers))
            if (manager.GetObject(key, culture) is { } value) return value;
        return key;
    }

    private static ResourceManager[] Managers(Assembly assembly) => assembly.GetManifestResourceNames()
        .Where(n => n.EndsWith(".resources") && !n.EndsWith(".g.resources"))
        .Select(n => new ResourceManager(n[..^".resources".Length], assembly)).ToArray();

    private static IEnumerable<CultureInfo> FindCultures()
    {
        yield return CultureInfo.InvariantCulture;
        var name = Assembly.GetEntryAssembly()?.GetName().Name;
        if (name == null) yield break;
        foreach (var dir in Directory.GetDirectories(AppContext.BaseDirectory))
            if (File.Exists(Path.Combine(dir, name + ".resources.dll")))
                yield return CultureInfo.GetCultureInfo(Path.GetFileName(dir));
    }
}
