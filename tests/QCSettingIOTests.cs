/*
 * Tests QCSettingIO on XML files in a new temporary folder: querying loaded setting sets by date
 * and array type, replacing the set of the same array type when saving, and upgrading an older
 * OncoScan user file into a setting set. Reads after a save use a new instance, so they check the
 * file and not the saving instance's memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Zensaro.Common.Data.Configurations.Tests
{
    public class QCSettingIOTests
    {
        private readonly string folder = TestFiles.NewFolder();

        private QCSettingIO Load(string file)
        {
            return new QCSettingIO { ConfigurationFile = file };
        }

        private static QcSetting Set(string arrayType, int day, params KeyValuePair<string, string>[] settings)
        {
            // Day d becomes January d, 2026, so a higher day means a newer set.
            return new QcSetting(settings) { ArrayType = arrayType, LastUsedDateTime = new DateTime(2026, 1, day) };
        }

        [Fact]
        public void LoadedSetsAreQueriedByDateAndArrayType()
        {
            string file = Path.Combine(folder, "qc.xml");
            // The sets are written out of date order (A January, B March, A February) to show that
            // results are sorted by date and not by file order.
            File.WriteAllText(file,
                "<QCSettings version=\"1.1\">" +
                "<SettingSet lastUsedDateTime=\"2026-01-01T00:00:00\" arrayType=\"A\"><Setting key=\"k\" value=\"jan\" /></SettingSet>" +
                "<SettingSet lastUsedDateTime=\"2026-03-01T00:00:00\" arrayType=\"B\"><Setting key=\"k\" value=\"mar\" /></SettingSet>" +
                "<SettingSet lastUsedDateTime=\"2026-02-01T00:00:00\" arrayType=\"A\"><Setting key=\"k\" value=\"feb\" /></SettingSet>" +
                "</QCSettings>");
            var qc = Load(file);

            // March (array B) is the newest set overall, and February is the newest set for A.
            Assert.Equal("mar", qc.GetLatestQCSettingData().Settings[0].Value);
            Assert.Equal("feb", qc.GetLatestQCSettingData("A").Settings[0].Value);
            Assert.Equal(new[] { "feb", "jan" }, qc.GetDateOrderedQCSettings("A").Select(s => s.Settings[0].Value));
            // Every list is newest first, even though the file order is jan, mar, feb.
            Assert.Equal(new[] { "mar", "feb", "jan" }, qc.GetQCSettingData().Select(s => s.Settings[0].Value));
            // An unknown array type gives an empty list, while a missing file makes both queries
            // return null.
            Assert.Empty(qc.GetQCSettingData("C"));

            var none = Load(Path.Combine(folder, "missing.xml"));
            Assert.Null(none.GetQCSettingData());
            Assert.Null(none.GetLatestQCSettingData());
        }

        [Fact]
        public void SetParametersReplacesSetOfSameArrayTypeAndWritesFile()
        {
            string file = Path.Combine(folder, "qc.xml");
            var qc = Load(file);
            qc.SetParameters(Set("A", 1, new KeyValuePair<string, string>("k", "old")));
            qc.SetParameters(Set("B", 2));
            // The second A set replaces the first rather than being added, so only one A set
            // remains.
            qc.SetParameters(Set("A", 3, new KeyValuePair<string, string>("k", null), new KeyValuePair<string, string>("j", "new")));
            Assert.Single(qc.GetQCSettingData("A"));

            var read = Load(file);
            // The file lists A (January 3) before B (January 2), which is newest first.
            Assert.Equal(new[] { "A", "B" }, read.GetQCSettingData().Select(s => s.ArrayType));
            var a = read.GetLatestQCSettingData("A");
            Assert.Equal(new DateTime(2026, 1, 3), a.LastUsedDateTime);
            // A null value and the key order survive the round trip, and the old k="old" entry is
            // gone.
            Assert.Equal(new[] { new KeyValuePair<string, string>("k", null), new KeyValuePair<string, string>("j", "new") }, a.Settings);
        }

        [Fact]
        public void UpgradeSavesMetricFileFoundInLibraryThenBesideSettingsAndDeletesOldFile()
        {
            string library = TestFiles.NewFolder("lib");
            string settings = Path.Combine(folder, "qc.xml");
            string oldFile = Path.Combine(folder, "OncoScan.qcConfig.user");

            Func<string> upgrade = () =>
            {
                // The old file is written again on each call because every upgrade deletes it.
                File.WriteAllText(oldFile, "<Settings><LastUsedQCMetricFile File=\"metrics\" /></Settings>");
                new QCSettingIO().UpgradeOncoScanQCSettingsFile(settings, library);
                Assert.False(File.Exists(oldFile));
                var set = Load(settings).GetLatestQCSettingData("OncoScan");
                return set == null ? null : Assert.Single(set.Settings, s => s.Key == "QCConfigurationFile").Value;
            };

            // With no metrics.ocqcConfig found anywhere, no settings file is written and null is
            // returned, yet the old file is still deleted.
            Assert.Null(upgrade());
            Assert.False(File.Exists(settings));

            File.WriteAllText(Path.Combine(folder, "metrics.ocqcConfig"), "");
            // The metrics name gets the .ocqcConfig extension and is found beside the settings
            // file.
            Assert.Equal(Path.Combine(folder, "metrics.ocqcConfig"), upgrade());

            File.WriteAllText(Path.Combine(library, "metrics.ocqcConfig"), "");
            // When the file exists in both places, the library copy is chosen.
            Assert.Equal(Path.Combine(library, "metrics.ocqcConfig"), upgrade());
        }
    }
}
