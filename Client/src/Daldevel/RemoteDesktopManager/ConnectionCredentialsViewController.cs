/*
 * Provides the macOS editor page for a credential entry: a registered view class plus a controller
 * whose exported flags feed Cocoa bindings in the nib. When the nib loads, the controller binds
 * the image picker to the connection model, seeds a default image and focuses the name field.
 * Picking groups from a sheet rewrites the model's Group. OnBeforeOKClick validates in order
 * (name, group, base checks) and only then fills a blank name from DefaultName. SaveSelectedType
 * copies the chosen credential type onto the model's credentials.
 */
using AppKit;
using Client;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under this name so the nib can instantiate it; the coder constructor is used for
    /// nib decoding and the handle constructor for wrapping an existing native object.
    /// </summary>
    [Foundation.Register("ConnectionCredentialsView")]
    public class ConnectionCredentialsView : BaseView
    {
        public ConnectionCredentialsView(nint handle) : base(handle) { }
         [Foundation.Export("initWithCoder:")]
        public ConnectionCredentialsView(Foundation.NSCoder coder) : base (coder) {}
    }

	[Daldevel.RemoteDesktopManager.ViewForConnectionType(ConnectionType.CredentialEntry)]
    [Foundation.Register ("ConnectionCredentialsViewController")]
	public class ConnectionCredentialsViewController : BaseConnectionViewController
    {
        public ConnectionCredentialsViewController(nint handle) : base(handle) { }
        [Foundation.Export("initWithCoder:")]
        public ConnectionCredentialsViewController(Foundation.NSCoder coder) : base(coder) { }
		/// <summary>
		/// Loads the interface from the nib with the same name as the controller, taken from the
		/// main bundle.
		/// </summary>
		public ConnectionCredentialsViewController (Connection connection) : base (connection, "ConnectionCredentialsViewController", Foundation.NSBundle.MainBundle) { }

        [Foundation.Outlet]
        private NSBox bHeaderBox { get; set; }

        [Foundation.Outlet]
        private RDMImagePicker ipEntryImage { get; set; }

        [Foundation.Outlet]
        private NSTextField txtName { get; set; }

        /// <summary>
        /// Export exposes the property as a key-value key for nib bindings; the value comes from
        /// the global data source, not from the edited connection.
        /// </summary>
        [Foundation.Export("isAdvancedDataSource")]
        public bool IsAdvancedDataSource
        {
            get
            {
                return Kernel.ConnectionService.DataSource.IsAdvancedDataSource;
            }
        }

        [Foundation.Export("isEmbeddedMode")]
        public bool IsEmbeddedMode
        {
            get
            {
                // True only for EmbeddedOverride; any other non-None override mode still yields
                // false.
                return this.ConnectionOverrideMode == ConnectionOverrideMode.EmbeddedOverride;
            }
        }

        [Foundation.Export("isPassword")]
        public bool IsPassword
        {
            get
            {
                // Null-guarded, so bindings get false instead of an exception while the model or
                // its credentials are not set.
                return ConnectionModel != null && ConnectionModel.Credentials != null && ConnectionModel.Credentials.CredentialType == CredentialResolverConnectionType.Password;
            }
        }

        [Foundation.Export("isPasswordList")]
        public bool IsPasswordList
        {
            get
            {
                return ConnectionModel != null && ConnectionModel.Credentials != null && ConnectionModel.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList;
            }
        }

        public ConnectionCredentialsView View
        {
            get
            {
                return (ConnectionCredentialsView)base.View;
            }
        }

        /// <summary>
        /// Private but exported, so bindings can still read it; unlike IsPassword it has no null
        /// guard, so ConnectionModel must exist whenever it is read.
        /// </summary>
        [Foundation.Export("hideShowCredentials")]
        private bool HideShowCredentials
        {
            get
            {
                return !ConnectionModel.AllowClipboard;
            }
        }

        [Foundation.Export("hideViewCredentialsAction")]
        private bool HideViewCredentialsAction
        {
            get
            {
                return !ConnectionModel.AllowViewPasswordAction;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The picker's selected image and image name both stay in sync with the model through
            // bindings.
            ipEntryImage.Bind("value", ConnectionModel, "Image");
            ipEntryImage.Bind("imageName", ConnectionModel, "imageName");

            // Passed as a method group, so the default list is rebuilt from the current credential
            // type each time the picker asks.
            ipEntryImage.AddDefaultImageList(GetDefaultImages);

            // With no stored image, the picker shows the first default, which is the plain large
            // image for the credential type; each GetDefaultImages call builds a fresh array.
            if (ConnectionModel.Image == null && GetDefaultImages().Length > 0)
            {
                // The current image is undefined so we set the ipEntryImage to the first item
                ipEntryImage.Image = GetDefaultImages()[0].Image.ToNSImage();
            }

            // Focus is requested once the view is inside a window, since a control can only become
            // first responder there.
            View.DidMoveToWindow += () =>
            {
                var result = this.txtName.BecomeFirstResponder();
            };
        }

        [Foundation.Action("butBrowseClick:")]
        private void butBrowseClick(Foundation.NSObject sender)
        {
            var groupController = new SelectGroupController();
            groupController.ShowSessionGroup = true;
            groupController.AllowsMultipleSelection = true;

            // Groups are offered from the private connection list when that service is current,
            // otherwise from the shared one.
            if (Kernel.PrivateConnectionService.IsCurrent)
            {
                groupController.LoadConnectionList(Kernel.PrivateConnectionService.Connections);
            }
            else
            {
                groupController.LoadConnectionList(Kernel.ConnectionService.Connections);
            }

            var dialogResult = DialogHelper.RunSheetForController(groupController);
            // Cancel or an empty selection leaves the model's Group untouched.
            if (dialogResult == System.Windows.Forms.DialogResult.Cancel ||
                Daldevel.Utils.ArrayUtils.IsNullOrEmpty(groupController.SelectedNodes))
            {
                return;
            }

            var groupList = string.Empty;
            // Only nodes with a parent contribute, so root nodes are skipped; selecting tags "A"
            // and "A\B" plus the root gives "A; A\B".
            foreach (var selectedNode in groupController.SelectedNodes)
            {
                if (selectedNode.ParentNode != null)
                {
                    if(!string.IsNullOrEmpty(groupList))
                    {
                        groupList += "; ";
                    }
                    groupList += selectedNode.Tag.ToString();
                }
            }

            // Replaces the previous Group value rather than appending to it.
            ConnectionModel.Group = groupList;
        }

        public override void CalculatePreferredSize()
        {
            // The preferred size is exactly the header box's frame size.
            var viewHeight = bHeaderBox.Frame.Height;
            var viewWidth = bHeaderBox.Frame.Width;

            View.PreferredSize = new CoreGraphics.CGSize(viewWidth, viewHeight);
        }

        public override bool OnBeforeOKClick()
        {
            // In any override mode every check, the Encrypt flag and the name default are skipped.
            if(this.ConnectionOverrideMode !=  ConnectionOverrideMode.None)
            {
                return true;
            }

            // Set before validation, so Encrypt stays true even if a later check rejects the
            // click.
            ConnectionModel.Encrypt = true;

            if(!IsTemplateMode)
            {
                // Outside template mode a name is required only if there is no DefaultName to fall
                // back on.
                if (string.IsNullOrWhiteSpace(ConnectionModel.Name) && string.IsNullOrWhiteSpace(DefaultName))
                {
                    Kernel.UIService.ShowValidationMessage(Properties.MsgResources.TheCredentialEntryNameIsRequired);
                    return false;
                }
            }

            // The group check runs before the base checks, so a failure here stops the base
            // validation from running.
            if(!CanSaveInGroup(ConnectionModel.Group, IsNew))
            {
                return false;
            }

            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // The default name is applied only after every check has passed; in template mode the
            // name can stay blank.
            if (string.IsNullOrWhiteSpace(ConnectionModel.Name))
            {
                ConnectionModel.Name = DefaultName;
            }
            return true;
        }

        public override void SaveSelectedType(System.Collections.Generic.IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
        {
            // Only the first selected descriptor is used; at least one must be passed.
            var credentialResolverTypeDescriptor = selectedTypeDescriptors.FirstOrDefault();
            ConnectionModel.Credentials.CredentialType = CredentialResolverConnectionTypeDescriptor.ToCredentialResolverConnectionType(credentialResolverTypeDescriptor.TypeValue);
            ConnectionModel.Credentials.ConnectionSubType = credentialResolverTypeDescriptor.SubType;
        }

        private RDMImage[] GetDefaultImages()
        {
            // Returns the base image first, then the colored variants; e.g. one base image and
            // three colored ones give four items with the base at index 0. Without a base image
            // the result is empty, even when colored images exist.
            var image = Kernel.ImageService.GetDefaultLargeImage(ConnectionModel.Connection.Credentials.CredentialType, ConnectionModel.Connection.Credentials.ConnectionSubType);
            if (image != null)
            {
                var images = new System.Collections.Generic.List<RDMImage>();
                images.Add(new RDMImage(image, null, null));

                var colorImages = RDMImagePicker.GetDefaultColoredLargeImages(Connection).ToArray();
                if (colorImages != null)
                {
                    images.AddRange(colorImages);
                }

                return images.ToArray();
            }
            return new RDMImage[] { };
        }
    }
}
