/*
 * Holds the column names of the raw parameter table and their display names in the view, and maps
 * between type indexes and the type names in ValidTypes. ConfigurationAccess uses the raw names to
 * filter and read parameter rows, and checks each parameter's type text against ValidTypes.
 */
using System;
using System.Collections;

namespace Zensaro.Common.Data.Configurations
{
    public static class ParameterTableHelper
    {
        /// <summary>
        /// Raw names must match the columns produced by the parameters/valueTypes join query; for
        /// example, GetDataValue picks value or defaultValue by these.
        /// </summary>
        public static string NameColNameParamRaw { get { return "name"; } }
        public static string ValueColNameParamRaw { get { return "value"; } }
        public static string DefaultColNameParamRaw { get { return "defaultValue"; } }
        public static string DataTypeIndexColNameParamRaw { get { return "valueType"; } }
        public static string DataTypeTxtColNameParamRaw { get { return "type"; } }
        public static string EditableColNameParamRaw { get { return "editable"; } }
        public static string DescriptionColNameParamRaw { get { return "description"; } }

        /// <summary>
        /// View names may contain spaces, such as "Default Value", so a RowFilter naming one must
        /// bracket it: [Default Value].
        /// </summary>
        public static string NameColNameParamView { get { return "Name"; } }
        public static string ValueColNameParamView { get { return "Value"; } }
        public static string DefaultColNameParamView { get { return "Default Value"; } }
        public static string DataTypeTxtColNameParamView { get { return "Data Type"; } }
        public static string DataTypeIndexColNameParamView { get { return "Data Type Index"; } }
        public static string EditableColNameParamView { get { return "Editable"; } }
        public static string DescriptionColNameParamView { get { return "Description"; } }

        /// <summary>
        /// The index is a position in ValidTypes: 0 gives Int32 and 9 gives SByte; an index outside
        /// 0..9 throws from the array and is rethrown with UnsupportedTypeError.
        /// </summary>
        public static string ValueType(int valueType)
        {
            string retval = string.Empty;
            try
            {
                retval = ValidTypes[valueType];
            }
            catch (Exception e)
            {
                throw new Exception(ConstResource.UnsupportedTypeError, e);
            }
            return retval;
        }

        /// <summary>
        /// The reverse lookup is exact and case-sensitive: "Int32" gives 0, "int32" gives -1; an
        /// unknown name returns -1 rather than throwing.
        /// </summary>
        public static int ValueType(string valueType)
        {
            int retval = -1;
            try
            {
                ArrayList enumTypes = new ArrayList(ValidTypes);
                retval = enumTypes.IndexOf(valueType);
            }
            catch (Exception e)
            {
                throw new Exception(ConstResource.UnsupportedTypeError, e);
            }
            return retval;
        }

        /// <summary>
        /// Order matters because both ValueType overloads convert by position; inserting an entry
        /// shifts every later index.
        /// </summary>
        public static readonly string[] ValidTypes = new string[] {
                                                             "Int32",
                                                             "UInt32",
                                                             "Int64",
                                                             "UInt64",
                                                             "Double",
                                                             "Float",
                                                             "Bool",
                                                             "String",
                                                             "Byte",
                                                             "SByte"
                                                         };
    }
}
