/*
 * Opens HTML editor documents in an embedded editor for both embedded and non-embedded requests,
 * feeding the view with the document exported as bytes.
 */
using Client;
using Client.Interfaces;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using System;

using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(HtmlEditorDocumentTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(HtmlEditorDocumentTypeDescriptor), embedded: true)]
    public class EmbeddedHTMLEditorDocumentConnector : EmbeddedConnector
    {
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            try
            {
                // Export and view construction share one try block. A failure in either shows the
                // invalid document message and returns null, which cancels the connection; the
                // exception itself is discarded.
                return new EmbeddedHTMLEditorView(result, DocumentTypeService.ExportDocumentToBytes(result.Connection));
            }
            catch (Exception)
            {
                UIService.ShowErrorMessage(MsgResources.InvalidTextRtfDocument, false);
                return null;
            }
        }
    }

}
