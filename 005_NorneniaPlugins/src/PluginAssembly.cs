/*
 * Serializable record of one plugin assembly: its names, raw bytes, last-modified time and id.
 * XmlSerializer writes the string, date and id properties as attributes and the bytes as an
 * element, and leaves out the Plugin back-reference. Passing true to Obsolete makes any use of the
 * type a compile error.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;


namespace Nornenia.Plugins
{
	[Serializable]
	[Obsolete("Use the Nornenia.Plugins.PluginFile class instead!",true)]
	public class PluginAssembly
	{
		private int id;
		private Plugin plugin;

		private string assemblyFQN;
		private string assemblyName;
		private string assemblyFullname;
		private byte[] assemblyContent;
		private DateTime assemblyLastModified;


		internal PluginAssembly()
		{
			// Id starts at -1 until it is set; AssemblyName and AssemblyFQN stay null.
			this.id=-1;
			this.assemblyFullname = "";
			this.assemblyContent = null;
			this.assemblyLastModified = DateTime.MinValue;
		}



		[XmlAttribute]
		public string AssemblyFullname
		{
			set { assemblyFullname = value; }
			get { return assemblyFullname; }
		}

		[XmlAttribute]
		public string AssemblyName
		{
			set { assemblyName = value; }
			get { return assemblyName; }
		}


		[XmlAttribute]
		public string AssemblyFQN
		{
			set { assemblyFQN = value; }
			get { return assemblyFQN; }
		}


		/// <summary>
		/// With no XmlAttribute, XmlSerializer writes this array as a base64 element.
		/// </summary>
		public byte[] AssemblyContent
		{
			set { assemblyContent = value; }
			get { return assemblyContent; }
		}
		[XmlAttribute]
		public DateTime AssemblyLastModified
		{
			set { assemblyLastModified = value; }
			get { return assemblyLastModified; }
		}
		
		/// <summary>
		/// Not serialized, so after deserialization this is null until it is assigned.
		/// </summary>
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
