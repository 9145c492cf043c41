/*
 * Describes how a document's retention period in months is found. The period is a fixed Default,
 * or an SQL Command run with document properties as parameters, and an optional Column receives
 * the resulting expiry date. FromConf and ToConf map to and from the configuration section.
 * PrepareForExecute rewrites each '?' in Command into a parameter name built from Parameters, and
 * EstimateExpirationMonths binds values to those names.
 */
using System;
using System.Xml.Serialization;
using Nornenia.Audit;
using Nornenia.Config;
using System.Text;

namespace Nornenia.Archive
{
    [Serializable]
    public class RetentionDefinition
    {
        public RetentionDefinition()
        {

        }

        /// <summary>
        /// Returns false only when both Command and Column are empty.
        /// </summary>
        public bool IsAdvancedVersion()
        {
            if (string.IsNullOrEmpty(this.Command))
                return !string.IsNullOrEmpty(this.Column);

            return true;
        }

        private RetentionDefinitionNotFound NoteParameters(IDocument d)
        {
            StringBuilder parms = new StringBuilder();
            foreach (var pName in this.Parameters ?? new string[0])
            {
                var property = d.UserProps[pName];
                parms.AppendFormat(Internal.StringTable.Get(1708), pName, property?.Value);
            }
            return new RetentionDefinitionNotFound(this, parms.ToString());
        }
        /// <summary>
        /// A definition is empty when every field holds its default. ToConf returns null for it, so
        /// nothing is written.
        /// </summary>
        public static bool IsNullOrEmpty(RetentionDefinition def)
        {
            if (def == null)
                return true;
            if (string.IsNullOrEmpty(def.Column) && string.IsNullOrEmpty(def.Command) && def.Default == 0 && !def.MustBeFound && 
                (def.Parameters == null || def.Parameters.Length == 0))
                return true;
            return false;
        }

        public string Column;
        public string Command;
        public int Default;
        public string[] Parameters;
        public bool MustBeFound;

        public void PrepareForExecute(Nornenia.DB.DatabaseType typeOfDb)
        {
            var sql2 = DoCommandWithQuestionMarks(this.Command, this.Parameters, typeOfDb);
            this.Command = sql2;
        }

        private string DoCommandWithQuestionMarks(string command, string[] parameters, Nornenia.DB.DatabaseType typeOfDb)
        {
            // Without both a command and parameters there is nothing to substitute, so the command
            // is returned unchanged.
            if (string.IsNullOrEmpty(command) || parameters == null || parameters.Length == 0) return command;

            var sb = new StringBuilder(command.Length + (parameters.Length * 32));

            // Text before the string-table marker is copied verbatim. A marker at index 0 or one
            // that is missing leaves the whole command to be scanned.
            var whereIndex = command.IndexOf(Internal.StringTable.Get(1727), StringComparison.CurrentCultureIgnoreCase);
            if (whereIndex > 0)
            {
                sb.Append(command, 0, whereIndex);
                command = command.Substring(whereIndex);
            }

            // j starts at -1, so with Parameters {"A","B"} the first '?' becomes A's built name
            // and the second becomes B's.
            int j = -1;
            foreach (char currentChar in command)
            {
                if (currentChar == '?')
                {
                    sb.Append(Nornenia.DB.DBAccess.BuildParamName(parameters[++j], false, typeOfDb));
                }
                else
                {
                    sb.Append(currentChar);
                }
            }

            return sb.ToString();
        }

        internal int EstimateExpirationMonths(Nornenia.Archive.DbSession session, IDocument d)
        {
            // Without a Command, Default is used. For example, Default 6 stores now plus six
            // months in Column and returns 6.
            if (string.IsNullOrEmpty(this.Command))
            {
                if (!string.IsNullOrEmpty(this.Column))
                {
                    d.UserProps[this.Column].Value = DateTime.Now.AddMonths(this.Default);
                }
                return this.Default;
            }

            object execScalarResult;
            int resultVal;
            using (Nornenia.DB.DBAccess.NorneniaDBConnection conn = session.CreateDBConnection())
            {
                using (Nornenia.DB.DBAccess.NorneniaDBCommand cmd = conn.CreateCommand(null, this.Command))
                {
                    // Each non-empty name is bound to the value of the document property of that
                    // name.
                    foreach (var parameterName in this.Parameters ?? new string[0])
                    {
                        if (!string.IsNullOrEmpty(parameterName))
                        {
                            var property = d.UserProps[parameterName];
                            cmd.AddParameterInValue(parameterName, property.Value);
                        }
                    }
                    execScalarResult = cmd.ExecuteScalar();
                    // A null scalar means the lookup found nothing. If MustBeFound is set, this
                    // throws with the parameter values listed; otherwise Default is used.
                    if (execScalarResult == null)
                    {
                        if (this.MustBeFound)
                        {
                            throw NoteParameters(d);
                        }
                        resultVal = this.Default;
                    }
                    else
                    {
                        resultVal = Convert.ToInt32(execScalarResult);
                    }
                    if (!string.IsNullOrEmpty(this.Column))
                    {
                        // A negative result clears Column instead of setting a date, but it is
                        // still returned. For example, -1 stores null, while 12 stores now plus
                        // twelve months.
                        if (resultVal < 0)
                            d.UserProps[this.Column].Value = null;
                        else
                            d.UserProps[this.Column].Value = DateTime.Now.AddMonths(resultVal);
                    }
                    return resultVal;
                }
            }
        }

        /// <summary>
        /// Parameters text is split on every character of the separator, and empty text leaves
        /// Parameters null.
        /// </summary>
        internal static RetentionDefinition FromConf(NorneniaConfigSection.RetentionDefinition conf)
        {
            if (NorneniaConfigSection.RetentionDefinition.IsNullOrEmpty(conf))
                return null;
            return new RetentionDefinition
            {
                Column = conf.Column,
                Command = conf.Command,
                Default = conf.Default,
                MustBeFound = conf.MustBeFound,
                Parameters = string.IsNullOrEmpty(conf.Parameters) ? null : conf.Parameters?.Split(Internal.StringTable.Get(1544).ToCharArray())
            };
        }

        /// <summary>
        /// Names are joined with the whole separator string. They split back unchanged only if no
        /// name contains a separator character.
        /// </summary>
        internal static NorneniaConfigSection.RetentionDefinition ToConf(RetentionDefinition def)
        {
            if (IsNullOrEmpty(def))
                return null;

            return new NorneniaConfigSection.RetentionDefinition
            {
                Column = def.Column,
                Command = def.Command,
                Default = def.Default,
                MustBeFound = def.MustBeFound,
                Parameters = (def.Parameters == null) ? null : string.Join(Internal.StringTable.Get(1544), def.Parameters)
            };
        }
    }
}
