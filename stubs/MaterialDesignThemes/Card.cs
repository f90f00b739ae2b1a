// Stand-in for MaterialDesignThemes' Card and ColorZone: content controls drawn inside a plain border.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf;

/// <summary>
/// Only three of the library's zone modes exist here; modes such as Inverted, PrimaryDark or Accent
/// are missing.
/// </summary>
public enum ColorZoneMode { Standard, PrimaryMid, PrimaryLight }

public class Card : ContentControl
{
    static Card()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(Card), new FrameworkPropertyMetadata(typeof(Card)));
        BorderedTemplate.Apply(typeof(Card));
        BackgroundProperty.OverrideMetadata(typeof(Card), new FrameworkPropertyMetadata(Brushes.White));
        BorderBrushProperty.OverrideMetadata(typeof(Card), new FrameworkPropertyMetadata(Brushes.LightGray));
        BorderThicknessProperty.OverrideMetadata(typeof(Card), new FrameworkPropertyMetadata(new Thickness(1)));
    }
}

public class ColorZone : ContentControl
{
    public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(nameof(Mode),
        typeof(ColorZoneMode), typeof(ColorZone), new PropertyMetadata(ColorZoneMode.Standard, (d, e) => ((ColorZone)d).ApplyMode()));

    static ColorZone()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorZone), new FrameworkPropertyMetadata(typeof(ColorZone)));
        BorderedTemplate.Apply(typeof(ColorZone));
    }

    public ColorZone() => ApplyMode();

    public ColorZoneMode Mode
    {
        get => (ColorZoneMode)GetValue(ModeProperty);
        set => SetValue(ModeProperty, value);
    }

    private void ApplyMode()
    {
        SetCurrentValue(BackgroundProperty, Mode switch
        {
            ColorZoneMode.PrimaryMid => SystemColors.HighlightBrush,
            ColorZoneMode.PrimaryLight => SystemColors.InactiveSelectionHighlightBrush,
            _ => SystemColors.ControlBrush,
        });
        SetCurrentValue(ForegroundProperty, Mode == ColorZoneMode.PrimaryMid ? SystemColors.HighlightTextBrush : SystemColors.ControlTextBrush);
    }
}

internal static class BorderedTemplate
{
    // Gives a content control of this library (its own DefaultStyleKey set) a Border (Background, BorderBrush, BorderThickness, Padding) around its content.
    public static void Apply(Type type)
    {
        var border = new FrameworkElementFactory(typeof(Border));
        border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
        border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(Control.BorderBrushProperty));
        border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(Control.BorderThicknessProperty));
        border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(Control.PaddingProperty));
        border.SetValue(Border.CornerRadiusProperty, new CornerRadius(2));
        border.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
        var template = new ControlTemplate(type) { VisualTree = border };
        template.Seal();
        Control.TemplateProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(template));
    }
}
