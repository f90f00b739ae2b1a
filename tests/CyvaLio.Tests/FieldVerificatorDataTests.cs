/*
 * Exercises the field verificator's persistence in a fresh temp folder per test instance: the
 * report SQLite database through DataAccess, encrypted report files through FileCrypt, and the
 * settings XML loaded by SettingsFile into ParametriVerificator. Each test creates its files under
 * dir, and Dispose deletes that folder recursively, so nothing outlives the instance. The crypto
 * test must run InitCryptoKey before encrypting, and it redirects XDG_DATA_HOME into dir only for
 * that call so the key file lands in the temp folder.
 */
using System.Xml.Serialization;
using CyvaLio.Utility;
using FieldVerificator;
using Xunit;

namespace CyvaLio.Tests;

/// <summary>
/// What the field verificator's report and settings jobs rest on: the report database, the encrypted
/// .vdb/.vrp files and VerificatorSettings.xml.
/// </summary>
public sealed class FieldVerificatorDataTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own folder with the "fv-"
    /// prefix.
    /// </summary>
    readonly string dir = Directory.CreateTempSubdirectory("fv-").FullName;

    public void Dispose() => Directory.Delete(dir, true);

    [Fact]
    public void ReportsAreSavedListedAndDeleted()
    {
        string db = Path.Combine(dir, "FieldVerificator_Database.sqlite");
        // Must run before the first AddReport. The second call on the existing file must keep the
        // rows, because the list read afterwards holds both.
        DataAccess.InitializeDatabase(db);
        // AddReport returns the new row's ID, which is used below to check the order and to delete
        // the row. A null Note is stored and comes back as an empty string.
        int saved = DataAccess.AddReport(db, new ReportLine { OperatoreTest = "Ann", Company = "ACME", CoilResistance = "150.0 Ohm PASS", Zero_read = 0.25, Note = null });
        // An external report gets a new ID from the database, whatever its file said.
        int external = DataAccess.AddReport(db, new ReportLine { ID = 7, Matricola_Convertitore = "C-1" });
        DataAccess.InitializeDatabase(db);

        // Rows come back in insert order, with the saved report first and the external one second.
        List<ReportLine> list = DataAccess.GetReportList(db);
        Assert.Equal(new[] { saved, external }, list.Select(r => r.ID));
        // All five fields round-trip, including the double 0.25; the null Note reads back as "".
        Assert.Equal(("Ann", "ACME", "150.0 Ohm PASS", 0.25, ""), (list[0].OperatoreTest, list[0].Company, list[0].CoilResistance, list[0].Zero_read, list[0].Note));
        Assert.Equal("C-1", list[1].Matricola_Convertitore);

        // Deleting by the returned ID leaves only the external row, and the test list is still
        // expected to be empty.
        DataAccess.DeleteData(db, saved);
        Assert.Equal(new[] { external }, DataAccess.GetReportList(db).Select(r => r.ID));
        Assert.Empty(DataAccess.GetTestList(db));
    }

    [Fact]
    public void ReportFilesAreEncryptedAndOpenedBack()
    {
        // LocalApplicationData is $XDG_DATA_HOME on Linux, used only when the folder exists.
        string was = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        // The variable is set before the try, and the finally puts back the earlier value even if
        // InitCryptoKey throws; a null earlier value removes the variable.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(dir, "appdata")).FullName);
        try
        {
            FileCrypt.Instance.InitCryptoKey();
            // The search is recursive because FileCrypt chooses the subfolder the key file goes
            // into.
            Assert.NotEmpty(Directory.GetFiles(Path.Combine(dir, "appdata"), "*.key", SearchOption.AllDirectories));
        }
        finally { Environment.SetEnvironmentVariable("XDG_DATA_HOME", was); }

        string plain = Path.Combine(dir, "DataBase.tmp"), vdb = Path.Combine(dir, "DataBase.vdb");
        // Two lines of 35 numbers separated by semicolons (1..35 and 2..36), each ending in "\n".
        // The plaintext therefore contains "1;2;3", which makes the check on the encrypted file
        // meaningful.
        string lines = string.Join(";", Enumerable.Range(1, 35)) + "\n" + string.Join(";", Enumerable.Range(2, 35)) + "\n";
        File.WriteAllText(plain, lines);
        FileCrypt.Instance.EncryptFile(plain, vdb);
        Assert.DoesNotContain("1;2;3", File.ReadAllText(vdb));

        // DecryptFile returns the path of a decrypted copy, which the test removes once it has
        // been compared.
        string opened = FileCrypt.Instance.DecryptFile(vdb);
        Assert.Equal(lines, File.ReadAllText(opened));
        File.Delete(opened);
        // A plain file (e.g. a .vrp as the box writes it) is read as it is; a damaged one fails.
        Assert.Equal("NO_CRYPTED", FileCrypt.Instance.DecryptFile(plain));
        // Cutting the file to its first 40 bytes damages it, and DecryptFile then returns an empty
        // result instead of a path.
        File.WriteAllBytes(vdb, File.ReadAllBytes(vdb)[..40]);
        Assert.Equal("", FileCrypt.Instance.DecryptFile(vdb));
    }

    [Fact]
    public void SettingsAreSavedAndLoadedIntoTheLimits()
    {
        string path = Path.Combine(dir, "VerificatorSettings.xml");
        // Convert.ChangeType sets every public field to 7, whether it is an integer or a float. A
        // field that CopyTo skips keeps its default in p and fails the check below unless that
        // default is also 7.
        var saved = new SettingsFile();
        foreach (var f in typeof(SettingsFile).GetFields())
            f.SetValue(saved, Convert.ChangeType(7, f.FieldType));
        using (var writer = new StreamWriter(path))
            new XmlSerializer(typeof(SettingsFile)).Serialize(writer, saved);

        var p = new ParametriVerificator();
        // Load deserializes the XML, and CopyTo spreads the fields over the four parameter groups.
        SettingsFile.Load(path).CopyTo(p);

        object[] groups = { p.Simul, p.TestSensore, p.Para4_20mA, p.ICoil };
        // The four groups together must have exactly as many fields as SettingsFile.
        Assert.Equal(typeof(SettingsFile).GetFields().Length, groups.Sum(g => g.GetType().GetFields().Length));
        // Every group field, converted to float, must hold the 7 written to the file.
        Assert.All(groups.SelectMany(g => g.GetType().GetFields().Select(f => Convert.ToSingle(f.GetValue(g)))), v => Assert.Equal(7f, v));
    }
}
