/*
 * Declares the enums and plain data records nested in the partial CommonResources class. These
 * cover connection, power, boot, sync and restore choices, graph import kinds, backup and
 * comparison rows, firmware update log rows, release info, application settings and a license
 * record. None of these types has behavior of its own; they are property or field bags. ConfigFile
 * holds several of these enums directly, so their members' numeric values are what a settings
 * record carries. DeviceSchedulerStruct groups bit-mask enums whose flags combine with bitwise OR
 * to describe report schedules.
 */
using System;

namespace CyvaLio
{
    public partial class CommonResources : ObservableObject
    {
        /// <summary>
        /// Unknown is 0, so a default-initialized PowerModes value reads as Unknown; Battery is 1
        /// and Powered is 2.
        /// </summary>
        public enum PowerModes { Unknown = 0, Battery, Powered };
        public enum BootModeType { Runtime = 0, BootLoader = 1 };
        /// <summary>
        /// Members take implicit values 0 to 3 in declaration order, so inserting or reordering
        /// members changes what a cast int or a ConfigFile._ConnectionType value maps to.
        /// </summary>
        public enum ConnType { IrCom, Rs485, Bluetooth, Modbus };
        public enum DataSyncMode { Auto, Manual };
        /// <summary>
        /// None is 0 and so is the default of ConfigFile._AppRestoreMode; AppCfg, AllData and
        /// NewRelease follow as 1, 2 and 3.
        /// </summary>
        public enum RestoreMode { None, AppCfg, AllData, NewRelease };
        public enum FilterItems { MatricolaConvertitore, MatricolaSensore };
        /// <summary>
        /// Only the first member has an explicit value; the rest count up from it, so PressureData
        /// is 5.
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

        /// <summary>
        /// Pairs a parameter's backed-up value with its current value, both as text, at an Index;
        /// Restore is the per-row choice and starts false.
        /// </summary>
        public class BackupCompare
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public int Index { get; set; }
            public string BackupValue { get; set; }
            public string CurrentValue { get; set; }
            public bool Restore { get; set; }
        }

        /// <summary>
        /// Firmware update log row with every field as text, times included; unlike the server row
        /// it also keeps SensorID and Upload_Time.
        /// </summary>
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
        /// Counterpart of UpdateRegister with a DateTime Update_Time and no SensorID or
        /// Upload_Time, so converting between the two needs a time parse or format and drops those
        /// two fields.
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
        /// Application settings kept as public fields rather than properties; unset numeric fields
        /// are 0, so for example _BaudRate and both connection intervals read as 0 until assigned.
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
        /// Marked Serializable so runtime serializers that honor the attribute can write all seven
        /// public fields; ScadenzaLicenza is DateTime.MinValue when never set.
        /// </summary>
        [Serializable]
        public class TempLicenza
        {
            public string HWid;
            public uint DurataLicenza;
            public DateTime ScadenzaLicenza;
            public string DurataLicenzaStr;
            public uint ModoLicenza;
            public string ModoLicenzaStr;
            public string ChiaveLicenza;
        }

        /// <summary>
        /// Codes of the GSM report schedulers: days and hours are bit masks (Sunday is bit 0, day n
        /// is bit n-1, hour h is bit h); an hourly interval is the mask of the hours it fires at.
        /// </summary>
        public struct DeviceSchedulerStruct
        {
            /// <summary>
            /// Stored as a byte; NoneWeb is 0, so an unset scheduler type means no schedule.
            /// </summary>
            public enum TypeOfScheduler : byte { NoneWeb, HourlyInterval, DailyAtHour, DayOfWeek, DayOfMonth }
            /// <summary>
            /// By the hour-bit rule: 0x555555 sets bits 0, 2, ..., 22, every second hour from 00;
            /// 0x111111 sets hours 0, 4, 8, 12, 16, 20; 0x010101 sets 0, 8, 16; 0x001001 sets 0 and
            /// 12; 0xFFFFFF sets all 24.
            /// </summary>
            public enum HourlyInterval : uint
            {
                HourlyIntervalWeb_01h = 0xFFFFFF, HourlyIntervalWeb_02h = 0x555555, HourlyIntervalWeb_04h = 0x111111,
                HourlyIntervalWeb_08h = 0x010101, HourlyIntervalWeb_12h = 0x001001
            }
            /// <summary>
            /// Byte flags that combine with OR, for example Monday | Friday = 34; bit 7 is never
            /// used.
            /// </summary>
            public enum DayOfWeek : byte { Sunday = 1, Monday = 2, Tuesday = 4, Wednesday = 8, Thursday = 16, Friday = 32, Saturday = 64 }
            /// <summary>
            /// Day 31 uses bit 30, so the largest single flag is 0x40000000 and bit 31 stays clear;
            /// all 31 days together make 0x7FFFFFFF.
            /// </summary>
            public enum DayOfMonth : uint
            {
                DayOfMonth_1 = 1u << 0, DayOfMonth_2 = 1u << 1, DayOfMonth_3 = 1u << 2, DayOfMonth_4 = 1u << 3, DayOfMonth_5 = 1u << 4,
                DayOfMonth_6 = 1u << 5, DayOfMonth_7 = 1u << 6, DayOfMonth_8 = 1u << 7, DayOfMonth_9 = 1u << 8, DayOfMonth_10 = 1u << 9,
                DayOfMonth_11 = 1u << 10, DayOfMonth_12 = 1u << 11, DayOfMonth_13 = 1u << 12, DayOfMonth_14 = 1u << 13, DayOfMonth_15 = 1u << 14,
                DayOfMonth_16 = 1u << 15, DayOfMonth_17 = 1u << 16, DayOfMonth_18 = 1u << 17, DayOfMonth_19 = 1u << 18, DayOfMonth_20 = 1u << 19,
                DayOfMonth_21 = 1u << 20, DayOfMonth_22 = 1u << 21, DayOfMonth_23 = 1u << 22, DayOfMonth_24 = 1u << 23, DayOfMonth_25 = 1u << 24,
                DayOfMonth_26 = 1u << 25, DayOfMonth_27 = 1u << 26, DayOfMonth_28 = 1u << 27, DayOfMonth_29 = 1u << 28, DayOfMonth_30 = 1u << 29,
                DayOfMonth_31 = 1u << 30
            }
            /// <summary>
            /// Only the low 24 bits are used; all hours together equal 0xFFFFFF, the same value as
            /// HourlyIntervalWeb_01h.
            /// </summary>
            public enum HourOfDays : uint
            {
                HourOfDay_00 = 1u << 0, HourOfDay_01 = 1u << 1, HourOfDay_02 = 1u << 2, HourOfDay_03 = 1u << 3, HourOfDay_04 = 1u << 4,
                HourOfDay_05 = 1u << 5, HourOfDay_06 = 1u << 6, HourOfDay_07 = 1u << 7, HourOfDay_08 = 1u << 8, HourOfDay_09 = 1u << 9,
                HourOfDay_10 = 1u << 10, HourOfDay_11 = 1u << 11, HourOfDay_12 = 1u << 12, HourOfDay_13 = 1u << 13, HourOfDay_14 = 1u << 14,
                HourOfDay_15 = 1u << 15, HourOfDay_16 = 1u << 16, HourOfDay_17 = 1u << 17, HourOfDay_18 = 1u << 18, HourOfDay_19 = 1u << 19,
                HourOfDay_20 = 1u << 20, HourOfDay_21 = 1u << 21, HourOfDay_22 = 1u << 22, HourOfDay_23 = 1u << 23
            }
        }
    }
}
