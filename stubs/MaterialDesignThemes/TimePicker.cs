// Stand-in for MaterialDesignThemes' TimePicker: a text box holding a time of day in SelectedTime.
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf;

/// <summary>
/// There is no clock popup as in the library: typed text is parsed on losing focus.
/// </summary>
public class TimePicker : TextBox
{
    public static readonly DependencyProperty SelectedTimeProperty = DependencyProperty.Register(nameof(SelectedTime),
        typeof(DateTime?), typeof(TimePicker), new FrameworkPropertyMetadata(null,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TimePicker)d).ShowTime()));

    public DateTime? SelectedTime
    {
        get => (DateTime?)GetValue(SelectedTimeProperty);
        set => SetValue(SelectedTimeProperty, value);
    }

    protected override void OnLostFocus(RoutedEventArgs e)
    {
        base.OnLostFocus(e);
        if (DateTime.TryParse(Text, out var time)) SelectedTime = time;
        ShowTime();
    }

    private void ShowTime() => Text = SelectedTime?.ToLongTimeString() ?? "";
}
