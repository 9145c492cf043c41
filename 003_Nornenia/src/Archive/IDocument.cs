using System.Collections.Generic;

namespace Nornenia.Archive
{
	/// <summary>
	/// The description of a document: its id, version, check-out state and properties.
	/// </summary>
	public interface IDocumentDescription
	{
		EID Eid { get; }

		int Version { get; }

		bool IsShelvedVersion { get; }

		CheckOutStatus CheckOutStatus { get; set; }

		IDictionary<string, IDescValue> UserProps { get; }
	}

	/// <summary>
	/// A document with its contents.
	/// </summary>
	public interface IDocument : IDocumentDescription
	{
		IList<IContent> Contents { get; }

		IContent GetContentByID(string conId);
	}

	/// <summary>
	/// One content of a document: its file, properties and extensions.
	/// </summary>
	public interface IContent
	{
		string ConId { get; }

		int Version { get; }

		ContentType ContentType { get; set; }

		INorneniaFileInfo File { get; }

		IDictionary<string, IDescValue> UserProps { get; }

		IList<IExtension> Extensions { get; }

		bool Changed { get; }

		int Order { get; set; }

		int ColdformFile { get; set; }
	}

	/// <summary>
	/// A file attached to a content, such as an annotation or an OCR text.
	/// </summary>
	public interface IExtension
	{
		string ExtId { get; }

		int ExtVer { get; }

		ExtensionType ExType { get; set; }

		INorneniaFileInfo File { get; }

		bool IsNew { get; }

		bool Changed { get; }
	}
}
