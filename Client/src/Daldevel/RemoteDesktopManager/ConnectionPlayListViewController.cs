/*
 * Edits entries of the VirtualConnection type in the connection dialog, in normal, template and
 * massive-editing modes. AwakeFromNib prepares the name field and the image picker.
 * OnBeforeOKClick validates the group and name, then moves the name into TemplateName or fills in
 * DefaultName. The browse action builds the Group value from the groups picked in a sheet. Default
 * images come from the image service for the current type and subtype, followed by colored
 * variants.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ConnectionPlayListViewController")]
	[ViewForConnectionTypeAttribute(ConnectionType.VirtualConnection)]
	public class ConnectionPlayListViewController : BaseConnectionViewController
	{
		#region Properties - XCode

		[Outlet]
		private NSBox bHeader { get; set; }

		[Outlet]
		private RDMImagePicker ipImage { get; set; }

		[Outlet]
		private NSTextField txtName { get; set; }

		void ReleaseDesignerOutlets()
		{
			if(ipImage != null)
			{
				ipImage.Dispose();
				ipImage = null;
			}

			if(txtName != null)
			{
				txtName.Dispose();
				txtName = null;
			}

			if(bHeader != null)
			{
				bHeader.Dispose();
				bHeader = null;
			}
		}

		#endregion
		
		#region Constructors

		public ConnectionPlayListViewController(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ConnectionPlayListViewController(NSCoder coder)
			: base(coder)
		{
		}

		public ConnectionPlayListViewController(Business.Connection connection)
			: base(connection, "ConnectionPlayListView", NSBundle.MainBundle)
		{
		}

		#endregion

		#region Properties

		[Export("isSecurityGroupAvailable")]
		public bool IsSecurityGroupAvailable
		{
			// True only for advanced data sources outside template mode; it is exported so the
			// view can bind to it.
			get { return Kernel.ConnectionService.DataSource.IsAdvancedDataSource && ConnectionEditMode != ConnectionEditMode.Template; }
		}

		[Export("lblNameText")]
		public string LblNameText
		{
			// The label switches to the template-name text in template mode, and both forms get a
			// trailing colon.
			get { return IsTemplateMode ? Daldevel.RemoteDesktopManager.Properties.UIResources.lblTemplateName + ":" : Daldevel.RemoteDesktopManager.Properties.UIResources.lblName + ":"; }
		}

		[Export("lblNameTextColor")]
		public NSColor LblNameTextColor
		{
			get { return IsTemplateMode ? NSColor.DarkGray : NSColor.Black; }
		}

		public ConnectionPlayListView View
		{
			get
			{
				return (ConnectionPlayListView)base.View;
			}
		}

		#endregion

		#region AwakeFromNib

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			if(ConnectionModel == null)
			{
				return;
			}

			if(IsTemplateMode)
			{
				// In template mode the name field shows the template name, and OnBeforeOKClick
				// later moves it back into TemplateName.
				ConnectionModel.Name = Kernel.TemplateService.GetTemplateName(ConnectionModel.Connection);
			}
			
			if(ipImage != null)
			{
				ipImage.Bind(new NSString("image"), ConnectionModel, "Image", ObjectHelper.NSDictionaryEmpty);
				ipImage.Bind(new NSString("imageSize"), ConnectionModel, "imageSize", ObjectHelper.NSDictionaryEmpty);

				// The default image list is not offered while many entries are edited at once.
				if(ConnectionEditMode != ConnectionEditMode.MassiveEditing)
				{
					ipImage.AddDefaultImageList(new RDMImageListDelegate(GetDefaultLargeImages));
				}

				// With no image set, the first default image (the plain type image from
				// GetDefaultLargeImages) is shown, and an empty array leaves the picker blank.
				if(ConnectionModel.Image == null)
				{
					var defaults = this.GetDefaultLargeImages();
					if(defaults.Length > 0)
					{
						ipImage.Image = (NSImage)defaults[0].Image;
					}
				}
			}

			// Focus moves to the name field once the view is placed in a window.
			View.DidMoveToWindow += View_DidMoveToWindow;
		}

		#endregion

		#region CalculatePreferredSize

		public override void CalculatePreferredSize()
		{
			// The preferred size is the header box's size alone.
			var height = bHeader.Frame.Height;
			var width = bHeader.Frame.Width;
			View.PreferredSize = new CGSize(width, height);
		}

		#endregion
		
		#region OnBeforeOKClick

		public override bool OnBeforeOKClick()
		{
			// Checks run in this order and stop at the first failure: group permission, template
			// name, session name, then base validation. The model is not changed until all of them
			// pass.
			if(!CanSaveInGroup(ConnectionModel.Group, IsNew))
			{
				return false;
			}

			if(String.IsNullOrWhiteSpace(ConnectionModel.Name) && this.IsTemplateMode)
			{
				this.Kernel.UIService.ShowValidationMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheTemplateNameIsRequired);
				return false;
			}

			// An empty name outside template mode is allowed when DefaultName has text, and that
			// text is filled in below.
			if(String.IsNullOrWhiteSpace(ConnectionModel.Name) && !this.IsTemplateMode && string.IsNullOrWhiteSpace(DefaultName))
			{
				this.Kernel.UIService.ShowValidationMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheSessionNameIsRequired);
				return false;
			}

			if(!base.OnBeforeOKClick())
			{
				return false;
			}
			
			if(this.IsTemplateMode)
			{
				// The typed name becomes TemplateName and Name is cleared, reversing the swap made
				// in AwakeFromNib.
				ConnectionModel.TemplateName = ConnectionModel.Name;
				ConnectionModel.Name = string.Empty;
			}
			else if(String.IsNullOrWhiteSpace(ConnectionModel.Name))
			{
				ConnectionModel.Name = DefaultName;
			}

			return true;
		}
		#endregion

		#region Override

		public override void SaveSelectedType(IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
		{
			// Only the first selected descriptor is used. VPNApplication values map to
			// InternalApplication, any other value is converted through ConnectionTypeDescriptor,
			// and the subtype is copied in both cases.
			var selectedTypeDescriptor = selectedTypeDescriptors.FirstOrDefault();
			if(!(selectedTypeDescriptor.TypeValue is VPNApplication))
			{
				ConnectionModel.Connection.ConnectionType = ConnectionTypeDescriptor.ToConnectionType(selectedTypeDescriptor.TypeValue);
			}
			else
			{
				ConnectionModel.Connection.ConnectionType = ConnectionType.InternalApplication;
			}
			ConnectionModel.ConnectionSubType = selectedTypeDescriptor.SubType;
		}

		#endregion

		#region Images

		private RDMImage[] GetDefaultLargeImages()
		{
			// Returns the plain default image first, followed by the colored variants. If the
			// service has no default image for the type and subtype, the result is an empty array
			// with no colored images.
			Daldevel.Drawing.Image image = Kernel.ImageService.GetDefaultLargeImage(ConnectionModel.Connection.ConnectionType, ConnectionModel.Connection.ConnectionSubType);
			if(image != null)
			{
				var items = new List<RDMImage> { new RDMImage(image, null, null) };

				RDMImage[] colored = RDMImagePicker.GetDefaultColoredLargeImages(this.Connection).ToArray();
				if(colored != null)
				{
					items.AddRange(colored);
				}

				return items.ToArray();
			}
			return new RDMImage[] { };
		}

		#endregion

		#region Handlers

		[Action("butBrowseClick:")]
		private void actionButBrowseClick(Foundation.NSObject sender)
		{
			SelectGroupController form = new SelectGroupController()
			{
				ShowSessionGroup = true,
				AllowsMultipleSelection = true
			};

			// Lists the private connections when that service is current, otherwise the main
			// connections.
			if (Kernel.PrivateConnectionService.IsCurrent)
			{
				   form.LoadConnectionList(Kernel.PrivateConnectionService.Connections);
			}
			else
			{
				   form.LoadConnectionList(Kernel.ConnectionService.Connections);
			}

			// Cancelling, or selecting nothing, leaves Group unchanged.
			if (this.DialogHelper.RunSheetForController(form) == System.Windows.Forms.DialogResult.Cancel || ArrayUtils.IsNullOrEmpty(form.SelectedNodes))
			{   
				return;
			}

			string group = string.Empty;
			// Joins the tags of the selected non-root nodes with semicolons, so nodes tagged A and
			// B give "A;B". A selected root node is skipped.
			foreach (TreeListNode node in (form.SelectedNodes))
			{
				if (node.ParentNode != null)
				{
					if (!string.IsNullOrEmpty(group))
					{
						group += ";";
					}
					group += node.Tag.ToString();
				}
			}
			ConnectionModel.Group = group;
		}

        #endregion

        #region EventHandler

        private void View_DidMoveToWindow()
		{
			this.txtName.BecomeFirstResponder();
		}

		#endregion
	}
}
