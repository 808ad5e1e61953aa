/*
 * Tests ConfigurationAccess against a SQLite file holding an editable Double 'gain' (value 2.5,
 * default 1.0), a read-only Int32 'locked' (value 7, default 3), two information rows and one
 * history row. The tests cover instance caching and reload, reading and converting values,
 * parameter, information and history tables, setting values, guarded insert and update, and quote
 * doubling. TestFiles.Execute reads the file directly to check what reached the disk.
 * ParameterTableHelperTests checks the mapping between type index and type name.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

namespace Zensaro.Common.Data.Configurations.Tests
{
    public class ConfigurationAccessTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so every test gets a new GUID folder and
        /// file; because instances are cached by path, no test sees another test's cached instance.
        /// </summary>
        private readonly string file = TestFiles.CreateConfiguration(TestFiles.NewFolder("Demo"));

        private ConfigurationAccess Open()
        {
            return ConfigurationAccess.GetConfigurationInstance(file);
        }

        private static DataRow Single(DataRowCollection rows)
        {
            // Assert.Single fails unless there is exactly one row, and it returns that row as
            // object.
            return (DataRow)Assert.Single(rows);
        }

        [Fact]
        public void OpenSharesOneInstancePerPathReloadsOnRequestAndFailsOnMissingFile()
        {
            var config = Open();
            Assert.True(config.IsConfigurationLoaded(file));
            // The cache lookup ignores surrounding spaces and letter case, so this padded,
            // upper-case path returns the very same instance.
            Assert.Same(config, ConfigurationAccess.GetConfigurationInstance(" " + file.ToUpper() + " "));

            // The file is changed behind the cache: reloading gives a new instance that reads 4.5,
            // while the old instance keeps its cached 2.5.
            TestFiles.Execute(file, "UPDATE parameters SET value = @p0 WHERE name = 'gain'", "4.5");
            var reloaded = ConfigurationAccess.GetConfigurationInstance(file, true);
            Assert.NotSame(config, reloaded);
            Assert.Equal("4.5", reloaded.GetValue("gain"));
            Assert.Equal("2.5", config.GetValue("gain"));

            string missing = Path.Combine(Path.GetDirectoryName(file), "missing.db");
            // A missing file fails with a plain Exception whose message names the path.
            var error = Assert.Throws<Exception>(() => ConfigurationAccess.GetConfigurationInstance(missing));
            Assert.Contains("Load file of '" + missing + "' failed: Run time file error.", error.Message);
        }

        [Fact]
        public void GetValueReadsEditableValueOrDefaultAndConvertsByType()
        {
            var config = Open();
            // 'gain' is editable and returns its value; 'locked' is not, so it returns its default
            // "3" instead of its stored "7".
            Assert.Equal("2.5", config.GetValue("gain"));
            Assert.Equal("3", config.GetValue("locked"));
            Assert.Equal("Int32", config.GetValueType("locked"));
            int locked = 0;
            config.GetValue("locked", ref locked);
            Assert.Equal(3, locked);
            // An unknown key throws instead of returning null.
            Assert.StartsWith("Failed to locate parameter 'nope'", Assert.Throws<Exception>(() => config.GetValue("nope")).Message);
        }

        [Fact]
        public void GetValuesListsAllByNameAndByFilterExpression()
        {
            var config = Open();
            Assert.Equal(2, config.GetValues().Rows.Count);
            // With filter true the key is matched as a name; with the default false it is a
            // DataTable filter expression over raw columns, such as valueType = 0.
            Assert.Equal("gain", Single(config.GetValues("gain", true).Rows)["name"]);
            Assert.Equal("locked", Single(config.GetValues("valueType = 0").Rows)["name"]);
            Assert.Equal(2, config.GetValuesView().Rows.Count);
            // The view renames columns (Name, Description, Data Type) and shows the type as a
            // name, so 'gain' with index 4 matches 'Double'.
            Assert.Equal("Fixed count", Single(config.GetValuesView("locked", true).Rows)["Description"]);
            Assert.Equal("gain", Single(config.GetValuesView("[Data Type] = 'Double'").Rows)["Name"]);
        }

        [Fact]
        public void SetValueChangesFileAndCacheAndRefusesReadOnlyParameter()
        {
            var config = Open();
            Assert.True(config.IsEditable("gain"));
            Assert.False(config.IsEditable("locked"));

            // SetValue updates both the cached table and the file.
            config.SetValue("gain", "3.5");
            Assert.Equal("3.5", config.GetValue("gain"));
            Assert.Equal("3.5", TestFiles.Execute(file, "SELECT value FROM parameters WHERE name = 'gain'"));

            // The refusal arrives as an Exception that wraps the reason in its InnerException, and
            // the stored value stays 7.
            var error = Assert.Throws<Exception>(() => config.SetValue("locked", 9));
            Assert.Equal("Failed to update parameter 'locked': the parameter is not editable", error.InnerException.Message);
            Assert.Equal("7", TestFiles.Execute(file, "SELECT value FROM parameters WHERE name = 'locked'"));
        }

        [Fact]
        public void InformationIsReadByNameFromRawAndViewTables()
        {
            var config = Open();
            // GetInformationValue takes an information name here, although its parameter is named
            // rowFilter; an unknown name throws.
            Assert.Equal("1.2", config.GetInformationValue("version"));
            Assert.Equal("lab", Single(config.InformationTableRaw("site", true).Rows)["value"]);
            Assert.Equal("1.2", Single(config.InformationTableView("version", true).Rows)["Value"]);
            Assert.StartsWith("Failed to filter the target string nope", Assert.Throws<Exception>(() => config.GetInformationValue("nope")).Message);
        }

        [Fact]
        public void HistoryIsReadFromRawAndViewTables()
        {
            var config = Open();
            Assert.Equal("created", Single(config.GetHistoryRaw().Rows)["name"]);
            Assert.Equal("2026-01-01", Single(config.GetHistoryView().Rows)["Value"]);
        }

        [Fact]
        public void InsertRunsOnlyForNewNameAndUpdateOnlyForExistingName()
        {
            var config = Open();
            const string insert = "INSERT INTO parameters VALUES ('{0}', '1', '1', 0, 'true', '')";
            const string update = "UPDATE parameters SET description = 'changed' WHERE name = '{0}'";
            const string count = "SELECT COUNT(*) FROM parameters WHERE name = @p0 OR description = 'changed'";

            // Insert runs nothing when the key already exists, and update runs nothing when the
            // key is absent; a count of 0 proves that neither SQL ran.
            Assert.False(config.InsertParameter("gain", string.Format(insert, "added")));
            Assert.False(config.UpdateParameter("added", string.Format(update, "gain")));
            Assert.Equal(0L, TestFiles.Execute(file, count, "added"));

            // The count of 2 is the new 'added' row plus 'gain' with its changed description.
            Assert.True(config.InsertParameter("added", string.Format(insert, "added")));
            Assert.True(config.UpdateParameter("gain", string.Format(update, "gain")));
            Assert.Equal(2L, TestFiles.Execute(file, count, "added"));
        }

        [Fact]
        public void FixInvalidDBCharactersDoublesBothQuotes()
        {
            var config = Open();
            string text = "it's \"ok\"";
            // Single quotes and double quotes are both doubled, and true is returned; a null
            // string returns false.
            Assert.True(config.FixInvalidDBCharacters(ref text));
            Assert.Equal("it''s \"\"ok\"\"", text);
            string none = null;
            Assert.False(config.FixInvalidDBCharacters(ref none));
        }
    }

    public class ParameterTableHelperTests
    {
        [Fact]
        public void ValueTypeMapsIndexToNameAndBack()
        {
            Assert.Equal("Double", ParameterTableHelper.ValueType(4));
            Assert.Equal(4, ParameterTableHelper.ValueType("Double"));
            // Indexes outside the supported range throw; the name lookup is case-sensitive, so
            // "int32" gives -1.
            Assert.Equal("The value type is not supported", Assert.Throws<Exception>(() => ParameterTableHelper.ValueType(10)).Message);
            Assert.Equal(-1, ParameterTableHelper.ValueType("int32"));
        }
    }
}
