using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nornenia.Utils;

namespace Nornenia.Plugins
{
	/// <summary>
	/// A plugin of a host: one row in the plugin table and its files in the plugin file table.
	/// Loading writes the files into the plugin's folder; the plugin's types are then taken from
	/// its managed files, in the host's domain or, with <see cref="ExecuteInAppDomain"/>, in a
	/// domain of its own.
	/// </summary>
	[Serializable]
	public partial class Plugin
	{
		[NonSerialized] private AppDomain domain;
		[NonSerialized] private AssemblyLoader loader;
		[NonSerialized] private DelayedFileSystemWatcher watcher;

		/// <summary>
		/// Raised before the plugin's types are released because its folder changed.
		/// </summary>
		[field: NonSerialized] public event EventHandler OnBeforeStop;

		/// <summary>
		/// Raised after the plugin's types were released; new objects come from the reloaded files.
		/// </summary>
		[field: NonSerialized] public event EventHandler OnAfterStop;

		private Plugin()
		{
			ID = -1;
			Files = new List<PluginFile>();
		}

		/// <summary>
		/// A new plugin of the host of <paramref name="context"/>, built for the current runtime.
		/// </summary>
		public Plugin(PluginContext context) : this()
		{
			Runtime = PluginManager.GetCurrentRuntime();
		}

		/// <summary>row id; -1 until saved</summary>
		public int ID { get; private set; }

		/// <summary>unique name space of the plugin (at most 30 characters)</summary>
		public string InternalID { get; set; }

		public string Name { get; set; }

		/// <summary>raised by each save</summary>
		public int Version { get; private set; }

		public bool ExecuteInAppDomain { get; set; }

		public bool Active { get; set; }

		public FrameworkRuntime Runtime { get; set; }

		/// <summary>
		/// Folder of the plugin's files, rooted or below the context's plugin directory.
		/// </summary>
		public string Path { get; set; }

		public List<PluginFile> Files { get; private set; }

		/// <summary>
		/// Full name of the plugin's config file once loaded; null if it has none.
		/// </summary>
		public string ConfigFile => Files.FirstOrDefault(f => f.FileType == FileType.Config)?.FileFullname;

		public IEnumerable<PluginFile> OtherFilesOnly => Files.Where(f => f.FileType == FileType.Other);

		public bool IsRuntimeCompatible(FrameworkRuntime runtime)
		{
			return Runtime == FrameworkRuntime.Any || Runtime == runtime;
		}

		/// <summary>
		/// Watches the plugin's folder: a change releases the plugin's types between
		/// <see cref="OnBeforeStop"/> and <see cref="OnAfterStop"/>.
		/// </summary>
		public bool Watch
		{
			get { return watcher != null; }
			set
			{
				if (value && watcher == null)
				{
					watcher = new DelayedFileSystemWatcher(Path, "*", 1000);
					watcher.DelayedChange += (sender, e) => Restart();
					watcher.EnableRaisingEvents = true;
				}
				else if (!value && watcher != null)
				{
					watcher.Dispose();
					watcher = null;
				}
			}
		}

		/// <summary>
		/// Creates an object of a type that <c>GetAvailableTypes</c> returned.
		/// </summary>
		public T GetObject<T>(string typeName)
		{
			return (T)GetLoader().CreateObject(typeName);
		}

		/// <summary>
		/// Ends watching and releases the plugin's types (unloads its domain).
		/// </summary>
		public void Stop()
		{
			Watch = false;
			Release();
		}

		private void Restart()
		{
			OnBeforeStop?.Invoke(this, EventArgs.Empty);
			Release();
			OnAfterStop?.Invoke(this, EventArgs.Empty);
		}

		private void Release()
		{
			loader = null;
			if (domain != null)
			{
				AppDomain.Unload(domain);
				domain = null;
			}
		}

		private AssemblyLoader GetLoader()
		{
			if (loader == null)
			{
				if (ExecuteInAppDomain)
				{
					// the host's folder stays the base, so the plugin's types find the host's assemblies
					AppDomainSetup setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory };
					domain = AppDomain.CreateDomain(InternalID ?? Name, null, setup);
					loader = (AssemblyLoader)domain.CreateInstanceFromAndUnwrap(typeof(AssemblyLoader).Assembly.Location, typeof(AssemblyLoader).FullName);
				}
				else
				{
					loader = new AssemblyLoader();
				}
			}
			return loader;
		}

		/// <summary>
		/// Writes the files into the plugin's folder below <paramref name="pluginDirectory"/>;
		/// a file already there with the same time stamp is kept unless <paramref name="force"/>.
		/// </summary>
		private void WriteFiles(string pluginDirectory, bool force)
		{
			if (string.IsNullOrEmpty(Path))
				Path = $"{Name}_{ID}";
			if (!System.IO.Path.IsPathRooted(Path))
				Path = System.IO.Path.Combine(pluginDirectory, Path);
			Directory.CreateDirectory(Path);

			foreach (PluginFile file in Files)
			{
				string target = System.IO.Path.Combine(Path, file.FileName);
				if (force || !File.Exists(target) || File.GetLastWriteTime(target) != file.FileLastModified)
				{
					File.WriteAllBytes(target, file.FileContent);
					File.SetLastWriteTime(target, file.FileLastModified);
				}
				file.FileFullname = target;
			}
		}
	}
}
