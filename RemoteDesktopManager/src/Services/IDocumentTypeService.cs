/*
 * Declares the document type service: finding descriptors by file name or connection, mapping file
 * extensions to DocumentConnectionType, building file filters, exporting document content as
 * bytes, text or string, and preparing a document for opening. It also satisfies both
 * IBaseConnectionTypeService contracts and IService.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IDocumentTypeService : IBaseConnectionTypeService<DocumentConnectionType, DocumentTypeDescriptor>, IBaseConnectionTypeService, IService
	{
		byte[] ExportDocumentToBytes(Connection connection);
		string ExportDocumentToText(Connection connection);
		string ExportDocumentToString(Connection connection);
		DocumentTypeDescriptor Find(string fileName);
		DocumentTypeDescriptor Find(Connection connection);
		DocumentConnectionType GetDocumentTypeFromExtension(string fileName);
        string[] GetFilter(DocumentConnectionType documentConnectionType, string connectionSubType);
		string[] GetFilter(Connection connection);
        string GetTypeID(DocumentConnectionType connectionType, string connectionSubType);
		bool IsEditor(Connection connection);
		bool IsEmbeddedDataInAttachment(Connection connection);
		/// <summary>
		/// tempDocumentReadOnly defaults to true, so a caller wanting the other behaviour must pass
		/// false.
		/// </summary>
		string PrepareDocument(Connection connection, bool tempDocumentReadOnly = true);

		void SetReadOnlyStateOnOpen(Connection connection, string filename, OpenConnectionMode openConnectionMode);
	}
}
