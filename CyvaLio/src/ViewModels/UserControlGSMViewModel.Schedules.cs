/*
 * Keeps the SMS, e-mail and e-log schedule masks in GSM_Schedule objects and drives the pickers
 * that build them. For e-mail and e-log, choosing a scheduler type in a CommonResources collection
 * fires CurrentChanged handlers. Those handlers show the matching pickers and build short text
 * fragments. The set-type command then joins those fragments into an info line and ORs the picked
 * values into the Loc_ mask properties. Each Loc_ setter pushes its value into the schedule
 * object, and the day-of-month and Saturday paths also select grid cells, whose own setters OR or
 * clear their bit back into the mask. The Init methods must run once with FirstInit true to hook
 * the handlers; reset commands rerun them with false.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace CyvaLio.ViewModels
{
    /// <summary>
    /// Schedule members the other pieces lack: the SMS hours, the e-mail schedule and the e-log
    /// schedule, written after the FTP and SMS ones. The masks reach the board unchanged
    /// (GSM_Schedule tells the bit layout); where this view model holds no grid cell for a part,
    /// only the mask is kept.
    /// </summary>
    public partial class UserControlGSMViewModel
    {
        /// <summary>
        /// Each object carries the DayOfWeek, DayOfMonth and Hours masks for one channel. In this
        /// part they are written through the Loc_ setter paths and zeroed by the Init methods.
        /// </summary>
        public GSM_Schedule SMS_Schedule = new GSM_Schedule();
        public GSM_Schedule EMAIL_Schedule = new GSM_Schedule();
        public GSM_Schedule ELOG_Schedule = new GSM_Schedule();
        public GSM_Schedule FTP_Schedule = new GSM_Schedule();

        /// <summary>
        /// Both helpers map a stored value back to its display key. The uint one takes the first
        /// entry whose value matches. With no match, LINQ FirstOrDefault yields the default pair,
        /// whose Key is null, and the string concatenations in the handlers treat that null as
        /// empty.
        /// </summary>
        private static string KeyByValueByte(Dictionary<string, byte> list, byte value) => CommonResources.Instance.KeyByValueByte(list, value);
        private static string KeyByValueUint32(Dictionary<string, uint> list, uint value) => list.FirstOrDefault(x => x.Value == value).Key;

        // SMS
        private void SMS_SetScheduleHour(uint value)
        {
            // The hours mask is stored unchanged. Turning FileNameBackground yellow is the same
            // signal every mask setter in this part gives whenever it writes.
            SMS_Schedule.Hours = value;
            FileNameBackground = Brushes.Yellow;
        }
        private void SMS_HoursClear()
        {
            Loc_SMS_Hour = 0;
        }

        /// <summary>
        /// The command is built on first read by ??= and then cached, so every binding gets the
        /// same instance.
        /// </summary>
        public ICommand Reset_SMS_ScheduleCmd => _reset_SMS_ScheduleCmd ??= new RelayCommand(param => Reset_SMS_Schedule());

        private void Reset_SMS_Schedule()
        {
            // Reuses SMS_Init with false, the same way the e-mail and e-log resets call their Init
            // methods, then flags the change.
            SMS_Init(false);
            FileNameBackground = Brushes.Yellow;
        }

        // EMAIL
        private void EMAIL_Init(bool FirstInit)
        {
            // Handlers are hooked only on the first init. A reset passes false; hooking again
            // would add a second subscription, and each selection change would then run its
            // handler twice.
            if (FirstInit)
            {
                CommonResources.Instance.EMAIL_SchedulerTypes.CurrentChanged += EMAIL_SchedulerTypes_CurrentChanged;
                CommonResources.Instance.EMAIL_HourlyIntervals.CurrentChanged += EMAIL_HourlyIntervals_CurrentChanged;
                CommonResources.Instance.EMAIL_DayOfWeeks.CurrentChanged += EMAIL_DayOfWeeks_CurrentChanged;
                CommonResources.Instance.EMAIL_DayOfMonths.CurrentChanged += EMAIL_DayOfMonths_CurrentChanged;
                CommonResources.Instance.EMAIL_Hours.CurrentChanged += EMAIL_Hours_CurrentChanged;
            }
            // The clear helpers work through the Loc_ properties, so the bound UI sees the masks
            // drop to zero.
            EMAIL_WeekDayClear();
            EMAIL_DayOfMonthClear();
            EMAIL_HoursClear();
            // The Loc_ setters skip values that are already equal. A property already at 0
            // therefore never reaches its Set method, so the schedule masks are also zeroed
            // directly below to be sure they end at 0.
            Loc_EMAIL_DayOfWeek = 0;
            Loc_EMAIL_DayOfMonth = 0;
            Loc_EMAIL_Hour = 0;
            EMAIL_Schedule.DayOfWeek = 0;
            EMAIL_Schedule.DayOfMonth = 0;
            EMAIL_Schedule.Hours = 0;
            // Every picker and the add button stay hidden, and every fragment stays blank, until a
            // type is chosen. Type 0 here matches "None" in the type-change handler.
            CommonResources.Instance.EMAIL_HourlyInterval_Visibility = Visibility.Collapsed;
            CommonResources.Instance.EMAIL_DayOfWeek_Visibility = Visibility.Collapsed;
            CommonResources.Instance.EMAIL_DayOfMonth_Visibility = Visibility.Collapsed;
            CommonResources.Instance.EMAIL_Hour_Visibility = Visibility.Collapsed;
            EMAIL_Add_Schedule_Visibility = Visibility.Collapsed;
            CommonResources.Instance.EMAIL_HourlyIntervalTxt = string.Empty;
            CommonResources.Instance.EMAIL_HourTxt = string.Empty;
            CommonResources.Instance.EMAIL_DayOfWeekTxt = string.Empty;
            CommonResources.Instance.EMAIL_DayOfMonthTxt = string.Empty;
            CommonResources.Instance.EMAIL_ScheduleInfoBox = string.Empty;
            // The picker selections return to fixed starting values. The CurrentChanged handlers
            // look these values up in their lists once the matching pickers are shown.
            CommonResources.Instance.EMAIL_SchedulerType = 0;
            CommonResources.Instance.EMAIL_HourlyInterval = (uint)CommonResources.DeviceSchedulerStruct.HourlyInterval.HourlyIntervalWeb_01h;
            CommonResources.Instance.EMAIL_DayOfWeek = 2;
            CommonResources.Instance.EMAIL_DayOfMonth = 1;
            CommonResources.Instance.EMAIL_Hour = 1;
        }

        /// <summary>
        /// This is the weekday mask bound to the UI. On a real change, the setter stores the value,
        /// forwards it to EMAIL_SetScheduleDayOfWeek, then raises PropertyChanged. A compound write
        /// such as |= reads the getter and writes back through this setter.
        /// </summary>
        public byte Loc_EMAIL_DayOfWeek
        {
            get { return _loc_EMAIL_DayOfWeek; }
            set
            {
                if (value != _loc_EMAIL_DayOfWeek)
                {
                    _loc_EMAIL_DayOfWeek = value;
                    EMAIL_SetScheduleDayOfWeek(value);
                    OnPropertyChanged(nameof(Loc_EMAIL_DayOfWeek));
                }
            }
        }
        /// <summary>
        /// This is the day-of-month mask, with bit N-1 for day N (bits 0–30). Forwarding to
        /// EMAIL_SetScheduleDayOfMonth selects grid cells, and those cell setters write this
        /// property again. The equality guard ends that loop as soon as the value stops changing.
        /// </summary>
        public uint Loc_EMAIL_DayOfMonth
        {
            get { return _loc_EMAIL_DayOfMonth; }
            set
            {
                if (value != _loc_EMAIL_DayOfMonth)
                {
                    _loc_EMAIL_DayOfMonth = value;
                    EMAIL_SetScheduleDayOfMonth(value);
                    OnPropertyChanged(nameof(Loc_EMAIL_DayOfMonth));
                }
            }
        }
        /// <summary>
        /// This is the hours mask. It follows the same store, forward and notify pattern,
        /// forwarding to EMAIL_SetScheduleHour.
        /// </summary>
        public uint Loc_EMAIL_Hour
        {
            get { return _loc_EMAIL_Hour; }
            set
            {
                if (value != _loc_EMAIL_Hour)
                {
                    _loc_EMAIL_Hour = value;
                    EMAIL_SetScheduleHour(value);
                    OnPropertyChanged(nameof(Loc_EMAIL_Hour));
                }
            }
        }
        /// <summary>
        /// The type-change handler makes this visible for every scheduler type except 0.
        /// </summary>
        public Visibility EMAIL_Add_Schedule_Visibility
        {
            get { return _EMAIL_add_Schedule_Visibility; }
            set
            {
                if (value != _EMAIL_add_Schedule_Visibility)
                {
                    _EMAIL_add_Schedule_Visibility = value;
                    OnPropertyChanged(nameof(EMAIL_Add_Schedule_Visibility));
                }
            }
        }

        /// <summary>
        /// The command is lazily created and cached like the reset commands.
        /// </summary>
        public ICommand EMAIL_SetScheduleType => _EMAIL_SetScheduleType ??= new RelayCommand(param => EMAIL_SetScheduleTypeCmd());

        /// <summary>
        /// Adds the current picker choice to the e-mail schedule. Only the fragments the handlers
        /// filled for the chosen type are non-empty, and those empty checks decide which masks are
        /// touched. ORing merges the picked value into whatever earlier adds set, rather than
        /// replacing it.
        /// </summary>
        private void EMAIL_SetScheduleTypeCmd()
        {
            // The info line is the type prefix followed by the filled fragments. For type 3, for
            // example, it reads "Every " + weekday key + " @ " + hour key.
            CommonResources.Instance.EMAIL_ScheduleInfoBox = CommonResources.Instance.EMAIL_SchedulerTypeTxt + CommonResources.Instance.EMAIL_HourlyIntervalTxt
                                                            + CommonResources.Instance.EMAIL_DayOfWeekTxt
                                                            + CommonResources.Instance.EMAIL_DayOfMonthTxt
                                                            + CommonResources.Instance.EMAIL_HourTxt;
            if (CommonResources.Instance.EMAIL_DayOfWeekTxt != string.Empty)
            {
                Loc_EMAIL_DayOfWeek |= CommonResources.Instance.EMAIL_DayOfWeek;
            }
            if (CommonResources.Instance.EMAIL_DayOfMonthTxt != string.Empty)
            {
                Loc_EMAIL_DayOfMonth |= CommonResources.Instance.EMAIL_DayOfMonth;
            }
            if (CommonResources.Instance.EMAIL_HourTxt != string.Empty)
            {
                // Daily-at-hour covers every day. 0x7FFFFFFF sets bits 0–30 (days 1–31) and 0x7F
                // sets bits 0–6 (seven weekdays); both are set before the hour is ORed in.
                if (CommonResources.Instance.EMAIL_SchedulerType == (byte)CommonResources.DeviceSchedulerStruct.TypeOfScheduler.DailyAtHour)
                {
                    Loc_EMAIL_DayOfMonth = 0x7FFFFFFF;
                    Loc_EMAIL_DayOfWeek = 0x7F;
                }
                Loc_EMAIL_Hour |= CommonResources.Instance.EMAIL_Hour;
            }
            // An hourly interval runs every day, so both day masks are filled. The hours mask is
            // then replaced outright by the interval value rather than ORed. Because this step
            // runs last, it overrides the hour step above for this add.
            if (CommonResources.Instance.EMAIL_HourlyIntervalTxt != string.Empty)
            {
                Loc_EMAIL_DayOfMonth = 0x7FFFFFFF;
                Loc_EMAIL_DayOfWeek = 0x7F;
                Loc_EMAIL_Hour = CommonResources.Instance.EMAIL_HourlyInterval;
            }
        }

        /// <summary>
        /// Each handler rebuilds one fragment from its collection's current value whenever the
        /// selection moves. In the set-type command, that fragment being non-empty is also what
        /// lets its mask be touched.
        /// </summary>
        private void EMAIL_DayOfMonths_CurrentChanged(object sender, EventArgs e)
        {
            CommonResources.Instance.EMAIL_DayOfMonthTxt = KeyByValueUint32(CommonResources.Instance.DayOfMonthList, CommonResources.Instance.EMAIL_DayOfMonth) + "th of month @ ";
        }
        private void EMAIL_DayOfWeeks_CurrentChanged(object sender, EventArgs e)
        {
            CommonResources.Instance.EMAIL_DayOfWeekTxt = KeyByValueByte(CommonResources.Instance.DayOfWeekList, CommonResources.Instance.EMAIL_DayOfWeek) + " @ ";
        }
        private void EMAIL_HourlyIntervals_CurrentChanged(object sender, EventArgs e)
        {
            CommonResources.Instance.EMAIL_HourlyIntervalTxt = KeyByValueUint32(CommonResources.Instance.HourlyIntervalList, CommonResources.Instance.EMAIL_HourlyInterval);
        }
        private void EMAIL_Hours_CurrentChanged(object sender, EventArgs e)
        {
            CommonResources.Instance.EMAIL_HourTxt = KeyByValueUint32(CommonResources.Instance.HoursList, CommonResources.Instance.EMAIL_Hour);
        }
        /// <summary>
        /// All fragments are cleared first, so text left over from the previous type cannot reach
        /// the info line or the masks on the next add.
        /// </summary>
        private void EMAIL_SchedulerTypes_CurrentChanged(object sender, EventArgs e)
        {
            CommonResources.Instance.EMAIL_HourlyIntervalTxt = string.Empty;
            CommonResources.Instance.EMAIL_HourTxt = string.Empty;
            CommonResources.Instance.EMAIL_DayOfWeekTxt = string.Empty;
            CommonResources.Instance.EMAIL_DayOfMonthTxt = string.Empty;
            byte type = CommonResources.Instance.EMAIL_SchedulerType;
            // The prefix array has five entries. A type above 4 returns here with the fragments
            // already blank, leaving the type text and visibilities as they were.
            if (type > 4)
                return;
            CommonResources.Instance.EMAIL_SchedulerTypeTxt = new[] { "None", "Hourly Interval, starting from 00:00, every ", "Daily @ ", "Every ", "Every " }[type];
            // Visibility by type: 1 shows the interval picker, 2 shows only the hour picker, 3
            // shows weekday and hour, and 4 shows day of month and hour.
            CommonResources.Instance.EMAIL_HourlyInterval_Visibility = type == 1 ? Visibility.Visible : Visibility.Collapsed;
            CommonResources.Instance.EMAIL_DayOfWeek_Visibility = type == 3 ? Visibility.Visible : Visibility.Collapsed;
            CommonResources.Instance.EMAIL_DayOfMonth_Visibility = type == 4 ? Visibility.Visible : Visibility.Collapsed;
            CommonResources.Instance.EMAIL_Hour_Visibility = type >= 2 ? Visibility.Visible : Visibility.Collapsed;
            EMAIL_Add_Schedule_Visibility = type == 0 ? Visibility.Collapsed : Visibility.Visible;
            // The handlers are called directly so the fragments for the pickers just shown are
            // built from their current selections, without waiting for the user to move those
            // pickers.
            if (type == 1)
                EMAIL_HourlyIntervals_CurrentChanged(sender, e);
            if (type == 3)
                EMAIL_DayOfWeeks_CurrentChanged(sender, e);
            if (type == 4)
                EMAIL_DayOfMonths_CurrentChanged(sender, e);
            if (type >= 2)
                EMAIL_Hours_CurrentChanged(sender, e);
        }

        public ICommand Reset_EMAIL_ScheduleCmd => _reset_EMAIL_ScheduleCmd ??= new RelayCommand(param => Reset_EMAIL_Schedule());

        private void Reset_EMAIL_Schedule()
        {
            // Reruns the zeroing without hooking the handlers again, then flags the change.
            EMAIL_Init(false);
            FileNameBackground = Brushes.Yellow;
        }

        /// <summary>
        /// The weekday mask is stored as passed; no weekday cells are selected on the e-mail side
        /// here.
        /// </summary>
        private void EMAIL_SetScheduleDayOfWeek(byte value)
        {
            EMAIL_Schedule.DayOfWeek = value;
            FileNameBackground = Brushes.Yellow;
        }
        private void EMAIL_WeekDayClear()
        {
            // When the mask is already 0, the setter's equality guard makes this a no-op.
            Loc_EMAIL_DayOfWeek = 0;
        }
        private void EMAIL_SetScheduleDayOfMonth(uint value)
        {
            // Bit N-1 selects the Day N cell. Bits that are clear never deselect a cell, so this
            // can only add selections. For example, 0x00800001 selects the day 1 and day 24 cells.
            // A newly selected cell ORs its bit back into Loc_EMAIL_DayOfMonth; that bit is
            // already set, so the guard stops the round trip.
            if ((value & 0x00000001) != 0) EMAIL_Day1_cell_select = true;
            if ((value & 0x00000002) != 0) EMAIL_Day2_cell_select = true;
            if ((value & 0x00000004) != 0) EMAIL_Day3_cell_select = true;
            if ((value & 0x00000008) != 0) EMAIL_Day4_cell_select = true;
            if ((value & 0x00000010) != 0) EMAIL_Day5_cell_select = true;
            if ((value & 0x00000020) != 0) EMAIL_Day6_cell_select = true;
            if ((value & 0x00000040) != 0) EMAIL_Day7_cell_select = true;
            if ((value & 0x00000080) != 0) EMAIL_Day8_cell_select = true;
            if ((value & 0x00000100) != 0) EMAIL_Day9_cell_select = true;
            if ((value & 0x00000200) != 0) EMAIL_Day10_cell_select = true;
            if ((value & 0x00000400) != 0) EMAIL_Day11_cell_select = true;
            if ((value & 0x00000800) != 0) EMAIL_Day12_cell_select = true;
            if ((value & 0x00001000) != 0) EMAIL_Day13_cell_select = true;
            if ((value & 0x00002000) != 0) EMAIL_Day14_cell_select = true;
            if ((value & 0x00004000) != 0) EMAIL_Day15_cell_select = true;
            if ((value & 0x00008000) != 0) EMAIL_Day16_cell_select = true;
            if ((value & 0x00010000) != 0) EMAIL_Day17_cell_select = true;
            if ((value & 0x00020000) != 0) EMAIL_Day18_cell_select = true;
            if ((value & 0x00040000) != 0) EMAIL_Day19_cell_select = true;
            if ((value & 0x00080000) != 0) EMAIL_Day20_cell_select = true;
            if ((value & 0x00100000) != 0) EMAIL_Day21_cell_select = true;
            if ((value & 0x00200000) != 0) EMAIL_Day22_cell_select = true;
            if ((value & 0x00400000) != 0) EMAIL_Day23_cell_select = true;
            if ((value & 0x00800000) != 0) EMAIL_Day24_cell_select = true;
            if ((value & 0x01000000) != 0) EMAIL_Day25_cell_select = true;
            if ((value & 0x02000000) != 0) EMAIL_Day26_cell_select = true;
            if ((value & 0x04000000) != 0) EMAIL_Day27_cell_select = true;
            if ((value & 0x08000000) != 0) EMAIL_Day28_cell_select = true;
            if ((value & 0x10000000) != 0) EMAIL_Day29_cell_select = true;
            if ((value & 0x20000000) != 0) EMAIL_Day30_cell_select = true;
            if ((value & 0x40000000) != 0) EMAIL_Day31_cell_select = true;
            // The mask is stored after the cells have been updated, so the schedule holds exactly
            // the value that was passed in.
            EMAIL_Schedule.DayOfMonth = value;
            FileNameBackground = Brushes.Yellow;
        }
        private void EMAIL_SetScheduleHour(uint value)
        {
            EMAIL_Schedule.Hours = value;
            FileNameBackground = Brushes.Yellow;
        }
        private void EMAIL_HoursClear()
        {
            // Like the weekday clear, this does nothing when the hours mask is already 0.
            Loc_EMAIL_Hour = 0;
        }

        /// <summary>
        /// Day 24 maps to bit 23. Selecting ORs in 0x00800000, while deselecting ANDs with its
        /// complement 0xFF7FFFFF, so no other day changes. The background brush follows the
        /// selection, and each Day N cell below repeats this with bit N-1.
        /// </summary>
        public bool EMAIL_Day24_cell_select
        {
            get { return _EMAIL_Day24_cell_select; }
            set
            {
                if (value != _EMAIL_Day24_cell_select)
                {
                    _EMAIL_Day24_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day24_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_EMAIL_DayOfMonth &= 0xFF7FFFFF;
                    }
                    else
                    {
                        EMAIL_Day24_cell_bkg = Brushes.LightBlue;
                        Loc_EMAIL_DayOfMonth |= 0x00800000;
                    }
                    OnPropertyChanged(nameof(EMAIL_Day24_cell_select));
                }
            }
        }
        /// <summary>
        /// Raises PropertyChanged only when a different brush reference is assigned.
        /// </summary>
        public Brush EMAIL_Day25_cell_bkg
        {
            get { return _EMAIL_Day25_cell_bkg; }
            set
            {
                if (value != _EMAIL_Day25_cell_bkg)
                {
                    _EMAIL_Day25_cell_bkg = value;
                    OnPropertyChanged(nameof(EMAIL_Day25_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 25 maps to bit 24. Selecting ORs in 0x01000000 and deselecting ANDs with 0xFEFFFFFF.
        /// </summary>
        public bool EMAIL_Day25_cell_select
        {
            get { return _EMAIL_Day25_cell_select; }
            set
            {
                if (value != _EMAIL_Day25_cell_select)
                {
                    _EMAIL_Day25_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day25_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_EMAIL_DayOfMonth &= 0xFEFFFFFF;
                    }
                    else
                    {
                        EMAIL_Day25_cell_bkg = Brushes.LightBlue;
                        Loc_EMAIL_DayOfMonth |= 0x01000000;
                    }
                    OnPropertyChanged(nameof(EMAIL_Day25_cell_select));
                }
            }
        }
        public Brush EMAIL_Day26_cell_bkg
        {
            get { return _EMAIL_Day26_cell_bkg; }
            set
            {
                if (value != _EMAIL_Day26_cell_bkg)
                {
                    _EMAIL_Day26_cell_bkg = value;
                    OnPropertyChanged(nameof(EMAIL_Day26_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 26 maps to bit 25. Selecting ORs in 0x02000000 and deselecting ANDs with 0xFDFFFFFF.
        /// </summary>
        public bool EMAIL_Day26_cell_select
        {
            get { return _EMAIL_Day26_cell_select; }
            set
            {
                if (value != _EMAIL_Day26_cell_select)
                {
                    _EMAIL_Day26_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day26_cell_bkg = Brushes.White;
                        Loc_EMAIL_DayOfMonth &= 0xFDFFFFFF;
                    }
                    else
                    {
                        EMAIL_Day26_cell_bkg = Brushes.LightBlue;
                        Loc_EMAIL_DayOfMonth |= 0x02000000;
                    }
                    OnPropertyChanged(nameof(EMAIL_Day26_cell_select));
                }
            }
        }
        public Brush EMAIL_Day27_cell_bkg
        {
            get { return _EMAIL_Day27_cell_bkg; }
            set
            {
                if (value != _EMAIL_Day27_cell_bkg)
                {
                    _EMAIL_Day27_cell_bkg = value;
                    OnPropertyChanged(nameof(EMAIL_Day27_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 27 maps to bit 26. Selecting ORs in 0x04000000 and deselecting ANDs with 0xFBFFFFFF.
        /// </summary>
        public bool EMAIL_Day27_cell_select
        {
            get { return _EMAIL_Day27_cell_select; }
            set
            {
                if (value != _EMAIL_Day27_cell_select)
                {
                    _EMAIL_Day27_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day27_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_EMAIL_DayOfMonth &= 0xFBFFFFFF;
                    }
                    else
                    {
                        EMAIL_Day27_cell_bkg = Brushes.LightBlue;
                        Loc_EMAIL_DayOfMonth |= 0x04000000;
                    }
                    OnPropertyChanged(nameof(EMAIL_Day27_cell_select));
                }
            }
        }
        public Brush EMAIL_Day28_cell_bkg
        {
            get { return _EMAIL_Day28_cell_bkg; }
            set
            {
                if (value != _EMAIL_Day28_cell_bkg)
                {
                    _EMAIL_Day28_cell_bkg = value;
                    OnPropertyChanged(nameof(EMAIL_Day28_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 28 maps to bit 27. Selecting ORs in 0x08000000 and deselecting ANDs with 0xF7FFFFFF.
        /// </summary>
        public bool EMAIL_Day28_cell_select
        {
            get { return _EMAIL_Day28_cell_select; }
            set
            {
                if (value != _EMAIL_Day28_cell_select)
                {
                    _EMAIL_Day28_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day28_cell_bkg = Brushes.White;
                        Loc_EMAIL_DayOfMonth &= 0xF7FFFFFF;
                    }
                    else
                    {
                        EMAIL_Day28_cell_bkg = Brushes.LightBlue;
                        Loc_EMAIL_DayOfMonth |= 0x08000000;
                    }
                    OnPropertyChanged(nameof(EMAIL_Day28_cell_select));
                }
            }
        }
        public Brush EMAIL_Day29_cell_bkg
        {
            get { return _EMAIL_Day29_cell_bkg; }
            set
            {
                if (value != _EMAIL_Day29_cell_bkg)
                {
                    _EMAIL_Day29_cell_bkg = value;
                    OnPropertyChanged(nameof(EMAIL_Day29_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 29 maps to bit 28. Selecting ORs in 0x10000000 and deselecting ANDs with 0xEFFFFFFF.
        /// </summary>
        public bool EMAIL_Day29_cell_select
        {
            get { return _EMAIL_Day29_cell_select; }
            set
            {
                if (value != _EMAIL_Day29_cell_select)
                {
                    _EMAIL_Day29_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day29_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_EMAIL_DayOfMonth &= 0xEFFFFFFF;
                    }
                    else
                    {
                        EMAIL_Day29_cell_bkg = Brushes.LightBlue;
                        Loc_EMAIL_DayOfMonth |= 0x10000000;
                    }
                    OnPropertyChanged(nameof(EMAIL_Day29_cell_select));
                }
            }
        }
        public Brush EMAIL_Day30_cell_bkg
        {
            get { return _EMAIL_Day30_cell_bkg; }
            set
            {
                if (value != _EMAIL_Day30_cell_bkg)
                {
                    _EMAIL_Day30_cell_bkg = value;
                    OnPropertyChanged(nameof(EMAIL_Day30_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 30 maps to bit 29. Selecting ORs in 0x20000000 and deselecting ANDs with 0xDFFFFFFF.
        /// </summary>
        public bool EMAIL_Day30_cell_select
        {
            get { return _EMAIL_Day30_cell_select; }
            set
            {
                if (value != _EMAIL_Day30_cell_select)
                {
                    _EMAIL_Day30_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day30_cell_bkg = Brushes.White;
                        Loc_EMAIL_DayOfMonth &= 0xDFFFFFFF;
                    }
                    else
                    {
                        EMAIL_Day30_cell_bkg = Brushes.LightBlue;
                        Loc_EMAIL_DayOfMonth |= 0x20000000;
                    }
                    OnPropertyChanged(nameof(EMAIL_Day30_cell_select));
                }
            }
        }
        public Brush EMAIL_Day31_cell_bkg
        {
            get { return _EMAIL_Day31_cell_bkg; }
            set
            {
                if (value != _EMAIL_Day31_cell_bkg)
                {
                    _EMAIL_Day31_cell_bkg = value;
                    OnPropertyChanged(nameof(EMAIL_Day31_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 31 maps to bit 30, 0x40000000, the highest day bit. Neither the cells nor the
        /// all-days value 0x7FFFFFFF ever set bit 31.
        /// </summary>
        public bool EMAIL_Day31_cell_select
        {
            get { return _EMAIL_Day31_cell_select; }
            set
            {
                if (value != _EMAIL_Day31_cell_select)
                {
                    _EMAIL_Day31_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day31_cell_bkg = Brushes.White;
                        Loc_EMAIL_DayOfMonth &= 0xBFFFFFFF;
                    }
                    else
                    {
                        EMAIL_Day31_cell_bkg = Brushes.LightBlue;
                        Loc_EMAIL_DayOfMonth |= 0x40000000;
                    }
                    OnPropertyChanged(nameof(EMAIL_Day31_cell_select));
                }
            }
        }

        // ELOG
        private void ELOG_Init(bool FirstInit)
        {
            // As on the e-mail side, handlers are hooked only on the first init, so reset calls
            // with false do not add duplicate subscriptions.
            if (FirstInit)
            {
                CommonResources.Instance.ELOG_SchedulerTypes.CurrentChanged += ELOG_SchedulerTypes_CurrentChanged;
                CommonResources.Instance.ELOG_HourlyIntervals.CurrentChanged += ELOG_HourlyIntervals_CurrentChanged;
                CommonResources.Instance.ELOG_DayOfWeeks.CurrentChanged += ELOG_DayOfWeeks_CurrentChanged;
                CommonResources.Instance.ELOG_DayOfMonths.CurrentChanged += ELOG_DayOfMonths_CurrentChanged;
                CommonResources.Instance.ELOG_Hours.CurrentChanged += ELOG_Hours_CurrentChanged;
            }
            // The weekday clear also resets the Saturday cell before the masks drop to zero.
            ELOG_WeekDayClear();
            ELOG_DayOfMonthClear();
            ELOG_HoursClear();
            // The setters skip unchanged values, so the schedule masks are written directly below
            // to be sure they end at 0 even when a property was already 0.
            Loc_ELOG_DayOfWeek = 0;
            Loc_ELOG_DayOfMonth = 0;
            Loc_ELOG_Hour = 0;
            ELOG_Schedule.DayOfWeek = 0;
            ELOG_Schedule.DayOfMonth = 0;
            ELOG_Schedule.Hours = 0;
            // All pickers and the add button stay hidden, and all fragments stay blank, until a
            // type is chosen.
            CommonResources.Instance.ELOG_HourlyInterval_Visibility = Visibility.Collapsed;
            CommonResources.Instance.ELOG_DayOfWeek_Visibility = Visibility.Collapsed;
            CommonResources.Instance.ELOG_DayOfMonth_Visibility = Visibility.Collapsed;
            CommonResources.Instance.ELOG_Hour_Visibility = Visibility.Collapsed;
            ELOG_Add_Schedule_Visibility = Visibility.Collapsed;
            CommonResources.Instance.ELOG_HourlyIntervalTxt = string.Empty;
            CommonResources.Instance.ELOG_HourTxt = string.Empty;
            CommonResources.Instance.ELOG_DayOfWeekTxt = string.Empty;
            CommonResources.Instance.ELOG_DayOfMonthTxt = string.Empty;
            CommonResources.Instance.ELOG_ScheduleInfoBox = string.Empty;
            // The picker selections return to fixed starting values, which the handlers look up
            // once the matching pickers are shown.
            CommonResources.Instance.ELOG_SchedulerType = 0;
            CommonResources.Instance.ELOG_HourlyInterval = (uint)CommonResources.DeviceSchedulerStruct.HourlyInterval.HourlyIntervalWeb_01h;
            CommonResources.Instance.ELOG_DayOfWeek = 2;
            CommonResources.Instance.ELOG_DayOfMonth = 1;
            CommonResources.Instance.ELOG_Hour = 1;
        }

        /// <summary>
        /// On a real change, the setter stores the value, forwards it to ELOG_SetScheduleDayOfWeek
        /// (which may select the Saturday cell), then raises PropertyChanged.
        /// </summary>
        public byte Loc_ELOG_DayOfWeek
        {
            get { return _loc_ELOG_DayOfWeek; }
            set
            {
                if (value != _loc_ELOG_DayOfWeek)
                {
                    _loc_ELOG_DayOfWeek = value;
                    ELOG_SetScheduleDayOfWeek(value);
                    OnPropertyChanged(nameof(Loc_ELOG_DayOfWeek));
                }
            }
        }
        /// <summary>
        /// This is the day-of-month mask, with bit N-1 for day N. The setter forwards to
        /// ELOG_SetScheduleDayOfMonth and relies on the equality guard to end any write-back loop.
        /// </summary>
        public uint Loc_ELOG_DayOfMonth
        {
            get { return _loc_ELOG_DayOfMonth; }
            set
            {
                if (value != _loc_ELOG_DayOfMonth)
                {
                    _loc_ELOG_DayOfMonth = value;
                    ELOG_SetScheduleDayOfMonth(value);
                    OnPropertyChanged(nameof(Loc_ELOG_DayOfMonth));
                }
            }
        }
        /// <summary>
        /// This is the hours mask, forwarded to ELOG_SetScheduleHour on each real change.
        /// </summary>
        public uint Loc_ELOG_Hour
        {
            get { return _loc_ELOG_Hour; }
            set
            {
                if (value != _loc_ELOG_Hour)
                {
                    _loc_ELOG_Hour = value;
                    ELOG_SetScheduleHour(value);
                    OnPropertyChanged(nameof(Loc_ELOG_Hour));
                }
            }
        }
        /// <summary>
        /// The type-change handler makes this visible for every scheduler type except 0.
        /// </summary>
        public Visibility ELOG_Add_Schedule_Visibility
        {
            get { return _ELOG_add_Schedule_Visibility; }
            set
            {
                if (value != _ELOG_add_Schedule_Visibility)
                {
                    _ELOG_add_Schedule_Visibility = value;
                    OnPropertyChanged(nameof(ELOG_Add_Schedule_Visibility));
                }
            }
        }

        /// <summary>
        /// The command is lazily created and cached.
        /// </summary>
        public ICommand ELOG_SetScheduleType => _ELOG_SetScheduleType ??= new RelayCommand(param => ELOG_SetScheduleTypeCmd());

        /// <summary>
        /// Adds the current picker choice to the e-log schedule. Only the fragments filled for the
        /// chosen type are non-empty, and each picked value is ORed into the earlier ones rather
        /// than replacing them.
        /// </summary>
        private void ELOG_SetScheduleTypeCmd()
        {
            CommonResources.Instance.ELOG_ScheduleInfoBox = CommonResources.Instance.ELOG_SchedulerTypeTxt + CommonResources.Instance.ELOG_HourlyIntervalTxt
                                                            + CommonResources.Instance.ELOG_DayOfWeekTxt
                                                            + CommonResources.Instance.ELOG_DayOfMonthTxt
                                                            + CommonResources.Instance.ELOG_HourTxt;
            if (CommonResources.Instance.ELOG_DayOfWeekTxt != string.Empty)
            {
                Loc_ELOG_DayOfWeek |= CommonResources.Instance.ELOG_DayOfWeek;
            }
            if (CommonResources.Instance.ELOG_DayOfMonthTxt != string.Empty)
            {
                Loc_ELOG_DayOfMonth |= CommonResources.Instance.ELOG_DayOfMonth;
            }
            if (CommonResources.Instance.ELOG_HourTxt != string.Empty)
            {
                // Daily-at-hour sets all 31 day bits (0x7FFFFFFF) and all seven weekday bits
                // (0x7F) before ORing in the hour.
                if (CommonResources.Instance.ELOG_SchedulerType == (byte)CommonResources.DeviceSchedulerStruct.TypeOfScheduler.DailyAtHour)
                {
                    Loc_ELOG_DayOfMonth = 0x7FFFFFFF;
                    Loc_ELOG_DayOfWeek = 0x7F;
                }
                Loc_ELOG_Hour |= CommonResources.Instance.ELOG_Hour;
            }
            // An hourly interval fills both day masks and replaces the hours mask with the
            // interval value. Because it runs last, it overrides the hour step above.
            if (CommonResources.Instance.ELOG_HourlyIntervalTxt != string.Empty)
            {
                Loc_ELOG_DayOfMonth = 0x7FFFFFFF;
                Loc_ELOG_DayOfWeek = 0x7F;
                Loc_ELOG_Hour = CommonResources.Instance.ELOG_HourlyInterval;
            }
        }

        /// <summary>
        /// Each handler rebuilds its fragment from the collection's current value. The set-type
        /// command uses that fragment to decide whether to touch the mask.
        /// </summary>
        private void ELOG_DayOfMonths_CurrentChanged(object sender, EventArgs e)
        {
            CommonResources.Instance.ELOG_DayOfMonthTxt = KeyByValueUint32(CommonResources.Instance.DayOfMonthList, CommonResources.Instance.ELOG_DayOfMonth) + "th of month @ ";
        }
        private void ELOG_DayOfWeeks_CurrentChanged(object sender, EventArgs e)
        {
            CommonResources.Instance.ELOG_DayOfWeekTxt = KeyByValueByte(CommonResources.Instance.DayOfWeekList, CommonResources.Instance.ELOG_DayOfWeek) + " @ ";
        }
        private void ELOG_HourlyIntervals_CurrentChanged(object sender, EventArgs e)
        {
            CommonResources.Instance.ELOG_HourlyIntervalTxt = KeyByValueUint32(CommonResources.Instance.HourlyIntervalList, CommonResources.Instance.ELOG_HourlyInterval);
        }
        private void ELOG_Hours_CurrentChanged(object sender, EventArgs e)
        {
            CommonResources.Instance.ELOG_HourTxt = KeyByValueUint32(CommonResources.Instance.HoursList, CommonResources.Instance.ELOG_Hour);
        }
        /// <summary>
        /// Clearing every fragment first keeps text from the previous type out of the next add.
        /// </summary>
        private void ELOG_SchedulerTypes_CurrentChanged(object sender, EventArgs e)
        {
            CommonResources.Instance.ELOG_HourlyIntervalTxt = string.Empty;
            CommonResources.Instance.ELOG_HourTxt = string.Empty;
            CommonResources.Instance.ELOG_DayOfWeekTxt = string.Empty;
            CommonResources.Instance.ELOG_DayOfMonthTxt = string.Empty;
            byte type = CommonResources.Instance.ELOG_SchedulerType;
            // This guards the five-entry prefix array. A type above 4 returns with the fragments
            // blank and the visibilities unchanged.
            if (type > 4)
                return;
            CommonResources.Instance.ELOG_SchedulerTypeTxt = new[] { "None", "Hourly Interval, starting from 00:00, every ", "Daily @ ", "Every ", "Every " }[type];
            // Visibility by type: 1 shows the interval picker, 2 shows only the hour picker, 3
            // shows weekday and hour, and 4 shows day of month and hour.
            CommonResources.Instance.ELOG_HourlyInterval_Visibility = type == 1 ? Visibility.Visible : Visibility.Collapsed;
            CommonResources.Instance.ELOG_DayOfWeek_Visibility = type == 3 ? Visibility.Visible : Visibility.Collapsed;
            CommonResources.Instance.ELOG_DayOfMonth_Visibility = type == 4 ? Visibility.Visible : Visibility.Collapsed;
            CommonResources.Instance.ELOG_Hour_Visibility = type >= 2 ? Visibility.Visible : Visibility.Collapsed;
            ELOG_Add_Schedule_Visibility = type == 0 ? Visibility.Collapsed : Visibility.Visible;
            // The handlers are called directly so the fragments for the newly shown pickers are
            // built from their current selections.
            if (type == 1)
                ELOG_HourlyIntervals_CurrentChanged(sender, e);
            if (type == 3)
                ELOG_DayOfWeeks_CurrentChanged(sender, e);
            if (type == 4)
                ELOG_DayOfMonths_CurrentChanged(sender, e);
            if (type >= 2)
                ELOG_Hours_CurrentChanged(sender, e);
        }

        /// <summary>
        /// Saturday is the only weekday cell of the e-log grid this view model holds.
        /// </summary>
        private void ELOG_SetScheduleDayOfWeek(byte value)
        {
            // Bit 6 (value 64) selects the Saturday cell. A clear bit leaves the cell as it is, so
            // this can only select it.
            if ((value & 64) == 64)
            {
                ELOG_Saturday_cell_select = true;
            }
            // The weekday mask is stored exactly as passed, whatever the Saturday cell shows.
            ELOG_Schedule.DayOfWeek = value;
            FileNameBackground = Brushes.Yellow;
        }
        private void ELOG_WeekDayClear()
        {
            // The background is reset and the cell deselected before the mask is zeroed through
            // its property.
            ELOG_Saturday_cell_bkg = Brushes.White;
            ELOG_Saturday_cell_select = false;
            Loc_ELOG_DayOfWeek = 0;
        }
    }
}
