#region Using directives

using System;

using System.Reflection;
using System.Resources;
using System.Xml.Serialization;
using System.Text;

#endregion

namespace Nornenia {
	/// <summary>
	/// String that has a way to be translated based on resources, etc.
	/// </summary>
	[Serializable]
	public class LangString {

		private string resourceName;

		private object[] arguments;

		private string assemblyName;

		private string resourcePath;

		private const string RESOURCE_NAME = "Properties.Resources";

		/// <summary>
		/// Not serialized; after deserialization it is null and GetAssembly reloads it by
		/// assemblyName on first use.
		/// </summary>
		[NonSerialized]
		[XmlIgnore]
		private Assembly assembly;

		private LangString(string assemblyName, string resourcePath, string resourceName, object[] arguments) {
			// A null or empty name becomes this library's assembly name, so assemblyName is always
			// set after construction.
			if (string.IsNullOrEmpty(assemblyName))
				this.assemblyName = typeof(LangString).Assembly.GetName().Name;
			else
				this.assemblyName = assemblyName;
			this.resourceName = resourceName;
			this.resourcePath = resourcePath;
			this.arguments = arguments;
		}

		/// <summary>
		/// Builds the ResourceManager base name from format R1 with the assembly name and the
		/// resource path. When no path is given, R2 is used as the path.
		/// </summary>
		private string GetFullResource() {
			string sFormat = Resourcen.NorneniaException_R1;
			string sAssName = assemblyName;
			string res;
			if (!string.IsNullOrEmpty(resourcePath))
				res = resourcePath;
			else
				res = Resourcen.NorneniaException_R2;
			return string.Format(sFormat, sAssName, res);
		}

		/// <summary>
		/// Used only for the fallback text in ToString. A null array yields R6, and each null entry
		/// is shown as R4.
		/// </summary>
		private string ArgToString() {
			if (arguments != null) {
				StringBuilder build = new StringBuilder();
				foreach (object arg in arguments) {
					build.AppendFormat(Resourcen.NorneniaException_R3, arg == null ? Resourcen.NorneniaException_R4 : arg.ToString());
				}
				return build.ToString();
			}
			return Resourcen.NorneniaException_R6;

		}

		/// <summary>
		/// Loaded once and then cached. Assembly.Load throws if the name cannot be resolved.
		/// </summary>
		private Assembly GetAssembly() {
			if (assembly == null) {
				if (string.IsNullOrEmpty(assemblyName)) {
					assembly = typeof(LangString).Assembly;
				} else {
					assembly = Assembly.Load(assemblyName);
				}
			}
			return assembly;
		}

		/// <summary>
		/// caller must not be null, otherwise a NullReferenceException is thrown.
		/// </summary>
		private static string GetAssemblyName(object caller) {
			return caller.GetType().Assembly.GetName().Name;
		}

		/// <summary>
		/// Creates a LangString taken from the given resource path in the caller's assembly
		/// </summary>
		/// <param name="caller">The caller used for getting the assembly</param>
		/// <param name="resourcePath">The path to the resource file</param>
		/// <param name="resourceName">the name of the resource</param>
		/// <param name="arguments">the arguments needed for format</param>
		public static LangString CreateUseResPath(object caller, string resourcePath, string resourceName, params object[] arguments) {

			return new LangString(GetAssemblyName(caller), resourcePath, resourceName, arguments);
		}

		/// <summary>
		/// Creates a LangString taken from the exception resources in the caller's assembly
		/// </summary>
		/// <param name="caller">The caller used for getting the assembly</param>
		/// <param name="resourceName">The name of the resource</param>
		/// <param name="arguments">the arguments needed for format</param>
		public static LangString CreateUseExceptionPath(object caller, string resourceName, params object[] arguments) {
			return new LangString(GetAssemblyName(caller), ResourcePathConst.NORNENIA_EXCEPTIONS, resourceName, arguments);
		}

		/// <summary>
		/// Creates a LangString taken from the default resources in the caller's assembly
		/// </summary>
		/// <param name="caller">The caller used for getting the assembly</param>
		/// <param name="resourceName">The name of the resource</param>
		/// <param name="arguments">the arguments needed for format</param>
		public static LangString Create(object caller, string resourceName, params object[] arguments) {
			return new LangString(GetAssemblyName(caller), null, resourceName, arguments);
		}

		/// <summary>
		/// this creates a LangString which will use the assembly of this library
		/// </summary>
		/// <param name="resourceName">the name of the resource</param>
		/// <param name="arguments">the arguments needed for format</param>
		public static LangString CreateOwnRes(string resourceName, params object[] arguments) {
			return new LangString(null, null, resourceName, arguments);
		}

		/// <summary>
		/// This creates a LangString which will be taken out of the specified resource
		/// </summary>
		/// <param name="resourcePath"></param>
		/// <param name="resourceName"></param>
		/// <param name="arguments"></param>
		public static LangString CreateOwnResPath(string resourcePath, string resourceName, params object[] arguments) {
			return new LangString(null, resourcePath, resourceName, arguments);
		}

		/// <summary>
		/// Throws if idx is outside the arguments array.
		/// </summary>
		public object GetArg(int idx) {
			return arguments[idx];
		}

		/// <summary>
		/// Looks up the resource and formats it with the arguments
		/// </summary>
		/// <returns>The translated message</returns>
		public override string ToString() {
			// GetFullResource and GetAssembly run outside the try, so a load failure there escapes
			// ToString instead of producing the fallback text.
			ResourceManager rm = new ResourceManager(GetFullResource(), GetAssembly());
			try {
				// GetString returns null for an unknown name. Without arguments that null is
				// returned as is; with arguments string.Format throws and the catch produces the
				// fallback.
				string result = rm.GetString(resourceName);
				if (arguments != null) {
					result = StringFormat(result, arguments);
				}
				return result;
			} catch (Exception ex) {
				// Fallback text holds the resource name, the error message and every argument, so
				// nothing is lost when the lookup fails.
				return string.Format(Resourcen.NorneniaException_R5, resourceName, ex.Message, ArgToString());
			}
		}

		/// <summary>
		/// A null or empty args returns format untouched, so braces in it are not parsed. Null
		/// entries become R4 and exceptions become their Message; for example, {null, new
		/// Exception("x")} is formatted as {R4, "x"}.
		/// </summary>
		internal static string StringFormat(string format, object[] args) {
			if (args == null || args.Length == 0)
				return format;
			object[] resArgs = new object[args.Length];
			for (int i = 0; i < resArgs.Length; i++) {
				if (args[i] == null)
					resArgs[i] = Resourcen.NorneniaException_R4;
				else {
					if (args[i] is Exception)
						resArgs[i] = ((Exception)args[i]).Message;
					else
						resArgs[i] = args[i];
				}
			}
			return string.Format(format, resArgs);
		}
	}
}
