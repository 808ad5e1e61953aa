/*
 * Loads groups of QC settings from an XML file, answers queries about them, and writes the whole
 * collection back when one group changes. Setting ConfigurationFile reads the file into an
 * in-memory list of QcSetting groups, each holding an array type, a last-used time and key/value
 * pairs. The getters filter that list by array type or pick the newest group, and SetParameters
 * replaces a group and rewrites the file at the stored path. UpgradeOncoScanQCSettingsFile moves
 * the last-used entry from an older OncoScan user file into this format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Zensaro.Common.Data.Configurations
{
    public class QCSettingIO : IQCSettingIO
    {
        protected string _qcSettingsFile = string.Empty;
        /// <summary>
        /// Stays null until a file with a QCSettings root loads or SetParameters creates it, and
        /// every getter treats null as nothing loaded.
        /// </summary>
        private IList<QcSetting> _qcSettings = null;

        #region IQCSettingIO Members

        private void InitializeQCSettings(string qcSettingFile)
        {
            // A missing file leaves the current list and path state unchanged.
            if (File.Exists(qcSettingFile))
            {
                XDocument doc;
                // A null XmlResolver stops the reader from resolving external resources named in
                // the file.
                using (var reader = System.Xml.XmlReader.Create(qcSettingFile, new System.Xml.XmlReaderSettings { XmlResolver = null }))
                {
                    doc = XDocument.Load(reader);
                }
                var root = doc.Element("QCSettings");
                if (root != null)
                {
                    // The previous list is replaced only when the root element is found, so a file
                    // without a QCSettings root keeps the old groups.
                    _qcSettings = new List<QcSetting>();
                    var xelements = root.Elements("SettingSet");
                    foreach (XElement item in xelements)
                    {
                        var itemSettings = new QcSetting();
                        var arrayTypeAttr = item.Attribute("arrayType");
                        // A SettingSet without an arrayType attribute is skipped entirely,
                        // including its settings and date.
                        if (arrayTypeAttr != null)
                        {
                            itemSettings.ArrayType = arrayTypeAttr.Value;

                            var lastUsedAttr = item.Attribute("lastUsedDateTime");
                            if (lastUsedAttr != null)
                            {
                                // The time is parsed with the invariant culture to match how it is
                                // written. A malformed value throws out of the ConfigurationFile
                                // setter before the path is stored. A missing attribute leaves the
                                // default DateTime.
                                itemSettings.LastUsedDateTime = DateTime.Parse(lastUsedAttr.Value, CultureInfo.InvariantCulture);
                            }
                            // Descendants also picks up nested Setting elements. Entries without a
                            // key are dropped, and a missing value attribute becomes a null value.
                            var settings = item.Descendants("Setting");
                            itemSettings.Settings = (from x in settings
                                                     let key = x.Attribute("key")
                                                     let value = x.Attribute("value")
                                                     where key != null
                                                     select new KeyValuePair<string, string>(key.Value, value != null ? value.Value : null)
                                                    ).ToList();
                            _qcSettings.Add(itemSettings);
                        }
                    }
                }
            }
        }

        private string FormatProblemDetectedMsg(string msg)
        {
            return string.Format(ConstResource.ProblemDetected + " " + msg);
        }

        /// <summary>
        /// Prepare XmlData
        /// </summary>
        /// <returns></returns>
        private bool SaveUserSettingsToXml(IList<QcSetting> qcSettings)
        {
            try
            {
                var root = new XElement("QCSettings", new XAttribute("version", "1.1"));
                var document = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root);

                // Groups are written newest first, so the file order does not depend on list
                // order.
                foreach (var itemSettings in qcSettings.OrderByDescending(q => q.LastUsedDateTime))
                {
                    var node = new XElement("SettingSet", new XAttribute("lastUsedDateTime", itemSettings.LastUsedDateTime),
                                                          new XAttribute("arrayType", itemSettings.ArrayType));
                    foreach(var item in itemSettings.Settings)
                    {
                        // XElement ignores null content, so a null value omits the attribute, and
                        // the loader reads that back as null.
                        node.Add(new XElement("Setting", item.Value != null ? new XAttribute("value", item.Value) : null,
                                                        new XAttribute("key",item.Key)));
                    }
                    root.Add(node);
                }
                document.Save(this._qcSettingsFile);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region Public members

        public QcSetting GetLatestQCSettingData()
        {
            QcSetting nearestSettings = null;
            try
            {
                if (_qcSettings != null)
                {
                    var latest = DateTime.MinValue;
                    foreach (var collection in _qcSettings)
                    {
                        // Strict comparison means the first of several equal times wins, and a
                        // group whose time equals DateTime.MinValue is never chosen. For groups
                        // stamped T1 < T3 > T2 in list order, latest moves to T1, then T3, and T2
                        // is skipped.
                        if (latest < collection.LastUsedDateTime)
                        {
                            latest = collection.LastUsedDateTime;
                            nearestSettings = collection;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Callers receive a plain Exception whose message is the problem-detected prefix
                // followed by the original message.
                throw new Exception(FormatProblemDetectedMsg(ex.Message));
            }
            return nearestSettings;
        }

        public QcSetting GetLatestQCSettingData(string arraytype)
        {
            QcSetting nearestSettings = null;
            try
            {
                if (_qcSettings != null)
                {
                    // Array types are matched with ordinal, case-sensitive string equality.
                    var collections = _qcSettings.Where(set => set.ArrayType == arraytype).ToList();
                    var latest = DateTime.MinValue;
                    foreach (var collection in collections)
                    {
                        if (latest < collection.LastUsedDateTime)
                        {
                            latest = collection.LastUsedDateTime;
                            nearestSettings = collection;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(FormatProblemDetectedMsg(ex.Message));
            }
            return nearestSettings;
        }

        public List<QcSetting> GetDateOrderedQCSettings(string arraytype)
        {
            List<QcSetting> qcSettings = null;
            try
            {
                qcSettings = GetQCSettingData(arraytype);
                // Null means nothing is loaded, and an empty match list is returned as is without
                // sorting.
                if (qcSettings == null || 0 == qcSettings.Count)
                {
                    return qcSettings;
                }
                return qcSettings.OrderByDescending(o => o.LastUsedDateTime).ToList();
            }
            catch (Exception ex)
            {
                throw new Exception(FormatProblemDetectedMsg(ex.Message));
            }
        }

        public List<QcSetting> GetQCSettingData()
        {
            List<QcSetting> qcSettings = null;
            try
            {
                if (_qcSettings != null)
                {
                    // The result is a new list sorted newest first, so reordering or editing it
                    // does not change the stored list, though the QcSetting objects are shared.
                    qcSettings = _qcSettings.OrderByDescending(o => o.LastUsedDateTime).ToList();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(FormatProblemDetectedMsg(ex.Message));
            }
            return qcSettings;
        }

        public List<QcSetting> GetQCSettingData(string arraytype)
        {
            List<QcSetting> qcSettings = null;
            try
            {
                if (_qcSettings != null)
                {
                    // The matches keep the stored list's order and are not sorted by date.
                    qcSettings = _qcSettings.Where(set => set.ArrayType == arraytype).ToList();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(FormatProblemDetectedMsg(ex.Message));
            }
            return qcSettings;
        }

        /// <summary>
        /// Only the first set with the same array type is replaced. The new set goes to the end of
        /// the list, and the whole list is then written to disk. A failed save throws, with the
        /// settings file named.
        /// </summary>
        public void SetParameters(QcSetting qcSetting)
        {
            if (_qcSettings != null)
            {
                var qcSet = _qcSettings.Where(collection => collection.ArrayType == qcSetting.ArrayType).FirstOrDefault();
                if (qcSet != null)
                {
                    // Appending after removal is harmless for the file because saving sorts by
                    // date.
                    _qcSettings.Remove(qcSet);
                    _qcSettings.Add(qcSetting);
                }
                else
                {
                    _qcSettings.Add(qcSetting);
                }
            }
            else
            {
                // With nothing loaded, the file is written with only this group.
                _qcSettings = new List<QcSetting> { qcSetting };
            }
            if (!SaveUserSettingsToXml(_qcSettings))
            {
                throw new Exception(string.Format(ConstResource.SaveUserSettingsError, _qcSettingsFile));
            }
        }

        #endregion

        #region IConfigurationCommomn

        public string ConfigurationFile
        {
            get { return _qcSettingsFile; }
            set {
                // The file is loaded before the path is stored, so a load that throws leaves the
                // old path in place.
                InitializeQCSettings(value);
                _qcSettingsFile = value; 
            }
        }

        public bool IsConfigurationLoaded(string file)
        {
            // This uses exact ordinal string comparison, so differently spelled paths to the same
            // file do not match.
            return ConfigurationFile == file;
        }

        public bool IsConfigurationAvailable()
        {
            return !String.IsNullOrEmpty(ConfigurationFile);
        }

        #endregion

        public void Dispose()
        {
            // The path is reset only when a list was present, so a file that never loaded keeps
            // its path.
            if (_qcSettings != null)
            {
                _qcSettings = null;
                _qcSettingsFile = String.Empty;
            }
        }

        public void UpgradeOncoScanQCSettingsFile(string qcSettingsPath, string libPath)
        {
            var dirPath = Path.GetDirectoryName(qcSettingsPath);
            // The older OncoScan user file is expected in the same folder as the new settings
            // file.
            var oldQCFile = Path.Combine(dirPath,"OncoScan.qcConfig.user");

            if (File.Exists(oldQCFile))
            {
                string qcFile = String.Empty;
                bool isUserQCFile = false;
                // The old file is deleted even when no QC file name can be read from it.
                GetLastUsedQCFile(oldQCFile, ref qcFile);

                if (!String.IsNullOrEmpty(qcFile))
                {
                    // For example, a stored name "Default" is searched for as
                    // "Default.ocqcConfig", first under libPath and then beside the settings file.
                    qcFile = qcFile + ".ocqcConfig";

                    // First look in libPath for the user QC file
                    oldQCFile = Path.Combine(libPath, qcFile);
                    isUserQCFile = File.Exists(oldQCFile);

                    // Second look is to look in the AppData local folder
                    // for the user QC metric file
                    if (!isUserQCFile)
                    {
                        oldQCFile = Path.Combine(dirPath, qcFile);
                        isUserQCFile = File.Exists(oldQCFile);
                    }

                    // If the user QC file does not exist, then exit
                    if (!isUserQCFile)
                    {
                        return;
                    }

                    // A separate instance loads qcSettingsPath, so this instance's list and path
                    // are not touched.
                    using (var setting = new QCSettingIO())
                    {
                        
                            setting.ConfigurationFile = qcSettingsPath;
                            List<KeyValuePair<string, string>> userParms = new List<KeyValuePair<string, string>>();
                            userParms.Add(new KeyValuePair<string, string>("QCConfigurationFile", oldQCFile));
                            // The group records only the full path of the QC file that was found,
                            // stamped with the current UTC time so it becomes the newest OncoScan
                            // group.
                            var settingParms = new QcSetting()
                            {
                                ArrayType = "OncoScan",
                                LastUsedDateTime = DateTime.UtcNow,
                                Settings = userParms
                            };
                            setting.SetParameters(settingParms);
                    }

                }
            }
        }

        private void GetLastUsedQCFile(string oldQCFile, ref string qcFile)
        {
            // Cleared first so that a failed read reports an empty name.
            qcFile = string.Empty;
            try
            {
                var xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(oldQCFile);

                var xmlNodeList = xmlDoc.GetElementsByTagName("LastUsedQCMetricFile");
                if (xmlNodeList != null)
                {
                    foreach (System.Xml.XmlNode xmlNode in xmlNodeList)
                    {
                        if (xmlNode.Attributes["File"] != null)
                        {
                            // When several elements carry a File attribute, the last one wins.
                            qcFile = xmlNode.Attributes["File"].Value;
                        }
                    }
                }
            }
            catch { }

            // Deletion runs whatever the outcome of the read, and its errors are ignored.
            try
            {
                File.Delete(oldQCFile);
            }
            catch { }

        }
    }



}
