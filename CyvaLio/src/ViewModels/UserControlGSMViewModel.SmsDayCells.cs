/*
 * Keeps 31 day-of-month cells in step with one shared uint bitmask, Loc_SMS_DayOfMonth, in which
 * day N owns bit N-1. Assigning a new value to a cell's select flag first swaps that cell's
 * background brush, then sets or clears the day's bit, and only then raises change notification
 * for the flag. Selected cells turn light blue. Deselected cells turn white or an opaque gray
 * (R=G=B=0xF0), depending on the day. Bit 31 is never touched here, so the days together span
 * 0x7FFFFFFF.
 */
using System.Windows.Media;

namespace CyvaLio.ViewModels
{
    public partial class UserControlGSMViewModel : ObservableObject
    {
        // Day 1 Of Month
        public bool SMS_Day1_cell_select
        {
            // Day 1 of the month maps to bit 0, mask value 0x1. The getter returns only the stored
            // flag and never reads Loc_SMS_DayOfMonth, so nothing here derives the flag from the
            // mask.
            get => _SMS_Day1_cell_select;
            set
            {
                // Assigning the value the flag already holds does nothing at all: no brush swap,
                // no mask change and no PropertyChanged. Without this guard, re-selecting a
                // selected day would leave the mask as it was but still notify bindings again.
                if (value != _SMS_Day1_cell_select)
                {
                    _SMS_Day1_cell_select = value;
                    if (value == false)
                    {
                        // A deselected day 1 gets a newly built opaque gray brush: alpha 0xFF and
                        // all three channels 0xF0.
                        SMS_Day1_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0xf0, 0xf0, 0xf0));
                        // ~((uint)(1 << 0)) is 0xFFFFFFFE, so the AND clears only bit 0 and keeps
                        // every other day. For example, 0x5 (days 1 and 3) becomes 0x4.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 0));
                    }
                    else
                    {
                        SMS_Day1_cell_bkg = Brushes.LightBlue;
                        // OR-ing 0x1 sets bit 0 and leaves the rest alone. An empty mask becomes
                        // 0x1, and a mask that already has bit 0 set is unchanged.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 0);
                    }
                    // The flag notification comes last, so a handler reacting to it already finds
                    // the new brush and the updated mask bit in place.
                    OnPropertyChanged(nameof(SMS_Day1_cell_select));
                }
            }
        }
        // Day 2 Of Month
        public Brush SMS_Day2_cell_bkg
        {
            // Background of the day 2 cell, exposed for binding by name. In this file, only the
            // day 2 select setter writes it.
            get => _SMS_Day2_cell_bkg;
            set
            {
                // Brush does not overload ==, so this is a reference check. Reassigning the same
                // brush object is ignored, while a different instance of identical color still
                // counts as a change and raises notification.
                if (value != _SMS_Day2_cell_bkg)
                {
                    _SMS_Day2_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day2_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 2 maps to bit 1, mask value 0x2.
        /// </summary>
        public bool SMS_Day2_cell_select
        {
            get => _SMS_Day2_cell_select;
            set
            {
                if (value != _SMS_Day2_cell_select)
                {
                    _SMS_Day2_cell_select = value;
                    if (value == false)
                    {
                        // A deselected day 2 shows Brushes.White, not the gray used for day 1.
                        SMS_Day2_cell_bkg = Brushes.White;
                        // ~0x2 is 0xFFFFFFFD. For example, 0x3 (days 1 and 2) drops to 0x1.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 1));
                    }
                    else
                    {
                        SMS_Day2_cell_bkg = Brushes.LightBlue;
                        // Selecting day 2 while only day 1 is set turns 0x1 into 0x3.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 1);
                    }
                    // Because of the guard above, this fires only when the flag really changed.
                    OnPropertyChanged(nameof(SMS_Day2_cell_select));
                }
            }
        }
        // Day 3 Of Month
        public Brush SMS_Day3_cell_bkg
        {
            get => _SMS_Day3_cell_bkg;
            set
            {
                // The day 3 cell background follows the same reference-equality rule as day 2. It
                // is written only by the day 3 select setter below.
                if (value != _SMS_Day3_cell_bkg)
                {
                    _SMS_Day3_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day3_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 3 maps to bit 2, mask value 0x4.
        /// </summary>
        public bool SMS_Day3_cell_select
        {
            get => _SMS_Day3_cell_select;
            set
            {
                if (value != _SMS_Day3_cell_select)
                {
                    _SMS_Day3_cell_select = value;
                    if (value == false)
                    {
                        // A fresh SolidColorBrush is built on every deselect, so it never matches
                        // the stored reference. The background setter therefore always stores it
                        // and notifies, whereas a brush from Brushes is skipped only when that
                        // same instance is already stored.
                        SMS_Day3_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0xf0, 0xf0, 0xf0));
                        // Clearing with ~0x4 (0xFFFFFFFB) turns 0x7 (days 1 to 3) into 0x3.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 2));
                    }
                    else
                    {
                        SMS_Day3_cell_bkg = Brushes.LightBlue;
                        // Selecting days 1, 2 and 3 in that order builds the mask 0x1, then 0x3,
                        // then 0x7.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 2);
                    }
                    // This notification follows the background notification raised inside the
                    // brush assignment, so bound UI sees the color change first.
                    OnPropertyChanged(nameof(SMS_Day3_cell_select));
                }
            }
        }
        // Day 4 Of Month
        public Brush SMS_Day4_cell_bkg
        {
            get => _SMS_Day4_cell_bkg;
            set
            {
                // The day 4 background changes and notifies only when given a different brush
                // object.
                if (value != _SMS_Day4_cell_bkg)
                {
                    _SMS_Day4_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day4_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 4 maps to bit 3, mask value 0x8.
        /// </summary>
        public bool SMS_Day4_cell_select
        {
            get => _SMS_Day4_cell_select;
            set
            {
                if (value != _SMS_Day4_cell_select)
                {
                    _SMS_Day4_cell_select = value;
                    if (value == false)
                    {
                        // Day 4 falls back to white when deselected.
                        SMS_Day4_cell_bkg = Brushes.White;
                        // ~0x8 is 0xFFFFFFF7. With days 1 to 4 set, 0xF becomes 0x7.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 3));
                    }
                    else
                    {
                        SMS_Day4_cell_bkg = Brushes.LightBlue;
                        // Adding day 4 to days 1 to 3 moves the mask from 0x7 to 0xF, the full low
                        // nibble.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 3);
                    }
                    OnPropertyChanged(nameof(SMS_Day4_cell_select));
                }
            }
        }
        // Day 5 Of Month
        public Brush SMS_Day5_cell_bkg
        {
            get => _SMS_Day5_cell_bkg;
            set
            {
                // The day 5 background uses the reference check described above for day 2.
                if (value != _SMS_Day5_cell_bkg)
                {
                    _SMS_Day5_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day5_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 5 maps to bit 4, mask value 0x10.
        /// </summary>
        public bool SMS_Day5_cell_select
        {
            get => _SMS_Day5_cell_select;
            set
            {
                if (value != _SMS_Day5_cell_select)
                {
                    _SMS_Day5_cell_select = value;
                    if (value == false)
                    {
                        // Day 5 uses the gray brush, built anew on each deselect.
                        SMS_Day5_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0xf0, 0xf0, 0xf0));
                        // Clearing 0x10 from 0x11 (days 1 and 5) leaves 0x1.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 4));
                    }
                    else
                    {
                        SMS_Day5_cell_bkg = Brushes.LightBlue;
                        // With only day 1 set, selecting day 5 gives 0x11.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 4);
                    }
                    OnPropertyChanged(nameof(SMS_Day5_cell_select));
                }
            }
        }
        // Day 6 Of Month
        public Brush SMS_Day6_cell_bkg
        {
            get => _SMS_Day6_cell_bkg;
            set
            {
                // Day 6 background: stored and announced only when the reference differs.
                if (value != _SMS_Day6_cell_bkg)
                {
                    _SMS_Day6_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day6_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 6 maps to bit 5, mask value 0x20.
        /// </summary>
        public bool SMS_Day6_cell_select
        {
            get => _SMS_Day6_cell_select;
            set
            {
                if (value != _SMS_Day6_cell_select)
                {
                    _SMS_Day6_cell_select = value;
                    if (value == false)
                    {
                        // Day 6 reverts to white.
                        SMS_Day6_cell_bkg = Brushes.White;
                        // ~0x20 is 0xFFFFFFDF. Only the sixth-lowest bit drops out.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 5));
                    }
                    else
                    {
                        SMS_Day6_cell_bkg = Brushes.LightBlue;
                        // Days 5 and 6 alone give 0x30.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 5);
                    }
                    OnPropertyChanged(nameof(SMS_Day6_cell_select));
                }
            }
        }
        // Day 7 Of Month
        public Brush SMS_Day7_cell_bkg
        {
            get => _SMS_Day7_cell_bkg;
            set
            {
                // Day 7 background: stored and announced only when the reference differs.
                if (value != _SMS_Day7_cell_bkg)
                {
                    _SMS_Day7_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day7_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 7 maps to bit 6, mask value 0x40.
        /// </summary>
        public bool SMS_Day7_cell_select
        {
            get => _SMS_Day7_cell_select;
            set
            {
                if (value != _SMS_Day7_cell_select)
                {
                    _SMS_Day7_cell_select = value;
                    if (value == false)
                    {
                        // Day 7 reverts to white.
                        SMS_Day7_cell_bkg = Brushes.White;
                        // Clearing day 7 from 0x7F (days 1 to 7) leaves 0x3F.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 6));
                    }
                    else
                    {
                        SMS_Day7_cell_bkg = Brushes.LightBlue;
                        // With days 1 to 6 already set, this brings the mask to 0x7F.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 6);
                    }
                    OnPropertyChanged(nameof(SMS_Day7_cell_select));
                }
            }
        }
        // Day 8 Of Month
        public Brush SMS_Day8_cell_bkg
        {
            get => _SMS_Day8_cell_bkg;
            set
            {
                // Day 8 background: stored and announced only when the reference differs.
                if (value != _SMS_Day8_cell_bkg)
                {
                    _SMS_Day8_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day8_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 8 maps to bit 7, mask value 0x80, the top bit of the lowest byte.
        /// </summary>
        public bool SMS_Day8_cell_select
        {
            get => _SMS_Day8_cell_select;
            set
            {
                if (value != _SMS_Day8_cell_select)
                {
                    _SMS_Day8_cell_select = value;
                    if (value == false)
                    {
                        // Day 8 uses the freshly built gray brush.
                        SMS_Day8_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0xf0, 0xf0, 0xf0));
                        // ~0x80 is 0xFFFFFF7F. From 0xFF (days 1 to 8), the result is 0x7F.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 7));
                    }
                    else
                    {
                        SMS_Day8_cell_bkg = Brushes.LightBlue;
                        // Selecting day 8 after days 1 to 7 completes the low byte, 0xFF.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 7);
                    }
                    OnPropertyChanged(nameof(SMS_Day8_cell_select));
                }
            }
        }
        // Day 9 Of Month
        public Brush SMS_Day9cell_bkg
        {
            // This background property is spelled SMS_Day9cell_bkg, with no underscore before
            // "cell", and bindings must use that exact name. The select flag keeps the usual
            // SMS_Day9_cell_select form.
            get => _SMS_Day9cell_bkg;
            set
            {
                // The same reference comparison applies. Brushes.White and Brushes.LightBlue are
                // the only values the day 9 setter assigns.
                if (value != _SMS_Day9cell_bkg)
                {
                    _SMS_Day9cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day9cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 9 maps to bit 8, mask value 0x100, the lowest bit of the second byte.
        /// </summary>
        public bool SMS_Day9_cell_select
        {
            get => _SMS_Day9_cell_select;
            set
            {
                if (value != _SMS_Day9_cell_select)
                {
                    _SMS_Day9_cell_select = value;
                    if (value == false)
                    {
                        // Day 9 reverts to white.
                        SMS_Day9cell_bkg = Brushes.White;
                        // ~0x100 is 0xFFFFFEFF. For example, 0x1FF (days 1 to 9) becomes 0xFF.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 8));
                    }
                    else
                    {
                        SMS_Day9cell_bkg = Brushes.LightBlue;
                        // Days 1 to 8 (0xFF) plus day 9 give 0x1FF.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 8);
                    }
                    // The notification names the select flag, not the background, whose name
                    // differs in spelling.
                    OnPropertyChanged(nameof(SMS_Day9_cell_select));
                }
            }
        }
        // Day 10 Of Month
        public Brush SMS_Day10_cell_bkg
        {
            get => _SMS_Day10_cell_bkg;
            set
            {
                // Day 10 background: stored and announced only when the reference differs.
                if (value != _SMS_Day10_cell_bkg)
                {
                    _SMS_Day10_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day10_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 10 maps to bit 9, mask value 0x200.
        /// </summary>
        public bool SMS_Day10_cell_select
        {
            get => _SMS_Day10_cell_select;
            set
            {
                if (value != _SMS_Day10_cell_select)
                {
                    _SMS_Day10_cell_select = value;
                    if (value == false)
                    {
                        // Day 10 uses a new gray brush each time it is deselected.
                        SMS_Day10_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0xf0, 0xf0, 0xf0));
                        // Removing day 10 from 0x300 (days 9 and 10) leaves 0x100.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 9));
                    }
                    else
                    {
                        SMS_Day10_cell_bkg = Brushes.LightBlue;
                        // With day 9 set, adding day 10 gives 0x300.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 9);
                    }
                    OnPropertyChanged(nameof(SMS_Day10_cell_select));
                }
            }
        }
        // Day 11 Of Month
        public Brush SMS_Day11_cell_bkg
        {
            get => _SMS_Day11_cell_bkg;
            set
            {
                // Day 11 background: stored and announced only when the reference differs.
                if (value != _SMS_Day11_cell_bkg)
                {
                    _SMS_Day11_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day11_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 11 maps to bit 10, mask value 0x400.
        /// </summary>
        public bool SMS_Day11_cell_select
        {
            get => _SMS_Day11_cell_select;
            set
            {
                if (value != _SMS_Day11_cell_select)
                {
                    _SMS_Day11_cell_select = value;
                    if (value == false)
                    {
                        // Day 11 reverts to white.
                        SMS_Day11_cell_bkg = Brushes.White;
                        // ~0x400 is 0xFFFFFBFF, which clears bit 10 only.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 10));
                    }
                    else
                    {
                        SMS_Day11_cell_bkg = Brushes.LightBlue;
                        // Day 11 alone yields 0x400.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 10);
                    }
                    OnPropertyChanged(nameof(SMS_Day11_cell_select));
                }
            }
        }
        // Day 12 Of Month
        public Brush SMS_Day12_cell_bkg
        {
            get => _SMS_Day12_cell_bkg;
            set
            {
                // Day 12 background: stored and announced only when the reference differs.
                if (value != _SMS_Day12_cell_bkg)
                {
                    _SMS_Day12_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day12_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 12 maps to bit 11, mask value 0x800.
        /// </summary>
        public bool SMS_Day12_cell_select
        {
            get => _SMS_Day12_cell_select;
            set
            {
                if (value != _SMS_Day12_cell_select)
                {
                    _SMS_Day12_cell_select = value;
                    if (value == false)
                    {
                        // Day 12 uses the gray brush.
                        SMS_Day12_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0xf0, 0xf0, 0xf0));
                        // 0xC00 (days 11 and 12) becomes 0x400 once day 12 is cleared.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 11));
                    }
                    else
                    {
                        SMS_Day12_cell_bkg = Brushes.LightBlue;
                        // Days 9 to 12 together give 0xF00.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 11);
                    }
                    OnPropertyChanged(nameof(SMS_Day12_cell_select));
                }
            }
        }
        // Day 13 Of Month
        public Brush SMS_Day13_cell_bkg
        {
            get => _SMS_Day13_cell_bkg;
            set
            {
                // Day 13 background: stored and announced only when the reference differs.
                if (value != _SMS_Day13_cell_bkg)
                {
                    _SMS_Day13_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day13_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 13 maps to bit 12, mask value 0x1000.
        /// </summary>
        public bool SMS_Day13_cell_select
        {
            get => _SMS_Day13_cell_select;
            set
            {
                if (value != _SMS_Day13_cell_select)
                {
                    _SMS_Day13_cell_select = value;
                    if (value == false)
                    {
                        // Day 13 uses the gray brush, so two neighbouring deselected cells (12 and
                        // 13) share that color.
                        SMS_Day13_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0xf0, 0xf0, 0xf0));
                        // ~0x1000 is 0xFFFFEFFF.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 12));
                    }
                    else
                    {
                        SMS_Day13_cell_bkg = Brushes.LightBlue;
                        // Day 1 and day 13 together give 0x1001.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 12);
                    }
                    OnPropertyChanged(nameof(SMS_Day13_cell_select));
                }
            }
        }
        // Day 14 Of Month
        public Brush SMS_Day14_cell_bkg
        {
            get => _SMS_Day14_cell_bkg;
            set
            {
                // Day 14 background: stored and announced only when the reference differs.
                if (value != _SMS_Day14_cell_bkg)
                {
                    _SMS_Day14_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day14_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 14 maps to bit 13, mask value 0x2000.
        /// </summary>
        public bool SMS_Day14_cell_select
        {
            get => _SMS_Day14_cell_select;
            set
            {
                if (value != _SMS_Day14_cell_select)
                {
                    _SMS_Day14_cell_select = value;
                    if (value == false)
                    {
                        // Day 14 reverts to white.
                        SMS_Day14_cell_bkg = Brushes.White;
                        // Clearing bit 13 turns 0x3000 (days 13 and 14) into 0x1000.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 13));
                    }
                    else
                    {
                        SMS_Day14_cell_bkg = Brushes.LightBlue;
                        // Days 13 and 14 together give 0x3000.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 13);
                    }
                    OnPropertyChanged(nameof(SMS_Day14_cell_select));
                }
            }
        }
        // Day 15 Of Month
        public Brush SMS_Day15_cell_bkg
        {
            get => _SMS_Day15_cell_bkg;
            set
            {
                // Day 15 background: stored and announced only when the reference differs.
                if (value != _SMS_Day15_cell_bkg)
                {
                    _SMS_Day15_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day15_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 15 maps to bit 14, mask value 0x4000.
        /// </summary>
        public bool SMS_Day15_cell_select
        {
            get => _SMS_Day15_cell_select;
            set
            {
                if (value != _SMS_Day15_cell_select)
                {
                    _SMS_Day15_cell_select = value;
                    if (value == false)
                    {
                        // Day 15 uses the gray brush.
                        SMS_Day15_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0xf0, 0xf0, 0xf0));
                        // ~0x4000 is 0xFFFFBFFF.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 14));
                    }
                    else
                    {
                        SMS_Day15_cell_bkg = Brushes.LightBlue;
                        // Days 1 to 15 together give 0x7FFF.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 14);
                    }
                    OnPropertyChanged(nameof(SMS_Day15_cell_select));
                }
            }
        }
        // Day 16 Of Month
        public Brush SMS_Day16_cell_bkg
        {
            get => _SMS_Day16_cell_bkg;
            set
            {
                // Day 16 background: stored and announced only when the reference differs.
                if (value != _SMS_Day16_cell_bkg)
                {
                    _SMS_Day16_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day16_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 16 maps to bit 15, mask value 0x8000, the top bit of the low 16.
        /// </summary>
        public bool SMS_Day16_cell_select
        {
            get => _SMS_Day16_cell_select;
            set
            {
                if (value != _SMS_Day16_cell_select)
                {
                    _SMS_Day16_cell_select = value;
                    if (value == false)
                    {
                        // Day 16 reverts to white.
                        SMS_Day16_cell_bkg = Brushes.White;
                        // From 0xFFFF (days 1 to 16), clearing day 16 leaves 0x7FFF.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 15));
                    }
                    else
                    {
                        SMS_Day16_cell_bkg = Brushes.LightBlue;
                        // Adding day 16 to days 1 to 15 fills the low 16 bits, 0xFFFF.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 15);
                    }
                    OnPropertyChanged(nameof(SMS_Day16_cell_select));
                }
            }
        }
        // Day 17 Of Month
        public Brush SMS_Day17_cell_bkg
        {
            get => _SMS_Day17_cell_bkg;
            set
            {
                // Day 17 background: stored and announced only when the reference differs.
                if (value != _SMS_Day17_cell_bkg)
                {
                    _SMS_Day17_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day17_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 17 maps to bit 16, mask value 0x10000, the first bit above the low 16.
        /// </summary>
        public bool SMS_Day17_cell_select
        {
            get => _SMS_Day17_cell_select;
            set
            {
                if (value != _SMS_Day17_cell_select)
                {
                    _SMS_Day17_cell_select = value;
                    if (value == false)
                    {
                        // Day 17 uses a new gray brush on every deselect.
                        SMS_Day17_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0xf0, 0xf0, 0xf0));
                        // ~0x10000 is 0xFFFEFFFF.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 16));
                    }
                    else
                    {
                        SMS_Day17_cell_bkg = Brushes.LightBlue;
                        // Day 17 alone gives 0x10000. With day 1 as well, the mask is 0x10001.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 16);
                    }
                    OnPropertyChanged(nameof(SMS_Day17_cell_select));
                }
            }
        }
        // Day 18 Of Month
        public Brush SMS_Day18_cell_bkg
        {
            get => _SMS_Day18_cell_bkg;
            set
            {
                // Day 18 background: stored and announced only when the reference differs.
                if (value != _SMS_Day18_cell_bkg)
                {
                    _SMS_Day18_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day18_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 18 maps to bit 17, mask value 0x20000.
        /// </summary>
        public bool SMS_Day18_cell_select
        {
            get => _SMS_Day18_cell_select;
            set
            {
                if (value != _SMS_Day18_cell_select)
                {
                    _SMS_Day18_cell_select = value;
                    if (value == false)
                    {
                        // Day 18 reverts to white.
                        SMS_Day18_cell_bkg = Brushes.White;
                        // Clearing day 18 from 0x30000 (days 17 and 18) leaves 0x10000.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 17));
                    }
                    else
                    {
                        SMS_Day18_cell_bkg = Brushes.LightBlue;
                        // Days 17 and 18 together give 0x30000.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 17);
                    }
                    OnPropertyChanged(nameof(SMS_Day18_cell_select));
                }
            }
        }
        // Day 19 Of Month
        public Brush SMS_Day19_cell_bkg
        {
            get => _SMS_Day19_cell_bkg;
            set
            {
                // Day 19 background: stored and announced only when the reference differs.
                if (value != _SMS_Day19_cell_bkg)
                {
                    _SMS_Day19_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day19_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 19 maps to bit 18, mask value 0x40000.
        /// </summary>
        public bool SMS_Day19_cell_select
        {
            get => _SMS_Day19_cell_select;
            set
            {
                if (value != _SMS_Day19_cell_select)
                {
                    _SMS_Day19_cell_select = value;
                    if (value == false)
                    {
                        // Day 19 reverts to white, as do days 18 and 21.
                        SMS_Day19_cell_bkg = Brushes.White;
                        // ~0x40000 is 0xFFFBFFFF.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 18));
                    }
                    else
                    {
                        SMS_Day19_cell_bkg = Brushes.LightBlue;
                        // Day 19 alone gives 0x40000.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 18);
                    }
                    OnPropertyChanged(nameof(SMS_Day19_cell_select));
                }
            }
        }
        // Day 20 Of Month
        public Brush SMS_Day20_cell_bkg
        {
            get => _SMS_Day20_cell_bkg;
            set
            {
                // Day 20 background: stored and announced only when the reference differs.
                if (value != _SMS_Day20_cell_bkg)
                {
                    _SMS_Day20_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day20_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 20 maps to bit 19, mask value 0x80000.
        /// </summary>
        public bool SMS_Day20_cell_select
        {
            get => _SMS_Day20_cell_select;
            set
            {
                if (value != _SMS_Day20_cell_select)
                {
                    _SMS_Day20_cell_select = value;
                    if (value == false)
                    {
                        // Day 20 uses the gray brush.
                        SMS_Day20_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0xf0, 0xf0, 0xf0));
                        // 0xC0000 (days 19 and 20) becomes 0x40000 when day 20 is cleared.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 19));
                    }
                    else
                    {
                        SMS_Day20_cell_bkg = Brushes.LightBlue;
                        // Days 17 to 20 together give 0xF0000.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 19);
                    }
                    OnPropertyChanged(nameof(SMS_Day20_cell_select));
                }
            }
        }
        // Day 21 Of Month
        public Brush SMS_Day21_cell_bkg
        {
            get => _SMS_Day21_cell_bkg;
            set
            {
                // Day 21 background: stored and announced only when the reference differs.
                if (value != _SMS_Day21_cell_bkg)
                {
                    _SMS_Day21_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day21_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 21 maps to bit 20, mask value 0x100000.
        /// </summary>
        public bool SMS_Day21_cell_select
        {
            get => _SMS_Day21_cell_select;
            set
            {
                if (value != _SMS_Day21_cell_select)
                {
                    _SMS_Day21_cell_select = value;
                    if (value == false)
                    {
                        // Day 21 reverts to white.
                        SMS_Day21_cell_bkg = Brushes.White;
                        // ~0x100000 is 0xFFEFFFFF.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 20));
                    }
                    else
                    {
                        SMS_Day21_cell_bkg = Brushes.LightBlue;
                        // Day 21 alone gives 0x100000.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 20);
                    }
                    OnPropertyChanged(nameof(SMS_Day21_cell_select));
                }
            }
        }
        // Day 22 Of Month
        public Brush SMS_Day22_cell_bkg
        {
            get => _SMS_Day22_cell_bkg;
            set
            {
                // Day 22 background: stored and announced only when the reference differs.
                if (value != _SMS_Day22_cell_bkg)
                {
                    _SMS_Day22_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day22_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 22 maps to bit 21, mask value 0x200000.
        /// </summary>
        public bool SMS_Day22_cell_select
        {
            get => _SMS_Day22_cell_select;
            set
            {
                if (value != _SMS_Day22_cell_select)
                {
                    _SMS_Day22_cell_select = value;
                    if (value == false)
                    {
                        // Day 22 uses the gray brush.
                        SMS_Day22_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0xf0, 0xf0, 0xf0));
                        // Clearing day 22 from 0x300000 (days 21 and 22) leaves 0x100000.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 21));
                    }
                    else
                    {
                        SMS_Day22_cell_bkg = Brushes.LightBlue;
                        // Days 21 and 22 together give 0x300000.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 21);
                    }
                    OnPropertyChanged(nameof(SMS_Day22_cell_select));
                }
            }
        }
        // Day 23 Of Month
        public Brush SMS_Day23_cell_bkg
        {
            get => _SMS_Day23_cell_bkg;
            set
            {
                // Day 23 background: stored and announced only when the reference differs.
                if (value != _SMS_Day23_cell_bkg)
                {
                    _SMS_Day23_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day23_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 23 maps to bit 22, mask value 0x400000.
        /// </summary>
        public bool SMS_Day23_cell_select
        {
            get => _SMS_Day23_cell_select;
            set
            {
                if (value != _SMS_Day23_cell_select)
                {
                    _SMS_Day23_cell_select = value;
                    if (value == false)
                    {
                        // Day 23 reverts to white.
                        SMS_Day23_cell_bkg = Brushes.White;
                        // ~0x400000 is 0xFFBFFFFF.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 22));
                    }
                    else
                    {
                        SMS_Day23_cell_bkg = Brushes.LightBlue;
                        // Days 21 to 23 together give 0x700000.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 22);
                    }
                    OnPropertyChanged(nameof(SMS_Day23_cell_select));
                }
            }
        }
        // Day 24 Of Month
        public Brush SMS_Day24_cell_bkg
        {
            get => _SMS_Day24_cell_bkg;
            set
            {
                // Day 24 background: stored and announced only when the reference differs.
                if (value != _SMS_Day24_cell_bkg)
                {
                    _SMS_Day24_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day24_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 24 maps to bit 23, mask value 0x800000, the top bit of the low three bytes.
        /// </summary>
        public bool SMS_Day24_cell_select
        {
            get => _SMS_Day24_cell_select;
            set
            {
                if (value != _SMS_Day24_cell_select)
                {
                    _SMS_Day24_cell_select = value;
                    if (value == false)
                    {
                        // Day 24 uses the gray brush.
                        SMS_Day24_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0xf0, 0xf0, 0xf0));
                        // From 0xFFFFFF (days 1 to 24), clearing day 24 leaves 0x7FFFFF.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 23));
                    }
                    else
                    {
                        SMS_Day24_cell_bkg = Brushes.LightBlue;
                        // Days 1 to 24 together fill the low three bytes, 0xFFFFFF.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 23);
                    }
                    OnPropertyChanged(nameof(SMS_Day24_cell_select));
                }
            }
        }
        // Day 25 Of Month
        public Brush SMS_Day25_cell_bkg
        {
            get => _SMS_Day25_cell_bkg;
            set
            {
                // Day 25 background: stored and announced only when the reference differs.
                if (value != _SMS_Day25_cell_bkg)
                {
                    _SMS_Day25_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day25_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 25 maps to bit 24, mask value 0x1000000, the lowest bit of the top byte.
        /// </summary>
        public bool SMS_Day25_cell_select
        {
            get => _SMS_Day25_cell_select;
            set
            {
                if (value != _SMS_Day25_cell_select)
                {
                    _SMS_Day25_cell_select = value;
                    if (value == false)
                    {
                        // Day 25 uses the gray brush, as does day 24 before it.
                        SMS_Day25_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0xf0, 0xf0, 0xf0));
                        // ~0x1000000 is 0xFEFFFFFF.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 24));
                    }
                    else
                    {
                        SMS_Day25_cell_bkg = Brushes.LightBlue;
                        // Day 25 alone gives 0x1000000.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 24);
                    }
                    OnPropertyChanged(nameof(SMS_Day25_cell_select));
                }
            }
        }
        // Day 26 Of Month
        public Brush SMS_Day26_cell_bkg
        {
            get => _SMS_Day26_cell_bkg;
            set
            {
                // Day 26 background: stored and announced only when the reference differs.
                if (value != _SMS_Day26_cell_bkg)
                {
                    _SMS_Day26_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day26_cell_bkg));
                }
            }
        }
        public bool SMS_Day26_cell_select
        {
            
            // Day 26 maps to bit 25, mask value 0x2000000.
            get => _SMS_Day26_cell_select;
            set
            {
                if (value != _SMS_Day26_cell_select)
                {
                    _SMS_Day26_cell_select = value;
                    if (value == false)
                    {
                        // Day 26 reverts to white.
                        SMS_Day26_cell_bkg = Brushes.White;
                        // 0x3000000 (days 25 and 26) becomes 0x1000000 when day 26 is cleared.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 25));
                    }
                    else
                    {
                        SMS_Day26_cell_bkg = Brushes.LightBlue;
                        // Days 25 and 26 together give 0x3000000.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 25);
                    }
                    OnPropertyChanged(nameof(SMS_Day26_cell_select));
                }
            }
        }
        // Day 27 Of Month
        public Brush SMS_Day27_cell_bkg
        {
            get => _SMS_Day27_cell_bkg;
            set
            {
                // Day 27 background: stored and announced only when the reference differs.
                if (value != _SMS_Day27_cell_bkg)
                {
                    _SMS_Day27_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day27_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 27 maps to bit 26, mask value 0x4000000.
        /// </summary>
        public bool SMS_Day27_cell_select
        {
            get => _SMS_Day27_cell_select;
            set
            {
                if (value != _SMS_Day27_cell_select)
                {
                    _SMS_Day27_cell_select = value;
                    if (value == false)
                    {
                        // Day 27 uses the gray brush.
                        SMS_Day27_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0xf0, 0xf0, 0xf0));
                        // ~0x4000000 is 0xFBFFFFFF.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 26));
                    }
                    else
                    {
                        SMS_Day27_cell_bkg = Brushes.LightBlue;
                        // Day 27 alone gives 0x4000000.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 26);
                    }
                    OnPropertyChanged(nameof(SMS_Day27_cell_select));
                }
            }
        }
        // Day 28 Of Month
        public Brush SMS_Day28_cell_bkg
        {
            get => _SMS_Day28_cell_bkg;
            set
            {
                // Day 28 background: stored and announced only when the reference differs.
                if (value != _SMS_Day28_cell_bkg)
                {
                    _SMS_Day28_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day28_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 28 maps to bit 27, mask value 0x8000000. Days 1 to 28 are the days that every month
        /// has.
        /// </summary>
        public bool SMS_Day28_cell_select
        {
            get => _SMS_Day28_cell_select;
            set
            {
                if (value != _SMS_Day28_cell_select)
                {
                    _SMS_Day28_cell_select = value;
                    if (value == false)
                    {
                        // Day 28 reverts to white.
                        SMS_Day28_cell_bkg = Brushes.White;
                        // From 0xFFFFFFF (days 1 to 28), clearing day 28 leaves 0x7FFFFFF.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 27));
                    }
                    else
                    {
                        SMS_Day28_cell_bkg = Brushes.LightBlue;
                        // Days 1 to 28 together give 0xFFFFFFF.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 27);
                    }
                    OnPropertyChanged(nameof(SMS_Day28_cell_select));
                }
            }
        }
        // Day 29 Of Month
        public Brush SMS_Day29_cell_bkg
        {
            get => _SMS_Day29_cell_bkg;
            set
            {
                // Day 29 background: stored and announced only when the reference differs.
                if (value != _SMS_Day29_cell_bkg)
                {
                    _SMS_Day29_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day29_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 29 maps to bit 28, mask value 0x10000000. No setter here checks whether the day
        /// exists in any particular month.
        /// </summary>
        public bool SMS_Day29_cell_select
        {
            get => _SMS_Day29_cell_select;
            set
            {
                if (value != _SMS_Day29_cell_select)
                {
                    _SMS_Day29_cell_select = value;
                    if (value == false)
                    {
                        // Day 29 uses the gray brush.
                        SMS_Day29_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xff, 0xf0, 0xf0, 0xf0));
                        // ~0x10000000 is 0xEFFFFFFF.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 28));
                    }
                    else
                    {
                        SMS_Day29_cell_bkg = Brushes.LightBlue;
                        // Day 29 alone gives 0x10000000.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 28);
                    }
                    OnPropertyChanged(nameof(SMS_Day29_cell_select));
                }
            }
        }
        // Day 30 Of Month
        public Brush SMS_Day30_cell_bkg
        {
            get => _SMS_Day30_cell_bkg;
            set
            {
                // Day 30 background: stored and announced only when the reference differs.
                if (value != _SMS_Day30_cell_bkg)
                {
                    _SMS_Day30_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day30_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 30 maps to bit 29, mask value 0x20000000.
        /// </summary>
        public bool SMS_Day30_cell_select
        {
            get => _SMS_Day30_cell_select;
            set
            {
                if (value != _SMS_Day30_cell_select)
                {
                    _SMS_Day30_cell_select = value;
                    if (value == false)
                    {
                        // Day 30 reverts to white.
                        SMS_Day30_cell_bkg = Brushes.White;
                        // 0x30000000 (days 29 and 30) becomes 0x10000000 when day 30 is cleared.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 29));
                    }
                    else
                    {
                        SMS_Day30_cell_bkg = Brushes.LightBlue;
                        // Days 29 and 30 together give 0x30000000.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 29);
                    }
                    OnPropertyChanged(nameof(SMS_Day30_cell_select));
                }
            }
        }
        // Day 31 Of Month
        public Brush SMS_Day31_cell_bkg
        {
            get => _SMS_Day31_cell_bkg;
            set
            {
                // Day 31 background: stored and announced only when the reference differs.
                if (value != _SMS_Day31_cell_bkg)
                {
                    _SMS_Day31_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day31_cell_bkg));
                }
            }
        }
        /// <summary>
        /// Day 31 maps to bit 30, mask value 0x40000000, the highest bit any day uses.
        /// </summary>
        public bool SMS_Day31_cell_select
        {
            get => _SMS_Day31_cell_select;
            set
            {
                if (value != _SMS_Day31_cell_select)
                {
                    _SMS_Day31_cell_select = value;
                    if (value == false)
                    {
                        // Day 31 reverts to white.
                        SMS_Day31_cell_bkg = Brushes.White;
                        // ~0x40000000 is 0xBFFFFFFF. With all 31 days set, 0x7FFFFFFF drops to
                        // 0x3FFFFFFF.
                        Loc_SMS_DayOfMonth &= ~((uint)(1 << 30));
                    }
                    else
                    {
                        SMS_Day31_cell_bkg = Brushes.LightBlue;
                        // 1 << 30 is still a positive int, so the cast to uint gives exactly
                        // 0x40000000. With all 31 days set, the mask reads 0x7FFFFFFF and bit 31
                        // stays as it was.
                        Loc_SMS_DayOfMonth |= (uint)(1 << 30);
                    }
                    // Raised last, after both the brush notification and the mask update for day
                    // 31.
                    OnPropertyChanged(nameof(SMS_Day31_cell_select));
                }
            }
        }
        
    }
}
