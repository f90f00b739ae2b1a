/*
 * Drives the confirm, cancel and delete commands for the fifth e-mail slot, plus an SMS schedule
 * editor whose choices end up as bitmasks in SMS_Schedule. SMS_Init hooks the CurrentChanged
 * events of the shared CommonResources selection lists once, then resets every mask, text fragment
 * and selector visibility. Choosing a scheduler type rebuilds the text fragments and shows only
 * the selectors that type uses. The add command then joins the fragments into SMS_ScheduleInfoBox
 * and merges the matching values into the Loc_ masks. Each Loc_ setter writes its mask to
 * SMS_Schedule through a SMS_SetSchedule method, while the weekday cell setters keep each cell's
 * colour and its bit in Loc_SMS_DayOfWeek in step.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace CyvaLio.ViewModels
{
	public partial class UserControlGSMViewModel : ObservableObject
	{
		/// <summary>
		/// Created on first read and cached, so every binding gets the same command object; the
		/// command parameter is ignored.
		/// </summary>
		public ICommand Email5_Confirm_Cmd
		{
			get
			{
				if (_Email5_Confirm_Cmd == null)
				{
					_Email5_Confirm_Cmd = new RelayCommand(param => Email5_Confirm());
				}
				return _Email5_Confirm_Cmd;
			}
		}
		/// <summary>
		/// Accepts the edited address only when IsMailAddress passes. The slot then leaves confirm
		/// mode for edit mode, EnableEmails runs and FileNameBackground turns yellow. Name and
		/// address stay only in the Email5_ properties; unlike Email5_Clear, this path does not
		/// copy them into the Email5 object.
		/// </summary>
		private void Email5_Confirm()
		{
			if(IsMailAddress(Email5_Address))
			{
				Email5_Edit_Visibility = Visibility.Visible;
                Email5_Confirm_Visibility = Visibility.Hidden;
                EnableEmails();

                FileNameBackground = System.Windows.Media.Brushes.Yellow;
            }
            else
            {
                // On a rejected address the slot stays in confirm mode with the text as typed, so
                // the user can correct it or cancel.
                MessageBox.Show("Email Address is incorrect");
            }                        
        }
		/// <summary>
		/// Built lazily and cached in the same way as the confirm command.
		/// </summary>
		public ICommand Email5_Cancel_Cmd
		{
			get
			{
				if(_Email5_Cancel_Cmd == null)
				{
					_Email5_Cancel_Cmd = new RelayCommand(param => Email5_Cancel());
				}
				return _Email5_Cancel_Cmd;
			}
		}
		/// <summary>
		/// Discards the edit by copying Email_Edit and Email_Edit_Address back into the slot, then
		/// leaves confirm mode as Email5_Confirm does. FileNameBackground is left untouched.
		/// </summary>
		private void Email5_Cancel()
        {
            Email5_Name = Email_Edit;
            Email5_Address = Email_Edit_Address;
            Email5_Edit_Visibility = Visibility.Visible;
            Email5_Confirm_Visibility = Visibility.Hidden;
            EnableEmails();
        }
		/// <summary>
		/// Built lazily and cached; the parameter is ignored and the delete runs through
		/// _Email5_Delete.
		/// </summary>
		public ICommand Email5_Delete_Cmd
		{
			get
			{
				if(_Email5_Delete_Cmd == null)
				{
					_Email5_Delete_Cmd = new RelayCommand(param => _Email5_Delete());
				}
				return _Email5_Delete_Cmd;
			}
		}
		/// <summary>
		/// Empties the slot and then sets FileNameBackground to yellow, the same colour the confirm
		/// path sets.
		/// </summary>
		private void _Email5_Delete()
        {
            Email5_Clear();
            FileNameBackground = System.Windows.Media.Brushes.Yellow;
        }
		/// <summary>
		/// Writes empty strings to both the bound Email5_ properties and the Email5 object, so the
		/// two agree after a delete. EnableEmails is called only after both have been cleared.
		/// </summary>
		private void Email5_Clear()
		{
			Email5_Name = string.Empty;
			Email5_Address = string.Empty;
			Email5.Name = Email5_Name;
			Email5.Address = Email5_Address;
            EnableEmails();
        }



		/// <summary>
		/// Resets the SMS schedule editor to scheduler type 0. FirstInit must be true only on the
		/// first call. The handlers are anonymous lambdas that cannot be removed, so a second
		/// subscription would run each handler twice per change.
		/// </summary>
		private void SMS_Init(bool FirstInit)
		{
			if(FirstInit)
			{
				CommonResources.Instance.SMS_SchedulerTypes.CurrentChanged += (object sender, EventArgs e) => { SMS_SchedulerTypes_CurrentChanged(sender, e); };
				CommonResources.Instance.SMS_HourlyIntervals.CurrentChanged += (object sender, EventArgs e) => { SMS_HourlyIntervals_CurrentChanged(sender, e); };
				CommonResources.Instance.SMS_DayOfWeeks.CurrentChanged += (object sender, EventArgs e) => { SMS_DayOfWeeks_CurrentChanged(sender, e); };
				CommonResources.Instance.SMS_DayOfMonths.CurrentChanged += (object sender, EventArgs e) => { SMS_DayOfMonths_CurrentChanged(sender, e); };
				CommonResources.Instance.SMS_Hours.CurrentChanged += (object sender, EventArgs e) => { SMS_Hours_CurrentChanged(sender, e); };
			}
			// The clear methods run before the masks are zeroed. Each selected weekday cell they
			// switch off clears its own bit through its setter, and that setter passes the
			// shrinking mask on to SMS_Schedule.
			SMS_WeekDayClear();
			SMS_DayOfMonthClear();
			SMS_HoursClear();
			Loc_SMS_DayOfWeek = 0;
			Loc_SMS_DayOfMonth = 0;
			Loc_SMS_Hour = 0;
			// Assigned directly because the Loc_ setters do nothing when the value is already 0.
			// Without these lines, SMS_Schedule could keep a mask it held before.
			SMS_Schedule.DayOfWeek = 0;
			SMS_Schedule.DayOfMonth = 0;
			SMS_Schedule.Hours = 0;
			// All selectors and the add button start hidden, which matches scheduler type 0.
			CommonResources.Instance.SMS_HourlyInterval_Visibility = Visibility.Collapsed;
            CommonResources.Instance.SMS_DayOfWeek_Visibility = Visibility.Collapsed;
            CommonResources.Instance.SMS_DayOfMonth_Visibility = Visibility.Collapsed;
            CommonResources.Instance.SMS_Hour_Visibility = Visibility.Collapsed;
            SMS_Add_Schedule_Visibility = Visibility.Collapsed;
            // SMS_SetScheduleTypeCmd merges only fields whose fragment is non-empty. With every
            // fragment empty, running the add command before a type is picked changes no mask.
            CommonResources.Instance.SMS_HourlyIntervalTxt = "";
            CommonResources.Instance.SMS_HourTxt = "";
            CommonResources.Instance.SMS_DayOfWeekTxt = "";
            CommonResources.Instance.SMS_DayOfMonthTxt = "";
            CommonResources.Instance.SMS_ScheduleInfoBox="";
			// Default choices for each list. SMS_SetScheduleTypeCmd ORs the chosen values straight
			// into the masks, so these values are merged if the user adds without touching a
			// selector.
			CommonResources.Instance.SMS_SchedulerType = 0;
			CommonResources.Instance.SMS_HourlyInterval = (uint)CommonResources.DeviceSchedulerStruct.HourlyInterval.HourlyIntervalWeb_01h;
			CommonResources.Instance.SMS_DayOfWeek = 2;
			CommonResources.Instance.SMS_DayOfMonth = 1;
            CommonResources.Instance.SMS_Hour = 1;
		}

		/// <summary>
		/// Seven-bit weekday mask: bit 0 is Sunday and bit 6 is Saturday, as read by
		/// SMS_SetScheduleDayOfWeek and the cell setters, and 0x7F is every day. The equality check
		/// ends the loop between this setter and the cell setters. A cell setter ORs its bit in,
		/// this setter calls SMS_SetScheduleDayOfWeek, and that method re-selects cells that are
		/// already selected, whose setters then return without change.
		/// </summary>
		public byte Loc_SMS_DayOfWeek
		{
			get { return _loc_SMS_DayOfWeek; }
			set
			{
				if (value != _loc_SMS_DayOfWeek)
				{
					// The field is stored before SMS_SetScheduleDayOfWeek runs. Any re-entrant OR
					// from a cell setter therefore sees the new value and does not fire again.
					_loc_SMS_DayOfWeek = value;
					SMS_SetScheduleDayOfWeek(value);
					OnPropertyChanged(nameof(Loc_SMS_DayOfWeek));
				}
			}
		}

		/// <summary>
		/// Day-of-month mask in which bit n-1 stands for day n. Day 1 is 1, day 3 is 4, and
		/// 0x7FFFFFFF covers days 1 to 31; SMS_SetScheduleDayOfMonth reads no cell from bit 31.
		/// </summary>
		public uint Loc_SMS_DayOfMonth
		{
			get { return _loc_SMS_DayOfMonth; }
			set
			{
				if (value != _loc_SMS_DayOfMonth)
				{
					_loc_SMS_DayOfMonth = value;
					SMS_SetScheduleDayOfMonth(value);
					OnPropertyChanged(nameof(Loc_SMS_DayOfMonth));
				}
			}
		}

		/// <summary>
		/// Hour value handed to SMS_SetScheduleHour. SMS_SetScheduleTypeCmd either ORs the chosen
		/// hour into it or, for an hourly interval, replaces it with the interval value.
		/// </summary>
		public UInt32 Loc_SMS_Hour
		{
			get { return _loc_SMS_Hour; }
			set
			{
				if (value != _loc_SMS_Hour)
				{
					_loc_SMS_Hour = value;
					SMS_SetScheduleHour(value);
					OnPropertyChanged(nameof(Loc_SMS_Hour));
				}
			}
		}

		/// <summary>
		/// Visibility of the add-schedule button. SMS_SchedulerTypes_CurrentChanged makes it
		/// visible for types 1 to 4 and collapses it for type 0.
		/// </summary>
		public Visibility SMS_Add_Schedule_Visibility
		{
			get { return _SMS_add_Schedule_Visibility; }
			set
			{
				if (value != _SMS_add_Schedule_Visibility)
				{
					_SMS_add_Schedule_Visibility = value;
					OnPropertyChanged(nameof(SMS_Add_Schedule_Visibility));
				}
			}
		}

		/// <summary>
		/// Built lazily and cached; it runs the add action and ignores its parameter.
		/// </summary>
		public ICommand SMS_SetScheduleType
		{
			get
			{
				if (_SMS_SetScheduleType == null)
				{
					_SMS_SetScheduleType = new RelayCommand(param => SMS_SetScheduleTypeCmd());
				}
				return _SMS_SetScheduleType;
			}
		}
		/// <summary>
		/// Merges the current choices into the schedule masks. The text fragments decide which
		/// masks change, not the scheduler type itself: SMS_SchedulerTypes_CurrentChanged empties
		/// every fragment and refills only those its type uses. Values are ORed, so pressing add
		/// again with another weekday adds that day to the earlier ones, while the info box shows
		/// only the latest description.
		/// </summary>
		private void SMS_SetScheduleTypeCmd()
		{
			// For type 3 with weekday key K and hour key H, the box reads "Every K @ H"; the empty
			// fragments add nothing.
			CommonResources.Instance.SMS_ScheduleInfoBox = CommonResources.Instance.SMS_SchedulerTypeTxt + CommonResources.Instance.SMS_HourlyIntervalTxt
																										 + CommonResources.Instance.SMS_DayOfWeekTxt
																										 + CommonResources.Instance.SMS_DayOfMonthTxt
																										 + CommonResources.Instance.SMS_HourTxt;
			// Each block runs only when its fragment is non-empty; an empty fragment leaves its
			// mask unchanged.
			if(CommonResources.Instance.SMS_DayOfWeekTxt != string.Empty)
			{
				Loc_SMS_DayOfWeek |= CommonResources.Instance.SMS_DayOfWeek;
            }
			if(CommonResources.Instance.SMS_DayOfMonthTxt != string.Empty)
			{
				Loc_SMS_DayOfMonth |= CommonResources.Instance.SMS_DayOfMonth;
            }
            if (CommonResources.Instance.SMS_HourTxt != string.Empty)
            {
                // When the stored type is DailyAtHour, every weekday (0x7F, bits 0 to 6) and every
                // day of month (0x7FFFFFFF, bits 0 to 30) is selected before the hour is ORed in.
                if (CommonResources.Instance.SMS_SchedulerType == (byte)CommonResources.DeviceSchedulerStruct.TypeOfScheduler.DailyAtHour)
                {
                    Loc_SMS_DayOfMonth = 0x7FFFFFFF;
                    Loc_SMS_DayOfWeek = 0x7F;
                }
                Loc_SMS_Hour |= CommonResources.Instance.SMS_Hour;
			}
            // Runs last, so for an hourly interval the hour field ends up holding the interval
            // value itself. It is set by assignment, not OR, and all days are selected.
            if (CommonResources.Instance.SMS_HourlyIntervalTxt != string.Empty)
            {
                Loc_SMS_DayOfMonth = 0x7FFFFFFF;
                Loc_SMS_DayOfWeek = 0x7F;
                Loc_SMS_Hour = CommonResources.Instance.SMS_HourlyInterval;
			}
		} 
            

		/// <summary>
		/// Rebuilds the day-of-month fragment on every change of that list, whether or not the
		/// current type shows the selector. The appended "th of month @ " leads into the hour
		/// fragment.
		/// </summary>
		private void SMS_DayOfMonths_CurrentChanged(object sender, EventArgs e)
		{
			CommonResources.Instance.SMS_DayOfMonthTxt = KeyByValueUint32(CommonResources.Instance.DayOfMonthList, CommonResources.Instance.SMS_DayOfMonth) + "th of month @ ";
        }
		/// <summary>
		/// Rebuilds the weekday fragment whenever that list moves. The appended " @ " leads into
		/// the hour fragment.
		/// </summary>
		private void SMS_DayOfWeeks_CurrentChanged(object sender, EventArgs e)
		{
			CommonResources.Instance.SMS_DayOfWeekTxt = KeyByValueByte(CommonResources.Instance.DayOfWeekList, CommonResources.Instance.SMS_DayOfWeek) + " @ ";
		}
        /// <summary>
        /// Rebuilds the hourly-interval fragment from the interval now chosen in the shared list.
        /// </summary>
        private void SMS_HourlyIntervals_CurrentChanged(object sender, EventArgs e)
        {
            CommonResources.Instance.SMS_HourlyIntervalTxt = KeyByValueUint32(CommonResources.Instance.HourlyIntervalList, CommonResources.Instance.SMS_HourlyInterval);
        }
		/// <summary>
		/// Rebuilds the hour fragment from the hour now chosen in the shared list.
		/// </summary>
		private void SMS_Hours_CurrentChanged(object sender, EventArgs e)
		{
			CommonResources.Instance.SMS_HourTxt = KeyByValueUint32(CommonResources.Instance.HoursList, CommonResources.Instance.SMS_Hour);
		}
		/// <summary>
		/// Switching type first empties every fragment, so nothing left from the previous type gets
		/// merged. Each case then shows its selectors and pre-fills the fragments for the values
		/// already chosen, so the add command works without the user touching a list. A type
		/// outside 0 to 4 leaves all fragments empty and keeps the earlier type text and
		/// visibilities.
		/// </summary>
		private void SMS_SchedulerTypes_CurrentChanged(object sender, EventArgs e)
		{
            CommonResources.Instance.SMS_HourlyIntervalTxt = "";
            CommonResources.Instance.SMS_HourTxt = "";
            CommonResources.Instance.SMS_DayOfWeekTxt = "";
            CommonResources.Instance.SMS_DayOfMonthTxt = "";
			switch (CommonResources.Instance.SMS_SchedulerType)
            {
                // Type 0 hides every selector and the add button and fills no fragment, so nothing
                // can be merged.
                case 0:
					CommonResources.Instance.SMS_SchedulerTypeTxt = "None";
					CommonResources.Instance.SMS_HourlyInterval_Visibility = Visibility.Collapsed;
					CommonResources.Instance.SMS_DayOfWeek_Visibility = Visibility.Collapsed;
					CommonResources.Instance.SMS_DayOfMonth_Visibility = Visibility.Collapsed;
					CommonResources.Instance.SMS_Hour_Visibility = Visibility.Collapsed;
					SMS_Add_Schedule_Visibility = Visibility.Collapsed;
					break;
				// Hourly interval shows only the interval list. Its non-empty fragment makes the
				// add command select all days and use the interval as the hour value.
				case 1:
					CommonResources.Instance.SMS_SchedulerTypeTxt = "Hourly Interval, starting from 00:00, every ";
					CommonResources.Instance.SMS_HourlyInterval_Visibility = Visibility.Visible;
					CommonResources.Instance.SMS_DayOfWeek_Visibility = Visibility.Collapsed;
					CommonResources.Instance.SMS_DayOfMonth_Visibility = Visibility.Collapsed;
					CommonResources.Instance.SMS_Hour_Visibility = Visibility.Collapsed;
					SMS_Add_Schedule_Visibility = Visibility.Visible;
					CommonResources.Instance.SMS_HourlyIntervalTxt = KeyByValueUint32(CommonResources.Instance.HourlyIntervalList, CommonResources.Instance.SMS_HourlyInterval);
					break;
				// Daily shows only the hour list, so the hour fragment is the only one filled.
				case 2:
					CommonResources.Instance.SMS_SchedulerTypeTxt = "Daily @ ";
					CommonResources.Instance.SMS_HourlyInterval_Visibility = Visibility.Collapsed;
					CommonResources.Instance.SMS_DayOfWeek_Visibility = Visibility.Collapsed;
					CommonResources.Instance.SMS_DayOfMonth_Visibility = Visibility.Collapsed;
					CommonResources.Instance.SMS_Hour_Visibility = Visibility.Visible;
					SMS_Add_Schedule_Visibility = Visibility.Visible;
					CommonResources.Instance.SMS_HourTxt = KeyByValueUint32(CommonResources.Instance.HoursList, CommonResources.Instance.SMS_Hour);
					break;
                // Weekly shows the weekday and hour lists and fills both of their fragments.
                case 3:
					CommonResources.Instance.SMS_SchedulerTypeTxt = "Every ";
					CommonResources.Instance.SMS_HourlyInterval_Visibility = Visibility.Collapsed;
					CommonResources.Instance.SMS_DayOfWeek_Visibility = Visibility.Visible;
					CommonResources.Instance.SMS_DayOfMonth_Visibility = Visibility.Collapsed;
					CommonResources.Instance.SMS_Hour_Visibility = Visibility.Visible;
					SMS_Add_Schedule_Visibility = Visibility.Visible;
					CommonResources.Instance.SMS_DayOfWeekTxt = KeyByValueByte(CommonResources.Instance.DayOfWeekList, CommonResources.Instance.SMS_DayOfWeek) + " @ ";
					CommonResources.Instance.SMS_HourTxt = KeyByValueUint32(CommonResources.Instance.HoursList, CommonResources.Instance.SMS_Hour);
					break;
				// Monthly shows the day-of-month and hour lists. Its type text is the same "Every
				// " as type 3; only the day fragment tells the two apart.
				case 4:
					CommonResources.Instance.SMS_SchedulerTypeTxt = "Every ";
					CommonResources.Instance.SMS_HourlyInterval_Visibility = Visibility.Collapsed;
					CommonResources.Instance.SMS_DayOfWeek_Visibility = Visibility.Collapsed;
					CommonResources.Instance.SMS_DayOfMonth_Visibility = Visibility.Visible;
					CommonResources.Instance.SMS_Hour_Visibility = Visibility.Visible;
					SMS_Add_Schedule_Visibility = Visibility.Visible;
					CommonResources.Instance.SMS_DayOfMonthTxt = KeyByValueUint32(CommonResources.Instance.DayOfMonthList, CommonResources.Instance.SMS_DayOfMonth) + "th of month @ ";
					CommonResources.Instance.SMS_HourTxt = KeyByValueUint32(CommonResources.Instance.HoursList, CommonResources.Instance.SMS_Hour);
					break;
			}				
		}

		
		/// <summary>
		/// Copies a weekday mask onto the seven cells and stores it in SMS_Schedule; it is called
		/// from the Loc_SMS_DayOfWeek setter after the field is updated. It only turns cells on,
		/// one per set bit, so value 0x05 selects Sunday and Tuesday. Cells whose bit is clear keep
		/// their state; SMS_WeekDayClear or the cell setters do the clearing.
		/// </summary>
		private void SMS_SetScheduleDayOfWeek(byte value)
		{
            if((value & 1) == 1)
			{
				SMS_Sunday_cell_select = true;
			}
			if ((value & 2) == 2)
            {
                SMS_Monday_cell_select = true;
            }
			if ((value & 4) == 4)
            {
                SMS_Tuesday_cell_select = true;
            }
			if ((value & 8) == 8)
            {
                SMS_Wednesday_cell_select = true;
            }
			if ((value & 16) == 16)
            {
                SMS_Thursday_cell_select = true;
            }
			if ((value & 32) == 32)
            {
                SMS_Friday_cell_select = true;
            }
			if ((value & 64) == 64)
            {
                SMS_Saturday_cell_select = true;
            }
            SMS_Schedule.DayOfWeek = value;
            FileNameBackground = System.Windows.Media.Brushes.Yellow;
        }

		/// <summary>
		/// Resets the week row. Unselected cells alternate light gray and white, the same colours
		/// each select setter uses when a cell is switched off. For a cell that was selected, the
		/// select setter then applies the same off colour and removes the cell's bit from
		/// Loc_SMS_DayOfWeek.
		/// </summary>
		private void SMS_WeekDayClear()
		{
            SMS_Monday_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
            SMS_Monday_cell_select = false;
            SMS_Tuesday_cell_bkg = System.Windows.Media.Brushes.White;
            SMS_Tuesday_cell_select = false;
            SMS_Wednesday_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
            SMS_Wednesday_cell_select = false;
            SMS_Thursday_cell_bkg = System.Windows.Media.Brushes.White;
            SMS_Thursday_cell_select = false;
            SMS_Friday_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
            SMS_Friday_cell_select = false;
            SMS_Saturday_cell_bkg = System.Windows.Media.Brushes.White;
            SMS_Saturday_cell_select = false;
            SMS_Sunday_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
            SMS_Sunday_cell_select = false;
        }

        /// <summary>
        /// Background brush of the Sunday cell, normally written by SMS_Sunday_cell_select or
        /// SMS_WeekDayClear.
        /// </summary>
        public Brush SMS_Sunday_cell_bkg
        {
            get { return _SMS_sunday_cell_bkg; }
            set
            {
                if (value != _SMS_sunday_cell_bkg)
                {
                    _SMS_sunday_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Sunday_cell_bkg));
                }
            }
        }

        /// <summary>
        /// Switching the cell on or off changes its colour and bit 0 of Loc_SMS_DayOfWeek, and that
        /// setter carries the change on to SMS_Schedule. The other six weekday setters follow the
        /// same pattern with bits 1 to 6.
        /// </summary>
        public bool SMS_Sunday_cell_select
        {
            get { return _SMS_sunday_cell_select; }
            set
            {
                if (value != _SMS_sunday_cell_select)
                {
                    _SMS_sunday_cell_select = value;
                    if (!value)
                    {
                        SMS_Sunday_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
                        // As an int, ~1 is -2; masking with 0x7F gives 0x7E, so the AND clears bit
                        // 0 and keeps the result within the seven weekday bits.
                        Loc_SMS_DayOfWeek &= (byte)(0x7F & ~(1));
                    }
                    else
                    {
                        SMS_Sunday_cell_bkg = System.Windows.Media.Brushes.LightBlue;
                        Loc_SMS_DayOfWeek |= 1;
                    }
                    OnPropertyChanged(nameof(SMS_Sunday_cell_select));
                }
            }
        }

        public Brush SMS_Monday_cell_bkg
        {
            get { return _SMS_monday_cell_bkg; }
            set
            {
                if (value != _SMS_monday_cell_bkg)
                {
                    _SMS_monday_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Monday_cell_bkg));
                }
            }
        }

        /// <summary>
        /// Monday uses bit 1 (value 2), with light gray as its off colour.
        /// </summary>
        public bool SMS_Monday_cell_select
        {
            get { return _SMS_monday_cell_select; }
            set
            {
                if (value != _SMS_monday_cell_select)
                {
                    _SMS_monday_cell_select = value;
                    if (!value)
                    {
                        SMS_Monday_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
                        Loc_SMS_DayOfWeek &= (byte)(0x7F & ~(2));
                    }
                    else
                    {
                        SMS_Monday_cell_bkg = System.Windows.Media.Brushes.LightBlue;
                        Loc_SMS_DayOfWeek |= 2;
                    }
                    OnPropertyChanged(nameof(SMS_Monday_cell_select));
                }
            }
        }

        public Brush SMS_Tuesday_cell_bkg
        {
            get { return _SMS_tuesday_cell_bkg; }
            set
            {
                if (value != _SMS_tuesday_cell_bkg)
                {
                    _SMS_tuesday_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Tuesday_cell_bkg));
                }
            }
        }

        /// <summary>
        /// Tuesday uses bit 2 (value 4), with white as its off colour, as in SMS_WeekDayClear.
        /// </summary>
        public bool SMS_Tuesday_cell_select
        {
            get { return _SMS_tuesday_cell_select; }
            set
            {
                if (value != _SMS_tuesday_cell_select)
                {
                    _SMS_tuesday_cell_select = value;
                    if (!value)
                    {
                        SMS_Tuesday_cell_bkg = System.Windows.Media.Brushes.White;
                        Loc_SMS_DayOfWeek &= (byte)(0x7F & ~(4));
                    }
                    else
                    {
                        SMS_Tuesday_cell_bkg = System.Windows.Media.Brushes.LightBlue;
                        Loc_SMS_DayOfWeek |= 4;
                    }
                    OnPropertyChanged(nameof(SMS_Tuesday_cell_select));
                }
            }
        }

        public Brush SMS_Wednesday_cell_bkg
        {
            get { return _SMS_wednesday_cell_bkg; }
            set
            {
                if (value != _SMS_wednesday_cell_bkg)
                {
                    _SMS_wednesday_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Wednesday_cell_bkg));
                }
            }
        }

        /// <summary>
        /// Wednesday uses bit 3 (value 8), with light gray as its off colour.
        /// </summary>
        public bool SMS_Wednesday_cell_select
        {
            get { return _SMS_wednesday_cell_select; }
            set
            {
                if (value != _SMS_wednesday_cell_select)
                {
                    _SMS_wednesday_cell_select = value;
                    if (!value)
                    {
                        SMS_Wednesday_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
                        Loc_SMS_DayOfWeek &= (byte)(0x7F & ~(8));
                    }
                    else
                    {
                        SMS_Wednesday_cell_bkg = System.Windows.Media.Brushes.LightBlue;
                        Loc_SMS_DayOfWeek |= 8;
                    }
                    OnPropertyChanged(nameof(SMS_Wednesday_cell_select));
                }
            }
        }

        public Brush SMS_Thursday_cell_bkg
        {
            get { return _SMS_thursday_cell_bkg; }
            set
            {
                if (value != _SMS_thursday_cell_bkg)
                {
                    _SMS_thursday_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Thursday_cell_bkg));
                }
            }
        }

        /// <summary>
        /// Thursday uses bit 4 (value 16), with white as its off colour.
        /// </summary>
        public bool SMS_Thursday_cell_select
        {
            get { return _SMS_thursday_cell_select; }
            set
            {
                if (value != _SMS_thursday_cell_select)
                {
                    _SMS_thursday_cell_select = value;
                    if (!value)
                    {
                        SMS_Thursday_cell_bkg = System.Windows.Media.Brushes.White;
                        Loc_SMS_DayOfWeek &= (byte)(0x7F & ~(16));
                    }
                    else
                    {
                        SMS_Thursday_cell_bkg = System.Windows.Media.Brushes.LightBlue;
                        Loc_SMS_DayOfWeek |= 16;
                    }
                    OnPropertyChanged(nameof(SMS_Thursday_cell_select));
                }
            }
        }

        public Brush SMS_Friday_cell_bkg
        {
            get { return _SMS_friday_cell_bkg; }
            set
            {
                if (value != _SMS_friday_cell_bkg)
                {
                    _SMS_friday_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Friday_cell_bkg));
                }
            }
        }

        /// <summary>
        /// Friday uses bit 5 (value 32), with light gray as its off colour.
        /// </summary>
        public bool SMS_Friday_cell_select
        {
            get { return _SMS_friday_cell_select; }
            set
            {
                if (value != _SMS_friday_cell_select)
                {
                    _SMS_friday_cell_select = value;
                    if (!value)
                    {
                        SMS_Friday_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
                        Loc_SMS_DayOfWeek &= (byte)(0x7F & ~(32));
                    }
                    else
                    {
                        SMS_Friday_cell_bkg = System.Windows.Media.Brushes.LightBlue;
                        Loc_SMS_DayOfWeek |= 32;
                    }
                    OnPropertyChanged(nameof(SMS_Friday_cell_select));
                }
            }
        }

        public Brush SMS_Saturday_cell_bkg
        {
            get { return _SMS_saturday_cell_bkg; }
            set
            {
                if (value != _SMS_saturday_cell_bkg)
                {
                    _SMS_saturday_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Saturday_cell_bkg));
                }
            }
        }

        /// <summary>
        /// Saturday uses bit 6 (value 64), with white as its off colour; 0x7F &amp; ~64 is 0x3F.
        /// </summary>
        public bool SMS_Saturday_cell_select
        {
            get { return _SMS_saturday_cell_select; }
            set
            {
                if (value != _SMS_saturday_cell_select)
                {
                    _SMS_saturday_cell_select = value;
                    if (!value)
                    {
                        SMS_Saturday_cell_bkg = System.Windows.Media.Brushes.White;
                        Loc_SMS_DayOfWeek &= (byte)(0x7F & ~(64));
                    }
                    else
                    {
                        SMS_Saturday_cell_bkg = System.Windows.Media.Brushes.LightBlue;
                        Loc_SMS_DayOfWeek |= 64;
                    }
                    OnPropertyChanged(nameof(SMS_Saturday_cell_select));
                }
            }
        }

        /// <summary>
        /// Day-of-month counterpart of SMS_SetScheduleDayOfWeek: bit n-1 turns on the day n cell
        /// for days 1 to 31, and the whole mask is stored in SMS_Schedule. For example, value 6
        /// selects days 2 and 3. Like the weekday version, it only turns cells on.
        /// </summary>
        private void SMS_SetScheduleDayOfMonth(uint value)
        {
            if ((value & 1) == 1)
            {
                SMS_Day1_cell_select = true;
            }
            if ((value & 2) == 2)
            {
                SMS_Day2_cell_select = true;
            }
            if ((value & 4) == 4)
            {
                SMS_Day3_cell_select = true;
            }
            if ((value & 8) == 8)
            {
                SMS_Day4_cell_select = true;
            }
            if ((value & 16) == 16)
            {
                SMS_Day5_cell_select = true;
            }
            if ((value & 32) == 32)
            {
                SMS_Day6_cell_select = true;
            }
            if ((value & 64) == 64)
            {
                SMS_Day7_cell_select = true;
            }
            if ((value & 128) == 128)
            {
                SMS_Day8_cell_select = true;
            }
            if ((value & 256) == 256)
            {
                SMS_Day9_cell_select = true;
            }
            if ((value & 512) == 512)
            {
                SMS_Day10_cell_select = true;
            }
            if ((value & 1024) == 1024)
            {
                SMS_Day11_cell_select = true;
            }
            if ((value & 2048) == 2048)
            {
                SMS_Day12_cell_select = true;
            }
            if ((value & 4096) == 4096)
            {
                SMS_Day13_cell_select = true;
            }
            if ((value & 8192) == 8192)
            {
                SMS_Day14_cell_select = true;
            }
            if ((value & 16384) == 16384)
            {
                SMS_Day15_cell_select = true;
            }
            if ((value & 32768) == 32768)
            {
                SMS_Day16_cell_select = true;
            }
            if ((value & 65536) == 65536)
            {
                SMS_Day17_cell_select = true;
            }
            if ((value & 131072) == 131072)
            {
                SMS_Day18_cell_select = true;
            }
            if ((value & 262144) == 262144)
            {
                SMS_Day19_cell_select = true;
            }
            if ((value & 524288) == 524288)
            {
                SMS_Day20_cell_select = true;
            }
            if ((value & 1048576) == 1048576)
            {
                SMS_Day21_cell_select = true;
            }
            if ((value & 2097152) == 2097152)
            {
                SMS_Day22_cell_select = true;
            }
            if ((value & 4194304) == 4194304)
            {
                SMS_Day23_cell_select = true;
            }
            if ((value & 8388608) == 8388608)
            {
                SMS_Day24_cell_select = true;
            }
            if ((value & 16777216) == 16777216)
            {
                SMS_Day25_cell_select = true;
            }
            if ((value & 33554432) == 33554432)
            {
                SMS_Day26_cell_select = true;
            }
            if ((value & 67108864) == 67108864)
            {
                SMS_Day27_cell_select = true;
            }
            if ((value & 134217728) == 134217728)
            {
                SMS_Day28_cell_select = true;
            }
            if ((value & 268435456) == 268435456)
            {
                SMS_Day29_cell_select = true;
            }
            if ((value & 536870912) == 536870912)
            {
                SMS_Day30_cell_select = true;
            }
            if ((value & 1073741824) == 1073741824)
            {
                SMS_Day31_cell_select = true;
            }
            SMS_Schedule.DayOfMonth = value;
            FileNameBackground = System.Windows.Media.Brushes.Yellow;
        }

        /// <summary>
        /// Resets all 31 day cells: each cell gets its unselected background first, then its select
        /// flag is cleared.
        /// </summary>
        private void SMS_DayOfMonthClear()
        {
            SMS_Day1_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
            SMS_Day1_cell_select = false;
            SMS_Day2_cell_bkg = System.Windows.Media.Brushes.White;
            SMS_Day2_cell_select = false;
            SMS_Day3_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
            SMS_Day3_cell_select = false;
            SMS_Day4_cell_bkg = System.Windows.Media.Brushes.White;
            SMS_Day4_cell_select = false;
            SMS_Day5_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
            SMS_Day5_cell_select = false;
            SMS_Day6_cell_bkg = System.Windows.Media.Brushes.White;
            SMS_Day6_cell_select = false;
            SMS_Day7_cell_bkg = System.Windows.Media.Brushes.White;
            SMS_Day7_cell_select = false;
            SMS_Day8_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
            SMS_Day8_cell_select = false;
            SMS_Day9cell_bkg = System.Windows.Media.Brushes.White;
            SMS_Day9_cell_select = false;
            SMS_Day10_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
            SMS_Day10_cell_select = false;
            SMS_Day11_cell_bkg = System.Windows.Media.Brushes.White;
            SMS_Day11_cell_select = false;
            SMS_Day12_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
            SMS_Day12_cell_select = false;
            SMS_Day13_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
            SMS_Day13_cell_select = false;
            SMS_Day14_cell_bkg = System.Windows.Media.Brushes.White;
            SMS_Day14_cell_select = false;
            SMS_Day15_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
            SMS_Day15_cell_select = false;
            SMS_Day16_cell_bkg = System.Windows.Media.Brushes.White;
            SMS_Day16_cell_select = false;
            SMS_Day17_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
            SMS_Day17_cell_select = false;
            SMS_Day18_cell_bkg = System.Windows.Media.Brushes.White;
            SMS_Day18_cell_select = false;
            SMS_Day19_cell_bkg = System.Windows.Media.Brushes.White;
            SMS_Day19_cell_select = false;
            SMS_Day20_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
            SMS_Day20_cell_select = false;
            SMS_Day21_cell_bkg = System.Windows.Media.Brushes.White;
            SMS_Day21_cell_select = false;
            SMS_Day22_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
            SMS_Day22_cell_select = false;
            SMS_Day23_cell_bkg = System.Windows.Media.Brushes.White;
            SMS_Day23_cell_select = false;
            SMS_Day24_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
            SMS_Day24_cell_select = false;
            SMS_Day25_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
            SMS_Day25_cell_select = false;
            SMS_Day26_cell_bkg = System.Windows.Media.Brushes.White;
            SMS_Day26_cell_select = false;
            SMS_Day27_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
            SMS_Day27_cell_select = false;
            SMS_Day28_cell_bkg = System.Windows.Media.Brushes.White;
            SMS_Day28_cell_select = false;
            SMS_Day29_cell_bkg = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0xFF, 0xF0, 0xF0, 0xF0)); //light gray
            SMS_Day29_cell_select = false;
            SMS_Day30_cell_bkg = System.Windows.Media.Brushes.White;
            SMS_Day30_cell_select = false;
            SMS_Day31_cell_bkg = System.Windows.Media.Brushes.White;
            SMS_Day31_cell_select = false;
        }

        /// <summary>
        /// Background brush of the day 1 cell; PropertyChanged is raised only when a different
        /// brush is assigned.
        /// </summary>
        public Brush SMS_Day1_cell_bkg
        {
            get { return _SMS_Day1_cell_bkg; }
            set
            {
                if (value != _SMS_Day1_cell_bkg)
                {
                    _SMS_Day1_cell_bkg = value;
                    OnPropertyChanged(nameof(SMS_Day1_cell_bkg));
                }
            }
        }



		
    }
}
