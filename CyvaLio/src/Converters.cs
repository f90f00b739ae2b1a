/*
 * Converts a device connection status, or a shared custom-info flag, into a WPF Visibility so that
 * XAML bindings can show or hide elements. Each converter works one way only: ConvertBack returns
 * null. Status switches return null, not a Visibility, for any status they do not name. Three
 * converters also read singleton state (CommonResources.Instance, UIElements.Instance) each time
 * Convert runs, so their result depends on that state as well as on the bound value.
 */
using static CyvaLio.ConnectionManager;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CyvaLio
{
    [ValueConversion(typeof(ConnectionStatus), typeof(Visibility))]
    public class ModbusConnectionToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast requires a boxed ConnectionStatus; a null or any other type throws
            // here rather than reaching the switch.
            switch ((ConnectionStatus)value)
            {
                case ConnectionStatus.offline:
                case ConnectionStatus.monitor:
                case ConnectionStatus.detect:
                case ConnectionStatus.ping:
                case ConnectionStatus.working:
                case ConnectionStatus.gsm_mode:
                case ConnectionStatus.oneshot:
                case ConnectionStatus.bt_connection:
                case ConnectionStatus.bt_reconnection:
                // Every named status except ModbusConnection collapses, so bound elements appear
                // only while a Modbus connection is active.
                case ConnectionStatus.Bootloader: return Visibility.Collapsed;
                case ConnectionStatus.ModbusConnection: return Visibility.Visible;
                // Any status not named above yields null instead of a Visibility.
                default: return null;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    [ValueConversion(typeof(ConnectionStatus), typeof(Visibility))]
    public class MonitorModeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ConnectionStatus st = (ConnectionStatus)value;
            // The global MonitorMode flag replaces the whole mapping: when it is set, only the
            // monitor status is visible, for example offline gives Collapsed.
            if (CommonResources.Instance.MonitorMode)
            {
                if (st == ConnectionStatus.monitor) return Visibility.Visible;
                else return Visibility.Collapsed;
            }
            else
            {
                // Outside monitor mode, detect, ModbusConnection and Bootloader are not named in
                // this switch, so they fall to the default and return null.
                switch (st)
                {
                    case ConnectionStatus.offline:
                    case ConnectionStatus.ping:
                    case ConnectionStatus.bt_connection:
                    case ConnectionStatus.bt_reconnection: return Visibility.Visible;
                    case ConnectionStatus.monitor:
                    case ConnectionStatus.working:
                    case ConnectionStatus.gsm_mode:
                    case ConnectionStatus.oneshot: return Visibility.Collapsed;
                    default: return null;
                }
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    [ValueConversion(typeof(ConnectionStatus), typeof(Visibility))]
    public class DeviceDetectToVisibilityConverterNeg : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Visible only for working, gsm_mode, oneshot and Bootloader; this is the same
            // status-by-status mapping that ComBoardPresenceVisibilityConverter uses.
            switch ((ConnectionStatus)value)
            {
                case ConnectionStatus.offline:
                case ConnectionStatus.monitor:
                case ConnectionStatus.detect:
                case ConnectionStatus.ping:
                case ConnectionStatus.bt_connection:
                case ConnectionStatus.bt_reconnection:
                case ConnectionStatus.ModbusConnection: return Visibility.Collapsed;
                case ConnectionStatus.working:
                case ConnectionStatus.gsm_mode:
                case ConnectionStatus.oneshot:
                case ConnectionStatus.Bootloader: return Visibility.Visible;
                default: return null;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    [ValueConversion(typeof(byte), typeof(Visibility))]
    public class CustomDeviceToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value is never read; the result comes only from the nullable
            // CustomInfoEnable flag and FactoryMode.
            if (UIElements.Instance.CustomInfoEnable != null)
            {
                byte state = UIElements.Instance.CustomInfoEnable.Value;
                // FactoryMode wins over the flag, so even a state of 1 is collapsed in factory
                // mode.
                if (CommonResources.Instance.FactoryMode) return Visibility.Collapsed;
                // Only a state of exactly 1 is visible; 0, or any other value such as 2,
                // collapses.
                switch (state)
                {
                    case 0: return Visibility.Collapsed;
                    case 1: return Visibility.Visible;
                    default: return Visibility.Collapsed;
                }

            }
            // When the flag is unset (null), the element stays collapsed.
            return Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    [ValueConversion(typeof(byte), typeof(Visibility))]
    public class CustomDeviceToVisibilityConverterNeg : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // For every input this returns the opposite of CustomDeviceToVisibilityConverter, so a
            // pair bound with the two converters always shows exactly one element.
            if (UIElements.Instance.CustomInfoEnable != null)
            {
                byte state = UIElements.Instance.CustomInfoEnable.Value;
                // Factory mode forces Visible, mirroring the forced Collapsed of the positive
                // converter.
                if (CommonResources.Instance.FactoryMode) return Visibility.Visible;
                switch (state)
                {
                    case 0: return Visibility.Visible;
                    case 1: return Visibility.Collapsed;
                    // Any state other than 1 counts as disabled here, so 2 gives Visible.
                    default: return Visibility.Visible;
                }
            }
            // An unset flag shows this element, while the positive converter hides its element.
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    [ValueConversion(typeof(ConnectionStatus), typeof(Visibility))]
    public class ComBoardPresenceVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The same cast precondition holds here: value must be a boxed ConnectionStatus.
            switch ((ConnectionStatus)value)
            {
                case ConnectionStatus.offline:
                case ConnectionStatus.monitor:
                case ConnectionStatus.detect:
                case ConnectionStatus.ping:
                case ConnectionStatus.bt_connection:
                case ConnectionStatus.bt_reconnection:
                case ConnectionStatus.ModbusConnection: return Visibility.Collapsed;
                case ConnectionStatus.working:
                case ConnectionStatus.gsm_mode:
                case ConnectionStatus.oneshot:
                case ConnectionStatus.Bootloader: return Visibility.Visible;
                // Statuses outside the eleven named cases yield null, as in the other status
                // converters.
                default: return null;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
