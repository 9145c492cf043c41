/*
 * An exception that carries an expected and a current string, packed through MakeArgs into slots 0
 * and 1 of the inherited args. The properties read those slots back by position with 'as' casts,
 * giving null for non-string values.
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
    public class NorneniaDataCorruptionException : NorneniaException
    {
        #region Serialization Constructors
        protected NorneniaDataCorruptionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
        
        public NorneniaDataCorruptionException(object thrower, string expected, string current)
            : base(thrower, NorneniaException.MakeArgs(expected, current))
        { }

        #region Public Properties
        public string Expected
        {
            get
            {
                return this.args[0] as string;
            }
        }

        public string Current
        {
            get
            {
                return this.args[1] as string;
            }
        }
        #endregion
        
        #region NorneniaException Members

        /// <summary>
        /// Returns this class's own full name, the same name that the other exceptions in this
        /// namespace return from their overrides.
        /// </summary>
        protected override string ResourcePath()
        {
            return typeof(NorneniaDataCorruptionException).FullName;
        }

        #endregion
    }

}
