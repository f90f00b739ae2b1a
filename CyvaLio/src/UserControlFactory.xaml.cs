/*
 * Code-behind for a factory tools control with four jobs: editing grouped parameter menus, editing
 * and saving encrypted licence files, importing a parameter XML, and loading a network list from
 * CSV. The grid selection handlers set DestinationParam and CommResources.SelectedGroup, and
 * AddButton_Click and RemoveButton_Click act on those two values. The checkbox handlers build the
 * EclsEnables bit mask and the En* flags. WriteLicenceFile reads the mask and flags to decide
 * which entries to write, and LoadLicenceFile reads the same entries back by position.
 * InitLicenceEditor must have filled the combo sources before a licence is loaded or saved. Most
 * state lives in shared singletons reached through the read-only properties, so other views bound
 * to them see the same data.
 */
using CyvaLio.Utility;
using CyvaLio.ViewModels;
using PelneTia;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Xml.Serialization;
using UniversalConnect;
using UniversalConnect.Memory;
using UniversalConnect.StdCommands;
using WPFLocalizeExtension.Engine;

namespace CyvaLio
{
    /// <summary>
    /// Logica di interazione per UserControlFactory.xaml
    /// </summary>
    public partial class UserControlFactory : UserControl
    {
        /// <summary>
        /// These four texts are looked up once, when the control is created, in the culture active
        /// at that moment, so a later culture change does not alter them. DataGrid_SourceUpdated
        /// uses UpdateValueMsg and UpdateValueQuest as the title and question of its EEPROM write
        /// confirmation.
        /// </summary>
        string UpdateValueMsg = LocalizeDictionary.Instance.GetLocalizedObject("updateValueMsg", null, LocalizeDictionary.Instance.Culture).ToString();
        string UpdateValueOk = LocalizeDictionary.Instance.GetLocalizedObject("updateValueOk", null, LocalizeDictionary.Instance.Culture).ToString();
        string UpdateValueFail = LocalizeDictionary.Instance.GetLocalizedObject("updateValueFail", null, LocalizeDictionary.Instance.Culture).ToString();
        string UpdateValueQuest = LocalizeDictionary.Instance.GetLocalizedObject("updateValueQuest", null, LocalizeDictionary.Instance.Culture).ToString();
        /// <summary>
        /// cmdDlg refers to the last confirmation dialog opened, and each edit replaces it with a
        /// new window. editPar is the grid row whose value that dialog writes.
        /// </summary>
        Window cmdDlg;
        ParameterView editPar;
        /// <summary>
        /// DestinationParam is the row last selected in any group grid. RemoveButton_Click removes
        /// this object and its Name from the group that CommResources.SelectedGroup names, so both
        /// values are always set together by the same selection handler.
        /// </summary>
        ParameterView DestinationParam;

        /// <summary>
        /// The En* flags mirror the licence checkboxes and are what WriteLicenceFile tests to
        /// choose which entries to write. EclsEnables carries the same choices as bits in the saved
        /// file. Each Checked and Unchecked handler updates one flag and one bit together.
        /// </summary>
        bool EnSondaPress;
        bool En420mA;
        bool EnBTMdp;
        bool EnGSM;
        bool EnTempLicence;
        bool EnInsertion;
        bool EnSensor;

        /// <summary>
        /// Every save reuses these instances. WriteLicenceFile overwrites the properties it needs
        /// and adds the same objects to a fresh EclParamsList, so a property that a given save does
        /// not assign keeps what an earlier save left there.
        /// </summary>
        public CyvaLio.Utility.FileCfgManager.ParameterInfo FileInfo = new CyvaLio.Utility.FileCfgManager.ParameterInfo();
        public CyvaLio.Utility.FileCfgManager.ParameterInfo ProbeType = new CyvaLio.Utility.FileCfgManager.ParameterInfo();
        public CyvaLio.Utility.FileCfgManager.ParameterInfo ProbeID = new CyvaLio.Utility.FileCfgManager.ParameterInfo();
        public CyvaLio.Utility.FileCfgManager.ParameterInfo Enables = new CyvaLio.Utility.FileCfgManager.ParameterInfo();
        public CyvaLio.Utility.FileCfgManager.ParameterInfo DurataLicenza = new CyvaLio.Utility.FileCfgManager.ParameterInfo();
        public CyvaLio.Utility.FileCfgManager.ParameterInfo ModoLicenza = new CyvaLio.Utility.FileCfgManager.ParameterInfo();
        public CyvaLio.Utility.FileCfgManager.ParameterInfo ChiaveLicenza = new CyvaLio.Utility.FileCfgManager.ParameterInfo();

        /// <summary>
        /// One bit per licensable feature, combined into EclsEnables and saved as the "Enables"
        /// entry. The values must stay distinct single bits, and the clear masks in the check
        /// handlers are their complements.
        /// </summary>
        public enum EclsEnable
        {
            Pressure = 0x01,
            Board420mA = 0x02,
            GSM = 0x04,
            BluetoothModbus = 0x08,
            Insertion = 0x10,
            Sensor = 0x20,
            /// <summary>
            /// The TempLicence bit is set by its checkbox and written in the mask, but
            /// LoadLicenceFile reads no block for it. WriteLicenceFile picks the temporary branch
            /// from EnTempLicence. With all seven bits set, the mask is 0x7F, or 127.
            /// </summary>
            TempLicence = 0x40,
        }

        /// <summary>
        /// The keys are the brand codes that WriteLicenceFile stores as ProbeType.Value. Key 0,
        /// "--", is the choice LoadLicenceFile selects when pressure is off. InitLicenceEditor
        /// builds a new dictionary and CollectionView on every call, including after an XML import.
        /// </summary>
        public Dictionary<uint, string> MarcheSondaList;
        public CollectionView MarcheSondaSelect { get; set; }

        /// <summary>
        /// Keys 0 and 1 equal the combo positions, which is why the writer and the loader use
        /// SelectedIndex for this box and not the key.
        /// </summary>
        public Dictionary<byte, string> Probe420mAAbilitazioneList;
        public CollectionView Probe420mAAbilitazioneSelect { get; set; }

        /// <summary>
        /// For both temporary-licence lists, the key of the selected item is what WriteLicenceFile
        /// stores as Value, and the text is stored as ValAsString.
        /// </summary>
        public Dictionary<uint, string> TempLicencePeriodList;
        public CollectionView TempLicencePeriodListSelect { get; set; }
        public Dictionary<uint, string> TempLicenceModeList;
        public CollectionView TempLicenceModeListSelect { get; set; }

        public Dictionary<string, string> SensorModelsList;
        /// <summary>
        /// Both CollectionView properties wrap the one SensorModelsList dictionary. The two model
        /// combos take the dictionary itself as ItemsSource and do not use these views.
        /// </summary>
        public CollectionView SensorModelsListSelected { get; set; }
        public CollectionView SensorModelsListSSelected { get; set; }

        /// <summary>
        /// WriteLicenceFile replaces this list at the start of every call and serialises it, so
        /// entries from an earlier or abandoned save never carry into the next file.
        /// </summary>
        private List<CyvaLio.Utility.FileCfgManager.ParameterInfo> EclParamsList;

        /// <summary>
        /// Bit mask of enabled licence features (see EclsEnable). It is reset to 0 whenever the
        /// licence editor is initialised.
        /// </summary>
        uint EclsEnables;

        /// <summary>
        /// These properties expose process-wide singletons. XAML bindings and the handlers below
        /// therefore share state with any other view using the same instances, and a change to a
        /// CommResources group shows wherever that group is bound.
        /// </summary>
        public Parameters DeviceParameters
        {
            get { return Parameters.Instance; }
        }

        public ReadOnlyParameters DeviceMeasures
        {
            get { return ReadOnlyParameters.Instance; }
        }

        public SkinData ActiveSkin
        {
            get { return SkinData.Instance; }
        }

        public CommonResources CommResources
        {
            get { return CommonResources.Instance; }
        }

        /// <summary>
        /// ModbusRunning decides at construction which tab control is shown. Start is called after
        /// every EEPROM write outcome.
        /// </summary>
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

        public CommandDialogParams CommandDialogParams
        {
            get { return CommandDialogParams.Instance; }
        }

        /// <summary>
        /// The licence editor is only prepared when Modbus is not running; over Modbus (MC608) the
        /// MC608 tabs show instead. The insertion defaults are filled in either way.
        /// </summary>
        public UserControlFactory()
        {
            // InitializeComponent must run first, because InitLicenceEditor and
            // InitInsertionParams write to named controls that exist only once the XAML has been
            // loaded.
            InitializeComponent();

            // ModbusRunning is checked only here, so a later change does not switch tabs. On the
            // Modbus path the licence lists stay unset until an XML import calls
            // InitLicenceEditor.
            if (!Connection.ModbusRunning)
            {
                InitLicenceEditor();
            }
            else
            {
                FactoryTabControl.Visibility = Visibility.Collapsed;
                FactoryTabControl_MC608.Visibility = Visibility.Visible;
            }
            // This runs after InitLicenceEditor, so its defaults overwrite any coefficient and
            // threshold texts that InitLicenceEditor copied from the loaded parameter set.
            InitInsertionParams();
            // The view model is set last, so XAML bindings resolve against it only after the
            // controls above have been filled.
            DataContext = new UserControlFactoryViewModel();
        }

        /// <summary>
        /// Fired when a cell edit in an editable parameter grid pushes its value to the source. It
        /// opens a confirmation dialog that writes the edited parameter to EEPROM. The result
        /// handler is subscribed before the dialog starts, so the outcome is never missed.
        /// </summary>
        private void DataGrid_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            // CurrentItem is the row holding the edited cell. A row that is not a ParameterView
            // gives null, and then no dialog opens and no write is attempted.
            var dataGrid = sender as System.Windows.Controls.DataGrid;
            editPar = dataGrid.CurrentItem as ParameterView;
            if (editPar != null)
            {
                // The command's Variable is the row's Info object, so the value written is
                // whatever the binding has just pushed into editPar.Info.
                var writeCmd = new UniversalConnect.StdCommands.WriteEEPROM(Connection.portHandler);
                writeCmd.Variable = editPar.Info;
                CommandDialogParams.PropertyChanged += CommandDialogParams_PropertyChanged;
                CommandDialogParams.Title = UpdateValueMsg;
                CommandDialogParams.Message = editPar.Description;
                // If Info.ValAsString is "25", the sub-message reads "25 - " followed by the
                // localised question, so the user sees the new value before confirming.
                CommandDialogParams.SubMessage = editPar.Info.ValAsString + " - " + UpdateValueQuest;
                // These settings go on the shared CommandDialogParams instance and are all set,
                // together with the command, before the dialog window is created and shown.
                CommandDialogParams.AllowCancelOperation = true;
                CommandDialogParams.OutMsgLevel = CyvaLio.Utility.CommandDialogParams.outMsgLevels.all;
                CommandDialogParams.ProgressBarEnabled = false;
                CommandDialogParams.SetCommand(writeCmd);
                // Show does not block, so this method returns at once. The outcome arrives later
                // through CommandDialogParams_PropertyChanged.
                cmdDlg = new CommandDialog(CyvaLio.Utility.CommandDialog.OnclosingMode.Start);
                cmdDlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                cmdDlg.Show();
            }
        }

        /// <summary>
        /// Unsubscribes itself on the first Result, so each edit is handled once. Every outcome
        /// restarts the connection.
        /// </summary>
        private void CommandDialogParams_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names are ignored, so changes such as Title or Message do not end the
            // subscription. Only the Result change does.
            if (e.PropertyName == "Result")
            {
                CommandDialogParams.PropertyChanged -= CommandDialogParams_PropertyChanged;
                // OK, Abort and Error all restart the connection. Any other Result value still
                // unsubscribes the handler but leaves the connection alone.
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
                    default:
                        break;
                }
            }
        }

        private void parametersList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The left list's current row becomes SelectedParameter, which AddButton_Click appends
            // to the active group. A row that is not a ParameterView stores null.
            CommResources.SelectedParameter = parametersList.CurrentItem as ParameterView;
        }

        /// <summary>
        /// Each group grid holds a "SelectToAdd" placeholder row when empty. Selecting that row
        /// removes it and enables only Add. Selecting a real row records it as the target for
        /// Remove and sets the group name that Add and Remove switch on.
        /// </summary>
        private void MidWritableParamsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the grid has no current row, nothing changes, so DestinationParam and
            // SelectedGroup keep the values from the grid selected before.
            if (MidWritableParamsList.CurrentItem != null)
            {
                DestinationParam = MidWritableParamsList.CurrentItem as ParameterView;
                CommResources.SelectedGroup = "MidWritableParams";

                // The placeholder is recognised only by its Name. Its Info is a bare TypeByte
                // built by RemoveButton_Click.
                if (DestinationParam.Name == "SelectToAdd")
                {
                    // The placeholder never entered the RunningMenu name list, so only the grid
                    // collection loses it. DestinationParam still refers to the removed row, which
                    // is why Remove is disabled here.
                    CommResources.MidWritableParams.Remove(DestinationParam);
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = false;
                }
                else
                {
                    // Add stays enabled for a real row as well, because Add appends
                    // SelectedParameter from the left list and the group row only chooses the
                    // target group.
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = true;
                }
            }
        }

        private void MidWritableComList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (MidWritableComList.CurrentItem != null)
            {
                DestinationParam = MidWritableComList.CurrentItem as ParameterView;
                // The group string must equal a case label in both AddButton_Click and
                // RemoveButton_Click. A string with no matching label makes both buttons do
                // nothing for this grid.
                CommResources.SelectedGroup = "MidWritableCom";

                if (DestinationParam.Name == "SelectToAdd")
                {
                    CommResources.MidWritableCom.Remove(DestinationParam);
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = false;
                }
                else
                {
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = true;
                }
            }
        }

        private void MidWritable420mAList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (MidWritable420mAList.CurrentItem != null)
            {
                DestinationParam = MidWritable420mAList.CurrentItem as ParameterView;
                // All group grids share DestinationParam, so selecting a row here retargets a
                // pending Remove away from any row chosen earlier in another grid.
                CommResources.SelectedGroup = "MidWritable420mA";

                if (DestinationParam.Name == "SelectToAdd")
                {
                    CommResources.MidWritable420mA.Remove(DestinationParam);
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = false;
                }
                else
                {
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = true;
                }
            }
        }

        private void FlowrateMeasOptionList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (FlowrateMeasOptionList.CurrentItem != null)
            {
                DestinationParam = FlowrateMeasOptionList.CurrentItem as ParameterView;
                // Remove acts on DestinationParam as stored at selection time, not on whatever row
                // is current when the button is clicked.
                CommResources.SelectedGroup = "FlowrateMeasOption";

                if (DestinationParam.Name == "SelectToAdd")
                {
                    CommResources.FlowrateMeasOption.Remove(DestinationParam);
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = false;
                }
                else
                {
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = true;
                }
            }
        }

        private void VisualizationOptionList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (VisualizationOptionList.CurrentItem != null)
            {
                DestinationParam = VisualizationOptionList.CurrentItem as ParameterView;
                CommResources.SelectedGroup = "VisualizationOption";

                if (DestinationParam.Name == "SelectToAdd")
                {
                    CommResources.VisualizationOption.Remove(DestinationParam);
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = false;
                }
                else
                {
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = true;
                }
            }
        }

        private void FlowMeasAcquisitionSetupList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (FlowMeasAcquisitionSetupList.CurrentItem != null)
            {
                DestinationParam = FlowMeasAcquisitionSetupList.CurrentItem as ParameterView;
                CommResources.SelectedGroup = "FlowMeasAcquisitionSetup";

                if (DestinationParam.Name == "SelectToAdd")
                {
                    CommResources.FlowMeasAcquisitionSetup.Remove(DestinationParam);
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = false;
                }
                else
                {
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = true;
                }
            }
        }

        private void FlowMeasConditioningList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (FlowMeasConditioningList.CurrentItem != null)
            {
                DestinationParam = FlowMeasConditioningList.CurrentItem as ParameterView;
                CommResources.SelectedGroup = "FlowMeasConditioning";

                if (DestinationParam.Name == "SelectToAdd")
                {
                    CommResources.FlowMeasConditioning.Remove(DestinationParam);
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = false;
                }
                else
                {
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = true;
                }
            }
        }

        private void SensorList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SensorList.CurrentItem != null)
            {
                DestinationParam = SensorList.CurrentItem as ParameterView;
                // As in every group handler, the string names both the CommResources collection
                // and the RunningMenu list with the same identifier.
                CommResources.SelectedGroup = "Sensor";

                if (DestinationParam.Name == "SelectToAdd")
                {
                    CommResources.Sensor.Remove(DestinationParam);
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = false;
                }
                else
                {
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = true;
                }
            }
        }

        private void LinearizationList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LinearizationList.CurrentItem != null)
            {
                DestinationParam = LinearizationList.CurrentItem as ParameterView;
                CommResources.SelectedGroup = "Linearization";

                if (DestinationParam.Name == "SelectToAdd")
                {
                    CommResources.Linearization.Remove(DestinationParam);
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = false;
                }
                else
                {
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = true;
                }
            }
        }

        private void PulseOutputList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PulseOutputList.CurrentItem != null)
            {
                DestinationParam = PulseOutputList.CurrentItem as ParameterView;
                CommResources.SelectedGroup = "PulseOutput";

                if (DestinationParam.Name == "SelectToAdd")
                {
                    CommResources.PulseOutput.Remove(DestinationParam);
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = false;
                }
                else
                {
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = true;
                }
            }
        }

        private void Out420mAList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Out420mAList.CurrentItem != null)
            {
                DestinationParam = Out420mAList.CurrentItem as ParameterView;
                CommResources.SelectedGroup = "Out420mA";

                if (DestinationParam.Name == "SelectToAdd")
                {
                    CommResources.Out420mA.Remove(DestinationParam);
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = false;
                }
                else
                {
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = true;
                }
            }
        }

        private void EmptyPipeDetectionList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (EmptyPipeDetectionList.CurrentItem != null)
            {
                DestinationParam = EmptyPipeDetectionList.CurrentItem as ParameterView;
                CommResources.SelectedGroup = "EmptyPipeDetection";

                if (DestinationParam.Name == "SelectToAdd")
                {
                    CommResources.EmptyPipeDetection.Remove(DestinationParam);
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = false;
                }
                else
                {
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = true;
                }
            }
        }

        private void PressureMeasureList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PressureMeasureList.CurrentItem != null)
            {
                DestinationParam = PressureMeasureList.CurrentItem as ParameterView;
                CommResources.SelectedGroup = "PressureMeasure";

                if (DestinationParam.Name == "SelectToAdd")
                {
                    CommResources.PressureMeasure.Remove(DestinationParam);
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = false;
                }
                else
                {
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = true;
                }
            }
        }

        private void TemperatureAndEnergyMeterList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (TemperatureAndEnergyMeterList.CurrentItem != null)
            {
                DestinationParam = TemperatureAndEnergyMeterList.CurrentItem as ParameterView;
                CommResources.SelectedGroup = "TemperatureAndEnergyMeter";

                if (DestinationParam.Name == "SelectToAdd")
                {
                    CommResources.TemperatureAndEnergyMeter.Remove(DestinationParam);
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = false;
                }
                else
                {
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = true;
                }
            }
        }

        private void TimeoutAndPasswordList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (TimeoutAndPasswordList.CurrentItem != null)
            {
                DestinationParam = TimeoutAndPasswordList.CurrentItem as ParameterView;
                CommResources.SelectedGroup = "TimeoutAndPassword";

                if (DestinationParam.Name == "SelectToAdd")
                {
                    CommResources.TimeoutAndPassword.Remove(DestinationParam);
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = false;
                }
                else
                {
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = true;
                }
            }
        }

        private void GsmParamsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (GsmParamsList.CurrentItem != null)
            {
                DestinationParam = GsmParamsList.CurrentItem as ParameterView;
                CommResources.SelectedGroup = "GsmParams";

                if (DestinationParam.Name == "SelectToAdd")
                {
                    CommResources.GsmParams.Remove(DestinationParam);
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = false;
                }
                else
                {
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = true;
                }
            }
        }

        private void BluetoothList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (BluetoothList.CurrentItem != null)
            {
                DestinationParam = BluetoothList.CurrentItem as ParameterView;
                CommResources.SelectedGroup = "Bluetooth";

                if (DestinationParam.Name == "SelectToAdd")
                {
                    CommResources.Bluetooth.Remove(DestinationParam);
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = false;
                }
                else
                {
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = true;
                }
            }
        }

        private void ModbusList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ModbusList.CurrentItem != null)
            {
                DestinationParam = ModbusList.CurrentItem as ParameterView;
                CommResources.SelectedGroup = "Modbus";

                if (DestinationParam.Name == "SelectToAdd")
                {
                    CommResources.Modbus.Remove(DestinationParam);
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = false;
                }
                else
                {
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = true;
                }
            }
        }

        private void UtilityList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (UtilityList.CurrentItem != null)
            {
                DestinationParam = UtilityList.CurrentItem as ParameterView;
                CommResources.SelectedGroup = "Utility";

                if (DestinationParam.Name == "SelectToAdd")
                {
                    CommResources.Utility.Remove(DestinationParam);
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = false;
                }
                else
                {
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = true;
                }
            }
        }

        private void AdvancedList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (AdvancedList.CurrentItem != null)
            {
                DestinationParam = AdvancedList.CurrentItem as ParameterView;
                CommResources.SelectedGroup = "Advanced";

                if (DestinationParam.Name == "SelectToAdd")
                {
                    CommResources.Advanced.Remove(DestinationParam);
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = false;
                }
                else
                {
                    AddButton.IsEnabled = true;
                    RemoveButton.IsEnabled = true;
                }
            }
        }

        private void AutosetTestBtn_Click(object sender, RoutedEventArgs e)
        {
            // A new AutosetParam window opens without an owner on every click, so repeated clicks
            // open several windows.
            new Utility.AutosetParam().Show();
        }

        /// <summary>
        /// Adds the parameter selected in the left list to the current group. The grid collection
        /// and the RunningMenu name list are updated together so the saved menu matches what is
        /// shown. Add is disabled afterwards, so one click adds one entry.
        /// </summary>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // SelectedGroup comes from the last group grid selected. Before any grid has been
            // selected, no case matches and the click does nothing. Nothing checks for duplicates,
            // so adding the same parameter again after reselecting a group row appends it twice to
            // both lists.
            switch (CommResources.SelectedGroup)
            {
                case "MidWritableParams":
                    // The same ParameterView object shown in the left list is added to the group
                    // collection, and only its Name goes into the saved menu list.
                    CommResources.MidWritableParams.Add(CommResources.SelectedParameter);
                    CommResources.RunningMenu.MidWritableParams.Add(CommResources.SelectedParameter.Name);
                    // Add stays disabled until a group row is selected again. Enabling Save marks
                    // the menu as changed.
                    AddButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    break;
                case "MidWritableCom":
                    CommResources.MidWritableCom.Add(CommResources.SelectedParameter);
                    CommResources.RunningMenu.MidWritableCom.Add(CommResources.SelectedParameter.Name);
                    AddButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    break;
                case "MidWritable420mA":
                    CommResources.MidWritable420mA.Add(CommResources.SelectedParameter);
                    CommResources.RunningMenu.MidWritable420mA.Add(CommResources.SelectedParameter.Name);
                    AddButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    break;
                case "FlowrateMeasOption":
                    CommResources.FlowrateMeasOption.Add(CommResources.SelectedParameter);
                    CommResources.RunningMenu.FlowrateMeasOption.Add(CommResources.SelectedParameter.Name);
                    AddButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    break;
                case "VisualizationOption":
                    CommResources.VisualizationOption.Add(CommResources.SelectedParameter);
                    CommResources.RunningMenu.VisualizationOption.Add(CommResources.SelectedParameter.Name);
                    AddButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    break;
                case "FlowMeasAcquisitionSetup":
                    CommResources.FlowMeasAcquisitionSetup.Add(CommResources.SelectedParameter);
                    CommResources.RunningMenu.FlowMeasAcquisitionSetup.Add(CommResources.SelectedParameter.Name);
                    AddButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    break;
                case "FlowMeasConditioning":
                    CommResources.FlowMeasConditioning.Add(CommResources.SelectedParameter);
                    CommResources.RunningMenu.FlowMeasConditioning.Add(CommResources.SelectedParameter.Name);
                    AddButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    break;
                case "Sensor":
                    CommResources.Sensor.Add(CommResources.SelectedParameter);
                    CommResources.RunningMenu.Sensor.Add(CommResources.SelectedParameter.Name);
                    AddButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    break;
                case "Linearization":
                    CommResources.Linearization.Add(CommResources.SelectedParameter);
                    CommResources.RunningMenu.Linearization.Add(CommResources.SelectedParameter.Name);
                    AddButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    break;
                case "PulseOutput":
                    CommResources.PulseOutput.Add(CommResources.SelectedParameter);
                    CommResources.RunningMenu.PulseOutput.Add(CommResources.SelectedParameter.Name);
                    AddButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    break;
                case "Out420mA":
                    CommResources.Out420mA.Add(CommResources.SelectedParameter);
                    CommResources.RunningMenu.Out420mA.Add(CommResources.SelectedParameter.Name);
                    AddButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    break;
                case "EmptyPipeDetection":
                    CommResources.EmptyPipeDetection.Add(CommResources.SelectedParameter);
                    CommResources.RunningMenu.EmptyPipeDetection.Add(CommResources.SelectedParameter.Name);
                    AddButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    break;
                case "PressureMeasure":
                    CommResources.PressureMeasure.Add(CommResources.SelectedParameter);
                    CommResources.RunningMenu.PressureMeasure.Add(CommResources.SelectedParameter.Name);
                    AddButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    break;
                case "TemperatureAndEnergyMeter":
                    CommResources.TemperatureAndEnergyMeter.Add(CommResources.SelectedParameter);
                    CommResources.RunningMenu.TemperatureAndEnergyMeter.Add(CommResources.SelectedParameter.Name);
                    AddButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    break;
                case "TimeoutAndPassword":
                    CommResources.TimeoutAndPassword.Add(CommResources.SelectedParameter);
                    CommResources.RunningMenu.TimeoutAndPassword.Add(CommResources.SelectedParameter.Name);
                    AddButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    break;
                case "GsmParams":
                    CommResources.GsmParams.Add(CommResources.SelectedParameter);
                    CommResources.RunningMenu.GsmParams.Add(CommResources.SelectedParameter.Name);
                    AddButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    break;
                case "Bluetooth":
                    CommResources.Bluetooth.Add(CommResources.SelectedParameter);
                    CommResources.RunningMenu.Bluetooth.Add(CommResources.SelectedParameter.Name);
                    AddButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    break;
                case "Modbus":
                    CommResources.Modbus.Add(CommResources.SelectedParameter);
                    CommResources.RunningMenu.Modbus.Add(CommResources.SelectedParameter.Name);
                    AddButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    break;
                case "Utility":
                    CommResources.Utility.Add(CommResources.SelectedParameter);
                    CommResources.RunningMenu.Utility.Add(CommResources.SelectedParameter.Name);
                    AddButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    break;
                case "Advanced":
                    CommResources.Advanced.Add(CommResources.SelectedParameter);
                    CommResources.RunningMenu.Advanced.Add(CommResources.SelectedParameter.Name);
                    AddButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    break;
            }
        }

        /// <summary>
        /// Removes the selected row from both the grid collection and the RunningMenu name list.
        /// When a group becomes empty, a "SelectToAdd" placeholder is put back so the group still
        /// has a row to select for adding.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            // The group is read once, so the switch and the cleanup below act on one group even if
            // a selection event changes SelectedGroup meanwhile.
            var group = CommResources.SelectedGroup;
            switch (group)
            {
                case "MidWritableParams":
                    // The grid collection loses the selected object, and the first matching name
                    // leaves the RunningMenu list. If a name was added twice, one click removes
                    // one copy from each.
                    CommResources.MidWritableParams.Remove(DestinationParam);
                    CommResources.RunningMenu.MidWritableParams.Remove(DestinationParam.Name);
                    RemoveButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    // Example: a group with one real row has Count 0 after its removal, so a
                    // placeholder is added back. With two rows, one remains and no placeholder is
                    // added.
                    if (CommResources.MidWritableParams.Count == 0)
                    {
                        // The placeholder has Index 0 and a TypeByte Info, so the row has a
                        // non-null Info object to show.
                        ParameterView _view = new ParameterView
                        {
                            Index = 0,
                            Name = "SelectToAdd",
                            Description = "Select This Row To Add New Param",
                            Info = new UniversalConnect.Memory.Parameters.TypeByte(),
                        };

                        CommResources.MidWritableParams.Add(_view);
                    }

                    break;
                // Each remaining case repeats the same steps for its own group collection and
                // RunningMenu list.
                case "MidWritableCom":
                    CommResources.MidWritableCom.Remove(DestinationParam);
                    CommResources.RunningMenu.MidWritableCom.Remove(DestinationParam.Name);
                    RemoveButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    if (CommResources.MidWritableCom.Count == 0)
                    {
                        ParameterView _view = new ParameterView
                        {
                            Index = 0,
                            Name = "SelectToAdd",
                            Description = "Select This Row To Add New Param",
                            Info = new UniversalConnect.Memory.Parameters.TypeByte(),
                        };

                        CommResources.MidWritableCom.Add(_view);
                    }
                    break;
                case "MidWritable420mA":
                    CommResources.MidWritable420mA.Remove(DestinationParam);
                    CommResources.RunningMenu.MidWritable420mA.Remove(DestinationParam.Name);
                    RemoveButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    if (CommResources.MidWritable420mA.Count == 0)
                    {
                        ParameterView _view = new ParameterView
                        {
                            Index = 0,
                            Name = "SelectToAdd",
                            Description = "Select This Row To Add New Param",
                            Info = new UniversalConnect.Memory.Parameters.TypeByte(),
                        };

                        CommResources.MidWritable420mA.Add(_view);
                    }
                    break;
                case "FlowrateMeasOption":
                    CommResources.FlowrateMeasOption.Remove(DestinationParam);
                    CommResources.RunningMenu.FlowrateMeasOption.Remove(DestinationParam.Name);
                    RemoveButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    if (CommResources.FlowrateMeasOption.Count == 0)
                    {
                        ParameterView _view = new ParameterView
                        {
                            Index = 0,
                            Name = "SelectToAdd",
                            Description = "Select This Row To Add New Param",
                            Info = new UniversalConnect.Memory.Parameters.TypeByte(),
                        };

                        CommResources.FlowrateMeasOption.Add(_view);
                    }
                    break;
                case "VisualizationOption":
                    CommResources.VisualizationOption.Remove(DestinationParam);
                    CommResources.RunningMenu.VisualizationOption.Remove(DestinationParam.Name);
                    RemoveButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    if (CommResources.VisualizationOption.Count == 0)
                    {
                        ParameterView _view = new ParameterView
                        {
                            Index = 0,
                            Name = "SelectToAdd",
                            Description = "Select This Row To Add New Param",
                            Info = new UniversalConnect.Memory.Parameters.TypeByte(),
                        };

                        CommResources.VisualizationOption.Add(_view);
                    }
                    break;
                case "FlowMeasAcquisitionSetup":
                    CommResources.FlowMeasAcquisitionSetup.Remove(DestinationParam);
                    CommResources.RunningMenu.FlowMeasAcquisitionSetup.Remove(DestinationParam.Name);
                    RemoveButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    if (CommResources.FlowMeasAcquisitionSetup.Count == 0)
                    {
                        ParameterView _view = new ParameterView
                        {
                            Index = 0,
                            Name = "SelectToAdd",
                            Description = "Select This Row To Add New Param",
                            Info = new UniversalConnect.Memory.Parameters.TypeByte(),
                        };

                        CommResources.FlowMeasAcquisitionSetup.Add(_view);
                    }
                    break;
                case "FlowMeasConditioning":
                    CommResources.FlowMeasConditioning.Remove(DestinationParam);
                    CommResources.RunningMenu.FlowMeasConditioning.Remove(DestinationParam.Name);
                    RemoveButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    if (CommResources.FlowMeasConditioning.Count == 0)
                    {
                        ParameterView _view = new ParameterView
                        {
                            Index = 0,
                            Name = "SelectToAdd",
                            Description = "Select This Row To Add New Param",
                            Info = new UniversalConnect.Memory.Parameters.TypeByte(),
                        };

                        CommResources.FlowMeasConditioning.Add(_view);
                    }
                    break;
                case "Sensor":
                    CommResources.Sensor.Remove(DestinationParam);
                    CommResources.RunningMenu.Sensor.Remove(DestinationParam.Name);
                    RemoveButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    if (CommResources.Sensor.Count == 0)
                    {
                        ParameterView _view = new ParameterView
                        {
                            Index = 0,
                            Name = "SelectToAdd",
                            Description = "Select This Row To Add New Param",
                            Info = new UniversalConnect.Memory.Parameters.TypeByte(),
                        };

                        CommResources.Sensor.Add(_view);
                    }
                    break;
                case "Linearization":
                    CommResources.Linearization.Remove(DestinationParam);
                    CommResources.RunningMenu.Linearization.Remove(DestinationParam.Name);
                    RemoveButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    if (CommResources.Linearization.Count == 0)
                    {
                        ParameterView _view = new ParameterView
                        {
                            Index = 0,
                            Name = "SelectToAdd",
                            Description = "Select This Row To Add New Param",
                            Info = new UniversalConnect.Memory.Parameters.TypeByte(),
                        };

                        CommResources.Linearization.Add(_view);
                    }
                    break;
                case "PulseOutput":
                    CommResources.PulseOutput.Remove(DestinationParam);
                    CommResources.RunningMenu.PulseOutput.Remove(DestinationParam.Name);
                    RemoveButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    if (CommResources.PulseOutput.Count == 0)
                    {
                        ParameterView _view = new ParameterView
                        {
                            Index = 0,
                            Name = "SelectToAdd",
                            Description = "Select This Row To Add New Param",
                            Info = new UniversalConnect.Memory.Parameters.TypeByte(),
                        };

                        CommResources.PulseOutput.Add(_view);
                    }
                    break;
                case "Out420mA":
                    CommResources.Out420mA.Remove(DestinationParam);
                    CommResources.RunningMenu.Out420mA.Remove(DestinationParam.Name);
                    RemoveButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    if (CommResources.Out420mA.Count == 0)
                    {
                        ParameterView _view = new ParameterView
                        {
                            Index = 0,
                            Name = "SelectToAdd",
                            Description = "Select This Row To Add New Param",
                            Info = new UniversalConnect.Memory.Parameters.TypeByte(),
                        };

                        CommResources.Out420mA.Add(_view);
                    }
                    break;
                case "EmptyPipeDetection":
                    CommResources.EmptyPipeDetection.Remove(DestinationParam);
                    CommResources.RunningMenu.EmptyPipeDetection.Remove(DestinationParam.Name);
                    RemoveButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    SaveButton.IsEnabled = true;
                    if (CommResources.EmptyPipeDetection.Count == 0)
                    {
                        ParameterView _view = new ParameterView
                        {
                            Index = 0,
                            Name = "SelectToAdd",
                            Description = "Select This Row To Add New Param",
                            Info = new UniversalConnect.Memory.Parameters.TypeByte(),
                        };

                        CommResources.EmptyPipeDetection.Add(_view);
                    }
                    break;
                case "PressureMeasure":
                    CommResources.PressureMeasure.Remove(DestinationParam);
                    CommResources.RunningMenu.PressureMeasure.Remove(DestinationParam.Name);
                    RemoveButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    if (CommResources.PressureMeasure.Count == 0)
                    {
                        ParameterView _view = new ParameterView
                        {
                            Index = 0,
                            Name = "SelectToAdd",
                            Description = "Select This Row To Add New Param",
                            Info = new UniversalConnect.Memory.Parameters.TypeByte(),
                        };

                        CommResources.PressureMeasure.Add(_view);
                    }
                    break;
                case "TemperatureAndEnergyMeter":
                    CommResources.TemperatureAndEnergyMeter.Remove(DestinationParam);
                    CommResources.RunningMenu.TemperatureAndEnergyMeter.Remove(DestinationParam.Name);
                    RemoveButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    if (CommResources.TemperatureAndEnergyMeter.Count == 0)
                    {
                        ParameterView _view = new ParameterView
                        {
                            Index = 0,
                            Name = "SelectToAdd",
                            Description = "Select This Row To Add New Param",
                            Info = new UniversalConnect.Memory.Parameters.TypeByte(),
                        };

                        CommResources.TemperatureAndEnergyMeter.Add(_view);
                    }
                    break;
                case "TimeoutAndPassword":
                    CommResources.TimeoutAndPassword.Remove(DestinationParam);
                    CommResources.RunningMenu.TimeoutAndPassword.Remove(DestinationParam.Name);
                    RemoveButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    if (CommResources.TimeoutAndPassword.Count == 0)
                    {
                        ParameterView _view = new ParameterView
                        {
                            Index = 0,
                            Name = "SelectToAdd",
                            Description = "Select This Row To Add New Param",
                            Info = new UniversalConnect.Memory.Parameters.TypeByte(),
                        };

                        CommResources.TimeoutAndPassword.Add(_view);
                    }
                    break;
                case "GsmParams":
                    CommResources.GsmParams.Remove(DestinationParam);
                    CommResources.RunningMenu.GsmParams.Remove(DestinationParam.Name);
                    RemoveButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    if (CommResources.GsmParams.Count == 0)
                    {
                        ParameterView _view = new ParameterView
                        {
                            Index = 0,
                            Name = "SelectToAdd",
                            Description = "Select This Row To Add New Param",
                            Info = new UniversalConnect.Memory.Parameters.TypeByte(),
                        };

                        CommResources.GsmParams.Add(_view);
                    }
                    break;
                case "Bluetooth":
                    CommResources.Bluetooth.Remove(DestinationParam);
                    CommResources.RunningMenu.Bluetooth.Remove(DestinationParam.Name);
                    RemoveButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    if (CommResources.Bluetooth.Count == 0)
                    {
                        ParameterView _view = new ParameterView
                        {
                            Index = 0,
                            Name = "SelectToAdd",
                            Description = "Select This Row To Add New Param",
                            Info = new UniversalConnect.Memory.Parameters.TypeByte(),
                        };

                        CommResources.Bluetooth.Add(_view);
                    }
                    break;
                case "Modbus":
                    CommResources.Modbus.Remove(DestinationParam);
                    CommResources.RunningMenu.Modbus.Remove(DestinationParam.Name);
                    RemoveButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    if (CommResources.Modbus.Count == 0)
                    {
                        ParameterView _view = new ParameterView
                        {
                            Index = 0,
                            Name = "SelectToAdd",
                            Description = "Select This Row To Add New Param",
                            Info = new UniversalConnect.Memory.Parameters.TypeByte(),
                        };

                        CommResources.Modbus.Add(_view);
                    }
                    break;
                case "Utility":
                    CommResources.Utility.Remove(DestinationParam);
                    CommResources.RunningMenu.Utility.Remove(DestinationParam.Name);
                    RemoveButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    if (CommResources.Utility.Count == 0)
                    {
                        ParameterView _view = new ParameterView
                        {
                            Index = 0,
                            Name = "SelectToAdd",
                            Description = "Select This Row To Add New Param",
                            Info = new UniversalConnect.Memory.Parameters.TypeByte(),
                        };

                        CommResources.Utility.Add(_view);
                    }
                    break;
                case "Advanced":
                    CommResources.Advanced.Remove(DestinationParam);
                    CommResources.RunningMenu.Advanced.Remove(DestinationParam.Name);
                    RemoveButton.IsEnabled = false;
                    SaveButton.IsEnabled = true;
                    if (CommResources.Advanced.Count == 0)
                    {
                        ParameterView _view = new ParameterView
                        {
                            Index = 0,
                            Name = "SelectToAdd",
                            Description = "Select This Row To Add New Param",
                            Info = new UniversalConnect.Memory.Parameters.TypeByte(),
                        };

                        CommResources.Advanced.Add(_view);
                    }
                    break;
            }
        }

        /// <summary>
        /// Starts an empty menu with a fresh name list per group. The editor cards are enabled only
        /// once a menu exists.
        /// </summary>
        private void NewFileButton_Click(object sender, RoutedEventArgs e)
        {
            // Only RunningMenu is replaced. The grid collections in CommResources are not cleared
            // here, so the grids keep showing earlier rows while the new name lists start empty.
            CommResources.RunningMenu = new ParametersMenu();
            CommResources.RunningMenu.MidWritableParams = new List<string>();
            CommResources.RunningMenu.MidWritableCom = new List<string>();
            CommResources.RunningMenu.MidWritable420mA = new List<string>();
            CommResources.RunningMenu.FlowrateMeasOption = new List<string>();
            CommResources.RunningMenu.VisualizationOption = new List<string>();
            CommResources.RunningMenu.FlowMeasAcquisitionSetup = new List<string>();
            CommResources.RunningMenu.FlowMeasConditioning = new List<string>();
            CommResources.RunningMenu.Sensor = new List<string>();
            CommResources.RunningMenu.PulseOutput = new List<string>();
            CommResources.RunningMenu.Out420mA = new List<string>();
            CommResources.RunningMenu.EmptyPipeDetection = new List<string>();
            CommResources.RunningMenu.PressureMeasure = new List<string>();
            CommResources.RunningMenu.TemperatureAndEnergyMeter = new List<string>();
            CommResources.RunningMenu.TimeoutAndPassword = new List<string>();
            CommResources.RunningMenu.GsmParams = new List<string>();
            CommResources.RunningMenu.Bluetooth = new List<string>();
            CommResources.RunningMenu.Modbus = new List<string>();
            // Both editor cards stay disabled until either New or Open has run.
            EditParametersCard.IsEnabled = true;
            EditParametersGroupsCard.IsEnabled = true;
        }

        /// <summary>
        /// Save is disabled until the next Add or Remove marks the menu as changed.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // The file is written from the RunningMenu name lists, so placeholder rows, which
            // exist only in the grid collections, never reach it.
            CommResources.SaveMenuFile(CommResources.RunningMenu);
            SaveButton.IsEnabled = false;
        }

        private void OpenFileButton_Click(object sender, RoutedEventArgs e)
        {
            // The cards are enabled after this call whatever it did, because LoadMenuFile returns
            // nothing that is checked here.
            CommResources.LoadMenuFile();
            EditParametersCard.IsEnabled = true;
            EditParametersGroupsCard.IsEnabled = true;
        }

        /// <summary>
        /// Fills the licence editor's lists and default selections. The option lists come from
        /// UserInterface elements of the currently loaded parameter set, which is why it runs again
        /// after an XML import. Failures while reading those elements are swallowed so the fixed
        /// lists below are still built.
        /// </summary>
        public void InitLicenceEditor()
        {
            // A new dictionary is built on each call. Key 0 is the "no brand" entry that
            // LoadLicenceFile selects by index 0.
            MarcheSondaList = new Dictionary<uint, string>();
            MarcheSondaList.Add(0, "--");
            MarcheSondaList.Add(1, "Keller");
            MarcheSondaList.Add(2, "Microsensor");

            // The CollectionView wraps the dictionary, so each combo item is a KeyValuePair of
            // brand key and text.
            MarcheSondaSelect = new CollectionView(MarcheSondaList);
            MarcheSondaBox.ItemsSource = MarcheSondaSelect;

            try
            {
                // Each UserInterface element is null when the loaded parameter set lacks it, and
                // then its combo keeps no item source.
                if (UserInterface.PressureOption != null)
                {
                    AbilitazioneSondaBox.ItemsSource = UserInterface.PressureOption.Options.Values;
                    // The selection is set to a string, so it takes effect only when the option
                    // texts contain exactly "pressure measure disabled".
                    AbilitazioneSondaBox.SelectedItem = "pressure measure disabled";
                    // PressureMeasurePeriod is guarded only by the PressureOption check. If
                    // reading it throws, the catch below swallows the error and every later step
                    // inside the try is skipped, including the 4-20 mA list.
                    PeriodoTxt.Text = UserInterface.PressureMeasurePeriod.ValAsString;
                }

                // This fixed list is built inside the try, so an earlier failure in the block
                // leaves Abilitazione420mABox without items.
                Probe420mAAbilitazioneList = new Dictionary<byte, string>();
                Probe420mAAbilitazioneList.Add(0, "Disabilitato");
                Probe420mAAbilitazioneList.Add(1, "Abilitato");

                Probe420mAAbilitazioneSelect = new CollectionView(Probe420mAAbilitazioneList);
                Abilitazione420mABox.ItemsSource = Probe420mAAbilitazioneSelect;

                if (UserInterface.GSM_IsInstalled != null)
                {
                    AbilitazioneGSMBox.ItemsSource = UserInterface.GSM_IsInstalled.Options.Values;
                    // The default is matched as a value against the GSM option texts. If no option
                    // has that text, the box is left without a selection.
                    AbilitazioneGSMBox.SelectedValue = "not installed";
                }

                if (UserInterface.EnableBoardBTRS485 != null)
                {
                    AbilitazioneBTModbusBox.ItemsSource = UserInterface.EnableBoardBTRS485.Options.Values;
                    AbilitazioneBTModbusBox.SelectedValue = "all disabled";
                }

                if (UserInterface.SensorIsInsertion != null)
                {
                    SensorTypeBox.ItemsSource = UserInterface.SensorIsInsertion.Options.Values;
                    SensorTypeBox.SelectedValue = "normal sensor";
                }

                // The threshold check guards all nine reads. If any of the eight coefficient
                // elements is null while the threshold is not, the read throws and is swallowed.
                if (UserInterface.Interp_TH != null)
                {
                    A_LowTxt.Text = UserInterface.Interp_sA_LO.ValAsString;
                    B_LowTxt.Text = UserInterface.Interp_sB_LO.ValAsString;
                    C_LowTxt.Text = UserInterface.Interp_sC_LO.ValAsString;
                    D_LowTxt.Text = UserInterface.Interp_sD_LO.ValAsString;
                    A_HighTxt.Text = UserInterface.Interp_sA_HI.ValAsString;
                    B_HighTxt.Text = UserInterface.Interp_sB_HI.ValAsString;
                    C_HighTxt.Text = UserInterface.Interp_sC_HI.ValAsString;
                    D_HighTxt.Text = UserInterface.Interp_sD_HI.ValAsString;
                    InterpTxt.Text = UserInterface.Interp_TH.ValAsString;
                }
            }
            catch
            {

            }
            // This runs after the catch, so the sensor ID box is emptied even when the block above
            // failed.
            SensorTxt.Text = "";

            // Starts with no feature enabled; the Checked handlers rebuild the mask.
            EclsEnables = 0x00;

            // Keys are the values saved into the licence; the strings are only for display.
            TempLicencePeriodList = new Dictionary<uint, string>();
            TempLicencePeriodList.Add(1, "1 ora");
            TempLicencePeriodList.Add(10, "1 giorno");
            TempLicencePeriodList.Add(70, "1 settimana");
            TempLicencePeriodList.Add(100, "1 mese");

            TempLicencePeriodListSelect = new CollectionView(TempLicencePeriodList);
            DurataLicenzaBox.ItemsSource = TempLicencePeriodListSelect;

            TempLicenceModeList = new Dictionary<uint, string>();
            TempLicenceModeList.Add(0, "Lettura");
            TempLicenceModeList.Add(1, "Lettura/Scrittura");

            TempLicenceModeListSelect = new CollectionView(TempLicenceModeList);
            ModoLicenzaBox.ItemsSource = TempLicenceModeListSelect;

            // Dictionary.Add throws on a repeated key. Because this code is outside the try, a
            // duplicate model name would end InitLicenceEditor here.
            SensorModelsList = new Dictionary<string, string>();

            SensorModelsList.Add("MUT500", "MUT500");
            SensorModelsList.Add("MUT2200EL", "MUT2200EL");
            SensorModelsList.Add("MUTEX2200EL", "MUTEX2200EL");
            SensorModelsList.Add("MUT2200US", "MUT2200US");
            SensorModelsList.Add("MUT2200M", "MUT2200M");
            SensorModelsList.Add("MUT2400EL", "MUT2400EL");
            SensorModelsList.Add("MUTEX2400EL", "MUTEX2400EL");
            SensorModelsList.Add("MUT1000EL", "MUT1000EL");
            SensorModelsList.Add("MUTEX1000EL", "MUTEX1000EL");
            SensorModelsList.Add("MUT1000US", "MUT1000US");
            SensorModelsList.Add("MUT1100J", "MUT1100J");
            SensorModelsList.Add("MUT4000", "MUT4000");
            SensorModelsList.Add("MUT2300", "MUT2300");
            SensorModelsList.Add("MUTEX2300", "MUTEX2300");
            SensorModelsList.Add("MUT2300US", "MUT2300US");
            SensorModelsList.Add("MUT1222", "MUT1222");
            SensorModelsList.Add("MUTEX1222", "MUTEX1222");
            SensorModelsList.Add("MUT2660", "MUT2660");
            SensorModelsList.Add("MUTEX2660", "MUTEX2660");
            SensorModelsList.Add("MUT2700", "MUT2700");
            SensorModelsList.Add("MUT2770", "MUT2770");
            SensorModelsList.Add("M10", "M10");

            // Both insertion and sensor model combos share the same model dictionary. Keys equal
            // display text, so the saved text also selects the item on load.
            SensorModelsListSelected = new CollectionView(SensorModelsList);
            SensorModelsListSSelected = new CollectionView(SensorModelsList);
            // Both combos take the same dictionary, so they always offer the same model names.
            SensorModelBox.ItemsSource = SensorModelsList;
            SensorModelBoxS.ItemsSource = SensorModelsList;
        }

        /// <summary>
        /// Creates a new crypto key and exports its public part, then opens the temporary folder in
        /// Explorer so the exported file can be picked up.
        /// </summary>
        private void MakeCryptoKey_Click(object sender, RoutedEventArgs e)
        {
            // The key is created before the export, so the exported public part belongs to the key
            // just made. The success message is shown only when neither call throws, since an
            // exception leaves this handler.
            FileCrypt.Instance.InitCryptoKey();
            FileCrypt.Instance.ExportPublicKey();
            UserInterface.ShowSystemMSG("File creato correttamente");
            // The Explorer path comes from WINDIR. For example, "C:\Windows" gives
            // "C:\Windows\explorer.exe", which is started with the temp folder as its argument.
            System.Diagnostics.Process.Start(Environment.GetEnvironmentVariable("WINDIR") + @"\explorer.exe", CommResources.TempFolder);
        }

        /// <summary>
        /// Decrypts the selected .ecls file to a temporary plain file, loads it and deletes the
        /// plain copy. The label shows only the part after the last backslash.
        /// </summary>
        private void OpenLicenseFile_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.InitialDirectory = CommResources.ConfFolder;
            openFileDialog.DefaultExt = ".ecls";
            openFileDialog.Filter = "Garvavan Configuration License file (*.ecls)|*.ecls|All files (*.*)|*.*";
            // ShowDialog returns a nullable bool, and comparing with true treats both cancel and
            // null as "do nothing".
            if (openFileDialog.ShowDialog() == true)
            {
                // The label keeps "Loading..." if DecryptFile throws, because this handler has no
                // catch.
                FileNameLbl.Text = "Loading...";
                // LoadLicenceFile catches its own errors, so the plain copy is still deleted after
                // a failed parse.
                string DecryptedFile = FileCrypt.Instance.DecryptFile(openFileDialog.FileName);
                LoadLicenceFile(DecryptedFile);
                if (File.Exists(DecryptedFile)) File.Delete(DecryptedFile);
                int I = openFileDialog.FileName.LastIndexOf("\\") + 1;
                string FileName = openFileDialog.FileName.Substring(I);
                FileNameLbl.Text = FileName;
            }
        }

        /// <summary>
        /// Rebuilds the licence editor from a decrypted licence XML. Entries are read by position,
        /// so this order must match WriteLicenceFile exactly. Entry 0 is the file header, whose
        /// Name holds the converter ID. Entry 1 holds the enable mask. After that, each enabled
        /// feature's entries follow in bit order: pressure, 4-20 mA, GSM, Bluetooth/Modbus,
        /// insertion, sensor. A feature whose bit is clear takes no entries and gets its controls
        /// reset to defaults.
        /// </summary>
        private void LoadLicenceFile(string FileName)
        {
            // The empty list is only a starting value; a successful Deserialize replaces it.
            List<CyvaLio.Utility.FileCfgManager.ParameterInfo> l = new List<CyvaLio.Utility.FileCfgManager.ParameterInfo>();
            // The serializer type matches the one in WriteLicenceFile, so the writer's output
            // round-trips through here.
            XmlSerializer xml = new XmlSerializer(typeof(List<CyvaLio.Utility.FileCfgManager.ParameterInfo>));

            try
            {
                // The outer try reports failures opening the file. The inner try also closes the
                // reader when deserialisation or indexing fails.
                TextReader reader = new StreamReader(FileName);
                try
                {
                    l = (List<CyvaLio.Utility.FileCfgManager.ParameterInfo>)xml.Deserialize(reader);
                    reader.Close();
                    // Entry 0 is the FileXMLInfo header; only its Name (the converter ID) is used
                    // here.
                    ConvertitoreID.Text = l[0].Name;
                    // Entry 1 is the "Enables" mask. Each EclsEnable bit set here means that
                    // feature's entries follow.
                    EclsEnables = (uint)l[1].Value;
                    // Cursor into the per-feature entries. Each enabled block advances it by the
                    // number of entries that block wrote.
                    int i = 2;

                    // Pressure block: six entries in this order are brand, probe ID, enable
                    // option, gain, offset and measure period.
                    if (((ushort)EclsEnables & (ushort)EclsEnable.Pressure) == (ushort)EclsEnable.Pressure)
                    {
                        // Setting IsChecked raises Checked when the state changes, which sets
                        // EnSondaPress and the mask bit again, so the flags WriteLicenceFile tests
                        // follow the loaded file. The mask is cut to 16 bits before each test, and
                        // all seven feature bits lie in the low byte. Example with mask 0x05
                        // (pressure and GSM): this block reads entries 2 to 7 and leaves i at 8,
                        // 4-20 mA is skipped, and GSM reads entry 8.
                        EnableSondaPress.IsChecked = true;
                        // The brand is stored as its dictionary key. Keys 0..2 match the combo
                        // positions, so the key is used as the index.
                        MarcheSondaBox.SelectedIndex = (int)l[i++].Value;
                        // The next five reads follow the pressure block order in WriteLicenceFile:
                        // probe ID, enable option text, gain, offset and period.
                        SondaID.Text = l[i++].ValAsString;
                        AbilitazioneSondaBox.SelectedItem = l[i++].ValAsString;
                        GuadagnoSondaTxt.Text = l[i++].ValAsString;
                        OffsetSondaTxt.Text = l[i++].ValAsString;
                        PeriodoTxt.Text = l[i++].ValAsString;
                    }
                    else
                    {
                        EnableSondaPress.IsChecked = false;
                        // These defaults mirror the initial editor state, so a file without
                        // pressure clears whatever an earlier load left there.
                        MarcheSondaBox.SelectedIndex = 0;
                        SondaID.Text = "";
                        AbilitazioneSondaBox.SelectedItem = "pressure measure disabled";
                        GuadagnoSondaTxt.Text = "";
                        OffsetSondaTxt.Text = "";
                        PeriodoTxt.Text = "";
                    }


                    // The 4-20 mA block is one entry, stored as the combo index.
                    if (((ushort)EclsEnables & (ushort)EclsEnable.Board420mA) == (ushort)EclsEnable.Board420mA)
                    {
                        Enable420ma.IsChecked = true;
                        // With mask 0x03, pressure leaves i at 8, and entry 8 is stored as index 0
                        // (disabled) or 1 (enabled).
                        Abilitazione420mABox.SelectedIndex = (int)l[i++].Value;
                    }
                    else
                    {
                        Enable420ma.IsChecked = false;
                        Abilitazione420mABox.SelectedIndex = 0;
                    }

                    if (((ushort)EclsEnables & (ushort)EclsEnable.GSM) == (ushort)EclsEnable.GSM)
                    {
                        EnableGSM.IsChecked = true;
                        // The stored text must equal one of the GSM option texts; WriteLicenceFile
                        // saved the box's shown text.
                        AbilitazioneGSMBox.SelectedItem = l[i++].ValAsString;
                    }
                    else
                    {
                        EnableGSM.IsChecked = false;
                        AbilitazioneGSMBox.SelectedItem = "not installed";
                    }

                    if (((ushort)EclsEnables & (ushort)EclsEnable.BluetoothModbus) == (ushort)EclsEnable.BluetoothModbus)
                    {
                        EnableBtMdb.IsChecked = true;
                        // As with GSM, one entry holds the option text shown when the licence was
                        // written.
                        AbilitazioneBTModbusBox.SelectedItem = l[i++].ValAsString;
                    }
                    else
                    {
                        EnableBtMdb.IsChecked = false;
                        AbilitazioneBTModbusBox.SelectedItem = "all disabled";
                    }

                    // Insertion block: sensor type, model, the eight coefficients, then the
                    // threshold. That is eleven consecutive entries.
                    if (((ushort)EclsEnables & (ushort)EclsEnable.Insertion) == (ushort)EclsEnable.Insertion)
                    {
                        EnableInsertion.IsChecked = true;
                        // With mask 0x10 only, these eleven reads use entries 2 to 12 and leave i
                        // at 13.
                        SensorTypeBox.SelectedItem = l[i++].ValAsString;
                        SensorModelBox.SelectedItem = l[i++].ValAsString;
                        A_LowTxt.Text = l[i++].ValAsString;
                        B_LowTxt.Text = l[i++].ValAsString;
                        C_LowTxt.Text = l[i++].ValAsString;
                        D_LowTxt.Text = l[i++].ValAsString;
                        A_HighTxt.Text = l[i++].ValAsString;
                        B_HighTxt.Text = l[i++].ValAsString;
                        C_HighTxt.Text = l[i++].ValAsString;
                        D_HighTxt.Text = l[i++].ValAsString;
                        InterpTxt.Text = l[i++].ValAsString;
                    }
                    else
                    {
                        EnableInsertion.IsChecked = false;
                        SensorTypeBox.SelectedValue = "normal sensor";
                        SensorModelBox.SelectedValue = "MUT500";
                        A_LowTxt.Text = "";
                        B_LowTxt.Text = "";
                        C_LowTxt.Text = "";
                        D_LowTxt.Text = "";
                        A_HighTxt.Text = "";
                        B_HighTxt.Text = "";
                        C_HighTxt.Text = "";
                        D_HighTxt.Text = "";
                        InterpTxt.Text = "";
                    }

                    // The sensor block comes last. Its model entry is read without advancing the
                    // cursor because nothing follows it.
                    if (((ushort)EclsEnables & (ushort)EclsEnable.Sensor) == (ushort)EclsEnable.Sensor)
                    {
                        EnableSensor.IsChecked = true;
                        // With mask 0x20 only, the sensor ID is entry 2, i becomes 3, and the
                        // model below is read from entry 3.
                        SensorTxt.Text = l[i++].ValAsString;
                        // The model entry is present only when insertion was not also enabled.
                        // Otherwise the writer emitted SensorModel once, inside the insertion
                        // block.
                        SensorModelBoxS.SelectedItem = l[i].ValAsString;
                    }
                    else
                    {
                        EnableSensor.IsChecked = false;
                        SensorTxt.Text = "";
                    }
                }
                catch (Exception ex)
                {
                    // Controls set before the failure keep their new values, so the editor can
                    // show part of the file.
                    reader.Close();
                    MessageBox.Show(ex.Message);
                }
            }
            catch (Exception ex)
            {
                // This outer catch reports errors from opening the file, such as a path that no
                // longer exists.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Writes the plain XML to "&lt;name&gt;.tmp" first, encrypts it into the chosen file, then
        /// deletes the .tmp. If WriteLicenceFile fails, nothing is encrypted and the label is left
        /// unchanged.
        /// </summary>
        private void SaveLicenseFile_Click(object sender, RoutedEventArgs e)
        {
            // The licence is built from the editor's current controls, so any file loaded earlier
            // matters only through what it left in them.
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.InitialDirectory = CommResources.ConfFolder;
            saveFileDialog.OverwritePrompt = true;
            saveFileDialog.DefaultExt = ".ecls";
            // The default name is the converter ID plus a timestamp, so successive saves for one
            // converter get distinct names.
            saveFileDialog.FileName = string.Format("{0}_{1}", ConvertitoreID.Text, DateTime.Now.ToString("yyyyMMddhhmmss"));
            saveFileDialog.Filter = "Garvavan Configuration License file (*.ecls)|*.ecls|All files (*.*)|*.*";
            if (saveFileDialog.ShowDialog() == true)
            {
                // The plain XML goes beside the target with ".tmp" appended. For example,
                // "C:\lic\A1.ecls" gives "C:\lic\A1.ecls.tmp".
                if (WriteLicenceFile(saveFileDialog.FileName + ".tmp"))
                {
                    // The encrypted result goes to the chosen name; the OverwritePrompt above has
                    // already confirmed replacing an existing file.
                    FileCrypt.Instance.EncryptFile(saveFileDialog.FileName + ".tmp", saveFileDialog.FileName);
                    // The temporary file is deleted only after EncryptFile returns, so if
                    // encryption throws, the .tmp file remains on disk.
                    System.IO.File.Delete(saveFileDialog.FileName + ".tmp");
                    UserInterface.ShowSystemMSG("File creato correttamente");
                    // As in OpenLicenseFile_Click, the label shows only the text after the last
                    // backslash.
                    int I = saveFileDialog.FileName.LastIndexOf("\\") + 1;
                    string FileName = saveFileDialog.FileName.Substring(I);
                    FileNameLbl.Text = FileName;
                }
            }
        }

        /// <summary>
        /// Brand key 1 uses fixed calibration: gain 1, offset 0, with both boxes locked. Other
        /// brands leave gain and offset editable.
        /// </summary>
        private void MarcheSondaBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // For any other key, including 0, the boxes are only unlocked; the texts already in
            // them, such as the 1 and 0 forced by key 1, remain until edited.
            if ((uint)MarcheSondaBox.SelectedValue == 1)
            {
                GuadagnoSondaTxt.Text = "1";
                OffsetSondaTxt.Text = "0";
                GuadagnoSondaTxt.IsEnabled = false;
                OffsetSondaTxt.IsEnabled = false;
            }
            else
            {
                GuadagnoSondaTxt.IsEnabled = true;
                OffsetSondaTxt.IsEnabled = true;
            }
        }

        /// <summary>
        /// The mask handlers clear or set one EclsEnable bit each. For example, with EclsEnables =
        /// 0x25 (pressure, GSM, sensor), &amp; 0xFFFFFFFE gives 0x24. The constant is the
        /// complement of EclsEnable.Pressure.
        /// </summary>
        private void EnableSondaPress_Unchecked(object sender, RoutedEventArgs e)
        {
            EnSondaPress = false;
            EclsEnables &= 0xFFFFfffe;
            // IsChecked is false when Unchecked runs, so the pressure grid is disabled in step
            // with the checkbox.
            SondaGrid.IsEnabled = EnableSondaPress.IsChecked.Value;
        }
        private void EnableSondaPress_Checked(object sender, RoutedEventArgs e)
        {
            EnSondaPress = true;
            // Setting a bit that is already set changes nothing. For example, 0x24 | 0x01 gives
            // 0x25.
            EclsEnables |= (uint)EclsEnable.Pressure;
            SondaGrid.IsEnabled = EnableSondaPress.IsChecked.Value;
        }

        private void Enable420ma_Unchecked(object sender, RoutedEventArgs e)
        {
            B420maGrid.IsEnabled = Enable420ma.IsChecked.Value;
            // 0xFFFFFFFD is the complement of Board420mA (0x02).
            EclsEnables &= 0xFFFFfffd;
            En420mA = false;
        }
        private void Enable420ma_Checked(object sender, RoutedEventArgs e)
        {
            B420maGrid.IsEnabled = Enable420ma.IsChecked.Value;
            // Example: a mask of 0x25 becomes 0x27.
            EclsEnables |= (uint)EclsEnable.Board420mA;
            En420mA = true;
        }

        private void EnableBtMdb_Unchecked(object sender, RoutedEventArgs e)
        {
            BtModbusGrid.IsEnabled = EnableBtMdb.IsChecked.Value;
            // 0xFFFFFFF7 is the complement of BluetoothModbus (0x08).
            EclsEnables &= 0xFFFFfff7;
            EnBTMdp = false;
        }
        private void EnableBtMdb_Checked(object sender, RoutedEventArgs e)
        {
            BtModbusGrid.IsEnabled = EnableBtMdb.IsChecked.Value;
            // Example: a mask of 0x01 becomes 0x09.
            EclsEnables |= (uint)EclsEnable.BluetoothModbus;
            EnBTMdp = true;
        }

        private void EnableInsertion_Unchecked(object sender, RoutedEventArgs e)
        {
            InsertionGrid.IsEnabled = EnableInsertion.IsChecked.Value;
            // 0xFFFFFFEF is the complement of Insertion (0x10).
            EclsEnables &= 0xFFFFffef;
            EnInsertion = false;
        }
        private void EnableInsertion_Checked(object sender, RoutedEventArgs e)
        {
            InsertionGrid.IsEnabled = EnableInsertion.IsChecked.Value;
            // Example: a mask of 0x08 becomes 0x18.
            EclsEnables |= (uint)EclsEnable.Insertion;
            EnInsertion = true;
        }

        private void EnableSensor_Unchecked(object sender, RoutedEventArgs e)
        {
            EnSensor = false;
            // 0xFFFFFFDF is the complement of Sensor (0x20).
            EclsEnables &= 0xFFFFffdf;
            SensorGrid.IsEnabled = EnableSensor.IsChecked.Value;
        }
        private void EnableSensor_Checked(object sender, RoutedEventArgs e)
        {
            EnSensor = true;
            // Example: a mask of 0x10 becomes 0x30.
            EclsEnables |= (uint)EclsEnable.Sensor;
            SensorGrid.IsEnabled = EnableSensor.IsChecked.Value;
        }

        private void EnableGSM_Unchecked(object sender, RoutedEventArgs e)
        {
            GsmGrid.IsEnabled = EnableGSM.IsChecked.Value;
            // 0xFFFFFFFB is the complement of GSM (0x04).
            EclsEnables &= 0xFFFFffFB;
            EnGSM = false;
        }
        private void EnableGSM_Checked(object sender, RoutedEventArgs e)
        {
            GsmGrid.IsEnabled = EnableGSM.IsChecked.Value;
            // Example: a mask of 0x00 becomes 0x04.
            EclsEnables |= (uint)EclsEnable.GSM;
            EnGSM = true;
        }

        private void EnableTempLicence_Unchecked(object sender, RoutedEventArgs e)
        {
            TempGrid.IsEnabled = EnableTempLicence.IsChecked.Value;
            // 0xFFFFFFBF is the complement of TempLicence (0x40).
            EclsEnables &= 0xFFFFffbf;
            EnTempLicence = false;
        }
        private void EnableTempLicence_Checked(object sender, RoutedEventArgs e)
        {
            TempGrid.IsEnabled = EnableTempLicence.IsChecked.Value;
            // Setting this bit sends WriteLicenceFile through the temporary branch only because
            // EnTempLicence is set here too.
            EclsEnables |= (uint)EclsEnable.TempLicence;
            EnTempLicence = true;
        }

        /// <summary>
        /// Serialises the licence as a positional list of ParameterInfo into a plain XML file. The
        /// caller encrypts that file afterwards. Returns false when a required device parameter
        /// cannot be matched or writing throws, and the caller then skips encryption. The header
        /// and the Enables entry always come first; LoadLicenceFile depends on that order.
        /// </summary>
        private bool WriteLicenceFile(string filename)
        {
            XmlSerializer xml = new XmlSerializer(typeof(List<CyvaLio.Utility.FileCfgManager.ParameterInfo>));
            try
            {
                // The StreamWriter constructor creates the file, or empties an existing one,
                // before any entry is built.
                TextWriter writer = new StreamWriter(filename);

                EclParamsList = new List<CyvaLio.Utility.FileCfgManager.ParameterInfo>();

                // The header's GroupName marks it as file information; LoadLicenceFile reads only
                // its Name.
                FileInfo.GroupName = "FileXMLInfo";
                FileInfo.Name = ConvertitoreID.Text;
                // The header's Index records which device family (RunningKey) was loaded when the
                // licence was made.
                FileInfo.Index = (int)DeviceParameters.RunningKey;
                // The slash in this format becomes the culture's date separator, and day, month
                // and minute have no leading zero, so the length of the text varies.
                FileInfo.ValAsString = DateTime.Now.ToString("d/M/yyyy HH:m");
                EclParamsList.Add(FileInfo);

                //Enables
                Enables.GroupName = "EclsCfg";
                Enables.Name = "Enables";
                Enables.Index = 0;
                Enables.Description = "Configurazioni Abilitate";
                // The mask comes from the Enable* check handlers, so it reflects the checkboxes
                // rather than the per-feature bools.
                Enables.Value = EclsEnables;
                // Value and ValAsString carry the same mask. For example, 0x25 is stored as "37".
                Enables.ValAsString = EclsEnables.ToString();
                EclParamsList.Add(Enables);

                // A temporary licence writes only duration, mode and key. The feature blocks in
                // the else branch are not emitted at all.
                if (EnTempLicence) // Se licenza temporanea
                {
                    DurataLicenza.GroupName = "EclsTmpLcn";
                    DurataLicenza.Name = "DurataLicenza";
                    DurataLicenza.Index = 0;
                    DurataLicenza.Description = "Durata Licenza";
                    DurataLicenza.ValAsString = DurataLicenzaBox.Text;
                    // Stores the dictionary key (1, 10, 70 or 100), not the display text.
                    DurataLicenza.Value = (uint)DurataLicenzaBox.SelectedValue;
                    EclParamsList.Add(DurataLicenza);

                    ModoLicenza.GroupName = "EclsTmpLcn";
                    ModoLicenza.Name = "ModoLicenza";
                    ModoLicenza.Index = 0;
                    ModoLicenza.Description = "Modo Licenza";
                    ModoLicenza.ValAsString = ModoLicenzaBox.Text;
                    // The mode key is 0 or 1, matching TempLicenceModeList.
                    ModoLicenza.Value = (uint)ModoLicenzaBox.SelectedValue;
                    EclParamsList.Add(ModoLicenza);

                    ChiaveLicenza.GroupName = "EclsTmpLcn";
                    ChiaveLicenza.Name = "ChiaveLicenza";
                    ChiaveLicenza.Index = 0;
                    ChiaveLicenza.Description = "Chiave Licenza";
                    ChiaveLicenza.ValAsString = DateTime.Now.Ticks.ToString();
                    // Ticks is a long. The cast keeps only its low 32 bits, while ValAsString
                    // holds the full tick count.
                    ChiaveLicenza.Value = (uint)DateTime.Now.Ticks;
                    EclParamsList.Add(ChiaveLicenza);



                }
                else // altrimenti licenza normale
                {

                    // Feature blocks must be appended in the same order LoadLicenceFile reads
                    // them.
                    if (EnSondaPress)
                    {
                        //Tipo sonda
                        ProbeType.GroupName = "EclsCfg";
                        // ProbeType stores the brand key as Value and its shown text as
                        // ValAsString; LoadLicenceFile uses the key as the combo index.
                        ProbeType.Name = "ProbeType";
                        ProbeType.Index = 0;
                        ProbeType.Description = "Probe Type";
                        ProbeType.ValAsString = MarcheSondaBox.Text;
                        ProbeType.Value = (uint)MarcheSondaBox.SelectedValue;
                        EclParamsList.Add(ProbeType);

                        //ID Sonda
                        ProbeID.GroupName = "EclsCfg";
                        ProbeID.Name = "ProbeID";
                        ProbeID.Index = 0;
                        ProbeID.Description = "Probe ID";
                        // ProbeID carries only text; its Value is not assigned in this method.
                        ProbeID.ValAsString = SondaID.Text;
                        EclParamsList.Add(ProbeID);

                        // Abilita sonda pressione
                        EclParamsList.Add(SetEclsPar(UserInterface.PressureOption, (uint)AbilitazioneSondaBox.SelectedIndex, AbilitazioneSondaBox.Text));

                        // Set Calibration parameters
                        EclParamsList.Add(SetEclsPar(UserInterface.PressProbeCalGain, 0, GuadagnoSondaTxt.Text));
                        EclParamsList.Add(SetEclsPar(UserInterface.PressProbeCalOffset, 0, OffsetSondaTxt.Text));

                        // Set measure period
                        EclParamsList.Add(SetEclsPar(UserInterface.PressureMeasurePeriod, 0, PeriodoTxt.Text));
                    }

                    // A null from SetEclsPar means the device parameter was not found. The whole
                    // save is then abandoned so no partial licence is encrypted.
                    if (En420mA)
                    {
                        // The lookup result is tested first, so a 4-20 mA parameter that cannot be
                        // matched aborts the save before anything is serialised.
                        CyvaLio.Utility.FileCfgManager.ParameterInfo temp = SetEclsPar(UserInterface.EnableBoard420mA, (uint)Abilitazione420mABox.SelectedIndex, Abilitazione420mABox.SelectedIndex.ToString());
                        if (temp != null)
                        {
                            EclParamsList.Add(SetEclsPar(UserInterface.EnableBoard420mA, (uint)Abilitazione420mABox.SelectedIndex, Abilitazione420mABox.SelectedIndex.ToString()));
                        }
                        else
                        {
                            return false;
                        }
                    }

                    if (EnGSM)
                    {
                        // GSM stores the combo index as Value and the shown text, which
                        // LoadLicenceFile matches, as ValAsString.
                        CyvaLio.Utility.FileCfgManager.ParameterInfo temp = SetEclsPar(UserInterface.GSM_IsInstalled, (uint)AbilitazioneGSMBox.SelectedIndex, AbilitazioneGSMBox.Text);
                        if (temp != null)
                        {
                            EclParamsList.Add(temp);
                        }
                        else
                        {
                            return false;
                        }
                    }

                    if (EnBTMdp)
                    {
                        CyvaLio.Utility.FileCfgManager.ParameterInfo temp = SetEclsPar(UserInterface.EnableBoardBTRS485, (uint)AbilitazioneBTModbusBox.SelectedIndex, AbilitazioneBTModbusBox.Text);
                        if (temp != null)
                        {
                            EclParamsList.Add(temp);
                        }
                        else
                        {
                            return false;
                        }
                    }

                    // Coefficient boxes left empty are skipped, so the insertion block can have
                    // fewer than eleven entries.
                    if (EnInsertion)
                    {
                        // The sensor type is the first insertion entry; the model follows it, then
                        // the coefficient texts.
                        CyvaLio.Utility.FileCfgManager.ParameterInfo temp = SetEclsPar(UserInterface.SensorIsInsertion, (uint)SensorTypeBox.SelectedIndex, SensorTypeBox.Text);
                        if (temp != null)
                        {
                            EclParamsList.Add(temp);
                        }
                        else
                        {
                            return false;
                        }
                        // The model name goes in as text with Value 0.
                        EclParamsList.Add(SetEclsPar(UserInterface.SensorModel, 0, SensorModelBox.Text));

                        // The defaults from InitInsertionParams are non-empty (the high set and
                        // threshold are "0"), so they are written unless a box is cleared by hand.
                        if (A_LowTxt.Text != "") { EclParamsList.Add(SetEclsPar(UserInterface.Interp_sA_LO, 0, A_LowTxt.Text)); }
                        if (B_LowTxt.Text != "") { EclParamsList.Add(SetEclsPar(UserInterface.Interp_sB_LO, 0, B_LowTxt.Text)); }
                        if (C_LowTxt.Text != "") { EclParamsList.Add(SetEclsPar(UserInterface.Interp_sC_LO, 0, C_LowTxt.Text)); }
                        if (D_LowTxt.Text != "") { EclParamsList.Add(SetEclsPar(UserInterface.Interp_sD_LO, 0, D_LowTxt.Text)); }
                        if (A_HighTxt.Text != "") { EclParamsList.Add(SetEclsPar(UserInterface.Interp_sA_HI, 0, A_HighTxt.Text)); }
                        if (B_HighTxt.Text != "") { EclParamsList.Add(SetEclsPar(UserInterface.Interp_sB_HI, 0, B_HighTxt.Text)); }
                        if (C_HighTxt.Text != "") { EclParamsList.Add(SetEclsPar(UserInterface.Interp_sC_HI, 0, C_HighTxt.Text)); }
                        if (D_HighTxt.Text != "") { EclParamsList.Add(SetEclsPar(UserInterface.Interp_sD_HI, 0, D_HighTxt.Text)); }
                        if (InterpTxt.Text != "") { EclParamsList.Add(SetEclsPar(UserInterface.Interp_TH, 0, InterpTxt.Text)); }
                    }

                    if (EnSensor)
                    {
                        // The sensor ID is text only, with Value 0.
                        CyvaLio.Utility.FileCfgManager.ParameterInfo temp = SetEclsPar(UserInterface.SensorId, 0, SensorTxt.Text);
                        if (temp != null)
                        {
                            EclParamsList.Add(temp);
                        }
                        else
                        {
                            return false;
                        }
                        // With insertion enabled, SensorModel was already written in the insertion
                        // block, so it is not repeated here.
                        if (!EnInsertion)
                        {
                            EclParamsList.Add(SetEclsPar(UserInterface.SensorModel, 0, SensorModelBoxS.Text));
                        }
                    }
                }
                // Entry counts follow the choices. A temporary licence writes five entries:
                // header, Enables, duration, mode and key. A normal pressure-only licence writes
                // eight. Sensor without insertion writes four: header, Enables, ID and model.
                xml.Serialize(writer, EclParamsList);

                // The writer is closed here on the success path before the caller encrypts the
                // file.
                writer.Close();
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, for example from a cast of a combo with no selection, is shown
                // and turns into false, so the caller skips encryption.
                MessageBox.Show(ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Default insertion coefficients. The high set and the threshold start at 0.
        /// </summary>
        private void InitInsertionParams()
        {
            A_LowTxt.Text = "-0.64848";
            B_LowTxt.Text = "1.57575";
            C_LowTxt.Text = "-1.36767";
            D_LowTxt.Text = "0.43260";
            A_HighTxt.Text = "0"; ;
            B_HighTxt.Text = "0"; ;
            C_HighTxt.Text = "0"; ;
            D_HighTxt.Text = "0";
            InterpTxt.Text = "0";
        }

        /// <summary>
        /// Builds an "Ecls" entry for a device parameter. The ParameterView is found by checking
        /// whether its Description contains _par.Name, and the first match wins. Descriptions are
        /// localised, so the lookup only succeeds when the UI language matches the names; hence the
        /// message asking for English. Returns null when nothing matches.
        /// </summary>
        private CyvaLio.Utility.FileCfgManager.ParameterInfo SetEclsPar(ITargetWritable _par, uint _value, string _valAsString)
        {
            // A new entry is created on each call, so returned entries are never shared between
            // list positions.
            CyvaLio.Utility.FileCfgManager.ParameterInfo _result = new CyvaLio.Utility.FileCfgManager.ParameterInfo();
            ParameterView _tempPar = new ParameterView();
            // The scan follows list order over every device parameter, and the first Description
            // containing the name wins.
            foreach (var par in DeviceParameters.DeviceParametersViewList)
            {
                // String.Contains is ordinal and case-sensitive, and a null Description is
                // skipped. A name also matches any longer description that contains it, so an
                // earlier parameter can take the match.
                if (par.Description != null && par.Description.Contains(_par.Name))
                {
                    _tempPar = par;
                    _result.GroupName = "Ecls";
                    _result.Name = _tempPar.Name;
                    // Index comes from the matched device parameter, not from the ITargetWritable
                    // passed in.
                    _result.Index = _tempPar.Index;
                    _result.Description = _tempPar.Description;
                    _result.ValAsString = _valAsString;
                    _result.Value = _value;
                    return _result;
                }
            }
            // A message is shown for each failed lookup, so several unmatched parameters produce
            // several messages.
            UIElements.Instance.ShowSystemMSG("Parametro " + _par.Name + " non trovato, impostare la lingua inglese");
            return null;
        }

        private void ParFilterBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The filter text is stored first and then applied, so the view updates on every
            // keystroke.
            CommResources.DeviceParametersFilter = ParFilterBox.Text;
            CommResources.DeviceParametersFilterExec();
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            OpenXMLFile();
        }

        /// <summary>
        /// Importing a parameter XML replaces the parameter view. The device family is picked by a
        /// substring of the file name; when several match, the later check wins. The licence editor
        /// is then rebuilt from the new parameter set.
        /// </summary>
        private void OpenXMLFile()
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.InitialDirectory = CommResources.SettingsFolder;
            openFileDialog.DefaultExt = ".xml";
            openFileDialog.Filter = "XML Data File (*.xml)|*.xml|All files (*.*)|*.*";
            if (openFileDialog.ShowDialog() == true)
            {
                // UIElements is cleared before loading and updated after, so elements from the
                // previous parameter set do not stay visible.
                UIElements.Instance.Clear();

                // The old collection is emptied and then replaced, so any code still holding the
                // old instance sees it empty.
                CommResources.DeviceParametersView.Clear();
                CommResources.DeviceParametersView = DeviceParameters.LoadXmlFile(openFileDialog.FileName);
                CommResources.DeviceParametersFilterExec();

                // If no substring matches, RunningKey keeps its previous value. A name containing
                // both "MC406" and "MC808" ends as MC808, and "MC7000" selects MC7000C.
                if (openFileDialog.FileName.Contains("MC406")) { DeviceParameters.RunningKey = Parameters.RunningKeys.MC406; }
                if (openFileDialog.FileName.Contains("MC7000")) { DeviceParameters.RunningKey = Parameters.RunningKeys.MC7000C; }
                if (openFileDialog.FileName.Contains("MC808")) { DeviceParameters.RunningKey = Parameters.RunningKeys.MC808; }

                // Update runs only after the new parameter view and RunningKey are in place.
                UIElements.Instance.Update();

                // InitLicenceEditor sets EclsEnables back to 0, while the licence checkboxes and
                // the En* flags keep their state.
                InitLicenceEditor();
            }
        }

        private void UpdatesFilterBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CommResources.DeviceUpdatesFilter = UpdatesFilterBox.Text;
            CommResources.DeviceUpdatesFilterExec();
        }

        /// <summary>
        /// Copies the ID read from the connected converter, when that element is available.
        /// </summary>
        private void GetCurrentID_Click(object sender, RoutedEventArgs e)
        {
            // A null ConverterId leaves the ID box unchanged.
            if (UserInterface.ConverterId != null)
            {
                ConvertitoreID.Text = UserInterface.ConverterId.Value;
            }
        }

        private void OpenCsvButton_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            // Only .csv files are offered, starting in the data folder.
            openFileDialog.Filter = "CSV Files (*.csv)|*.csv";
            openFileDialog.DefaultExt = ".csv";
            openFileDialog.InitialDirectory = CommResources.DataFolder;

            if (openFileDialog.ShowDialog() == true)
            {
                LoadCsvData(openFileDialog.FileName);
            }
        }

        /// <summary>
        /// Reads a ';'-separated network list. The first line is a header and is skipped. Each row
        /// needs at least ten fields in the order used below; a shorter or blank row is skipped. Every row
        /// is added both to the in-memory list and to SQLite; the list is cleared first, the
        /// database is not.
        /// </summary>
        private void LoadCsvData(string _fileName)
        {
            // The full path is resolved before the file is opened.
            string fileName = Path.GetFullPath(_fileName);

            // The list is emptied before the file is opened, so if opening throws, the list stays
            // empty.
            CommResources.ListaNetworks.Clear();

            using (StreamReader sr = new StreamReader(fileName))
            {
                string? line;
                // The first line is the header and is discarded. An empty file yields null here,
                // and the loop never runs.
                line = sr.ReadLine();

                line = sr.ReadLine();
                while (line != null)
                {
                    // The split has no quoting, so a ';' inside a field shifts every later field.
                    // A row such as "1;2;12;R;C;I;O;B;T;X" gives exactly ten fields, and any
                    // fields past the tenth are ignored.
                    var data = line.Split(';');
                    // A blank line splits into one field, so it is skipped like any row with fewer
                    // than ten fields.
                    if (data.Length < 10)
                    {
                        line = sr.ReadLine();
                        continue;
                    }

                    var networkData = new NetworksDataInfo();

                    networkData.Mcc = data[0];
                    networkData.Mnc = data[1];

                    // A non-numeric PLMN leaves Plmn at its default instead of failing the row.
                    if (uint.TryParse(data[2], out uint Plmn_))
                    {
                        networkData.Plmn = Plmn_;
                    }

                    networkData.Region = data[3];
                    networkData.Country = data[4];
                    networkData.ISO = data[5];
                    networkData.Operator = data[6];
                    networkData.Brand = data[7];
                    networkData.Tadig = data[8];
                    networkData.Bands = data[9];

                    // Each row goes to both stores in the same step, so the list and the database
                    // receive the same rows from this file.
                    CommResources.ListaNetworks.Add(networkData);
                    SqLiteDataAccess.Instance.AddNetwork(networkData);
                    line = sr.ReadLine();
                }
            }

            // The filter runs again after the list is filled, so the view reflects the new rows
            // with the current MCC filter.
            CommResources.ListaNetworksFilterExec();
            // The count is taken from the full list, not the filtered view.
            CommResources.NetworksNumber = CommResources.ListaNetworks.Count;
        }



        private void NetworkFilterBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The MCC filter is stored and applied on every keystroke.
            CommResources.MccFilter = NetworkFilterBox.Text;
            CommResources.ListaNetworksFilterExec();
        }

        /// <summary>
        /// Clearing goes through the same filter setter so the view is refreshed.
        /// </summary>
        private void ClearNetworkFilterButton_Click(object sender, RoutedEventArgs e)
        {
            // The box and the stored filter are both emptied before the filter runs, so the full
            // list shows again.
            NetworkFilterBox.Text = "";
            CommResources.MccFilter = NetworkFilterBox.Text;
            CommResources.ListaNetworksFilterExec();
        }
    }
}
