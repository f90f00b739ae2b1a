using System.Globalization;

namespace CyvaLio
{
    /// <summary>
    /// GSM settings file (*.gsm, XML): phone book, e-mail book and the four report schedules.
    /// </summary>
    public class GSM_Configuration
    {
        public GSM_Phone Phone1 = new GSM_Phone();
        public GSM_Phone Phone2 = new GSM_Phone();
        public GSM_Phone Phone3 = new GSM_Phone();
        public GSM_Phone Phone4 = new GSM_Phone();
        public GSM_Phone Phone5 = new GSM_Phone();

        public GSM_Email Email1 = new GSM_Email();
        public GSM_Email Email2 = new GSM_Email();
        public GSM_Email Email3 = new GSM_Email();
        public GSM_Email Email4 = new GSM_Email();
        public GSM_Email Email5 = new GSM_Email();

        public GSM_Schedule SMS_Schedule = new GSM_Schedule();
        public GSM_Schedule EMAIL_Schedule = new GSM_Schedule();
        public GSM_Schedule ELOG_Schedule = new GSM_Schedule();
        public GSM_Schedule FTP_Schedule = new GSM_Schedule();
    }

    public class GSM_Phone
    {
        public string Name;
        public string Prefix;
        public string Number;
    }

    public class GSM_Email
    {
        public string Name;
        public string Address;
    }

    /// <summary>
    /// Masks as the board takes them (DeviceSchedulerStruct): DayOfWeek bit 0 = Sunday, DayOfMonth bit
    /// n-1 = day n, Hours bit h = hour h (an hourly interval is the mask of the hours it fires at).
    /// </summary>
    public class GSM_Schedule
    {
        public byte DayOfWeek;
        public uint DayOfMonth;
        public uint Hours;
    }

    /// <summary>
    /// The GSM board keeps its clock as its modem does: "yy/MM/dd,HH:mm:ss±zz", zone in quarter hours.
    /// </summary>
    public static class GsmClock
    {
        public static string Format(DateTime time)
        {
            int quarters = (int)(TimeZoneInfo.Local.GetUtcOffset(time).TotalMinutes / 15);
            return time.ToString("yy/MM/dd,HH:mm:ss", CultureInfo.InvariantCulture) + (quarters < 0 ? "-" : "+") + Math.Abs(quarters).ToString("00");
        }

        public static bool TryParse(string text, out DateTime time)
        {
            time = default;
            return text != null && text.Length >= 17 &&
                   DateTime.TryParseExact(text.Substring(0, 17), "yy/MM/dd,HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time);
        }
    }
}
