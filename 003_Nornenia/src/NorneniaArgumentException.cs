#region Using directives

using System;

using System.Runtime.Serialization;
using System.Resources;

#endregion

namespace Nornenia {
	[Serializable]
	public class NorneniaArgumentException : System.ArgumentException {

		/// <summary>
		/// Sole source of the message; serialized under key R14.
		/// </summary>
		private LangString errInfo;

		protected NorneniaArgumentException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
			this.errInfo = (LangString)info.GetValue(Resourcen.NorneniaException_R14, typeof(LangString));
		}

		/// <summary>
		/// Creates an aka Argument Exception with errInfo as info message and paraName as name for the parameter
		/// </summary>
		/// <param name="paraName">The parameter that was not ok</param>
		/// <param name="errInfo">The message</param>
		public NorneniaArgumentException(string paraName, LangString errInfo)
			: base(null, paraName) {
			this.errInfo = errInfo;
		}

		/// <summary>
		/// Creates an aka Argument Exception with errInfo as info message and paraName as name for the parameter
		/// </summary>
		/// <param name="ex">the inner exception</param>
		/// <param name="paraName">The parameter that was not ok</param>
		/// <param name="errInfo">The message</param>
		public NorneniaArgumentException(Exception ex, string paraName, LangString errInfo)
			: base(null, paraName, ex) {
			this.errInfo = errInfo;
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue(Resourcen.NorneniaException_R14, errInfo);
		}

		public override string Message {
			get {
				// A null errInfo throws here. With a parameter name, the text and name are
				// combined through a resource format.
				if (string.IsNullOrEmpty(this.ParamName))
					return this.errInfo.ToString();
				else
					return string.Format(Nornenia.Archive.API.Properties.Resources.NorneniaArgumentException, errInfo.ToString(), ParamName);
			}
		}
	}
}
