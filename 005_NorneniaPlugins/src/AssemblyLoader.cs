using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Nornenia.Plugins.StringResources
{
	/// <summary>
	/// Inspects assemblies; lives in the domain that loads them and is called through a proxy.
	/// </summary>
	public abstract class AssemblyInspector : MarshalByRefObject
	{
		/// <summary>
		/// Returns the full name of the managed assembly in the file <paramref name="path"/>.
		/// </summary>
		public abstract string GetAssemblyFQN(string path);
	}
}

namespace Nornenia.Plugins
{
	/// <summary>
	/// Loads a plugin's assemblies in the domain it was created in (a plugin's own domain, a
	/// throw-away query domain, or the host's domain), lists their types and creates objects.
	/// </summary>
	public class AssemblyLoader : StringResources.AssemblyInspector
	{
		private readonly Dictionary<string, Assembly> assemblies = new Dictionary<string, Assembly>();

		public override string GetAssemblyFQN(string path)
		{
			return Load(path).FullName;
		}

		/// <summary>
		/// Loads the assemblies <paramref name="paths"/> and returns the assembly qualified names
		/// of their types that derive from or implement the type <paramref name="baseTypeName"/>;
		/// with <paramref name="instantiable"/> only classes that are not abstract.
		/// </summary>
		public string[] GetTypes(string[] paths, string baseTypeName, bool instantiable)
		{
			Type baseType = Type.GetType(baseTypeName, true);
			return paths.Select(Load).SelectMany(a => a.GetTypes())
				.Where(t => baseType.IsAssignableFrom(t) && (!instantiable || (t.IsClass && !t.IsAbstract)))
				.Select(t => t.AssemblyQualifiedName).ToArray();
		}

		/// <summary>
		/// Creates an object of the type <paramref name="assemblyQualifiedName"/> from a loaded assembly.
		/// </summary>
		public object CreateObject(string assemblyQualifiedName)
		{
			int comma = assemblyQualifiedName.IndexOf(',');
			string assemblyName = assemblyQualifiedName.Substring(comma + 1).Trim();
			Assembly assembly = assemblies.Values.First(a => a.FullName == assemblyName);
			return Activator.CreateInstance(assembly.GetType(assemblyQualifiedName.Substring(0, comma), true));
		}

		private Assembly Load(string path)
		{
			if (!assemblies.TryGetValue(path, out Assembly assembly))
			{
				assembly = Assembly.LoadFrom(path);
				assemblies[path] = assembly;
			}
			return assembly;
		}

		public override object InitializeLifetimeService()
		{
			// lives as long as its domain or its plugin
			return null;
		}
	}
}
