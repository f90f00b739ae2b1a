/*
 * Declares the state of a WPF view model for a GSM device panel: tool windows and their commands,
 * five phone and five e-mail contact slots, four schedule grids (SMS, EMAIL, ELOG and FTP), the
 * open configuration file, device read objects with their retry counters, connection status,
 * parameter download progress and clock values. The class derives from ObservableObject and is
 * declared partial. Every member is a field: five are public strings and the rest are private.
 * Fields with no initializer take C# defaults: null for strings, brushes, windows and commands,
 * false for bools, zero for numbers, and Visibility.Visible for visibility fields, because Visible
 * is that enum's zero value.
 */
using CyvaLio.Utility;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using UniversalConnect.StdCommands;
using Brush = System.Windows.Media.Brush;

namespace CyvaLio.ViewModels;

public partial class UserControlGSMViewModel : ObservableObject
{       
    //##################################################################
    // Properties
    private bool _connEnabled;

    //##################################################################
    //gsm settings
    private bool _loadGSMParams = false;
    /// <summary>
    /// This command field and the Window field below form a pair. The same command-plus-window
    /// pattern repeats for the test, bin decoder, config upload and events log sections, which
    /// gives five such pairs.
    /// </summary>
    private ICommand _gsmSettingsCmd;
    /// <summary>
    /// There is one Window reference for this tool, so the field can point to only one window at a
    /// time. Assigning another window overwrites the previous reference. The field stays null until
    /// something assigns it.
    /// </summary>
    private System.Windows.Window GsmSettings;

    //##################################################################
    //gsmtest
    private ICommand _gsmTestCmd;
    /// <summary>
    /// This follows the same single-reference pattern as GsmSettings. It starts null, so any code
    /// that reaches the test window must allow for none having been created yet.
    /// </summary>
    private System.Windows.Window GsmTestWin;

    //##################################################################
    //bin decoder
    private ICommand _startBinDecoderCmd;
    /// <summary>
    /// This is the bin decoder window reference. It has no initializer, so it starts null like the
    /// other tool windows.
    /// </summary>
    private System.Windows.Window BinDecoderWin;

    //##################################################################
    //upload gsm config file
    private ICommand _uploadGsmCfgFileCmd;
    /// <summary>
    /// The config upload section has a command, this window and the UploadFile string below. It is
    /// the only one of the five tool sections that also has a string field.
    /// </summary>
    private System.Windows.Window GSMCommandEditor;
    /// <summary>
    /// This is a private string with no initializer. Any read before a value is stored sees null.
    /// </summary>
    private string UploadFile;

    //##################################################################
    //view events log
    private ICommand _gsmOpenEventsTableCmd;
    /// <summary>
    /// This is the events log window reference, null at start. It sits with _gsmOpenEventsTableCmd
    /// in the same command-plus-window pattern.
    /// </summary>
    private System.Windows.Window GSMEventsLogWin;

    //##################################################################
    //open link
    private ICommand _openLink_Cmd;

    // ###################################################################
    // mailer & orther
    public string Phone_Edit;
    /// <summary>
    /// These are plain public fields, not properties, so WPF bindings cannot target them and
    /// changing them raises no change notification. They only carry values between code paths.
    /// </summary>
    public string Phone_Edit_Prefix;
    /// <summary>
    /// Phone_Edit, Phone_Edit_Prefix and Phone_Edit_Number have no initializers, so all three start
    /// null. Code that reads them first must allow for that.
    /// </summary>
    public string Phone_Edit_Number;
    /// <summary>
    /// Each of the five phone slots starts disabled. Each slot has its own name, number,
    /// edit/confirm visibility pair and four commands, so a sixth slot needs the whole group
    /// repeated.
    /// </summary>
    private bool _phone1_IsEnabled = false;
    /// <summary>
    /// Slot 1's name and number start null. In each slot only the enabled flag has an explicit
    /// initializer; every other slot field relies on its type's default.
    /// </summary>
    private string _Phone1_Name;
    private string _Phone1_Number;
    /// <summary>
    /// The edit and confirm visibility fields both default to Visibility.Visible, the enum's zero
    /// value. Both therefore start shown until something assigns them.
    /// </summary>
    private Visibility _phone1_Edit_Visibility;
    private Visibility _phone1_Confirm_Visibility;
    /// <summary>
    /// Each slot has four commands: edit, confirm, cancel and delete. Casing differs inside the
    /// slot: edit and confirm use a lowercase "phone" prefix, while name, number, cancel and delete
    /// use "Phone". A name search for these fields must match case.
    /// </summary>
    private ICommand _phone1_Edit_Cmd;
    private ICommand _phone1_Confirm_Cmd;
    private ICommand _Phone1_Cancel_Cmd;
    private ICommand _Phone1_Delete_Cmd;
    /// <summary>
    /// Slot 2 repeats slot 1 field for field. Nine fields per slot across five slots gives 45 phone
    /// fields.
    /// </summary>
    private bool _phone2_IsEnabled = false;   
    private string _Phone2_Name;
    private string _Phone2_Number;
    private Visibility _phone2_Edit_Visibility;
    private Visibility _phone2_Confirm_Visibility;
    private ICommand _phone2_Edit_Cmd;
    private ICommand _phone2_Confirm_Cmd;
    private ICommand _Phone2_Cancel_Cmd;
    private ICommand _Phone2_Delete_Cmd;
    /// <summary>
    /// Slot 3 has the same nine-field layout and the same mixed casing as slots 1 and 2.
    /// </summary>
    private bool _phone3_IsEnabled = false;
    private string _Phone3_Name;
    private string _Phone3_Number;
    private Visibility _phone3_Edit_Visibility;
    private Visibility _phone3_Confirm_Visibility;
    private ICommand _phone3_Edit_Cmd;
    private ICommand _phone3_Confirm_Cmd;
    private ICommand _Phone3_Cancel_Cmd;
    private ICommand _Phone3_Delete_Cmd;
    /// <summary>
    /// Slot 4 has the same layout. Its enabled flag is false and its other fields take their
    /// defaults.
    /// </summary>
    private bool _phone4_IsEnabled = false;
    private string _Phone4_Name;
    private string _Phone4_Number;
    private Visibility _phone4_Edit_Visibility;
    private Visibility _phone4_Confirm_Visibility;
    private ICommand _phone4_Edit_Cmd;
    private ICommand _phone4_Confirm_Cmd;
    private ICommand _Phone4_Cancel_Cmd;
    private ICommand _Phone4_Delete_Cmd;
    /// <summary>
    /// Slot 5 is the last. Numbering runs from 1 to 5, and there is no slot 0.
    /// </summary>
    private bool _phone5_IsEnabled = false;
    private string _Phone5_Name;
    private string _Phone5_Number;
    private Visibility _phone5_Edit_Visibility;
    private Visibility _phone5_Confirm_Visibility;
    private ICommand _phone5_Edit_Cmd;
    private ICommand _phone5_Confirm_Cmd;
    private ICommand _Phone5_Cancel_Cmd;
    private ICommand _Phone5_Delete_Cmd;

    /// <summary>
    /// Same as the phone edit fields: public fields with no notification, used as scratch values
    /// while an e-mail entry is being edited.
    /// </summary>
    public string Email_Edit;
    /// <summary>
    /// Email_Edit_Address has no initializer, so it starts null like Email_Edit.
    /// </summary>
    public string Email_Edit_Address;
    /// <summary>
    /// The five e-mail slots follow the same layout as the phone slots. Each starts disabled.
    /// </summary>
    private bool _email1_IsEnabled = false;
    /// <summary>
    /// Slot names and addresses start null. Only slot 1's enabled flag uses the lowercase "email"
    /// prefix; every other e-mail field, including slot 1's name, address, visibilities and
    /// commands, uses "Email".
    /// </summary>
    private string _Email1_Name;
    private string _Email1_Address;
    /// <summary>
    /// Both visibility fields default to Visibility.Visible until assigned, the same as in the
    /// phone slots.
    /// </summary>
    private Visibility _Email1_Edit_Visibility;
    private Visibility _Email1_Confirm_Visibility;
    private ICommand _Email1_Edit_Cmd;
    private ICommand _Email1_Confirm_Cmd;
    private ICommand _Email1_Cancel_Cmd;
    private ICommand _Email1_Delete_Cmd;
    /// <summary>
    /// Slots 2 to 5 repeat slot 1. Nine fields per slot across five slots gives 45 e-mail fields.
    /// </summary>
    private bool _Email2_IsEnabled = false;
    private string _Email2_Name;
    private string _Email2_Address;
    private Visibility _Email2_Edit_Visibility;
    private Visibility _Email2_Confirm_Visibility;
    private ICommand _Email2_Edit_Cmd;
    private ICommand _Email2_Confirm_Cmd;
    private ICommand _Email2_Cancel_Cmd;
    private ICommand _Email2_Delete_Cmd;
    private bool _Email3_IsEnabled = false;
    private string _Email3_Name;
    private string _Email3_Address;
    private Visibility _Email3_Edit_Visibility;
    private Visibility _Email3_Confirm_Visibility;
    private ICommand _Email3_Edit_Cmd;
    private ICommand _Email3_Confirm_Cmd;
    private ICommand _Email3_Cancel_Cmd;
    private ICommand _Email3_Delete_Cmd;
    private bool _Email4_IsEnabled = false;
    private string _Email4_Name;
    private string _Email4_Address;
    private Visibility _Email4_Edit_Visibility;
    private Visibility _Email4_Confirm_Visibility;
    private ICommand _Email4_Edit_Cmd;
    private ICommand _Email4_Confirm_Cmd;
    private ICommand _Email4_Cancel_Cmd;
    private ICommand _Email4_Delete_Cmd;
    private bool _Email5_IsEnabled = false;
    private string _Email5_Name;
    private string _Email5_Address;
    private Visibility _Email5_Edit_Visibility;
    private Visibility _Email5_Confirm_Visibility;
    private ICommand _Email5_Edit_Cmd;
    private ICommand _Email5_Confirm_Cmd;
    private ICommand _Email5_Cancel_Cmd;
    private ICommand _Email5_Delete_Cmd;

    //SMS
    private byte _loc_SMS_DayOfWeek;
    /// <summary>
    /// The schedule groups for SMS, EMAIL, ELOG and FTP use the same types. Day of week is a byte,
    /// while day of month and hour are uint.
    /// </summary>
    private uint _loc_SMS_DayOfMonth;
    /// <summary>
    /// A uint holds any value from 0 to 4,294,967,295, so neither this field nor the day-of-month
    /// field limits the value to a real hour or day. Any range rule must come from code that
    /// assigns them.
    /// </summary>
    private uint _loc_SMS_Hour;
    /// <summary>
    /// This defaults to Visibility.Visible, so the SMS add-schedule visibility starts as shown.
    /// </summary>
    private Visibility _SMS_add_Schedule_Visibility;
    /// <summary>
    /// This command field for setting the SMS schedule type is null until assigned.
    /// </summary>
    private ICommand _SMS_SetScheduleType;

    /// <summary>
    /// Each selectable schedule cell keeps a background brush and a selected flag side by side, so
    /// the two must be updated together to keep the grid's look in step with the selection. Weekday
    /// cells run Sunday to Saturday.
    /// </summary>
    private Brush _SMS_sunday_cell_bkg;
    /// <summary>
    /// Every cell brush starts null and every select flag starts false. Until something assigns
    /// them, no cell is selected and no cell has a background brush.
    /// </summary>
    private bool _SMS_sunday_cell_select;
    private Brush _SMS_monday_cell_bkg;
    private bool _SMS_monday_cell_select;
    private Brush _SMS_tuesday_cell_bkg;
    private bool _SMS_tuesday_cell_select;
    private Brush _SMS_wednesday_cell_bkg;
    private bool _SMS_wednesday_cell_select;
    private Brush _SMS_thursday_cell_bkg;
    private bool _SMS_thursday_cell_select;
    private Brush _SMS_friday_cell_bkg;
    private bool _SMS_friday_cell_select;
    private Brush _SMS_saturday_cell_bkg;
    private bool _SMS_saturday_cell_select;
    /// <summary>
    /// Day-of-month cells run from Day1 to Day31.
    /// </summary>
    private Brush _SMS_Day1_cell_bkg;
    /// <summary>
    /// Day cells match calendar days 1 to 31 one to one. A month with fewer days still has cells
    /// for 29, 30 and 31.
    /// </summary>
    private bool _SMS_Day1_cell_select;
    private Brush _SMS_Day2_cell_bkg;
    private bool _SMS_Day2_cell_select;
    private Brush _SMS_Day3_cell_bkg;
    private bool _SMS_Day3_cell_select;
    private Brush _SMS_Day4_cell_bkg;
    private bool _SMS_Day4_cell_select;
    private Brush _SMS_Day5_cell_bkg;
    private bool _SMS_Day5_cell_select;
    private Brush _SMS_Day6_cell_bkg;
    private bool _SMS_Day6_cell_select;
    private Brush _SMS_Day7_cell_bkg;
    private bool _SMS_Day7_cell_select;
    private Brush _SMS_Day8_cell_bkg;
    private bool _SMS_Day8_cell_select;
    private Brush _SMS_Day9cell_bkg;
    private bool _SMS_Day9_cell_select;
    private Brush _SMS_Day10_cell_bkg;
    private bool _SMS_Day10_cell_select;
    private Brush _SMS_Day11_cell_bkg;
    private bool _SMS_Day11_cell_select;
    private Brush _SMS_Day12_cell_bkg;
    private bool _SMS_Day12_cell_select;
    private Brush _SMS_Day13_cell_bkg;
    private bool _SMS_Day13_cell_select;
    private Brush _SMS_Day14_cell_bkg;
    private bool _SMS_Day14_cell_select;
    private Brush _SMS_Day15_cell_bkg;
    private bool _SMS_Day15_cell_select;
    private Brush _SMS_Day16_cell_bkg;
    private bool _SMS_Day16_cell_select;
    private Brush _SMS_Day17_cell_bkg;
    private bool _SMS_Day17_cell_select;
    private Brush _SMS_Day18_cell_bkg;
    private bool _SMS_Day18_cell_select;
    private Brush _SMS_Day19_cell_bkg;
    private bool _SMS_Day19_cell_select;
    private Brush _SMS_Day20_cell_bkg;
    private bool _SMS_Day20_cell_select;
    private Brush _SMS_Day21_cell_bkg;
    private bool _SMS_Day21_cell_select;
    private Brush _SMS_Day22_cell_bkg;
    private bool _SMS_Day22_cell_select;
    private Brush _SMS_Day23_cell_bkg;
    private bool _SMS_Day23_cell_select;
    private Brush _SMS_Day24_cell_bkg;
    private bool _SMS_Day24_cell_select;
    private Brush _SMS_Day25_cell_bkg;
    private bool _SMS_Day25_cell_select;
    private Brush _SMS_Day26_cell_bkg;
    private bool _SMS_Day26_cell_select;
    private Brush _SMS_Day27_cell_bkg;
    private bool _SMS_Day27_cell_select;
    private Brush _SMS_Day28_cell_bkg;
    private bool _SMS_Day28_cell_select;
    private Brush _SMS_Day29_cell_bkg;
    private bool _SMS_Day29_cell_select;
    private Brush _SMS_Day30_cell_bkg;
    private bool _SMS_Day30_cell_select;
    private Brush _SMS_Day31_cell_bkg;
    /// <summary>
    /// Day 31 closes the day-of-month part: 31 brush and flag pairs, or 62 fields.
    /// </summary>
    private bool _SMS_Day31_cell_select;       
    /// <summary>
    /// Hour cells are named with two digits, from Hour00 to Hour23.
    /// </summary>
    private Brush _SMS_Hour00_cell_bkg;
    /// <summary>
    /// The hour range has 24 pairs, or 48 fields. Adding the 7 weekday pairs and 31 day pairs gives
    /// the SMS grid 62 cells and 124 fields.
    /// </summary>
    private bool _SMS_Hour00_cell_select;
    private Brush _SMS_Hour01_cell_bkg;
    private bool _SMS_Hour01_cell_select;
    private Brush _SMS_Hour02_cell_bkg;
    private bool _SMS_Hour02_cell_select;
    private Brush _SMS_Hour03_cell_bkg;
    private bool _SMS_Hour03_cell_select;
    private Brush _SMS_Hour04_cell_bkg;
    private bool _SMS_Hour04_cell_select;
    private Brush _SMS_Hour05_cell_bkg;
    private bool _SMS_Hour05_cell_select;
    private Brush _SMS_Hour06_cell_bkg;
    private bool _SMS_Hour06_cell_select;
    private Brush _SMS_Hour07_cell_bkg;
    private bool _SMS_Hour07_cell_select;
    private Brush _SMS_Hour08_cell_bkg;
    private bool _SMS_Hour08_cell_select;
    private Brush _SMS_Hour09_cell_bkg;
    private bool _SMS_Hour09_cell_select;
    private Brush _SMS_Hour10_cell_bkg;
    private bool _SMS_Hour10_cell_select;
    private Brush _SMS_Hour11_cell_bkg;
    private bool _SMS_Hour11_cell_select;
    private Brush _SMS_Hour12_cell_bkg;
    private bool _SMS_Hour12_cell_select;
    private Brush _SMS_Hour13_cell_bkg;
    private bool _SMS_Hour13_cell_select;
    private Brush _SMS_Hour14_cell_bkg;
    private bool _SMS_Hour14_cell_select;
    private Brush _SMS_Hour15_cell_bkg;
    private bool _SMS_Hour15_cell_select;
    private Brush _SMS_Hour16_cell_bkg;
    private bool _SMS_Hour16_cell_select;
    private Brush _SMS_Hour17_cell_bkg;
    private bool _SMS_Hour17_cell_select;
    private Brush _SMS_Hour18_cell_bkg;
    private bool _SMS_Hour18_cell_select;
    private Brush _SMS_Hour19_cell_bkg;
    private bool _SMS_Hour19_cell_select;
    private Brush _SMS_Hour20_cell_bkg;
    private bool _SMS_Hour20_cell_select;
    private Brush _SMS_Hour21_cell_bkg;
    private bool _SMS_Hour21_cell_select;
    private Brush _SMS_Hour22_cell_bkg;
    private bool _SMS_Hour22_cell_select;
    private Brush _SMS_Hour23_cell_bkg;
    /// <summary>
    /// Hour23 closes the 24-cell hour range that starts at Hour00.
    /// </summary>
    private bool _SMS_Hour23_cell_select;

    /// <summary>
    /// Each schedule group ends with its own reset command. This SMS one is null until assigned.
    /// </summary>
    private ICommand _reset_SMS_ScheduleCmd;

    //EMAIL
    private byte _loc_EMAIL_DayOfWeek;
    /// <summary>
    /// The EMAIL group uses the same types as SMS: a byte for day of week and uints for day of
    /// month and hour. The uints carry no range bound.
    /// </summary>
    private uint _loc_EMAIL_DayOfMonth;
    private uint _loc_EMAIL_Hour;
    private ICommand _EMAIL_SetScheduleType;
    /// <summary>
    /// In this group the visibility field comes after the set-type command, the reverse of the SMS
    /// order. Neither field has an initializer, so the order changes nothing; the field defaults to
    /// Visibility.Visible.
    /// </summary>
    private Visibility _EMAIL_add_Schedule_Visibility;

    /// <summary>
    /// The e-mail schedule grid mirrors the SMS grid cell for cell.
    /// </summary>
    private Brush _EMAIL_sunday_cell_bkg;
    /// <summary>
    /// Each EMAIL brush starts null and each flag starts false, the same as in the SMS grid.
    /// </summary>
    private bool _EMAIL_sunday_cell_select;
    private Brush _EMAIL_monday_cell_bkg;
    private bool _EMAIL_monday_cell_select;
    private Brush _EMAIL_tuesday_cell_bkg;
    private bool _EMAIL_tuesday_cell_select;
    private Brush _EMAIL_wednesday_cell_bkg;
    private bool _EMAIL_wednesday_cell_select;
    private Brush _EMAIL_thursday_cell_bkg;
    private bool _EMAIL_thursday_cell_select;
    private Brush _EMAIL_friday_cell_bkg;
    private bool _EMAIL_friday_cell_select;
    private Brush _EMAIL_saturday_cell_bkg;
    private bool _EMAIL_saturday_cell_select;
    /// <summary>
    /// The EMAIL day-of-month cells begin here, straight after saturday, with no separating
    /// comment.
    /// </summary>
    private Brush _EMAIL_Day1_cell_bkg;
    private bool _EMAIL_Day1_cell_select;
    private Brush _EMAIL_Day2_cell_bkg;
    private bool _EMAIL_Day2_cell_select;
    private Brush _EMAIL_Day3_cell_bkg;
    private bool _EMAIL_Day3_cell_select;
    private Brush _EMAIL_Day4_cell_bkg;
    private bool _EMAIL_Day4_cell_select;
    private Brush _EMAIL_Day5_cell_bkg;
    private bool _EMAIL_Day5_cell_select;
    private Brush _EMAIL_Day6_cell_bkg;
    private bool _EMAIL_Day6_cell_select;
    private Brush _EMAIL_Day7_cell_bkg;
    private bool _EMAIL_Day7_cell_select;
    private Brush _EMAIL_Day8_cell_bkg;
    private bool _EMAIL_Day8_cell_select;
    private Brush _EMAIL_Day9cell_bkg;
    private bool _EMAIL_Day9_cell_select;
    private Brush _EMAIL_Day10_cell_bkg;
    private bool _EMAIL_Day10_cell_select;
    private Brush _EMAIL_Day11_cell_bkg;
    private bool _EMAIL_Day11_cell_select;
    private Brush _EMAIL_Day12_cell_bkg;
    private bool _EMAIL_Day12_cell_select;
    private Brush _EMAIL_Day13_cell_bkg;
    private bool _EMAIL_Day13_cell_select;
    private Brush _EMAIL_Day14_cell_bkg;
    private bool _EMAIL_Day14_cell_select;
    private Brush _EMAIL_Day15_cell_bkg;
    private bool _EMAIL_Day15_cell_select;
    private Brush _EMAIL_Day16_cell_bkg;
    private bool _EMAIL_Day16_cell_select;
    private Brush _EMAIL_Day17_cell_bkg;
    private bool _EMAIL_Day17_cell_select;
    private Brush _EMAIL_Day18_cell_bkg;
    private bool _EMAIL_Day18_cell_select;
    private Brush _EMAIL_Day19_cell_bkg;
    private bool _EMAIL_Day19_cell_select;
    private Brush _EMAIL_Day20_cell_bkg;
    private bool _EMAIL_Day20_cell_select;
    private Brush _EMAIL_Day21_cell_bkg;
    private bool _EMAIL_Day21_cell_select;
    private Brush _EMAIL_Day22_cell_bkg;
    private bool _EMAIL_Day22_cell_select;
    private Brush _EMAIL_Day23_cell_bkg;
    private bool _EMAIL_Day23_cell_select;
    private Brush _EMAIL_Day24_cell_bkg;
    private bool _EMAIL_Day24_cell_select;
    private Brush _EMAIL_Day25_cell_bkg;
    private bool _EMAIL_Day25_cell_select;
    private Brush _EMAIL_Day26_cell_bkg;
    private bool _EMAIL_Day26_cell_select;
    private Brush _EMAIL_Day27_cell_bkg;
    private bool _EMAIL_Day27_cell_select;
    private Brush _EMAIL_Day28_cell_bkg;
    private bool _EMAIL_Day28_cell_select;
    private Brush _EMAIL_Day29_cell_bkg;
    private bool _EMAIL_Day29_cell_select;
    private Brush _EMAIL_Day30_cell_bkg;
    private bool _EMAIL_Day30_cell_select;
    private Brush _EMAIL_Day31_cell_bkg;
    private bool _EMAIL_Day31_cell_select;
    /// <summary>
    /// The EMAIL hour cells run from Hour00 to Hour23, giving 24 pairs.
    /// </summary>
    private Brush _EMAIL_Hour00_cell_bkg;
    private bool _EMAIL_Hour00_cell_select;
    private Brush _EMAIL_Hour01_cell_bkg;
    private bool _EMAIL_Hour01_cell_select;
    private Brush _EMAIL_Hour02_cell_bkg;
    private bool _EMAIL_Hour02_cell_select;
    private Brush _EMAIL_Hour03_cell_bkg;
    private bool _EMAIL_Hour03_cell_select;
    private Brush _EMAIL_Hour04_cell_bkg;
    private bool _EMAIL_Hour04_cell_select;
    private Brush _EMAIL_Hour05_cell_bkg;
    private bool _EMAIL_Hour05_cell_select;
    private Brush _EMAIL_Hour06_cell_bkg;
    private bool _EMAIL_Hour06_cell_select;
    private Brush _EMAIL_Hour07_cell_bkg;
    private bool _EMAIL_Hour07_cell_select;
    private Brush _EMAIL_Hour08_cell_bkg;
    private bool _EMAIL_Hour08_cell_select;
    private Brush _EMAIL_Hour09_cell_bkg;
    private bool _EMAIL_Hour09_cell_select;
    private Brush _EMAIL_Hour10_cell_bkg;
    private bool _EMAIL_Hour10_cell_select;
    private Brush _EMAIL_Hour11_cell_bkg;
    private bool _EMAIL_Hour11_cell_select;
    private Brush _EMAIL_Hour12_cell_bkg;
    private bool _EMAIL_Hour12_cell_select;
    private Brush _EMAIL_Hour13_cell_bkg;
    private bool _EMAIL_Hour13_cell_select;
    private Brush _EMAIL_Hour14_cell_bkg;
    private bool _EMAIL_Hour14_cell_select;
    private Brush _EMAIL_Hour15_cell_bkg;
    private bool _EMAIL_Hour15_cell_select;
    private Brush _EMAIL_Hour16_cell_bkg;
    private bool _EMAIL_Hour16_cell_select;
    private Brush _EMAIL_Hour17_cell_bkg;
    private bool _EMAIL_Hour17_cell_select;
    private Brush _EMAIL_Hour18_cell_bkg;
    private bool _EMAIL_Hour18_cell_select;
    private Brush _EMAIL_Hour19_cell_bkg;
    private bool _EMAIL_Hour19_cell_select;
    private Brush _EMAIL_Hour20_cell_bkg;
    private bool _EMAIL_Hour20_cell_select;
    private Brush _EMAIL_Hour21_cell_bkg;
    private bool _EMAIL_Hour21_cell_select;
    private Brush _EMAIL_Hour22_cell_bkg;
    private bool _EMAIL_Hour22_cell_select;
    private Brush _EMAIL_Hour23_cell_bkg;
    private bool _EMAIL_Hour23_cell_select;

    /// <summary>
    /// This is the reset command for the EMAIL grid, null until assigned.
    /// </summary>
    private ICommand _reset_EMAIL_ScheduleCmd;

    //ELOG
    private byte _loc_ELOG_DayOfWeek;
    /// <summary>
    /// The ELOG day-of-month and hour fields are uints, as in the other groups. The day of week
    /// above them is a byte.
    /// </summary>
    private uint _loc_ELOG_DayOfMonth;
    private uint _loc_ELOG_Hour;
    private ICommand _ELOG_SetScheduleType;
    /// <summary>
    /// This defaults to Visibility.Visible, so the ELOG add-schedule visibility starts as shown.
    /// </summary>
    private Visibility _ELOG_add_Schedule_Visibility;

    /// <summary>
    /// The event-log schedule grid mirrors the SMS grid cell for cell.
    /// </summary>
    private Brush _ELOG_sunday_cell_bkg;
    /// <summary>
    /// Each ELOG brush starts null and each flag starts false.
    /// </summary>
    private bool _ELOG_sunday_cell_select;
    private Brush _ELOG_monday_cell_bkg;
    private bool _ELOG_monday_cell_select;
    private Brush _ELOG_tuesday_cell_bkg;
    private bool _ELOG_tuesday_cell_select;
    private Brush _ELOG_wednesday_cell_bkg;
    private bool _ELOG_wednesday_cell_select;
    private Brush _ELOG_thursday_cell_bkg;
    private bool _ELOG_thursday_cell_select;
    private Brush _ELOG_friday_cell_bkg;
    private bool _ELOG_friday_cell_select;
    private Brush _ELOG_saturday_cell_bkg;
    private bool _ELOG_saturday_cell_select;
    /// <summary>
    /// The ELOG day-of-month cells, Day1 to Day31, start here.
    /// </summary>
    private Brush _ELOG_Day1_cell_bkg;
    private bool _ELOG_Day1_cell_select;
    private Brush _ELOG_Day2_cell_bkg;
    private bool _ELOG_Day2_cell_select;
    private Brush _ELOG_Day3_cell_bkg;
    private bool _ELOG_Day3_cell_select;
    private Brush _ELOG_Day4_cell_bkg;
    private bool _ELOG_Day4_cell_select;
    private Brush _ELOG_Day5_cell_bkg;
    private bool _ELOG_Day5_cell_select;
    private Brush _ELOG_Day6_cell_bkg;
    private bool _ELOG_Day6_cell_select;
    private Brush _ELOG_Day7_cell_bkg;
    private bool _ELOG_Day7_cell_select;
    private Brush _ELOG_Day8_cell_bkg;
    private bool _ELOG_Day8_cell_select;
    private Brush _ELOG_Day9cell_bkg;
    private bool _ELOG_Day9_cell_select;
    private Brush _ELOG_Day10_cell_bkg;
    private bool _ELOG_Day10_cell_select;
    private Brush _ELOG_Day11_cell_bkg;
    private bool _ELOG_Day11_cell_select;
    private Brush _ELOG_Day12_cell_bkg;
    private bool _ELOG_Day12_cell_select;
    private Brush _ELOG_Day13_cell_bkg;
    private bool _ELOG_Day13_cell_select;
    private Brush _ELOG_Day14_cell_bkg;
    private bool _ELOG_Day14_cell_select;
    private Brush _ELOG_Day15_cell_bkg;
    private bool _ELOG_Day15_cell_select;
    private Brush _ELOG_Day16_cell_bkg;
    private bool _ELOG_Day16_cell_select;
    private Brush _ELOG_Day17_cell_bkg;
    private bool _ELOG_Day17_cell_select;
    private Brush _ELOG_Day18_cell_bkg;
    private bool _ELOG_Day18_cell_select;
    private Brush _ELOG_Day19_cell_bkg;
    private bool _ELOG_Day19_cell_select;
    private Brush _ELOG_Day20_cell_bkg;
    private bool _ELOG_Day20_cell_select;
    private Brush _ELOG_Day21_cell_bkg;
    private bool _ELOG_Day21_cell_select;
    private Brush _ELOG_Day22_cell_bkg;
    private bool _ELOG_Day22_cell_select;
    private Brush _ELOG_Day23_cell_bkg;
    private bool _ELOG_Day23_cell_select;
    private Brush _ELOG_Day24_cell_bkg;
    private bool _ELOG_Day24_cell_select;
    private Brush _ELOG_Day25_cell_bkg;
    private bool _ELOG_Day25_cell_select;
    private Brush _ELOG_Day26_cell_bkg;
    private bool _ELOG_Day26_cell_select;
    private Brush _ELOG_Day27_cell_bkg;
    private bool _ELOG_Day27_cell_select;
    private Brush _ELOG_Day28_cell_bkg;
    private bool _ELOG_Day28_cell_select;
    private Brush _ELOG_Day29_cell_bkg;
    private bool _ELOG_Day29_cell_select;
    private Brush _ELOG_Day30_cell_bkg;
    private bool _ELOG_Day30_cell_select;
    private Brush _ELOG_Day31_cell_bkg;
    private bool _ELOG_Day31_cell_select;
    /// <summary>
    /// The ELOG hour cells, Hour00 to Hour23, start here.
    /// </summary>
    private Brush _ELOG_Hour00_cell_bkg;
    private bool _ELOG_Hour00_cell_select;
    private Brush _ELOG_Hour01_cell_bkg;
    private bool _ELOG_Hour01_cell_select;
    private Brush _ELOG_Hour02_cell_bkg;
    private bool _ELOG_Hour02_cell_select;
    private Brush _ELOG_Hour03_cell_bkg;
    private bool _ELOG_Hour03_cell_select;
    private Brush _ELOG_Hour04_cell_bkg;
    private bool _ELOG_Hour04_cell_select;
    private Brush _ELOG_Hour05_cell_bkg;
    private bool _ELOG_Hour05_cell_select;
    private Brush _ELOG_Hour06_cell_bkg;
    private bool _ELOG_Hour06_cell_select;
    private Brush _ELOG_Hour07_cell_bkg;
    private bool _ELOG_Hour07_cell_select;
    private Brush _ELOG_Hour08_cell_bkg;
    private bool _ELOG_Hour08_cell_select;
    private Brush _ELOG_Hour09_cell_bkg;
    private bool _ELOG_Hour09_cell_select;
    private Brush _ELOG_Hour10_cell_bkg;
    private bool _ELOG_Hour10_cell_select;
    private Brush _ELOG_Hour11_cell_bkg;
    private bool _ELOG_Hour11_cell_select;
    private Brush _ELOG_Hour12_cell_bkg;
    private bool _ELOG_Hour12_cell_select;
    private Brush _ELOG_Hour13_cell_bkg;
    private bool _ELOG_Hour13_cell_select;
    private Brush _ELOG_Hour14_cell_bkg;
    private bool _ELOG_Hour14_cell_select;
    private Brush _ELOG_Hour15_cell_bkg;
    private bool _ELOG_Hour15_cell_select;
    private Brush _ELOG_Hour16_cell_bkg;
    private bool _ELOG_Hour16_cell_select;
    private Brush _ELOG_Hour17_cell_bkg;
    private bool _ELOG_Hour17_cell_select;
    private Brush _ELOG_Hour18_cell_bkg;
    private bool _ELOG_Hour18_cell_select;
    private Brush _ELOG_Hour19_cell_bkg;
    private bool _ELOG_Hour19_cell_select;
    private Brush _ELOG_Hour20_cell_bkg;
    private bool _ELOG_Hour20_cell_select;
    private Brush _ELOG_Hour21_cell_bkg;
    private bool _ELOG_Hour21_cell_select;
    private Brush _ELOG_Hour22_cell_bkg;
    private bool _ELOG_Hour22_cell_select;
    private Brush _ELOG_Hour23_cell_bkg;
    private bool _ELOG_Hour23_cell_select;

    /// <summary>
    /// This is the reset command for the ELOG grid, null until assigned.
    /// </summary>
    private ICommand _reset_ELOG_ScheduleCmd;

    //FTP
    private byte _loc_FTP_DayOfWeek;
    /// <summary>
    /// The FTP group has the same byte and uint layout as the other three schedule groups.
    /// </summary>
    private uint _loc_FTP_DayOfMonth;
    private uint _loc_FTP_Hour;
    private ICommand _FTP_SetScheduleType;
    /// <summary>
    /// This defaults to Visibility.Visible like the other add-schedule visibilities.
    /// </summary>
    private Visibility _FTP_add_Schedule_Visibility;

    /// <summary>
    /// The FTP schedule grid mirrors the SMS grid cell for cell.
    /// </summary>
    private Brush _FTP_sunday_cell_bkg;
    /// <summary>
    /// Each FTP brush starts null and each flag starts false.
    /// </summary>
    private bool _FTP_sunday_cell_select;
    private Brush _FTP_monday_cell_bkg;
    private bool _FTP_monday_cell_select;
    private Brush _FTP_tuesday_cell_bkg;
    private bool _FTP_tuesday_cell_select;
    private Brush _FTP_wednesday_cell_bkg;
    private bool _FTP_wednesday_cell_select;
    private Brush _FTP_thursday_cell_bkg;
    private bool _FTP_thursday_cell_select;
    private Brush _FTP_friday_cell_bkg;
    private bool _FTP_friday_cell_select;
    private Brush _FTP_saturday_cell_bkg;
    private bool _FTP_saturday_cell_select;
    /// <summary>
    /// The FTP day-of-month cells, Day1 to Day31, start here.
    /// </summary>
    private Brush _FTP_Day1_cell_bkg;
    private bool _FTP_Day1_cell_select;
    private Brush _FTP_Day2_cell_bkg;
    private bool _FTP_Day2_cell_select;
    private Brush _FTP_Day3_cell_bkg;
    private bool _FTP_Day3_cell_select;
    private Brush _FTP_Day4_cell_bkg;
    private bool _FTP_Day4_cell_select;
    private Brush _FTP_Day5_cell_bkg;
    private bool _FTP_Day5_cell_select;
    private Brush _FTP_Day6_cell_bkg;
    private bool _FTP_Day6_cell_select;
    private Brush _FTP_Day7_cell_bkg;
    private bool _FTP_Day7_cell_select;
    private Brush _FTP_Day8_cell_bkg;
    private bool _FTP_Day8_cell_select;
    private Brush _FTP_Day9cell_bkg;
    private bool _FTP_Day9_cell_select;
    private Brush _FTP_Day10_cell_bkg;
    private bool _FTP_Day10_cell_select;
    private Brush _FTP_Day11_cell_bkg;
    private bool _FTP_Day11_cell_select;
    private Brush _FTP_Day12_cell_bkg;
    private bool _FTP_Day12_cell_select;
    private Brush _FTP_Day13_cell_bkg;
    private bool _FTP_Day13_cell_select;
    private Brush _FTP_Day14_cell_bkg;
    private bool _FTP_Day14_cell_select;
    private Brush _FTP_Day15_cell_bkg;
    private bool _FTP_Day15_cell_select;
    private Brush _FTP_Day16_cell_bkg;
    private bool _FTP_Day16_cell_select;
    private Brush _FTP_Day17_cell_bkg;
    private bool _FTP_Day17_cell_select;
    private Brush _FTP_Day18_cell_bkg;
    private bool _FTP_Day18_cell_select;
    private Brush _FTP_Day19_cell_bkg;
    private bool _FTP_Day19_cell_select;
    private Brush _FTP_Day20_cell_bkg;
    private bool _FTP_Day20_cell_select;
    private Brush _FTP_Day21_cell_bkg;
    private bool _FTP_Day21_cell_select;
    private Brush _FTP_Day22_cell_bkg;
    private bool _FTP_Day22_cell_select;
    private Brush _FTP_Day23_cell_bkg;
    private bool _FTP_Day23_cell_select;
    private Brush _FTP_Day24_cell_bkg;
    private bool _FTP_Day24_cell_select;
    private Brush _FTP_Day25_cell_bkg;
    private bool _FTP_Day25_cell_select;
    private Brush _FTP_Day26_cell_bkg;
    private bool _FTP_Day26_cell_select;
    private Brush _FTP_Day27_cell_bkg;
    private bool _FTP_Day27_cell_select;
    private Brush _FTP_Day28_cell_bkg;
    private bool _FTP_Day28_cell_select;
    private Brush _FTP_Day29_cell_bkg;
    private bool _FTP_Day29_cell_select;
    private Brush _FTP_Day30_cell_bkg;
    private bool _FTP_Day30_cell_select;
    private Brush _FTP_Day31_cell_bkg;
    private bool _FTP_Day31_cell_select;
    /// <summary>
    /// The FTP hour cells, Hour00 to Hour23, start here. Across the four grids, 4 × 124 gives 496
    /// brush and flag fields.
    /// </summary>
    private Brush _FTP_Hour00_cell_bkg;
    private bool _FTP_Hour00_cell_select;
    private Brush _FTP_Hour01_cell_bkg;
    private bool _FTP_Hour01_cell_select;
    private Brush _FTP_Hour02_cell_bkg;
    private bool _FTP_Hour02_cell_select;
    private Brush _FTP_Hour03_cell_bkg;
    private bool _FTP_Hour03_cell_select;
    private Brush _FTP_Hour04_cell_bkg;
    private bool _FTP_Hour04_cell_select;
    private Brush _FTP_Hour05_cell_bkg;
    private bool _FTP_Hour05_cell_select;
    private Brush _FTP_Hour06_cell_bkg;
    private bool _FTP_Hour06_cell_select;
    private Brush _FTP_Hour07_cell_bkg;
    private bool _FTP_Hour07_cell_select;
    private Brush _FTP_Hour08_cell_bkg;
    private bool _FTP_Hour08_cell_select;
    private Brush _FTP_Hour09_cell_bkg;
    private bool _FTP_Hour09_cell_select;
    private Brush _FTP_Hour10_cell_bkg;
    private bool _FTP_Hour10_cell_select;
    private Brush _FTP_Hour11_cell_bkg;
    private bool _FTP_Hour11_cell_select;
    private Brush _FTP_Hour12_cell_bkg;
    private bool _FTP_Hour12_cell_select;
    private Brush _FTP_Hour13_cell_bkg;
    private bool _FTP_Hour13_cell_select;
    private Brush _FTP_Hour14_cell_bkg;
    private bool _FTP_Hour14_cell_select;
    private Brush _FTP_Hour15_cell_bkg;
    private bool _FTP_Hour15_cell_select;
    private Brush _FTP_Hour16_cell_bkg;
    private bool _FTP_Hour16_cell_select;
    private Brush _FTP_Hour17_cell_bkg;
    private bool _FTP_Hour17_cell_select;
    private Brush _FTP_Hour18_cell_bkg;
    private bool _FTP_Hour18_cell_select;
    private Brush _FTP_Hour19_cell_bkg;
    private bool _FTP_Hour19_cell_select;
    private Brush _FTP_Hour20_cell_bkg;
    private bool _FTP_Hour20_cell_select;
    private Brush _FTP_Hour21_cell_bkg;
    private bool _FTP_Hour21_cell_select;
    private Brush _FTP_Hour22_cell_bkg;
    private bool _FTP_Hour22_cell_select;
    private Brush _FTP_Hour23_cell_bkg;
    private bool _FTP_Hour23_cell_select;

    /// <summary>
    /// This is the reset command for the FTP grid, null until assigned.
    /// </summary>
    private ICommand _reset_FTP_ScheduleCmd;


    //##################################################################
    //gsmconfiguration

    private ICommand _gsm_newUserConfig;
    /// <summary>
    /// The save-as and save commands sit with the new-config and load-config commands, and all of
    /// them are null until assigned.
    /// </summary>
    private ICommand _gsm_saveAsUserConfig;
    private ICommand _gsm_saveUserConfig;
    /// <summary>
    /// The label shows this text until a configuration file is opened or saved.
    /// </summary>
    private string _openedFileName = "No file loaded";
    /// <summary>
    /// This brush is looked up through Application.Current while the field initializer runs, so the
    /// view model can only be built once a WPF Application exists. If the "TreeViewBkg" resource is
    /// not found, TryFindResource returns null and the field simply holds null.
    /// </summary>
    private Brush _fileNameBackground = (Brush)System.Windows.Application.Current.TryFindResource("TreeViewBkg");

    /// <summary>
    /// Both save flags start false. Saving and saving-as therefore begin disabled while
    /// _openedFileName still holds its placeholder text.
    /// </summary>
    private bool _saveFileEnabled = false;
    private bool _saveFileAsEnabled = false;

    /// <summary>
    /// The load command is declared apart from the other config commands, after the file-name and
    /// save fields. It starts null.
    /// </summary>
    private ICommand _gsm_loadUserConfig;

        
    /// <summary>
    /// Each device read has its own retry counter next to its command object, so a retry on one
    /// read does not use up the attempts of another. These counters are bytes and wrap past 255.
    /// </summary>
    private Byte ReadGSMModemInfoRetry = 0;
    /// <summary>
    /// This is the ReadGSMTest object for the modem info read. It pairs with ReadGSMModemInfoRetry
    /// above and starts null.
    /// </summary>
    private ReadGSMTest ReadGSMModemInfo;
    /// <summary>
    /// The ModemPN, ModemSN and ModemFW strings start null until a read stores values in them.
    /// </summary>
    private string _gsm_ModemInfo_ModemPN;
    private string _gsm_ModemInfo_ModemSN;
    private string _gsm_ModemInfo_ModemFW;
    /// <summary>
    /// Three more firmware strings, _r1 to _r3, sit beside ModemFW. They share the
    /// extended-firmware visibility field below.
    /// </summary>
    private string _gsm_ModemInfo_ModemFW_r1;
    private string _gsm_ModemInfo_ModemFW_r2;
    private string _gsm_ModemInfo_ModemFW_r3;
    /// <summary>
    /// This defaults to Visibility.Visible, so the extended firmware visibility starts as shown
    /// before any read.
    /// </summary>
    private Visibility _gsm_ModemInfo_FwExtendedVis;
    /// <summary>
    /// IMSI and CCID are strings with no initializer, so both start null.
    /// </summary>
    private string _gsm_ModemInfo_IMSI;
    private string _gsm_ModemInfo_CCID;
    //gsm event logs
    private byte ReadGSMLastEventRowRetry = 0;
    /// <summary>
    /// The last-event-row retry counter sits directly above this ReadGSMState object, which starts
    /// null.
    /// </summary>
    private ReadGSMTest ReadGSMState;
    /// <summary>
    /// Both event lists start empty rather than null, so bindings and loops can run before the
    /// first log read.
    /// </summary>
    private List<GsmEventsLine> _gsm_EventLogs_List = new List<GsmEventsLine>();
    /// <summary>
    /// The sorted list is a separate List instance from the unsorted one. Adding to or clearing one
    /// does not change the other.
    /// </summary>
    private List<GsmEventsLine> _gsm_EventLogs_List_Sorted = new List<GsmEventsLine>();

    private byte ReadGSMLogRowRetry = 0;
    /// <summary>
    /// This read object pairs with the log-row retry counter above it. Like the other read objects,
    /// it starts null.
    /// </summary>
    private ReadGSMTest ReadGSMLogRow;

    //gsm log memory
    private byte ReadDataLogMemoryRetry = 0;
    /// <summary>
    /// This ReadGSMTest object is for the data log memory read. Its retry counter,
    /// ReadDataLogMemoryRetry, is declared just above it.
    /// </summary>
    private ReadGSMTest ReadDataLogMemoryInfo;
    /// <summary>
    /// Log memory counters start at zero until the device reports its values.
    /// </summary>
    private uint _gsm_DataLogInfo_TotalRows = 0;
    /// <summary>
    /// All four counters are uint, so each holds 0 to 4,294,967,295 and none can be negative. In
    /// unchecked code, 3 minus 5 wraps to 4,294,967,294 instead of giving −2.
    /// </summary>
    private uint _gsm_DataLogInfo_SavedRows = 0;
    private uint _gsm_DataLogInfo_UnsentRows = 0;
    private uint _gsm_DataLogInfo_SentRows = 0;

    //gsm board status
    private byte ReadSystemInfoRetry = 0;
    /// <summary>
    /// This read object goes with ReadSystemInfoRetry above it and starts null.
    /// </summary>
    private ReadGSMTest ReadSystemInfo;

    //gsm ip address
    private byte ReadGSM_IpAddressRetry = 0;
    private ReadGSMTest ReadGSMIpAddress;
    /// <summary>
    /// This IP address string starts null until the IP read stores a value. ReadGSMIpAddress and
    /// its byte retry counter are declared just above.
    /// </summary>
    private string _gsm_IP_Address;

    //##################################################################
    //GSMTestViewModel

    private ICommand _gsmConnectSimpleCmd;
    /// <summary>
    /// The simple-connect and status commands for the test section both start null.
    /// </summary>
    private ICommand _getGSMStatus_Cmd;

    //##################################################################
    //GSMDeviceControlVieModel

    private ICommand _gsmConnectCmd;
    private ICommand _gsmDisconnectCmd;
    /// <summary>
    /// This connection flag has no initializer, so it starts false.
    /// </summary>
    private bool _gsm_Connected;

    private GSM_Commode _gsm_Mode;
    /// <summary>
    /// This message string starts null until a value is assigned.
    /// </summary>
    private string _gsmComMessage;
    /// <summary>
    /// _gsm_WakeupTimer and _gsm_WakeupTime are two separate uints, and both start at zero.
    /// </summary>
    private uint _gsm_WakeupTimer;
    private uint _gsm_WakeupTime;
    /// <summary>
    /// The EEPROM reset flag is set to false explicitly, which matches the bool default.
    /// </summary>
    private bool _gsm_EEpromResetoccured = false;
    /// <summary>
    /// This field and _gsm_ConnectedVisNeg both default to Visibility.Visible. Until one is
    /// changed, the connected and negated visibilities both read as shown.
    /// </summary>
    private Visibility _gsm_ConnectedVis;
    private Visibility _gsm_ConnectedVisNeg;
    /// <summary>
    /// The connection retry count is a byte, but the ping retry count below is a uint.
    /// </summary>
    private byte RetryConnection = 0;

    /// <summary>
    /// This Operation field for the connection starts null. It sits between the byte connection
    /// retry counter and the uint ping retry counter.
    /// </summary>
    private Operation ConnectionOp;
    /// <summary>
    /// This counter is a uint, unlike the other byte-sized retry counters.
    /// </summary>
    private uint PingBoardCmdRetry = 0;
    /// <summary>
    /// This ping read object pairs with PingBoardCmdRetry above it.
    /// </summary>
    private ReadGSMTest PingBoardCmd;

    //##################################################################
    //download parameters

    private ICommand _downloadPar_cmd;
    /// <summary>
    /// Both download bar visibilities default to Visibility.Visible until one of them is assigned.
    /// </summary>
    private Visibility _downloadBarVisNeg;
    private Visibility _downloadBarVis;
    /// <summary>
    /// Prefix entry starts disabled, and its visibility starts Hidden.
    /// </summary>
    private bool _prefixEnabled = false;
    /// <summary>
    /// Hidden keeps the prefix control's layout space while it is invisible, unlike Collapsed,
    /// which would remove it from the layout.
    /// </summary>
    private Visibility _prefixVis = System.Windows.Visibility.Hidden;
    /// <summary>
    /// The data tab starts enabled, the opposite default to the prefix flag above.
    /// </summary>
    private bool _dataTabEnabled = true;
    /// <summary>
    /// The loading message starts null.
    /// </summary>
    private string _loadingMessage;

    /// <summary>
    /// This read object is of type ReadGSMPar, not ReadGSMTest like the other device reads.
    /// </summary>
    private ReadGSMPar ReadGSMParam;
    /// <summary>
    /// The parameter read progress uses a byte counter, while the current and maximum indexes are
    /// doubles. All three start at zero before a download.
    /// </summary>
    private byte _par_read_counter = 0;
    /// <summary>
    /// The index and max index are doubles, so a ratio such as 12 / 48 = 0.25 keeps its fraction.
    /// With both at zero, 0 / 0 in double arithmetic gives NaN and throws no exception.
    /// </summary>
    private double _par_read_index = 0;
    private double _par_read_maxindex = 0;
    /// <summary>
    /// The error badge string starts null.
    /// </summary>
    private string _gsm_ErrorBadge;

    /// <summary>
    /// Like the file-name background, this is resolved from application resources when the object
    /// is built. A missing "ForegroundText3" key leaves the brush null rather than throwing.
    /// </summary>
    private Brush _gsm_BatteryForeground = (Brush)System.Windows.Application.Current.TryFindResource("ForegroundText3");
    /// <summary>
    /// This field looks up the same "ForegroundText3" key as the battery brush. If the key is
    /// missing, it is null as well.
    /// </summary>
    private Brush _gsm_IpForeground = (Brush)System.Windows.Application.Current.TryFindResource("ForegroundText3");

    /// <summary>
    /// This MessageToolWindow field starts null until assigned.
    /// </summary>
    private MessageToolWindow msgTool;
    /// <summary>
    /// Set when a clock update is wanted, and false at start.
    /// </summary>
    private bool UpdateClockRequest = false;
    //##################################################################
    //upload parameters

    private ICommand _uploadParamFile_Cmd;
    /// <summary>
    /// The EEPROM reset and log format commands sit with the upload command, and all three start
    /// null.
    /// </summary>
    private ICommand _gsm_EepromReset_Cmd;
    private ICommand _gsm_FormatLog_Cmd;

    /// <summary>
    /// WriteGSMTest is written with its full UniversalConnect.StdCommands namespace, even though
    /// that namespace is also imported at the top of the file.
    /// </summary>
    private UniversalConnect.StdCommands.WriteGSMTest WriteGSM_Test;
    /// <summary>
    /// This dialog window reference starts null.
    /// </summary>
    private System.Windows.Window cmdDlg;
    /// <summary>
    /// Date, time and combined date-time are three separate strings, all null at start.
    /// </summary>
    private string _loc_GsmDate;
    private string _loc_GsmTime;
    private string _loc_GsmDateTime;
    /// <summary>
    /// _targetDateTime has no initializer, so it starts at default(DateTime), the minimum DateTime
    /// value.
    /// </summary>
    private System.DateTime _targetDateTime;
    /// <summary>
    /// Date/time read retries are counted on their own, apart from the write retries declared
    /// below.
    /// </summary>
    private byte ReadGSMDateTimeRetry = 0;
    /// <summary>
    /// This date/time read object pairs with ReadGSMDateTimeRetry above it.
    /// </summary>
    private ReadGSMTest ReadGSMDateTime;
    /// <summary>
    /// Clock update starts enabled.
    /// </summary>
    private bool _updateClockEnabled = true;
    /// <summary>
    /// The date/time sync command starts null.
    /// </summary>
    private ICommand _gsm_SyncDateTime_Cmd;

    //##################################################################
    //gsm wr date time

    private byte WriteDateTimeRetry = 0;    
}
