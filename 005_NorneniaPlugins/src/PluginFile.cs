/*
 * Reads one plugin file from disk: its bytes, name and last write time. It then fills AssemblyFQN
 * according to the FileType. Managed files are inspected inside a temporary AppDomain, which is
 * unloaded afterwards. Config files must parse as XML and are renamed after the plugin. Other
 * files keep their own file name. Plugin is excluded from XML serialization.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace Nornenia.Plugins
{
	[Serializable]
	public class PluginFile
	{
		private int id;
		private Plugin plugin;

		private string assemblyFQN;
		private string fileFullname;
		private string fileName;
		private byte[] fileContent;
		private DateTime fileLastModified;
		private FileType fileType;


		/// <summary>
		/// The parameterless constructor gives XmlSerializer a way to create the object; id -1 and
		/// MinValue mark unset values.
		/// </summary>
		public PluginFile()
		{
			this.id=-1;
			this.fileFullname = "";
			this.fileContent = null;
			this.fileLastModified = DateTime.MinValue;
		}

		public PluginFile(Plugin plugin, String fullfilename, FileType fileType) : this()
		{
			// The check runs before any field is set, so a missing path leaves no half-filled
			// object.
			if(!File.Exists(fullfilename))
			{
				throw new ArgumentException(string.Format("The file \"{0}\" doesn't exist!",fullfilename));

			}

			this.plugin = plugin;
			this.fileFullname = fullfilename;
			FileInfo info = new FileInfo(fullfilename);
			this.fileName = info.Name;
			this.fileLastModified = info.LastWriteTime;
			this.fileType = fileType;

			// get the filecontent of the file
			this.fileContent = File.ReadAllBytes(fullfilename);

			// get the single assembly fqn
			if(fileType == FileType.Managed)
			{
				AppDomain secondDomain = null;
				try
				{
					AppDomainSetup setup = new AppDomainSetup();
					// The new domain probes this directory, so dependencies next to the inspected
					// file can be resolved.
					setup.ApplicationBase = info.DirectoryName;
										
					secondDomain = AppDomain.CreateDomain("QueryDomain", null, setup);

					// The loader type is created from this library's own file inside the second
					// domain, so GetAssemblyFQN runs there.
					StringResources.AssemblyInspector loader = (StringResources.AssemblyInspector)secondDomain.CreateInstanceFromAndUnwrap(GetType().Assembly.Location, "Nornenia.Plugins.AssemblyLoader");
					assemblyFQN = loader.GetAssemblyFQN(fullfilename);
				}
				finally
				{
					// Unloading in finally frees the domain even if inspection throws; the null
					// check covers a failed CreateDomain.
					if(secondDomain!=null)
					{
						AppDomain.Unload(secondDomain);
					}					
				}
			}
			else if(this.fileType==Nornenia.Plugins.FileType.Config)
			{
				// The plugin name overrides both names, e.g. plugin "Foo" gives "Foo.xml" whatever
				// the file is called; plugin must not be null here.
				this.AssemblyFQN = this.plugin.Name + ".xml";
				this.FileName = this.plugin.Name + ".xml";
				try
				{
					// With no resolver, external entities are not fetched; the parsed document is
					// discarded, so only validity is checked.
					new System.Xml.XmlDocument { XmlResolver = null }.Load(fullfilename);
				}
				catch(Exception ex)
				{
					throw new Exception("The configfile is not valid!", ex);
				}
			}
			else
			{
				// Other file types use the bare file name with its extension, e.g. "native.dll".
				this.assemblyFQN = info.Name;

			}

		}



		[XmlAttribute]
		public string FileFullname
		{
			set { fileFullname = value; }
			get { return fileFullname; }
		}

		[XmlAttribute]
		public string FileName
		{
			set { fileName = value; }
			get { return fileName; }
		}

	
		[XmlAttribute]
		public string AssemblyFQN
		{
			set { assemblyFQN = value; }
			get { return assemblyFQN; }
		}


		public byte[] FileContent
		{
			set { fileContent = value; }
			get { return fileContent; }
		}

		[XmlAttribute]
		public FileType FileType
		{
			set { fileType = value; }
			get { return fileType; }
		}

		[XmlAttribute]
		public DateTime FileLastModified
		{
			set { fileLastModified = value; }
			get { return fileLastModified; }
		}
		
		[XmlIgnore]
		public Plugin Plugin
		{
			set { plugin = value; }
			get { return plugin; }
		}
		[XmlAttribute]
		public int Id
		{
			set { id = value; }
			get { return id; }
		}

	}
}
