/*
 * Provides the editor page for playlist connections. ConnectionPlayListView is the registered
 * view, and the controller, tagged for ConnectionType.PlayList, binds the name field and image
 * picker to the shared ConnectionModel. AwakeFromNib sets up the picker and its default images,
 * and the browse action writes the chosen group paths into the model. OnBeforeOKClick validates
 * the group and name before applying the template or default-name rules. Bindable properties
 * adjust labels and availability for template and edit modes, and SaveSelectedType maps a chosen
 * connection type descriptor onto the model.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System.Linq;
using System.Windows.Forms;
using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionPlayListView")]
    public class ConnectionPlayListView : BaseView
    {
        public ConnectionPlayListView(IntPtr handle) : base(handle)
		{
        }

        [Export("initWithCoder:")]
        public ConnectionPlayListView(NSCoder coder) : base(coder)
		{
        }

        void demo_ReleaseDesignerOutlets()
        {
        }
    }

    [Register("ConnectionPlayListViewController")]
    [ViewForConnectionType(ConnectionType.PlayList)]
    public class ConnectionPlayListViewController : BaseConnectionViewController
    {
        public ConnectionPlayListViewController(IntPtr handle) : base(handle)
		{
        }

        [Export("initWithCoder:")]
        public ConnectionPlayListViewController(NSCoder coder) : base(coder)
		{
        }

        public ConnectionPlayListViewController(Connection connection) : base(connection, "ConnectionPlayListView", NSBundle.MainBundle)
        {
        }

        #region Outlet

        [Outlet]
        NSBox bHeader
        {
            get;
            set;
        }
        [Outlet]
        RDMImagePicker ipImage
        {
            get;
            set;
        }

        [Outlet]
        NSTextField txtName
        {
            get;
            set;
        }

        #endregion

        #region Action

        [Action("butBrowseClick:")]
        void OnButClick(NSObject sender)
        {
            SelectGroupController ctrl = new SelectGroupController();
            ctrl.ShowSessionGroup = true;
            // Several groups may be picked; their paths are joined with the group separator below.
            ctrl.AllowsMultipleSelection = true;

            // The picker lists the private vault's tree when it is the current one, and the main
            // connection tree otherwise.
            if (Kernel.PrivateConnectionService.IsCurrent)
            {
                ctrl.LoadConnectionList(Kernel.PrivateConnectionService.Connections);
            }
            else
            {
                ctrl.LoadConnectionList(Kernel.ConnectionService.Connections);
            }

            // Cancelling or selecting nothing leaves the existing group untouched.
            if (DialogHelper.RunSheetForController(ctrl) == DialogResult.Cancel || ArrayUtils.IsNullOrEmpty(ctrl.SelectedNodes)) return;

            string groupText = string.Empty;

            foreach (TreeListNode groupNode in ctrl.SelectedNodes)
            {
                // Nodes without a parent are skipped, so picking only the tree root produces an
                // empty string, which still clears ConnectionModel.Group.
                if (groupNode.ParentNode != null)
                {
                    if (!string.IsNullOrEmpty(groupText))
                    {
                        // Separator goes only between paths, e.g. "A" and "B" give "A;B" with no
                        // leading or trailing separator.
                        groupText += Separators.Group;
                    }

                    // The node's Tag, converted to text, supplies its part of the group value.
                    groupText += groupNode.Tag.ToString();
                }
            }

            ConnectionModel.Group = groupText;
        }

        void demo_ReleaseDesignerOutlets()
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

            if (bHeader != null)
            {
                bHeader.Dispose();
                bHeader = null;
            }
        }

        #endregion

        #region Binding

        [Export("isSecurityGroupAvailable")]
        public bool IsSecurityGroupAvailable
        {
            // Available only for an advanced data source, and only when an existing entry is not
            // being edited.
            get { return Kernel.ConnectionService.DataSource.IsAdvancedDataSource && ConnectionEditMode != ConnectionEditMode.Edit; }
        }

        [Export("lblNameText")]
        public string LblNameText
        {
            get
            {
                // Template mode uses the template-name label; either way a colon is appended, so a
                // label of "Name" shows as "Name:".
                if (IsTemplateMode)
                {
                    return UIResources.lblTemplateName + @":";
                }

                return UIResources.lblName + @":";
            }
        }

        [Export("lblNameTextColor")]
        public NSColor LblNameTextColor
        {
            get
            {
                // Dark gray marks the label in template mode; black is used otherwise.
                if (IsTemplateMode)
                {
                    return NSColor.DarkGray;
                }

                return NSColor.Black;
            }
        }

        public new ConnectionPlayListView View => (ConnectionPlayListView)base.View;

        #endregion

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Without a model there is nothing to bind, so all setup, including the focus handler,
            // is skipped.
            if (ConnectionModel == null)
            {
                return;
            }

            if (IsTemplateMode)
            {
                // In template mode the name field shows the template's name rather than the
                // connection's.
                ConnectionModel.Name = Kernel.TemplateService.GetTemplateName(ConnectionModel.Connection);
            }
            

            if (ipImage != null)
            {
                // Binding both the image and its name to the model lets a choice in the picker
                // write straight into ConnectionModel.
                ipImage.Bind(new NSString("Image"), ConnectionModel, "Image", ObjectHelper.NSDictionaryEmpty);
                ipImage.Bind(new NSString("imageName"), ConnectionModel, "imageName", ObjectHelper.NSDictionaryEmpty);
                

                // Templates get no default image list in the picker; other modes hand the picker
                // the DefaultImages method rather than a fixed array.
                if (ConnectionEditMode != ConnectionEditMode.Template)
                {
                    ipImage.AddDefaultImageList(DefaultImages);
                }

                // When the model has no image yet, the first default, the large image for the
                // connection type, is shown; with no defaults the picker stays empty.
                if (ConnectionModel.Image == null)
                {
                    var images = DefaultImages();
                    if (images.Length > 0)
                    {
                        ipImage.Image = images[0].Image.ToNSImage();
                    }
                }
            }

            // Focus moves to the name field once the view is placed in a window, rather than
            // during nib loading.
            View.DidMoveToWindow += delegate
            {
                txtName.BecomeFirstResponder();
            };
        }

        public override void CalculatePreferredSize()
        {
            // The dialog is sized to the header box's frame, so resizing that box in the nib
            // changes the preferred size.
            var height = bHeader.Frame.Height;
            var width = bHeader.Frame.Width;

            View.PreferredSize = new CoreGraphics.CGSize(width, height);
        }

        public override bool OnBeforeOKClick()
        {
            // The group check runs first, and a failure stops saving before any name validation.
            if (!CanSaveInGroup(ConnectionModel.Group, IsNew)) return false;

            // A blank name is accepted only for a non-template connection that has a default name
            // to fall back on.
            if (string.IsNullOrWhiteSpace(ConnectionModel.Name))
            {
                if (IsTemplateMode)
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.TheTemplateNameIsRequired);
                    return false;
                }

                if (string.IsNullOrWhiteSpace(DefaultName))
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.TheSessionNameIsRequired);
                    return false;
                }
                
            }

            // Base validation runs after the local checks and can still cancel the click.
            if (!base.OnBeforeOKClick()) return false;

            if (IsTemplateMode)
            {
                // A template keeps the typed name as TemplateName and stores an empty connection
                // name.
                ConnectionModel.TemplateName = ConnectionModel.Name;
                ConnectionModel.Name = string.Empty;
            }
            else if (string.IsNullOrWhiteSpace(ConnectionModel.Name))
            {
                // A name of "   " is replaced by DefaultName, so a non-template connection is
                // never saved with a blank name.
                ConnectionModel.Name = DefaultName;
            }
            return true;
        }

        /// <param name="selectedTypeDescriptors"></param>
        public override void SaveSelectedType(IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
        {
            // Only the first descriptor is used; its members are read directly, so the sequence
            // must not be empty.
            var connectionTypeDescriptor = selectedTypeDescriptors.FirstOrDefault();
            // VPN applications map directly to the VPN type; every other type value goes through
            // ToConnectionType.
            if (connectionTypeDescriptor.TypeValue is VPNApplication)
            {
                ConnectionModel.Connection.ConnectionType = ConnectionType.VPN;
            }
            else
            {
                ConnectionModel.Connection.ConnectionType = ConnectionTypeDescriptor.ToConnectionType(connectionTypeDescriptor.TypeValue);
            }
            ConnectionModel.ConnectionSubType = connectionTypeDescriptor.SubType;
        }
        #endregion

        #region Utils
        private RDMImage[] DefaultImages()
        {
            // The first entry is the large default image for the connection's type and subtype;
            // the colored variants for this connection follow it.
            var image = Kernel.ImageService.GetDefaultLargeImage(ConnectionModel.Connection.ConnectionType, ConnectionModel.Connection.ConnectionSubType);

            if (image != null)
            {
                var defaultImages = new List<RDMImage>();
                defaultImages.Add(new RDMImage(image));

                var temp = RDMImagePicker.GetDefaultColoredLargeImages(Connection).ToArray();
                if (temp != null)
                {
                    defaultImages.AddRange(temp);
                }

                return defaultImages.ToArray();
            }

            // With no default image for the type, an empty array is returned and no colored
            // variants are offered.
            return new RDMImage[0];
        }
        #endregion
        
    }
}
