/*
 * Holds an array type, a last-used time and a list of string key/value settings; the list
 * constructor copies entries into a new list, while the parameterless one leaves Settings null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Zensaro.Common.Data.Configurations
{
    public class QcSetting
    {
        public string ArrayType { get; set; }

        public DateTime LastUsedDateTime { get; set; }

        public IList<KeyValuePair<string,string>> Settings { get; set; }

        public QcSetting()
        {
        }

        public QcSetting(IEnumerable<KeyValuePair<string,string>> settings)
        {
            Settings = new List<KeyValuePair<string,string>>();
            foreach (var s in settings)
            {
                Settings.Add(s); 
            }

        }

    }
}
