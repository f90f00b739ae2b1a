using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace FieldVerificator
{
    /// <summary>
    /// FieldVerificator_Database.sqlite: table Reports holds one ReportLine per row and table Tests
    /// one RisultatiTest.TestStep per row, columns named as their properties. Each call opens and
    /// closes its own connection. The instance holds the lists the page shows.
    /// </summary>
    public class DataAccess
    {
        private static DataAccess _instance = new DataAccess();

        public static DataAccess Instance => _instance;

        public List<ReportLine> ReportList { get; set; } = new List<ReportLine>();
        public ObservableCollection<ReportLine> ReportView { get; } = new ObservableCollection<ReportLine>();
        public List<RisultatiTest.TestStep> TestList { get; set; } = new List<RisultatiTest.TestStep>();
        public ObservableCollection<RisultatiTest.TestStep> TestView { get; } = new ObservableCollection<RisultatiTest.TestStep>();
        public List<RisultatiTest.TestStep> FileTestList { get; set; } = new List<RisultatiTest.TestStep>();
        public ObservableCollection<RisultatiTest.TestStep> FileTestView { get; } = new ObservableCollection<RisultatiTest.TestStep>();

        // Creates the file and its tables when they are missing.
        public static void InitializeDatabase(string _database)
        {
            using (var c = new SqliteConnection("Data Source=" + _database))
            {
                c.Open();
                new SqliteCommand("CREATE TABLE IF NOT EXISTS Reports (ID INTEGER PRIMARY KEY AUTOINCREMENT, Data_Test TEXT, OperatoreTest TEXT," +
                    " Modello_Sensore TEXT, Matricola_Sensore TEXT, Modello_Convertitore TEXT, Matricola_Convertitore TEXT, KA TEXT," +
                    " FondoScala TEXT, Impulsi TEXT, AnalogOut TEXT, Simulation TEXT, Zero_read REAL, Hi_read REAL, LO_read REAL," +
                    " EmptyPype TEXT, EnergyCoil TEXT, ICoil_Read REAL, IO TEXT, TempPCB TEXT, CoilResistance TEXT, IsolationAC TEXT," +
                    " IsolationTC TEXT, IsolationDC TEXT, IsolationEC TEXT, TestType TEXT, Company TEXT, CompanyLocation TEXT," +
                    " Customer TEXT, CustomerLocation TEXT, Note TEXT, SW_Ver_Verificator TEXT, SN_Verificator TEXT," +
                    " DataCalibrazione TEXT, NuovaCalibrazione TEXT)", c).ExecuteNonQuery();
                new SqliteCommand("CREATE TABLE IF NOT EXISTS Tests (ID INTEGER PRIMARY KEY AUTOINCREMENT, Device TEXT, Description TEXT," +
                    " Reference TEXT, Reading TEXT, Result TEXT)", c).ExecuteNonQuery();
            }
        }

        public static List<ReportLine> GetReportList(string _database) => GetList<ReportLine>(_database, "Reports");

        public static List<RisultatiTest.TestStep> GetTestList(string _database) => GetList<RisultatiTest.TestStep>(_database, "Tests");

        // Stores the report as a new row and returns the ID the database gave it.
        public static int AddReport(string _database, ReportLine _report)
        {
            PropertyInfo[] columns = typeof(ReportLine).GetProperties().Where(p => p.Name != "ID").ToArray();
            using (var c = new SqliteConnection("Data Source=" + _database))
            {
                c.Open();
                SqliteCommand cmd = new SqliteCommand("INSERT INTO Reports (" + string.Join(", ", columns.Select(p => p.Name)) +
                    ") VALUES (" + string.Join(", ", columns.Select(p => "@" + p.Name)) + "); SELECT last_insert_rowid();", c);
                foreach (PropertyInfo p in columns)
                    cmd.Parameters.AddWithValue("@" + p.Name, p.GetValue(_report) ?? DBNull.Value);
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        public static void DeleteData(string _database, int _id)
        {
            using (var c = new SqliteConnection("Data Source=" + _database))
            {
                c.Open();
                SqliteCommand cmd = new SqliteCommand("DELETE FROM Reports WHERE ID = @ID", c);
                cmd.Parameters.AddWithValue("@ID", _id);
                cmd.ExecuteNonQuery();
            }
        }

        private static List<T> GetList<T>(string _database, string _table) where T : new()
        {
            List<T> list = new List<T>();
            using (var c = new SqliteConnection("Data Source=" + _database))
            {
                c.Open();
                using (SqliteDataReader reader = new SqliteCommand("SELECT * FROM " + _table + " ORDER BY ID", c).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        T item = new T();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            PropertyInfo p = typeof(T).GetProperty(reader.GetName(i));
                            if (!reader.IsDBNull(i))
                                p.SetValue(item, Convert.ChangeType(reader.GetValue(i), p.PropertyType, CultureInfo.InvariantCulture));
                        }
                        list.Add(item);
                    }
                }
            }
            return list;
        }
    }
}
