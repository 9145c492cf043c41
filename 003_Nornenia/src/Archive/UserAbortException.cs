/*
 * An exception that carries no data values, built from an optional message that is passed straight
 * to the base constructor. Like its neighbours, it returns NorneniaDataCorruptionException's full
 * name from ResourcePath.
 */
using System;
using System.Runtime.Serialization;

namespace Nornenia.Archive
{
    [Serializable]
    public class UserAbortException : NorneniaException
    {
        #region Serialization Constructors
        public UserAbortException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion

        public UserAbortException(string message)
            : base(message)
        {
        }

        public UserAbortException()
            : base()
        { }

        #region NorneniaException Members

        protected override string ResourcePath()
        {
            return typeof(NorneniaDataCorruptionException).FullName;
        }

        #endregion
    }

}
