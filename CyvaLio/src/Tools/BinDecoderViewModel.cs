/*
 * Reads a file of fixed-size binary rows and shows the converter and sensor IDs taken from the
 * file name, the row count, and the first and last timestamps. It then writes each row as one
 * semicolon-separated CSV line. Import must run first, because Convert reuses the path and the
 * LogsNumber that Import stored. OpenCsvFileCmd opens the CSV with the shell, but only after a
 * conversion has finished.
 */
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Input;
using UniversalConnect.StdCommands;

namespace CyvaLio.Tools
{
    /// <summary>
    /// Turns a GSM board log file (.bin: GarvavanDataLog rows one after another, named
    /// "converterID_sensorID_..." as the board sends it) into a CSV file.
    /// </summary>
    public class BinDecoderViewModel : ObservableObject
    {
        private ICommand _fileImportCmd, _startConversionCmd, _openCsvFileCmd;
        private string _binFile, _csvFile, _converterId, _sensorId, _from, _to, _message;
        private int _logsNumber;
        private double _progress;

        public CommonResources CommResources => CommonResources.Instance;

        public string ConverterId { get => _converterId; set => Set(ref _converterId, value, nameof(ConverterId)); }
        public string SensorId { get => _sensorId; set => Set(ref _sensorId, value, nameof(SensorId)); }
        public int LogsNumber { get => _logsNumber; set => Set(ref _logsNumber, value, nameof(LogsNumber)); }
        public string From { get => _from; set => Set(ref _from, value, nameof(From)); }
        public string To { get => _to; set => Set(ref _to, value, nameof(To)); }
        public string Message { get => _message; set => Set(ref _message, value, nameof(Message)); }
        public double Progress { get => _progress; set => Set(ref _progress, value, nameof(Progress)); }

        public ICommand FileImportCmd => _fileImportCmd ??= new RelayCommand(param =>
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog
            {
                InitialDirectory = CommResources.DataFolder,
                Filter = "GSM log file (*.bin)|*.bin|All files (*.*)|*.*",
            };
            if (dialog.ShowDialog() == true)
                Import(dialog.FileName);
        });

        public ICommand StartConversionCmd => _startConversionCmd ??= new RelayCommand(async param => await Convert());

        public ICommand OpenCsvFileCmd => _openCsvFileCmd ??= new RelayCommand(param =>
        {
            if (_csvFile != null)
                Process.Start(new ProcessStartInfo(_csvFile) { UseShellExecute = true });
        });

        public void Import(string binFile)
        {
            _binFile = binFile;
            _csvFile = null;
            // The IDs come from the parts before the first and second underscore. For example,
            // "12_7_x.bin" gives converter 12 and sensor 7, and a name with no underscore gives an
            // empty sensor ID.
            string[] name = Path.GetFileNameWithoutExtension(binFile).Split('_');
            ConverterId = name[0];
            SensorId = name.Length > 1 ? name[1] : string.Empty;
            byte[] data = File.ReadAllBytes(binFile);
            // Integer division counts only whole rows, so a file two and a half rows long gives 2
            // and its trailing bytes are never decoded. An empty file gives 0, which leaves From
            // and To empty.
            LogsNumber = data.Length / GarvavanDataLog.Size;
            From = LogsNumber > 0 ? GarvavanDataLog.Decode(data[..GarvavanDataLog.Size]).Timestamp.ToString(CultureInfo.InvariantCulture) : string.Empty;
            // The last whole row starts at (LogsNumber - 1) * Size. The slice runs to the end of
            // the array, so it may also hold the partial-row bytes that follow it.
            To = LogsNumber > 0 ? GarvavanDataLog.Decode(data[((LogsNumber - 1) * GarvavanDataLog.Size)..]).Timestamp.ToString(CultureInfo.InvariantCulture) : string.Empty;
            Progress = 0;
            Message = Path.GetFileName(binFile);
        }

        /// <summary>
        /// Writes the CSV next to the .bin file, one line per row.
        /// </summary>
        public async Task Convert()
        {
            if (_binFile == null)
                return;
            // The file is read again here, but the loop still uses the row count that Import
            // computed.
            byte[] data = File.ReadAllBytes(_binFile);
            // The CSV gets the same name next to the .bin, and StreamWriter replaces any file
            // already there.
            string csvFile = Path.ChangeExtension(_binFile, ".csv");
            using (StreamWriter writer = new StreamWriter(csvFile))
            {
                await writer.WriteLineAsync("Converter ID;" + ConverterId + ";Sensor ID;" + SensorId);
                await writer.WriteLineAsync("Timestamp;Type;Errors;Flow;TotalPositive;TotalNegative;Pressure;Temperature1;Temperature2");
                for (int i = 0; i < LogsNumber; i++)
                {
                    GarvavanDataLog row = GarvavanDataLog.Decode(data[(i * GarvavanDataLog.Size)..]);
                    // Floats go through Text, so they always use a decimal point whatever the
                    // locale.
                    await writer.WriteLineAsync(string.Join(";", row.Timestamp.ToString(CultureInfo.InvariantCulture), row.LogType, row.Errors,
                        Text(row.Flow), Text(row.TotalPositive), Text(row.TotalNegative), Text(row.Pressure), Text(row.Temperature1), Text(row.Temperature2)));
                    // Progress rises in whole-row steps: with 4 rows it reads 25, 50, 75 and then
                    // 100.
                    Progress = 100.0 * (i + 1) / LogsNumber;
                }
            }
            // This is set only after the using block has closed the writer, so the file
            // OpenCsvFileCmd opens is complete. Import clears it again.
            _csvFile = csvFile;
            Message = Path.GetFileName(csvFile);
        }

        private static string Text(float value) => value.ToString(CultureInfo.InvariantCulture);

        private void Set<T>(ref T field, T value, string name)
        {
            // Change events fire only when the value really differs by object.Equals.
            if (!Equals(field, value))
            {
                field = value;
                OnPropertyChanged(name);
            }
        }
    }
}
