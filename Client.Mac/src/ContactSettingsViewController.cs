/*
 * Edits the general settings of contact entries and is registered as the editor for several
 * contact descriptor types. Flags exported to key-value coding decide whether the group field and
 * virtual groups are available. A browse sheet lets the user pick one or more groups for the
 * entry. AwakeFromNib binds the image picker to the entry's favicon and selection state. It also
 * supplies two image lists built on demand: the default contact-type images and the favicon of the
 * entry's URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client;
using Client.Controls;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Support;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof (ContactTypeCompanyDescriptor))]
    [Register("ContactSettingsViewController")]
    [EditorForTypeDescriptor(typeof (ContactTypeCustomerDescriptor))]
    [EditorForTypeDescriptor(typeof (ContactTypeDefaultDescriptor))]
    [EditorForTypeDescriptor(typeof (ContactTypeEmployeeDescriptor))]
    [EditorForTypeDescriptor(typeof (ContactTypeFamilyDescriptor))]
    [EditorForTypeDescriptor(typeof (ContactTypeSupplierDescriptor))]
    [EditorForTypeDescriptor(typeof (ContactTypeSupportDescriptor))]
    public class ContactSettingsViewController : BaseSettingsViewController 
	{
		#region Constructors
        
		public ContactSettingsViewController (IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
	    public ContactSettingsViewController(NSCoder coder) : base(coder)
	    {
	    }
		
	    public ContactSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, ViewControllerConstants.GeneralSettings, NSBundle.MainBundle)
	    {
	    }
		#endregion

		public ContactSettingsView View
		{
			get { return (ContactSettingsView)base.View; }
		}


		[Outlet]
		RDMImagePicker ipEntryImage { get; set; }

		[Export("isGroupEnabled")]
		protected bool IsGroupEnabled
		{
			get
			{
				// The group field is disabled when the form is read-only, in
				// select-credential-yourself mode, or when the user may not delete this
				// connection.
				if (!IsEditable || ConnectionEditMode == ConnectionEditMode.SelectCredentialYourself)
					return false;

				if (!SecurityManager.EnableDelete(ConnectionModel.Connection))
					return false;

				// Without departments every remaining case is allowed; with departments, a
				// cross-department group disables the field.
				if (!Kernel.ConnectionService.DataSource.Filters.HasDepartments)
					return true;

				// this is not a cross department
				return !GroupConnectionTypeManager.IsCrossDepartment(ConnectionModel.Group);
			}
		}

		[Export("isVirtualGroupEnabled")]
		protected bool IsVirtualGroupEnabled
		{
			get
			{
				// Virtual groups need data source settings; when a data source is set, the current
				// data source must also support virtual folders. The final answer is the
				// AllowVirtualGroups setting.
				if (ConnectionManager.DataSourceSettings == null)
					return false;

				if (ConnectionManager.DataSource != null && !Kernel.DataSourceService.DataSource.SupportVirtualFolders)
					return false;

				return ConnectionManager.DataSourceSettings.AllowVirtualGroups;
			}
		}

		[Action("butBrowse_Click:")]
		void butBrowse_Click(NSObject sender)
		{
			var groupPicker = new SelectGroupController()
			{
				ShowSessionGroup = true,
				AllowsMultipleSelection = true
			};
			// The picker lists private connections when the private service is current, otherwise
			// the shared connection list.
			if (Kernel.PrivateConnectionService.IsCurrent)
			{
				groupPicker.LoadConnectionList(Kernel.PrivateConnectionService.Connections);
			}
			else
			{
				groupPicker.LoadConnectionList(Kernel.ConnectionService.Connections);
			}

			// Cancel or an empty selection leaves Group unchanged.
			if (DialogHelper.RunSheetForController(groupPicker) == System.Windows.Forms.DialogResult.Cancel || groupPicker.SelectedNodes.IsNullOrEmpty())
				return;

			// Joins the Tag of each selected non-root node with semicolons; nodes tagged "A" and
			// "A\B" give "A;A\B". If only root nodes are selected, Group becomes an empty string.
			var group = string.Empty;
			foreach (var selectedNode in groupPicker.SelectedNodes)
			{
				if (selectedNode.ParentNode != null)
				{
					if (!string.IsNullOrEmpty(group))
						group += ";";
					group += selectedNode.Tag.ToString();
				}
			}
			ConnectionModel.Group = group;
		}

		void ReleaseDesignerOutlets()
		{
			if (ipEntryImage != null)
			{
				ipEntryImage.Dispose();
				ipEntryImage = null;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// The picker shows the entry's favicon and follows the model's Selected key.
			ipEntryImage.Bind(new NSString("imageSource"), ConnectionModel, "Connection.MetaInformation.Favicon", ObjectHelper.NSDictionaryEmpty);
			ipEntryImage.Bind(new NSString("Selected"), ConnectionModel, "Selected", ObjectHelper.NSDictionaryEmpty);

			// Default list: the large image for the contact type first, then the colored large
			// variants; it is empty when the contact type has no default image.
			ipEntryImage.AddDefaultImageList(() => {
				var iImage = Kernel.ImageService.GetDefaultLargeImage(ConnectionModel.MetaInformation.ContactType, null);

				if (iImage != null)
				{
					var rdmImages = new List<RDMImage>();
					rdmImages.Add(new RDMImage(iImage));
					var images = RDMImagePicker.GetDefaultColoredLargeImages(ConnectionModel.Connection).ToArray();
					if (images != null)
						rdmImages.AddRange(images);
					return rdmImages.ToArray();
				}

				return new RDMImage[] {};
			});

			ipEntryImage.AddImageList("web page", () => {
				// A blank URL skips the favicon lookup, and a null favicon result also gives an
				// empty list.
				if (string.IsNullOrWhiteSpace(ConnectionModel.DataEntry.Url))
					return new RDMImage[] {};

				var faviconUrl = Kernel.ImageService.GetFavicon(ConnectionModel.DataEntry.Url, null, 2000);

				if (faviconUrl == null)
					return new RDMImage[] {};
				
				return new RDMImage[] {new RDMImage(faviconUrl)};
			});
		}
	}
}
