/*
 * Drives the editor for a session-tool connection by binding an image picker and a name field to
 * ConnectionModel, letting the user choose destination groups, checking input before OK and
 * recording the chosen tool type. AwakeFromNib binds the picker to the model and seeds default
 * images, which GetDefaultImages builds from the tool's type and subtype. SaveSelectedType writes
 * that type and subtype, so the default image list offered afterwards depends on it.
 * OnBeforeOKClick runs the base checks, the name rule and the group check in turn, and only then
 * fills a blank name from DefaultName.
 */
using Core.Graphics;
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
    [Register("ConnectionSessionToolViewController")]
    [ViewForConnectionTypeAttribute(ConnectionType.Tool)]
    public class ConnectionSessionToolViewController : BaseConnectionViewController
    {
        #region Constructors

        // Called when created from unmanaged code
        public ConnectionSessionToolViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public ConnectionSessionToolViewController(NSCoder coder) : base(coder)
        {
        }

        public ConnectionSessionToolViewController(Connection connection) : base(connection, Resources.ctlSessionTool, NSBundle.MainBundle)
        {
        }

        #endregion Constructors

        #region Outlets

        [Outlet]
        RDMImagePicker ipImage { get; set; }

        [Outlet]
        AppKit.NSTextField txtName { get; set; }

        /// <summary>
        /// Each outlet is disposed and then set to null, so a repeated call skips it instead of
        /// disposing it twice.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (ipImage != null)
            {
                ipImage.Dispose();
                ipImage = null;
            }

            if (txtName != null)
            {
                txtName.Dispose();
                txtName = null;
            }
        }

        [Export("isSecurityGroupAvailable")]		
		public bool IsSecurityGroupAvailable
        {
            get
			{
                // True only when the connection data source is advanced and the editor is not
                // editing a template; the Export attribute exposes it to Objective-C under the key
                // isSecurityGroupAvailable.
                return Kernel.ConnectionService.DataSource.IsAdvancedDataSource && (this.ConnectionEditMode != ConnectionEditMode.Template);
            }
		}

		#endregion

		#region Properties

        public new ConnectionSessionToolView View
        {
            get
			{
                // The cast throws InvalidCastException if the loaded view is not a
                // ConnectionSessionToolView.
                return (ConnectionSessionToolView)base.View;
			}
		}

		#endregion

		#region Private Methods

		[Action("butBrowseClick:")]
        void butBrowseClick(NSObject sender)
        {
            // Multiple selection lets one pick several folders, joined into a ";"-separated list in
            // the order given.
            var selectGroupController = new SelectGroupController() { ShowSessionGroup = true, AllowsMultipleSelection = true };

            // Folders come from the private connection service while it is current, otherwise from
            // the main service, so the picker shows the groups of the active source.
            if (Kernel.PrivateConnectionService.IsCurrent)
            {
                selectGroupController.LoadConnectionList(Kernel.PrivateConnectionService.Connections);
            }
            else
            {
                selectGroupController.LoadConnectionList(Kernel.ConnectionService.Connections);
            }

            // On Cancel or an empty selection the method returns before touching
            // ConnectionModel.Group, so the previous group is kept.
            if (DialogHelper.RunSheetForController(selectGroupController) == System.Windows.Forms.DialogResult.Cancel || ArrayUtils.IsNullOrEmpty(selectGroupController.SelectedNodes))
            {
                return;
            }

            string group = string.Empty;

            foreach (Client.TreeListNode node in selectGroupController.SelectedNodes)
            {
                // Root nodes have no parent and are skipped, so picking only the root yields an
                // empty group. Picking "A" then "B" gives "A;B".
                if (node.ParentNode != null)
                {
                    if (!string.IsNullOrEmpty(group))
                    {
                        group += ";";
                    }

                    group += node.Tag.ToString();
                }
            }

            // Replaces the previous group outright, so a selection made only of root nodes clears
            // it to an empty string.
            ConnectionModel.Group = group;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            
            // Keys are bound by name, so the model must expose Image and IsFavorite properties
            // with these exact names.
            ipImage.Bind(new NSString("Image"), ConnectionModel, "Image", ObjectHelper.NSDictionaryEmpty);
            ipImage.Bind(new NSString("IsFavorite"), ConnectionModel, "IsFavorite", ObjectHelper.NSDictionaryEmpty);

            if (ConnectionEditMode != ConnectionEditMode.Template)
            {
                // Templates get no default image list; the lambda rebuilds the list on each call,
                // so it follows the current tool type and subtype.
                ipImage.AddDefaultImageList(() => GetDefaultImages());
            }

            if (ConnectionModel.Image == null)
            {
                // GetDefaultImages may return no image here; the image is then left unset.
                RDMImage[] defaultImages = GetDefaultImages();

                if (defaultImages.Length > 0)
                {
                    // Index 0 is the tool type's own large image, because GetDefaultImages adds it
                    // before the colored variants.
                    ipImage.Image = defaultImages[0].Image.ToNSImage();
                }
            }

            //unable to use the base class event since it is raise too early
            this.View.DidMoveToWindow += OnViewDidMoveToWindow;
        }

        public override void CalculatePreferredSize()
        {
            // Width and height are read and written back unchanged, so the preferred size stays as
            // the view reports it.
            nfloat height = this.View.PreferredSize.Height;
            nfloat width = this.View.PreferredSize.Width;

            this.View.PreferredSize = new CGSize(width, height);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Verify that name is not empty
            if (string.IsNullOrWhiteSpace(ConnectionModel.Name))
            {
                // A blank name passes when DefaultName is not blank; the message appears only when
                // both are blank.
                if (string.IsNullOrWhiteSpace(DefaultName))
                {
                    MessageHelper.Show(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheSessionToolNameIsRequired);
                    return false;
                }
            }

            // The group check runs before DefaultName is applied, so a rejected group leaves the
            // model's name blank.
            if (!CanSaveInGroup(ConnectionModel.Group, IsNew))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(ConnectionModel.Name))
            {
                ConnectionModel.Name = DefaultName;
            }

            return true;
        }

        public override void SaveSelectedType(IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
        {
            // Only the first descriptor is used, so callers must pass at least one.
            IConnectionTypeDescriptor descriptor = selectedTypeDescriptors.FirstOrDefault();

            ConnectionModel.Connection.Tools.ConnectionType = SessionToolConnectionTypeDescriptor.ToSessionToolConnectionType(descriptor.TypeValue);
            ConnectionModel.Tools.ConnectionSubType = descriptor.SubType;
        }

        private RDMImage[] GetDefaultImages()
        {
            // If no default large image exists for this type and subtype, an empty array is
            // returned and no colored variants are added.
            Core.Graphics.IImage image = Kernel.ImageService.GetDefaultLargeImage(ConnectionModel.Connection.Tools.ConnectionType, ConnectionModel.Connection.Tools.ConnectionSubType);
            
            if (image != null)
            {
                List<RDMImage> list = new List<RDMImage>();
                list.Add(new RDMImage(image, null, null));
                // Colored variants follow the base image, so one base image and three variants
                // give four entries.
                RDMImage[] imageList = RDMImagePicker.GetDefaultColoredLargeImages(Connection).ToArray();

                if (imageList != null)
                {
                    list.AddRange(imageList);
                }

                return list.ToArray();
            }
            return new RDMImage[0];
        }

        #endregion Private Methods

        #region Event Handlers
        private void OnViewDidMoveToWindow()
        {
            // Gives the name field keyboard focus once the view is in a window; the returned flag
            // is not used.
            bool result = txtName.BecomeFirstResponder();
        }
		#endregion
	}
}
