/*
 * Holds one submitted user setting record: an index, array type, workflow script, analysis type,
 * submit time and a list of key/value settings.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using System.Xml.Serialization;

namespace Zensaro.Common.Data.Configurations
{
    public class UserSetting
    {
        public int Index { get; set; }
        public string ArrayType { get; set; }
        public string WorkflowScript { get;set; }
        public string AnalysisType { get; set; }
        public DateTime SubmitTime { get; set; }

        public IList<KeyValuePair<string, string>> Settings { get;set; }

        public UserSetting()
        {

        }
        /// <summary>
        /// Copies the given pairs into a new list, while the parameterless constructor leaves
        /// Settings null.
        /// </summary>
        public UserSetting(IEnumerable<KeyValuePair<string, string>> settings)
        {
            Settings = new List<KeyValuePair<string,string>>();
            foreach (var setting in settings)
            {
                Settings.Add(setting);
            }
        }
    }
}
