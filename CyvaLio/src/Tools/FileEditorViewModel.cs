/*
 * Copies each parameter's current device value into its editable text and keeps a tick for each
 * group. It saves the ticked groups as an XML-serialized list of parameter entries. Each group
 * name is also the name of a public CommonResources property that holds that group's ParameterView
 * collection, and Group reads it by reflection. A full save remembers its file name, so later
 * saves overwrite that file without asking. The GSM-only save always asks and leaves the
 * remembered name alone.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Xml.Serialization;
using CyvaLio.Utility;
using UniversalConnect;
using UniversalConnect.Memory;

namespace CyvaLio.Tools
{
    /// <summary>
    /// Parameter file editor: shows the configuration groups with the converter's values, lets
    /// them be edited, and saves the ticked groups as a parameter file (headed by DEVICE_XML and
    /// the running model's parameter file name) that the upload window can write back.
    /// </summary>
    public class FileEditorViewModel : ObservableObject
    {
        /// <summary>
        /// Each name must match a CommonResources property exactly. Otherwise GetProperty returns
        /// null and Group throws.
        /// </summary>
        private static readonly string[] Groups =
        {
            "FlowrateMeasOption", "VisualizationOption", "FlowMeasAcquisitionSetup", "FlowMeasConditioning", "Advanced",
            "Sensor", "Linearization", "PulseOutput", "Out420mA", "EmptyPipeDetection", "PressureMeasure",
            "TemperatureAndEnergyMeter", "TimeoutAndPassword", "GsmParams", "Bluetooth", "Modbus", "Utility",
        };

        /// <summary>
        /// Every group starts ticked.
        /// </summary>
        private readonly Dictionary<string, bool> _groupEnabled = Groups.ToDictionary(g => g, g => true);
        private string _fileName;
        private ICommand _saveFileCmd, _saveFileAsCmd, _saveGsmFileCmd, _enableAllCmd, _disableAllCmd;

        public FileEditorViewModel()
        {
            // Parameters without Info keep whatever text they already had.
            foreach (string group in Groups)
                foreach (ParameterView par in Group(group))
                    if (par.Info != null)
                        par.ValAsString = par.Info.ValAsString;
        }

        /// <summary>Whether a group goes into the saved file; bound as [GroupName].</summary>
        public bool this[string group]
        {
            get { return _groupEnabled[group]; }
            // "Item[]" is the property name WPF uses for indexer changes, so every [GroupName]
            // binding refreshes. An unknown group name throws KeyNotFoundException in both the
            // getter and the setter.
            set { _groupEnabled[group] = value; OnPropertyChanged("Item[]"); }
        }

        public ICommand SaveFileCmd => _saveFileCmd ??= new RelayCommand(param => { if (_fileName == null) SaveFileAs(Groups); else Save(_fileName, Groups); });
        public ICommand SaveFileAsCmd => _saveFileAsCmd ??= new RelayCommand(param => SaveFileAs(Groups));
        public ICommand SaveGsmFileCmd => _saveGsmFileCmd ??= new RelayCommand(param => SaveFileAs(new[] { "GsmParams" }));
        public ICommand EnableAllCmd => _enableAllCmd ??= new RelayCommand(param => SetAll(true));
        public ICommand DisableAllCmd => _disableAllCmd ??= new RelayCommand(param => SetAll(false));

        private void SetAll(bool enabled)
        {
            foreach (string group in Groups)
                _groupEnabled[group] = enabled;
            OnPropertyChanged("Item[]");
        }

        private void SaveFileAs(string[] groups)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.InitialDirectory = CommResources.ConfFolder;
            dlg.DefaultExt = ".cfg";
            dlg.Filter = "Configuration file (*.cfg)|*.cfg|All files (*.*)|*.*";
            if (dlg.ShowDialog() == true)
            {
                // This is a reference comparison. Only the static Groups array, which the two
                // full-save commands pass, updates _fileName.
                if (groups == Groups)
                    _fileName = dlg.FileName;
                Save(dlg.FileName, groups);
            }
        }

        /// <summary>Writes the ticked groups among these; parameters that backups leave out are left out here too.</summary>
        public void Save(string file, string[] groups)
        {
            // The list always starts with the DEVICE_XML entry, so a save with no ticked group
            // still writes a one-entry file.
            List<FileCfgManager.ParameterInfo> list = new List<FileCfgManager.ParameterInfo>
            {
                new FileCfgManager.ParameterInfo { Name = "DEVICE_XML", Index = 0, Description = DeviceParameters.RunningXmlFile, GroupName = "FileXMLInfo" },
            };
            // Untick filtering applies here too, so a GSM-only save with GsmParams unticked writes
            // only the header entry.
            foreach (string group in groups.Where(g => _groupEnabled[g]))
                foreach (ParameterView par in Group(group))
                {
                    FileCfgManager.ParameterInfo info = Files.SetSavePar(par, group);
                    // Entries that SetSavePar returns without a name are dropped, as are rows
                    // named SelectToAdd.
                    if (info.Name != null && par.Name != "SelectToAdd")
                        list.Add(info);
                }
            using (StreamWriter writer = new StreamWriter(file))
                new XmlSerializer(typeof(List<FileCfgManager.ParameterInfo>)).Serialize(writer, list);
            CommResources.SaveFileBtnIsEnabled = false;
            CommResources.SaveFileAsBtnIsEnabled = false;
        }

        private ObservableCollection<ParameterView> Group(string group) =>
            (ObservableCollection<ParameterView>)typeof(CommonResources).GetProperty(group).GetValue(CommResources);

        public CommonResources CommResources => CommonResources.Instance;
        public FileCfgManager Files => FileCfgManager.Instance;
        public Parameters DeviceParameters => Parameters.Instance;
    }
}
