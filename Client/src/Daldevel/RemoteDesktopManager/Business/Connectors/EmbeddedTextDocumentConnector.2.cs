/*
 * Holds two connectors that show text documents in an embedded EmbeddedTextView, one for plain
 * text and one for RTF, each declared for embedded and non-embedded requests. Each builds the view
 * from the document's exported content and sets the view's Connection. Each turns any exception
 * into the invalid document message and a null result.
 */
using Client;
using Client.Interfaces;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using System.IO;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(TextPlainDocumentTypeDescriptor), embedded: true)]
    [ConnectorForConnectionTypeDescriptor(typeof(TextPlainDocumentTypeDescriptor), embedded: false)]
    public class EmbeddedTextDocumentConnector : EmbeddedConnector
    {
        public EmbeddedTextDocumentConnector(ConnectionEngine engine) : base(engine) { }

        protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
        {
            try
            {
                // For file-mode documents this is the path checked below; other modes skip the
                // existence check.
                string filename = result.Connection.Document.Filename;

                if (result.Connection.Document.DocumentDataMode == DocumentDataMode.File && !File.Exists(filename))
                {
                    Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.FileNotFound, filename), false);
                    return null;
                }

                // The read-only state is set from the entry, the file name and the open mode
                // before the content is exported and the view created.
                DocumentTypeService.SetReadOnlyStateOnOpen(result.Connection, filename, result.OpenConnectionMode);

                EmbeddedTextView view = new EmbeddedTextView(result, DocumentTypeService.ExportDocumentToText(result.Connection));

                // The view's Connection is assigned here in addition to the result passed to the
                // constructor.
                view.Connection = result.Connection;

                return view;
            }
            catch
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.InvalidTextRtfDocument, false);
                return null;
            }
        }
    }

    /// <summary>
    /// The RTF counterpart has no existence check and no read-only step.
    /// </summary>
    [ConnectorForConnectionTypeDescriptor(typeof(TextRtfDocumentTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(TextRtfDocumentTypeDescriptor), embedded: true)]
    public class EmbeddedTextRtfDocumentConnector : EmbeddedConnector
    {
        public EmbeddedTextRtfDocumentConnector(ConnectionEngine engine) : base(engine) { }

        protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
        {
            try
            {
                EmbeddedTextView view;

                // File-mode documents are exported as a string and other modes as bytes; both go
                // to the same view type.
                if (result.Connection.Document.DocumentDataMode == DocumentDataMode.File)
                {
                    view = new EmbeddedTextView(result, DocumentTypeService.ExportDocumentToString(result.Connection));
                }
                else
                {
                    view = new EmbeddedTextView(result, DocumentTypeService.ExportDocumentToBytes(result.Connection));
                }

                view.Connection = result.Connection;

                return view;
            }
            catch
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.InvalidTextRtfDocument, false);
                return null;
            }
        }
    }
}
