#region Using directives

using System;

using System.Runtime.Serialization;
using System.Reflection;
using System.Resources;
using System.Diagnostics;
using System.Text;

#endregion

namespace Nornenia {
	/// <summary>
	/// This class has to be used if you want to define your own exceptions with already preset texts. The static <see cref="ResourcePathConst.NORNENIA_EXCEPTIONS"/> can be used as path in the if
	/// you dont have a client side specific path, since this path is supposed to include a bundle of common exceptions
	/// </summary>
	[Serializable]
	public abstract class NorneniaException :
		System.ApplicationException {

		/// <summary>
		/// Cached text. While args is non-null it is recomputed on every Message read; LockMessage
		/// freezes it.
		/// </summary>
		private string msg;

		protected object[] args;

		/// <summary>
		/// Creates a NorneniaException
		/// </summary>
		protected NorneniaException() {
		}

		/// <summary>
		/// Creates a NorneniaException with <paramref name="message"/>
		/// </summary>
		/// <param name="message">the message of the exception</param>
		protected NorneniaException(string message)
			: base(message) {
			msg = message;
		}

		/// <summary>
		/// Creates a NorneniaException wrapping <paramref name="innerException"/>
		/// </summary>
		/// <param name="innerException">The original exception to be wrapped</param>
		protected NorneniaException(Exception innerException)
			: base("", innerException) {
		}

		/// <summary>
		/// Creates a NorneniaException with <paramref name="message"/> wrapping <paramref name="innerException"/>
		/// </summary>
		/// <param name="message">the message of the exception</param>
		/// <param name="innerException">the original exception to be wrapped</param>
		protected NorneniaException(string message, Exception innerException)
			: base(message, innerException) {
			msg = message;
		}

		/// <summary>
		/// The message is taken from the resources, using the name of the exception type.
		/// </summary>
		/// <param name="source">The instance that the NorneniaException wraps</param>
		protected NorneniaException(object source) {
			// A null source gives Source R7, unlike GetSource, which falls back to this
			// exception's type name.
			if (source == null)
				this.Source = Resourcen.NorneniaException_R7;
			else
				this.Source = source.GetType().FullName;
		}

		/// <summary>
		/// The message is taken from the resources, using the name of the exception type.
		/// </summary>
		/// <param name="source">The instance that the NorneniaException wraps</param>
		/// <param name="args"></param>
		protected NorneniaException(object source, object[] args) {
			if (source == null)
				this.Source = Resourcen.NorneniaException_R7;
			else
				this.Source = source.GetType().FullName;
			this.args = args;
		}

		/// <summary>
		/// The message is taken from the resources, using the name of the exception type.
		/// </summary>
		/// <param name="args">the arguments needed for format</param>
		protected NorneniaException(object[] args) {
			this.args = args;
		}

		/// <summary>
		/// Creates a NorneniaException initialising wit <paramref name="message"/>
		/// </summary>
		/// <param name="message">the message of the exception</param>
		protected NorneniaException(object source, string message)
			: base(message) {
			msg = message;
			Source = GetSource(source);
		}

		/// <summary>
		/// Creates a NorneniaException wrapping <paramref name="innerException"/>
		/// </summary>
		/// <param name="innerException">The original exception to be wrapped</param>
		protected NorneniaException(object source, Exception innerException)
			: base("", innerException) {
			Source = GetSource(source);
		}

		/// <summary>
		/// Creates a NorneniaException wrapping <paramref name="innerException"/>
		/// </summary>
		/// <param name="innerException">The original exception to be wrapped</param>
		protected NorneniaException(object source, Exception innerException, params object[] args)
			: base("", innerException) {
			Source = GetSource(source);
			this.args = args;
		}

		/// <summary>
		/// Creates a NorneniaException with <paramref name="message"/> wrapping <paramref name="innerException"/>
		/// </summary>
		/// <param name="message">the message of the exception</param>
		/// <param name="innerException">the original exception to be wrapped</param>
		protected NorneniaException(object source, string message, Exception innerException)
			: base(message, innerException) {
			msg = message;
			Source = GetSource(source);
		}

		/// <summary>
		/// Keys R8 and R9 must match the ones written in GetObjectData.
		/// </summary>
		protected NorneniaException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
			msg = info.GetString(Resourcen.NorneniaException_R8);
			args = (object[])info.GetValue(Resourcen.NorneniaException_R9, typeof(object[]));
		}

		public override string Message {
			get {
				// A message given at construction is ignored whenever args is set; the resource
				// text wins.
				if (msg == null || msg == "" || args != null) {
					try {
						// Base name is the subclass assembly name plus R15 plus ResourcePath().
						// The key is the short type Name, not FullName, so each exception type
						// needs its own entry.
						ResourceManager rm = new ResourceManager(GetType().Assembly.GetName().Name + Resourcen.NorneniaException_R15 + ResourcePath(), GetType().Assembly);
						string result = rm.GetString(GetType().Name);
						// Without args the lookup result is not stored, so it is looked up again
						// on each read. A missing entry then returns null.
						if (args != null) {
							result = LangString.StringFormat(result, args);
							msg = result;
						}
						return result;
					} catch (Exception ex) {
						// The fallback is stored in msg, but while args is set the next read
						// retries the lookup.
						Trace.Write(Resourcen.NorneniaException_R10 + ex.Message);
						StringBuilder sb = new StringBuilder();
						sb.Append(GetType().Name);
						sb.Append(Resourcen.NorneniaException_R11);
						if (args != null) {
							sb.Append(string.Join(Resourcen.NorneniaException_R12, args));
						} else {
							sb.Append(Resourcen.NorneniaException_R13);
						}
						sb.Append(Resourcen.NorneniaException_R16);
						return (msg = sb.ToString());
					}
				}
				return msg;
			}
		}

		/// <summary>
		/// args is serialized as is, so every argument must itself be serializable or serialization
		/// fails.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue(Resourcen.NorneniaException_R8, msg);
			info.AddValue(Resourcen.NorneniaException_R9, args);
		}

		/// <summary>
		/// Create a collection of arguments to the LangNorneniaException Constructor
		/// </summary>
		/// <param name="args"></param>
		/// <returns>the given arguments</returns>
		public static object[] MakeArgs(params object[] args) {
			// Returns the same array instance, not a copy.
			return args;
		}

		/// <summary>
		/// Resolves the text once and drops args, so later reads return the stored text and the
		/// arguments are no longer serialized.
		/// </summary>
		public void LockMessage() {
			msg = Message;
			args = null;
		}

		protected string GetSource(object sourceObj) {
			if (sourceObj != null)
				return sourceObj.GetType().FullName;
			else
				return GetType().FullName;
		}

		/// <summary>
		/// Override to read the messages from another resource file in the subclass assembly.
		/// </summary>
		protected virtual string ResourcePath() {
			return ResourcePathConst.NORNENIA_EXCEPTIONS;
		}

	}
}
