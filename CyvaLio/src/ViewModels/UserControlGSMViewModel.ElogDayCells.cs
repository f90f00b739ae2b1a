/*
 * Backs the ELOG schedule's clickable day grid with bindable properties, where each *_cell_select
 * property keeps three things in step: its bool, its cell's background brush, and one bit of a
 * shared local mask. Saturday uses bit 6 of Loc_ELOG_DayOfWeek, and day N uses bit N-1 of
 * Loc_ELOG_DayOfMonth. Selecting a cell paints it LightBlue and sets its bit; deselecting restores
 * that day's fixed resting color (white or F0F0F0 gray) and clears the bit.
 * ELOG_SetScheduleDayOfMonth goes the other way, selecting a cell for each set bit of a mask,
 * which also sets the matching local mask bits, and then copies the mask into
 * ELOG_Schedule.DayOfMonth. It only ever selects, so ELOG_DayOfMonthClear has to run first for the
 * cells to match the new mask exactly.
 */
using System;
using System.Windows.Media;

namespace CyvaLio.ViewModels
{
    public partial class UserControlGSMViewModel:ObservableObject
    {
        /*****************************************************************/
        /**********         ELOG Schedule DayOfWeek Cell        **********/
        /*****************************************************************/
        public Brush ELOG_Saturday_cell_bkg
        {
            get
            {
                return _ELOG_saturday_cell_bkg;
            }

            // The check compares brush references. Assigning the same brush object again raises
            // nothing, while a different brush object raises the notification even if its color is
            // identical. The string must match the property name exactly, or bindings on the cell
            // background will not refresh.
            set
            {
                if (value != _ELOG_saturday_cell_bkg)
                {
                    _ELOG_saturday_cell_bkg = value;
                    OnPropertyChanged("ELOG_Saturday_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Saturday's selection state. This setter is what keeps the cell color and bit 6 (0x40) of
        /// Loc_ELOG_DayOfWeek in line with the bool, so code that needs the mask updated must
        /// assign this property and not its backing field.
        /// </summary>
        public bool ELOG_Saturday_cell_select
        {
            get
            {
                return _ELOG_saturday_cell_select;
            }

            set
            {
                // Assigning the value already held does nothing: no repaint, no mask change and no
                // notification, so repeated clicks or reloads with the same state are cheap.
                if (value != _ELOG_saturday_cell_select)
                {
                    _ELOG_saturday_cell_select = value;
                    if (value == false)
                    {
                        // An unselected Saturday rests on plain white.
                        ELOG_Saturday_cell_bkg = Brushes.White;
                        // The 0x3F mask keeps bits 0 to 5 and zeroes bit 6; for example 0x45
                        // becomes 0x05.
                        Loc_ELOG_DayOfWeek &= 0x3F; // to clear the SATURDAY BIT
                    }
                    else
                    {
                        // Selecting paints the cell LightBlue, the highlight every cell in this
                        // grid uses, and ORs in 0x40; for example 0x05 becomes 0x45.
                        ELOG_Saturday_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_DayOfWeek |= 0x40; // to set the SATURDAY BIT
                    }

                    // Raised last, so a handler reacting to the selection change already sees the
                    // new brush and the updated Loc_ELOG_DayOfWeek.
                    OnPropertyChanged("ELOG_Saturday_cell_select");
                }
            }
        }

        /*****************************************************************/
        /**********         ELOG Schedule Day of Month Cell     **********/
        /*****************************************************************/
        private void ELOG_SetScheduleDayOfMonth( uint value )
        {
            // Tests bits 0 to 30 one at a time, bit N-1 for day N, and selects the matching cell.
            // For value 0x00000105 that is bits 0, 2 and 8, so days 1, 3 and 9 turn LightBlue. A
            // zero bit leaves its cell untouched, so a day selected earlier stays selected unless
            // ELOG_DayOfMonthClear ran first. Each selection goes through the day's setter, which
            // also ORs the same bit into Loc_ELOG_DayOfMonth.
            if ((value & 0x1) == 0x1)
            {
                ELOG_Day1_cell_select = true;
            }

            if ((value & 0x2) == 0x2)
            {
                ELOG_Day2_cell_select = true;
            }

            if ((value & 0x4) == 0x4)
            {
                ELOG_Day3_cell_select = true;
            }

            if ((value & 0x8) == 0x8)
            {
                ELOG_Day4_cell_select = true;
            }

            if ((value & 0x10) == 0x10)
            {
                ELOG_Day5_cell_select = true;
            }

            if ((value & 0x20) == 0x20)
            {
                ELOG_Day6_cell_select = true;
            }

            // Bit 6 here means day 7 of the month. It feeds Loc_ELOG_DayOfMonth and has nothing to
            // do with the 0x40 Saturday bit, which lives in the separate Loc_ELOG_DayOfWeek mask.
            if ((value & 0x40) == 0x40)
            {
                ELOG_Day7_cell_select = true;
            }

            if ((value & 0x80) == 0x80)
            {
                ELOG_Day8_cell_select = true;
            }

            if ((value & 0x100) == 0x100)
            {
                ELOG_Day9_cell_select = true;
            }

            if ((value & 0x200) == 0x200)
            {
                ELOG_Day10_cell_select = true;
            }

            if ((value & 0x400) == 0x400)
            {
                ELOG_Day11_cell_select = true;
            }

            if ((value & 0x800) == 0x800)
            {
                ELOG_Day12_cell_select = true;
            }

            if ((value & 0x1000) == 0x1000)
            {
                ELOG_Day13_cell_select = true;
            }

            if ((value & 0x2000) == 0x2000)
            {
                ELOG_Day14_cell_select = true;
            }

            if ((value & 0x4000) == 0x4000)
            {
                ELOG_Day15_cell_select = true;
            }

            // 0x8000 is bit 15, day 16, the top of the low 16 bits; the checks below continue into
            // the upper half of the value.
            if ((value & 0x8000) == 0x8000)
            {
                ELOG_Day16_cell_select = true;
            }

            if ((value & 0x10000) == 0x10000)
            {
                ELOG_Day17_cell_select = true;
            }

            if ((value & 0x20000) == 0x20000)
            {
                ELOG_Day18_cell_select = true;
            }

            if ((value & 0x40000) == 0x40000)
            {
                ELOG_Day19_cell_select = true;
            }

            if ((value & 0x80000) == 0x80000)
            {
                ELOG_Day20_cell_select = true;
            }

            if ((value & 0x100000) == 0x100000)
            {
                ELOG_Day21_cell_select = true;
            }

            if ((value & 0x200000) == 0x200000)
            {
                ELOG_Day22_cell_select = true;
            }

            if ((value & 0x400000) == 0x400000)
            {
                ELOG_Day23_cell_select = true;
            }

            if ((value & 0x800000) == 0x800000)
            {
                ELOG_Day24_cell_select = true;
            }

            if ((value & 0x1000000) == 0x1000000)
            {
                ELOG_Day25_cell_select = true;
            }

            if ((value & 0x2000000) == 0x2000000)
            {
                ELOG_Day26_cell_select = true;
            }

            if ((value & 0x4000000) == 0x4000000)
            {
                ELOG_Day27_cell_select = true;
            }

            if ((value & 0x8000000) == 0x8000000)
            {
                ELOG_Day28_cell_select = true;
            }

            if ((value & 0x10000000) == 0x10000000)
            {
                ELOG_Day29_cell_select = true;
            }

            if ((value & 0x20000000) == 0x20000000)
            {
                ELOG_Day30_cell_select = true;
            }

            // 0x40000000 is bit 30, day 31, the highest bit tested. Bit 31 (0x80000000) has no
            // cell and selects nothing.
            if ((value & 0x40000000) == 0x40000000)
            {
                ELOG_Day31_cell_select = true;
            }

            // The caller's value is stored as given, including any bit the tests above do not map
            // to a cell, rather than the rebuilt Loc_ELOG_DayOfMonth.
            ELOG_Schedule.DayOfMonth = value;
            // Yellow is assigned on every call, whether or not the stored mask actually differs
            // from what ELOG_Schedule held before.
            FileNameBackground = Brushes.Yellow;                // when a file is loaded the day of month values will be different than then was was set when a previous file was loaded so OK tob set the Yellow    
        }

        /// <summary>
        /// Returns all 31 day cells to the unselected state. Each day first gets its resting brush
        /// and then select false. If the cell was selected, its select setter also clears the day's
        /// bit in Loc_ELOG_DayOfMonth and reassigns the same color. If it was already unselected,
        /// that setter does nothing, so the explicit brush line is what repaints it. For days 1 to
        /// 20 the color matches the one each select setter uses on deselect: gray for 1, 3, 5, 8,
        /// 10, 12, 13, 15, 17 and 20, white for the rest.
        /// </summary>
        private void ELOG_DayOfMonthClear()
        {
            // Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0) is an opaque light gray. A new brush object
            // is built on every call, so the reference check in the background setter always sees
            // a change and raises a notification.
            ELOG_Day1_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
            ELOG_Day1_cell_select = false;
            ELOG_Day2_cell_bkg = Brushes.White;
            ELOG_Day2_cell_select = false;
            ELOG_Day3_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
            ELOG_Day3_cell_select = false;
            ELOG_Day4_cell_bkg = Brushes.White;
            ELOG_Day4_cell_select = false;
            ELOG_Day5_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
            ELOG_Day5_cell_select = false;
            ELOG_Day6_cell_bkg = Brushes.White;
            ELOG_Day6_cell_select = false;
            ELOG_Day7_cell_bkg = Brushes.White;
            ELOG_Day7_cell_select = false;
            ELOG_Day8_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
            ELOG_Day8_cell_select = false;
            // Day 9's background goes through ELOG_Day9cell_bkg, the exact name that property is
            // declared with.
            ELOG_Day9cell_bkg = Brushes.White;
            ELOG_Day9_cell_select = false;
            ELOG_Day10_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
            ELOG_Day10_cell_select = false;
            ELOG_Day11_cell_bkg = Brushes.White;
            ELOG_Day11_cell_select = false;
            ELOG_Day12_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
            ELOG_Day12_cell_select = false;
            ELOG_Day13_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
            ELOG_Day13_cell_select = false;
            ELOG_Day14_cell_bkg = Brushes.White;
            ELOG_Day14_cell_select = false;
            ELOG_Day15_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
            ELOG_Day15_cell_select = false;
            ELOG_Day16_cell_bkg = Brushes.White;
            ELOG_Day16_cell_select = false;
            ELOG_Day17_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
            ELOG_Day17_cell_select = false;
            ELOG_Day18_cell_bkg = Brushes.White;
            ELOG_Day18_cell_select = false;
            ELOG_Day19_cell_bkg = Brushes.White;
            ELOG_Day19_cell_select = false;
            ELOG_Day20_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
            ELOG_Day20_cell_select = false;
            ELOG_Day21_cell_bkg = Brushes.White;
            ELOG_Day21_cell_select = false;
            ELOG_Day22_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
            ELOG_Day22_cell_select = false;
            ELOG_Day23_cell_bkg = Brushes.White;
            ELOG_Day23_cell_select = false;
            ELOG_Day24_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
            ELOG_Day24_cell_select = false;
            ELOG_Day25_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
            ELOG_Day25_cell_select = false;
            ELOG_Day26_cell_bkg = Brushes.White;
            ELOG_Day26_cell_select = false;
            ELOG_Day27_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
            ELOG_Day27_cell_select = false;
            ELOG_Day28_cell_bkg = Brushes.White;
            ELOG_Day28_cell_select = false;
            ELOG_Day29_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
            ELOG_Day29_cell_select = false;
            ELOG_Day30_cell_bkg = Brushes.White;
            ELOG_Day30_cell_select = false;
            // Day 31 is the last cell reset. Nothing here changes bit 31 of Loc_ELOG_DayOfMonth,
            // which has no cell.
            ELOG_Day31_cell_bkg = Brushes.White;
            ELOG_Day31_cell_select = false;
        }



        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #1      **********/
        /*************************************************************/

        public Brush ELOG_Day1_cell_bkg
        {
            get
            {
                return _ELOG_Day1_cell_bkg;
            }

            // Same reference check as the other background setters: only a different brush object
            // raises ELOG_Day1_cell_bkg.
            set
            {
                if (value != _ELOG_Day1_cell_bkg)
                {
                    _ELOG_Day1_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day1_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 1's selection, tied to bit 0 (0x00000001) of Loc_ELOG_DayOfMonth. Assigning this
        /// property is what keeps the cell color and that bit together.
        /// </summary>
        public bool ELOG_Day1_cell_select
        {
            get
            {
                return _ELOG_Day1_cell_select;
            }

            set
            {
                if (value != _ELOG_Day1_cell_select)
                {
                    _ELOG_Day1_cell_select = value;
                    // 0xFFFFFFFE is the complement of 0x00000001, so only bit 0 is cleared; for
                    // example 0x00000007 becomes 0x00000006.
                    if (value == false)
                    {
                        // Unselected day 1 rests on the F0F0F0 gray, the same color
                        // ELOG_DayOfMonthClear assigns it.
                        ELOG_Day1_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
                        Loc_ELOG_DayOfMonth &= 0xFFFFFFFE; // to clear DayOfMonth 1 Select BIT
                    }
                    else
                    {
                        // Every selected cell uses LightBlue, whatever its resting color.
                        ELOG_Day1_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_DayOfMonth |= 0x00000001; // to set DayOfMonth 1 Select BIT
                    }

                    // Raised after the brush and mask bit have changed, so listeners see a
                    // consistent state.
                    OnPropertyChanged("ELOG_Day1_cell_select");
                }
            }
        }


        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #2      **********/
        /*************************************************************/

        public Brush ELOG_Day2_cell_bkg
        {
            get
            {
                return _ELOG_Day2_cell_bkg;
            }

            // Assigned by day 2's select setter and by ELOG_DayOfMonthClear; an equal reference is
            // ignored.
            set
            {
                if (value != _ELOG_Day2_cell_bkg)
                {
                    _ELOG_Day2_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day2_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 2 maps to bit 1 (0x00000002) of Loc_ELOG_DayOfMonth and rests on white when
        /// unselected.
        /// </summary>
        public bool ELOG_Day2_cell_select
        {
            get
            {
                return _ELOG_Day2_cell_select;
            }

            set
            {
                if (value != _ELOG_Day2_cell_select)
                {
                    _ELOG_Day2_cell_select = value;
                    if (value == false)
                    {
                        // Clearing with 0xFFFFFFFD drops only bit 1; for example 0x00000003 (days
                        // 1 and 2) becomes 0x00000001.
                        ELOG_Day2_cell_bkg = Brushes.White;
                        Loc_ELOG_DayOfMonth &= 0xFFFFFFFD; // to clear DayOfMonth 2 Select BIT
                    }
                    else
                    {
                        ELOG_Day2_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_DayOfMonth |= 0x00000002; // to set DayOfMonth 2 Select BIT
                    }

                    OnPropertyChanged("ELOG_Day2_cell_select");
                }
            }
        }

        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #3      **********/
        /*************************************************************/
        public Brush ELOG_Day3_cell_bkg
        {
            get
            {
                return _ELOG_Day3_cell_bkg;
            }

            set
            {
                if (value != _ELOG_Day3_cell_bkg)
                {
                    _ELOG_Day3_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day3_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 3 maps to bit 2 (0x00000004) and rests on F0F0F0 gray.
        /// </summary>
        public bool ELOG_Day3_cell_select
        {
            get
            {
                return _ELOG_Day3_cell_select;
            }

            set
            {
                if (value != _ELOG_Day3_cell_select)
                {
                    _ELOG_Day3_cell_select = value;
                    if (value == false)
                    {
                        ELOG_Day3_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
                        Loc_ELOG_DayOfMonth &= 0xFFFFFFFB; // to clear DayOfMonth 3 Select BIT
                    }
                    else
                    {
                        // Selecting day 3 on a mask of 0x00000001 gives 0x00000005.
                        ELOG_Day3_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_DayOfMonth |= 0x00000004; // to set DayOfMonth 3 Select BIT
                    }

                    OnPropertyChanged("ELOG_Day3_cell_select");
                }
            }
        }

        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #4      **********/
        /*************************************************************/
        public Brush ELOG_Day4_cell_bkg
        {
            get
            {
                return _ELOG_Day4_cell_bkg;
            }

            // Notifies only when a different brush object arrives; ELOG_DayOfMonthClear and day
            // 4's select setter both assign Brushes.White here.
            set
            {
                if (value != _ELOG_Day4_cell_bkg)
                {
                    _ELOG_Day4_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day4_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 4 maps to bit 3 (0x00000008) and rests on white.
        /// </summary>
        public bool ELOG_Day4_cell_select
        {
            get
            {
                return _ELOG_Day4_cell_select;
            }

            set
            {
                if (value != _ELOG_Day4_cell_select)
                {
                    _ELOG_Day4_cell_select = value;
                    if (value == false)
                    {
                        // 0xFFFFFFF7 clears only bit 3; for example 0x0000000F becomes 0x00000007.
                        ELOG_Day4_cell_bkg = Brushes.White;
                        Loc_ELOG_DayOfMonth &= 0xFFFFFFF7; // to clear DayOfMonth 4 Select BIT
                    }
                    else
                    {
                        ELOG_Day4_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_DayOfMonth |= 0x00000008; // to set DayOfMonth 4 Select BIT
                    }

                    OnPropertyChanged("ELOG_Day4_cell_select");
                }
            }
        }

        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #5      **********/
        /*************************************************************/
        public Brush ELOG_Day5_cell_bkg
        {
            get
            {
                return _ELOG_Day5_cell_bkg;
            }

            set
            {
                if (value != _ELOG_Day5_cell_bkg)
                {
                    _ELOG_Day5_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day5_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 5 maps to bit 4 (0x00000010) and rests on F0F0F0 gray.
        /// </summary>
        public bool ELOG_Day5_cell_select
        {
            get
            {
                return _ELOG_Day5_cell_select;
            }

            set
            {
                if (value != _ELOG_Day5_cell_select)
                {
                    _ELOG_Day5_cell_select = value;
                    if (value == false)
                    {
                        // A new gray brush object is built on each deselect, so the background
                        // notification always fires here.
                        ELOG_Day5_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
                        Loc_ELOG_DayOfMonth &= 0xFFFFFFEF; // to clear DayOfMonth 5 Select BIT
                    }
                    else
                    {
                        ELOG_Day5_cell_bkg = Brushes.LightBlue;
                        // Selecting day 5 on a mask of 0x0000000F gives 0x0000001F.
                        Loc_ELOG_DayOfMonth |= 0x00000010; // to set DayOfMonth 5 Select BIT
                    }

                    OnPropertyChanged("ELOG_Day5_cell_select");
                }
            }
        }

        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #6      **********/
        /*************************************************************/
        public Brush ELOG_Day6_cell_bkg
        {
            get
            {
                return _ELOG_Day6_cell_bkg;
            }

            set
            {
                if (value != _ELOG_Day6_cell_bkg)
                {
                    _ELOG_Day6_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day6_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 6 maps to bit 5 (0x00000020) and rests on white.
        /// </summary>
        public bool ELOG_Day6_cell_select
        {
            get
            {
                return _ELOG_Day6_cell_select;
            }

            set
            {
                if (value != _ELOG_Day6_cell_select)
                {
                    _ELOG_Day6_cell_select = value;
                    if (value == false)
                    {
                        // 0xFFFFFFDF clears only bit 5; for example 0x00000030 (days 5 and 6)
                        // becomes 0x00000010.
                        ELOG_Day6_cell_bkg = Brushes.White;
                        Loc_ELOG_DayOfMonth &= 0xFFFFFFDF; // to clear DayOfMonth 6 Select BIT
                    }
                    else
                    {
                        ELOG_Day6_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_DayOfMonth |= 0x00000020; // to set DayOfMonth 6 Select BIT
                    }

                    OnPropertyChanged("ELOG_Day6_cell_select");
                }
            }
        }

        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #7      **********/
        /*************************************************************/
        public Brush ELOG_Day7_cell_bkg
        {
            get
            {
                return _ELOG_Day7_cell_bkg;
            }

            set
            {
                if (value != _ELOG_Day7_cell_bkg)
                {
                    _ELOG_Day7_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day7_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 7 maps to bit 6 (0x00000040) of Loc_ELOG_DayOfMonth and rests on white. It shares
        /// the value 0x40 with Saturday, but in a different mask, so the two never affect each
        /// other.
        /// </summary>
        public bool ELOG_Day7_cell_select
        {
            get
            {
                return _ELOG_Day7_cell_select;
            }

            set
            {
                if (value != _ELOG_Day7_cell_select)
                {
                    _ELOG_Day7_cell_select = value;
                    if (value == false)
                    {
                        ELOG_Day7_cell_bkg = Brushes.White;
                        // 0xFFFFFFBF clears only bit 6; for example 0x00000041 becomes 0x00000001.
                        Loc_ELOG_DayOfMonth &= 0xFFFFFFBF; // to clear DayOfMonth 7 Select BIT
                    }
                    else
                    {
                        ELOG_Day7_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_DayOfMonth |= 0x00000040; // to set DayOfMonth 7 Select BIT
                    }

                    OnPropertyChanged("ELOG_Day7_cell_select");
                }
            }
        }

        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #8      **********/
        /*************************************************************/
        public Brush ELOG_Day8_cell_bkg
        {
            get
            {
                return _ELOG_Day8_cell_bkg;
            }

            set
            {
                if (value != _ELOG_Day8_cell_bkg)
                {
                    _ELOG_Day8_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day8_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 8 maps to bit 7 (0x00000080), the top bit of the lowest byte, and rests on F0F0F0
        /// gray.
        /// </summary>
        public bool ELOG_Day8_cell_select
        {
            get
            {
                return _ELOG_Day8_cell_select;
            }

            set
            {
                if (value != _ELOG_Day8_cell_select)
                {
                    _ELOG_Day8_cell_select = value;
                    if (value == false)
                    {
                        ELOG_Day8_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
                        Loc_ELOG_DayOfMonth &= 0xFFFFFF7F; // to clear DayOfMonth 8 Select BIT
                    }
                    else
                    {
                        ELOG_Day8_cell_bkg = Brushes.LightBlue;
                        // Selecting day 8 on a mask of 0x00000001 gives 0x00000081.
                        Loc_ELOG_DayOfMonth |= 0x00000080; // to set DayOfMonth 8 Select BIT
                    }

                    OnPropertyChanged("ELOG_Day8_cell_select");
                }
            }
        }

        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #9      **********/
        /*************************************************************/
        public Brush ELOG_Day9cell_bkg
        {
            get
            {
                return _ELOG_Day9cell_bkg;
            }

            // Backs day 9's cell under the name ELOG_Day9cell_bkg. The select setter,
            // ELOG_DayOfMonthClear and the notification string all use this exact spelling, so a
            // renamed binding must keep all three in step.
            set
            {
                if (value != _ELOG_Day9cell_bkg)
                {
                    _ELOG_Day9cell_bkg = value;
                    OnPropertyChanged("ELOG_Day9cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 9 maps to bit 8 (0x00000100), the first bit of the second byte, and rests on white.
        /// </summary>
        public bool ELOG_Day9_cell_select
        {
            get
            {
                return _ELOG_Day9_cell_select;
            }

            set
            {
                if (value != _ELOG_Day9_cell_select)
                {
                    _ELOG_Day9_cell_select = value;
                    if (value == false)
                    {
                        ELOG_Day9cell_bkg = Brushes.White;
                        // 0xFFFFFEFF clears only bit 8; for example 0x00000105 becomes 0x00000005.
                        Loc_ELOG_DayOfMonth &= 0xFFFFFEFF; // to clear DayOfMonth 9 Select BIT
                    }
                    else
                    {
                        ELOG_Day9cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_DayOfMonth |= 0x00000100; // to set DayOfMonth 9 Select BIT
                    }

                    OnPropertyChanged("ELOG_Day9_cell_select");
                }
            }
        }

        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #10      **********/
        /*************************************************************/
        public Brush ELOG_Day10_cell_bkg
        {
            get
            {
                return _ELOG_Day10_cell_bkg;
            }

            set
            {
                if (value != _ELOG_Day10_cell_bkg)
                {
                    _ELOG_Day10_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day10_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 10 maps to bit 9 (0x00000200) and rests on F0F0F0 gray.
        /// </summary>
        public bool ELOG_Day10_cell_select
        {
            get
            {
                return _ELOG_Day10_cell_select;
            }

            set
            {
                if (value != _ELOG_Day10_cell_select)
                {
                    _ELOG_Day10_cell_select = value;
                    if (value == false)
                    {
                        ELOG_Day10_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
                        // 0xFFFFFDFF clears only bit 9; for example 0x00000300 (days 9 and 10)
                        // becomes 0x00000100.
                        Loc_ELOG_DayOfMonth &= 0xFFFFFDFF; // to clear DayOfMonth 10 Select BIT
                    }
                    else
                    {
                        ELOG_Day10_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_DayOfMonth |= 0x00000200; // to set DayOfMonth 10 Select BIT
                    }

                    OnPropertyChanged("ELOG_Day10_cell_select");
                }
            }
        }

        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #11      **********/
        /*************************************************************/
        public Brush ELOG_Day11_cell_bkg
        {
            get
            {
                return _ELOG_Day11_cell_bkg;
            }

            set
            {
                if (value != _ELOG_Day11_cell_bkg)
                {
                    _ELOG_Day11_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day11_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 11 maps to bit 10 (0x00000400) and rests on white.
        /// </summary>
        public bool ELOG_Day11_cell_select
        {
            get
            {
                return _ELOG_Day11_cell_select;
            }

            set
            {
                if (value != _ELOG_Day11_cell_select)
                {
                    _ELOG_Day11_cell_select = value;
                    if (value == false)
                    {
                        ELOG_Day11_cell_bkg = Brushes.White;
                        Loc_ELOG_DayOfMonth &= 0xFFFFFBFF; // to clear DayOfMonth 11 Select BIT
                    }
                    else
                    {
                        ELOG_Day11_cell_bkg = Brushes.LightBlue;
                        // Selecting day 11 on a mask of 0x00000200 gives 0x00000600.
                        Loc_ELOG_DayOfMonth |= 0x00000400; // to set DayOfMonth 11 Select BIT
                    }

                    OnPropertyChanged("ELOG_Day11_cell_select");
                }
            }
        }

        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #12      **********/
        /*************************************************************/
        public Brush ELOG_Day12_cell_bkg
        {
            get
            {
                return _ELOG_Day12_cell_bkg;
            }

            set
            {
                if (value != _ELOG_Day12_cell_bkg)
                {
                    _ELOG_Day12_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day12_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 12 maps to bit 11 (0x00000800) and rests on F0F0F0 gray.
        /// </summary>
        public bool ELOG_Day12_cell_select
        {
            get
            {
                return _ELOG_Day12_cell_select;
            }

            set
            {
                if (value != _ELOG_Day12_cell_select)
                {
                    _ELOG_Day12_cell_select = value;
                    if (value == false)
                    {
                        ELOG_Day12_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
                        // 0xFFFFF7FF clears only bit 11; for example 0x00000C00 (days 11 and 12)
                        // becomes 0x00000400.
                        Loc_ELOG_DayOfMonth &= 0xFFFFF7FF; // to clear DayOfMonth 12 Select BIT
                    }
                    else
                    {
                        ELOG_Day12_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_DayOfMonth |= 0x00000800; // to set DayOfMonth 12 Select BIT
                    }

                    OnPropertyChanged("ELOG_Day12_cell_select");
                }
            }
        }

        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #13      **********/
        /*************************************************************/
        public Brush ELOG_Day13_cell_bkg
        {
            get
            {
                return _ELOG_Day13_cell_bkg;
            }

            set
            {
                if (value != _ELOG_Day13_cell_bkg)
                {
                    _ELOG_Day13_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day13_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 13 maps to bit 12 (0x00001000) and, like day 12, rests on gray.
        /// </summary>
        public bool ELOG_Day13_cell_select
        {
            get
            {
                return _ELOG_Day13_cell_select;
            }

            set
            {
                if (value != _ELOG_Day13_cell_select)
                {
                    _ELOG_Day13_cell_select = value;
                    if (value == false)
                    {
                        ELOG_Day13_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
                        Loc_ELOG_DayOfMonth &= 0xFFFFEFFF; // to clear DayOfMonth 13 Select BIT
                    }
                    else
                    {
                        ELOG_Day13_cell_bkg = Brushes.LightBlue;
                        // Selecting day 13 on a mask of 0x00000800 gives 0x00001800.
                        Loc_ELOG_DayOfMonth |= 0x00001000; // to set DayOfMonth 13 Select BIT
                    }

                    OnPropertyChanged("ELOG_Day13_cell_select");
                }
            }
        }

        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #14      **********/
        /*************************************************************/
        public Brush ELOG_Day14_cell_bkg
        {
            get
            {
                return _ELOG_Day14_cell_bkg;
            }

            set
            {
                if (value != _ELOG_Day14_cell_bkg)
                {
                    _ELOG_Day14_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day14_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 14 maps to bit 13 (0x00002000) and rests on white.
        /// </summary>
        public bool ELOG_Day14_cell_select
        {
            get
            {
                return _ELOG_Day14_cell_select;
            }

            set
            {
                if (value != _ELOG_Day14_cell_select)
                {
                    _ELOG_Day14_cell_select = value;
                    if (value == false)
                    {
                        ELOG_Day14_cell_bkg = Brushes.White;
                        // 0xFFFFDFFF clears only bit 13; for example 0x00003000 (days 13 and 14)
                        // becomes 0x00001000.
                        Loc_ELOG_DayOfMonth &= 0xFFFFDFFF; // to clear DayOfMonth 14 Select BIT
                    }
                    else
                    {
                        ELOG_Day14_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_DayOfMonth |= 0x00002000; // to set DayOfMonth 14 Select BIT
                    }

                    OnPropertyChanged("ELOG_Day14_cell_select");
                }
            }
        }

        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #15      **********/
        /*************************************************************/
        public Brush ELOG_Day15_cell_bkg
        {
            get
            {
                return _ELOG_Day15_cell_bkg;
            }

            set
            {
                if (value != _ELOG_Day15_cell_bkg)
                {
                    _ELOG_Day15_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day15_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 15 maps to bit 14 (0x00004000) and rests on F0F0F0 gray.
        /// </summary>
        public bool ELOG_Day15_cell_select
        {
            get
            {
                return _ELOG_Day15_cell_select;
            }

            set
            {
                if (value != _ELOG_Day15_cell_select)
                {
                    _ELOG_Day15_cell_select = value;
                    if (value == false)
                    {
                        ELOG_Day15_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
                        Loc_ELOG_DayOfMonth &= 0xFFFFBFFF; // to clear DayOfMonth 15 Select BIT
                    }
                    else
                    {
                        ELOG_Day15_cell_bkg = Brushes.LightBlue;
                        // Selecting day 15 on a mask of 0x00002000 gives 0x00006000.
                        Loc_ELOG_DayOfMonth |= 0x00004000; // to set DayOfMonth 15 Select BIT
                    }

                    OnPropertyChanged("ELOG_Day15_cell_select");
                }
            }
        }

        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #16      **********/
        /*************************************************************/
        public Brush ELOG_Day16_cell_bkg
        {
            get
            {
                return _ELOG_Day16_cell_bkg;
            }

            set
            {
                if (value != _ELOG_Day16_cell_bkg)
                {
                    _ELOG_Day16_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day16_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 16 maps to bit 15 (0x00008000), the top of the low 16 bits, and rests on white.
        /// </summary>
        public bool ELOG_Day16_cell_select
        {
            get
            {
                return _ELOG_Day16_cell_select;
            }

            set
            {
                if (value != _ELOG_Day16_cell_select)
                {
                    _ELOG_Day16_cell_select = value;
                    if (value == false)
                    {
                        ELOG_Day16_cell_bkg = Brushes.White;
                        // 0xFFFF7FFF clears only bit 15; for example 0x00018000 (days 16 and 17)
                        // becomes 0x00010000.
                        Loc_ELOG_DayOfMonth &= 0xFFFF7FFF; // to clear DayOfMonth 16 Select BIT
                    }
                    else
                    {
                        ELOG_Day16_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_DayOfMonth |= 0x00008000; // to set DayOfMonth 16 Select BIT
                    }

                    OnPropertyChanged("ELOG_Day16_cell_select");
                }
            }
        }

        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #17      **********/
        /*************************************************************/
        public Brush ELOG_Day17_cell_bkg
        {
            get
            {
                return _ELOG_Day17_cell_bkg;
            }

            set
            {
                if (value != _ELOG_Day17_cell_bkg)
                {
                    _ELOG_Day17_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day17_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 17 maps to bit 16 (0x00010000), the first bit of the upper half of the mask, and
        /// rests on F0F0F0 gray.
        /// </summary>
        public bool ELOG_Day17_cell_select
        {
            get
            {
                return _ELOG_Day17_cell_select;
            }

            set
            {
                if (value != _ELOG_Day17_cell_select)
                {
                    _ELOG_Day17_cell_select = value;
                    if (value == false)
                    {
                        ELOG_Day17_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
                        // 0xFFFEFFFF clears only bit 16, leaving all lower days untouched; for
                        // example 0x0001FFFF becomes 0x0000FFFF.
                        Loc_ELOG_DayOfMonth &= 0xFFFEFFFF; // to clear DayOfMonth 17 Select BIT
                    }
                    else
                    {
                        ELOG_Day17_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_DayOfMonth |= 0x00010000; // to set DayOfMonth 17 Select BIT
                    }

                    OnPropertyChanged("ELOG_Day17_cell_select");
                }
            }
        }

        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #18      **********/
        /*************************************************************/
        public Brush ELOG_Day18_cell_bkg
        {
            get
            {
                return _ELOG_Day18_cell_bkg;
            }

            set
            {
                if (value != _ELOG_Day18_cell_bkg)
                {
                    _ELOG_Day18_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day18_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 18 maps to bit 17 (0x00020000) and rests on white.
        /// </summary>
        public bool ELOG_Day18_cell_select
        {
            get
            {
                return _ELOG_Day18_cell_select;
            }

            set
            {
                if (value != _ELOG_Day18_cell_select)
                {
                    _ELOG_Day18_cell_select = value;
                    if (value == false)
                    {
                        ELOG_Day18_cell_bkg = Brushes.White;
                        Loc_ELOG_DayOfMonth &= 0xFFFDFFFF; // to clear DayOfMonth 18 Select BIT
                    }
                    else
                    {
                        ELOG_Day18_cell_bkg = Brushes.LightBlue;
                        // Selecting day 18 on a mask of 0x00010000 gives 0x00030000.
                        Loc_ELOG_DayOfMonth |= 0x00020000; // to set DayOfMonth 18 Select BIT
                    }

                    OnPropertyChanged("ELOG_Day18_cell_select");
                }
            }
        }

        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #19      **********/
        /*************************************************************/
        public Brush ELOG_Day19_cell_bkg
        {
            get
            {
                return _ELOG_Day19_cell_bkg;
            }

            set
            {
                if (value != _ELOG_Day19_cell_bkg)
                {
                    _ELOG_Day19_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day19_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 19 maps to bit 18 (0x00040000) and, like day 18, rests on white.
        /// </summary>
        public bool ELOG_Day19_cell_select
        {
            get
            {
                return _ELOG_Day19_cell_select;
            }

            set
            {
                if (value != _ELOG_Day19_cell_select)
                {
                    _ELOG_Day19_cell_select = value;
                    if (value == false)
                    {
                        ELOG_Day19_cell_bkg = Brushes.White;
                        // 0xFFFBFFFF clears only bit 18; for example 0x00060000 (days 18 and 19)
                        // becomes 0x00020000.
                        Loc_ELOG_DayOfMonth &= 0xFFFBFFFF; // to clear DayOfMonth 19 Select BIT
                    }
                    else
                    {
                        ELOG_Day19_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_DayOfMonth |= 0x00040000; // to set DayOfMonth 19 Select BIT
                    }

                    OnPropertyChanged("ELOG_Day19_cell_select");
                }
            }
        }

        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #20      **********/
        /*************************************************************/
        public Brush ELOG_Day20_cell_bkg
        {
            get
            {
                return _ELOG_Day20_cell_bkg;
            }

            set
            {
                if (value != _ELOG_Day20_cell_bkg)
                {
                    _ELOG_Day20_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day20_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 20 maps to bit 19 (0x00080000) and rests on F0F0F0 gray.
        /// </summary>
        public bool ELOG_Day20_cell_select
        {
            get
            {
                return _ELOG_Day20_cell_select;
            }

            set
            {
                if (value != _ELOG_Day20_cell_select)
                {
                    _ELOG_Day20_cell_select = value;
                    if (value == false)
                    {
                        ELOG_Day20_cell_bkg = new SolidColorBrush(Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0));
                        // 0xFFF7FFFF clears only bit 19; for example 0x000C0000 (days 19 and 20)
                        // becomes 0x00040000.
                        Loc_ELOG_DayOfMonth &= 0xFFF7FFFF; // to clear DayOfMonth 20 Select BIT
                    }
                    else
                    {
                        ELOG_Day20_cell_bkg = Brushes.LightBlue;
                        Loc_ELOG_DayOfMonth |= 0x00080000; // to set DayOfMonth 20 Select BIT
                    }

                    OnPropertyChanged("ELOG_Day20_cell_select");
                }
            }
        }

        /*************************************************************/
        /**********         ELOG Schedule Day of Month Cell #21      **********/
        /*************************************************************/
        public Brush ELOG_Day21_cell_bkg
        {
            get
            {
                return _ELOG_Day21_cell_bkg;
            }

            // Day 21's background. ELOG_DayOfMonthClear gives it white, and
            // ELOG_SetScheduleDayOfMonth selects day 21 when bit 20 (0x100000) of its value is
            // set. Like the other cells, only a different brush reference raises the notification.
            set
            {
                if (value != _ELOG_Day21_cell_bkg)
                {
                    _ELOG_Day21_cell_bkg = value;
                    OnPropertyChanged("ELOG_Day21_cell_bkg");
                }
            }
        }
    }
}
