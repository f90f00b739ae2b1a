/*
 * Keeps two schedule editors in step with bit masks. The ELOG hour cells for hours 12 to 23 each
 * set or clear one bit of Loc_ELOG_Hour and recolour themselves. The FTP editor reads the
 * scheduler-type, interval, day and hour pickers held in CommonResources.Instance. FTP_Init must
 * first run with FirstInit true so the pickers' CurrentChanged handlers are attached; those
 * handlers rebuild each part's display text and choose which pickers are visible. The add command
 * then turns the non-empty texts into an info line and ORs the picked values into the Loc_FTP_*
 * masks, whose setters pass them on to FTP_Schedule and the weekday cells.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using PelneTia;

namespace CyvaLio.ViewModels
{
    public partial class UserControlGSMViewModel : ObservableObject
    {
        /// <summary>
        /// Hour cell N owns bit N of Loc_ELOG_Hour, so hour 12 is 0x1000 (1 &lt;&lt; 12) and hour
        /// 23 is 0x800000 (1 &lt;&lt; 23). Selecting ORs the bit in and paints the cell LightBlue.
        /// Deselecting ANDs with the complement mask, which clears that bit only, and restores the
        /// cell's idle brush, either white or light gray (240,240,240) depending on the cell.
        /// </summary>
        public bool ELOG_Hour12_cell_select
        {
            get { return _ELOG_Hour12_cell_select; }
            set
            {
                // The equality guard means a repeated write of the same value neither touches the
                // mask nor raises PropertyChanged.
                if (value != _ELOG_Hour12_cell_select)
                {
                    _ELOG_Hour12_cell_select = value;
                    if (!value)
                    {
                        ELOG_Hour12_cell_bkg = Brushes.White;
                        // 0xFFFFEFFF is ~0x1000. It clears bit 12 and keeps the bits of every
                        // other hour.
                        Loc_ELOG_Hour &= 0xFFFFEFFF;         // FALSE      
                    }
                    else
                    {
                        ELOG_Hour12_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0x1000;     // TRUE      
                    }
                    OnPropertyChanged("ELOG_Hour12_cell_select");
                }
            }
        }

        /// <summary>
        /// Brush has no equality operator of its own, so the != guard compares references. Shared
        /// Brushes.* instances can match and skip the notification, but a freshly built
        /// SolidColorBrush always counts as a change.
        /// </summary>
        public Brush ELOG_Hour13_cell_bkg
        {
            get { return _ELOG_Hour13_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour13_cell_bkg)
                {
                    _ELOG_Hour13_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour13_cell_bkg");
                }
            }
        }

        public bool ELOG_Hour13_cell_select
        {
            get { return _ELOG_Hour13_cell_select; }
            set
            {
                if (value != _ELOG_Hour13_cell_select)
                {
                    _ELOG_Hour13_cell_select = value;
                    if (!value)
                    {
                        // A new brush is built on every deselect, so the background setter always
                        // sees a different reference and always notifies.
                        ELOG_Hour13_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_ELOG_Hour &= 0xFFFFDFFF;         // FALSE      
                    }
                    else
                    {
                        ELOG_Hour13_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0x2000;     // TRUE      
                    }
                    OnPropertyChanged("ELOG_Hour13_cell_select");
                }
            }
        }

        public Brush ELOG_Hour14_cell_bkg
        {
            get { return _ELOG_Hour14_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour14_cell_bkg)
                {
                    _ELOG_Hour14_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour14_cell_bkg");
                }
            }
        }

        public bool ELOG_Hour14_cell_select
        {
            get { return _ELOG_Hour14_cell_select; }
            set
            {
                if (value != _ELOG_Hour14_cell_select)
                {
                    _ELOG_Hour14_cell_select = value;
                    if (!value)
                    {
                        ELOG_Hour14_cell_bkg = Brushes.White;
                        Loc_ELOG_Hour &= 0xFFFFBFFF;         // FALSE      
                    }
                    else
                    {
                        ELOG_Hour14_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0x4000;     // TRUE      
                    }
                    OnPropertyChanged("ELOG_Hour14_cell_select");
                }
            }
        }

        public Brush ELOG_Hour15_cell_bkg
        {
            get { return _ELOG_Hour15_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour15_cell_bkg)
                {
                    _ELOG_Hour15_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour15_cell_bkg");
                }
            }
        }

        public bool ELOG_Hour15_cell_select
        {
            get { return _ELOG_Hour15_cell_select; }
            set
            {
                if (value != _ELOG_Hour15_cell_select)
                {
                    _ELOG_Hour15_cell_select = value;
                    if (!value)
                    {
                        ELOG_Hour15_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_ELOG_Hour &= 0xFFFF7FFF;         // FALSE      
                    }
                    else
                    {
                        ELOG_Hour15_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0x8000;     // TRUE      
                    }
                    OnPropertyChanged("ELOG_Hour15_cell_select");
                }
            }
        }

        /// <summary>
        /// The same pattern for bit 16: 0x00010000 to set it, 0xFFFEFFFF to clear it.
        /// </summary>
        public bool ELOG_Hour16_cell_select
        {
            get { return _ELOG_Hour16_cell_select; }
            set
            {
                if (value != _ELOG_Hour16_cell_select)
                {
                    _ELOG_Hour16_cell_select = value;
                    if (!value)
                    {
                        ELOG_Hour16_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_ELOG_Hour &= 0xFFFEFFFF;         // FALSE      
                    }
                    else
                    {
                        ELOG_Hour16_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0x00010000;     // TRUE      
                    }
                    OnPropertyChanged("ELOG_Hour16_cell_select");
                }
            }
        }

        public Brush ELOG_Hour16_cell_bkg
        {
            get { return _ELOG_Hour16_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour16_cell_bkg)
                {
                    _ELOG_Hour16_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour16_cell_bkg");
                }
            }
        }

        public Brush ELOG_Hour17_cell_bkg
        {
            get { return _ELOG_Hour17_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour17_cell_bkg)
                {
                    _ELOG_Hour17_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour17_cell_bkg");
                }
            }
        }

        public bool ELOG_Hour17_cell_select
        {
            get { return _ELOG_Hour17_cell_select; }
            set
            {
                if (value != _ELOG_Hour17_cell_select)
                {
                    _ELOG_Hour17_cell_select = value;
                    if (!value)
                    {
                        ELOG_Hour17_cell_bkg = Brushes.White;
                        // The binary literals below work the same as the hex masks above. Counting
                        // from the right, the single 1 in the set mask sits at position 17
                        // (0x20000), and the clear mask is its complement.
                        Loc_ELOG_Hour &= 0b11111111111111011111111111111111; // FALSE      
                    }
                    else
                    {
                        ELOG_Hour17_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0b00000000000000100000000000000000; // TRUE      
                    }
                    OnPropertyChanged("ELOG_Hour17_cell_select");
                }
            }
        }

        public Brush ELOG_Hour18_cell_bkg
        {
            get { return _ELOG_Hour18_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour18_cell_bkg)
                {
                    _ELOG_Hour18_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour18_cell_bkg");
                }
            }
        }

        public bool ELOG_Hour18_cell_select
        {
            get { return _ELOG_Hour18_cell_select; }
            set
            {
                if (value != _ELOG_Hour18_cell_select)
                {
                    _ELOG_Hour18_cell_select = value;
                    if (!value)
                    {
                        ELOG_Hour18_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_ELOG_Hour &= 0b11111111111110111111111111111111;         // FALSE      
                    }
                    else
                    {
                        ELOG_Hour18_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0b00000000000001000000000000000000;     // TRUE      
                    }
                    OnPropertyChanged("ELOG_Hour18_cell_select");
                }
            }
        }

        public Brush ELOG_Hour19_cell_bkg
        {
            get { return _ELOG_Hour19_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour19_cell_bkg)
                {
                    _ELOG_Hour19_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour19_cell_bkg");
                }
            }
        }

        public bool ELOG_Hour19_cell_select
        {
            get { return _ELOG_Hour19_cell_select; }
            set
            {
                if (value != _ELOG_Hour19_cell_select)
                {
                    _ELOG_Hour19_cell_select = value;
                    if (!value)
                    {
                        ELOG_Hour19_cell_bkg = Brushes.White;
                        Loc_ELOG_Hour &= 0b11111111111101111111111111111111;         // FALSE      
                    }
                    else
                    {
                        ELOG_Hour19_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0b00000000000010000000000000000000;     // TRUE      
                    }
                    OnPropertyChanged("ELOG_Hour19_cell_select");
                }
            }
        }

        public Brush ELOG_Hour20_cell_bkg
        {
            get { return _ELOG_Hour20_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour20_cell_bkg)
                {
                    _ELOG_Hour20_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour20_cell_bkg");
                }
            }
        }

        public bool ELOG_Hour20_cell_select
        {
            get { return _ELOG_Hour20_cell_select; }
            set
            {
                if (value != _ELOG_Hour20_cell_select)
                {
                    _ELOG_Hour20_cell_select = value;
                    if (!value)
                    {
                        ELOG_Hour20_cell_bkg = Brushes.White;
                        Loc_ELOG_Hour &= 0b11111111111011111111111111111111;         // FALSE      
                    }
                    else
                    {
                        ELOG_Hour20_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0b00000000000100000000000000000000;     // TRUE      
                    }
                    OnPropertyChanged("ELOG_Hour20_cell_select");
                }
            }
        }

        public Brush ELOG_Hour21_cell_bkg
        {
            get { return _ELOG_Hour21_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour21_cell_bkg)
                {
                    _ELOG_Hour21_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour21_cell_bkg");
                }
            }
        }

        public bool ELOG_Hour21_cell_select
        {
            get { return _ELOG_Hour21_cell_select; }
            set
            {
                if (value != _ELOG_Hour21_cell_select)
                {
                    _ELOG_Hour21_cell_select = value;
                    if (!value)
                    {
                        ELOG_Hour21_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_ELOG_Hour &= 0b11111111110111111111111111111111;         // FALSE      
                    }
                    else
                    {
                        ELOG_Hour21_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0b00000000001000000000000000000000;     // TRUE      
                    }
                    OnPropertyChanged("ELOG_Hour21_cell_select");
                }
            }
        }

        public Brush ELOG_Hour22_cell_bkg
        {
            get { return _ELOG_Hour22_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour22_cell_bkg)
                {
                    _ELOG_Hour22_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour22_cell_bkg");
                }
            }
        }

        public bool ELOG_Hour22_cell_select
        {
            get { return _ELOG_Hour22_cell_select; }
            set
            {
                if (value != _ELOG_Hour22_cell_select)
                {
                    _ELOG_Hour22_cell_select = value;
                    if (!value)
                    {
                        ELOG_Hour22_cell_bkg = Brushes.White;
                        Loc_ELOG_Hour &= 0b11111111101111111111111111111111;         // FALSE      
                    }
                    else
                    {
                        ELOG_Hour22_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0b00000000010000000000000000000000;     // TRUE      
                    }
                    OnPropertyChanged("ELOG_Hour22_cell_select");
                }
            }
        }

        public Brush ELOG_Hour23_cell_bkg
        {
            get { return _ELOG_Hour23_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour23_cell_bkg)
                {
                    _ELOG_Hour23_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour23_cell_bkg");
                }
            }
        }

        public bool ELOG_Hour23_cell_select
        {
            get { return _ELOG_Hour23_cell_select; }
            set
            {
                if (value != _ELOG_Hour23_cell_select)
                {
                    _ELOG_Hour23_cell_select = value;
                    if (!value)
                    {
                        ELOG_Hour23_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_ELOG_Hour &= 0b11111111011111111111111111111111;         // FALSE      
                    }
                    else
                    {
                        ELOG_Hour23_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0b00000000100000000000000000000000;     // TRUE      
                    }
                    OnPropertyChanged("ELOG_Hour23_cell_select");
                }
            }
        }

        /// <summary>
        /// The command is created on first read and cached, so every binding shares one
        /// RelayCommand instance. Its parameter is ignored.
        /// </summary>
        public ICommand Reset_ELOG_ScheduleCmd
        {
            get
            {
                return _reset_ELOG_ScheduleCmd ??
                        (_reset_ELOG_ScheduleCmd = new RelayCommand(param =>
                    {
                        Reset_ELOG_Schedule();            
                    }));
            }
        }

        /// <summary>
        /// Re-runs the ELOG initialisation in its non-first mode and then paints FileNameBackground
        /// yellow, the same colour the FTP weekday path uses after a change.
        /// </summary>
        void Reset_ELOG_Schedule()
        {
            ELOG_Init(false);
            FileNameBackground = Brushes.Yellow;
        }

        /// <summary>
        /// Resets the whole FTP editor to an empty schedule. Call it with FirstInit true once, and
        /// with false afterwards.
        /// </summary>
        void FTP_Init(bool FirstInit)
        {
            // The handlers are attached only on the first call. Each extra call with true would
            // add another copy, and then every picker change would run its handler several times.
            if (FirstInit == true)
            {
                CommonResources.Instance.FTP_SchedulerTypes.CurrentChanged += FTP_SchedulerTypes_CurrentChanged;
                CommonResources.Instance.FTP_HourlyIntervals.CurrentChanged += FTP_HourlyIntervals_CurrentChanged;
                CommonResources.Instance.FTP_DayOfWeeks.CurrentChanged += FTP_DayOfWeeks_CurrentChanged;
                CommonResources.Instance.FTP_DayOfMonths.CurrentChanged += FTP_DayOfMonths_CurrentChanged;
                CommonResources.Instance.FTP_Hours.CurrentChanged += FTP_Hours_CurrentChanged;
            }
            // The cells are cleared before the masks are zeroed. Deselecting a weekday cell itself
            // ANDs its bit out of Loc_FTP_DayOfWeek, so by the time the next lines run, that mask
            // is already near zero.
            FTP_WeekDayClear();
            FTP_DayOfMonthClear();
            FTP_HoursClear();
            Loc_FTP_DayOfWeek = 0;
            Loc_FTP_DayOfMonth = 0;
            Loc_FTP_Hour = 0;
            // These are written directly because the Loc_* setters skip their forwarding when the
            // value is already 0, which would leave FTP_Schedule holding stale values.
            FTP_Schedule.DayOfWeek = 0;
            FTP_Schedule.DayOfMonth = 0;
            FTP_Schedule.Hours = 0;
            // With every picker and the add button collapsed, nothing is offered until a scheduler
            // type is chosen.
            CommonResources.Instance.FTP_HourlyInterval_Visibility = Visibility.Collapsed;
            CommonResources.Instance.FTP_DayOfWeek_Visibility = Visibility.Collapsed;
            CommonResources.Instance.FTP_DayOfMonth_Visibility = Visibility.Collapsed;
            CommonResources.Instance.FTP_Hour_Visibility = Visibility.Collapsed;
            FTP_Add_Schedule_Visibility = Visibility.Collapsed;
            // The part texts are emptied because FTP_SetScheduleTypeCmd treats a non-empty text as
            // meaning that part belongs to the schedule.
            CommonResources.Instance.FTP_HourlyIntervalTxt = string.Empty;
            CommonResources.Instance.FTP_HourTxt = string.Empty;
            CommonResources.Instance.FTP_DayOfWeekTxt = string.Empty;
            CommonResources.Instance.FTP_DayOfMonthTxt = string.Empty;
            CommonResources.Instance.FTP_ScheduleInfoBox = string.Empty;
            // Type 0 is the "None" case in FTP_SchedulerTypes_CurrentChanged. The pickers fall
            // back to the first hourly interval, day-of-week value 2, day-of-month value 1 and
            // hour value 1.
            CommonResources.Instance.FTP_SchedulerType = 0;
            CommonResources.Instance.FTP_HourlyInterval = (uint)CommonResources.DeviceSchedulerStruct.HourlyInterval.HourlyIntervalWeb_01h;
            CommonResources.Instance.FTP_DayOfWeek = 2;
            CommonResources.Instance.FTP_DayOfMonth = 1;
            CommonResources.Instance.FTP_Hour = 1;
        }

        /// <summary>
        /// The weekday mask uses bit 0 for Sunday through bit 6 for Saturday, matching the cell
        /// setters below. A change is forwarded to FTP_SetScheduleDayOfWeek, which selects the
        /// matching cells and stores the mask in FTP_Schedule.
        /// </summary>
        public byte Loc_FTP_DayOfWeek
        {
            get { return _loc_FTP_DayOfWeek; }
            set
            {
                if (value != _loc_FTP_DayOfWeek)
                {
                    // The field is stored before the call. When a cell setter ORs its bit back in,
                    // it reads a value that already has that bit, so the nested write is equal and
                    // the re-entry stops at once.
                    _loc_FTP_DayOfWeek = value;
                    FTP_SetScheduleDayOfWeek(value);
                    OnPropertyChanged("Loc_FTP_DayOfWeek");
                }
            }
        }       

        /// <summary>
        /// On a change, the new day-of-month mask is passed to FTP_SetScheduleDayOfMonth before
        /// listeners are notified.
        /// </summary>
        public uint Loc_FTP_DayOfMonth
        {
            get { return _loc_FTP_DayOfMonth; }
            set
            {
                if (value != _loc_FTP_DayOfMonth)
                {
                    _loc_FTP_DayOfMonth = value;
                    FTP_SetScheduleDayOfMonth(value);
                    OnPropertyChanged("Loc_FTP_DayOfMonth");
                }
            }
        }

        /// <summary>
        /// On a change, the new hour value is passed to FTP_SetScheduleHour before listeners are
        /// notified.
        /// </summary>
        public uint Loc_FTP_Hour
        {
            get { return _loc_FTP_Hour; }
            set
            {
                if (value != _loc_FTP_Hour)
                {
                    _loc_FTP_Hour = value;
                    FTP_SetScheduleHour(value);
                    OnPropertyChanged("Loc_FTP_Hour");
                }
            }
        }

        /// <summary>
        /// This is the lazily created add-schedule command. Each execution runs
        /// FTP_SetScheduleTypeCmd, so repeated clicks add to the masks rather than replace them.
        /// </summary>
        public ICommand FTP_SetScheduleType
        {
            get
            {
                return _FTP_SetScheduleType ??
                  (_FTP_SetScheduleType = new RelayCommand(param =>
                  {
                      FTP_SetScheduleTypeCmd();                      
                  }));
            }
        }

        /// <summary>
        /// The add-schedule button is shown for scheduler types 1 to 4 and hidden for "None" and
        /// after FTP_Init.
        /// </summary>
        public Visibility FTP_Add_Schedule_Visibility
        {
            get { return _FTP_add_Schedule_Visibility; }
            set
            {
                if (value != _FTP_add_Schedule_Visibility)
                {
                    _FTP_add_Schedule_Visibility = value;
                    OnPropertyChanged("FTP_Add_Schedule_Visibility");
                }
            }
        }

        /// <summary>
        /// Turns the current picker state into a schedule. Which parts apply is decided only by
        /// which part texts are non-empty, and those are filled by the CurrentChanged handlers.
        /// </summary>
        void FTP_SetScheduleTypeCmd()
        {
            // For a weekly type the info line reads "Every ", then the day key with " @ ", then
            // the hour key. The parts that do not apply are empty and add nothing.
            CommonResources.Instance.FTP_ScheduleInfoBox = CommonResources.Instance.FTP_SchedulerTypeTxt +
                                                           CommonResources.Instance.FTP_HourlyIntervalTxt +
                                                           CommonResources.Instance.FTP_DayOfWeekTxt +
                                                           CommonResources.Instance.FTP_DayOfMonthTxt +
                                                           CommonResources.Instance.FTP_HourTxt;

            // OR adds to any existing selection. For example, picking value 2 and adding, then
            // value 4 and adding, leaves bits 0b110 set.
            if (CommonResources.Instance.FTP_DayOfWeekTxt != string.Empty)
            {
                Loc_FTP_DayOfWeek |= CommonResources.Instance.FTP_DayOfWeek;
            }
            if (CommonResources.Instance.FTP_DayOfMonthTxt != string.Empty)
            {
                Loc_FTP_DayOfMonth |= CommonResources.Instance.FTP_DayOfMonth;
            }
            if (CommonResources.Instance.FTP_HourTxt != string.Empty)
            {
                // A daily-at-hour schedule has no day picker, so every day is enabled: 0x7fffffff
                // sets the low 31 bits and 0x7f sets the seven weekday bits.
                if (CommonResources.Instance.FTP_SchedulerType == (byte)CommonResources.DeviceSchedulerStruct.TypeOfScheduler.DailyAtHour)
                {
                    Loc_FTP_DayOfMonth = 0x7fffffff;
                    Loc_FTP_DayOfWeek = 0x7f;
                }
                // The hour is ORed in, so adding again with another hour keeps the earlier hour as
                // well.
                Loc_FTP_Hour |= CommonResources.Instance.FTP_Hour;
            }
            // This check runs last. For an hourly interval it enables every day and replaces the
            // hour mask outright with the interval value instead of ORing it in.
            if (CommonResources.Instance.FTP_HourlyIntervalTxt != string.Empty)
            {
                Loc_FTP_DayOfMonth = 0x7fffffff;
                Loc_FTP_DayOfWeek = 0x7f;
                Loc_FTP_Hour = CommonResources.Instance.FTP_HourlyInterval;
            }
        }

        /// <summary>
        /// Runs whenever the day-of-month picker's current item changes, whatever scheduler type is
        /// active. The text it writes therefore also switches on the day-of-month branch of
        /// FTP_SetScheduleTypeCmd.
        /// </summary>
        void FTP_DayOfMonths_CurrentChanged(object sender, System.EventArgs e)
        {
            CommonResources.Instance.FTP_DayOfMonthTxt = KeyByValueUint32(CommonResources.Instance.DayOfMonthList, CommonResources.Instance.FTP_DayOfMonth) + "th of month @ ";
                     
        }

        /// <summary>
        /// This rebuilds the weekday text with the same " @ " suffix as the weekly case, so the
        /// info line reads the same whichever path last filled it.
        /// </summary>
        void FTP_DayOfWeeks_CurrentChanged(object sender, EventArgs e)
        {
            CommonResources.Instance.FTP_DayOfWeekTxt = KeyByValueByte(CommonResources.Instance.DayOfWeekList, CommonResources.Instance.FTP_DayOfWeek) + " @ ";
        }

       
        /// <summary>
        /// The interval text is the key whose value matches the current interval. Once non-empty,
        /// it makes FTP_SetScheduleTypeCmd treat the schedule as hourly.
        /// </summary>
        void FTP_HourlyIntervals_CurrentChanged(object sender, System.EventArgs e)
        {
            CommonResources.Instance.FTP_HourlyIntervalTxt = KeyByValueUint32(CommonResources.Instance.HourlyIntervalList, CommonResources.Instance.FTP_HourlyInterval);
        }

        /// <summary>
        /// This refreshes the hour text on every hour-picker change, which keeps the hour branch of
        /// FTP_SetScheduleTypeCmd active.
        /// </summary>
        void FTP_Hours_CurrentChanged(object sender, System.EventArgs e)
        {
            CommonResources.Instance.FTP_HourTxt = KeyByValueUint32(CommonResources.Instance.HoursList, CommonResources.Instance.FTP_Hour);
        }
   

        /// <summary>
        /// Changing the scheduler type clears every part text first. Only the parts that the new
        /// type fills are then non-empty, and those decide what FTP_SetScheduleTypeCmd writes.
        /// </summary>
        void FTP_SchedulerTypes_CurrentChanged(object sender, System.EventArgs e)
        {            
            CommonResources.Instance.FTP_HourlyIntervalTxt = string.Empty;
            CommonResources.Instance.FTP_HourTxt = string.Empty;
            CommonResources.Instance.FTP_DayOfWeekTxt = string.Empty;
            CommonResources.Instance.FTP_DayOfMonthTxt = string.Empty;
            // Each case sets the leading text and the picker visibilities, then fills the part
            // texts from the pickers' current values, so the info line is valid before any picker
            // is touched.
            switch (CommonResources.Instance.FTP_SchedulerType)
            {
                // "None" hides everything, including the add button, so no schedule can be added.
                case 0: // None
                    CommonResources.Instance.FTP_SchedulerTypeTxt = "None";
                    CommonResources.Instance.FTP_HourlyInterval_Visibility = Visibility.Collapsed;
                    CommonResources.Instance.FTP_DayOfWeek_Visibility = Visibility.Collapsed;
                    CommonResources.Instance.FTP_DayOfMonth_Visibility = Visibility.Collapsed;
                    CommonResources.Instance.FTP_Hour_Visibility = Visibility.Collapsed;
                    FTP_Add_Schedule_Visibility = Visibility.Collapsed;                   
                    break;
                case 1: // HourlyInterval
                    CommonResources.Instance.FTP_SchedulerTypeTxt = "Hourly Interval, starting from 00:00, every ";
                    CommonResources.Instance.FTP_HourlyInterval_Visibility = Visibility.Visible;
                    CommonResources.Instance.FTP_DayOfWeek_Visibility = Visibility.Collapsed;
                    CommonResources.Instance.FTP_DayOfMonth_Visibility = Visibility.Collapsed;
                    CommonResources.Instance.FTP_Hour_Visibility = Visibility.Collapsed;
                    FTP_Add_Schedule_Visibility = Visibility.Visible;
                    CommonResources.Instance.FTP_HourlyIntervalTxt = KeyByValueUint32(CommonResources.Instance.HourlyIntervalList, CommonResources.Instance.FTP_HourlyInterval);
                    break;
                case 2: // Daily
                    CommonResources.Instance.FTP_SchedulerTypeTxt = "Daily @ ";
                    CommonResources.Instance.FTP_HourlyInterval_Visibility = Visibility.Collapsed;
                    CommonResources.Instance.FTP_DayOfWeek_Visibility = Visibility.Collapsed;
                    CommonResources.Instance.FTP_DayOfMonth_Visibility = Visibility.Collapsed;
                    CommonResources.Instance.FTP_Hour_Visibility = Visibility.Visible;
                    FTP_Add_Schedule_Visibility = Visibility.Visible;
                    CommonResources.Instance.FTP_HourTxt = KeyByValueUint32(CommonResources.Instance.HoursList, CommonResources.Instance.FTP_Hour);
                    break;
                case 3: // Weekly
                    CommonResources.Instance.FTP_SchedulerTypeTxt = "Every ";
                    CommonResources.Instance.FTP_HourlyInterval_Visibility = Visibility.Collapsed;
                    CommonResources.Instance.FTP_DayOfWeek_Visibility = Visibility.Visible;
                    CommonResources.Instance.FTP_DayOfMonth_Visibility = Visibility.Collapsed;
                    CommonResources.Instance.FTP_Hour_Visibility = Visibility.Visible;
                    FTP_Add_Schedule_Visibility = Visibility.Visible;
                    CommonResources.Instance.FTP_DayOfWeekTxt = KeyByValueByte(CommonResources.Instance.DayOfWeekList, CommonResources.Instance.FTP_DayOfWeek) + " @ ";
                    CommonResources.Instance.FTP_HourTxt = KeyByValueUint32(CommonResources.Instance.HoursList, CommonResources.Instance.FTP_Hour);
                    break;
                case 4: // Monthly
                    CommonResources.Instance.FTP_SchedulerTypeTxt = "Every ";
                    CommonResources.Instance.FTP_HourlyInterval_Visibility = Visibility.Collapsed;
                    CommonResources.Instance.FTP_DayOfWeek_Visibility = Visibility.Collapsed;
                    CommonResources.Instance.FTP_DayOfMonth_Visibility = Visibility.Visible;
                    CommonResources.Instance.FTP_Hour_Visibility = Visibility.Visible;
                    FTP_Add_Schedule_Visibility = Visibility.Visible;
                    CommonResources.Instance.FTP_DayOfMonthTxt = KeyByValueUint32(CommonResources.Instance.DayOfMonthList, CommonResources.Instance.FTP_DayOfMonth) + "th of month @ "; 
                    CommonResources.Instance.FTP_HourTxt = KeyByValueUint32(CommonResources.Instance.HoursList, CommonResources.Instance.FTP_Hour);
                    break;
                // Values above 4 leave the part texts empty and keep the previous type text and
                // visibilities.
                default:
                    break;
            }
        }

        
        /// <summary>
        /// This only selects cells, it never deselects them: a clear bit leaves its cell as it was.
        /// For value 5 (0b0000101), Sunday and Tuesday are selected; each cell setter ORs back a
        /// bit that is already set, so the mask does not change.
        /// </summary>
        void FTP_SetScheduleDayOfWeek(byte value)
        {
            if ((value & 0b0000001) == 0b1)
            {
                FTP_Sunday_cell_select = true;
            }
            if ((value & 0b0000010) == 0b10)
            {
                FTP_Monday_cell_select = true;
            }
            if ((value & 0b0000100) == 0b100)
            {
                FTP_Tuesday_cell_select = true;
            }
            if ((value & 0b0001000) == 0b1000)
            {
                FTP_Wednesday_cell_select = true;
            }
            if ((value & 0b0010000) == 0b10000)
            {
                FTP_Thursday_cell_select = true;
            }
            if ((value & 0b0100000) == 0b100000)
            {
                FTP_Friday_cell_select = true;
            }
            if ((value & 0b1000000) == 0b1000000)
            {
                FTP_Saturday_cell_select = true;
            }
            // The whole mask is copied into FTP_Schedule, including any bit above bit 6.
            FTP_Schedule.DayOfWeek = value;
            // Every accepted weekday change marks FileNameBackground yellow.
            FileNameBackground = Brushes.Yellow;
        }
 
        /// <summary>
        /// Each idle brush is set before the flag is cleared. If a flag is already false, its
        /// setter does nothing, and only this first assignment resets the colour.
        /// </summary>
        void FTP_WeekDayClear()
        {
            FTP_Monday_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            FTP_Monday_cell_select = false;
            FTP_Tuesday_cell_bkg = Brushes.White;
            FTP_Tuesday_cell_select = false;
            FTP_Wednesday_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            FTP_Wednesday_cell_select = false;
            FTP_Thursday_cell_bkg = Brushes.White;
            FTP_Thursday_cell_select = false;
            FTP_Friday_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            FTP_Friday_cell_select = false;
            FTP_Saturday_cell_bkg = Brushes.White;
            FTP_Saturday_cell_select = false;
            FTP_Sunday_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            FTP_Sunday_cell_select = false;
        }

        public Brush FTP_Sunday_cell_bkg
        {
            get { return _FTP_sunday_cell_bkg; }
            set
            {
                if (value != _FTP_sunday_cell_bkg)
                {
                    _FTP_sunday_cell_bkg = value;
                    OnPropertyChanged("FTP_Sunday_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Bit 0 of Loc_FTP_DayOfWeek. Deselecting ANDs with 0x7E, which clears bit 0 and keeps
        /// Monday to Saturday. Each mask write goes through the Loc_FTP_DayOfWeek setter, which
        /// updates FTP_Schedule.
        /// </summary>
        public bool FTP_Sunday_cell_select
        {
            get { return _FTP_sunday_cell_select; }
            set
            {
                if (value != _FTP_sunday_cell_select)
                {
                    _FTP_sunday_cell_select = value;
                    if (!value)
                    {
                        FTP_Sunday_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_FTP_DayOfWeek &= 0x7E;     // FALSE      
                    }
                    else
                    {
                        FTP_Sunday_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_DayOfWeek |= 0x01;     // TRUE      
                    }
                    OnPropertyChanged("FTP_Sunday_cell_select");
                }
            }
        }

        public Brush FTP_Monday_cell_bkg
        {
            get { return _FTP_monday_cell_bkg; }
            set
            {
                if (value != _FTP_monday_cell_bkg)
                {
                    _FTP_monday_cell_bkg = value;
                    OnPropertyChanged("FTP_Monday_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Bit 1 of the weekday mask. The clear mask 0x7D keeps every weekday bit except Monday's.
        /// </summary>
        public bool FTP_Monday_cell_select
        {
            get { return _FTP_monday_cell_select; }
            set
            {
                if (value != _FTP_monday_cell_select)
                {
                    _FTP_monday_cell_select = value;
                    if (!value)
                    {
                        FTP_Monday_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_FTP_DayOfWeek &= 0x7D;     // FALSE      
                    }
                    else
                    {
                        FTP_Monday_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_DayOfWeek |= 0x02;         // TRUE       
                    }
                    OnPropertyChanged("FTP_Monday_cell_select");
                }
            }
        }

        public Brush FTP_Tuesday_cell_bkg
        {
            get { return _FTP_tuesday_cell_bkg; }
            set
            {
                if (value != _FTP_tuesday_cell_bkg)
                {
                    _FTP_tuesday_cell_bkg = value;
                    OnPropertyChanged("FTP_Tuesday_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Bit 2 of the weekday mask. The clear mask is 0x7B, and Tuesday's idle brush is white
        /// rather than gray.
        /// </summary>
        public bool FTP_Tuesday_cell_select
        {
            get { return _FTP_tuesday_cell_select; }
            set
            {
                if (value != _FTP_tuesday_cell_select)
                {
                    _FTP_tuesday_cell_select = value;
                    if (!value)
                    {
                        FTP_Tuesday_cell_bkg = Brushes.White;
                        Loc_FTP_DayOfWeek &= 0x7B;     // FALSE      
                    }
                    else
                    {
                        FTP_Tuesday_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_DayOfWeek |= 0x04;     // TRUE      
                    }
                    OnPropertyChanged("FTP_Tuesday_cell_select");
                }
            }
        }

        public Brush FTP_Wednesday_cell_bkg
        {
            get { return _FTP_wednesday_cell_bkg; }
            set
            {
                if (value != _FTP_wednesday_cell_bkg)
                {
                    _FTP_wednesday_cell_bkg = value;
                    OnPropertyChanged("FTP_Wednesday_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Bit 3 of the weekday mask. 0x77 clears Wednesday only, and 0x08 sets it.
        /// </summary>
        public bool FTP_Wednesday_cell_select
        {
            get { return _FTP_wednesday_cell_select; }
            set
            {
                if (value != _FTP_wednesday_cell_select)
                {
                    _FTP_wednesday_cell_select = value;
                    if (!value)
                    {
                        FTP_Wednesday_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_FTP_DayOfWeek &= 0x77;     // FALSE      
                    }
                    else
                    {
                        FTP_Wednesday_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_DayOfWeek |= 0x08;     // TRUE      
                    }
                    OnPropertyChanged("FTP_Wednesday_cell_select");
                }
            }
        }

        /// <summary>
        /// This is the background for the Thursday cell that FTP_SetScheduleDayOfWeek selects when
        /// bit 4 (0b0010000) is set.
        /// </summary>
        public Brush FTP_Thursday_cell_bkg
        {
            get { return _FTP_thursday_cell_bkg; }
            set
            {
                if (value != _FTP_thursday_cell_bkg)
                {
                    _FTP_thursday_cell_bkg = value;
                    OnPropertyChanged("FTP_Thursday_cell_bkg");
                }
            }
        }
    }
}
