using System.Data;

namespace Zensaro.Common.Data.Configurations
{
    /// <summary>
    /// Reads the information and history of a configuration file, and inserts or updates its
    /// parameters with given SQL.
    /// </summary>
    public interface IConfigurationCommomn
    {
        DataTable InformationTableRaw(string key, bool filter = false);

        DataTable InformationTableView(string key, bool filter = false);

        string GetInformationValue(string rowFilter);

        bool FixInvalidDBCharacters(ref string inputString);

        bool FixFowardSlash(ref string inputString);

        bool FixSingleQuote(ref string inputString);

        DataTable GetHistoryRaw();

        DataTable GetHistoryView();

        bool InsertParameter(string key, string sqlInsert);

        bool UpdateParameter(string key, string sqlUpdate);
    }
}
