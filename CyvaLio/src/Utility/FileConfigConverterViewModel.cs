/*
 * Converts a parameter file in an older XML layout into a new XML layout, driven from a WPF view
 * through two commands. The load command lets the user pick the old file, then stores its name and
 * path and enables conversion. The convert command asks where to save and calls LoadOldParamList,
 * which reads a menu definition and the old list of VariableImage entries. That method keeps each
 * entry whose address-derived name matches an entry of a menu group, tagging it with that group.
 * It then loads the device parameter database into DeviceParametersView, renames each kept entry
 * from that collection, and writes a List<ParameterInfo>. The outcome is reported through
 * OldFileCfgName as "Completed" or "Error".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using PelneTia;
using static CyvaLio.Utility.FileCfgManager;
using Microsoft.Win32;
using UniversalConnect;

namespace CyvaLio.Utility
{
    /// <summary>
    /// View model behind the conversion window; every bound property raises OnPropertyChanged only
    /// when its value actually changes, so repeated assignments of the same value cause no UI
    /// refresh.
    /// </summary>
    public class FileConfigConverterViewModel : ObservableObject
    {
        
        /// <summary>
        /// Starts with empty name and path and with conversion disabled; only a confirmed pick in
        /// LoadOldParametersFile turns ConvertButtonEnabled on.
        /// </summary>
        public FileConfigConverterViewModel()
        {
            this.OldFileCfgName = "";
            this.OldFileCfgPath = "";
            this.ConvertButtonEnabled = false;

        }
        #region fields

        private string _oldFileCfgName;
        private string _oldFileCfgPath;
        private bool _convertButtonEnabled;

        private ICommand _loadOldParametersFileCmd;
        private ICommand _convertParametersFileCmd;

        /// <summary>
        /// Path of the device parameter database last loaded by ConvertToNewParametersFile.
        /// </summary>
        private String XmlFile;
        /// <summary>
        /// Backing field stays null until first read or assignment; the DeviceParametersView getter
        /// replaces null with an empty collection.
        /// </summary>
        private ObservableCollection<ParameterView> _deviceParametersView = null;

        /// <summary>
        /// Group switches read by LoadParametersFromFile; each one decides whether that method
        /// copies the fixed-index entries of one group.
        /// </summary>
        private bool LoadFlowrateMeasOption;
        private bool LoadFlowMeasAcquisitionSetup;
        private bool LoadFlowMeasConditioning;
        private bool LoadPulseOutput;
        private bool LoadEmptyPipeDetection;
        private bool LoadPressureMeasure;
        private bool LoadTemperatureAndEnergyMeter;
        private bool LoadTimeoutAndPassword;
        private bool LoadVisualizationOptions;
        private bool Load420mA;
        private bool LoadLinearizations;
        private bool LoadBluetooth;
        private bool LoadModbus;

        /// <summary>
        /// Menu definition deserialized by LoadOldParamList; its string lists decide which group
        /// each old entry belongs to.
        /// </summary>
        private ParametersMenu _runningMenu = null;

        /// <summary>
        /// Old entries with their group, rebuilt by each loader call and read by
        /// ConvertToNewParametersFile; AddOldParam needs it to exist first.
        /// </summary>
        private List<OldParam> ListaParOld;
        /// <summary>
        /// Output list built by ConvertToNewParametersFile and then serialized to the chosen file.
        /// </summary>
        private List<ParameterInfo> ListaParNew;

        #endregion fields


        /// <summary>
        /// Pairs one entry of the old file with the name of the group it was matched to.
        /// </summary>
        public class OldParam
        {
            public VariableImage Par;
            public string GroupName;

            public OldParam()
            {
            }
        }

        /// <summary>
        /// Shape of one entry of the old file; XmlSerializer maps its public fields and needs the
        /// public parameterless constructor below.
        /// </summary>
        [Serializable]
        public class VariableImage
        {
            /// <summary>
            /// Expected to carry an "_ADDR" marker, which both LoadOldParamList and
            /// ConvertToNewParametersFile strip to get the parameter name.
            /// </summary>
            public string Address;
            public UniversalConnect.StdCommands.TargetDataType DataType;
            public string Name;
            /// <summary>
            /// Text form of the value; this is the value that ConvertToNewParametersFile copies
            /// into the new file.
            /// </summary>
            public string ValAsString;

            public int Size;
            public uint Value;

            public VariableImage()
            {
            }
        }

        #region properties

        #region binded

        #region OldFileCfgName
        /// <summary>
        /// Property name.
        /// </summary>
        public string OldFileCfgName
        {
            get { return this._oldFileCfgName; }
            set
            {
                if (value != this._oldFileCfgName)
                {
                    this._oldFileCfgName = value;
                    this.OnPropertyChanged("OldFileCfgName");
                }
            }
        }

        #endregion

        #region OldFileCfgPath
        /// <summary>
        /// Property name.
        /// </summary>
        public string OldFileCfgPath
        {
            get { return this._oldFileCfgPath; }
            set
            {
                if (value != this._oldFileCfgPath)
                {
                    this._oldFileCfgPath = value;
                    this.OnPropertyChanged("OldFileCfgPath");
                }
            }
        }
        #endregion

        #region ConvertButtonEnabled
        /// <summary>
        /// Property name.
        /// </summary>
        public bool ConvertButtonEnabled
        {
            get { return this._convertButtonEnabled; }
            set
            {
                if (value != this._convertButtonEnabled)
                {
                    this._convertButtonEnabled = value;
                    this.OnPropertyChanged("ConvertButtonEnabled");
                }
            }
        }
        #endregion

        /// <summary>
        /// Creates the RelayCommand on first read and then returns that same instance on every
        /// later read.
        /// </summary>
        public ICommand LoadOldParametersFileCmd
        {
            get
            {
                if (_loadOldParametersFileCmd == null)
                    _loadOldParametersFileCmd = new RelayCommand(
                        param => this.LoadOldParametersFile());

                return _loadOldParametersFileCmd;
            }
        }
        /// <summary>
        /// Shows an open dialog for .cfg files; ShowDialog returns a nullable bool, and only true
        /// (OK) changes state, so cancelling keeps the previous selection and button state.
        /// </summary>
        private void LoadOldParametersFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.InitialDirectory = @"\\fileserver.example\app\MC406 Software\PREDISPOSIZIONI\Per_Versione_1015";

            // Set filter for file extension and default file extension 
            openFileDialog.DefaultExt = ".cfg";
            openFileDialog.Filter = "Configuration file (*.cfg)|*.cfg|All files (*.*)|*.*";

            // Display OpenFileDialog by calling ShowDialog method 
            Nullable<bool> result = openFileDialog.ShowDialog();
            // Get the selected file name and display in a TextBox 
            if (result == true)
            {
                // The bare file name is for display, while the full path kept in OldFileCfgPath is
                // what conversion later reads.
                this.OldFileCfgName = Path.GetFileName(openFileDialog.FileName);
                this.OldFileCfgPath = openFileDialog.FileName;

                this.ConvertButtonEnabled = true;
            }

        }

        /// <summary>
        /// The lambda reads OldFileCfgPath when the command runs rather than when it is built, so
        /// it always converts the most recently picked file.
        /// </summary>
        public ICommand ConvertParametersFileCmd
        {
            get
            {
                if (_convertParametersFileCmd == null)
                    _convertParametersFileCmd = new RelayCommand(
                        param => this.ConvertToNewParametersFile(OldFileCfgPath));

                return _convertParametersFileCmd;
            }
        }
        
        
        /// <summary>
        /// The lazy empty collection lets GetParameterName and GetParameterDescription run before
        /// any database is loaded; they then just return null.
        /// </summary>
        public ObservableCollection<ParameterView> DeviceParametersView
        {
            get
            {
                // per evitare null exceptions
                if (_deviceParametersView == null)
                {
                    _deviceParametersView = new ObservableCollection<ParameterView>();
                }

                return _deviceParametersView;
            }
            set
            {
                if (_deviceParametersView != value)
                {
                    // Assigning a new collection raises the change notification, so a bound view
                    // switches to the loaded database.
                    _deviceParametersView = value;
                    this.OnPropertyChanged("DeviceParametersView");
                }
            }
        }

        #endregion binded

        /// <summary>
        /// Both accessors pass through to shared singletons and hold no state of their own.
        /// </summary>
        public ConnectionManager Connection { get { return ConnectionManager.Instance; } }
        public SkinData ActiveSkin { get { return SkinData.Instance; } }

        /// <summary>
        /// Returns the exact name of a device parameter matching _name, trying three spellings in
        /// order and returning the first hit in collection order, or null when none matches.
        /// Example: for "ABC" it checks "ABC", then "EE_ABC", then "SEE_ABC".
        /// </summary>
        public string GetParameterName(string _name)
        {
            string name;
            
            // cerca prima un parametro col nome parziale
            for (int i = 0; i < DeviceParametersView.Count; i++)
            {
                // Contains together with equal length is the same as ordinal equality, so "ABC"
                // does not match "ABCD" or "EE_ABC" here.
                if (DeviceParametersView[i].Name.Contains(_name) && DeviceParametersView[i].Name.Length == _name.Length)
                {
                    return DeviceParametersView[i].Name;
                }
            }

            // poi il nome completo
            name = "EE_" + _name;
            for (int i = 0; i < DeviceParametersView.Count; i++)
            {
                if (DeviceParametersView[i].Name.Contains(name) && DeviceParametersView[i].Name.Length == name.Length)
                {
                    return DeviceParametersView[i].Name;
                }
            }

            // Third pass: the "SEE_" prefix; reached only when neither earlier spelling exists.
            name = "SEE_" + _name;
            for (int i = 0; i < DeviceParametersView.Count; i++)
            {
                if (DeviceParametersView[i].Name.Contains(name) && DeviceParametersView[i].Name.Length == name.Length)
                {
                    return DeviceParametersView[i].Name;
                }
            }
            
            // Null tells ConvertToNewParametersFile to leave the parameter out.
            return null;
        }

        /// <summary>
        /// Same three-pass search as GetParameterName but returns the Description; because the
        /// order is the same, name and description always come from the same entry.
        /// </summary>
        public string GetParameterDescription(string _name)
        {
            string name;

            // cerca prima un parametro col nome parziale
            for (int i = 0; i < DeviceParametersView.Count; i++)
            {
                if (DeviceParametersView[i].Name.Contains(_name) && DeviceParametersView[i].Name.Length == _name.Length)
                {
                    return DeviceParametersView[i].Description;
                }
            }

            // poi il nome completo
            name = "EE_" + _name;
            for (int i = 0; i < DeviceParametersView.Count; i++)
            {
                if (DeviceParametersView[i].Name.Contains(name) && DeviceParametersView[i].Name.Length == name.Length)
                {
                    return DeviceParametersView[i].Description;
                }
            }

            name = "SEE_" + _name;
            for (int i = 0; i < DeviceParametersView.Count; i++)
            {
                if (DeviceParametersView[i].Name.Contains(name) && DeviceParametersView[i].Name.Length == name.Length)
                {
                    return DeviceParametersView[i].Description;
                }
            }

            return null;
        }

        /// <summary>
        /// Appends one old entry with its group; throws if ListaParOld has not been created by one
        /// of the loader methods.
        /// </summary>
        private void AddOldParam(VariableImage _oldPar, string _groupName)
        {
            OldParam tmp = new OldParam();
            tmp.Par = _oldPar;
            tmp.GroupName = _groupName;
            ListaParOld.Add(tmp);
        }

        /// <summary>
        /// Setter raises the change notification only when a different menu object is assigned.
        /// </summary>
        public ParametersMenu RunningMenu
        {
            get
            {
                return _runningMenu;
            }
            set
            {
                if (_runningMenu != value)
                {
                    _runningMenu = value;
                    this.OnPropertyChanged("RunningMenu");
                }
            }
        }
        
        public CommonResources CommResources
        {
            get { return CommonResources.Instance; }
        }

        #endregion propeties

        #region methods
        
        /// <summary>
        /// Builds ListaParOld by matching each entry of the old file against the name lists of the
        /// menu groups. Opening the menu file is outside any try, so a missing menu file propagates
        /// to the caller, ConvertToNewParametersFile.
        /// </summary>
        public List<OldParam> LoadOldParamList(string filename)
        {
            TextReader textReader;

            // The menu file path joins the settings folder and a menu file name, both supplied by
            // CommonResources.
            textReader = new StreamReader(CommResources.SettingsFolder + CommResources.MenuFileName("MC406"));

            // An empty menu is assigned first; if deserialization fails, that empty menu remains
            // and the error is only shown in a message box.
            RunningMenu = new ParametersMenu();
            XmlSerializer xmlSerializerMenu = new XmlSerializer(typeof(ParametersMenu));
            try
            {
                RunningMenu = (ParametersMenu)xmlSerializerMenu.Deserialize(textReader);
                textReader.Close();
            }
            catch (Exception _Ex)
            {
                textReader.Close();
                MessageBox.Show(_Ex.Message);
            }

            // Starts empty, so when the old file cannot be opened or parsed the matching loop
            // below adds nothing.
            List<VariableImage> ListaVar = new List<VariableImage>();
            xmlSerializerMenu = new XmlSerializer(typeof(List<VariableImage>));
            try
            {
                // The outer try catches failure to open the file, the inner one failure to parse
                // it; both show the message, disable conversion and set OldFileCfgName to "Error".
                textReader = new StreamReader(filename);
                try
                {
                    ListaVar = (List<VariableImage>)xmlSerializerMenu.Deserialize(textReader);
                    textReader.Close();
                }
                catch (Exception _Ex)
                {
                    ConvertButtonEnabled = false;
                    OldFileCfgName = "Error";
                    MessageBox.Show(_Ex.Message);
                }
            }
            catch (Exception _Ex)
            {
                ConvertButtonEnabled = false;
                OldFileCfgName = "Error";
                MessageBox.Show(_Ex.Message);
            }

            // A fresh list each call, so matches from an earlier conversion do not accumulate.
            ListaParOld = new List<OldParam>();

            // cerco parametro 1. alla volta nel file
            string name, tmpName;
            foreach (VariableImage V in ListaVar)
            {
                // Removes the first "_ADDR" from the address to get the bare name, e.g. "ABC_ADDR"
                // becomes "ABC".
                name = V.Address.ToString().Remove(V.Address.ToString().IndexOf("_ADDR"), 5);

                #region 
                // Each menu entry is stripped of its prefix before comparing: four characters when
                // it contains "SEE_", otherwise three for "EE_". Example: "EE_ABC" gives "ABC" and
                // "SEE_ABC" gives "ABC", both equal to the name from "ABC_ADDR".
                foreach (string par in RunningMenu.FlowrateMeasOption)
                {
                    if (par.Contains("SEE_"))
                    {
                        tmpName = par.Substring(4);
                    }
                    else
                    {
                        tmpName = par.Substring(3);
                    }

                    // Contains plus equal length means exact equality; an entry matching in
                    // several groups, or more than once in one group, is added once for each
                    // match.
                    if (name.Contains(tmpName) && name.Length == tmpName.Length)
                    {
                        AddOldParam(V, "FlowrateMeasOption");
                    }
                }

                // Matches here are tagged "VisualizationOption", the same group string that
                // LoadParametersFromFile uses.
                foreach (string par in RunningMenu.VisualizationOption)
                {
                    if (par.Contains("SEE_"))
                    {
                        tmpName = par.Substring(4);
                    }
                    else
                    {
                        tmpName = par.Substring(3);
                    }

                    if (name.Contains(tmpName) && name.Length == tmpName.Length)
                    {
                        AddOldParam(V, "VisualizationOption");
                    }
                }

                foreach(string par in RunningMenu.FlowMeasAcquisitionSetup)
                {
                    if (par.Contains("SEE_"))
                    {
                        tmpName = par.Substring(4);
                    }
                    else
                    {
                        tmpName = par.Substring(3);
                    }

                    if (name.Contains(tmpName) && name.Length == tmpName.Length)
                    {
                        AddOldParam(V, "FlowMeasAcquisitionSetup");
                    }
                }

                foreach (string par in RunningMenu.FlowMeasConditioning)
                {
                    if (par.Contains("SEE_"))
                    {
                        tmpName = par.Substring(4);
                    }
                    else
                    {
                        tmpName = par.Substring(3);
                    }

                    if (name.Contains(tmpName) && name.Length == tmpName.Length)
                    {
                        AddOldParam(V, "FlowMeasConditioning");
                    }
                }

                // The remaining loops repeat the same prefix strip and exact comparison for each
                // further menu group, each with its own group tag.
                foreach (string par in RunningMenu.Sensor)
                {
                    if (par.Contains("SEE_"))
                    {
                        tmpName = par.Substring(4);
                    }
                    else
                    {
                        tmpName = par.Substring(3);
                    }

                    if (name.Contains(tmpName) && name.Length == tmpName.Length)
                    {
                        AddOldParam(V, "Sensor");
                    }
                }

                foreach (string par in RunningMenu.PulseOutput)
                {
                    if (par.Contains("SEE_"))
                    {
                        tmpName = par.Substring(4);
                    }
                    else
                    {
                        tmpName = par.Substring(3);
                    }

                    if (name.Contains(tmpName) && name.Length == tmpName.Length)
                    {
                        AddOldParam(V, "PulseOutput");
                    }
                }

                foreach (string par in RunningMenu.Out420mA)
                {
                    if (par.Contains("SEE_"))
                    {
                        tmpName = par.Substring(4);
                    }
                    else
                    {
                        tmpName = par.Substring(3);
                    }

                    if (name.Contains(tmpName) && name.Length == tmpName.Length)
                    {
                        AddOldParam(V, "Out420mA");
                    }
                }

                foreach (string par in RunningMenu.EmptyPipeDetection)
                {
                    if (par.Contains("SEE_"))
                    {
                        tmpName = par.Substring(4);
                    }
                    else
                    {
                        tmpName = par.Substring(3);
                    }

                    if (name.Contains(tmpName) && name.Length == tmpName.Length)
                    {
                        AddOldParam(V, "EmptyPipeDetection");
                    }
                }

                foreach (string par in RunningMenu.PressureMeasure)
                {
                    if (par.Contains("SEE_"))
                    {
                        tmpName = par.Substring(4);
                    }
                    else
                    {
                        tmpName = par.Substring(3);
                    }

                    if (name.Contains(tmpName) && name.Length == tmpName.Length)
                    {
                        AddOldParam(V, "PressureMeasure");
                    }
                }
                foreach (string par in RunningMenu.TemperatureAndEnergyMeter)
                {
                    if (par.Contains("SEE_"))
                    {
                        tmpName = par.Substring(4);
                    }
                    else
                    {
                        tmpName = par.Substring(3);
                    }

                    if (name.Contains(tmpName) && name.Length == tmpName.Length)
                    {
                        AddOldParam(V, "TemperatureAndEnergyMeter");
                    }
                }
                foreach (string par in RunningMenu.TimeoutAndPassword)
                {
                    if (par.Contains("SEE_"))
                    {
                        tmpName = par.Substring(4);
                    }
                    else
                    {
                        tmpName = par.Substring(3);
                    }

                    if (name.Contains(tmpName) && name.Length == tmpName.Length)
                    {
                        AddOldParam(V, "TimeoutAndPassword");
                    }
                }

                // Group names here come straight from the menu lists, so a menu without an entry
                // for a name leaves that old entry out of every group.
                foreach (string par in RunningMenu.GsmParams)
                {
                    if (par.Contains("SEE_"))
                    {
                        tmpName = par.Substring(4);
                    }
                    else
                    {
                        tmpName = par.Substring(3);
                    }

                    if (name.Contains(tmpName) && name.Length == tmpName.Length)
                    {
                        AddOldParam(V, "GsmParams");
                    }
                }

                foreach (string par in RunningMenu.Bluetooth)
                {
                    if (par.Contains("SEE_"))
                    {
                        tmpName = par.Substring(4);
                    }
                    else
                    {
                        tmpName = par.Substring(3);
                    }

                    if (name.Contains(tmpName) && name.Length == tmpName.Length)
                    {
                        AddOldParam(V, "Bluetooth");
                    }
                }

                foreach (string par in RunningMenu.Modbus)
                {
                    if (par.Contains("SEE_"))
                    {
                        tmpName = par.Substring(4);
                    }
                    else
                    {
                        tmpName = par.Substring(3);
                    }

                    if (name.Contains(tmpName) && name.Length == tmpName.Length)
                    {
                        AddOldParam(V, "Modbus");
                    }
                }

                // Last group checked; an entry matching no group at all is not added to
                // ListaParOld.
                foreach (string par in RunningMenu.Utility)
                {
                    if (par.Contains("SEE_"))
                    {
                        tmpName = par.Substring(4);
                    }
                    else
                    {
                        tmpName = par.Substring(3);
                    }

                    if (name.Contains(tmpName) && name.Length == tmpName.Length)
                    {
                        AddOldParam(V, "Utility");
                    }
                }
                #endregion


            }
            // Returns the same list that is stored in ListaParOld, which
            // ConvertToNewParametersFile reads directly.
            return ListaParOld;
        }

        /// <summary>
        /// Builds ListaParOld from the old file by fixed positions rather than by name, copying
        /// each group only when its Load flag is set. Errors are caught, shown, and mark the file
        /// name "Error".
        /// </summary>
        public void LoadParametersFromFile(string filename)
        {
            List<VariableImage> ListaVar = new List<VariableImage>();
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<VariableImage>));
            try
            {
                TextReader textReader = new StreamReader(filename);
                try
                {
                    // in caso di deserializzazione da errori
                    ListaVar = (List<VariableImage>)xmlSerializer.Deserialize(textReader);
                    // Cleared before any flag is read, so a failure after this point leaves an
                    // empty or partial list.
                    ListaParOld = new List<OldParam>();
                    textReader.Close();
                    // Entry 47, when present, holds a semicolon-separated list of booleans
                    // choosing the groups; with 47 or fewer entries the flags keep their earlier
                    // values (false on a new instance).
                    if (ListaVar.Count > 47)
                    {
                        // Convert.ToBoolean accepts "True" or "False" in any letter case and
                        // throws FormatException on other text, which lands in the inner catch.
                        string[] LoadConf = ListaVar[47].ValAsString.Split(';');
                        if (LoadConf.Length > 1)
                        {
                            // Positions used: 0 flowrate options, 1 acquisition setup, 2
                            // conditioning, 5 pulse output, 7 empty pipe, 9 pressure, 10
                            // temperature/energy, 11 timeout/password, 12 visualization, 13 4–20
                            // mA, 14 linearizations; positions 3, 4, 6 and 8 are not read.
                            if (Convert.ToBoolean(LoadConf[0]) == true)
                            {LoadFlowrateMeasOption = true;} else {LoadFlowrateMeasOption = false;}
                            if (Convert.ToBoolean(LoadConf[1]) == true)
                            { LoadFlowMeasAcquisitionSetup = true; } else { LoadFlowMeasAcquisitionSetup = false; }
                            if (Convert.ToBoolean(LoadConf[2]) == true)
                            { LoadFlowMeasConditioning = true; } else { LoadFlowMeasConditioning = false; }
                            if (Convert.ToBoolean(LoadConf[5]) == true)
                            { LoadPulseOutput = true; } else { LoadPulseOutput = false; }
                            if (Convert.ToBoolean(LoadConf[7]) == true)
                            { LoadEmptyPipeDetection = true; } else { LoadEmptyPipeDetection = false; }
                            if (Convert.ToBoolean(LoadConf[9]) == true)
                            { LoadPressureMeasure = true; } else { LoadPressureMeasure = false; }
                            if (Convert.ToBoolean(LoadConf[10]) == true)
                            { LoadTemperatureAndEnergyMeter = true; } else { LoadTemperatureAndEnergyMeter = false; }
                            if (Convert.ToBoolean(LoadConf[11]) == true)
                            { LoadTimeoutAndPassword = true; } else { LoadTimeoutAndPassword = false; }
                            if (Convert.ToBoolean(LoadConf[12]) == true)
                            { LoadVisualizationOptions = true; } else { LoadVisualizationOptions = false; }
                            if (Convert.ToBoolean(LoadConf[13]) == true)
                            { Load420mA = true; } else { Load420mA = false; }
                            if (Convert.ToBoolean(LoadConf[14]) == true)
                            { LoadLinearizations = true; } else { LoadLinearizations = false; }
                        }
                        else
                        {
                            // With a single token, ten groups are switched on; the acquisition
                            // setup flag is not touched here and keeps its previous value.
                            LoadFlowrateMeasOption = true;
                            LoadFlowMeasConditioning = true;
                            LoadPulseOutput = true;
                            LoadEmptyPipeDetection = true;
                            LoadPressureMeasure = true;
                            LoadTemperatureAndEnergyMeter = true;
                            LoadTimeoutAndPassword = true;
                            LoadVisualizationOptions = true;
                            Load420mA = true;
                            LoadLinearizations = true;
                        }
                    }


                    #region FlowrateMeasOption
                    // Old entries 0–5 make up the flowrate option group.
                    if (LoadFlowrateMeasOption == true)
                    {
                        //EE_period
                        AddOldParam(ListaVar[0], "FlowrateMeasOption");
                        //EE_low_flow_cut
                        AddOldParam(ListaVar[1], "FlowrateMeasOption");
                        //EE_unit_measure
                        AddOldParam(ListaVar[2], "FlowrateMeasOption");
                        //EE_measure_dimension
                        AddOldParam(ListaVar[3], "FlowrateMeasOption");
                        // DensityUint
                        AddOldParam(ListaVar[4], "FlowrateMeasOption");
                        // flagPassword
                        AddOldParam(ListaVar[5], "FlowrateMeasOption");
                    }
                    #endregion FlowrateMeasOption

                    // Entries 6 and 7 are the acquisition setup pair.
                    if (LoadFlowMeasAcquisitionSetup == true)
                    {
                        //EE_Ktogg_conf
                        AddOldParam(ListaVar[6], "FlowMeasAcquisitionSetup");
                        //EE_status_Ktogg
                        AddOldParam(ListaVar[7], "FlowMeasAcquisitionSetup");
                    }

                    // Entries 8–15 make up the conditioning group.
                    if (LoadFlowMeasConditioning == true)
                    {
                        //EE_Geschwindigkeits_Bereich
                        AddOldParam(ListaVar[8], "FlowMeasConditioning");
                        //EE_Flow_Rollover
                        AddOldParam(ListaVar[9], "FlowMeasConditioning");
                        // EE_Flow_Mode
                        AddOldParam(ListaVar[10], "FlowMeasConditioning");
                        // EE_LFG_conf
                        AddOldParam(ListaVar[11], "FlowMeasConditioning");
                        // EE_EPD_USP_SET
                        AddOldParam(ListaVar[12], "FlowMeasConditioning");
                        // EE_EPD_USP_RES
                        AddOldParam(ListaVar[13], "FlowMeasConditioning");
                        // EE_Flussotipo_Base
                        AddOldParam(ListaVar[14], "FlowMeasConditioning");
                        // flagFlowBase
                        AddOldParam(ListaVar[15], "FlowMeasConditioning");
                    }

                    #region PulseOutput
                    // Entries 18–20 go to the pulse output group; entries 16 and 17 are not read
                    // by any block here.
                    if (LoadPulseOutput == true)
                    {
                        // EE_connection
                        AddOldParam(ListaVar[18], "PulseOutput");
                        // SetIntLin1
                        AddOldParam(ListaVar[19], "PulseOutput");
                        // SetIntLin2
                        AddOldParam(ListaVar[20], "PulseOutput");

                        // Entry 37 exists only in files with at least 38 entries, hence the count
                        // check.
                        if (ListaVar.Count >= 38)
                        { AddOldParam(ListaVar[37], "PulseOutput"); }
                    }
                    #endregion


                    #region EmptyPipeDetection
                    // Entries 21–23 make up the empty pipe group.
                    if (LoadEmptyPipeDetection == true)
                    {
                        // EE_Condotto_Vuoto1
                        AddOldParam(ListaVar[21], "EmptyPipeDetection");
                        // EE_Condotto_Vuoto2
                        AddOldParam(ListaVar[22], "EmptyPipeDetection");
                        // sogliaVuota_Modem
                        AddOldParam(ListaVar[23], "EmptyPipeDetection");
                    }
                    #endregion

                    #region TimeoutAndPassword
                    // Entries 24 and 25 hold the timeout and the password.
                    if (LoadTimeoutAndPassword == true)
                    {
                        // EE_Timeout_Gen
                        AddOldParam(ListaVar[24], "TimeoutAndPassword;");
                        // EE_password
                        AddOldParam(ListaVar[25], "TimeoutAndPassword;");
                    }
                    #endregion

                    #region VisualizationOptions
                    if (LoadVisualizationOptions == true)
                    {
                        // At least 29 entries are needed for index 28 to exist.
                        if (ListaVar.Count >= 29)
                        {
                            // EE_Display
                            AddOldParam(ListaVar[28], "VisualizationOption");
                        }
                    }
                    #endregion

                    #region 420mA
                    // Entries 29–36 form the 4–20 mA output group.
                    if (Load420mA == true)
                    {
                        if (ListaVar.Count >= 30)
                        {
                            // SetIntUscit
                            AddOldParam(ListaVar[29], "Out420mA");
                            // SetOffset420
                            AddOldParam(ListaVar[30], "Out420mA");
                            // SetFredAn0
                            AddOldParam(ListaVar[31], "Out420mA");
                            // EE_AO1_ID
                            AddOldParam(ListaVar[32], "Out420mA");
                            // EE_AO2_ID
                            AddOldParam(ListaVar[33], "Out420mA");
                            // EE_AO3_ID
                            AddOldParam(ListaVar[34], "Out420mA");
                            // EE_AO4_ID
                            AddOldParam(ListaVar[35], "Out420mA");
                            // EE_Error_Cal_420mA
                            AddOldParam(ListaVar[36], "Out420mA");
                        }
                    }
                    #endregion

                    #region Bluetooth
                    // Entries 38 and 39, when the Bluetooth flag is set.
                    if (LoadBluetooth == true)
                    {
                        if (ListaVar.Count >= 39)
                        {
                            // EE_BT_CONFIGURATION
                            AddOldParam(ListaVar[38], "Bluetooth");
                            // EE_BT_RSSI_THRESHOLD
                            AddOldParam(ListaVar[39], "Bluetooth");
                        }
                    }
                    #endregion

                    #region Modbus
                    // Entries 40–47 form the Modbus group when its flag is set.
                    if (LoadModbus == true)
                    {
                        if (ListaVar.Count >= 41)
                        {
                            // EE_modbus_address
                            AddOldParam(ListaVar[40], "Modbus");
                            // EE_parity
                            AddOldParam(ListaVar[41], "Modbus");
                            // EE_en_gpio10_t1
                            AddOldParam(ListaVar[42], "Modbus");
                            // EE_en_gpio11_t1
                            AddOldParam(ListaVar[43], "Modbus");
                            // EE_en_gpio10_t0
                            AddOldParam(ListaVar[44], "Modbus");
                            // EE_en_gpio11_t0
                            AddOldParam(ListaVar[45], "Modbus");
                            // EE_modbus_relais_cnt
                            AddOldParam(ListaVar[46], "Modbus");
                            // EE_modbus_selector
                            AddOldParam(ListaVar[47], "Modbus");
                        }
                    }
                    #endregion

                    // Entries 38–46 are copied with the "Linearization" group tag.
                    if (LoadLinearizations == true)
                    {
                        if (ListaVar.Count >= 39)
                        {
                            // Linearizzazione
                            AddOldParam(ListaVar[38], "Linearization");
                            // Linearizzazione Vd
                            AddOldParam(ListaVar[39], "Linearization");
                            // Linearizzazione Vu
                            AddOldParam(ListaVar[40], "Linearization");
                            // Linearizzazione Misura Velocità
                            AddOldParam(ListaVar[41], "Linearization");
                            // Linearizzazione Misura Condotta Vuota
                            AddOldParam(ListaVar[42], "Linearization");
                            // Linearizzazione Misura Energia
                            AddOldParam(ListaVar[43], "Linearization");
                            // Taratura Uscite Analogiche
                            AddOldParam(ListaVar[44], "Linearization");
                            // Taratura Flusso e Velocità
                            AddOldParam(ListaVar[45], "Linearization");
                            // Taratura Condotta Vuota
                            AddOldParam(ListaVar[46], "Linearization");
                        }
                    }
                }
                catch (Exception _Ex)
                {
                    ConvertButtonEnabled = false;
                    OldFileCfgName = "Error";
                    MessageBox.Show(_Ex.Message);
                }

            }
            catch (Exception _Ex)
            {
                ConvertButtonEnabled = false;
                OldFileCfgName = "Error";
                MessageBox.Show(_Ex.Message);
            }
        }

        /// <summary>
        /// Asks for an output path, then converts: collects old entries with LoadOldParamList,
        /// loads the device database, maps each old entry to a device parameter by name, and
        /// serializes the result. Cancelling the dialog does nothing.
        /// </summary>
        private void ConvertToNewParametersFile(string File)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = CommonResources.Instance.ConfFolder;
            // Suggests the old file's own name inside the configuration folder.
            saveFileDialog.FileName = Path.GetFileName(File);
            saveFileDialog.DefaultExt = ".cfg";
            saveFileDialog.Filter = "Configuration file (*.cfg)|*.cfg|All files (*.*)|*.*";

            Nullable<bool> result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                try
                {
                    // The return value is not used; the method fills ListaParOld, which the loop
                    // below reads.
                    LoadOldParamList(File);

                    ListaParNew = new List<ParameterInfo>();

                    // carico i parametri in formato xml
                    XmlFile = CommonResources.Instance.SettingsFolder + CommonResources.Instance.MC406_DataBase_File;
                    // Replacing DeviceParametersView here is what GetParameterName and
                    // GetParameterDescription search below.
                    DeviceParametersView = Connection.DeviceParameters.LoadXmlFile(XmlFile);

                    // The first entry of every output file is a fixed header with index 0 in group
                    // "FileXMLInfo", written ahead of all converted parameters.
                    ParameterInfo tmpPar = new ParameterInfo();
                    tmpPar.Index = 0;
                    tmpPar.Name = "DEVICE_XML";
                    tmpPar.Description = "MC406.xml";
                    tmpPar.Value = 0;
                    tmpPar.GroupName = "FileXMLInfo";

                    ListaParNew.Add(tmpPar);

                    // inserisco i parametri in lista nuovo formato, accedo alla lista vecchia
                    foreach (OldParam param in ListaParOld)
                    {
                        // creo il parametro nuovo
                        tmpPar = new ParameterInfo();

                        // Drops the last five characters, i.e. the "_ADDR" suffix, e.g. "ABC_ADDR"
                        // becomes "ABC", then finds the device name through the three-spelling
                        // search.
                        string tmp = param.Par.Address.ToString();
                        tmp = tmp.Remove(tmp.Length - 5);

                        tmpPar.Name = GetParameterName(tmp);
                        tmpPar.Description = GetParameterDescription(tmp);

                        // GetParameterName returns null when no device parameter matches; such a
                        // parameter is left out of the new file.
                        if (tmpPar.Name == null)
                            continue;
                        // Any device name containing "EE_PASSWORD" (so "SEE_PASSWORD" too) is
                        // written only when the old value is at most six characters long; longer
                        // values are dropped.
                        if (tmpPar.Name.Contains("EE_PASSWORD"))
                        {
                            if (param.Par.ValAsString.Length <= 6)
                            {
                                tmpPar.ValAsString = param.Par.ValAsString;
                                tmpPar.GroupName = param.GroupName;
                                // aggiungo il parametro alla lista
                                ListaParNew.Add(tmpPar);
                            }
                        }
                        else
                        {
                            // Every other parameter is written only when it has a non-null,
                            // non-empty value, so blank entries from the old file do not appear in
                            // the output.
                            if (param.Par.ValAsString != null && param.Par.ValAsString != "")
                            {
                                tmpPar.ValAsString = param.Par.ValAsString;
                                tmpPar.GroupName = param.GroupName;
                                // aggiungo il parametro alla lista
                                ListaParNew.Add(tmpPar);
                            }
                        }
                        
                    }


                    // The output is the header followed by the kept parameters, in the order of
                    // ListaParOld.
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<ParameterInfo>));

                    try
                    {

                        // The writer is created inside its own try, so a path or permission
                        // failure reports "Error" without reaching the outer catch.
                        TextWriter textWriter = new StreamWriter(saveFileDialog.FileName);
                        xmlSerializer.Serialize(textWriter, ListaParNew);
                        textWriter.Close();

                        // After a successful write, conversion stays disabled until another file
                        // is picked with the load command.
                        ConvertButtonEnabled = false;

                        OldFileCfgName = "Completed";

                    }
                    catch (Exception _Ex)
                    {
                        ConvertButtonEnabled = false;
                        OldFileCfgName = "Error";
                        MessageBox.Show(_Ex.Message);
                    }

                }
                catch (Exception _Ex)
                {
                    // Catches failures while loading the menu, the database, or while mapping
                    // names, and reports them the same way as write errors.
                    ConvertButtonEnabled = false;
                    OldFileCfgName = "Error";
                    MessageBox.Show(_Ex.Message);
                }
            }
        }
        #endregion
    }
}
