using Daldevel.RemoteDesktopManager.Update;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Default is 0. The members after it are sequential, so new ones go at the end.
	/// </summary>
	[ProductFeatureTarget]
	public enum DocumentConnectionType
	{
		Default = 0,
		Word,
		Excel,
		PowerPoint,
		Image,
		Visio,
		OneNote,
		PDF,
		Certificate,
		Text,
		PhoneBook,
		PrivateKey,
		Email,
		Spreadsheet,
		RichText,
		Video,
		Html,
        HtmlEditor,

        DataSourceConfiguration,

        TextPlain,
        TextEditor,
        Blob,
        Documentation,
        DocumentationAttachment,
        HtmlString,
        None,
        RDD,
        Standard,
        Template,
        WebPage,
        Xml,
        // The macOS document kind the GTK dashboard of another version names.
        AppleNotes,
        // The document kinds the Linux front end's action states name.
        Handbook,
        Credital,
        // The document kinds the GTK document page saves without a file (a group's, a link's) and keeps in the XML (KeePass).
        Group,
        Link,
        KeePassKdbx,
        // The document kinds the macOS document editor keeps with the entry, with no linked file to check.
        EmbeddedFile,
        AttachmentFile,
        Pdf = PDF,
        Phonebook = PhoneBook,
    }

	/// <summary>
	/// Link is 0, so an unset value means the document is linked rather than embedded.
	/// </summary>
	[ProductFeatureTarget]
	public enum DocumentDataMode
	{
		Link = 0,
		EmbeddedInConnection,
		EmbeddedInAttachment,
		Url,
		Database,
		Embedded,
		File,
		AttachedFilePath,
		// The text document's modes that the macOS document editor offers, and its "no mode chosen".
		Text,
		EmbeddedText,
		None,
		// The data modes the Linux front end's ActionManager names (offline copies, a new embedded document).
		OfflineFileOfflineDatabase,
		NewEmbedded,
		OfflineConnectionFile,
	}
}
