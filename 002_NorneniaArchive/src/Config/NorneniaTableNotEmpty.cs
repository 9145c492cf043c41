/*
 * Table counterpart of the column exception: it keeps a table name as its first message argument,
 * exposes it as TableName and shares the same resource path.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
namespace Nornenia.Archive.Config
{
    [Serializable]
    public class NorneniaTableNotEmpty : NorneniaException
    {
        public NorneniaTableNotEmpty(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public NorneniaTableNotEmpty(object thrower, string tableName) : base(thrower, MakeArgs(tableName)) { }

        public string TableName
        {
            get
            {
                return args[0].ToString();
            }
        }
        protected override string ResourcePath()
        {
            // Built with the platform separator, so it matches the column exception's path.
            return "NorneniaErrorMessages" + Path.DirectorySeparatorChar + "ErrMsg.xml";
        }
    }
}
