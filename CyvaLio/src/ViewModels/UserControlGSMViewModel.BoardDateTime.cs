/*
 * Holds the bindable board date and time strings and reads the board clock back. ReadDateTime
 * sends a ReadGSMTest for GSM_Get_Date_Time. Its completion formats the value through
 * ConvertDatetime, restarts DataDownloadTimer when DataTabEnabled is false and re-enables the
 * clock button, either on success or after the last of two retries.
 */
using UniversalConnect;
using System;
using UniversalConnect.StdCommands;

namespace CyvaLio.ViewModels
{
    public partial class UserControlGSMViewModel : ObservableObject
    {
        #region Tab GSM Date Time

        
        public string Loc_GsmDate
        {
            get { return _loc_GsmDate; }
            set
            {
                if (value != _loc_GsmDate)
                {
                    _loc_GsmDate = value;
                    OnPropertyChanged("Loc_GsmDate");
                }
            }
        }
        public string Loc_GsmTime
        {
            get { return _loc_GsmTime; }
            set
            {
                if (value != _loc_GsmTime)
                {
                    _loc_GsmTime = value;
                    OnPropertyChanged("Loc_GsmTime");
                }
            }
        }
        public string Loc_GsmDateTime
        {
            get { return _loc_GsmDateTime; }
            set
            {
                if (value != _loc_GsmDateTime)
                {
                    _loc_GsmDateTime = value;
                    OnPropertyChanged("Loc_GsmDateTime");
                }
            }
        }
        public DateTime TargetDateTime
        {
            get { return _targetDateTime; }
            set
            {
                if (value != _targetDateTime)
                {
                    _targetDateTime = value;
                    OnPropertyChanged("TargetDateTime");
                }
            }
        }
        private void ReadDateTime()
        {
            GSMComMessage = "Reading Date Time...";
            // The retry counter is reset so each read gets one send plus up to two resends.
            ReadGSMDateTimeRetry = 0;
            // A fresh command is built per read, so Completed subscriptions don't pile up on one
            // object.
            ReadGSMDateTime = new ReadGSMTest(Connection.portHandler)
            {
                Variable = DeviceMeasures.GSM_Get_Date_Time
            };            
            ReadGSMDateTime.Completed += ReadDateTime_Completed;
            ReadGSMDateTime.send();
        }
        private void ReadDateTime_Completed(object sender, CommandCompletedEventArgs e)
        {
            if (e.Error == null && ((CommandResult)e.Result).Outcome == CommandResultOutcomes.CommandSuccess)
            {
                // The raw value is parsed here; a bad value makes the display show dashes instead
                // of failing.
                Loc_GsmDateTime = ConvertDatetime(DeviceMeasures.GSM_Get_Date_Time.Value);
                // Restarted only while DataTabEnabled is false, the same rule the other GSM reads
                // follow.
                if (!DataTabEnabled)
                    DataDownloadTimer.Start();
                UpdateClockEnabled = true;
            }
            else
            {
                // Post-increment: counters 0 and 1 resend and 2 gives up, restoring the timer and
                // clock button as success does.
                if (ReadGSMDateTimeRetry++ >= 2)
                {
                    if (!DataTabEnabled)
                        DataDownloadTimer.Start();
                    UserInterface.ShowSystemMSG("Error Reading GSM Date Time");
                    UpdateClockEnabled = true;
                }
                else
                {
                    ReadGSMDateTime.send();
                }
            }
        }
        #endregion
    }
}
