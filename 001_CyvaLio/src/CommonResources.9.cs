using System;

namespace CyvaLio
{
    public partial class CommonResources : ObservableObject
    {
        /// <summary>
        /// Unknown is zero, so a default or unset value reads as Unknown rather than as a real
        /// power source.
        /// </summary>
        public enum PowerModes { Unknown = 0, Battery, Powered };
        /// <summary>
        /// Values are pinned explicitly, so reordering members does not change the numbers they map
        /// to.
        /// </summary>
        public enum BootModeType { Runtime = 0, BootLoader = 1 };
        /// <summary>
        /// No explicit values: inserting or reordering members shifts the numbers of
        /// _ConnectionType values already stored as integers.
        /// </summary>
        public enum ConnType { IrCom, Rs485, Bluetooth, Modbus };
        public enum DataSyncMode { Auto, Manual };
        public enum RestoreMode { None, AppCfg, AllData, NewRelease };
        public enum FilterItems { MatricolaConvertitore, MatricolaSensore };
        /// <summary>
        /// Members count up from FlowrateData at zero, so a new member belongs at the end to keep
        /// existing numbers.
        /// </summary>
        public enum GraphImportType
        {
            FlowrateData = 0,
            TotalizerData,
            BoardTempData,
            Aux1Data,
            Aux2Data,
            PressureData
        }

        public partial class BackupFile
        {
            public string SaveMode { get; set; }
            public string ConverterID { get; set; }
            public string SensorID { get; set; }
            public UniversalConnect.Memory.Parameters.RunningKeys RunningKey { get; set; }
            public bool IsEnabled { get; set; }
        }

        public class BackupCompare
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public int Index { get; set; }
            public string BackupValue { get; set; }
            public string CurrentValue { get; set; }
            public bool Restore { get; set; }
        }

        public class UpdateRegister
        {
            public string Update_Time { get; set; }
            public string DeviceType { get; set; }
            public string ConverterID { get; set; }
            public string SensorID { get; set; }
            public string Old_FW { get; set; }
            public string New_FW { get; set; }
            public string New_FW_CRC32 { get; set; }
            public string PowerMode { get; set; }
            public string Upload_Time { get; set; }
        }

        /// <summary>
        /// Carries Update_Time as DateTime and has no SensorID or Upload_Time, unlike
        /// UpdateRegister, so values do not copy over one-to-one.
        /// </summary>
        public class UpdateRegisterServer
        {
            public DateTime Update_Time { get; set; }
            public string DeviceType { get; set; }
            public string ConverterID { get; set; }
            public string Old_FW { get; set; }
            public string New_FW { get; set; }
            public string New_FW_CRC32 { get; set; }
            public string PowerMode { get; set; }
        }

        public class UpdateData
        {
            public string Model { get; set; }
            public string Release { get; set; }
            public string ReleaseDate { get; set; }
        }

        /// <summary>
        /// Public fields rather than properties, so serializers that only handle properties will
        /// skip every setting here.
        /// </summary>
        public class ConfigFile
        {
            public bool _TempUnit;
            public bool _CommExcEnable;
            public bool _AdvancedMode;
            public bool _FactoryMode;
            public bool _ViewEvents;
            public string _UserLanguage;
            public string _UserCommPort;
            public string _BackupFolder;
            public string _ConfFolder;
            public string _LogsFolder;
            public string _EventsFolder;
            public string _GraphFolder;
            public string _FirmwareFolder;
            public string _DownloadFolder;
            public string _LogsFileType;
            public string _EventsFileType;
            public string _GraphFileType;
            /// <summary>
            /// A single char, so a separator can never be more than one character.
            /// </summary>
            public char _LogsSeparator;
            public char _EventsSeparator;
            public char _GraphSeparator;
            public double _ConnectionPingInterval;
            public double _ConnectionWorkingInterval;
            public byte _LogsUnit;
            public byte _LogsFlowUnit;
            public byte _LogsFlowTimebase;
            public ConnType _ConnectionType;
            public int _BaudRate;
            public byte _MbAddress;
            public int _BTScanDuration;
            public int _BTConnectionTime;
            public UniversalConnect.Memory.Parameters.RunningKeys _LastDeviceConnectedType;
            public RestoreMode _AppRestoreMode;
            public byte _ZeroStabilitySNumber;
            public float _ZeroStabilityDevMax;
            public float _OffsetMax;
            public uint _LogsToExportUser;
            public DataSyncMode _AutoSyncMode;
            public int _UserMbFramesDelay;
            public int _UserMbFramesDelayWr;
        }

        /// <summary>
        /// Marked Serializable so instances can go through serializers that require the attribute;
        /// all members are public fields.
        /// </summary>
        [Serializable]
        public class TempLicenza
        {
            public string HWid;
            public uint DurataLicenza;
            /// <summary>
            /// Held alongside DurataLicenza and nothing here keeps the two consistent, so code
            /// updating one has to update the other.
            /// </summary>
            public DateTime ScadenzaLicenza;
            public string DurataLicenzaStr;
            public uint ModoLicenza;
            public string ModoLicenzaStr;
            public string ChiaveLicenza;
        }
    }
}
