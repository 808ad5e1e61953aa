// Creates a configuration file from the schema in the given folder, reads and changes it through
// ConfigurationAccess, then saves a QC setting set with QCSettingIO and reads it back.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using Zensaro.Common.Data.Configurations;

// Exactly one argument, the output folder, is required; with any other count the usage line is
// printed and the exit code is 1.
if (args.Length != 1)
{
    Console.WriteLine("usage: dotnet run --project example -- <folder>");
    return 1;
}
// CreateDirectory also succeeds when the folder already exists, and FullName turns a relative
// argument into an absolute path.
string folder = Directory.CreateDirectory(args[0]).FullName;
string dbFile = Path.Combine(folder, "configuration.db");
// Removing an earlier database makes each run start from an empty file, so the schema script runs
// on no existing tables; File.Delete does not throw when the file is absent.
File.Delete(dbFile);

using (var con = new SQLiteConnection("Data Source=" + dbFile))
{
    con.Open();
    var schema = con.CreateCommand();
    // The schema is read from the program's output folder, so ConfigurationSchema.sql must be
    // copied there; its whole text runs as one command.
    schema.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ConfigurationSchema.sql"));
    schema.ExecuteNonQuery();
    // Each row is name, value, default, type index, editable flag and description; in the tests,
    // index 4 maps to Double and 0 to Int32, and a parameter that is not editable reads as its
    // default, so 'serial' prints SN-0001 rather than X-1.
    foreach (var p in new[] {
        new object[] { "gain", "2.5", "1.0", 4, "true", "Amplifier gain" },
        new object[] { "samples", "100", "10", 0, "true", "Samples per scan" },
        new object[] { "serial", "X-1", "SN-0001", 7, "false", "Instrument serial number" } })
    {
        var insert = con.CreateCommand();
        insert.CommandText = "INSERT INTO parameters (name, value, defaultValue, valueType, editable, description) " +
                             "VALUES (@name, @value, @default, @type, @editable, @description)";
        insert.Parameters.AddWithValue("@name", p[0]);
        insert.Parameters.AddWithValue("@value", p[1]);
        insert.Parameters.AddWithValue("@default", p[2]);
        insert.Parameters.AddWithValue("@type", p[3]);
        insert.Parameters.AddWithValue("@editable", p[4]);
        insert.Parameters.AddWithValue("@description", p[5]);
        insert.ExecuteNonQuery();
    }
}

// The instance is opened only after every row is inserted and the connection is closed, because
// later calls for the same path return the cached instance unless a reload is asked for.
var config = ConfigurationAccess.GetConfigurationInstance(dbFile);
Console.WriteLine("gain = " + config.GetValue("gain"));
Console.WriteLine("serial (read-only, its default) = " + config.GetValue("serial"));
int samples = 0;
// The ref overload converts the stored text to the parameter's type, so 'samples' (type 0) turns
// "100" into 100.
config.GetValue("samples", ref samples);
Console.WriteLine("samples as Int32 = " + samples);

// 'samples' is editable, so this call does not throw; a non-editable parameter would.
config.SetValue("samples", 250);
Console.WriteLine("samples after SetValue = " + config.GetValue("samples"));

// SetValue updates the cached raw table only, so the view is read from a reloaded instance.
Console.WriteLine("Parameter view, read again from the file:");
foreach (DataRow row in ConfigurationAccess.GetConfigurationInstance(dbFile, true).GetValuesView().Rows)
{
    Console.WriteLine("  " + string.Join(" | ", row.ItemArray));
}

string qcFile = Path.Combine(folder, "qcsettings.xml");
using (var qc = new QCSettingIO { ConfigurationFile = qcFile })
{
    qc.SetParameters(new QcSetting(new[] { new KeyValuePair<string, string>("threshold", "0.8") })
    {
        ArrayType = "ArrayA",
        LastUsedDateTime = DateTime.Now
    });
}
// A second instance reads the file back, which shows that the set reached the disk and not only
// the first instance's memory.
using (var qc = new QCSettingIO { ConfigurationFile = qcFile })
{
    // With no array type given, the newest set of any type is returned; here only one set exists.
    var latest = qc.GetLatestQCSettingData();
    Console.WriteLine("QC settings read back from " + qcFile + ": " + latest.ArrayType + ", " + latest.LastUsedDateTime);
    foreach (var setting in latest.Settings)
    {
        Console.WriteLine("  " + setting.Key + " = " + setting.Value);
    }
}
return 0;
