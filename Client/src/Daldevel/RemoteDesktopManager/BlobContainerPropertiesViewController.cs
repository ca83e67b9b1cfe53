/*
 * Backs a properties page for one Azure blob container. The constructor fetches the container's
 * permissions once and keeps them. Exported properties expose the container name, the list of
 * public access types, the current access type as an int, and a description text. Setting the
 * access type updates the held permissions and then reassigns the description. The description's
 * setter ignores the given value and recomputes the text from the permissions, so observers of
 * both keys refresh together.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using AppKit;
	using Client;
	using Foundation;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.RemoteDesktopManager.Properties;
	using Microsoft.Azure.Storage.Blob;
	
	[Register("BlobContainerPropertiesViewController")]
	public class BlobContainerPropertiesViewController : BaseViewController
	{
		private readonly CloudBlobContainer _blobContainer;
		private readonly BlobContainerPermissions _blobContainerPermissions;
		private NSArray _availableBlobContainerPublicAccessType;
		private string _blobContainerDescription;
		
		public BlobContainerPropertiesViewController(IntPtr handle) : base(handle)
		{
		}
		
		public BlobContainerPropertiesViewController(CloudBlobContainer container) :
			base("BlobContainerPropertiesView", NSBundle.MainBundle)
		{
			// GetPermissions queries the storage service, so creating this controller performs a
			// request and fails if that request fails.
			var permissions = container.GetPermissions();
			this._blobContainer = container;
			this._blobContainerPermissions = permissions;
		}
		
		[Export("availableBlobContainerPublicAccessType")]
		public NSArray AvailableBlobContainerPublicAccessType
		{
			get
			{
				// Built on the first read and reused for later reads.
				if (this._availableBlobContainerPublicAccessType == null)
				{
				    this._availableBlobContainerPublicAccessType =
				        UIHelper.GetEnumValues<BlobContainerPublicAccessType>();
				}
				
				return this._availableBlobContainerPublicAccessType;
			}
		}
		
		[Export("blobContainerDescription")]
		public string BlobContainerDescription 
		{
			get
			{ 
				return this._blobContainerDescription; 
			}
			// The assigned value is discarded; callers assign string.Empty only to trigger the
			// recomputation and its change notifications.
			set
			{
				this.WillChangeValue("blobContainerDescription");
				
				var permissions = this._blobContainerPermissions.PublicAccess;
				// Off gives the no-public-access text, Container gives the full-read text, and any
				// other value, such as Blob, gives the blobs-only text.
				if (permissions == BlobContainerPublicAccessType.Off)
				{
					this._blobContainerDescription = UIResources.lblNoPublicReadAccessDescription;
				}
				else if (permissions == BlobContainerPublicAccessType.Container)
				{
					this._blobContainerDescription = UIResources.lblFullPublicReadAccessDescription;
				}
				else
				{
					this._blobContainerDescription = UIResources.lblPublicReadAccessForBlobsOnlyDescription;
				}

				this.DidChangeValue("blobContainerDescription");
			}
		}
		
		[Export("blobContainerName")]
		public string BlobContainerName
		{
			get
			{
				return this._blobContainer.Name;
			}
		}
		
		/// <summary>
		/// Holds the same value as blobContainerPublicAccessType, but typed as the enum and not
		/// exported to native bindings.
		/// </summary>
		public BlobContainerPublicAccessType BlobContainerPublicAccessTypePermissions
		{
			get
			{
				return this._blobContainerPermissions.PublicAccess;
			}
		}
		
		[Export("blobContainerPublicAccessType")]
		public int BlobPublicAccessType
		{
			get
			{
				return (int)this._blobContainerPermissions.PublicAccess;
			}
			set
			{
				this.WillChangeValue("blobContainerPublicAccessType");
				
				// A value outside the enum, for example -1 from an empty selection, is mapped to
				// Off (no public access) rather than rejected.
				if (!Enum.IsDefined(typeof (BlobContainerPublicAccessType), value))
				{
					this._blobContainerPermissions.PublicAccess = BlobContainerPublicAccessType.Off;
				}
				else
				{
					this._blobContainerPermissions.PublicAccess = (BlobContainerPublicAccessType) value;
				}
				
				// Refreshes the description text; for example, setting Container here turns the
				// description into the full-read text.
				this.BlobContainerDescription = string.Empty; //force refresh

				this.DidChangeValue("blobContainerPublicAccessType");
			}
		}
		
		public new BlobContainerPropertiesView View => (BlobContainerPropertiesView) base.View;
		
		[Outlet]
		private HeaderView hvHeader { get; set; }
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
			this.hvHeader.NSImage = (NSImage) ImageResources.RibbonAzureLarge;
			this.hvHeader.Title = UIResources.FrmAzureContainerProperties_WizardTitle;
			// Computes the first description from the fetched permissions once the nib has loaded.
			this.BlobContainerDescription = string.Empty; //force refresh
		}
		
		private void ReleaseDesignerOutlets()
		{
			if (this.hvHeader != null)
			{
				this.hvHeader.Dispose();
				this.hvHeader = null;
			}
		}
	}
}
