/*
 * Loads a SQLite configuration database into an in-memory DataSet and answers lookups from it,
 * with one shared instance per file path. GetConfigurationInstance creates the instance. Its
 * constructor sets ConfigurationFile, which runs LoadFile to fill six tables using the
 * DataTableQueries and DataTableNames arrays, both indexed by DataTableNamesEnum. Reads set a
 * RowFilter on a table's DefaultView and then copy or read the matching rows, so these views are
 * state shared between calls; several methods reset the filter afterwards. SetValue,
 * InsertParameter and UpdateParameter each open a fresh connection to write to the file; SetValue
 * also patches the cached row, while the other two leave the DataSet as loaded.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Management.Instrumentation;

namespace Zensaro.Common.Data.Configurations
{
    /// <summary>
    /// Constructor made protected so class can only be accessed through GetConfigurationInstance member.
    /// </summary>
    public class ConfigurationAccess : IConfigurationSupport, IConfigurationAccess, IConfigurationCommomn
    {
        #region constructors

        /// <summary>
        /// Leaves configurationFile empty and the DataSet without tables, so
        /// IsConfigurationAvailable returns false until ConfigurationFile is set.
        /// </summary>
        protected ConfigurationAccess()
        {
        }

        /// <summary>
        /// Constructor for setting target file and base column name for retreiving data from
        /// </summary>
        protected ConfigurationAccess(string file)
        {
            // Goes through the property setter, so the file is loaded before the instance exists,
            // and a missing file or failed load throws out of the constructor.
            ConfigurationFile = file;
        }
        #endregion

        /// <summary>
        /// Each value is an index into both DataTableQueries and DataTableNames, so all three must
        /// keep the same order; ParameterRaw = 0 picks the parameters join query and the
        /// PARAMETERSTABLERAW name.
        /// </summary>
        internal enum DataTableNamesEnum
        {
            ParameterRaw = 0,
            InformationRaw = 1,
            HistoryRaw = 2,
            ParameterView = 3,
            InformationView = 4,
            HistoryView = 5
        }

        #region member fields

        /// <summary>
        /// Shared by all instances and held only while GetConfigurationInstance checks and fills
        /// the cache.
        /// </summary>
        private static object _lock = new object();
        /// <summary>
        /// Maps the trimmed, lower-cased path to its instance; entries are replaced on reload and
        /// never removed in this class.
        /// </summary>
        private static Hashtable _fileToConfigInstance = new Hashtable();
        /// <summary>
        /// Stays empty until a load succeeds, because the setter assigns it only after LoadFile
        /// returns.
        /// </summary>
        protected string configurationFile = string.Empty;
        /// <summary>
        /// LoadFile clears this set and refills it table by table, so a load that fails partway
        /// leaves only the tables added before the failure.
        /// </summary>
        protected DataSet dataSet = new DataSet(@"configuration");

        /// <summary>
        /// constants to use for getting the database raw tables
        /// </summary>
        protected readonly string ConnectionTemplate =
            "Data Source={0};Version=3;FailIfMissing=True;Pooling=False;Journal Mode=Off;";

        /// <summary>
        /// Indexed by DataTableNamesEnum; the first query joins parameters to valueTypes, and
        /// lookups on the resulting table read the name, value, defaultValue, editable and type
        /// columns.
        /// </summary>
        protected readonly string[] DataTableQueries =
            {
                "SELECT * FROM parameters p JOIN valueTypes v ON p.valuetype=v.id",
                "SELECT * FROM information",
                "SELECT * FROM history",
                "SELECT * FROM parametersView",
                "SELECT * FROM informationView",
                "SELECT * FROM historyView"
            };

        /// <summary>
        /// Names given to each DataTable as it is added, and the keys every lookup uses to find it
        /// in dataSet.Tables.
        /// </summary>
        protected readonly string[] DataTableNames =
            {
                @"PARAMETERSTABLERAW",
                @"INFORMATIONTABLERAW",
                @"HISTORYTABLERAW",
                @"PARAMETERTABLEVIEW",
                @"INFORMATIONTABLEVIEW",
                @"HISTORYTABLEVIEW"
            };

        /// <summary>
        /// Equality row-filter template: column name, then a quoted string literal, for example
        /// name ='port'.
        /// </summary>
        protected string format = @"{0} ='{1}'";
        #endregion

        #region IConfigurationSupport Members

        /// <summary>
        /// Get configuration instance using shared singleton access
        /// </summary>
        /// <param name="file">The configuration file path.</param>
        public static ConfigurationAccess GetConfigurationInstance(string file, bool reload = false)
        {
            // Keys are trimmed and lower-cased, so " A.db" and "a.db" share one instance; the
            // instance opens and keeps the trimmed path as the caller gave it.
            file = file.Trim();
            string key = file.ToLower();
            lock (_lock)
            {
                // A reload builds a fresh instance and replaces the cached one; callers still
                // holding the old reference keep its old DataSet.
                if (reload || !_fileToConfigInstance.ContainsKey(key))
                {
                    try
                    {
                        // The constructor loads the file, so if it throws, nothing is stored under
                        // the key and an existing entry stays in place.
                        _fileToConfigInstance[key] = new ConfigurationAccess(file);
                    }
                    catch (Exception e)
                    {
                        // Only the cause's message is carried into the new exception's text.
                        throw new Exception(string.Format(ConstResource.FileLoadErr, file, e.Message));
                    }
                }
                return (ConfigurationAccess)_fileToConfigInstance[key];
            }
        }


        /// <summary>
        /// Get property the configuration file path
        /// </summary>
        public string ConfigurationFile
        {
            get
            {
                return configurationFile;
            }

            set
            {
                // An empty path drops the loaded tables and returns without touching
                // configurationFile; a null path is not treated as empty, so LoadFile clears the
                // tables and then throws because File.Exists(null) is false.
                if (value == string.Empty)
                {
                    dataSet.Tables.Clear();
                    return;
                }
                LoadFile(value);
                // Assigned only after LoadFile succeeds, so a failed load keeps the previous path
                // even though the DataSet was already cleared.
                configurationFile = value;
            }
        }

        /// <summary>
        /// configurationFile is never null (it starts empty and only receives paths that loaded),
        /// so a null argument returns false.
        /// </summary>
        public bool IsConfigurationLoaded(string file)
        {
            // Compares the trimmed path with the stored one, which GetConfigurationInstance stored
            // trimmed, with its case as the caller gave it.
            return ConfigurationFile == (file == null ? null : file.Trim());
        }

        /// <summary>
        /// Get flag to see if the configuration file loaded already
        /// </summary>
        public bool IsConfigurationAvailable()
        {
            // True once a load has stored a path.
            return !string.IsNullOrEmpty(ConfigurationFile);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Builds a row filter matching the name column against the given value as a string literal.
        /// </summary>
        private string NameRowFilter(string name)
        {
            // Doubling each single quote keeps the value inside the literal: it's becomes name
            // ='it''s'. A null name formats as name =''.
            return string.Format(format, ParameterTableHelper.NameColNameParamRaw,
                name == null ? null : name.Replace("'", "''"));
        }

        /// <summary>
        /// Method for format and handle the filter
        /// </summary>
        /// <param name="key">The name of the parameter to look up.</param>
        private string GetDataValue(string key)
        {
            try
            {
                // The raw table's DefaultView is shared, so this filter must be cleared again
                // before returning.
                dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.ParameterRaw]].DefaultView.RowFilter =
                    NameRowFilter(key);

                // ToTable materializes the filtered rows; zero rows means the name is unknown,
                // which is raised here and wrapped by the catch below.
                if (dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.ParameterRaw]].DefaultView.ToTable().Rows.Count == 0)
                {
                    throw new InstanceNotFoundException(string.Format(ConstResource.paramNotFound, key, configurationFile));
                }
                string colname = ParameterTableHelper.ValueColNameParamRaw;
                // Non-editable parameters answer with defaultValue and editable ones with value;
                // only the first matching row is read, and the cast needs a boolean in the
                // editable column.
                if (!(bool)dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.ParameterRaw]].DefaultView[0][ParameterTableHelper.EditableColNameParamRaw])
                    colname = ParameterTableHelper.DefaultColNameParamRaw;

                // The cast needs text in the chosen column; a DBNull there throws and is wrapped
                // below.
                string retval = (string)dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.ParameterRaw]].DefaultView[0][colname];
                dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.ParameterRaw]].DefaultView.RowFilter = string.Empty;
                return retval;
            }
            catch (Exception e)
            {
                // Any failure skips the reset above, leaving the filter on this key.
                // InsertParameter searches this message for "Failed to locate", so the wording of
                // LocateValueErr decides whether it goes on to insert.
                throw new Exception(string.Format(ConstResource.LocateValueErr, key, e.Message));
            }
        }
        /// <summary>
        /// Method for loading file
        /// and add to the datatable
        /// </summary>
        protected void LoadFile(string file)
        {
            // Clearing first means a missing file or failed load leaves no stale tables from a
            // previous file.
            dataSet.Tables.Clear();
            dataSet.Clear();

            if (!File.Exists(file))
            {
                throw new FileNotFoundException(string.Format(ConstResource.FileNotExist, file));
            }

            // FailIfMissing=True makes a missing database an error instead of a new empty file,
            // and Pooling=False gives each load its own connection.
            var con = new SQLiteConnection(string.Format(ConnectionTemplate, file));
            try
            {
                con.Open();
                if (con.State != ConnectionState.Open)
                {
                    throw new Exception(string.Format(ConstResource.unableToOpenFile, file));
                }

                // All six sources must exist in the file; the first that fails aborts the load,
                // with earlier tables already added.
                LoadTable(con, dataSet, DataTableNamesEnum.ParameterRaw);
                LoadTable(con, dataSet, DataTableNamesEnum.InformationRaw);
                LoadTable(con, dataSet, DataTableNamesEnum.HistoryRaw);
                LoadTable(con, dataSet, DataTableNamesEnum.ParameterView);
                LoadTable(con, dataSet, DataTableNamesEnum.InformationView);
                LoadTable(con, dataSet, DataTableNamesEnum.HistoryView);
            }
            finally
            {
                // Close runs whether loading succeeded or threw.
                if (con != null)
                    con.Close();
            }
        }

        private void LoadTable(SQLiteConnection con, DataSet set, DataTableNamesEnum tableType)
        {
            try
            {
                var dataCommand = con.CreateCommand();
                dataCommand.CommandType = CommandType.Text;
                dataCommand.CommandText = DataTableQueries[(int)tableType];

                var adapter = new SQLiteDataAdapter(dataCommand);

                // The fixed name is set before Fill so later lookups by DataTableNames find the
                // table; Fill creates the columns from the query result.
                var table = new DataTable(DataTableNames[(int)tableType]);
                adapter.Fill(table);
                // Adding a table whose name is already in the set throws, which is why LoadFile
                // clears the set first.
                set.Tables.Add(table);
            }
            catch (Exception ex)
            {
                // The enum name, for example ParameterView, identifies which query failed.
                throw new Exception(string.Format(ConstResource.TableLoadErr, tableType.ToString(), ex.Message));
            }
        }

        #endregion

        #region IConfigurationAccess Members

        /// <summary>
        /// Method for get value of parameter by type, for check type cast support only.
        /// </summary>
        /// <typeparam name="T">The type of parameter value.</typeparam>
        /// <param name="key">The name of parameter.</param>
        /// <param name="value">The value of parameter.</param>
        public void GetValue<T>(string key, ref T value)
        {
            try
            {
                // The stored type text only gates the call; conversion targets T, so an Int32
                // parameter read with T = string returns the raw text.
                string t = GetValueType(key);
                if (!ParameterTableHelper.ValidTypes.Contains(t))
                {
                    throw new ArgumentException(string.Format(ConstResource.paramValueTypeUnsupported, ParameterTableHelper.DataTypeTxtColNameParamRaw, t));
                }
                // Convert.ChangeType uses the current culture, so "1.5" converts to double only
                // where '.' is the decimal separator.
                value = this.GetDataValue(key).To<T>();
            }
            catch (Exception e)
            {
                // GetValueType and GetDataValue already wrap their own errors, so failures arrive
                // here wrapped twice.
                throw new Exception(string.Format(ConstResource.LocateValueErr, key, e.Message));
            }
        }

        /// <summary>
        /// Get value of the key parameter.
        /// </summary>
        /// <param name="key">Return the single key raw value</param>
        public string GetValue(string key)
        {
            // Returns the raw text, which is defaultValue for non-editable parameters; errors come
            // wrapped once by GetDataValue.
            return GetDataValue(key);
        }

        /// <summary>
        /// Get the whole the raw tables.
        /// </summary>
        public DataTable GetValues(string key, bool filter = false)
        {
            try
            {
                // With filter true, key is matched against the name column; otherwise key is used
                // as a whole RowFilter expression, such as "editable = true", and an empty key
                // shows every row.
                dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.ParameterRaw]].DefaultView.RowFilter = filter ?
                    NameRowFilter(key) :
                    key;

                // The result is a detached table, so callers can change it without touching the
                // cache.
                var result = dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.ParameterRaw]].DefaultView.ToTable().Copy();
                dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.ParameterRaw]].DefaultView.RowFilter = string.Empty;
                return result;
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(ConstResource.LocateValueErr, key, e.Message));
            }
        }

        /// <summary>
        /// Method for get data from the particular view table.
        /// </summary>
        /// <param name="key">The name of the view.</param>
        /// <param name="filter">The filter for searching the data.</param>
        public DataTable GetValuesView(string key, bool filter = false)
        {
            try
            {
                // Same contract as GetValues but over the parameters view; with filter true, the
                // view table must resolve the column named by NameColNameParamRaw.
                dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.ParameterView]].DefaultView.RowFilter = filter ?
                    NameRowFilter(key) :
                    key;

                var result = dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.ParameterView]].DefaultView.ToTable().Copy();
                dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.ParameterView]].DefaultView.RowFilter = string.Empty;
                return result;
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(ConstResource.GetValuesviewErr, key, e.Message));
            }
        }
        /// <summary>
        /// Method for handling get values.
        /// </summary>
        public DataTable GetValues()
        {
            // An empty key with filter false clears the filter, so every raw parameter row is
            // returned.
            return GetValues(string.Empty, false);
        }
        /// <summary>
        /// Method for handling get value of view.
        /// </summary>
        public DataTable GetValuesView()
        {
            // Returns every row of the parameters view.
            return GetValuesView(string.Empty, false);
        }
        /// <summary>
        /// Method for check id is editable.
        /// </summary>
        /// <param name="key">The key value to check.</param>
        public bool IsEditable(string key)
        {
            try
            {
                // The view is filtered to key, so the first row is that parameter's; an unknown key
                // has no row and throws.
                dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.ParameterView]].DefaultView.RowFilter =
                    NameRowFilter(key);
                DataTable temp = dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.ParameterView]].DefaultView.ToTable();

                // Reads editable through the raw column name on the view table; the filter stays
                // set on this key after return.
                return (bool)temp.Rows[0][ParameterTableHelper.EditableColNameParamRaw];
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(ConstResource.EditableErr, key, e.Message));
            }
        }
        /// <summary>
        /// Set value of the key parameters
        /// </summary>
        /// <param name="key">Key word</param>
        /// <param name="value">Value for the key</param>
        public void SetValue<T>(string key, T value)
        {
            try
            {
                // Same gate as GetValue<T>: the stored type must be in ValidTypes, but value is
                // not converted to it.
                string t = GetValueType(key);
                if (!ParameterTableHelper.ValidTypes.Contains(t))
                {
                    throw new ArgumentException(string.Format(ConstResource.paramValueTypeUnsupported, ParameterTableHelper.DataTypeTxtColNameParamRaw, t));
                }

                DataTable tempTable = dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.ParameterRaw]];
                tempTable.DefaultView.RowFilter = NameRowFilter(key);

                DataTable tempTableAfterFilter = tempTable.DefaultView.ToTable();
                // Rows[0] throws for an unknown key, which the outer catch wraps.
                bool editable = (bool)tempTableAfterFilter.Rows[0][ParameterTableHelper.EditableColNameParamRaw];

                if (!editable)
                {
                    // Non-editable parameters are refused before the database is opened.
                    throw new Exception(string.Format(ConstResource.ParameterEditErr, key, "the parameter is not editable"));
                }

                if (!File.Exists(configurationFile))
                {
                    throw new FileNotFoundException(string.Format(ConstResource.FileNotExist, configurationFile));
                }

                var con = new SQLiteConnection(string.Format(ConnectionTemplate, configurationFile));
                int result;
                try
                {
                    con.Open();
                    if (con.State != ConnectionState.Open)
                    {
                        throw new Exception(string.Format(ConstResource.unableToOpenFile, configurationFile));
                    }
                    var command = con.CreateCommand();

                    command.CommandType = CommandType.Text;
                    // The database checks editability again by requiring editable to differ from
                    // the text 'false'. Key and value are bound as parameters, so quotes in them
                    // need no escaping.
                    command.CommandText =
                        String.Format(
                            @"UPDATE parameters SET {0}=@value WHERE {1}=@key AND {2}<>'false'",
                            ParameterTableHelper.ValueColNameParamRaw,
                            ParameterTableHelper.NameColNameParamRaw,
                            ParameterTableHelper.EditableColNameParamRaw);
                    // The value is stored in its string form; 3.5 is written as "3.5" in the
                    // current culture.
                    command.Parameters.AddWithValue("@value", string.Format("{0}", value));
                    command.Parameters.AddWithValue("@key", key);
                    // Number of rows changed; zero means no row matched both the name and the
                    // editable test.
                    result = command.ExecuteNonQuery();
                }
                finally
                {
                    con.Close();
                }

                // The cache is patched only when the file changed; with zero rows the filter stays
                // on this key.
                if (result > 0)
                {
                    // Writes through the still-filtered view, so row 0 is this key's cached row.
                    tempTable.DefaultView[0].Row[ParameterTableHelper.ValueColNameParamRaw] = value.ToString();
                    dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.ParameterRaw]].DefaultView.RowFilter = string.Empty;
                }
            }
            catch (Exception e)
            {
                // Unlike the other methods, this keeps the original exception as InnerException
                // instead of copying its message.
                throw new Exception(ConstResource.UpdateParameterFailed + " key parameter:" + key, e);
            }
        }

        /// <summary>
        /// Get the value type of the key parameter
        /// </summary>
        /// <param name="key">Key word</param>
        public string GetValueType(string key)
        {
            try
            {
                dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.ParameterRaw]].DefaultView.RowFilter =
                    NameRowFilter(key);

                // DefaultView[0] throws for an unknown key, which is wrapped below; on success the
                // filter stays on this key.
                return (string)dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.ParameterRaw]].DefaultView[0][ParameterTableHelper.DataTypeTxtColNameParamRaw];
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(ConstResource.FailedGetValue, key, e.Message));
            }
        }
        #endregion

        #region IConfigurationCommom Members
        /// <summary>
        /// Get information table base on the input paratemers
        /// </summary>
        /// <param name="key">Key value to point to column name</param>
        /// <param name="filter">Key word</param>
        public DataTable InformationTableRaw(string key, bool filter = false)
        {
            // Same filter rule as GetValues, applied to the raw information table.
            return GetInformation(DataTableNamesEnum.InformationRaw, key, filter);
        }
        /// <summary>
        /// Get information view table base on the input paratemers
        /// </summary>

        public DataTable InformationTableView(string key, bool filter = false)
        {
            // Same filter rule as GetValues, applied to the information view.
            return GetInformation(DataTableNamesEnum.InformationView, key, filter);
        }
        /// <summary>
        /// Method for handling get information 
        /// </summary>

        private DataTable GetInformation(DataTableNamesEnum tableType, string key, bool filter = false)
        {
            try
            {
                // With filter true, key is matched against the name column; otherwise key is a raw
                // RowFilter expression.
                dataSet.Tables[DataTableNames[(int)tableType]].DefaultView.RowFilter = filter ?
                    NameRowFilter(key) :
                    key;

                // Returns a new table built from the view; the filter stays on the cached table
                // afterwards.
                return dataSet.Tables[DataTableNames[(int)tableType]].DefaultView.ToTable();

            }
            catch (Exception e)
            {
                throw new Exception(string.Format(ConstResource.FailedGetInformation, tableType.ToString(), key, e.Message));
            }
        }

        /// <summary>
        /// Method for return the value of information
        /// </summary>
        public string GetInformationValue(string rowFilter)
        {
            try
            {
                // The argument is matched as a name through NameRowFilter, not used as a filter
                // expression.
                dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.InformationRaw]].DefaultView.RowFilter =
                            NameRowFilter(rowFilter);

                if (dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.InformationRaw]].DefaultView.ToTable().Rows.Count == 0)
                {
                    // paramNotFound is used here without formatting arguments.
                    throw new InstanceNotFoundException(ConstResource.paramNotFound);
                }
                string colname = ParameterTableHelper.ValueColNameParamRaw;

                // Reads only the value column; unlike parameter lookups, there is no default-value
                // fallback.
                string retval = (string)dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.InformationRaw]].DefaultView[0][colname];
                dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.InformationRaw]].DefaultView.RowFilter = string.Empty;
                return retval;
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(ConstResource.FailedFilter, rowFilter, e.Message));
            }
        }

        /// <summary>
        /// While updating the database, any forward slash or single quotes must be fixed 
        /// otherwise it will crash the software
        /// </summary>
        public bool FixInvalidDBCharacters(ref string inputString)
        {
            // && short-circuits: FixSingleQuote runs only if the first step succeeded. Both fail
            // only on a null inputString, which returns false and leaves it null. Example: a"b's
            // becomes a""b''s.
            if (FixFowardSlash(ref inputString)
                && FixSingleQuote(ref inputString))
                return true;

            return false;

        }

        public bool FixFowardSlash(ref string inputString)
        {
            try
            {
                // Doubles each double-quote character: a"b becomes a""b.
                inputString = inputString.Replace("\"", "\"\"");
                return true;
            }
            catch
            {
                // A null inputString makes Replace throw, reported here as false.
                return false;
            }
        }

        public bool FixSingleQuote(ref string inputString)
        {
            try
            {
                // it's becomes it''s.
                inputString = inputString.Replace("'", "''");
                return true;
            }
            catch
            {
                return false;
            }
        }

        public DataTable GetHistoryRaw()
        {
            try
            {
                // Copy returns schema and rows detached from the cache; if no table was loaded,
                // the indexer returns null and Copy throws.
                return dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.HistoryRaw]].Copy();
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format(ConstResource.GetHistoryErr, ex.Message));
            }
        }

        public DataTable GetHistoryView()
        {
            try
            {
                return dataSet.Tables[DataTableNames[(int)DataTableNamesEnum.HistoryView]].Copy();
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format(ConstResource.GetHistoryErr, ex.Message));
            }
        }

        public bool InsertParameter(string key, string sqlInsert)
        {
            try
            {
                // If the key resolves, the parameter already exists and nothing is inserted.
                GetValue(key);
                return false;
            }
            catch (Exception excp)
            {
                // Only a lookup failure whose message contains "Failed to locate" lets the insert
                // go ahead; any other failure returns false.
                if (!excp.Message.Contains("Failed to locate"))
                    return false;
            }
            var con = new SQLiteConnection(
                string.Format(ConnectionTemplate, configurationFile));
            int result = 0;
            try
            {
                con.Open();
                if (con.State != ConnectionState.Open)
                {
                    throw new Exception(string.Format(ConstResource.unableToOpenFile, configurationFile));
                }
                SQLiteCommand command = con.CreateCommand();

                command.CommandType = CommandType.Text;
                // sqlInsert runs exactly as passed; key is used only for the existence check and
                // the error message.
                command.CommandText = sqlInsert;
                result = command.ExecuteNonQuery();
                return (result > 0);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(ConstResource.InsertParameterFailed, key, e.Message));
            }
            finally
            {
                // The DataSet is not reloaded, so the new row stays invisible to lookups until the
                // file is loaded again.
                con.Close();
            }
        }

        public bool UpdateParameter(string key, string sqlUpdate)
        {
            try
            {
                // Any lookup failure, including an unknown key, returns false before the database
                // is opened.
                GetValue(key);
            }
            catch (Exception)
            {
                return false;
            }
            var con = new SQLiteConnection(
                string.Format(ConnectionTemplate, configurationFile));
            int result = 0;
            try
            {
                con.Open();
                if (con.State != ConnectionState.Open)
                {
                    throw new Exception(string.Format(ConstResource.unableToOpenFile, configurationFile));
                }
                SQLiteCommand command = con.CreateCommand();

                command.CommandType = CommandType.Text;
                // sqlUpdate runs exactly as passed; the cached tables are not refreshed
                // afterwards.
                command.CommandText = sqlUpdate;
                result = command.ExecuteNonQuery();
                return (result > 0);
            }
            catch (Exception e)
            {
                // Failures are reported with InsertParameterFailed, the same message as inserts.
                throw new Exception(string.Format(ConstResource.InsertParameterFailed, key, e.Message));
            }
            finally
            {
                con.Close();
            }
        }
        #endregion
    }
}
