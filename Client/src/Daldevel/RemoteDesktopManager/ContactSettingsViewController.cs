/*
 * Settings editor for the seven contact type descriptors named in its attributes. The browse
 * button opens a group picker over the private or the shared connection list, then writes the
 * chosen paths into the model's Group. Two exported properties let the interface file decide
 * whether the group and virtual-group controls are enabled. AwakeFromNib binds the image picker to
 * the model and registers lazily built lists of default and website images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Logging;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.Entries;
using AppKit;
using Foundation;
using Client;
using Daldevel.Drawing;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(ContactTypeCustomerDescriptor))]
    [EditorForTypeDescriptor(typeof(ContactTypeEmployeeDescriptor))]
    [EditorForTypeDescriptor(typeof(ContactTypeCompanyDescriptor))]
    [EditorForTypeDescriptor(typeof(ContactTypeDefaultDescriptor))]
    [EditorForTypeDescriptor(typeof(ContactTypeSupplierDescriptor))]
    [EditorForTypeDescriptor(typeof(ContactTypeSupportDescriptor))]
    [EditorForTypeDescriptor(typeof(ContactTypeFamillyDescriptor))]
    
    [Register("ContactSettingsViewController")]
    public class ContactSettingsViewController : BaseSettingsViewController
    {
        #region Constructors

        // Called when created from unmanaged code
        public ContactSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public ContactSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public ContactSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(ContactSettingsViewController), NSBundle.MainBundle)
        {		
	    }

        #endregion

        #region Outlets

        [Action("butBrowse_Click:")]
        void butBrowse_Click(NSObject sender)
        {
            // Session groups are listed and several folders may be picked, and their paths are
            // joined into one ";"-separated list below.
            var selectGroupController = new SelectGroupController { ShowSessionGroup = true, AllowsMultipleSelection = true };

            // The picker lists the private connections when that service is current, and the main
            // connection service's list otherwise.
            if (Kernel.PrivateConnectionService.IsCurrent)
            {
                selectGroupController.LoadConnectionList(Kernel.PrivateConnectionService.Connections);
            }
            else
            {
                selectGroupController.LoadConnectionList(Kernel.ConnectionService.Connections);
            }

            // If the dialog is cancelled or nothing is picked, Group is left as it was.
            if (DialogHelper.RunSheetForController(selectGroupController) == System.Windows.Forms.DialogResult.Cancel || selectGroupController.SelectedNodes.IsNullOrEmpty())
            {
                return;
            }

            var newGroupPath = string.Empty;
            foreach (var selectedGroup in selectGroupController.SelectedNodes)
            {
                // A node without a parent adds nothing. If every pick is such a node, Group is set
                // to an empty string.
                if (selectedGroup.ParentNode == null)
                {
                    continue;
                }
                // The separator goes only between paths, so two picks "A" and "B" give "A;B" with
                // no leading or trailing separator.
                if (!string.IsNullOrEmpty(newGroupPath))
                {
                    newGroupPath += ";";
                }

                // The path comes from the string form of the node's Tag.
                newGroupPath += selectedGroup.Tag.ToString();
            }

            ConnectionModel.Group = newGroupPath;
        }

        [Outlet]
        private RDMImagePicker ipEntryImage { get; set; }

        /// <summary>
        /// Each outlet is disposed and set to null, so a repeat call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (ipEntryImage != null)
            {
                ipEntryImage.Dispose();
                ipEntryImage = null;
            }
        }

        public ContactSettingsView View
        {
            get { return (ContactSettingsView)base.View; }
        }

        /// <summary>
        /// The group control is enabled only when the entry is editable, not in template mode,
        /// deletable under security rules, and, if department filters exist, its group is not
        /// cross-department.
        /// </summary>
        [Export("isGroupEnabled")]
        protected bool IsGroupEnabled => IsEditable && ConnectionEditMode != ConnectionEditMode.Template && SecurityManager.EnableDelete(ConnectionModel.Connection)
            && (!Kernel.ConnectionService.DataSource.Filters.HasDepartments || !GroupConnectionTypeManager.IsCrossDepartment(ConnectionModel.Group));

        /// <summary>
        /// Virtual groups need data source settings that allow them. They also need either no
        /// ConnectionManager data source or a Kernel data source that supports virtual folders.
        /// </summary>
        [Export("isVirtualGroupEnabled")]
        protected bool IsVirtualGroupEnabled => ConnectionManager.DataSourceSettings != null
            && (ConnectionManager.DataSource == null || Kernel.DataSourceService.DataSource.SupportVirtualFolders)
            && ConnectionManager.DataSourceSettings.AllowVirtualGroups;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The picker's image and iconImage bindings follow the model's "Image" and "iconImage"
            // keys.
            ipEntryImage.Bind(new NSString("image"), ConnectionModel, "Image", ObjectHelper.NSDictionaryEmpty);
            ipEntryImage.Bind(new NSString("iconImage"), ConnectionModel, "iconImage", ObjectHelper.NSDictionaryEmpty);

            // The list is built by a callback when needed. If the contact type has no default
            // large image, the result is empty, and the colored variants are left out as well.
            ipEntryImage.AddDefaultImageList(() =>
            {
                var defaultImage = Kernel.ImageService.GetDefaultLargeImage(ConnectionModel.MetaInformation.ContactType);
                if (defaultImage == null)
                {
                    return new RDMImage[0];
                }

                var images = new List<RDMImage>
                {
                    new RDMImage(defaultImage)
                };

                // The colored variants come after the plain default image.
                var colorStyleImages = RDMImagePicker.GetDefaultColoredLargeImages(ConnectionModel.Connection).ToArray();
                if (colorStyleImages != null)
                {
                    images.AddRange(colorStyleImages);
                }

                return images.ToArray();
            });
            // The "WEBSITE" list holds at most one favicon for the data entry's URL. It is empty
            // when the URL is blank or no favicon is found.
            ipEntryImage.AddImageList("WEBSITE", () =>
            {
                if (String.IsNullOrWhiteSpace(ConnectionModel.DataEntry.Url))
                    return new RDMImage[0];

                var favicon = Kernel.ImageService.GetFavicon(ConnectionModel.DataEntry.Url);
                if (favicon == null)
                {
                    return new RDMImage[0];
                }

                return new RDMImage[] { new RDMImage(favicon) };
            });
        }
        #endregion
    }
}
