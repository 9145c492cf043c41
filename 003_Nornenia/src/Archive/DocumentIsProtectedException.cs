/*
 * Two exceptions for documents that cannot be changed: one carries a document EID and a retention
 * date, the other an EID with expected and actual last-modified times. Each constructor packs its
 * values through NorneniaException.MakeArgs, and each property reads the inherited args array by
 * position in that same order. Changing the argument order in a constructor therefore means
 * changing the property indices too. Both override ResourcePath to return
 * NorneniaDataCorruptionException's full name instead of their own.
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
    public class DocumentIsProtectedException : NorneniaException
    {
        #region Serialization Constructors
        /// <summary>
        /// Rebuilds the exception during deserialization by passing the stored state to the base
        /// constructor.
        /// </summary>
        public DocumentIsProtectedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion

        public DocumentIsProtectedException(object thrower, EID eid, DateTime retentionDate)
            : base(thrower, NorneniaException.MakeArgs(eid, retentionDate))
        { }

        #region Public Properties
        public EID Eid
        {
            get
            {
                // The 'as' cast yields null if slot 0 is not an EID, while EidString calls
                // ToString and throws if the slot is null.
                return this.args[0] as EID;
            }
        }

        public string EidString
        {
            get
            {
                return this.args[0].ToString();
            }
        }

        public DateTime RetentionDate
        {
            get
            {
                // An unboxing cast, so it throws InvalidCastException if slot 1 does not hold a
                // DateTime.
                return (DateTime)this.args[1];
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

    [Serializable]
    public class DocumentIsModifiedException : NorneniaException
    {
        #region Serialization Constructors
        public DocumentIsModifiedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion

        /// <summary>
        /// Slots are eid at 0, expectedLastModified at 1 and actualLastModified at 2, which the
        /// properties below rely on.
        /// </summary>
        public DocumentIsModifiedException(object thrower, EID eid, DateTime expectedLastModified, DateTime actualLastModified)
            : base(thrower, NorneniaException.MakeArgs(eid, expectedLastModified, actualLastModified))
        { }

        #region Public Properties
        public EID Eid
        {
            get
            {
                return this.args[0] as EID;
            }
        }

        public string EidString
        {
            get
            {
                return this.args[0].ToString();
            }
        }

        public DateTime ExpectedLastModified
        {
            get
            {
                return (DateTime)this.args[1];
            }
        }

        public DateTime ActualLastModified
        {
            get
            {
                // Reads slot 2, the third value passed to MakeArgs.
                return (DateTime)this.args[2];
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
