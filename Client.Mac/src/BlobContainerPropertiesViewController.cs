/*
 * Shows and edits the public read access level of an Azure storage blob container. The constructor
 * fetches the container's permissions once, and the nib binds by key-value coding to the exported
 * properties: the list of access types, the selected type as a number, and a description text.
 * Setting the access type changes the held permissions object and then reassigns the description,
 * whose setter ignores the value given and picks a resource string from the current access level.
 * The permissions are only held here; nothing in this class writes them back to the container.
 */
using System;

using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Microsoft.Azure.Storage.Blob;
using Core;

namespace Daldevel.RemoteDesktopManager
{
	[Register("BlobContainerPropertiesViewController")]
	public partial class BlobContainerPropertiesViewController : BaseViewController
	{
        readonly CloudBlobContainer _container;
        /// <summary>
        /// Fetched in the constructor; the reference never changes, but the BlobPublicAccessType
        /// setter changes its PublicAccess in place.
        /// </summary>
        readonly BlobContainerPermissions _blobContainerPermissions;
        NSArray _blobTypes;
        string _desc;

        /// <summary>
        /// Built on the first read and cached, so the popup gets the same array on every binding
        /// read.
        /// </summary>
        private NSArray Types
        {
            get
            {
                if (_blobTypes == null)
                {
                    _blobTypes = UIHelper.GetEnumValues<BlobContainerPublicAccessType>(null);
                }

                return _blobTypes;
            }
        }

        [Export("availableBlobContainerPublicAccessType")]
        public NSArray AvailableBlobContainerPublicAccessType => Types;

        [Export("blobContainerDescription")]
        public string BlobContainerDescription
        {
            get { return _desc; }
            // The assigned value is never stored; the text always follows the current access
            // level, so assigning string.Empty is how callers ask for a refresh.
            set
            {
                // The change notifications let a bound text field redraw once the new text is
                // chosen.
                WillChangeValue("blobContainerDescription");

                if (_blobContainerPermissions.PublicAccess == BlobContainerPublicAccessType.Off)
                {
                    _desc = Properties.UIResources.lblNoPublicReadAccessDescription;
                }
                else if (_blobContainerPermissions.PublicAccess == BlobContainerPublicAccessType.Container)
                {
                    // Container access gets the full public read text; any other level that is not
                    // Off, such as Blob, falls to the else branch and gets the blobs-only text.
                    _desc = Properties.UIResources.lblFullPublicReadAccessDescription;
                }
                else
                {
                    _desc = Properties.UIResources.lblPublicReadAccessForBlobsOnlyDescription;
                }

                DidChangeValue("blobContainerDescription");
            }
        }

        [Export("blobContainerName")]
        public string BlobContainerName => _container.Name;

        /// <summary>
        /// Typed counterpart of the exported number, for code that reads the chosen level after the
        /// dialog.
        /// </summary>
        public BlobContainerPublicAccessType BlobContainerPublicAccessTypePermissions
        {
            get { return _blobContainerPermissions.PublicAccess; }
        }


        [Export("blobContainerPublicAccessType")]
        public int BlobPublicAccessType
        {
            // Returns the enum's underlying number so a popup bound by index can show the current
            // level.
            get { return (int)_blobContainerPermissions.PublicAccess; }
            set
            {
                WillChangeValue("blobContainerPublicAccessType");

                // Numbers outside the enum, such as an unbound popup index, fall back to no
                // public access.
                if (!Enum.IsDefined(typeof (BlobContainerPublicAccessType), value))
                {
                    _blobContainerPermissions.PublicAccess = BlobContainerPublicAccessType.Off;
                }
                else
                {
                    _blobContainerPermissions.PublicAccess = (BlobContainerPublicAccessType)value;
                }

                // Recomputes the description for the level just set, inside the access type change
                // notifications.
                BlobContainerDescription = string.Empty;

                DidChangeValue("blobContainerPublicAccessType");
            }
        }

        public BlobContainerPropertiesView View => (BlobContainerPropertiesView)base.View;

        public BlobContainerPropertiesViewController(IntPtr handle) : base(handle)
        {
            
        }

        /// <summary>
        /// The nib name depends on the platform check, so each platform loads its own layout.
        /// </summary>
        public BlobContainerPropertiesViewController(CloudBlobContainer container) : base(Client.ClientApplication.IsMac() ? "BlobContainerProperties_Mac" : "BlobContainerProperties", NSBundle.MainBundle)
        {
            // A synchronous request to the storage service, so building the controller waits until
            // the permissions arrive.
            var continerPermissions = container.GetPermissions();
            _container = container;
            _blobContainerPermissions = continerPermissions;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeader.NSImage = ImageResources.RibbonAzureLarge;
            hvHeader.Title = Properties.UIResources.FrmAzureContainerProperties_WizardTitle;

            // Seeds the description so the text field shows the right text before the user changes
            // anything.
            BlobContainerDescription = string.Empty;
        }
    }
}
