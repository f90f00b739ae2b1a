/*
 * Holds schedule settings for two parallel groups, ELOG and FTP, plus device-variant visibility
 * flags and download-state flags, all as bindable properties on the shared CommonResources object.
 * Each group stores the same set of values: a byte scheduler type, numeric interval, day and hour
 * values, a Visibility per field, a free-text info box, and a text twin for each value. Every
 * setter follows one pattern: compare the incoming value with the backing field, store it only if
 * it differs, then raise OnPropertyChanged with the property's own name. Nothing here validates
 * ranges or ties one property to another, so any coordination has to be done by whoever sets them.
 */
using System.Windows;
using UniversalConnect;

namespace CyvaLio
{
    public partial class CommonResources : ObservableObject
    {
        #region Common Variables
        /// <summary>
        /// Strings are compared by value with !=, so assigning an equal string raises no
        /// notification, but null and "" count as different values and switching between them does
        /// raise one.
        /// </summary>
        public string EMAIL_HourTxt
        {
            get
            {
                return _EMAIL_HourTxt;
            }
            set
            {
                if (value != _EMAIL_HourTxt)
                {
                    _EMAIL_HourTxt = value;
                    // The literal passed to OnPropertyChanged is the only thing telling listeners
                    // which property changed, so it must match the property name exactly; renaming
                    // the property without this string would leave bindings on the new name never
                    // refreshed.
                    OnPropertyChanged("EMAIL_HourTxt");
                }
            }
        }

        //ELOG_Scheduler
        public byte ELOG_SchedulerType
        {
            get
            {
                // The getter returns the stored byte unchanged, so a reader sees 0 until some
                // setter call stores another value.
                return _ELOG_SchedulerType;
            }
            set
            {
                // The inequality guard suppresses redundant notifications: setting 2 when the
                // field already holds 2 does nothing, while setting 3 stores it and raises exactly
                // one change event.
                if (value != _ELOG_SchedulerType)
                {
                    _ELOG_SchedulerType = value;
                    OnPropertyChanged("ELOG_SchedulerType");
                }
            }
        }
        /// <summary>
        /// Typed uint with no bounds check, so any value from 0 to 4,294,967,295 is accepted and
        /// stored as given.
        /// </summary>
        public uint ELOG_HourlyInterval
        {
            get
            {
                return _ELOG_HourlyInterval;
            }
            set
            {
                if (value != _ELOG_HourlyInterval)
                {
                    _ELOG_HourlyInterval = value;
                    OnPropertyChanged("ELOG_HourlyInterval");
                }
            }
        }	
        /// <summary>
        /// The day-of-week value is a byte (0 to 255) while the day-of-month value is a uint;
        /// neither setter restricts the value to a calendar range.
        /// </summary>
        public byte ELOG_DayOfWeek
        {
            get
            {
                return _ELOG_DayOfWeek;
            }
            set
            {
                if (value != _ELOG_DayOfWeek)
                {
                    _ELOG_DayOfWeek = value;
                    OnPropertyChanged("ELOG_DayOfWeek");
                }
            }
        }
        public uint ELOG_DayOfMonth
        {
            get
            {
                return _ELOG_DayOfMonth;
            }
            set
            {
                if (value != _ELOG_DayOfMonth)
                {
                    _ELOG_DayOfMonth = value;
                    OnPropertyChanged("ELOG_DayOfMonth");
                }
            }
        }
        /// <summary>
        /// Example of the guard: with ELOG_Hour at 5, assigning 5 raises nothing, assigning 6
        /// stores 6 and notifies "ELOG_Hour" once; assigning 30 is stored just the same, since no
        /// range check exists.
        /// </summary>
        public uint ELOG_Hour
        {
            get
            {
                return _ELOG_Hour;
            }
            set
            {
                if (value != _ELOG_Hour)
                {
                    _ELOG_Hour = value;
                    OnPropertyChanged("ELOG_Hour");
                }
            }
        }
        /// <summary>
        /// Visibility is the WPF enum (Visible, Hidden, Collapsed); Hidden keeps the element's
        /// layout space while Collapsed removes it. None of the four visibility properties is
        /// derived from ELOG_SchedulerType in this code, so each must be set explicitly when the
        /// scheduler type changes.
        /// </summary>
        public Visibility ELOG_HourlyInterval_Visibility
        {
            get
            {
                return _ELOG_HourlyInterval_Visibility;
            }
            set
            {
                if (value != _ELOG_HourlyInterval_Visibility)
                {
                    _ELOG_HourlyInterval_Visibility = value;
                    OnPropertyChanged("ELOG_HourlyInterval_Visibility");
                }
            }
        }
        public Visibility ELOG_DayOfWeek_Visibility
        {
            get
            {
                return _ELOG_DayOfWeek_Visibility;
            }
            set
            {
                if (value != _ELOG_DayOfWeek_Visibility)
                {
                    _ELOG_DayOfWeek_Visibility = value;
                    OnPropertyChanged("ELOG_DayOfWeek_Visibility");
                }
            }
        }
        public Visibility ELOG_DayOfMonth_Visibility
        {
            get
            {
                return _ELOG_DayOfMonth_Visibility;
            }
            set
            {
                if (value != _ELOG_DayOfMonth_Visibility)
                {
                    _ELOG_DayOfMonth_Visibility = value;
                    OnPropertyChanged("ELOG_DayOfMonth_Visibility");
                }
            }
        }
        public Visibility ELOG_Hour_Visibility
        {
            get
            {
                return _ELOG_Hour_Visibility;
            }
            set
            {

                // Enum values compare by their underlying number, so re-assigning the current
                // Visibility is a no-op.
                if (value != _ELOG_Hour_Visibility)
                {
                    _ELOG_Hour_Visibility = value;
                    OnPropertyChanged("ELOG_Hour_Visibility");
                }
            }
        }
        /// <summary>
        /// A free-form string with no formatting or length rule applied here; it is stored and
        /// published as given.
        /// </summary>
        public string ELOG_ScheduleInfoBox
        {
            get
            {
                return _ELOG_ScheduleInfoBox;
            }
            set
            {
                if (value != _ELOG_ScheduleInfoBox)
                {
                    _ELOG_ScheduleInfoBox = value;
                    OnPropertyChanged("ELOG_ScheduleInfoBox");
                }
            }
        }
        /// <summary>
        /// The Txt properties are independent strings, not computed from the numeric ones; changing
        /// ELOG_SchedulerType does not update ELOG_SchedulerTypeTxt, so both must be set to keep
        /// them consistent.
        /// </summary>
        public string ELOG_SchedulerTypeTxt
        {
            get
            {
                return _ELOG_SchedulerTypeTxt;
            }
            set
            {
                if (value != _ELOG_SchedulerTypeTxt)
                {
                    _ELOG_SchedulerTypeTxt = value;
                    OnPropertyChanged("ELOG_SchedulerTypeTxt");
                }
            }
        }
        public string ELOG_HourlyIntervalTxt
        {
            get
            {
                return _ELOG_HourlyIntervalTxt;
            }
            set
            {
                if (value != _ELOG_HourlyIntervalTxt)
                {
                    _ELOG_HourlyIntervalTxt = value;
                    OnPropertyChanged("ELOG_HourlyIntervalTxt");
                }
            }
        }
        /// <summary>
        /// Like the other Txt members, any string is accepted, including text that does not parse
        /// as a number.
        /// </summary>
        public string ELOG_DayOfWeekTxt
        {
            get
            {
                return _ELOG_DayOfWeekTxt;
            }
            set
            {
                if (value != _ELOG_DayOfWeekTxt)
                {
                    _ELOG_DayOfWeekTxt = value;
                    OnPropertyChanged("ELOG_DayOfWeekTxt");
                }
            }
        }
        public string ELOG_DayOfMonthTxt
        {
            get
            {
                return _ELOG_DayOfMonthTxt;
            }
            set
            {
                if (value != _ELOG_DayOfMonthTxt)
                {
                    _ELOG_DayOfMonthTxt = value;
                    OnPropertyChanged("ELOG_DayOfMonthTxt");
                }
            }
        }
        /// <summary>
        /// Last member of the ELOG group; the FTP group below repeats the same layout with its own
        /// backing fields, so the two schedules never share state.
        /// </summary>
        public string ELOG_HourTxt
        {
            get
            {
                return _ELOG_HourTxt;
            }
            set
            {
                if (value != _ELOG_HourTxt)
                {
                    _ELOG_HourTxt = value;
                    OnPropertyChanged("ELOG_HourTxt");
                }
            }
        }
        //FTP_Scheduler
        public byte FTP_SchedulerType
        {
            get
            {
                // Mirrors ELOG_SchedulerType but reads a separate field, so changing one
                // schedule's type leaves the other untouched.
                return _FTP_SchedulerType;
            }
            set
            {
                if (value != _FTP_SchedulerType)
                {
                    _FTP_SchedulerType = value;
                    OnPropertyChanged("FTP_SchedulerType");
                }
            }
        }
        /// <summary>
        /// Same uint range as the ELOG interval, from 0 up to uint.MaxValue, with no check on
        /// either end.
        /// </summary>
        public uint FTP_HourlyInterval
        {
            get
            {
                return _FTP_HourlyInterval;
            }
            set
            {
                if (value != _FTP_HourlyInterval)
                {
                    _FTP_HourlyInterval = value;
                    OnPropertyChanged("FTP_HourlyInterval");
                }
            }
        }
        /// <summary>
        /// Byte-typed like its ELOG counterpart; values above any meaningful day count are still
        /// stored.
        /// </summary>
        public byte FTP_DayOfWeek
        {
            get
            {
                return _FTP_DayOfWeek;
            }
            set
            {
                if (value != _FTP_DayOfWeek)
                {
                    _FTP_DayOfWeek = value;
                    OnPropertyChanged("FTP_DayOfWeek");
                }
            }
        }
        public uint FTP_DayOfMonth
        {
            get
            {
                return _FTP_DayOfMonth;
            }
            set
            {
                if (value != _FTP_DayOfMonth)
                {
                    _FTP_DayOfMonth = value;
                    OnPropertyChanged("FTP_DayOfMonth");
                }
            }
        }
        /// <summary>
        /// Example: FTP_Hour at 0 set to 0 raises no event; set to 12 stores 12 and notifies
        /// "FTP_Hour".
        /// </summary>
        public uint FTP_Hour
        {
            get
            {
                return _FTP_Hour;
            }
            set
            {
                if (value != _FTP_Hour)
                {
                    _FTP_Hour = value;
                    OnPropertyChanged("FTP_Hour");
                }
            }
        }
        /// <summary>
        /// Like the ELOG visibilities, these are set independently of FTP_SchedulerType; nothing
        /// here hides one field when another is shown.
        /// </summary>
        public Visibility FTP_HourlyInterval_Visibility
        {
            get
            {
                return _FTP_HourlyInterval_Visibility;
            }
            set
            {
                if (value != _FTP_HourlyInterval_Visibility)
                {
                    _FTP_HourlyInterval_Visibility = value;
                    OnPropertyChanged("FTP_HourlyInterval_Visibility");
                }
            }
        }
        public Visibility FTP_DayOfWeek_Visibility
        {
            get
            {
                return _FTP_DayOfWeek_Visibility;
            }
            set
            {
                if (value != _FTP_DayOfWeek_Visibility)
                {
                    _FTP_DayOfWeek_Visibility = value;
                    OnPropertyChanged("FTP_DayOfWeek_Visibility");
                }
            }
        }
        public Visibility FTP_DayOfMonth_Visibility
        {
            get
            {
                return _FTP_DayOfMonth_Visibility;
            }
            set
            {
                if (value != _FTP_DayOfMonth_Visibility)
                {
                    _FTP_DayOfMonth_Visibility = value;
                    OnPropertyChanged("FTP_DayOfMonth_Visibility");
                }
            }
        }
        public Visibility FTP_Hour_Visibility
        {
            get
            {
                return _FTP_Hour_Visibility;
            }
            set
            {

                if (value != _FTP_Hour_Visibility)
                {
                    _FTP_Hour_Visibility = value;
                    OnPropertyChanged("FTP_Hour_Visibility");
                }
            }
        }
        /// <summary>
        /// Free-form text published for display; no length or content rule is applied.
        /// </summary>
        public string FTP_ScheduleInfoBox
        {
            get
            {
                return _FTP_ScheduleInfoBox;
            }
            set
            {
                if (value != _FTP_ScheduleInfoBox)
                {
                    _FTP_ScheduleInfoBox = value;
                    OnPropertyChanged("FTP_ScheduleInfoBox");
                }
            }
        }
        /// <summary>
        /// Kept separately from FTP_SchedulerType, so updating the byte alone leaves this text
        /// stale.
        /// </summary>
        public string FTP_SchedulerTypeTxt
        {
            get
            {
                return _FTP_SchedulerTypeTxt;
            }
            set
            {
                if (value != _FTP_SchedulerTypeTxt)
                {
                    _FTP_SchedulerTypeTxt = value;
                    OnPropertyChanged("FTP_SchedulerTypeTxt");
                }
            }
        }
        public string FTP_HourlyIntervalTxt
        {
            get
            {
                return _FTP_HourlyIntervalTxt;
            }
            set
            {
                if (value != _FTP_HourlyIntervalTxt)
                {
                    _FTP_HourlyIntervalTxt = value;
                    OnPropertyChanged("FTP_HourlyIntervalTxt");
                }
            }
        }
        public string FTP_DayOfWeekTxt
        {
            get
            {
                return _FTP_DayOfWeekTxt;
            }
            set
            {
                if (value != _FTP_DayOfWeekTxt)
                {
                    _FTP_DayOfWeekTxt = value;
                    OnPropertyChanged("FTP_DayOfWeekTxt");
                }
            }
        }
        public string FTP_DayOfMonthTxt
        {
            get
            {
                return _FTP_DayOfMonthTxt;
            }
            set
            {
                if (value != _FTP_DayOfMonthTxt)
                {
                    _FTP_DayOfMonthTxt = value;
                    OnPropertyChanged("FTP_DayOfMonthTxt");
                }
            }
        }
        /// <summary>
        /// Final FTP text member; as with the others, it is not derived from FTP_Hour.
        /// </summary>
        public string FTP_HourTxt
        {
            get
            {
                return _FTP_HourTxt;
            }
            set
            {
                if (value != _FTP_HourTxt)
                {
                    _FTP_HourTxt = value;
                    OnPropertyChanged("FTP_HourTxt");
                }
            }
        }
        /// <summary>
        /// The backing field uses a different casing (_mc406_...) from the property, but the
        /// notification string must match the public property name, not the field.
        /// </summary>
        public Visibility MC406_GSM_Visibility
        {
            get
            {
                return _mc406_GSM_Visibility;
            }
            set
            {

                if (value != _mc406_GSM_Visibility)
                {
                    _mc406_GSM_Visibility = value;
                    OnPropertyChanged("MC406_GSM_Visibility");
                }
            }
        }
        /// <summary>
        /// Independent of MC406_GSM_Visibility: setting one to Visible does not collapse the other,
        /// so callers must set both.
        /// </summary>
        public Visibility MC608_GSM_Visibility
        {
            get
            {
                return _mc608_GSM_Visibility;
            }
            set
            {

                if (value != _mc608_GSM_Visibility)
                {
                    _mc608_GSM_Visibility = value;
                    OnPropertyChanged("MC608_GSM_Visibility");
                }
            }
        }
        /// <summary>
        /// A plain flag with change notification; setting true twice raises one event, and
        /// resetting to false raises another, so listeners see every real transition.
        /// </summary>
        public bool GSM_ParametersDownloaded
        {
            get
            {
                return _gsm_ParametersDownloaded;
            }
            set
            {
                if (value != _gsm_ParametersDownloaded)
                {
                    _gsm_ParametersDownloaded = value;
                    OnPropertyChanged("GSM_ParametersDownloaded");
                }
            }
        }
        /// <summary>
        /// Separate from GSM_ParametersDownloaded; neither flag sets or clears the other, so each
        /// must be updated on its own.
        /// </summary>
        public bool GSM_SettingsDownloaded
        {
            get
            {
                return _gsm_SettingsDownloaded;
            }
            set
            {
                if (value != _gsm_SettingsDownloaded)
                {
                    _gsm_SettingsDownloaded = value;
                    OnPropertyChanged("GSM_SettingsDownloaded");
                }
            }
        }
        #endregion
    }
}
