using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public partial class AttachmentViewController
    {
        /// <summary>
        /// Selects the document type the file's extension names; false when no listed type
        /// matches.
        /// </summary>
        private bool PopulateDocumentType(string fileName)
        {
            return PopulateDocumentType(DocumentTypeManager.GetDocumentTypeFromExtension(fileName));
        }

        /// <summary>
        /// Selects the listed document type of that kind; false when none is listed.
        /// </summary>
        private bool PopulateDocumentType(DocumentConnectionType documentType)
        {
            var nodes = tcDocumentTypes.ArrangedObjects.Children;

            for (var i = 0; i < nodes.Length; i++)
            {
                if (((nodes[i].RepresentedObject as TreeNode)?.ContentObject as TypeDescriptorView)?.TypeDescriptor is DocumentTypeDescriptor descriptor &&
                    DocumentTypeDescriptor.ToConnectionDocumentType(descriptor.TypeValue) == documentType)
                {
                    tcDocumentTypes.SelectionIndexPath = NSIndexPath.FromIndex((nuint)i);
                    return true;
                }
            }

            return false;
        }
    }
}
