/*
 * Keeps a grid of day-of-month cells in step with the bit mask Loc_EMAIL_DayOfMonth, where day N
 * owns bit N-1. Each day has a background brush property and a selected flag. The flag's setter is
 * what ties them together: flipping it repaints that day's cell and sets or clears its bit, then
 * raises change notifications for binding. EMAIL_DayOfMonthClear resets days 1 through 31 to their
 * idle color and unselected state, going through those same setters. Brushes are compared by
 * reference, so repainting with a newly built brush always notifies.
 */
using System.Windows.Media;

namespace CyvaLio.ViewModels
{
    public partial class UserControlGSMViewModel : ObservableObject
    {
        /// <summary>
        /// Returns every day cell to its unselected look by first assigning its idle brush directly
        /// and then setting its flag to false. For a day that was selected, the flag setter flips
        /// it, repaints with the same idle color and clears that day's mask bit. For a day already
        /// unselected, the flag assignment does nothing, so its color comes only from the brush
        /// line and its mask bit is left as it is. On a second call in a row only brush
        /// notifications can fire, because each gray brush is a new object.
        /// </summary>
        private void EMAIL_DayOfMonthClear()
        {
            // The idle colors alternate gray (ARGB 255,240,240,240) and white in runs of six days.
            // Days 1–6 start gray, 7–12 start white, 13–18 gray, 19–24 white and 25–30 gray, so on
            // a grid six cells wide they form a checkerboard. Days 1 to 23 repaint with these same
            // idle colors in their select setters, so changing one color means changing it in both
            // places.
            EMAIL_Day1_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            EMAIL_Day1_cell_select = false;
            // White cells reuse the predefined Brushes.White, while each gray cell gets its own
            // newly built SolidColorBrush.
            EMAIL_Day2_cell_bkg = Brushes.White;
            EMAIL_Day2_cell_select = false;
            EMAIL_Day3_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            EMAIL_Day3_cell_select = false;
            EMAIL_Day4_cell_bkg = Brushes.White;
            EMAIL_Day4_cell_select = false;
            EMAIL_Day5_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            EMAIL_Day5_cell_select = false;
            EMAIL_Day6_cell_bkg = Brushes.White;
            EMAIL_Day6_cell_select = false;
            EMAIL_Day7_cell_bkg = Brushes.White;
            EMAIL_Day7_cell_select = false;
            EMAIL_Day8_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            EMAIL_Day8_cell_select = false;
            EMAIL_Day9cell_bkg = Brushes.White;
            EMAIL_Day9_cell_select = false;
            EMAIL_Day10_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            EMAIL_Day10_cell_select = false;
            EMAIL_Day11_cell_bkg = Brushes.White;
            EMAIL_Day11_cell_select = false;
            EMAIL_Day12_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            EMAIL_Day12_cell_select = false;
            EMAIL_Day13_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            EMAIL_Day13_cell_select = false;
            EMAIL_Day14_cell_bkg = Brushes.White;
            EMAIL_Day14_cell_select = false;
            EMAIL_Day15_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            EMAIL_Day15_cell_select = false;
            EMAIL_Day16_cell_bkg = Brushes.White;
            EMAIL_Day16_cell_select = false;
            EMAIL_Day17_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            EMAIL_Day17_cell_select = false;
            EMAIL_Day18_cell_bkg = Brushes.White;
            EMAIL_Day18_cell_select = false;
            EMAIL_Day19_cell_bkg = Brushes.White;
            EMAIL_Day19_cell_select = false;
            EMAIL_Day20_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            EMAIL_Day20_cell_select = false;
            EMAIL_Day21_cell_bkg = Brushes.White;
            EMAIL_Day21_cell_select = false;
            EMAIL_Day22_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            EMAIL_Day22_cell_select = false;
            EMAIL_Day23_cell_bkg = Brushes.White;
            EMAIL_Day23_cell_select = false;
            EMAIL_Day24_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            EMAIL_Day24_cell_select = false;
            EMAIL_Day25_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            EMAIL_Day25_cell_select = false;
            EMAIL_Day26_cell_bkg = Brushes.White;
            EMAIL_Day26_cell_select = false;
            EMAIL_Day27_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            EMAIL_Day27_cell_select = false;
            EMAIL_Day28_cell_bkg = Brushes.White;
            EMAIL_Day28_cell_select = false;
            EMAIL_Day29_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            EMAIL_Day29_cell_select = false;
            EMAIL_Day30_cell_bkg = Brushes.White;
            EMAIL_Day30_cell_select = false;
            // Days 30 and 31 are both white, the same break in alternation seen at 6–7, 12–13,
            // 18–19 and 24–25, where a new run of six begins.
            EMAIL_Day31_cell_bkg = Brushes.White;
            EMAIL_Day31_cell_select = false;
        }

        /// <summary>
        /// Brush behind day 1's cell. Brush defines no equality operator of its own, so the guard
        /// compares references. Assigning a new SolidColorBrush of the same color still counts as a
        /// change and notifies, while reassigning the very same object is skipped.
        /// </summary>
        public System.Windows.Media.Brush EMAIL_Day1_cell_bkg { 
            get => _EMAIL_Day1_cell_bkg; 
            set { 
                   if (value != _EMAIL_Day1_cell_bkg)
                {
                    _EMAIL_Day1_cell_bkg = value;
                    // The string must match the property name exactly, or bindings on this brush
                    // will not refresh.
                    OnPropertyChanged("EMAIL_Day1_cell_bkg"); } 
                } }

        /// <summary>
        /// Selection flag for day 1, tied to bit 0 of Loc_EMAIL_DayOfMonth. Setting it to its
        /// current value does nothing at all, so the bit and the color change only on a real flip.
        /// The mask stays in step with the flags only while both are changed through this setter.
        /// </summary>
        public bool EMAIL_Day1_cell_select { 
            get => _EMAIL_Day1_cell_select; 
            set { 
                if (value != _EMAIL_Day1_cell_select) 
                { 
                    // The backing field is written before the cascade, so a handler reacting to
                    // the brush notification already reads the new flag value.
                    _EMAIL_Day1_cell_select = value;
                    if (value == false)
                    {
                        // Deselected day 1 goes back to gray, the same idle color
                        // EMAIL_DayOfMonthClear gives it.
                        EMAIL_Day1_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // Clears only bit 0 and keeps every other day's bit. With days 1 and 3
                        // selected the mask is 5 (0b101), and deselecting day 1 leaves 4.
                        Loc_EMAIL_DayOfMonth &= 0b11111111111111111111111111111110;
                    }
                    else
                    {
                        // A selected cell is light blue whatever its idle color, so the idle color
                        // can only be recovered from the deselect branch.
                        EMAIL_Day1_cell_bkg = Brushes.LightBlue;
                        // Sets bit 0 (value 1). OR-ing and AND-ing single bits makes the final
                        // mask independent of the order in which days are picked.
                        Loc_EMAIL_DayOfMonth |= 0b00000000000000000000000000000001;
                    }
                    // Raised last, after the brush notification and the mask update, so a listener
                    // on the selection sees the final color and mask.
                    OnPropertyChanged("EMAIL_Day1_cell_select"); 
                } 
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day2_cell_bkg
        {
            get => _EMAIL_Day2_cell_bkg;
            set
            {
                if (value != _EMAIL_Day2_cell_bkg)
                {
                    _EMAIL_Day2_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day2_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 2 owns bit 1 (value 2) and is white when idle.
        /// </summary>
        public bool EMAIL_Day2_cell_select
        {
            get => _EMAIL_Day2_cell_select;
            set
            {
                // A repeated true or false leaves color, mask and notifications untouched.
                if (value != _EMAIL_Day2_cell_select)
                {
                    _EMAIL_Day2_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day2_cell_bkg = Brushes.White;
                        // Drops only bit 1, so a mask of 7 for days 1–3 becomes 5.
                        Loc_EMAIL_DayOfMonth &= 0b11111111111111111111111111111101;
                    }
                    else
                    {
                        EMAIL_Day2_cell_bkg = Brushes.LightBlue;
                        // ORs in 2, so selecting days 1 and 2 in either order gives 3.
                        Loc_EMAIL_DayOfMonth |= 0b00000000000000000000000000000010;
                    }
                    OnPropertyChanged("EMAIL_Day2_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day3_cell_bkg
        {
            get => _EMAIL_Day3_cell_bkg;
            set
            {
                if (value != _EMAIL_Day3_cell_bkg)
                {
                    _EMAIL_Day3_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day3_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 3 owns bit 2 (value 4) and is gray when idle, like day 1.
        /// </summary>
        public bool EMAIL_Day3_cell_select
        {
            get => _EMAIL_Day3_cell_select;
            set
            {
                if (value != _EMAIL_Day3_cell_select)
                {
                    _EMAIL_Day3_cell_select = value;
                    if (value == false)
                    {
                        // The gray brush is built anew on every deselect, so the brush
                        // notification for day 3 always fires here.
                        EMAIL_Day3_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // Clearing bit 2 from 5 (days 1 and 3) leaves 1.
                        Loc_EMAIL_DayOfMonth &= 0b11111111111111111111111111111011;
                    }
                    else
                    {
                        EMAIL_Day3_cell_bkg = Brushes.LightBlue;
                        Loc_EMAIL_DayOfMonth |= 0b00000000000000000000000000000100;
                    }
                    OnPropertyChanged("EMAIL_Day3_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day4_cell_bkg
        {
            get => _EMAIL_Day4_cell_bkg;
            set
            {
                if (value != _EMAIL_Day4_cell_bkg)
                {
                    _EMAIL_Day4_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day4_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 4 owns bit 3 (value 8) and is white when idle.
        /// </summary>
        public bool EMAIL_Day4_cell_select
        {
            get => _EMAIL_Day4_cell_select;
            set
            {
                if (value != _EMAIL_Day4_cell_select)
                {
                    _EMAIL_Day4_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day4_cell_bkg = Brushes.White;
                        // Has a zero only at bit 3, so 15 (days 1–4) becomes 7.
                        Loc_EMAIL_DayOfMonth &= 0b11111111111111111111111111110111;
                    }
                    else
                    {
                        EMAIL_Day4_cell_bkg = Brushes.LightBlue;
                        Loc_EMAIL_DayOfMonth |= 0b00000000000000000000000000001000;
                    }
                    OnPropertyChanged("EMAIL_Day4_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day5_cell_bkg
        {
            get => _EMAIL_Day5_cell_bkg;
            set
            {
                if (value != _EMAIL_Day5_cell_bkg)
                {
                    _EMAIL_Day5_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day5_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 5 owns bit 4 (value 16) and is gray when idle.
        /// </summary>
        public bool EMAIL_Day5_cell_select
        {
            get => _EMAIL_Day5_cell_select;
            set
            {
                if (value != _EMAIL_Day5_cell_select)
                {
                    _EMAIL_Day5_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day5_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_EMAIL_DayOfMonth &= 0b11111111111111111111111111101111;
                    }
                    else
                    {
                        EMAIL_Day5_cell_bkg = Brushes.LightBlue;
                        // Adds 16, so days 1 and 5 together give 17.
                        Loc_EMAIL_DayOfMonth |= 0b00000000000000000000000000010000;
                    }
                    OnPropertyChanged("EMAIL_Day5_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day6_cell_bkg
        {
            get => _EMAIL_Day6_cell_bkg;
            set
            {
                if (value != _EMAIL_Day6_cell_bkg)
                {
                    _EMAIL_Day6_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day6_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 6 owns bit 5 (value 32) and is white when idle. It ends the first run of six.
        /// </summary>
        public bool EMAIL_Day6_cell_select
        {
            get => _EMAIL_Day6_cell_select;
            set
            {
                if (value != _EMAIL_Day6_cell_select)
                {
                    _EMAIL_Day6_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day6_cell_bkg = Brushes.White;
                        // From 63 (days 1–6 all selected) this gives 31.
                        Loc_EMAIL_DayOfMonth &= 0b11111111111111111111111111011111;
                    }
                    else
                    {
                        EMAIL_Day6_cell_bkg = Brushes.LightBlue;
                        Loc_EMAIL_DayOfMonth |= 0b00000000000000000000000000100000;
                    }
                    OnPropertyChanged("EMAIL_Day6_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day7_cell_bkg
        {
            get => _EMAIL_Day7_cell_bkg;
            set
            {
                if (value != _EMAIL_Day7_cell_bkg)
                {
                    _EMAIL_Day7_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day7_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 7 owns bit 6 (value 64). It is white when idle like day 6, because the alternation
        /// restarts with the second run of six days.
        /// </summary>
        public bool EMAIL_Day7_cell_select
        {
            get => _EMAIL_Day7_cell_select;
            set
            {
                if (value != _EMAIL_Day7_cell_select)
                {
                    _EMAIL_Day7_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day7_cell_bkg = Brushes.White;
                        Loc_EMAIL_DayOfMonth &= 0b11111111111111111111111110111111;
                    }
                    else
                    {
                        EMAIL_Day7_cell_bkg = Brushes.LightBlue;
                        // Adds 64, so a mask of 127 means days 1 through 7 are all selected.
                        Loc_EMAIL_DayOfMonth |= 0b00000000000000000000000001000000;
                    }
                    OnPropertyChanged("EMAIL_Day7_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day8_cell_bkg
        {
            get => _EMAIL_Day8_cell_bkg;
            set
            {
                if (value != _EMAIL_Day8_cell_bkg)
                {
                    _EMAIL_Day8_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day8_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 8 owns bit 7 (value 128), the top bit of the lowest byte, and is gray when idle.
        /// </summary>
        public bool EMAIL_Day8_cell_select
        {
            get => _EMAIL_Day8_cell_select;
            set
            {
                if (value != _EMAIL_Day8_cell_select)
                {
                    _EMAIL_Day8_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day8_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // Clears bit 7, so 255 (days 1–8) becomes 127.
                        Loc_EMAIL_DayOfMonth &= 0b11111111111111111111111101111111;
                    }
                    else
                    {
                        EMAIL_Day8_cell_bkg = Brushes.LightBlue;
                        Loc_EMAIL_DayOfMonth |= 0b00000000000000000000000010000000;
                    }
                    OnPropertyChanged("EMAIL_Day8_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day9cell_bkg
        {
            // Day 9's cell brush is exposed as EMAIL_Day9cell_bkg, and both EMAIL_DayOfMonthClear
            // and the day 9 select setter write it under that name, so a binding for day 9's
            // background must use it too.
            get => _EMAIL_Day9cell_bkg;
            set
            {
                if (value != _EMAIL_Day9cell_bkg)
                {
                    _EMAIL_Day9cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day9cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 9 owns bit 8 (value 256), the lowest bit of the second byte, and is white when idle.
        /// </summary>
        public bool EMAIL_Day9_cell_select
        {
            get => _EMAIL_Day9_cell_select;
            set
            {
                if (value != _EMAIL_Day9_cell_select)
                {
                    _EMAIL_Day9_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day9cell_bkg = Brushes.White;
                        Loc_EMAIL_DayOfMonth &= 0b11111111111111111111111011111111;
                    }
                    else
                    {
                        EMAIL_Day9cell_bkg = Brushes.LightBlue;
                        // Adds 256, so days 1 and 9 together give 257.
                        Loc_EMAIL_DayOfMonth |= 0b00000000000000000000000100000000;
                    }
                    OnPropertyChanged("EMAIL_Day9_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day10_cell_bkg
        {
            get => _EMAIL_Day10_cell_bkg;
            set
            {
                if (value != _EMAIL_Day10_cell_bkg)
                {
                    _EMAIL_Day10_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day10_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 10 owns bit 9 (value 512) and is gray when idle.
        /// </summary>
        public bool EMAIL_Day10_cell_select
        {
            get => _EMAIL_Day10_cell_select;
            set
            {
                if (value != _EMAIL_Day10_cell_select)
                {
                    _EMAIL_Day10_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day10_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // Removes 512 and nothing else, so 768 (days 9 and 10) becomes 256.
                        Loc_EMAIL_DayOfMonth &= 0b11111111111111111111110111111111;
                    }
                    else
                    {
                        EMAIL_Day10_cell_bkg = Brushes.LightBlue;
                        Loc_EMAIL_DayOfMonth |= 0b00000000000000000000001000000000;
                    }
                    OnPropertyChanged("EMAIL_Day10_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day11_cell_bkg
        {
            get => _EMAIL_Day11_cell_bkg;
            set
            {
                if (value != _EMAIL_Day11_cell_bkg)
                {
                    _EMAIL_Day11_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day11_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 11 owns bit 10 (value 1024) and is white when idle.
        /// </summary>
        public bool EMAIL_Day11_cell_select
        {
            get => _EMAIL_Day11_cell_select;
            set
            {
                if (value != _EMAIL_Day11_cell_select)
                {
                    _EMAIL_Day11_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day11_cell_bkg = Brushes.White;
                        Loc_EMAIL_DayOfMonth &= 0b11111111111111111111101111111111;
                    }
                    else
                    {
                        EMAIL_Day11_cell_bkg = Brushes.LightBlue;
                        // Adds 1024, so with day 10 already set the mask holds 1536.
                        Loc_EMAIL_DayOfMonth |= 0b00000000000000000000010000000000;
                    }
                    OnPropertyChanged("EMAIL_Day11_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day12_cell_bkg
        {
            get => _EMAIL_Day12_cell_bkg;
            set
            {
                if (value != _EMAIL_Day12_cell_bkg)
                {
                    _EMAIL_Day12_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day12_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 12 owns bit 11 (value 2048) and is gray when idle. It closes the second run of six.
        /// </summary>
        public bool EMAIL_Day12_cell_select
        {
            get => _EMAIL_Day12_cell_select;
            set
            {
                if (value != _EMAIL_Day12_cell_select)
                {
                    _EMAIL_Day12_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day12_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // Clears bit 11, so 4095 (days 1–12) becomes 2047.
                        Loc_EMAIL_DayOfMonth &= 0b11111111111111111111011111111111;
                    }
                    else
                    {
                        EMAIL_Day12_cell_bkg = Brushes.LightBlue;
                        Loc_EMAIL_DayOfMonth |= 0b00000000000000000000100000000000;
                    }
                    OnPropertyChanged("EMAIL_Day12_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day13_cell_bkg
        {
            get => _EMAIL_Day13_cell_bkg;
            set
            {
                if (value != _EMAIL_Day13_cell_bkg)
                {
                    _EMAIL_Day13_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day13_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 13 owns bit 12 (value 4096). It is gray when idle like day 12, because the third run
        /// of six restarts the alternation with gray.
        /// </summary>
        public bool EMAIL_Day13_cell_select
        {
            get => _EMAIL_Day13_cell_select;
            set
            {
                if (value != _EMAIL_Day13_cell_select)
                {
                    _EMAIL_Day13_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day13_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // Clears bit 12, so 6144 (days 12 and 13) becomes 2048.
                        Loc_EMAIL_DayOfMonth &= 0b11111111111111111110111111111111;
                    }
                    else
                    {
                        EMAIL_Day13_cell_bkg = Brushes.LightBlue;
                        Loc_EMAIL_DayOfMonth |= 0b00000000000000000001000000000000;
                    }
                    OnPropertyChanged("EMAIL_Day13_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day14_cell_bkg
        {
            get => _EMAIL_Day14_cell_bkg;
            set
            {
                if (value != _EMAIL_Day14_cell_bkg)
                {
                    _EMAIL_Day14_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day14_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 14 owns bit 13 (value 8192) and is white when idle.
        /// </summary>
        public bool EMAIL_Day14_cell_select
        {
            get => _EMAIL_Day14_cell_select;
            set
            {
                if (value != _EMAIL_Day14_cell_select)
                {
                    _EMAIL_Day14_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day14_cell_bkg = Brushes.White;
                        // Removes 8192, so 12288 (days 13 and 14) becomes 4096.
                        Loc_EMAIL_DayOfMonth &= 0b11111111111111111101111111111111;
                    }
                    else
                    {
                        EMAIL_Day14_cell_bkg = Brushes.LightBlue;
                        Loc_EMAIL_DayOfMonth |= 0b00000000000000000010000000000000;
                    }
                    OnPropertyChanged("EMAIL_Day14_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day15_cell_bkg
        {
            get => _EMAIL_Day15_cell_bkg;
            set
            {
                if (value != _EMAIL_Day15_cell_bkg)
                {
                    _EMAIL_Day15_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day15_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 15 owns bit 14 (value 16384) and is gray when idle.
        /// </summary>
        public bool EMAIL_Day15_cell_select
        {
            get => _EMAIL_Day15_cell_select;
            set
            {
                if (value != _EMAIL_Day15_cell_select)
                {
                    _EMAIL_Day15_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day15_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_EMAIL_DayOfMonth &= 0b11111111111111111011111111111111;
                    }
                    else
                    {
                        EMAIL_Day15_cell_bkg = Brushes.LightBlue;
                        // Adds 16384, so days 14 and 15 together give 24576.
                        Loc_EMAIL_DayOfMonth |= 0b00000000000000000100000000000000;
                    }
                    OnPropertyChanged("EMAIL_Day15_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day16_cell_bkg
        {
            get => _EMAIL_Day16_cell_bkg;
            set
            {
                if (value != _EMAIL_Day16_cell_bkg)
                {
                    _EMAIL_Day16_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day16_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 16 owns bit 15 (value 32768), the top bit of the low sixteen, and is white when
        /// idle.
        /// </summary>
        public bool EMAIL_Day16_cell_select
        {
            get => _EMAIL_Day16_cell_select;
            set
            {
                if (value != _EMAIL_Day16_cell_select)
                {
                    _EMAIL_Day16_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day16_cell_bkg = Brushes.White;
                        // Clears bit 15, so 65535 (days 1–16) becomes 32767.
                        Loc_EMAIL_DayOfMonth &= 0b11111111111111110111111111111111;
                    }
                    else
                    {
                        EMAIL_Day16_cell_bkg = Brushes.LightBlue;
                        Loc_EMAIL_DayOfMonth |= 0b00000000000000001000000000000000;
                    }
                    OnPropertyChanged("EMAIL_Day16_cell_select");
                }
            }
        }
        //-------------
        public System.Windows.Media.Brush EMAIL_Day17_cell_bkg
        {
            get => _EMAIL_Day17_cell_bkg;
            set
            {
                if (value != _EMAIL_Day17_cell_bkg)
                {
                    _EMAIL_Day17_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day17_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 17 owns bit 16 (value 65536), the first day above the low sixteen bits, and is gray
        /// when idle.
        /// </summary>
        public bool EMAIL_Day17_cell_select
        {
            get => _EMAIL_Day17_cell_select;
            set
            {
                if (value != _EMAIL_Day17_cell_select)
                {
                    _EMAIL_Day17_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day17_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_EMAIL_DayOfMonth &= 0b11111111111111101111111111111111;
                    }
                    else
                    {
                        EMAIL_Day17_cell_bkg = Brushes.LightBlue;
                        // Adds 65536, so days 1 and 17 give 65537.
                        Loc_EMAIL_DayOfMonth |= 0b00000000000000010000000000000000;
                    }
                    OnPropertyChanged("EMAIL_Day17_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day18_cell_bkg
        {
            get => _EMAIL_Day18_cell_bkg;
            set
            {
                if (value != _EMAIL_Day18_cell_bkg)
                {
                    _EMAIL_Day18_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day18_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Day 18 owns bit 17 (value 131072) and is white when idle. It ends the third run of six.
        /// </summary>
        public bool EMAIL_Day18_cell_select
        {
            get => _EMAIL_Day18_cell_select;
            set
            {
                if (value != _EMAIL_Day18_cell_select)
                {
                    _EMAIL_Day18_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day18_cell_bkg = Brushes.White;
                        // From 196608 (days 17 and 18) this leaves 65536.
                        Loc_EMAIL_DayOfMonth &= 0b11111111111111011111111111111111;
                    }
                    else
                    {
                        EMAIL_Day18_cell_bkg = Brushes.LightBlue;
                        Loc_EMAIL_DayOfMonth |= 0b00000000000000100000000000000000;
                    }
                    OnPropertyChanged("EMAIL_Day18_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day19_cell_bkg
        {
            get => _EMAIL_Day19_cell_bkg;
            set
            {
                if (value != _EMAIL_Day19_cell_bkg)
                {
                    _EMAIL_Day19_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day19_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 19 owns bit 18 (value 262144). It is white when idle like day 18, since the fourth
        /// run of six starts white.
        /// </summary>
        public bool EMAIL_Day19_cell_select
        {
            get => _EMAIL_Day19_cell_select;
            set
            {
                if (value != _EMAIL_Day19_cell_select)
                {
                    _EMAIL_Day19_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day19_cell_bkg = Brushes.White;
                        Loc_EMAIL_DayOfMonth &= 0b11111111111110111111111111111111;
                    }
                    else
                    {
                        EMAIL_Day19_cell_bkg = Brushes.LightBlue;
                        // Adds 262144, so days 1 through 19 all selected give 524287.
                        Loc_EMAIL_DayOfMonth |= 0b00000000000001000000000000000000;
                    }
                    OnPropertyChanged("EMAIL_Day19_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day20_cell_bkg
        {
            get => _EMAIL_Day20_cell_bkg;
            set
            {
                if (value != _EMAIL_Day20_cell_bkg)
                {
                    _EMAIL_Day20_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day20_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 20 owns bit 19 (value 524288) and is gray when idle.
        /// </summary>
        public bool EMAIL_Day20_cell_select
        {
            get => _EMAIL_Day20_cell_select;
            set
            {
                if (value != _EMAIL_Day20_cell_select)
                {
                    _EMAIL_Day20_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day20_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // Removes 524288, so a mask of 1048575 (days 1–20) drops to 524287.
                        Loc_EMAIL_DayOfMonth &= 0b11111111111101111111111111111111;
                    }
                    else
                    {
                        EMAIL_Day20_cell_bkg = Brushes.LightBlue;
                        Loc_EMAIL_DayOfMonth |= 0b00000000000010000000000000000000;
                    }
                    OnPropertyChanged("EMAIL_Day20_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day21_cell_bkg
        {
            get => _EMAIL_Day21_cell_bkg;
            set
            {
                if (value != _EMAIL_Day21_cell_bkg)
                {
                    _EMAIL_Day21_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day21_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 21 owns bit 20 (value 1048576) and is white when idle.
        /// </summary>
        public bool EMAIL_Day21_cell_select
        {
            get => _EMAIL_Day21_cell_select;
            set
            {
                if (value != _EMAIL_Day21_cell_select)
                {
                    _EMAIL_Day21_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day21_cell_bkg = Brushes.White;
                        Loc_EMAIL_DayOfMonth &= 0b11111111111011111111111111111111;
                    }
                    else
                    {
                        EMAIL_Day21_cell_bkg = Brushes.LightBlue;
                        // Adds 1048576, so days 1–21 all selected give 2097151.
                        Loc_EMAIL_DayOfMonth |= 0b00000000000100000000000000000000;
                    }
                    OnPropertyChanged("EMAIL_Day21_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day22_cell_bkg
        {
            get => _EMAIL_Day22_cell_bkg;
            set
            {
                if (value != _EMAIL_Day22_cell_bkg)
                {
                    _EMAIL_Day22_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day22_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 22 owns bit 21 (value 2097152) and is gray when idle.
        /// </summary>
        public bool EMAIL_Day22_cell_select
        {
            get => _EMAIL_Day22_cell_select;
            set
            {
                if (value != _EMAIL_Day22_cell_select)
                {
                    _EMAIL_Day22_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day22_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // Clears bit 21, so 3145728 (days 21 and 22) becomes 1048576.
                        Loc_EMAIL_DayOfMonth &= 0b11111111110111111111111111111111;
                    }
                    else
                    {
                        EMAIL_Day22_cell_bkg = Brushes.LightBlue;
                        Loc_EMAIL_DayOfMonth |= 0b00000000001000000000000000000000;
                    }
                    OnPropertyChanged("EMAIL_Day22_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day23_cell_bkg
        {
            get => _EMAIL_Day23_cell_bkg;
            set
            {
                if (value != _EMAIL_Day23_cell_bkg)
                {
                    _EMAIL_Day23_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day23_cell_bkg");
                }
            }
        }

        /// <summary>
        /// Day 23 owns bit 22 (value 4194304) and is white when idle.
        /// </summary>
        public bool EMAIL_Day23_cell_select
        {
            get => _EMAIL_Day23_cell_select;
            set
            {
                if (value != _EMAIL_Day23_cell_select)
                {
                    _EMAIL_Day23_cell_select = value;
                    if (value == false)
                    {
                        EMAIL_Day23_cell_bkg = Brushes.White;
                        // Clears bit 22, so 4194305 (days 1 and 23) leaves 1.
                        Loc_EMAIL_DayOfMonth &= 0b11111111101111111111111111111111;
                    }
                    else
                    {
                        EMAIL_Day23_cell_bkg = Brushes.LightBlue;
                        // Adds 4194304, so days 1 and 23 together give 4194305.
                        Loc_EMAIL_DayOfMonth |= 0b00000000010000000000000000000000;
                    }
                    OnPropertyChanged("EMAIL_Day23_cell_select");
                }
            }
        }
        //---------------------
        public System.Windows.Media.Brush EMAIL_Day24_cell_bkg
        {
            get => _EMAIL_Day24_cell_bkg;
            set
            {
                // Day 24 is gray in EMAIL_DayOfMonthClear, so every clear hands this setter a new
                // brush object, which always passes the guard and notifies.
                if (value != _EMAIL_Day24_cell_bkg)
                {
                    _EMAIL_Day24_cell_bkg = value;
                    OnPropertyChanged("EMAIL_Day24_cell_bkg");
                }
            }
        }
    }
}
