/*
 * Exception carrying a column name as its first message argument, read back through ColumnName,
 * with messages located by the XML resource path below.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
namespace Nornenia.Archive.Config
{
    [Serializable]
    public class NorneniaColumnNotEmptyException : NorneniaException
    {
        public NorneniaColumnNotEmptyException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// MakeArgs packs the column name into args, which is why ColumnName reads args[0].
        /// </summary>
        public NorneniaColumnNotEmptyException(object thrower, string columnName) : base(thrower, MakeArgs(columnName)) { }

        public string ColumnName
        {
            get
            {
                return args[0].ToString();
            }
        }
        protected override string ResourcePath()
        {
            // Uses the platform separator, giving "NorneniaErrorMessages\ErrMsg.xml" on Windows.
            return "NorneniaErrorMessages" + Path.DirectorySeparatorChar + "ErrMsg.xml";
        }
    }
}
