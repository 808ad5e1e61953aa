/*
 * Declares access to parameters by key: a value as text or converted into a typed variable, raw or
 * view tables of every parameter or of those matching a name or filter, and each parameter's
 * editable flag, type name and new value.
 */
using System.Data;

namespace Zensaro.Common.Data.Configurations
{
    /// <summary>
    /// Reads and changes the parameters of a configuration file.
    /// </summary>
    public interface IConfigurationAccess
    {
        void GetValue<T>(string key, ref T value);

        string GetValue(string key);

        DataTable GetValues(string key, bool filter = false);

        DataTable GetValuesView(string key, bool filter = false);

        DataTable GetValues();

        DataTable GetValuesView();

        bool IsEditable(string key);

        void SetValue<T>(string key, T value);

        string GetValueType(string key);
    }
}
