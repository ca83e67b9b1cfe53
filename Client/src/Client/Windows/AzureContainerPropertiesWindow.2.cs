/*
 * Shows an Azure blob container's name in a modal dialog with a combo box of public access levels,
 * and a description label that follows the chosen level. The builder-bound fields are filled by
 * the other part of the class, and OnContainerChange reads the combo through
 * SelectedBlobContainerPublicAccessType to choose the description text.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;


namespace Client.Windows
{
    public partial class AzureContainerPropertiesWindow : BaseModalDialog
    {
        [UI] private readonly Gtk.Entry txtName = null;
        [UI] private readonly Gtk.ComboBox cbACL = null;
        [UI] private readonly Gtk.ListStore storeACL = null;
        [UI] private readonly Gtk.Label lblDescription = null;
        [UI] private readonly Gtk.Button butOk = null;

        public AzureContainerPropertiesWindow(BlobContainerClient blobContainer) : this(blobContainer, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/AzureContainerPropertiesWindow.cs"))
        {
        }

        public BlobContainerClient BlobContainer { get; private set; }

        /// <summary>
        /// Reads the active combo entry as a PublicAccessType from the Azure Storage Blobs library.
        /// </summary>
        public PublicAccessType SelectedBlobContainerPublicAccessType => cbACL.GetSelectedValue<PublicAccessType>();

        public void OnContainerChange(object sender, EventArgs args)
        {
            // Each of the three access levels gets its own description; any other value clears the
            // label.
            lblDescription.Text = SelectedBlobContainerPublicAccessType switch
            {
                PublicAccessType.Blob => UIResources.lblPublicReadAccessForBlobsOnlyDescription,
                PublicAccessType.BlobContainer => UIResources.lblFullPublicReadAccessDescription,
                PublicAccessType.None => UIResources.lblNoPublicReadAccessDescription,
                _ => string.Empty
            };
        }
    }
}
