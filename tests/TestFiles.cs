using System;
using System.Data.SQLite;
using System.IO;

namespace Zensaro.Common.Data.Configurations.Tests
{
    /// <summary>
    /// Makes each test a folder of its own, and a configuration file in it from the schema.
    /// </summary>
    internal static class TestFiles
    {
        public static string NewFolder(string name = "Cfg")
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "configuration-tests", Guid.NewGuid().ToString("N"), name)).FullName;
        }

        /// <summary>
        /// configuration.db with an editable Double 'gain' first and a read-only Int32 'locked'
        /// after it, two information rows and one history row.
        /// </summary>
        public static string CreateConfiguration(string folder)
        {
            string file = Path.Combine(folder, "configuration.db");
            Execute(file, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ConfigurationSchema.sql")));
            Execute(file, "INSERT INTO parameters VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", "gain", "2.5", "1.0", 4, "true", "Amplifier gain");
            Execute(file, "INSERT INTO parameters VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", "locked", "7", "3", 0, "false", "Fixed count");
            Execute(file, "INSERT INTO information VALUES (@p0, @p1)", "version", "1.2");
            Execute(file, "INSERT INTO information VALUES (@p0, @p1)", "site", "lab");
            Execute(file, "INSERT INTO history VALUES (@p0, @p1)", "created", "2026-01-01");
            return file;
        }

        /// <summary>
        /// Runs sql on file with values bound as @p0, @p1, …; returns the first column of the
        /// first row, if any.
        /// </summary>
        public static object Execute(string file, string sql, params object[] values)
        {
            using (var con = new SQLiteConnection("Data Source=" + file))
            {
                con.Open();
                var command = con.CreateCommand();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                return command.ExecuteScalar();
            }
        }
    }
}
