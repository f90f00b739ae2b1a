// Stand-in for MaterialDesignThemes' Snackbar, SnackbarMessageQueue and the {MessageQueue} markup extension.
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf;

public class Snackbar : ContentControl
{
    public static readonly DependencyProperty MessageQueueProperty = DependencyProperty.Register(nameof(MessageQueue),
        typeof(SnackbarMessageQueue), typeof(Snackbar), new PropertyMetadata(null, (d, e) => (e.NewValue as SnackbarMessageQueue)?.Attach((Snackbar)d)));

    static Snackbar()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(Snackbar), new FrameworkPropertyMetadata(typeof(Snackbar)));
        BorderedTemplate.Apply(typeof(Snackbar));
        BackgroundProperty.OverrideMetadata(typeof(Snackbar), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(0x32, 0x32, 0x32))));
        ForegroundProperty.OverrideMetadata(typeof(Snackbar), new FrameworkPropertyMetadata(Brushes.White));
        PaddingProperty.OverrideMetadata(typeof(Snackbar), new FrameworkPropertyMetadata(new Thickness(16, 10, 16, 10)));
    }

    public Snackbar() => Visibility = Visibility.Collapsed;

    public SnackbarMessageQueue MessageQueue
    {
        get => (SnackbarMessageQueue)GetValue(MessageQueueProperty);
        set => SetValue(MessageQueueProperty, value);
    }

    /// <summary>
    /// The message appears at once, with no slide animation and no action button, and Visibility is
    /// toggled instead of the library's IsActive.
    /// </summary>
    internal void Show(object message)
    {
        Content = message;
        Visibility = message == null ? Visibility.Collapsed : Visibility.Visible;
    }
}

// Messages may be enqueued from any thread; they are shown one after another on the snackbar's thread.
public class SnackbarMessageQueue
{
    private static readonly TimeSpan Duration = TimeSpan.FromSeconds(3);
    private readonly ConcurrentQueue<object> _pending = new();
    private Snackbar _snackbar;
    private bool _showing;

    /// <summary>
    /// Only this one Enqueue form exists; the library's overloads that take an action button and
    /// its handler are missing.
    /// </summary>
    public void Enqueue(object content)
    {
        _pending.Enqueue(content);
        _snackbar?.Dispatcher.BeginInvoke(ShowNext);
    }

    internal void Attach(Snackbar snackbar)
    {
        _snackbar = snackbar;
        snackbar.Dispatcher.BeginInvoke(ShowNext);
    }

    private async void ShowNext()
    {
        while (!_showing && _snackbar is { } snackbar && _pending.TryDequeue(out var message))
        {
            _showing = true;
            snackbar.Show(message);
            await Task.Delay(Duration);
            snackbar.Show(null);
            _showing = false;
        }
    }
}

[MarkupExtensionReturnType(typeof(SnackbarMessageQueue))]
public class MessageQueueExtension : MarkupExtension
{
    public override object ProvideValue(IServiceProvider serviceProvider) => new SnackbarMessageQueue();
}
