/*
 * Keeps a grid of selectable day cells in step with two bitmasks. Each *_cell_select setter stores
 * its flag and repaints the matching *_cell_bkg brush: LightBlue when selected, White or an opaque
 * 240,240,240 grey when not. It then sets or clears one bit of Loc_FTP_DayOfWeek or
 * Loc_FTP_DayOfMonth and raises PropertyChanged. FTP_SetScheduleDayOfMonth works the other way: it
 * turns a 32-bit day-of-month mask into selected cells, stores the raw mask in
 * FTP_Schedule.DayOfMonth and paints FileNameBackground yellow. That method only ever selects, so
 * the day cells must be cleared first, as FTP_DayOfMonthClear does, if they are to match the mask
 * exactly.
 */
using PelneTia;
using System.IO;
using System.Windows.Media;

namespace CyvaLio.ViewModels;

public partial class UserControlGSMViewModel : ObservableObject
{
  #region FTP File Options

  /// <summary>
  /// Thursday owns bit 4 (0x10) of Loc_FTP_DayOfWeek. Friday and Saturday below use bits 5 (0x20)
  /// and 6 (0x40), so Thursday, Friday and Saturday all selected gives 0x70.
  /// </summary>
  public bool FTP_Thursday_cell_select
  {
    get => _FTP_thursday_cell_select;
    set
    {
      // The early return means assigning the current value changes nothing: no repaint, no mask
      // update and no PropertyChanged. Setting an already selected cell to true therefore never
      // re-sets its bit.
      if (value == _FTP_thursday_cell_select)
        return;

      _FTP_thursday_cell_select = value;

      // Deselecting paints the cell White and clears Thursday's bit. Selecting paints it LightBlue
      // and sets the bit.
      if (!value)
      {
        FTP_Thursday_cell_bkg = Brushes.White;
        // 0x6F keeps bits 0–3, 5 and 6, so Thursday's bit 4 is cleared. For example, 0x70 becomes
        // 0x60.
        Loc_FTP_DayOfWeek &= 0x6F;
      }
      else
      {
        FTP_Thursday_cell_bkg = Brushes.LightBlue;
        Loc_FTP_DayOfWeek |= 0x10;
      }

      // The notification comes after the brush and the mask are updated, so a handler for this
      // property already sees the new background and bit.
      OnPropertyChanged(nameof(FTP_Thursday_cell_select));
    }
  }

  /// <summary>
  /// A plain notifying wrapper around the backing brush. == on Brush objects compares references,
  /// so a newly created SolidColorBrush always counts as a change, even when its colour matches the
  /// stored one.
  /// </summary>
  public Brush FTP_Friday_cell_bkg
  {
    get => _FTP_friday_cell_bkg;
    set
    {
      if (value == _FTP_friday_cell_bkg)
        return;

      _FTP_friday_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Friday_cell_bkg));
    }
  }

  /// <summary>
  /// Friday follows the Thursday pattern but uses bit 5 (0x20) and a different deselected colour.
  /// </summary>
  public bool FTP_Friday_cell_select
  {
    get => _FTP_friday_cell_select;
    set
    {
      if (value == _FTP_friday_cell_select)
        return;

      _FTP_friday_cell_select = value;

      if (!value)
      {
        // Friday reverts to the 240,240,240 grey, while Thursday and Saturday revert to White. A
        // fresh brush is built on each deselect.
        FTP_Friday_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
        // 0x5F keeps bits 0–4 and 6, clearing Friday's bit 5. For example, 0x30 becomes 0x10.
        Loc_FTP_DayOfWeek &= 0x5F;
      }
      else
      {
        FTP_Friday_cell_bkg = Brushes.LightBlue;
        Loc_FTP_DayOfWeek |= 0x20;
      }

      OnPropertyChanged(nameof(FTP_Friday_cell_select));
    }
  }

  public Brush FTP_Saturday_cell_bkg
  {
    get => _FTP_saturday_cell_bkg;
    set
    {
      if (value == _FTP_saturday_cell_bkg)
        return;

      _FTP_saturday_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Saturday_cell_bkg));
    }
  }

  /// <summary>
  /// Saturday uses bit 6 (0x40), the highest weekday bit written in this code.
  /// </summary>
  public bool FTP_Saturday_cell_select
  {
    get => _FTP_saturday_cell_select;
    set
    {
      if (value == _FTP_saturday_cell_select)
        return;

      _FTP_saturday_cell_select = value;

      if (!value)
      {
        FTP_Saturday_cell_bkg = Brushes.White;
        // 0x3F keeps bits 0–5, clearing Saturday's bit 6. For example, 0x50 becomes 0x10.
        Loc_FTP_DayOfWeek &= 0x3F;
      }
      else
      {
        FTP_Saturday_cell_bkg = Brushes.LightBlue;
        Loc_FTP_DayOfWeek |= 0x40;
      }

      OnPropertyChanged(nameof(FTP_Saturday_cell_select));
    }
  }

  /// <summary>
  /// Bit N−1 of value selects day N, so bits 0 through 30 map to days 1 through 31; bit 31 is never
  /// tested. Each assignment goes through the matching select setter, which also ORs the same bit
  /// into Loc_FTP_DayOfMonth and paints the cell LightBlue. A zero bit leaves its cell as it was.
  /// Example: value 0x00000105 has bits 0, 2 and 8 set, so days 1, 3 and 9 become selected.
  /// </summary>
  private void FTP_SetScheduleDayOfMonth(uint value)
  {
    // Each test isolates one bit and compares it with itself. For example, 0x105 & 0x1 is 0x1, so
    // day 1 is selected, while 0x105 & 0x2 is 0, so day 2 is left alone.
    if ((value & 0x00000001) == 0x00000001)
      FTP_Day1_cell_select = true;
    if ((value & 0x00000002) == 0x00000002)
      FTP_Day2_cell_select = true;
    if ((value & 0x00000004) == 0x00000004)
      FTP_Day3_cell_select = true;
    if ((value & 0x00000008) == 0x00000008)
      FTP_Day4_cell_select = true;
    if ((value & 0x00000010) == 0x00000010)
      FTP_Day5_cell_select = true;
    if ((value & 0x00000020) == 0x00000020)
      FTP_Day6_cell_select = true;
    if ((value & 0x00000040) == 0x00000040)
      FTP_Day7_cell_select = true;
    if ((value & 0x00000080) == 0x00000080)
      FTP_Day8_cell_select = true;

    // The second byte (0x100 to 0x800) covers days 9 to 12. Each later group of four bits adds
    // four more days.
    if ((value & 0x00000100) == 0x00000100)
      FTP_Day9_cell_select = true;
    if ((value & 0x00000200) == 0x00000200)
      FTP_Day10_cell_select = true;
    if ((value & 0x00000400) == 0x00000400)
      FTP_Day11_cell_select = true;
    if ((value & 0x00000800) == 0x00000800)
      FTP_Day12_cell_select = true;

    if ((value & 0x00001000) == 0x00001000)
      FTP_Day13_cell_select = true;
    if ((value & 0x00002000) == 0x00002000)
      FTP_Day14_cell_select = true;
    if ((value & 0x00004000) == 0x00004000)
      FTP_Day15_cell_select = true;
    if ((value & 0x00008000) == 0x00008000)
      FTP_Day16_cell_select = true;

    if ((value & 0x00010000) == 0x00010000)
      FTP_Day17_cell_select = true;
    if ((value & 0x00020000) == 0x00020000)
      FTP_Day18_cell_select = true;
    if ((value & 0x00040000) == 0x00040000)
      FTP_Day19_cell_select = true;
    if ((value & 0x00080000) == 0x00080000)
      FTP_Day20_cell_select = true;

    if ((value & 0x00100000) == 0x00100000)
      FTP_Day21_cell_select = true;
    if ((value & 0x00200000) == 0x00200000)
      FTP_Day22_cell_select = true;
    if ((value & 0x00400000) == 0x00400000)
      FTP_Day23_cell_select = true;
    if ((value & 0x00800000) == 0x00800000)
      FTP_Day24_cell_select = true;

    if ((value & 0x01000000) == 0x01000000)
      FTP_Day25_cell_select = true;
    if ((value & 0x02000000) == 0x02000000)
      FTP_Day26_cell_select = true;
    if ((value & 0x04000000) == 0x04000000)
      FTP_Day27_cell_select = true;
    if ((value & 0x08000000) == 0x08000000)
      FTP_Day28_cell_select = true;

    if ((value & 0x10000000) == 0x10000000)
      FTP_Day29_cell_select = true;
    if ((value & 0x20000000) == 0x20000000)
      FTP_Day30_cell_select = true;
    if ((value & 0x40000000) == 0x40000000)
      FTP_Day31_cell_select = true;

    // FTP_Schedule receives value itself rather than Loc_FTP_DayOfMonth. If cells outside value
    // were still selected, Loc_FTP_DayOfMonth will hold more bits than FTP_Schedule.DayOfMonth.
    FTP_Schedule.DayOfMonth = value;

    // This runs on every call, even when value is 0 and no cell changes.
    FileNameBackground = Brushes.Yellow;
  }

  /// <summary>
  /// Deselects all 31 day-of-month cells and touches only the cells and Loc_FTP_DayOfMonth, not
  /// FTP_Schedule. Each background is assigned before its flag. When the flag is already false, the
  /// select setter returns early and would leave the brush alone, so the explicit assignment is
  /// what resets it. When the flag was true, the setter also clears that day's bit and repaints the
  /// same colour.
  /// </summary>
  private void FTP_DayOfMonthClear()
  {
    // A new grey SolidColorBrush is created for each grey cell on every call, so those cells
    // always raise a background notification even if they already show that grey.
    FTP_Day1_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
    // If day 1 was selected, this clears bit 0 through the setter. If not, nothing further
    // happens.
    FTP_Day1_cell_select = false;

    FTP_Day2_cell_bkg = Brushes.White;
    FTP_Day2_cell_select = false;

    FTP_Day3_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
    FTP_Day3_cell_select = false;

    FTP_Day4_cell_bkg = Brushes.White;
    FTP_Day4_cell_select = false;

    FTP_Day5_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
    FTP_Day5_cell_select = false;

    FTP_Day6_cell_bkg = Brushes.White;
    FTP_Day6_cell_select = false;

    FTP_Day7_cell_bkg = Brushes.White;
    FTP_Day7_cell_select = false;

    FTP_Day8_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
    FTP_Day8_cell_select = false;

    // Day 9's background property is FTP_Day9cell_bkg, the same one its select setter paints.
    FTP_Day9cell_bkg = Brushes.White;
    FTP_Day9_cell_select = false;

    FTP_Day10_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
    FTP_Day10_cell_select = false;

    FTP_Day11_cell_bkg = Brushes.White;
    FTP_Day11_cell_select = false;

    FTP_Day12_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
    FTP_Day12_cell_select = false;

    FTP_Day13_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
    FTP_Day13_cell_select = false;

    FTP_Day14_cell_bkg = Brushes.White;
    FTP_Day14_cell_select = false;

    FTP_Day15_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
    FTP_Day15_cell_select = false;

    FTP_Day16_cell_bkg = Brushes.White;
    FTP_Day16_cell_select = false;

    FTP_Day17_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
    FTP_Day17_cell_select = false;

    FTP_Day18_cell_bkg = Brushes.White;
    FTP_Day18_cell_select = false;

    FTP_Day19_cell_bkg = Brushes.White;
    FTP_Day19_cell_select = false;

    FTP_Day20_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
    FTP_Day20_cell_select = false;
    // Day 21 onward are handled exactly like days 1 to 20, alternating between White and grey in
    // the fixed order written here.
    FTP_Day21_cell_bkg = Brushes.White;
    FTP_Day21_cell_select = false;

    FTP_Day22_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
    FTP_Day22_cell_select = false;
    FTP_Day23_cell_bkg = Brushes.White;
    FTP_Day23_cell_select = false;

    FTP_Day24_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
    FTP_Day24_cell_select = false;

    FTP_Day25_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
    FTP_Day25_cell_select = false;

    FTP_Day26_cell_bkg = Brushes.White;
    FTP_Day26_cell_select = false;

    FTP_Day27_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
    FTP_Day27_cell_select = false;

    FTP_Day28_cell_bkg = Brushes.White;
    FTP_Day28_cell_select = false;

    FTP_Day29_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
    FTP_Day29_cell_select = false;

    FTP_Day30_cell_bkg = Brushes.White;
    FTP_Day30_cell_select = false;

    // After this last assignment, no day-of-month cell is selected. Any bits cleared through the
    // setters are now zero in Loc_FTP_DayOfMonth.
    FTP_Day31_cell_bkg = Brushes.White;
    FTP_Day31_cell_select = false;
  }

  /// <summary>
  /// Same notifying-wrapper pattern as the weekday brushes. The select setter and
  /// FTP_DayOfMonthClear are the writers here.
  /// </summary>
  public Brush FTP_Day1_cell_bkg
  {
    get => _FTP_Day1_cell_bkg;
    set
    {
      if (value == _FTP_Day1_cell_bkg)
        return;

      _FTP_Day1_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Day1_cell_bkg));
    }
  }

  /// <summary>
  /// Day N maps to bit N−1 of Loc_FTP_DayOfMonth, the same mapping FTP_SetScheduleDayOfMonth uses.
  /// Day 1 is 0x01, day 9 is 0x100 and day 19 is 0x40000.
  /// </summary>
  public bool FTP_Day1_cell_select
  {
    get => _FTP_Day1_cell_select;
    set
    {
      if (value == _FTP_Day1_cell_select)
        return;

      _FTP_Day1_cell_select = value;

      if (!value)
      {
        FTP_Day1_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
        // ~0x01U is 0xFFFFFFFE, so only bit 0 is cleared and the other 31 bits survive.
        Loc_FTP_DayOfMonth &= ~0x01U;
      }
      else
      {
        FTP_Day1_cell_bkg = Brushes.LightBlue;
        Loc_FTP_DayOfMonth |= 0x01;
      }

      OnPropertyChanged(nameof(FTP_Day1_cell_select));
    }
  }

  public Brush FTP_Day2_cell_bkg
  {
    get => _FTP_Day2_cell_bkg;
    set
    {
      if (value == _FTP_Day2_cell_bkg)
        return;

      _FTP_Day2_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Day2_cell_bkg));
    }
  }

  /// <summary>
  /// Day 2 reverts to White, while days 1 and 3 revert to grey. The deselected colour is fixed per
  /// day in each setter.
  /// </summary>
  public bool FTP_Day2_cell_select
  {
    get => _FTP_Day2_cell_select;
    set
    {
      if (value == _FTP_Day2_cell_select)
        return;

      _FTP_Day2_cell_select = value;

      if (!value)
      {
        FTP_Day2_cell_bkg = Brushes.White;
        Loc_FTP_DayOfMonth &= ~0x02U;
      }
      else
      {
        FTP_Day2_cell_bkg = Brushes.LightBlue;
        Loc_FTP_DayOfMonth |= 0x02;
      }

      OnPropertyChanged(nameof(FTP_Day2_cell_select));
    }
  }

  public Brush FTP_Day3_cell_bkg
  {
    get => _FTP_Day3_cell_bkg;
    set
    {
      if (value == _FTP_Day3_cell_bkg)
        return;

      _FTP_Day3_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Day3_cell_bkg));
    }
  }

  public bool FTP_Day3_cell_select
  {
    get => _FTP_Day3_cell_select;
    set
    {
      if (value == _FTP_Day3_cell_select)
        return;

      _FTP_Day3_cell_select = value;

      if (!value)
      {
        FTP_Day3_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
        // Clearing 0x04 from 0x07 (days 1–3) leaves 0x03.
        Loc_FTP_DayOfMonth &= ~0x04U;
      }
      else
      {
        FTP_Day3_cell_bkg = Brushes.LightBlue;
        Loc_FTP_DayOfMonth |= 0x04;
      }

      OnPropertyChanged(nameof(FTP_Day3_cell_select));
    }
  }

  public Brush FTP_Day4_cell_bkg
  {
    get => _FTP_Day4_cell_bkg;
    set
    {
      if (value == _FTP_Day4_cell_bkg)
        return;

      _FTP_Day4_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Day4_cell_bkg));
    }
  }

  public bool FTP_Day4_cell_select
  {
    get => _FTP_Day4_cell_select;
    set
    {
      if (value == _FTP_Day4_cell_select)
        return;

      _FTP_Day4_cell_select = value;

      if (!value)
      {
        FTP_Day4_cell_bkg = Brushes.White;
        Loc_FTP_DayOfMonth &= ~0x08U;
      }
      else
      {
        FTP_Day4_cell_bkg = Brushes.LightBlue;
        // Selecting day 4 on a mask of 0x05 (days 1 and 3) gives 0x0D.
        Loc_FTP_DayOfMonth |= 0x08;
      }

      OnPropertyChanged(nameof(FTP_Day4_cell_select));
    }
  }

  public Brush FTP_Day5_cell_bkg
  {
    get => _FTP_Day5_cell_bkg;
    set
    {
      if (value == _FTP_Day5_cell_bkg)
        return;

      _FTP_Day5_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Day5_cell_bkg));
    }
  }

  public bool FTP_Day5_cell_select
  {
    get => _FTP_Day5_cell_select;
    set
    {
      if (value == _FTP_Day5_cell_select)
        return;

      _FTP_Day5_cell_select = value;

      if (!value)
      {
        FTP_Day5_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
        // ~0x10U clears bit 4 only. For example, 0x1F becomes 0x0F.
        Loc_FTP_DayOfMonth &= ~0x10U;
      }
      else
      {
        FTP_Day5_cell_bkg = Brushes.LightBlue;
        Loc_FTP_DayOfMonth |= 0x10;
      }

      OnPropertyChanged(nameof(FTP_Day5_cell_select));
    }
  }

  public Brush FTP_Day6_cell_bkg
  {
    get => _FTP_Day6_cell_bkg;
    set
    {
      if (value == _FTP_Day6_cell_bkg)
        return;

      _FTP_Day6_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Day6_cell_bkg));
    }
  }

  public bool FTP_Day6_cell_select
  {
    get => _FTP_Day6_cell_select;
    set
    {
      if (value == _FTP_Day6_cell_select)
        return;

      _FTP_Day6_cell_select = value;

      if (!value)
      {
        FTP_Day6_cell_bkg = Brushes.White;
        Loc_FTP_DayOfMonth &= ~0x20U;
      }
      else
      {
        FTP_Day6_cell_bkg = Brushes.LightBlue;
        // Day 6 sets bit 5 (0x20). This is the same bit value as Friday, but in the separate
        // Loc_FTP_DayOfMonth mask.
        Loc_FTP_DayOfMonth |= 0x20;
      }

      OnPropertyChanged(nameof(FTP_Day6_cell_select));
    }
  }

  public Brush FTP_Day7_cell_bkg
  {
    get => _FTP_Day7_cell_bkg;
    set
    {
      if (value == _FTP_Day7_cell_bkg)
        return;

      _FTP_Day7_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Day7_cell_bkg));
    }
  }

  public bool FTP_Day7_cell_select
  {
    get => _FTP_Day7_cell_select;
    set
    {
      if (value == _FTP_Day7_cell_select)
        return;

      _FTP_Day7_cell_select = value;

      if (!value)
      {
        FTP_Day7_cell_bkg = Brushes.White;
        // ~0x40U clears bit 6 only. For example, 0x7F becomes 0x3F.
        Loc_FTP_DayOfMonth &= ~0x40U;
      }
      else
      {
        FTP_Day7_cell_bkg = Brushes.LightBlue;
        Loc_FTP_DayOfMonth |= 0x40;
      }

      OnPropertyChanged(nameof(FTP_Day7_cell_select));
    }
  }

  public Brush FTP_Day8_cell_bkg
  {
    get => _FTP_Day8_cell_bkg;
    set
    {
      if (value == _FTP_Day8_cell_bkg)
        return;

      _FTP_Day8_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Day8_cell_bkg));
    }
  }

  public bool FTP_Day8_cell_select
  {
    get => _FTP_Day8_cell_select;
    set
    {
      if (value == _FTP_Day8_cell_select)
        return;

      _FTP_Day8_cell_select = value;

      if (!value)
      {
        FTP_Day8_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
        // Day 8 uses 0x80, the top bit of the lowest byte. Day 9 moves into the second byte at
        // 0x100.
        Loc_FTP_DayOfMonth &= ~0x80U;
      }
      else
      {
        FTP_Day8_cell_bkg = Brushes.LightBlue;
        Loc_FTP_DayOfMonth |= 0x80;
      }

      OnPropertyChanged(nameof(FTP_Day8_cell_select));
    }
  }

  public Brush FTP_Day9cell_bkg
  {
    get => _FTP_Day9cell_bkg;
    set
    {
      if (value == _FTP_Day9cell_bkg)
        return;

      _FTP_Day9cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Day9cell_bkg));
    }
  }

  public bool FTP_Day9_cell_select
  {
    get => _FTP_Day9_cell_select;
    set
    {
      if (value == _FTP_Day9_cell_select)
        return;

      _FTP_Day9_cell_select = value;

      if (!value)
      {
        FTP_Day9cell_bkg = Brushes.White;
        // Clearing 0x100 from 0x1FF (days 1–9) leaves 0xFF.
        Loc_FTP_DayOfMonth &= ~0x100U;
      }
      else
      {
        FTP_Day9cell_bkg = Brushes.LightBlue;
        Loc_FTP_DayOfMonth |= 0x100;
      }

      OnPropertyChanged(nameof(FTP_Day9_cell_select));
    }
  }

  public Brush FTP_Day10_cell_bkg
  {
    get => _FTP_Day10_cell_bkg;
    set
    {
      if (value == _FTP_Day10_cell_bkg)
        return;

      _FTP_Day10_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Day10_cell_bkg));
    }
  }

  public bool FTP_Day10_cell_select
  {
    get => _FTP_Day10_cell_select;
    set
    {
      if (value == _FTP_Day10_cell_select)
        return;

      _FTP_Day10_cell_select = value;

      if (!value)
      {
        FTP_Day10_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
        // 0x200 is 1 shifted left by 9, that is, day 10 minus one.
        Loc_FTP_DayOfMonth &= ~0x00000200U;
      }
      else
      {
        FTP_Day10_cell_bkg = Brushes.LightBlue;
        Loc_FTP_DayOfMonth |= 0x00000200U;
      }

      OnPropertyChanged(nameof(FTP_Day10_cell_select));
    }
  }

  public Brush FTP_Day11_cell_bkg
  {
    get => _FTP_Day11_cell_bkg;
    set
    {
      if (value == _FTP_Day11_cell_bkg)
        return;

      _FTP_Day11_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Day11_cell_bkg));
    }
  }

  public bool FTP_Day11_cell_select
  {
    get => _FTP_Day11_cell_select;
    set
    {
      if (value == _FTP_Day11_cell_select)
        return;

      _FTP_Day11_cell_select = value;

      if (!value)
      {
        FTP_Day11_cell_bkg = Brushes.White;
        Loc_FTP_DayOfMonth &= ~0x00000400U;
      }
      else
      {
        FTP_Day11_cell_bkg = Brushes.LightBlue;
        // Selecting day 11 on 0x200 (day 10 only) gives 0x600.
        Loc_FTP_DayOfMonth |= 0x00000400U;
      }

      OnPropertyChanged(nameof(FTP_Day11_cell_select));
    }
  }

  public Brush FTP_Day12_cell_bkg
  {
    get => _FTP_Day12_cell_bkg;
    set
    {
      if (value == _FTP_Day12_cell_bkg)
        return;

      _FTP_Day12_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Day12_cell_bkg));
    }
  }

  public bool FTP_Day12_cell_select
  {
    get => _FTP_Day12_cell_select;
    set
    {
      if (value == _FTP_Day12_cell_select)
        return;

      _FTP_Day12_cell_select = value;

      if (!value)
      {
        FTP_Day12_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
        // ~0x800U clears bit 11 only. For example, 0xC00 (days 11 and 12) becomes 0x400.
        Loc_FTP_DayOfMonth &= ~0x00000800U;
      }
      else
      {
        FTP_Day12_cell_bkg = Brushes.LightBlue;
        Loc_FTP_DayOfMonth |= 0x00000800U;
      }

      OnPropertyChanged(nameof(FTP_Day12_cell_select));
    }
  }

  public Brush FTP_Day13_cell_bkg
  {
    get => _FTP_Day13_cell_bkg;
    set
    {
      if (value == _FTP_Day13_cell_bkg)
        return;

      _FTP_Day13_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Day13_cell_bkg));
    }
  }

  public bool FTP_Day13_cell_select
  {
    get => _FTP_Day13_cell_select;
    set
    {
      if (value == _FTP_Day13_cell_select)
        return;

      _FTP_Day13_cell_select = value;

      if (!value)
      {
        FTP_Day13_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
        Loc_FTP_DayOfMonth &= ~0x00001000U;
      }
      else
      {
        FTP_Day13_cell_bkg = Brushes.LightBlue;
        // Day 13 starts the top half of the low 16 bits at 0x1000.
        Loc_FTP_DayOfMonth |= 0x00001000U;
      }

      OnPropertyChanged(nameof(FTP_Day13_cell_select));
    }
  }

  public Brush FTP_Day14_cell_bkg
  {
    get => _FTP_Day14_cell_bkg;
    set
    {
      if (value == _FTP_Day14_cell_bkg)
        return;

      _FTP_Day14_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Day14_cell_bkg));
    }
  }

  public bool FTP_Day14_cell_select
  {
    get => _FTP_Day14_cell_select;
    set
    {
      if (value == _FTP_Day14_cell_select)
        return;

      _FTP_Day14_cell_select = value;

      if (!value)
      {
        FTP_Day14_cell_bkg = Brushes.White;
        // 0x2000 is bit 13. For example, a mask of 0x3000 (days 13 and 14) becomes 0x1000.
        Loc_FTP_DayOfMonth &= ~0x2000U;
      }
      else
      {
        FTP_Day14_cell_bkg = Brushes.LightBlue;
        Loc_FTP_DayOfMonth |= 0x2000U;
      }

      OnPropertyChanged(nameof(FTP_Day14_cell_select));
    }
  }

  public Brush FTP_Day15_cell_bkg
  {
    get => _FTP_Day15_cell_bkg;
    set
    {
      if (value == _FTP_Day15_cell_bkg)
        return;

      _FTP_Day15_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Day15_cell_bkg));
    }
  }

  public bool FTP_Day15_cell_select
  {
    get => _FTP_Day15_cell_select;
    set
    {
      if (value == _FTP_Day15_cell_select)
        return;

      _FTP_Day15_cell_select = value;

      if (!value)
      {
        FTP_Day15_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
        Loc_FTP_DayOfMonth &= ~0x00004000U;
      }
      else
      {
        FTP_Day15_cell_bkg = Brushes.LightBlue;
        // Day 15 sets 0x4000 (bit 14). The clear branch above removes the same bit.
        Loc_FTP_DayOfMonth |= 0x4000U;
      }

      OnPropertyChanged(nameof(FTP_Day15_cell_select));
    }
  }

  public Brush FTP_Day16_cell_bkg
  {
    get => _FTP_Day16_cell_bkg;
    set
    {
      if (value == _FTP_Day16_cell_bkg)
        return;

      _FTP_Day16_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Day16_cell_bkg));
    }
  }

  public bool FTP_Day16_cell_select
  {
    get => _FTP_Day16_cell_select;
    set
    {
      if (value == _FTP_Day16_cell_select)
        return;

      _FTP_Day16_cell_select = value;

      if (!value)
      {
        FTP_Day16_cell_bkg = Brushes.White;
        Loc_FTP_DayOfMonth &= ~0x00008000U;
      }
      else
      {
        FTP_Day16_cell_bkg = Brushes.LightBlue;
        // Day 16 sets 0x8000, the highest of the low 16 bits. Day 17 starts the third byte at
        // 0x10000.
        Loc_FTP_DayOfMonth |= 0x00008000;
      }

      OnPropertyChanged(nameof(FTP_Day16_cell_select));
    }
  }

  public Brush FTP_Day17_cell_bkg
  {
    get => _FTP_Day17_cell_bkg;
    set
    {
      if (value == _FTP_Day17_cell_bkg)
        return;

      _FTP_Day17_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Day17_cell_bkg));
    }
  }

  public bool FTP_Day17_cell_select
  {
    get => _FTP_Day17_cell_select;
    set
    {
      if (value == _FTP_Day17_cell_select)
        return;

      _FTP_Day17_cell_select = value;

      if (!value)
      {
        FTP_Day17_cell_bkg = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
        // Clearing 0x10000 from 0x18000 (days 16 and 17) leaves 0x8000.
        Loc_FTP_DayOfMonth &= ~0x00010000U;
      }
      else
      {
        FTP_Day17_cell_bkg = Brushes.LightBlue;
        Loc_FTP_DayOfMonth |= 0x00010000;
      }

      OnPropertyChanged(nameof(FTP_Day17_cell_select));
    }
  }

  public Brush FTP_Day18_cell_bkg
  {
    get => _FTP_Day18_cell_bkg;
    set
    {
      if (value == _FTP_Day18_cell_bkg)
        return;

      _FTP_Day18_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Day18_cell_bkg));
    }
  }

  public bool FTP_Day18_cell_select
  {
    get => _FTP_Day18_cell_select;
    set
    {
      if (value == _FTP_Day18_cell_select)
        return;

      _FTP_Day18_cell_select = value;

      if (!value)
      {
        FTP_Day18_cell_bkg = Brushes.White;
        Loc_FTP_DayOfMonth &= ~0x00020000U;
      }
      else
      {
        FTP_Day18_cell_bkg = Brushes.LightBlue;
        // 0x20000 is bit 17. Selecting day 18 on 0x10000 gives 0x30000.
        Loc_FTP_DayOfMonth |= 0x20000;
      }

      OnPropertyChanged(nameof(FTP_Day18_cell_select));
    }
  }

  public Brush FTP_Day19_cell_bkg
  {
    get => _FTP_Day19_cell_bkg;
    set
    {
      if (value == _FTP_Day19_cell_bkg)
        return;

      _FTP_Day19_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Day19_cell_bkg));
    }
  }

  public bool FTP_Day19_cell_select
  {
    get => _FTP_Day19_cell_select;
    set
    {
      if (value == _FTP_Day19_cell_select)
        return;

      _FTP_Day19_cell_select = value;

      if (!value)
      {
        FTP_Day19_cell_bkg = Brushes.White;
        Loc_FTP_DayOfMonth &= ~0x00040000U;
      }
      else
      {
        FTP_Day19_cell_bkg = Brushes.LightBlue;
        // Selecting day 19 adds 0x40000 (bit 18). For example, 0x30000 becomes 0x70000.
        Loc_FTP_DayOfMonth |= 0x40000;
      }

      OnPropertyChanged(nameof(FTP_Day19_cell_select));
    }
  }

  /// <summary>
  /// Day 20's background, which FTP_DayOfMonthClear resets to the 240 grey.
  /// </summary>
  public Brush FTP_Day20_cell_bkg
  {
    get => _FTP_Day20_cell_bkg;
    set
    {
      // A reference comparison, so the new grey brush from FTP_DayOfMonthClear is always stored
      // and announced.
      if (value == _FTP_Day20_cell_bkg)
        return;

      _FTP_Day20_cell_bkg = value;
      OnPropertyChanged(nameof(FTP_Day20_cell_bkg));
    }
  }
  #endregion
}
