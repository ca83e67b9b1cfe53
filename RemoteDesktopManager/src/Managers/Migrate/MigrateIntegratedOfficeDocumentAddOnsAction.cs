/*
 * Converts an application entry whose subtype matches one fixed identifier into a Document entry.
 * The file name and data mode are read from the add-on XML, and the document type is chosen from
 * the file's extension. Any other entry returns false and is left unchanged.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    public class MigrateIntegratedOfficeDocumentAddOnsAction : MigrateConnectionAction
    {
        public override bool Migrate(Connection connection)
        {
            if (connection.ConnectionType != ConnectionType.Application ||
                !connection.ConnectionSubType.Equals("1619150F-6EF6-4850-98F7-5E335B72DFB2", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Once the type is Document and the subtype is empty, a later run fails the guard
            // above and returns false.
            connection.ConnectionType = ConnectionType.Document;
            connection.ConnectionSubType = string.Empty;

            var asAddOn = OfficeConfiguration.FromXml(connection.AddOn.Properties);
            connection.Document.DocumentType = DocumentTypeManager.GetDocumentTypeFromExtension(asAddOn.Filename);
            connection.Document.Filename = asAddOn.Filename;
            connection.Document.DocumentDataMode = asAddOn.DocumentDataMode;
            // The add-on XML is dropped only after its file name and data mode have been copied
            // onto the document settings.
            connection.AddOn.Properties = string.Empty;
            return true;
        }
    }
}
