using System;
using System.Runtime.Serialization;

namespace Nornenia.Archive
{
    /// <summary>
    /// A retention query that must find a row found none. The query sits at index 0, the document's
    /// values of its parameters at index 1.
    /// </summary>
    [Serializable]
    public class RetentionDefinitionNotFound : NorneniaException
    {
        protected RetentionDefinitionNotFound(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public RetentionDefinitionNotFound(RetentionDefinition definition, string parameters)
            : base(definition, NorneniaException.MakeArgs(definition.Command, parameters))
        {
        }

        protected override string ResourcePath()
        {
            return typeof(RetentionDefinitionNotFound).FullName;
        }
    }
}
