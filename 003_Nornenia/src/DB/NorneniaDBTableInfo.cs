/*
 * Describes a database table as an object whose public ColumnInfo fields or properties are filled
 * by reflection from the column metadata a NorneniaDBConnection reads, and generates C# source
 * text for such subclasses from live tables. A subclass declares ColumnInfo members, and a
 * constructor taking a connection, or InitFromDatabase, sets TableName and then
 * ReadTableDefinition, which matches each column read to a member by name, ignoring case.
 * ReadTableInfo writes one class per found table, optional DTO classes and a TableDefinitions
 * class with lookup helpers, using MakeName to build identifiers. TypeReplaceByDBType walks the
 * same ColumnInfo members to translate their types for a given database type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Data;
using log4net;
using static Nornenia.DB.DBAccess;
using Nornenia.Utils;
using Nornenia.DB.Tools;

namespace Nornenia.DB
{
    public class NorneniaDBTableInfo
    {
        #region Members

        /// <summary>
        /// Name of the table
        /// </summary>
        public String TableName;

        /// <summary>
        /// Additional columns (not matching to any Member of the class) found in the table
        /// </summary>
        public List<ColumnInfo> additionalColumns;
        #endregion Members

        #region Constructor

        /// <summary>
        /// Constructor requesting the definition from the database using its internal metadata.
        /// </summary>
        /// <param name="dbConn">database connection</param>
        /// <param name="fullName">Full name of the table</param>
        public NorneniaDBTableInfo(String fullName, NorneniaDBConnection dbConn)
        {
            // In C# a subclass's field initializers run before this base constructor, so
            // ColumnInfo members it initializes are overwritten here for every column the database
            // reports.
            this.InitFromDatabase(fullName, dbConn);
        }

        /// <summary>
        /// Constructor requesting the definition from the database using its internal metadata.
        /// </summary>
        /// <param name="dbConn">database connection</param>
        /// <param name="fullName">Full name of the table</param>
        public NorneniaDBTableInfo(String fullName, NorneniaDBConnection dbConn, IDbTransaction dbTran)
        {
            this.InitFromDatabase(fullName, dbConn, dbTran);
        }

        /// <summary>
        /// Leaves TableName and additionalColumns null; nothing is read until InitFromDatabase or
        /// ReadTableDefinition is called with a connection.
        /// </summary>
        public NorneniaDBTableInfo()
        {
            additionalColumns = null;
        }

        /// <summary>
        /// Shorter overloads pass false for includeDto and then for tryMakeGeneric.
        /// </summary>
        public static String ReadTableInfo(NorneniaDBConnection dbConn, Boolean includeDefault, String[] tables)
        {
            return ReadTableInfo(dbConn, includeDefault, false, tables);
        }
        public static String ReadTableInfo(NorneniaDBConnection dbConn, Boolean includeDefault, Boolean includeDto, String[] tables)
        {
            return ReadTableInfo(dbConn, includeDefault, includeDto, false, tables);
        }
        /// <summary>
        /// Returns the generated source as one string, or String.Empty when no name in tables
        /// yields any columns.
        /// </summary>
        public static String ReadTableInfo(NorneniaDBConnection dbConn, Boolean includeDefault, Boolean includeDto, Boolean tryMakeGeneric, String[] tables)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(@"
");

            List<String> namesAdded = new List<string>();

            // for DTOs
            StringBuilder sbDTOClasses = null;
            StringBuilder sbDTOMapClasses = null;
            if (includeDto)
            {
                sbDTOClasses = new StringBuilder();
                sbDTOMapClasses = new StringBuilder();
            }

            // table definitions
            foreach (String item in tables)
            {
                String name;
                String schema;
                // Only the unqualified name is used for the generated class; the full item is
                // still passed to the column reader.
                DBAccess.SplitObjectName(item, out schema, out name);
                List<ColumnInfo> colInfo = dbConn.ReadTableColums(null, item);
                if (colInfo == null || colInfo.Count == 0) continue;    // no table with this name

                namesAdded.Add(item);

                sb.AppendFormat(@"
        public class {0} : NorneniaDBTableInfo
        {{", name);

                sb.Append(@"
");

                // Each generated class gets two constructors: one reading the definition through
                // the base constructor, one only storing the name; the literal "Nornenia"
                // completes the connection type name.
                sb.AppendFormat(@"
            public {0}(String tableName, {1}DBConnection dbConn)
                : base(tableName, dbConn)
            {{
            }}

            public {0}(String tableName)
            {{
                TableName = tableName;
            }}
", name, "Nornenia");

                if (includeDefault)
                {
                    // Emits a private field holding the table name as a string literal.
                    sb.AppendFormat(@"
            private String{1} {0}TableName = ""{0}"";
", name, "\t");
                }

                // Construction of DTO Classes
                if (includeDto)
                {
                    // The map builder is replaced per table so properties of an earlier table are
                    // not repeated, while sbDTOClasses keeps accumulating all DTO classes.
                    sbDTOMapClasses = new StringBuilder();     // start with a new map for every table
                    sbDTOClasses.AppendFormat(@"
    [Serializable]
    public class {0}
    {{", MakeName(name, true) + "Dto");
                    sbDTOClasses.Append(@"
");
                }

                if (includeDefault) sb.AppendFormat(@"
            public void SetDefaultColumns()
            {{");

                foreach (ColumnInfo ci in colInfo)
                {
                    String pTableName = "";

                    // Construction of DTO Classes
                    if (includeDto)
                    {
                        // Column names become identifiers with the first letter raised; for
                        // example "ORDER_ID" is all upper case, so it goes through the underscore
                        // loop and becomes "OrderId".
                        String cname = MakeName(ci.Name, true, true);
                        // Maps the column's DbType to a CLR type and then to its short type name
                        // for the DTO member.
                        String typename = DBAccess.SimplifiedNameFromType(DBAccess.TypeFromDBType(ci.DataType));

                        // The private field goes into the class body now; the matching
                        // auto-property goes into the map builder, which is appended after the
                        // fields when the table is finished.
                        sbDTOClasses.AppendFormat(@"
        private {0} {1};{2}", typename, cname, @"
");
                        if (ci.DataType == DbType.Int16 || ci.DataType == DbType.Int32 || ci.DataType == DbType.Int64 || ci.DataType == DbType.Byte) sbDTOMapClasses.AppendFormat(@"
        public {1} {0} {{ get; set; }}", cname, typename);
                        else sbDTOMapClasses.AppendFormat(@"
        public {1} {0} {{ get; set; }}", cname, typename);
                    }

                    if (includeDefault)
                    {
                        // The SQL definition is taken before ReplaceFromDBTypeToGeneric alters ci,
                        // so sqlDef keeps the database's own type while the emitted argument list
                        // uses the generic values.
                        String sqlDef = ci.ToSqlDefinition(dbConn);
                        if (tryMakeGeneric) ci.ReplaceFromDBTypeToGeneric(dbConn.TypeOfDb);
                        // A Len1 of int.MaxValue is written as -1, and Nullable is written as
                        // lower-case true or false so it reads as a C# literal.
                        pTableName = string.Format(@"
                {{ ""{0}"", Dbtype.{1}, ""{2}"", LenType.{3}, {4}, {5}, {6} }}",
                                "\"" + ci.Name + "\"",
                                ci.DataType,
                                "\"" + ci.Type + "\"",
                                ci.LenType,
                                ci.Len1 == int.MaxValue ? "-1" : ci.Len1.ToString(),
                                ci.Len2,
                                ci.Nullable.ToString().ToLower()
                                );

                        sb.AppendFormat(@"
                this.{0} = new ColumnInfo({1}, ""{2}"");", ci.Name, pTableName + "", sqlDef);
                    }
                    else
                    {
                        // Without defaults, each column line builds a ColumnInfo from just the
                        // name and its SQL definition.
                        sb.AppendFormat(@"
                this.{0} = new ColumnInfo(""{0}"", ""{1}"");", ci.Name, ci.ToSqlDefinition(dbConn));
                    }

                }

                // Closes the DTO class: fields first, then the properties collected for this
                // table.
                if (includeDto)
                {
                    sbDTOClasses.AppendLine();
                    sbDTOClasses.AppendLine("    };");
                    sbDTOClasses.AppendLine("");
                    sbDTOClasses.Append(sbDTOMapClasses.ToString());
                    sbDTOClasses.AppendLine("  }");
                    sbDTOClasses.AppendLine("");
                    sbDTOClasses.AppendLine("");
                    sbDTOClasses.AppendLine();
                }

                sb.Append(@"
        };");
                sb.Append(@"
");
                sb.Append(@"
");
            }

            // When nothing was found, the DTO section and TableDefinitions class are skipped
            // entirely.
            if (namesAdded.Count == 0) return String.Empty;

            // DTO-Classes
            sb.AppendLine(@"

    // ----------------------------------------------------------------------------------
    //    Data Transfer Classes
    // ----------------------------------------------------------------------------------
");
            sb.Append(sbDTOClasses);
            sb.AppendLine();
            sb.AppendLine();

            sb.AppendLine(@"    public class TableDefinitions {
");
            // Keys are the distinct schemas of the added tables; values are later used as case
            // labels in GetSchemaDef.
            Dictionary<String, String> namesCounter = new Dictionary<string, string>();
            foreach (String item in namesAdded)
            {
                String name;
                String schema;
                DBAccess.SplitObjectName(item, out schema, out name);

                namesCounter[schema] = "";

                // One static instance per table; the type name comes from MakeName without raising
                // the first letter, so "tab_tool_log" gives "tabToolLog".
                sb.AppendFormat(@"        public static {1} {0} = new {1}();
", name, MakeName(name));
            }
            sb.AppendLine();
            sb.AppendLine();

            // Schemas are numbered from 1 in key order only when there is more than one, for
            // example two schemas get labels 1 and 2 preceded by spaces.
            if (namesCounter.Count > 1)
            {
                int counter = 0;
                foreach (String item in namesCounter.Keys.ToArray())
                {
                    counter++;

                    namesCounter[item] = string.Format(@"          {0}", counter);
                }
            }

            // Schema Map
            sb.AppendLine(@"
            public static string GetSchemaDef(int number)
            {
                switch (number)
                {
");
            foreach (String item in namesCounter.Keys)
            {
                sb.AppendFormat(@"                case {0}: return ""{1}"";
", namesCounter[item], item);
            }

            foreach (String item in namesAdded)
            {
                String name;
                String schema;
                Boolean twoTables = DBAccess.SplitObjectName(item, out schema, out name);
                String schemaNumber = namesCounter[schema];

                // The generated accessor reuses a definition cached in db.Tables under the
                // upper-cased table name, otherwise it reads the definition with the context's
                // connection and transaction.
                sb.AppendFormat(@"
        public static {0} get{0}(DBContextLogger db)
        {{
            {0} tbl = new {0}(""{1}"");
            if (!db.Tables.ContainsKey(""{3}"".ToUpper()))
            {{
                tbl.ReadTableDefinition(db.Connection, db.Transaction);
            }}
            else
            {{
                tbl = ({0})db.Tables[""{3}"".ToUpper()];
            }}
            return tbl;
        }}
", MakeName(name), name, schemaNumber, name);
            }
            sb.AppendLine();
            sb.AppendLine();

            return sb.ToString();
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// make valid code  from "notvalidcode" or from "NotValidCode" to "NotValidCode"
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static String MakeName(String name, Boolean firstUpper = false, Boolean allowPredefinedCase = false)
        {
            // Null or empty input yields an empty string.
            if (String.IsNullOrEmpty(name)) return String.Empty;

            // A name equal to neither its upper- nor lower-case form counts as already cased and
            // is kept, only raising its first letter when asked; "orderId" with firstUpper becomes
            // "OrderId".
            if (allowPredefinedCase)
            {
                String upper = name.ToUpper();
                String lower = name.ToLower();
                if (upper != name && lower != name)
                {
                    if (firstUpper)
                    {
                        char[] cn = name.ToCharArray();
                        cn[0] = char.ToUpper(cn[0]);
                        return new string(cn);
                    }
                    else return name;
                }
            }

            // Underscores are dropped, the character after one is raised, and all others are
            // lowered; starting with first false raises the first character, so "tab_tool_log"
            // gives "tabToolLog" or, with firstUpper, "TabToolLog".
            StringBuilder sb = new StringBuilder();

            bool first = true;
            if (firstUpper) first = false;
            foreach (char item in name)
            {
                if (item == '_')
                {
                    first = false;
                    continue;
                }
                if (first) sb.Append(char.ToLower(item));
                else sb.Append(char.ToUpper(item));
                // Reset after every non-underscore character, so only the character directly after
                // an underscore is raised.
                first = true;
            }

            return sb.ToString();
        }


        #region Init from DB

        /// <summary>
        /// Data are read from the underlying database if not specified otherwise. Connection is required to query the database using this method.
        /// </summary>
        /// <param name="fullName"></param>
        /// <param name="dbConn"></param>
        public void InitFromDatabase(String fullName, NorneniaDBConnection dbConn)
        {
            // Reads without a transaction.
            InitFromDatabase(fullName, dbConn, null);
        }

        /// <summary>
        /// Data are read from the underlying database if not specified otherwise. Connection is required to query the database using this method.
        /// </summary>
        /// <param name="fullName"></param>
        /// <param name="dbConn"></param>
        public void InitFromDatabase(String fullName, NorneniaDBConnection dbConn, IDbTransaction dbTran)
        {
            // TableName must be set first, because ReadTableDefinition queries the columns by this
            // name.
            TableName = fullName;
            this.ReadTableDefinition(dbConn, dbTran);
        }

        /// <summary>
        /// fill object from database (metatables)
        /// </summary>
        /// <param name="dbConn"></param>
        public void ReadTableDefinition(NorneniaDBConnection dbConn, IDbTransaction dbTran)
        {
            // read all columns 
            List<ColumnInfo> RealColumns = dbConn.ReadTableColums(dbTran, TableName);
            // GetType returns the runtime subclass, so members declared by the derived table class
            // are found.
            Type dbTableType = this.GetType();

            // get columns from db table definition
            List<ColumnInfo> additionalColumns = new List<ColumnInfo>(RealColumns.Count);
            // IgnoreCase lets a column reported as "TOOLNAME" match a member named ToolName.
            BindingFlags flags = BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy;

            foreach (ColumnInfo ci in RealColumns)
            {
                // Is the Column mentioned as field ?
                FieldInfo foundField = dbTableType.GetField(ci.Name, flags);
                // Only members typed ColumnInfo are assigned; a same-named member of another type
                // is left untouched.
                if (foundField != null)
                {
                    if (foundField.FieldType == typeof(ColumnInfo))
                    {   // yes: set the value
                        foundField.SetValue(this, ci);                        
                    }
                }

                // Is the column mentioned as property ?
                PropertyInfo foundProp = dbTableType.GetProperty(ci.Name, flags);
                // A column may match both a field and a property; both are then set to the same
                // ColumnInfo.
                if (foundProp != null)
                {
                    if (foundProp.PropertyType == typeof(ColumnInfo))
                    {   // yes: set the value
                        foundProp.SetValue(this, ci, null);                        
                    }
                }

                // Lets Add this column
                additionalColumns.Add(ci);
            }

            // The stored list holds every column read, in reading order, whether or not it matched
            // a member.
            this.additionalColumns = additionalColumns;
        }

        #endregion Init from DB
        #endregion Methods

        #region Datatype translation
        /// <summary>
        /// check for one ColumnInfo (field/property) whether datatype is "none" and try to read datatype from db / config if possible
        /// </summary>
        /// <param name="databaseType"></param>
        public void TypeReplaceByDBType(DatabaseType databaseType)
        {
            // go through all fields/properties and check whether it has a column info. If yes: do the member based translation

            Type type = this.GetType();
            // Same lookup flags as ReadTableDefinition, so exactly the members it could fill are
            // visited here.
            BindingFlags flags = BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy;

            // Each ColumnInfo field's value is translated in place; a member still null here makes
            // the call throw.
            foreach (var field in type.GetFields(flags))
            {
                if (field.FieldType == typeof(ColumnInfo))
                {
                    ((ColumnInfo)field.GetValue(this)).TypeReplaceByDBType(databaseType);
                }
            }

            // Properties are handled the same way after fields.
            foreach (var property in type.GetProperties(flags))
            {
                if (property.PropertyType == typeof(ColumnInfo))
                {
                    ((ColumnInfo)property.GetValue(this)).TypeReplaceByDBType(databaseType);
                }
            }
        }

        #endregion Datatype translation

    }
}
