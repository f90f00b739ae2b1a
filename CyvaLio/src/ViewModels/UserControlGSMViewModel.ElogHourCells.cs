/*
 * Keeps two grids of toggle cells, days of the month and hours of the day, in step with the bit
 * masks Loc_ELOG_DayOfMonth and Loc_ELOG_Hour and with each cell's background brush. Every cell
 * pairs a select property with a background property: a select setter that sees a new value paints
 * the cell LightBlue or its fixed unselected colour, sets or clears one bit, and then notifies the
 * view. ELOG_SetScheduleHour drives the hour cells from a mask by selecting each flagged hour,
 * then stores the mask in ELOG_Schedule.Hours and turns FileNameBackground yellow. ELOG_HoursClear
 * deselects every hour cell and resets their brushes. To show exactly one mask, it has to run
 * before ELOG_SetScheduleHour, because setting only adds selections.
 */
using System.Windows.Media;
using PelneTia;

namespace CyvaLio.ViewModels
{
    public partial class UserControlGSMViewModel : ObservableObject
    {
        #region ELOG settings
        /// <summary>
        /// Day N of the month maps to bit N-1 of Loc_ELOG_DayOfMonth. For example, day 21 is 1
        /// &lt;&lt; 20 = 0x00100000, and the AND mask is its complement, 0xFFEFFFFF.
        /// </summary>
        public bool ELOG_Day21_cell_select
        {
            get { return _ELOG_Day21_cell_select; }
            set
            {
                // Acting only on a real change keeps the mask update and the notification from
                // firing again when the same value is set twice.
                if (value != _ELOG_Day21_cell_select)
                {
                    // The field is written before the brush and the mask change, so the getter
                    // returns the new selection from here on, including while the steps below run.
                    _ELOG_Day21_cell_select = value;

                    // An unselected day gets its own background, White or light grey, so the grid
                    // keeps its alternating pattern. Selected days are always LightBlue.
                    if (_ELOG_Day21_cell_select == false)
                    {
                        ELOG_Day21_cell_bkg = Brushes.White;
                        // Clears only this day's bit. Every other day's selection stays as it was.
                        Loc_ELOG_DayOfMonth &= 0xFFEFFFFF;
                    }
                    else
                    {
                        ELOG_Day21_cell_bkg = Brushes.LightBlue;
                        // Setting bit 20 leaves the other days as they are. With day 22 already
                        // selected the mask holds 0x00200000, and this OR makes it 0x00300000;
                        // deselecting day 21 later ANDs it back to 0x00200000.
                        Loc_ELOG_DayOfMonth |= 0x00100000;
                    }

                    // The change notification is raised after both the brush and the mask are
                    // updated, so bound views see a consistent state.
                    OnPropertyChanged("ELOG_Day21_cell_select");
                }
            }
        }

        /// <summary>
        /// A new SolidColorBrush is a different reference each time, so assigning one always passes
        /// this check and raises the notification.
        /// </summary>
        public Brush ELOG_Day22_cell_bkg
        {
            get { return _ELOG_Day22_cell_bkg; }
            set
            {
                if (value != _ELOG_Day22_cell_bkg)
                {
                    _ELOG_Day22_cell_bkg = value;
                    // The event names the property by a string literal, so renaming the property
                    // needs this string changed too, or the notification no longer matches the
                    // property.
                    OnPropertyChanged("ELOG_Day22_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 22 shows light grey (240,240,240) when unselected, where day 21 shows White, so
        /// neighbouring unselected days differ in colour.
        /// </summary>
        public bool ELOG_Day22_cell_select
        {
            get { return _ELOG_Day22_cell_select; }
            set
            {
                // Setting the value it already holds does nothing at all: the mask keeps its bit
                // and no notification is raised. For example, selecting day 22 twice ORs
                // 0x00200000 in only once.
                if (value != _ELOG_Day22_cell_select)
                {
                    _ELOG_Day22_cell_select = value;

                    if (_ELOG_Day22_cell_select == false)
                    {
                        // Because a new brush is built here each time, every deselection of day 22
                        // raises two notifications: first the background's, then the selection's.
                        ELOG_Day22_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // Day 22 is bit 21: 0x00200000, with complement 0xFFDFFFFF.
                        Loc_ELOG_DayOfMonth &= 0xFFDFFFFF;
                    }
                    else
                    {
                        ELOG_Day22_cell_bkg = Brushes.LightBlue;
                        // ORs in bit 21 alone. Starting from 0x00100000 (day 21 only), the mask
                        // becomes 0x00300000.
                        Loc_ELOG_DayOfMonth |= 0x00200000;
                    }

                    OnPropertyChanged("ELOG_Day22_cell_select");
                }
            }
        }

        /// <summary>
        /// A change-notifying holder for day 23's colour. ELOG_Day23_cell_select is the only code
        /// here that writes it.
        /// </summary>
        public Brush ELOG_Day23_cell_bkg
        {
            get { return _ELOG_Day23_cell_bkg; }
            set
            {
                if (value != _ELOG_Day23_cell_bkg)
                {
                    _ELOG_Day23_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day23_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 23 is bit 22: selecting ORs 0x00400000 and deselecting ANDs its complement
        /// 0xFFBFFFFF. Unselected it shows White, like day 21.
        /// </summary>
        public bool ELOG_Day23_cell_select
        {
            get { return _ELOG_Day23_cell_select; }
            set
            {
                if (value != _ELOG_Day23_cell_select)
                {
                    _ELOG_Day23_cell_select = value;

                    if (_ELOG_Day23_cell_select == false)
                    {
                        ELOG_Day23_cell_bkg = Brushes.White;
                        Loc_ELOG_DayOfMonth &= 0xFFBFFFFF;
                    }
                    else
                    {
                        ELOG_Day23_cell_bkg = Brushes.LightBlue;
                        // For example, a mask of 0x00300000 (days 21 and 22) becomes 0x00700000.
                        Loc_ELOG_DayOfMonth |= 0x00400000;
                    }

                    OnPropertyChanged("ELOG_Day23_cell_select");
                }
            }
        }

        /// <summary>
        /// Written only by ELOG_Day24_cell_select in this code, with either LightBlue or a new
        /// light grey brush.
        /// </summary>
        public Brush ELOG_Day24_cell_bkg
        {
            get { return _ELOG_Day24_cell_bkg; }
            set
            {
                if (value != _ELOG_Day24_cell_bkg)
                {
                    _ELOG_Day24_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day24_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 24 is bit 23: set with 0x00800000, cleared with its complement 0xFF7FFFFF.
        /// </summary>
        public bool ELOG_Day24_cell_select
        {
            get { return _ELOG_Day24_cell_select; }
            set
            {
                if (value != _ELOG_Day24_cell_select)
                {
                    _ELOG_Day24_cell_select = value;

                    if (_ELOG_Day24_cell_select == false)
                    {
                        // Days 24 and 25 are both light grey when unselected, so the day colours
                        // do not strictly alternate either.
                        ELOG_Day24_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_ELOG_DayOfMonth &= 0xFF7FFFFF;
                    }
                    else
                    {
                        ELOG_Day24_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_DayOfMonth |= 0x00800000;
                    }

                    OnPropertyChanged("ELOG_Day24_cell_select");
                }
            }
        }

        /// <summary>
        /// Written only by ELOG_Day25_cell_select, with LightBlue or a new light grey brush.
        /// </summary>
        public Brush ELOG_Day25_cell_bkg
        {
            get { return _ELOG_Day25_cell_bkg; }
            set
            {
                if (value != _ELOG_Day25_cell_bkg)
                {
                    _ELOG_Day25_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day25_cell_bkg");
                }
            }
        }

        public bool ELOG_Day25_cell_select
        {
            get { return _ELOG_Day25_cell_select; }
            set
            {
                if (value != _ELOG_Day25_cell_select)
                {
                    _ELOG_Day25_cell_select = value;

                    if (_ELOG_Day25_cell_select == false)
                    {
                        ELOG_Day25_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // Day 25 is bit 24: 0x01000000. This is the first day above the 24 bits
                        // that the hour mask uses.
                        Loc_ELOG_DayOfMonth &= 0xFEFFFFFF;
                    }
                    else
                    {
                        ELOG_Day25_cell_bkg = Brushes.LightBlue;
                        // 0x01000000 is 1 << 24, the bit for day 25.
                        Loc_ELOG_DayOfMonth |= 0x01000000;
                    }

                    OnPropertyChanged("ELOG_Day25_cell_select");
                }
            }
        }

        /// <summary>
        /// Written only by ELOG_Day26_cell_select, with White or LightBlue.
        /// </summary>
        public Brush ELOG_Day26_cell_bkg
        {
            get { return _ELOG_Day26_cell_bkg; }
            set
            {
                if (value != _ELOG_Day26_cell_bkg)
                {
                    _ELOG_Day26_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day26_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 26 is bit 25: 0x02000000, whose complement 0xFDFFFFFF clears it. Unselected it is
        /// White.
        /// </summary>
        public bool ELOG_Day26_cell_select
        {
            get { return _ELOG_Day26_cell_select; }
            set
            {
                if (value != _ELOG_Day26_cell_select)
                {
                    _ELOG_Day26_cell_select = value;

                    if (_ELOG_Day26_cell_select == false)
                    {
                        ELOG_Day26_cell_bkg = Brushes.White;
                        Loc_ELOG_DayOfMonth &= 0xFDFFFFFF;
                    }
                    else
                    {
                        ELOG_Day26_cell_bkg = Brushes.LightBlue;
                        // With days 21 to 25 already set, those bits read 0x01F00000, and this OR
                        // makes them 0x03F00000.
                        Loc_ELOG_DayOfMonth |= 0x02000000;
                    }

                    OnPropertyChanged("ELOG_Day26_cell_select");
                }
            }
        }

        public Brush ELOG_Day27_cell_bkg
        {
            get { return _ELOG_Day27_cell_bkg; }
            set
            {
                if (value != _ELOG_Day27_cell_bkg)
                {
                    _ELOG_Day27_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day27_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 27 is bit 26: 0x04000000, cleared by 0xFBFFFFFF. Unselected it is light grey.
        /// </summary>
        public bool ELOG_Day27_cell_select
        {
            get { return _ELOG_Day27_cell_select; }
            set
            {
                if (value != _ELOG_Day27_cell_select)
                {
                    _ELOG_Day27_cell_select = value;

                    if (_ELOG_Day27_cell_select == false)
                    {
                        ELOG_Day27_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_ELOG_DayOfMonth &= 0xFBFFFFFF;
                    }
                    else
                    {
                        ELOG_Day27_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_DayOfMonth |= 0x04000000;
                    }

                    OnPropertyChanged("ELOG_Day27_cell_select");
                }
            }
        }

        public Brush ELOG_Day28_cell_bkg
        {
            get { return _ELOG_Day28_cell_bkg; }
            set
            {
                if (value != _ELOG_Day28_cell_bkg)
                {
                    _ELOG_Day28_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day28_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 28 is bit 27: 0x08000000, cleared by 0xF7FFFFFF. Unselected it is White.
        /// </summary>
        public bool ELOG_Day28_cell_select
        {
            get { return _ELOG_Day28_cell_select; }
            set
            {
                if (value != _ELOG_Day28_cell_select)
                {
                    _ELOG_Day28_cell_select = value;

                    if (_ELOG_Day28_cell_select == false)
                    {
                        ELOG_Day28_cell_bkg = Brushes.White;
                        Loc_ELOG_DayOfMonth &= 0xF7FFFFFF;
                    }
                    else
                    {
                        ELOG_Day28_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_DayOfMonth |= 0x08000000;
                    }

                    OnPropertyChanged("ELOG_Day28_cell_select");
                }
            }
        }

        public Brush ELOG_Day29_cell_bkg
        {
            get { return _ELOG_Day29_cell_bkg; }
            set
            {
                if (value != _ELOG_Day29_cell_bkg)
                {
                    _ELOG_Day29_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day29_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 29 is bit 28: 0x10000000, cleared by 0xEFFFFFFF. Unselected it is light grey.
        /// </summary>
        public bool ELOG_Day29_cell_select
        {
            get { return _ELOG_Day29_cell_select; }
            set
            {
                if (value != _ELOG_Day29_cell_select)
                {
                    _ELOG_Day29_cell_select = value;

                    if (_ELOG_Day29_cell_select == false)
                    {
                        ELOG_Day29_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_ELOG_DayOfMonth &= 0xEFFFFFFF;
                    }
                    else
                    {
                        ELOG_Day29_cell_bkg = Brushes.LightBlue;
                        // Days 29 to 31 use the top four bits of the mask: 0x10000000, 0x20000000
                        // and 0x40000000.
                        Loc_ELOG_DayOfMonth |= 0x10000000;
                    }

                    OnPropertyChanged("ELOG_Day29_cell_select");
                }
            }
        }

        public Brush ELOG_Day30_cell_bkg
        {
            get { return _ELOG_Day30_cell_bkg; }
            set
            {
                if (value != _ELOG_Day30_cell_bkg)
                {
                    _ELOG_Day30_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day30_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 30 is bit 29: 0x20000000, cleared by 0xDFFFFFFF. Days 30 and 31 are both White when
        /// unselected.
        /// </summary>
        public bool ELOG_Day30_cell_select
        {
            get { return _ELOG_Day30_cell_select; }
            set
            {
                if (value != _ELOG_Day30_cell_select)
                {
                    _ELOG_Day30_cell_select = value;

                    if (_ELOG_Day30_cell_select == false)
                    {
                        ELOG_Day30_cell_bkg = Brushes.White;
                        Loc_ELOG_DayOfMonth &= 0xDFFFFFFF;
                    }
                    else
                    {
                        ELOG_Day30_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_DayOfMonth |= 0x20000000;
                    }

                    OnPropertyChanged("ELOG_Day30_cell_select");
                }
            }
        }

        /// <summary>
        /// Written only by ELOG_Day31_cell_select, with White or LightBlue.
        /// </summary>
        public Brush ELOG_Day31_cell_bkg
        {
            get { return _ELOG_Day31_cell_bkg; }
            set
            {
                if (value != _ELOG_Day31_cell_bkg)
                {
                    _ELOG_Day31_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day31_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 31 is bit 30: 0x40000000. Bit 31, 0x80000000, is not touched by any day cell.
        /// </summary>
        public bool ELOG_Day31_cell_select
        {
            get { return _ELOG_Day31_cell_select; }
            set
            {
                if (value != _ELOG_Day31_cell_select)
                {
                    _ELOG_Day31_cell_select = value;

                    if (_ELOG_Day31_cell_select == false)
                    {
                        ELOG_Day31_cell_bkg = Brushes.White;
                        // 0xBFFFFFFF is the complement of 0x40000000.
                        Loc_ELOG_DayOfMonth &= 0xBFFFFFFF;
                    }
                    else
                    {
                        ELOG_Day31_cell_bkg = Brushes.LightBlue;
                        // With all of days 21 to 31 selected, their bits together read 0x7FF00000.
                        Loc_ELOG_DayOfMonth |= 0x40000000;
                    }

                    OnPropertyChanged("ELOG_Day31_cell_select");
                }
            }
        }

        /// <summary>
        /// Marks the hour cells for every bit set in value, with bit N standing for hour N (hour 0
        /// is 0x00000001, hour 23 is 0x00800000). It only ever sets cells and never clears them, so
        /// cells already selected stay selected; run ELOG_HoursClear first to show exactly the mask
        /// passed in.
        /// </summary>
        private void ELOG_SetScheduleHour(uint value)
        {
            // Each selecting setter also ORs its bit into Loc_ELOG_Hour and paints the cell
            // LightBlue. A cell that is already selected does not change, so its bit is left as it
            // is.
            if ((value & 0x00000001) == 0x00000001)
            {
                // Example: value 0x00000005 has bits 0 and 2 set, so only hours 0 and 2 are
                // selected and every other test below fails.
                ELOG_Hour00_cell_select = true;
            }

            // Each test is a separate if, not an else-if, so one value can select any number of
            // hours; 0x00FFFFFF passes all 24 tests.
            if ((value & 0x00000002) == 0x00000002)
            {
                ELOG_Hour01_cell_select = true;
            }

            if ((value & 0x00000004) == 0x00000004)
            {
                ELOG_Hour02_cell_select = true;
            }

            if ((value & 0x00000008) == 0x00000008)
            {
                ELOG_Hour03_cell_select = true;
            }

            if ((value & 0x00000010) == 0x00000010)
            {
                ELOG_Hour04_cell_select = true;
            }

            if ((value & 0x00000020) == 0x00000020)
            {
                ELOG_Hour05_cell_select = true;
            }

            if ((value & 0x00000040) == 0x00000040)
            {
                ELOG_Hour06_cell_select = true;
            }

            if ((value & 0x00000080) == 0x00000080)
            {
                ELOG_Hour07_cell_select = true;
            }

            if ((value & 0x00000100) == 0x00000100)
            {
                ELOG_Hour08_cell_select = true;
            }

            if ((value & 0x00000200) == 0x00000200)
            {
                ELOG_Hour09_cell_select = true;
            }

            // Hour 10 is 0x00000400, which is 1 << 10 or 1024.
            if ((value & 0x00000400) == 0x00000400)
            {
                ELOG_Hour10_cell_select = true;
            }

            if ((value & 0x00000800) == 0x00000800)
            {
                ELOG_Hour11_cell_select = true;
            }

            // Hour 12, 0x00001000, is the first bit of the upper half; hours 12 to 23 together
            // occupy 0x00FFF000.
            if ((value & 0x00001000) == 0x00001000)
            {
                ELOG_Hour12_cell_select = true;
            }

            if ((value & 0x00002000) == 0x00002000)
            {
                ELOG_Hour13_cell_select = true;
            }

            if ((value & 0x00004000) == 0x00004000)
            {
                ELOG_Hour14_cell_select = true;
            }

            if ((value & 0x00008000) == 0x00008000)
            {
                ELOG_Hour15_cell_select = true;
            }

            if ((value & 0x00010000) == 0x00010000)
            {
                ELOG_Hour16_cell_select = true;
            }

            if ((value & 0x00020000) == 0x00020000)
            {
                ELOG_Hour17_cell_select = true;
            }

            if ((value & 0x00040000) == 0x00040000)
            {
                ELOG_Hour18_cell_select = true;
            }

            if ((value & 0x00080000) == 0x00080000)
            {
                ELOG_Hour19_cell_select = true;
            }

            if ((value & 0x00100000) == 0x00100000)
            {
                ELOG_Hour20_cell_select = true;
            }

            if ((value & 0x00200000) == 0x00200000)
            {
                ELOG_Hour21_cell_select = true;
            }

            if ((value & 0x00400000) == 0x00400000)
            {
                // Hour 22 is 0x00400000. Together with hour 23, all hour bits make up 0x00FFFFFF.
                ELOG_Hour22_cell_select = true;
            }

            // A value of 0 passes none of these tests, yet the method still stores 0 in
            // ELOG_Schedule.Hours and marks the file name yellow.
            if ((value & 0x00800000) == 0x00800000)
            {
                // Bits 24 to 31 have no cell. They are ignored here but still kept in
                // ELOG_Schedule.Hours below.
                ELOG_Hour23_cell_select = true;
            }

            // The whole value is stored as given, including any bits above hour 23. For example,
            // 0x01000001 selects only hour 0 but stores 0x01000001.
            this.ELOG_Schedule.Hours = value;
            // Yellow marks the file name as having unsaved changes.
            FileNameBackground = Brushes.Yellow;
        }

        /// <summary>
        /// Resets every hour cell to unselected. The colours alternate between White and light grey
        /// (240,240,240) in a fixed pattern that is not simply odd and even.
        /// </summary>
        private void ELOG_HoursClear()
        {
            // The backgrounds are set first and explicitly because a select setter does nothing
            // when its value is unchanged. A cell that is already deselected would otherwise keep
            // whatever brush it had.
            ELOG_Hour00_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            // The grey cells get a new brush object on each call, while the White cells reuse
            // Brushes.White.
            ELOG_Hour01_cell_bkg = Brushes.White;
            ELOG_Hour02_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            ELOG_Hour03_cell_bkg = Brushes.White;
            ELOG_Hour04_cell_bkg = Brushes.White;
            ELOG_Hour05_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            ELOG_Hour06_cell_bkg = Brushes.White;
            ELOG_Hour07_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            ELOG_Hour08_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            ELOG_Hour09_cell_bkg = Brushes.White;
            ELOG_Hour10_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            ELOG_Hour11_cell_bkg = Brushes.White;
            // From hour 12 on, each colour is the opposite of the hour twelve earlier: hour 0 is
            // grey and hour 12 White, hour 3 White and hour 15 grey, hour 11 White and hour 23
            // grey.
            ELOG_Hour12_cell_bkg = Brushes.White;
            ELOG_Hour13_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            ELOG_Hour14_cell_bkg = Brushes.White;
            ELOG_Hour15_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            ELOG_Hour16_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            ELOG_Hour17_cell_bkg = Brushes.White;
            ELOG_Hour18_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            ELOG_Hour19_cell_bkg = Brushes.White;
            ELOG_Hour20_cell_bkg = Brushes.White;
            ELOG_Hour21_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            ELOG_Hour22_cell_bkg = Brushes.White;
            ELOG_Hour23_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));

            // Each deselection that changes the value clears that hour's bit in Loc_ELOG_Hour.
            // Cells that were already false leave their bit alone.
            ELOG_Hour00_cell_select = false;
            // For a cell that was selected, its setter assigns the unselected brush a second time.
            // For example, hour 0 gets yet another new grey brush and raises its background
            // notification again.
            ELOG_Hour01_cell_select = false;
            ELOG_Hour02_cell_select = false;
            ELOG_Hour03_cell_select = false;
            ELOG_Hour04_cell_select = false;
            ELOG_Hour05_cell_select = false;
            ELOG_Hour06_cell_select = false;
            ELOG_Hour07_cell_select = false;
            ELOG_Hour08_cell_select = false;
            ELOG_Hour09_cell_select = false;
            ELOG_Hour10_cell_select = false;
            ELOG_Hour11_cell_select = false;
            ELOG_Hour12_cell_select = false;
            ELOG_Hour13_cell_select = false;
            ELOG_Hour14_cell_select = false;
            ELOG_Hour15_cell_select = false;
            ELOG_Hour16_cell_select = false;
            ELOG_Hour17_cell_select = false;
            ELOG_Hour18_cell_select = false;
            ELOG_Hour19_cell_select = false;
            ELOG_Hour20_cell_select = false;
            ELOG_Hour21_cell_select = false;
            ELOG_Hour22_cell_select = false;
            // Unlike ELOG_SetScheduleHour, this method leaves ELOG_Schedule.Hours and
            // FileNameBackground untouched, so clearing the grid alone neither changes the stored
            // schedule nor marks the file.
            ELOG_Hour23_cell_select = false;
        }

        /// <summary>
        /// Written by ELOG_HoursClear and ELOG_Hour00_cell_select, in both cases with a new light
        /// grey brush or LightBlue.
        /// </summary>
        public Brush ELOG_Hour00_cell_bkg
        {
            get { return _ELOG_Hour00_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour00_cell_bkg)
                {
                    _ELOG_Hour00_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour00_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Hour N maps to bit N of Loc_ELOG_Hour. For example, hour 0 is 0x00000001 and hour 11 is
        /// 0x00000800.
        /// </summary>
        public bool ELOG_Hour00_cell_select
        {
            get { return _ELOG_Hour00_cell_select; }
            set
            {
                // A repeated value is ignored. Because of this, ELOG_SetScheduleHour leaves an
                // already selected hour alone and ELOG_HoursClear leaves an already cleared one
                // alone.
                if (value != _ELOG_Hour00_cell_select)
                {
                    _ELOG_Hour00_cell_select = value;

                    if (_ELOG_Hour00_cell_select == false)
                    {
                        // Hour cells use the same alternating unselected colours as
                        // ELOG_HoursClear, so deselecting a cell here gives it the same brush
                        // colour that clearing all hours would.
                        ELOG_Hour00_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // 0xFFFFFFFE clears bit 0 only.
                        Loc_ELOG_Hour &= 0xFFFFFFFE;
                    }
                    else
                    {
                        ELOG_Hour00_cell_bkg = Brushes.LightBlue;
                        // For example, a mask of 0x00000004 (hour 2) becomes 0x00000005.
                        Loc_ELOG_Hour |= 0x00000001;
                    }

                    OnPropertyChanged("ELOG_Hour00_cell_select");
                }
            }
        }

        public Brush ELOG_Hour01_cell_bkg
        {
            get { return _ELOG_Hour01_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour01_cell_bkg)
                {
                    _ELOG_Hour01_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour01_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Hour 1 is bit 1: selecting ORs 0x00000002, deselecting ANDs 0xFFFFFFFD. Unselected it is
        /// White.
        /// </summary>
        public bool ELOG_Hour01_cell_select
        {
            get { return _ELOG_Hour01_cell_select; }
            set
            {
                if (value != _ELOG_Hour01_cell_select)
                {
                    _ELOG_Hour01_cell_select = value;

                    if (_ELOG_Hour01_cell_select == false)
                    {
                        ELOG_Hour01_cell_bkg = Brushes.White;
                        // For example, a mask of 0x00000003 (hours 0 and 1) becomes 0x00000001,
                        // which leaves hour 0 selected.
                        Loc_ELOG_Hour &= 0xFFFFFFFD;
                    }
                    else
                    {
                        ELOG_Hour01_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0x00000002;
                    }

                    OnPropertyChanged("ELOG_Hour01_cell_select");
                }
            }
        }

        public Brush ELOG_Hour02_cell_bkg
        {
            get { return _ELOG_Hour02_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour02_cell_bkg)
                {
                    _ELOG_Hour02_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour02_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Hour 2 is bit 2: 0x00000004, cleared by 0xFFFFFFFB. Unselected it is light grey.
        /// </summary>
        public bool ELOG_Hour02_cell_select
        {
            get { return _ELOG_Hour02_cell_select; }
            set
            {
                if (value != _ELOG_Hour02_cell_select)
                {
                    _ELOG_Hour02_cell_select = value;

                    if (_ELOG_Hour02_cell_select == false)
                    {
                        ELOG_Hour02_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_ELOG_Hour &= 0xFFFFFFFB;
                    }
                    else
                    {
                        ELOG_Hour02_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0x00000004;
                    }

                    OnPropertyChanged("ELOG_Hour02_cell_select");
                }
            }
        }

        public Brush ELOG_Hour03_cell_bkg
        {
            get { return _ELOG_Hour03_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour03_cell_bkg)
                {
                    _ELOG_Hour03_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour03_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Hour 3 is bit 3: 0x00000008, cleared by 0xFFFFFFF7. Unselected it is White.
        /// </summary>
        public bool ELOG_Hour03_cell_select
        {
            get { return _ELOG_Hour03_cell_select; }
            set
            {
                if (value != _ELOG_Hour03_cell_select)
                {
                    _ELOG_Hour03_cell_select = value;

                    if (_ELOG_Hour03_cell_select == false)
                    {
                        ELOG_Hour03_cell_bkg = Brushes.White;
                        Loc_ELOG_Hour &= 0xFFFFFFF7;
                    }
                    else
                    {
                        ELOG_Hour03_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0x00000008;
                    }

                    OnPropertyChanged("ELOG_Hour03_cell_select");
                }
            }
        }

        public Brush ELOG_Hour04_cell_bkg
        {
            get { return _ELOG_Hour04_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour04_cell_bkg)
                {
                    _ELOG_Hour04_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour04_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Hour 4 is bit 4: 0x00000010, cleared by 0xFFFFFFEF. Unselected it is White, the same as
        /// hour 3.
        /// </summary>
        public bool ELOG_Hour04_cell_select
        {
            get { return _ELOG_Hour04_cell_select; }
            set
            {
                if (value != _ELOG_Hour04_cell_select)
                {
                    _ELOG_Hour04_cell_select = value;

                    if (_ELOG_Hour04_cell_select == false)
                    {
                        ELOG_Hour04_cell_bkg = Brushes.White;
                        Loc_ELOG_Hour &= 0xFFFFFFEF;
                    }
                    else
                    {
                        ELOG_Hour04_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0x00000010;
                    }

                    OnPropertyChanged("ELOG_Hour04_cell_select");
                }
            }
        }

        public Brush ELOG_Hour05_cell_bkg
        {
            get { return _ELOG_Hour05_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour05_cell_bkg)
                {
                    _ELOG_Hour05_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour05_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Hour 5 is bit 5: 0x00000020, cleared by 0xFFFFFFDF. Unselected it is light grey.
        /// </summary>
        public bool ELOG_Hour05_cell_select
        {
            get { return _ELOG_Hour05_cell_select; }
            set
            {
                if (value != _ELOG_Hour05_cell_select)
                {
                    _ELOG_Hour05_cell_select = value;

                    if (_ELOG_Hour05_cell_select == false)
                    {
                        ELOG_Hour05_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_ELOG_Hour &= 0xFFFFFFDF;
                    }
                    else
                    {
                        ELOG_Hour05_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0x00000020;
                    }

                    OnPropertyChanged("ELOG_Hour05_cell_select");
                }
            }
        }

        public Brush ELOG_Hour06_cell_bkg
        {
            get { return _ELOG_Hour06_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour06_cell_bkg)
                {
                    _ELOG_Hour06_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour06_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Hour 6 is bit 6: 0x00000040, cleared by 0xFFFFFFBF. Unselected it is White.
        /// </summary>
        public bool ELOG_Hour06_cell_select
        {
            get { return _ELOG_Hour06_cell_select; }
            set
            {
                if (value != _ELOG_Hour06_cell_select)
                {
                    _ELOG_Hour06_cell_select = value;

                    if (_ELOG_Hour06_cell_select == false)
                    {
                        ELOG_Hour06_cell_bkg = Brushes.White;
                        Loc_ELOG_Hour &= 0xFFFFFFBF;
                    }
                    else
                    {
                        ELOG_Hour06_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0x00000040;
                    }

                    OnPropertyChanged("ELOG_Hour06_cell_select");
                }
            }
        }

        public Brush ELOG_Hour07_cell_bkg
        {
            get { return _ELOG_Hour07_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour07_cell_bkg)
                {
                    _ELOG_Hour07_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour07_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Hour 7 is bit 7: 0x00000080, cleared by 0xFFFFFF7F. Unselected it is light grey, as is
        /// hour 8.
        /// </summary>
        public bool ELOG_Hour07_cell_select
        {
            get { return _ELOG_Hour07_cell_select; }
            set
            {
                if (value != _ELOG_Hour07_cell_select)
                {
                    _ELOG_Hour07_cell_select = value;

                    if (_ELOG_Hour07_cell_select == false)
                    {
                        ELOG_Hour07_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_ELOG_Hour &= 0xFFFFFF7F;
                    }
                    else
                    {
                        ELOG_Hour07_cell_bkg = Brushes.LightBlue;
                        // Hours 0 to 7 fill the lowest byte; with all of them selected that byte
                        // reads 0x000000FF.
                        Loc_ELOG_Hour |= 0x00000080;
                    }

                    OnPropertyChanged("ELOG_Hour07_cell_select");
                }
            }
        }

        public Brush ELOG_Hour08_cell_bkg
        {
            get { return _ELOG_Hour08_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour08_cell_bkg)
                {
                    _ELOG_Hour08_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour08_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Hour 8 is bit 8: 0x00000100, the first bit of the second byte, cleared by 0xFFFFFEFF.
        /// Unselected it is light grey.
        /// </summary>
        public bool ELOG_Hour08_cell_select
        {
            get { return _ELOG_Hour08_cell_select; }
            set
            {
                if (value != _ELOG_Hour08_cell_select)
                {
                    _ELOG_Hour08_cell_select = value;

                    if (_ELOG_Hour08_cell_select == false)
                    {
                        ELOG_Hour08_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_ELOG_Hour &= 0xFFFFFEFF;
                    }
                    else
                    {
                        ELOG_Hour08_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0x00000100;
                    }

                    OnPropertyChanged("ELOG_Hour08_cell_select");
                }
            }
        }

        public Brush ELOG_Hour09_cell_bkg
        {
            get { return _ELOG_Hour09_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour09_cell_bkg)
                {
                    _ELOG_Hour09_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour09_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Hour 9 is bit 9: 0x00000200, cleared by 0xFFFFFDFF. Unselected it is White.
        /// </summary>
        public bool ELOG_Hour09_cell_select
        {
            get { return _ELOG_Hour09_cell_select; }
            set
            {
                if (value != _ELOG_Hour09_cell_select)
                {
                    _ELOG_Hour09_cell_select = value;

                    if (_ELOG_Hour09_cell_select == false)
                    {
                        ELOG_Hour09_cell_bkg = Brushes.White;
                        Loc_ELOG_Hour &= 0xFFFFFDFF;
                    }
                    else
                    {
                        ELOG_Hour09_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0x00000200;
                    }

                    OnPropertyChanged("ELOG_Hour09_cell_select");
                }
            }
        }

        public Brush ELOG_Hour10_cell_bkg
        {
            get { return _ELOG_Hour10_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour10_cell_bkg)
                {
                    _ELOG_Hour10_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour10_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Hour 10 is bit 10: 0x00000400, cleared by 0xFFFFFBFF. Unselected it is light grey.
        /// </summary>
        public bool ELOG_Hour10_cell_select
        {
            get { return _ELOG_Hour10_cell_select; }
            set
            {
                if (value != _ELOG_Hour10_cell_select)
                {
                    _ELOG_Hour10_cell_select = value;

                    if (_ELOG_Hour10_cell_select == false)
                    {
                        ELOG_Hour10_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_ELOG_Hour &= 0xFFFFFBFF;
                    }
                    else
                    {
                        ELOG_Hour10_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_Hour |= 0x00000400;
                    }

                    OnPropertyChanged("ELOG_Hour10_cell_select");
                }
            }
        }

        public Brush ELOG_Hour11_cell_bkg
        {
            get { return _ELOG_Hour11_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour11_cell_bkg)
                {
                    _ELOG_Hour11_cell_bkg = value;
                    OnPropertyChanged("ELOG_Hour11_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Hour 11 is bit 11 and shows White when unselected, the opposite of hour 23's grey in
        /// ELOG_HoursClear.
        /// </summary>
        public bool ELOG_Hour11_cell_select
        {
            get { return _ELOG_Hour11_cell_select; }
            set
            {
                if (value != _ELOG_Hour11_cell_select)
                {
                    _ELOG_Hour11_cell_select = value;

                    if (_ELOG_Hour11_cell_select == false)
                    {
                        ELOG_Hour11_cell_bkg = Brushes.White;
                        // 0xFFFFF7FF is the complement of 0x00000800, which is hour 11.
                        Loc_ELOG_Hour &= 0xFFFFF7FF;
                    }
                    else
                    {
                        ELOG_Hour11_cell_bkg = Brushes.LightBlue;
                        // With hours 0 to 11 all selected, the low twelve bits read 0x00000FFF.
                        Loc_ELOG_Hour |= 0x00000800;
                    }

                    OnPropertyChanged("ELOG_Hour11_cell_select");
                }
            }
        }

        /// <summary>
        /// Like the other background properties, this compares brushes by reference. Two equal
        /// colours held in different brush objects still count as a change.
        /// </summary>
        public Brush ELOG_Hour12_cell_bkg
        {
            get { return _ELOG_Hour12_cell_bkg; }
            set
            {
                if (value != _ELOG_Hour12_cell_bkg)
                {
                    _ELOG_Hour12_cell_bkg = value;
                    // Notifies under the literal name ELOG_Hour12_cell_bkg, which has to stay
                    // equal to the property name for the view to pick up the change.
                    OnPropertyChanged("ELOG_Hour12_cell_bkg");
                }
            }
        }

        #endregion ELOG settings
    }
}
