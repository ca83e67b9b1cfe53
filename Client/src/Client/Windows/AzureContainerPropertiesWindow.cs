/*
 * Shows a blob container's name and its public access level as read from the container's access
 * policy, with a description that follows the selected level. The constructor calls
 * OnContainerChange once, so the label matches the initial value before the user changes the
 * combo. Callers read the container and the chosen level back through the two public properties.
 */
using Client.Utils;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;

namespace Client.Windows
{
	public partial class AzureContainerPropertiesWindow : BaseModalDialog
	{
		[UI] private readonly Entry txtName = null;
		[UI] private readonly ComboBox cbACL = null;
		[UI] private readonly ListStore storeACL = null;
		[UI] private readonly Label lblDescription = null;
		[UI] private readonly Button butOk = null;

		public AzureContainerPropertiesWindow(BlobContainerClient blobContainer) : this(blobContainer, Helpers.BuilderHelper.CreateBuilder())
		{
		}

		/// <summary>
		/// The container's name, and its public access level as the container's access policy has it.
		/// </summary>
		private AzureContainerPropertiesWindow(BlobContainerClient blobContainer, Builder builder) : base(builder.GetRawOwnedObject(nameof(AzureContainerPropertiesWindow)))
		{
			builder.Autoconnect(this);
			Helpers.BuilderHelper.Translate(this);

			BlobContainer = blobContainer;
			txtName.Text = blobContainer.Name;
			// GetAccessPolicy queries the storage service while the window is being built, and its
			// BlobPublicAccess value selects the combo's starting entry.
			cbACL.PopulateLocalized(blobContainer.GetAccessPolicy().Value.BlobPublicAccess);
			OnContainerChange(this, EventArgs.Empty);
		}

		public BlobContainerClient BlobContainer { get; private set; }

		public PublicAccessType SelectedBlobContainerPublicAccessType
		{
			get
			{
				return cbACL.GetSelectedValue<PublicAccessType>(-1);
			}
		}

		public void OnContainerChange(object sender, EventArgs args)
		{
			// Any level other than the three listed leaves the description empty.
			lblDescription.Text = this.SelectedBlobContainerPublicAccessType switch
			{
				PublicAccessType.BlobContainer => UIResources.lblFullPublicReadAccessDescription,
				PublicAccessType.Blob => UIResources.lblPublicReadAccessForBlobsOnlyDescription,
				PublicAccessType.None => UIResources.lblNoPublicReadAccessDescription,
				_ => string.Empty,
			};
		}
	}
}
