/*
 * Code-behind for a WPF user control and a set of binding converters. The control uses a new
 * UserControlTempViewModel as its DataContext and exposes several shared singletons as properties.
 * When a parameter cell in a data grid is edited, it builds a WriteEEPROM command for that
 * parameter, loads it with confirmation texts into the shared CommandDialogParams, and shows a
 * CommandDialog. It then waits for that object's Result property to change before calling
 * Connection.Start. The converters map a null check, the analog-output board byte, the energy
 * option and the connection status to Visibility, and most of them read singletons instead of the
 * bound value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Threading;
using UniversalConnect;
using CyvaLio.Utility;
using System.Globalization;
using System.Windows.Markup;
using CyvaLio.ViewModels;

using UniversalConnect.Memory;
using static PelneTia.ReadOnlyParameters;
using static CyvaLio.ConnectionManager;
using static PelneTia.SkinData;
using Microsoft.Data.Sqlite;
using UniversalConnect.StdCommands;
using System.Printing;
using WPFLocalizeExtension.Engine;

namespace CyvaLio
{
    public partial class UserControlTemp : UserControl
    {
        /// <summary>
        /// InitializeComponent runs first so that the elements declared in XAML exist before the
        /// DataContext is set.
        /// </summary>
        public UserControlTemp()
        {
            InitializeComponent();
            this.DataContext = new ViewModels.UserControlTempViewModel();
        }

        /// <summary>
        /// Each of these properties returns the shared Instance on every read, so the control keeps
        /// no copy and always sees the current singleton state.
        /// </summary>
        public CommandDialogParams CommandDialogParams
        {
            get { return CommandDialogParams.Instance; }
        }

        public Parameters DeviceParameters
        {
            get { return Parameters.Instance; }
        }

        public PelneTia.ReadOnlyParameters DeviceMeasures
        {
            get { return PelneTia.ReadOnlyParameters.Instance; }
        }

        public PelneTia.SkinData ActiveSkin
        {
            get { return PelneTia.SkinData.Instance; }
        }

        public CommonResources CommResources
        {
            get { return CommonResources.Instance; }
        }

        public ConnectionManager Connection
        {
            get { return ConnectionManager.Instance; }
        }

        public UIElements UserInterface
        {
            get { return UIElements.Instance; }
        }

        public FileCfgManager Files
        {
            get { return FileCfgManager.Instance; }
        }

        /// <summary>
        /// cmdDlg holds the last dialog window created, and editPar holds the grid row whose edit
        /// started the current write.
        /// </summary>
        Window cmdDlg = null;
        ParameterView editPar;


        /// <summary>
        /// These four texts are looked up once, when the control is constructed, with the culture
        /// current at that moment. A later culture change does not update them. If a lookup returns
        /// null, ToString throws during construction.
        /// </summary>
        string UpdateValueMsg = LocalizeDictionary.Instance.GetLocalizedObject("updateValueMsg", null, LocalizeDictionary.Instance.Culture).ToString();
        string UpdateValueOk = LocalizeDictionary.Instance.GetLocalizedObject("updateValueOk", null, LocalizeDictionary.Instance.Culture).ToString();
        string UpdateValueFail = LocalizeDictionary.Instance.GetLocalizedObject("updateValueFail", null, LocalizeDictionary.Instance.Culture).ToString();
        string UpdateValueQuest = LocalizeDictionary.Instance.GetLocalizedObject("updateValueQuest", null, LocalizeDictionary.Instance.Culture).ToString();

        /* Gestione cella modificata in un datagrid */
        private void DataGrid_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            DataGrid dg = sender as DataGrid;
            // Only a current item that is a ParameterView starts a write. Any other row type
            // leaves editPar null, and the edit triggers nothing.
            editPar = dg.CurrentItem as ParameterView;
            
            if (editPar != null)
            {
                // The command writes the edited parameter's Info through the connection's port
                // handler.
                WriteEEPROM cmd = new WriteEEPROM(Connection.portHandler);
                cmd.Variable = editPar.Info;
                // The handler is attached before the dialog opens so that the Result change is not
                // missed. The handler detaches itself on the first Result notification.
                CommandDialogParams.PropertyChanged += CommandDialogParams_PropertyChanged;
                CommandDialogParams.Title = UpdateValueMsg;
                CommandDialogParams.Message = editPar.Description;
                // The sub-message shows the new value as text, followed by the confirmation
                // question. For example, "12.5" gives "12.5 - " plus the localized question.
                CommandDialogParams.SubMessage = editPar.Info.ValAsString + " - " + UpdateValueQuest;
                CommandDialogParams.AllowCancelOperation = true;
                CommandDialogParams.OutMsgLevel = CommandDialogParams.outMsgLevels.all;
                CommandDialogParams.ProgressBarEnabled = false;
                // All dialog settings sit on the shared CommandDialogParams singleton, so they are
                // filled in before the command is attached and the window is built.
                CommandDialogParams.SetCommand(cmd);
                cmdDlg = new CommandDialog(CommandDialog.OnclosingMode.Start);
                cmdDlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // Show is modeless, so this handler returns at once and the outcome arrives later
                // through PropertyChanged.
                cmdDlg.Show();
            }
        }

        private void CommandDialogParams_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the Result property are handled. Every other property change on the
            // shared object is ignored.
            if(e.PropertyName == "Result")
            {
                // The handler unsubscribes even when Result is None. A None result therefore stops
                // listening without calling Connection.Start.
                CommandDialogParams.PropertyChanged -= CommandDialogParams_PropertyChanged;
                if (CommandDialogParams.Result != CommandDialogParams.CommandDialogOutcomes.None)
                {
                    // OK, Abort and Error all call Connection.Start. Any other outcome value does
                    // nothing.
                    switch (CommandDialogParams.Result)
                    {
                        case CommandDialogParams.CommandDialogOutcomes.OK:
                            Connection.Start();
                            break;
                        case CommandDialogParams.CommandDialogOutcomes.Abort:
                            Connection.Start();
                            break;
                        case CommandDialogParams.CommandDialogOutcomes.Error:
                            Connection.Start();
                            break;
                    }
                }
            }
        }

        // Aggiornamento filtro parametri - parametro CommonResources.DeviceParametersFilter
        private void ParFilterBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The filter text must be stored before DeviceParametersFilterExec runs, because the
            // text is only handed over through this property. An empty box stores an empty string.
            CommonResources.Instance.DeviceParametersFilter = ParFilterBox.Text;
            CommonResources.Instance.DeviceParametersFilterExec();
        }
    }

    /*converte l'oggetto visualizzato in visibile e invisibie mentre l'oggetto cambia*/
    [ValueConversion(typeof(object), typeof(System.Windows.Visibility))]
    public class NullToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// A null parameter behaves like "DIRECT". A non-string or unrecognized parameter matches
        /// no case and leaves result at the default Visibility value, which is Visible. For
        /// example, "OTHER" with a null value still returns Visible.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility result = new Visibility();
            bool valueIsNull = (value == null);

            if (parameter == null)
                parameter = "DIRECT";

            switch (parameter as string)
            {
                case "DIRECT":
                    // The DIRECT modes hide the element when the value is null. The REVERSE modes
                    // show it only when the value is null. The _COLLAPSE variants use Collapsed,
                    // which frees the layout space, where the others use Hidden, which keeps the
                    // space.
                    result = valueIsNull ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
                    break;
                case "DIRECT_COLLAPSE":
                    result = (valueIsNull ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible);
                    break;
                case "REVERSE":
                    result = (valueIsNull ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden);
                    break;
                case "REVERSE_COLLAPSE":
                    result = (valueIsNull ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
                    break;
            }

            return result;
        }

        /// <summary>
        /// ConvertBack returns null, so this converter only supports one-way bindings. The same
        /// holds for the other IValueConverter classes here.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /*Converte il byte uscita analogica installata*/
    [ValueConversion(typeof(byte), typeof(System.Windows.Visibility))]
    public class Out420mAInstalledToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// The bound value is ignored, and the result comes only from singleton state. On the
        /// ECO_201_PIPE model, visibility follows ReadWriteMode whatever the board byte is.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            byte EnableBoard420mA_temp;

            if (UIElements.Instance.EnableBoard420mA != null)
            {
                // A null EnableBoard420mA is treated as 0, so the element is hidden.
                EnableBoard420mA_temp = (byte)UIElements.Instance.EnableBoard420mA.Value;
            }
            else
            {
                EnableBoard420mA_temp = 0;
            }

            if (Parameters.Instance.RunningDevice == Parameters.ConverterModels.ECO_201_PIPE)
            {
                return CommonResources.Instance.ReadWriteMode ? Visibility.Visible : Visibility.Hidden;
            }

            // A value of 0 hides the element, and 1 shows it only in read-write mode. Any other
            // byte, for example 2, returns null rather than a Visibility.
            switch (EnableBoard420mA_temp)
            {
                case 0:
                    return Visibility.Hidden;
                case 1:
                    return CommonResources.Instance.ReadWriteMode ? Visibility.Visible : Visibility.Hidden;
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /*Converte il byte uscita analogica installata*/
    [ValueConversion(typeof(byte), typeof(System.Windows.Visibility))]
    public class Out420mAInstalledToVisibilityConverterReadOnly : IValueConverter
    {
        /// <summary>
        /// This converter works like Out420mAInstalledToVisibilityConverter but tests ReadOnlyMode
        /// in place of ReadWriteMode.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            byte EnableBoard420mA_temp;

            if (UIElements.Instance.EnableBoard420mA != null)
            {
                EnableBoard420mA_temp = (byte)UIElements.Instance.EnableBoard420mA.Value;
            }
            else
            {
                EnableBoard420mA_temp = 0;
            }

            if (Parameters.Instance.RunningDevice == Parameters.ConverterModels.ECO_201_PIPE)
            {
                return CommonResources.Instance.ReadOnlyMode ? Visibility.Visible : Visibility.Hidden;
            }

            switch (EnableBoard420mA_temp)
            {
                case 0:
                    return Visibility.Hidden;
                case 1:
                    return CommonResources.Instance.ReadOnlyMode ? Visibility.Visible : Visibility.Hidden;
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /*Converte il selettore opzione energia*/
    [ValueConversion(typeof(byte), typeof(System.Windows.Visibility))]
    public class TemperatureT1EnabledToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// EnergyOption values 1 and 2 both show the field, 0 hides it, and anything else returns
        /// null.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value is ignored. A null EnergyOption returns null, and values 1 and 2
            // show the field only when ReadWriteMode is true.
            if (UIElements.Instance.EnergyOption != null)
                switch (UIElements.Instance.EnergyOption.Value)
                {
                    case 0:
                        return Visibility.Hidden;
                    case 1:
                    case 2:
                        return CommonResources.Instance.ReadWriteMode ? Visibility.Visible : Visibility.Hidden;
                    default:
                        return null;
                }

            return null;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    
    /*Converte il selettore opzione energia*/
    [ValueConversion(typeof(byte), typeof(System.Windows.Visibility))]
    public class TemperatureT1EnabledToVisibilityConverterReadOnly : IValueConverter
    {
        /// <summary>
        /// This converter works like TemperatureT1EnabledToVisibilityConverter but tests
        /// ReadOnlyMode. A null EnergyOption also returns null here.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (UIElements.Instance.EnergyOption != null)
                switch (UIElements.Instance.EnergyOption.Value)
                {
                    case 0:
                        return Visibility.Hidden;
                    case 1:
                    case 2:
                        return CommonResources.Instance.ReadOnlyMode ? Visibility.Visible : Visibility.Hidden;
                    default:
                        return null;
                }
            return null;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// This multi-binding converter passes the first source value forward and writes an edited
    /// value back to two sources.
    /// </summary>
    [ValueConversion(typeof(object), typeof(object))]
    public class SplitterConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the first bound value is used. An empty array throws IndexOutOfRangeException,
            // and a null array throws NullReferenceException.
            return value[0];
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            // The returned array always has two entries, whatever the length of targetType.
            return new object[] { value, value };
        }
    }

    [ValueConversion(typeof(ConnectionStatus), typeof(System.Windows.Visibility))]
    public class DeviceDetectToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// The value is unboxed directly. A null value throws NullReferenceException, and a value
        /// of another type throws InvalidCastException.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((ConnectionStatus)value)
            {
                case ConnectionStatus.offline:
                case ConnectionStatus.detect:
                case ConnectionStatus.ping:
                case ConnectionStatus.bt_connection:
                case ConnectionStatus.bt_reconnection:
                    // The element is shown while there is no working link, that is, while offline,
                    // detecting, pinging or making a Bluetooth connection.
                    return System.Windows.Visibility.Visible;

                case ConnectionStatus.monitor:
                case ConnectionStatus.working:
                case ConnectionStatus.gsm_mode:
                case ConnectionStatus.oneshot:
                case ConnectionStatus.Bootloader:
				case ConnectionStatus.ModbusConnection:
					// The element is hidden in the listed connected or special modes. Any status
					// not listed falls to the default case and returns null.
					return System.Windows.Visibility.Hidden;

                default:
                    return null;
            }
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
