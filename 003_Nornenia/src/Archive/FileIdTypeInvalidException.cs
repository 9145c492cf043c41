/*
 * An exception that carries one value, a store type name, which the constructor packs through
 * MakeArgs into slot 0 of the inherited args. StoreTypeName reads that slot back with an 'as'
 * cast, so it yields null for a non-string. ResourcePath returns NorneniaDataCorruptionException's
 * full name.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Security;
using System.Resources;
using log4net;

namespace Nornenia.Archive
{
    [Serializable]
    public class FileIdTypeInvalidException : NorneniaException
    {
        #region Serialization Constructors
        /// <summary>
        /// Protected, so it is reachable only from derived types and through reflection during
        /// deserialization.
        /// </summary>
        protected FileIdTypeInvalidException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
        
        public FileIdTypeInvalidException(object thrower, String storeTypeName)
            : base(thrower, NorneniaException.MakeArgs(storeTypeName))
        { }

        #region Public Properties
        public String StoreTypeName
        {
            get
            {
                return this.args[0] as String;
            }
        }

        #endregion

        #region NorneniaException Members

        protected override string ResourcePath()
        {
            return typeof(NorneniaDataCorruptionException).FullName;
        }

        #endregion
    }
}
