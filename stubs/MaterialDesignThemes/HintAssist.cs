// Stand-in for MaterialDesignThemes' HintAssist: the attached Hint shows as the element's tooltip.
using System.Windows;

namespace MaterialDesignThemes.Wpf;

/// <summary>
/// The library draws hints inside the field; here only an unset or old-hint ToolTip changes.
/// </summary>
public static class HintAssist
{
    public static readonly DependencyProperty HintProperty = DependencyProperty.RegisterAttached("Hint",
        typeof(object), typeof(HintAssist), new PropertyMetadata(null, OnHintChanged));

    public static object GetHint(DependencyObject element) => element.GetValue(HintProperty);

    public static void SetHint(DependencyObject element, object value) => element.SetValue(HintProperty, value);

    private static void OnHintChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is FrameworkElement fe && (fe.ToolTip == null || Equals(fe.ToolTip, e.OldValue)))
            fe.ToolTip = e.NewValue;
    }
}
