#region Using directives

using System;

using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Resources;

#endregion

namespace Nornenia {
	[Serializable]
	public class NorneniaKeyNotFoundException : KeyNotFoundException {
		/// <summary>
		/// Sole source of the message; serialized under key R14, which must match the
		/// deserialization constructor.
		/// </summary>
		private LangString errInfo;

		protected NorneniaKeyNotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
			this.errInfo = (LangString)info.GetValue(Resourcen.NorneniaException_R14, typeof(LangString));
		}

		/// <summary>
		/// Creates a KeyNotFoundException with errInfo as info message
		/// </summary>
		/// <param name="errInfo">The message</param>
		public NorneniaKeyNotFoundException(LangString errInfo) {
			this.errInfo = errInfo;
		}

		/// <summary>
		/// Creates a KeyNotFoundException with errInfo as info message
		/// </summary>
		/// <param name="ex">the inner exception</param>
		/// <param name="errInfo">The message</param>
		public NorneniaKeyNotFoundException(Exception ex, LangString errInfo)
			: base(null, ex) {
			this.errInfo = errInfo;
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue(Resourcen.NorneniaException_R14, errInfo);
		}

		public override string Message {
			get {
				// Always taken from errInfo, so a null errInfo makes Message throw.
				return errInfo.ToString();
			}
		}
	}
}
