// Stand-in for MaterialDesignThemes' PackIcon and PackIconKind (a plain Unicode glyph per Kind) and its XAML namespace.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf;

/// <summary>
/// Only these kinds exist here; the library's enum holds thousands, so any other kind name fails to
/// compile.
/// </summary>
public enum PackIconKind
{
    AccessPoint, Account, AccountSearch, AccountTie, Alert, ArrowLeft, Battery,
    BatteryAlert, BatteryHalf, BatteryHigh, BatteryLow, BatteryMedium, BatteryOutline, Bell, Bluetooth,
    BluetoothConnect, Bug, Calculator, Cellphone, ChartLine, Check, CheckCircle, ClipboardCheck, Clock,
    Close, Cog, ContentSave, ContentSaveEdit, Database, Delete, Eraser, Factory, FileDelimited,
    FileDocument, Heart, HeartBroken, HeartFlash, HeartPulse, HelpCircle, Home, Information,
    InformationOutline, Key, Lan, LanConnect, Magnify, Menu, Pencil, Plus, Power, PowerPlug, Restart,
    ShieldAccount, SignalCellular1, SignalCellular2, SignalCellular3, SignalCellularOutline, SignalOff,
    Tag, Tools, Trash, Tune, Update, ViewList, Web, Wrench
}

public class PackIcon : Control
{
    /// <summary>
    /// The library draws each kind as vector path data; here each is Unicode text in the GlyphFont
    /// fonts, so shapes vary with the installed fonts and some kinds share a glyph, as Delete and
    /// Trash do.
    /// </summary>
    private static readonly Dictionary<PackIconKind, string> Glyphs = new()
    {
        [PackIconKind.AccessPoint] = "📡", [PackIconKind.Account] = "👤", [PackIconKind.AccountSearch] = "👤?",
        [PackIconKind.AccountTie] = "👔", [PackIconKind.Alert] = "⚠", [PackIconKind.ArrowLeft] = "←",
        [PackIconKind.Battery] = "🔋",
        [PackIconKind.BatteryAlert] = "🔋!", [PackIconKind.BatteryHalf] = "▄", [PackIconKind.BatteryHigh] = "▆",
        [PackIconKind.BatteryLow] = "▂", [PackIconKind.BatteryMedium] = "▄", [PackIconKind.BatteryOutline] = "▯",
        [PackIconKind.Bell] = "🔔", [PackIconKind.Bluetooth] = "ᛒ", [PackIconKind.BluetoothConnect] = "ᛒ⇄",
        [PackIconKind.Bug] = "🐞", [PackIconKind.Calculator] = "🖩", [PackIconKind.Cellphone] = "📱",
        [PackIconKind.ChartLine] = "📈", [PackIconKind.Check] = "✓", [PackIconKind.CheckCircle] = "✅",
        [PackIconKind.ClipboardCheck] = "📋", [PackIconKind.Clock] = "🕒", [PackIconKind.Close] = "✕",
        [PackIconKind.Cog] = "⚙", [PackIconKind.ContentSave] = "💾", [PackIconKind.ContentSaveEdit] = "💾✎",
        [PackIconKind.Database] = "🗄", [PackIconKind.Delete] = "🗑", [PackIconKind.Eraser] = "⌫",
        [PackIconKind.Factory] = "🏭", [PackIconKind.FileDelimited] = "▤", [PackIconKind.FileDocument] = "📄",
        [PackIconKind.Heart] = "♥", [PackIconKind.HeartBroken] = "💔", [PackIconKind.HeartFlash] = "♥⚡",
        [PackIconKind.HeartPulse] = "💓", [PackIconKind.HelpCircle] = "?", [PackIconKind.Home] = "⌂",
        [PackIconKind.Information] = "ℹ", [PackIconKind.InformationOutline] = "ⓘ", [PackIconKind.Key] = "🔑",
        [PackIconKind.Lan] = "🖧", [PackIconKind.LanConnect] = "🖧⇄", [PackIconKind.Magnify] = "🔍",
        [PackIconKind.Menu] = "☰", [PackIconKind.Pencil] = "✎", [PackIconKind.Plus] = "+",
        [PackIconKind.Power] = "⏻", [PackIconKind.PowerPlug] = "🔌", [PackIconKind.Restart] = "↻",
        [PackIconKind.ShieldAccount] = "🛡", [PackIconKind.SignalCellular1] = "▂", [PackIconKind.SignalCellular2] = "▂▄",
        [PackIconKind.SignalCellular3] = "▂▄▆", [PackIconKind.SignalCellularOutline] = "▫", [PackIconKind.SignalOff] = "⊘",
        [PackIconKind.Tag] = "🏷", [PackIconKind.Tools] = "🛠", [PackIconKind.Trash] = "🗑", [PackIconKind.Tune] = "🎚",
        [PackIconKind.Update] = "⟳", [PackIconKind.ViewList] = "≣", [PackIconKind.Web] = "🌐", [PackIconKind.Wrench] = "🔧",
    };

    private static readonly FontFamily GlyphFont = new("Segoe UI Symbol, Segoe UI Emoji, Segoe UI");

    public static readonly DependencyProperty KindProperty = DependencyProperty.Register(nameof(Kind),
        typeof(PackIconKind), typeof(PackIcon), new FrameworkPropertyMetadata(default(PackIconKind), FrameworkPropertyMetadataOptions.AffectsRender));

    static PackIcon()
    {
        WidthProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(16.0));
        HeightProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(16.0));
    }

    public PackIconKind Kind
    {
        get => (PackIconKind)GetValue(KindProperty);
        set => SetValue(KindProperty, value);
    }

    protected override void OnRender(DrawingContext dc)
    {
        var text = new FormattedText(Glyphs.TryGetValue(Kind, out var g) ? g : Kind.ToString(), CultureInfo.CurrentUICulture,
            FlowDirection, new Typeface(GlyphFont, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), 100,
            Foreground ?? Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        double scale = Math.Min(ActualWidth / text.Width, ActualHeight / text.Height);
        if (scale <= 0 || double.IsInfinity(scale)) return;
        dc.PushTransform(new TranslateTransform((ActualWidth - text.Width * scale) / 2, (ActualHeight - text.Height * scale) / 2));
        dc.PushTransform(new ScaleTransform(scale, scale));
        dc.DrawText(text, new Point(0, 0));
        dc.Pop();
        dc.Pop();
    }
}
