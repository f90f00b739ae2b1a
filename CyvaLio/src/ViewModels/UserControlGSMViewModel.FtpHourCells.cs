/*
 * Connects a grid of day-of-month and hour-of-day cells in a WPF view to two bit masks on the view
 * model. Each cell has a bool selection property and a Brush background property. Setting the
 * selection repaints the cell, sets or clears one bit in Loc_FTP_DayOfMonth or Loc_FTP_Hour, and
 * raises PropertyChanged so bound controls refresh. Day N owns bit N−1 of the day mask, and hour H
 * owns bit H of the hour mask. FTP_SetScheduleHour turns an hour mask into selected cells and
 * stores it in FTP_Schedule.Hours, while FTP_HoursClear resets all 24 hour cells to unselected;
 * FTP_SetScheduleHour never deselects, so the grid matches a new mask exactly only when it is
 * cleared first.
 */
using System.Windows.Media;

namespace CyvaLio.ViewModels
{
    #region Пользовательский ввод
    public partial class UserControlGSMViewModel : ObservableObject
    {
        /// <summary>
        /// Selection state of the day-20 cell, mapped to bit 19 (524288 = 2^19) of
        /// Loc_FTP_DayOfMonth. The setter acts only on a real change, so assigning the current
        /// value again neither touches the mask nor raises PropertyChanged. On a change it stores
        /// the flag, repaints through FTP_Day20_cell_bkg (which raises its own notification),
        /// updates the bit and then announces the selection.
        /// </summary>
        public bool FTP_Day20_cell_select
        {
            get { return _FTP_Day20_cell_select; }
            set
            {
                if (value != _FTP_Day20_cell_select)
                {
                    _FTP_Day20_cell_select = value;
                    if (value == false)
                    { 
                        // A deselected day-20 cell goes back to an opaque light grey (alpha 255,
                        // RGB 240,240,240) rather than white. The resting shade differs from cell
                        // to cell in this grid, so each cell's shade must stay the same wherever
                        // that cell is reset.
                        FTP_Day20_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // ~524288U is 0xFFF7FFFF, so the AND clears bit 19 and leaves the other
                        // days untouched; a mask of 0x000C0000 (days 19 and 20) becomes 0x00040000
                        // (day 19 only).
                        Loc_FTP_DayOfMonth &= (uint)(~(524288U)); 
                    }
                    else 
                    { 
                        FTP_Day20_cell_bkg = Brushes.LightBlue;
                        // OR-ing sets only bit 19, so it is idempotent and days already selected
                        // stay selected.
                        Loc_FTP_DayOfMonth |= 524288U; 
                    }
                    // Raised after both the brush and the mask are updated, so a handler reacting
                    // to the selection already sees the new mask value.
                    OnPropertyChanged("FTP_Day20_cell_select");
                }
            }
        }
        /// <summary>
        /// Background brush bound to the day-21 cell. The guard compares Brush references, not
        /// colors, because Brush does not overload equality. A freshly built SolidColorBrush
        /// therefore always counts as a change and raises PropertyChanged, while assigning the same
        /// shared Brushes instance again does not.
        /// </summary>
        public Brush FTP_Day21_cell_bkg
        {
            get { return _FTP_Day21_cell_bkg; }
            set
            {
                if (value != _FTP_Day21_cell_bkg)
                {
                    _FTP_Day21_cell_bkg = value;
                    OnPropertyChanged("FTP_Day21_cell_bkg");
                }
            }
        }       
        /// <summary>
        /// Day 21 uses bit 20 (1048576 = 2^20) and rests on plain white when deselected, unlike the
        /// grey of day 20.
        /// </summary>
        public bool FTP_Day21_cell_select
        {
            get { return _FTP_Day21_cell_select; }
            set
            {
                if (value != _FTP_Day21_cell_select)
                {
                    _FTP_Day21_cell_select = value;
                    if (value == false)
                    {
                        FTP_Day21_cell_bkg = Brushes.White;
                        // ~1048576U is 0xFFEFFFFF and clears bit 20 only; a mask of 0x00180000
                        // (days 20 and 21) becomes 0x00080000.
                        Loc_FTP_DayOfMonth &= (uint)(~(1048576U)); 
                    }
                    else
                    {
                        FTP_Day21_cell_bkg = Brushes.LightBlue;
                        // The int literal is a positive constant, so it converts implicitly to
                        // uint for the compound OR and sets the same bit the AND above clears.
                        Loc_FTP_DayOfMonth |= 1048576; 
                    }
                    OnPropertyChanged("FTP_Day21_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the day-22 cell, assigned by FTP_Day22_cell_select below each time the
        /// selection flips.
        /// </summary>
        public Brush FTP_Day22_cell_bkg
        {
            get { return _FTP_Day22_cell_bkg; }
            set
            {
                if (value != _FTP_Day22_cell_bkg)
                {
                    _FTP_Day22_cell_bkg = value;
                    OnPropertyChanged("FTP_Day22_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Day 22 maps to bit 21 (2097152 = 2^21); deselection restores the grey shade.
        /// </summary>
        public bool FTP_Day22_cell_select
        {
            get { return _FTP_Day22_cell_select; }
            set
            {
                if (value != _FTP_Day22_cell_select)
                {
                    _FTP_Day22_cell_select = value;
                    if (value == false)
                    {
                        FTP_Day22_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // Clearing bit 21 of a mask 0x00300000 (days 21 and 22) leaves 0x00100000,
                        // with day 21 still selected.
                        Loc_FTP_DayOfMonth &= (uint)(~2097152U); 
                    }
                    else
                    {
                        FTP_Day22_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_DayOfMonth |= 2097152;
                    }
                    OnPropertyChanged("FTP_Day22_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the day-23 cell; it is white or light blue depending on
        /// FTP_Day23_cell_select.
        /// </summary>
        public Brush FTP_Day23_cell_bkg
        {
            get { return _FTP_Day23_cell_bkg; }
            set
            {
                if (value != _FTP_Day23_cell_bkg)
                {
                    _FTP_Day23_cell_bkg = value;
                    OnPropertyChanged("FTP_Day23_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Day 23 maps to bit 22 (4194304 = 2^22) and rests on white.
        /// </summary>
        public bool FTP_Day23_cell_select
        {
            get { return _FTP_Day23_cell_select; }
            set
            {
                if (value != _FTP_Day23_cell_select)
                {
                    _FTP_Day23_cell_select = value;
                    if (value == false)
                    {
                        FTP_Day23_cell_bkg = Brushes.White;
                        // ~4194304U is 0xFFBFFFFF, so only the day-23 bit drops out of the mask.
                        Loc_FTP_DayOfMonth &= (uint)(~4194304U); 
                    }
                    else
                    { 
                        FTP_Day23_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_DayOfMonth |= 4194304;
                    }
                    OnPropertyChanged("FTP_Day23_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the day-24 cell; grey when deselected, light blue when selected.
        /// </summary>
        public Brush FTP_Day24_cell_bkg
        {
            get { return _FTP_Day24_cell_bkg; }
            set
            {
                if (value != _FTP_Day24_cell_bkg)
                {
                    _FTP_Day24_cell_bkg = value;
                    OnPropertyChanged("FTP_Day24_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Day 24 maps to bit 23 (8388608 = 2^23) and rests on the grey shade.
        /// </summary>
        public bool FTP_Day24_cell_select
        {
            get { return _FTP_Day24_cell_select; }
            set
            {
                if (value != _FTP_Day24_cell_select)
                {
                    _FTP_Day24_cell_select = value;
                    if (value == false)
                    { 
                        FTP_Day24_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // 8388608 is 0x00800000, the top bit of the third byte; with day N on bit
                        // N−1, days 17 to 24 together fill that byte.
                        Loc_FTP_DayOfMonth &= (uint)(~8388608U); 
                    }
                    else
                    { 
                        FTP_Day24_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_DayOfMonth |= 8388608;
                    }
                    OnPropertyChanged("FTP_Day24_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the day-25 cell, repainted by its select setter.
        /// </summary>
        public Brush FTP_Day25_cell_bkg
        {
            get { return _FTP_Day25_cell_bkg; }
            set
            {
                if (value != _FTP_Day25_cell_bkg)
                {
                    _FTP_Day25_cell_bkg = value;
                    OnPropertyChanged("FTP_Day25_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Day 25 maps to bit 24 (16777216 = 2^24). Like day 24 it rests on grey, so the grey and
        /// white shades do not strictly alternate along the row.
        /// </summary>
        public bool FTP_Day25_cell_select
        {
            get { return _FTP_Day25_cell_select; }
            set
            {
                if (value != _FTP_Day25_cell_select)
                {
                    _FTP_Day25_cell_select = value;
                    if (value == false)
                    { 
                        FTP_Day25_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // 16777216 is 0x01000000, the lowest bit of the top byte; clearing it
                        // leaves the lower 24 day bits as they were.
                        Loc_FTP_DayOfMonth &= (uint)(~16777216U); 
                    }
                    else 
                    { 
                        FTP_Day25_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_DayOfMonth |= 16777216; 
                    }
                    OnPropertyChanged("FTP_Day25_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the day-26 cell; white or light blue.
        /// </summary>
        public Brush FTP_Day26_cell_bkg
        {
            get { return _FTP_Day26_cell_bkg; }
            set
            {
                if (value != _FTP_Day26_cell_bkg)
                {
                    _FTP_Day26_cell_bkg = value;
                    OnPropertyChanged("FTP_Day26_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Day 26 maps to bit 25 (33554432 = 2^25) and rests on white.
        /// </summary>
        public bool FTP_Day26_cell_select
        {
            get { return _FTP_Day26_cell_select; }
            set
            {
                if (value != _FTP_Day26_cell_select)
                {
                    _FTP_Day26_cell_select = value;
                    if (value == false)
                    { 
                        FTP_Day26_cell_bkg = Brushes.White;
                        // ~33554432U is 0xFDFFFFFF, dropping only the day-26 bit.
                        Loc_FTP_DayOfMonth &= (uint)(~33554432U); 
                    }
                    else
                    { 
                        FTP_Day26_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_DayOfMonth |= 33554432;
                    }
                    OnPropertyChanged("FTP_Day26_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the day-27 cell; grey or light blue.
        /// </summary>
        public Brush FTP_Day27_cell_bkg
        {
            get { return _FTP_Day27_cell_bkg; }
            set
            {
                if (value != _FTP_Day27_cell_bkg)
                {
                    _FTP_Day27_cell_bkg = value;
                    OnPropertyChanged("FTP_Day27_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Day 27 maps to bit 26 (67108864 = 2^26) and rests on grey.
        /// </summary>
        public bool FTP_Day27_cell_select
        {
            get { return _FTP_Day27_cell_select; }
            set
            {
                if (value != _FTP_Day27_cell_select)
                {
                    _FTP_Day27_cell_select = value;
                    if (value == false)
                    { 
                        FTP_Day27_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // A mask of 0x06000000 (days 26 and 27) becomes 0x02000000 after this AND.
                        Loc_FTP_DayOfMonth &= (uint)(~67108864U); 
                    }
                    else 
                    { 
                        FTP_Day27_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_DayOfMonth |= 67108864; 
                    }
                    OnPropertyChanged("FTP_Day27_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the day-28 cell; white or light blue.
        /// </summary>
        public Brush FTP_Day28_cell_bkg
        {
            get { return _FTP_Day28_cell_bkg; }
            set
            {
                if (value != _FTP_Day28_cell_bkg)
                {
                    _FTP_Day28_cell_bkg = value;
                    OnPropertyChanged("FTP_Day28_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Day 28 maps to bit 27 (134217728 = 2^27) and rests on white.
        /// </summary>
        public bool FTP_Day28_cell_select
        {
            get { return _FTP_Day28_cell_select; }
            set
            {
                if (value != _FTP_Day28_cell_select)
                {
                    _FTP_Day28_cell_select = value;
                    if (value == false)
                    { 
                        FTP_Day28_cell_bkg = Brushes.White;
                        // ~134217728U is 0xF7FFFFFF, clearing only the day-28 bit.
                        Loc_FTP_DayOfMonth &= (uint)(~134217728U);
                    }
                    else
                    {
                        FTP_Day28_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_DayOfMonth |= 134217728; 
                    }
                    OnPropertyChanged("FTP_Day28_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the day-29 cell; grey or light blue.
        /// </summary>
        public Brush FTP_Day29_cell_bkg
        {
            get { return _FTP_Day29_cell_bkg; }
            set
            {
                if (value != _FTP_Day29_cell_bkg)
                {
                    _FTP_Day29_cell_bkg = value;
                    OnPropertyChanged("FTP_Day29_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Day 29 maps to bit 28 (268435456 = 2^28) and rests on grey.
        /// </summary>
        public bool FTP_Day29_cell_select
        {
            get { return _FTP_Day29_cell_select; }
            set
            {
                if (value != _FTP_Day29_cell_select)
                {
                    _FTP_Day29_cell_select = value;
                    if (value == false)
                    { 
                        FTP_Day29_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // ~268435456U is 0xEFFFFFFF, clearing only the day-29 bit.
                        Loc_FTP_DayOfMonth &= (uint)(~268435456U); 
                    }
                    else 
                    { 
                        FTP_Day29_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_DayOfMonth |= 268435456; 
                    }
                    OnPropertyChanged("FTP_Day29_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the day-30 cell; white or light blue.
        /// </summary>
        public Brush FTP_Day30_cell_bkg
        {
            get { return _FTP_Day30_cell_bkg; }
            set
            {
                if (value != _FTP_Day30_cell_bkg)
                {
                    _FTP_Day30_cell_bkg = value;
                    OnPropertyChanged("FTP_Day30_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Day 30 maps to bit 29 (536870912 = 2^29) and rests on white.
        /// </summary>
        public bool FTP_Day30_cell_select
        {
            get { return _FTP_Day30_cell_select; }
            set
            {
                if (value != _FTP_Day30_cell_select)
                {
                    _FTP_Day30_cell_select = value;
                    if (value == false)
                    {
                        FTP_Day30_cell_bkg = Brushes.White;
                        // ~536870912U is 0xDFFFFFFF, clearing only the day-30 bit.
                        Loc_FTP_DayOfMonth &= (uint)(~536870912U); 
                    }
                    else
                    {
                        FTP_Day30_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_DayOfMonth |= 536870912; 
                    }
                    OnPropertyChanged("FTP_Day30_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the day-31 cell; white or light blue.
        /// </summary>
        public Brush FTP_Day31_cell_bkg
        {
            get { return _FTP_Day31_cell_bkg; }
            set
            {
                if (value != _FTP_Day31_cell_bkg)
                {
                    _FTP_Day31_cell_bkg = value;
                    OnPropertyChanged("FTP_Day31_cell_bkg");
                }
            }
        }
        /// <summary>
        /// With day N on bit N−1, day 31 lands on bit 30 (1073741824 = 0x40000000), the highest bit
        /// any day of the month needs in the 32-bit mask. It rests on white, as day 30 does.
        /// </summary>
        public bool FTP_Day31_cell_select
        {
            get { return _FTP_Day31_cell_select; }
            set
            {
                if (value != _FTP_Day31_cell_select)
                {
                    _FTP_Day31_cell_select = value;
                    if (value == false)
                    { 
                        FTP_Day31_cell_bkg = Brushes.White;
                        // ~1073741824U is 0xBFFFFFFF, clearing only the day-31 bit; a mask with
                        // every day 1 to 31 set (0x7FFFFFFF) becomes 0x3FFFFFFF.
                        Loc_FTP_DayOfMonth &= (uint)(~1073741824U); 
                    }
                    else 
                    { 
                        FTP_Day31_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_DayOfMonth |= 1073741824; 
                    }
                    OnPropertyChanged("FTP_Day31_cell_select");
                }
            }
        }

        /// <summary>
        /// Applies an hour mask to the grid. Bit H of value selects hour cell H through its setter,
        /// which paints it light blue and sets bit H in Loc_FTP_Hour. Cells whose bit is clear are
        /// left as they are, so the call adds to the current selection rather than replacing it.
        /// For example, value 261 (0x105) has bits 0, 2 and 8 set and selects hours 00, 02 and 08.
        /// </summary>
        void FTP_SetScheduleHour(uint value)
        {
            // Each test masks one power of two and compares with that power, which is true exactly
            // when the bit is set. The tests are independent, so any mix of hours can be selected
            // in one call.
            if ((value & 1) == 1)
            {
                // An hour that is already selected makes this assignment a no-op, so Loc_FTP_Hour
                // changes only for newly selected cells.
                FTP_Hour00_cell_select = true;
            }
            if ((value & 2) == 2)
            {
                FTP_Hour01_cell_select = true;
            }
            if ((value & 4) == 4)
            {
                FTP_Hour02_cell_select = true;
            }
            if ((value & 8) == 8)
            {
                FTP_Hour03_cell_select = true;
            }
            if ((value & 16) == 16)
            {
                FTP_Hour04_cell_select = true;
            }
            if ((value & 32) == 32)
            {
                FTP_Hour05_cell_select = true;
            }
            if ((value & 64) == 64)
            {
                FTP_Hour06_cell_select = true;
            }
            if ((value & 128) == 128)
            {
                FTP_Hour07_cell_select = true;
            }
            if ((value & 256) == 256)
            {
                FTP_Hour08_cell_select = true;
            }
            if ((value & 512) == 512)
            {
                FTP_Hour09_cell_select = true;
            }
            if ((value & 1024) == 1024)
            {
                FTP_Hour10_cell_select = true;
            }
            if ((value & 2048) == 2048)
            {
                FTP_Hour11_cell_select = true;
            }
            if ((value & 4096) == 4096)
            {
                FTP_Hour12_cell_select = true;
            }
            if ((value & 8192) == 8192)
            {
                FTP_Hour13_cell_select = true;
            }
            if ((value & 16384) == 16384)
            {
                FTP_Hour14_cell_select = true;
            }
            if ((value & 32768) == 32768)
            {
                FTP_Hour15_cell_select = true;
            }
            if ((value & 65536) == 65536)
            {
                FTP_Hour16_cell_select = true;
            }
            if ((value & 131072) == 131072)
            {
                FTP_Hour17_cell_select = true;
            }
            if ((value & 262144) == 262144)
            {
                FTP_Hour18_cell_select = true;
            }
            // 524288 is 2^19; the day mask uses the same value for day 20, but the two masks are
            // separate fields, so there is no clash.
            if ((value & 524288) == 524288)
            {
                FTP_Hour19_cell_select = true;
            }
            if ((value & 1048576) == 1048576)
            {
                FTP_Hour20_cell_select = true;
            }
            if ((value & 2097152) == 2097152)
            {
                FTP_Hour21_cell_select = true;
            }
            if ((value & 4194304) == 4194304)
            {
                FTP_Hour22_cell_select = true;
            }
            // 8388608 = 2^23 is the last hour bit tested; bits 24 to 31 of value select no cell.
            if ((value & 8388608) == 8388608)
            {
                FTP_Hour23_cell_select = true;
            }
            // The raw argument is stored here, not Loc_FTP_Hour, so any bits above 23 are kept,
            // and cells selected before the call do not show up in FTP_Schedule.Hours.
            FTP_Schedule.Hours = value;

            // Runs on every call, including one with value 0 that selects no cell.
            FileNameBackground = Brushes.Yellow;
        }
        /// <summary>
        /// Resets all 24 hour cells to unselected. Hours 00, 02, 05, 07, 08, 10, 13, 15, 16, 18, 21
        /// and 23 get the grey 240,240,240 brush and the other twelve get white, matching the
        /// resting colors the setters for hours 00 to 11 use. Each background is assigned before
        /// its flag because the setter repaints only on a change; without this, a cell that is
        /// already unselected would keep whatever brush it had.
        /// </summary>
        void FTP_HoursClear()
        {
            // Each new grey brush is a new reference, so the background setter always raises
            // PropertyChanged for it.
            FTP_Hour00_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            // For a selected cell this clears bit 0 of Loc_FTP_Hour and repaints it once more with
            // a fresh grey brush; for a cell that is already unselected it does nothing.
            FTP_Hour00_cell_select = false;
            FTP_Hour02_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            FTP_Hour02_cell_select = false;
            FTP_Hour05_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            FTP_Hour05_cell_select = false;           
            FTP_Hour07_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            FTP_Hour07_cell_select = false;
            FTP_Hour08_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            FTP_Hour08_cell_select = false;
            FTP_Hour10_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            FTP_Hour10_cell_select = false;
            FTP_Hour13_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            FTP_Hour13_cell_select = false;
            FTP_Hour15_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            FTP_Hour15_cell_select = false;
            FTP_Hour16_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            FTP_Hour16_cell_select = false;
            FTP_Hour18_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            FTP_Hour18_cell_select = false;
            FTP_Hour21_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            FTP_Hour21_cell_select = false;
            FTP_Hour23_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            FTP_Hour23_cell_select = false;

            // The white group uses the shared Brushes.White instance, so a cell that is already
            // white raises no notification on this assignment.
            FTP_Hour01_cell_bkg = Brushes.White;
            // Clears bit 1 of Loc_FTP_Hour only if hour 01 was selected, as the setter skips
            // unchanged values.
            FTP_Hour01_cell_select = false;
            FTP_Hour03_cell_bkg = Brushes.White;
            FTP_Hour03_cell_select = false;
            FTP_Hour04_cell_bkg = Brushes.White;
            FTP_Hour04_cell_select = false;
            FTP_Hour06_cell_bkg = Brushes.White;
            FTP_Hour06_cell_select = false;
            FTP_Hour09_cell_bkg = Brushes.White;
            FTP_Hour09_cell_select = false;
            FTP_Hour11_cell_bkg = Brushes.White;
            FTP_Hour11_cell_select = false;
            FTP_Hour12_cell_bkg = Brushes.White;
            FTP_Hour12_cell_select = false;
            FTP_Hour14_cell_bkg = Brushes.White;
            FTP_Hour14_cell_select = false;
            FTP_Hour17_cell_bkg = Brushes.White;
            FTP_Hour17_cell_select = false;
            FTP_Hour19_cell_bkg = Brushes.White;
            FTP_Hour19_cell_select = false;
            FTP_Hour20_cell_bkg = Brushes.White;
            FTP_Hour20_cell_select = false;
            FTP_Hour22_cell_bkg = Brushes.White;
            FTP_Hour22_cell_select = false;
        }

        /// <summary>
        /// Background for the hour-00 cell; grey or light blue depending on FTP_Hour00_cell_select.
        /// </summary>
        public Brush FTP_Hour00_cell_bkg
        {
            get { return _FTP_Hour00_cell_bkg; }
            set
            {
                if (value != _FTP_Hour00_cell_bkg)
                {
                    _FTP_Hour00_cell_bkg = value;
                    OnPropertyChanged("FTP_Hour00_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Hour cell 00, mapped to bit 0 (value 1) of Loc_FTP_Hour. Hour H uses bit H here, the
        /// same bit FTP_SetScheduleHour tests for it, so a mask fed into that method comes back on
        /// the same bits in Loc_FTP_Hour.
        /// </summary>
        public bool FTP_Hour00_cell_select
        {
            get { return _FTP_Hour00_cell_select; }
            set
            {
                if (value != _FTP_Hour00_cell_select)
                {
                    _FTP_Hour00_cell_select = value;
                    if (value == false)
                    { 
                        FTP_Hour00_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // ~1U is 0xFFFFFFFE and clears only bit 0; a mask of 5 (hours 00 and 02)
                        // becomes 4.
                        Loc_FTP_Hour &= (uint)(~1U); 
                    }
                    else
                    { 
                        FTP_Hour00_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour |= 1U;
                    }
                    OnPropertyChanged("FTP_Hour00_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the hour-01 cell; white or light blue.
        /// </summary>
        public Brush FTP_Hour01_cell_bkg
        {
            get { return _FTP_Hour01_cell_bkg; }
            set
            {
                if (value != _FTP_Hour01_cell_bkg)
                {
                    _FTP_Hour01_cell_bkg = value;
                    OnPropertyChanged("FTP_Hour01_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Hour 01 uses bit 1 (value 2) and rests on white.
        /// </summary>
        public bool FTP_Hour01_cell_select
        {
            get { return _FTP_Hour01_cell_select; }
            set
            {
                if (value != _FTP_Hour01_cell_select)
                {
                    _FTP_Hour01_cell_select = value;
                    if (value == false)
                    { 
                        FTP_Hour01_cell_bkg = Brushes.White;
                        // A mask of 3 (hours 00 and 01) becomes 1 after this AND.
                        Loc_FTP_Hour &= (uint)(~2U); 
                    }
                    else
                    { 
                        FTP_Hour01_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour |= 2; 
                    }
                    OnPropertyChanged("FTP_Hour01_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the hour-02 cell; grey or light blue.
        /// </summary>
        public Brush FTP_Hour02_cell_bkg
        {
            get { return _FTP_Hour02_cell_bkg; }
            set
            {
                if (value != _FTP_Hour02_cell_bkg)
                {
                    _FTP_Hour02_cell_bkg = value;
                    OnPropertyChanged("FTP_Hour02_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Hour 02 uses bit 2 (value 4) and rests on grey.
        /// </summary>
        public bool FTP_Hour02_cell_select
        {
            get { return _FTP_Hour02_cell_select; }
            set
            {
                if (value != _FTP_Hour02_cell_select)
                {
                    _FTP_Hour02_cell_select = value;
                    if (value == false)
                    { 
                        FTP_Hour02_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // ~4U is 0xFFFFFFFB; a mask of 7 (hours 00 to 02) becomes 3.
                        Loc_FTP_Hour &= (uint)(~4U); 
                    }
                    else
                    { 
                        FTP_Hour02_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour |= 4; 
                    }
                    OnPropertyChanged("FTP_Hour02_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the hour-03 cell; white or light blue.
        /// </summary>
        public Brush FTP_Hour03_cell_bkg
        {
            get { return _FTP_Hour03_cell_bkg; }
            set
            {
                if (value != _FTP_Hour03_cell_bkg)
                {
                    _FTP_Hour03_cell_bkg = value;
                    OnPropertyChanged("FTP_Hour03_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Hour 03 uses bit 3 (value 8) and rests on white.
        /// </summary>
        public bool FTP_Hour03_cell_select
        {
            get { return _FTP_Hour03_cell_select; }
            set
            {
                if (value != _FTP_Hour03_cell_select)
                {
                    _FTP_Hour03_cell_select = value;
                    if (value == false)
                    {
                        FTP_Hour03_cell_bkg = Brushes.White;
                        Loc_FTP_Hour &= (uint)(~8U);
                    }
                    else 
                    { 
                        FTP_Hour03_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour |= 8;
                    }
                    OnPropertyChanged("FTP_Hour03_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the hour-04 cell; white or light blue.
        /// </summary>
        public Brush FTP_Hour04_cell_bkg
        {
            get { return _FTP_Hour04_cell_bkg; }
            set
            {
                if (value != _FTP_Hour04_cell_bkg)
                {
                    _FTP_Hour04_cell_bkg = value;
                    OnPropertyChanged("FTP_Hour04_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Hour 04 uses bit 4 (value 16) and, like hour 03, rests on white.
        /// </summary>
        public bool FTP_Hour04_cell_select
        {
            get { return _FTP_Hour04_cell_select; }
            set
            {
                if (value != _FTP_Hour04_cell_select)
                {
                    _FTP_Hour04_cell_select = value;
                    if (value == false)
                    { 
                        FTP_Hour04_cell_bkg = Brushes.White;
                        Loc_FTP_Hour &= (uint)(~16U);
                    }
                    else 
                    { 
                        FTP_Hour04_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour |= 16;
                    }
                    OnPropertyChanged("FTP_Hour04_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the hour-05 cell; grey or light blue.
        /// </summary>
        public Brush FTP_Hour05_cell_bkg
        {
            get { return _FTP_Hour05_cell_bkg; }
            set
            {
                if (value != _FTP_Hour05_cell_bkg)
                {
                    _FTP_Hour05_cell_bkg = value;
                    OnPropertyChanged("FTP_Hour05_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Hour 05 uses bit 5 (value 32) and rests on grey.
        /// </summary>
        public bool FTP_Hour05_cell_select
        {
            get { return _FTP_Hour05_cell_select; }
            set
            {
                if (value != _FTP_Hour05_cell_select)
                {
                    _FTP_Hour05_cell_select = value;
                    if (value == false)
                    { 
                        FTP_Hour05_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_FTP_Hour &= (uint)(~32U);
                    }
                    else 
                    { 
                        FTP_Hour05_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour |= 32;
                    }
                    OnPropertyChanged("FTP_Hour05_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the hour-06 cell; white or light blue.
        /// </summary>
        public Brush FTP_Hour06_cell_bkg
        {
            get { return _FTP_Hour06_cell_bkg; }
            set
            {
                if (value != _FTP_Hour06_cell_bkg)
                {
                    _FTP_Hour06_cell_bkg = value;
                    OnPropertyChanged("FTP_Hour06_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Hour 06 uses bit 6 (value 64) and rests on white.
        /// </summary>
        public bool FTP_Hour06_cell_select
        {
            get { return _FTP_Hour06_cell_select; }
            set
            {
                if (value != _FTP_Hour06_cell_select)
                {
                    _FTP_Hour06_cell_select = value;
                    if (value == false)
                    { 
                        FTP_Hour06_cell_bkg = Brushes.White;
                        Loc_FTP_Hour &= (uint)(~64U); 
                    }
                    else 
                    { 
                        FTP_Hour06_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour |= 64; 
                    }
                    OnPropertyChanged("FTP_Hour06_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the hour-07 cell; grey or light blue.
        /// </summary>
        public Brush FTP_Hour07_cell_bkg
        {
            get { return _FTP_Hour07_cell_bkg; }
            set
            {
                if (value != _FTP_Hour07_cell_bkg)
                {
                    _FTP_Hour07_cell_bkg = value;
                    OnPropertyChanged("FTP_Hour07_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Hour 07 uses bit 7 (value 128), the top bit of the low byte, and rests on grey.
        /// </summary>
        public bool FTP_Hour07_cell_select
        {
            get { return _FTP_Hour07_cell_select; }
            set
            {
                if (value != _FTP_Hour07_cell_select)
                {
                    _FTP_Hour07_cell_select = value;
                    if (value == false)
                    { 
                        FTP_Hour07_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_FTP_Hour &= (uint)(~128U); 
                    }
                    else 
                    { 
                        FTP_Hour07_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour |= 128; 
                    }
                    OnPropertyChanged("FTP_Hour07_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the hour-08 cell; grey or light blue.
        /// </summary>
        public Brush FTP_Hour08_cell_bkg
        {
            get { return _FTP_Hour08_cell_bkg; }
            set
            {
                if (value != _FTP_Hour08_cell_bkg)
                {
                    _FTP_Hour08_cell_bkg = value;
                    OnPropertyChanged("FTP_Hour08_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Hour 08 uses bit 8 (value 256), the first bit of the second byte, and rests on grey like
        /// hour 07.
        /// </summary>
        public bool FTP_Hour08_cell_select
        {
            get { return _FTP_Hour08_cell_select; }
            set
            {
                if (value != _FTP_Hour08_cell_select)
                {
                    _FTP_Hour08_cell_select = value;
                    if (value == false)
                    { 
                        FTP_Hour08_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        // A Loc_FTP_Hour of 261 (hours 00, 02 and 08) becomes 5 after this AND.
                        Loc_FTP_Hour &= (uint)(~256U); 
                    }
                    else 
                    { 
                        FTP_Hour08_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour |= 256;
                    }
                    OnPropertyChanged("FTP_Hour08_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the hour-09 cell; white or light blue.
        /// </summary>
        public Brush FTP_Hour09_cell_bkg
        {
            get { return _FTP_Hour09_cell_bkg; }
            set
            {
                if (value != _FTP_Hour09_cell_bkg)
                {
                    _FTP_Hour09_cell_bkg = value;
                    OnPropertyChanged("FTP_Hour09_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Hour 09 uses bit 9 (value 512) and rests on white.
        /// </summary>
        public bool FTP_Hour09_cell_select
        {
            get { return _FTP_Hour09_cell_select; }
            set
            {
                if (value != _FTP_Hour09_cell_select)
                {
                    _FTP_Hour09_cell_select = value;
                    if (value == false)
                    {
                        FTP_Hour09_cell_bkg = Brushes.White;
                        Loc_FTP_Hour &= (uint)(~512U);
                    }
                    else 
                    { 
                        FTP_Hour09_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour |= 512; 
                    }
                    OnPropertyChanged("FTP_Hour09_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the hour-10 cell; grey or light blue.
        /// </summary>
        public Brush FTP_Hour10_cell_bkg
        {
            get { return _FTP_Hour10_cell_bkg; }
            set
            {
                if (value != _FTP_Hour10_cell_bkg)
                {
                    _FTP_Hour10_cell_bkg = value;
                    OnPropertyChanged("FTP_Hour10_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Hour 10 uses bit 10 (value 1024) and rests on grey.
        /// </summary>
        public bool FTP_Hour10_cell_select
        {
            get { return _FTP_Hour10_cell_select; }
            set
            {
                if (value != _FTP_Hour10_cell_select)
                {
                    _FTP_Hour10_cell_select = value;
                    if (value == false)
                    { 
                        FTP_Hour10_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
                        Loc_FTP_Hour &= (uint)(~1024U);
                    }
                    else 
                    { 
                        FTP_Hour10_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour |= 1024;
                    }
                    OnPropertyChanged("FTP_Hour10_cell_select");
                }
            }
        }
        /// <summary>
        /// Background for the hour-11 cell; white or light blue.
        /// </summary>
        public Brush FTP_Hour11_cell_bkg
        {
            get { return _FTP_Hour11_cell_bkg; }
            set
            {
                if (value != _FTP_Hour11_cell_bkg)
                {
                    _FTP_Hour11_cell_bkg = value;
                    OnPropertyChanged("FTP_Hour11_cell_bkg");
                }
            }
        }
        /// <summary>
        /// Hour 11 uses bit 11 (value 2048) and rests on white. With hours 00 to 11 all selected,
        /// the low twelve bits are set and Loc_FTP_Hour holds 4095 (0x00000FFF), assuming no higher
        /// bits were set.
        /// </summary>
        public bool FTP_Hour11_cell_select
        {
            get { return _FTP_Hour11_cell_select; }
            set
            {
                if (value != _FTP_Hour11_cell_select)
                {
                    _FTP_Hour11_cell_select = value;
                    if (value == false)
                    { 
                        FTP_Hour11_cell_bkg = Brushes.White;
                        // ~2048U is 0xFFFFF7FF; a full morning mask of 4095 becomes 2047 when hour
                        // 11 is deselected.
                        Loc_FTP_Hour &= (uint)(~2048U);
                    }
                    else 
                    { 
                        FTP_Hour11_cell_bkg = Brushes.LightBlue;
                        Loc_FTP_Hour |= 2048;
                    }
                    OnPropertyChanged("FTP_Hour11_cell_select");
                }
            }
        }
        #endregion
    }
}
