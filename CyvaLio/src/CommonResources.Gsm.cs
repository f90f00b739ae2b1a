using System.Globalization;

namespace CyvaLio
{
    public partial class CommonResources
    {
        /// <summary>
        /// Time of the converter's clock as last read ("HH:mm:ss"), null while it was never read.
        /// The GSM page compares the board's clock with it.
        /// </summary>
        public string DeviceTime => DeviceDateTime == default(DateTime) ? null : DeviceDateTime.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
    }
}
