/*
 * Edits a session tool entry. It sets up an image picker with default images for the tool type,
 * puts focus on the name field once the view is shown, and lets the user pick one or more groups.
 * DefaultColoredLargeImages feeds the picker's default list and also supplies the initial image.
 * OnBeforeOKClick runs the base checks first and writes DefaultName into the model only after
 * every check has passed, so a rejected OK leaves the name as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Utils;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
    [ViewForConnectionType(ConnectionType.SessionTool)]
    [Register("ConnectionSessionToolViewController")]
    public partial class ConnectionSessionToolViewController : BaseConnectionViewController
    {
        public ConnectionSessionToolViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionSessionToolViewController(NSCoder coder) : base(coder)
        {
        }

        public ConnectionSessionToolViewController(Connection connection) : base(connection, "ConnectionSessionTool",
                NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Exported so nib bindings can read it by key. It is true only for an advanced data source
        /// and when the entry is not being added from a template.
        /// </summary>
        [Export("isSecurityGroupAvailable")]
        public bool IsSecurityGroupAvailable
        {
            get
            {
                return Kernel.ConnectionService.DataSource.IsAdvancedDataSource &&
                       ConnectionEditMode != ConnectionEditMode.AddWithTemplate;
            }
        }

        public new ConnectionSessionToolView View => (ConnectionSessionToolView)base.View;


        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.ipImage.Bind("image", this.ConnectionModel, "Image", null);
            this.ipImage.Bind("contentObject", this.ConnectionModel, "contentObject", null);

            // When a template is being edited, the picker gets no default image list. The method
            // itself is passed, not its result.
            if (this.ConnectionEditMode != ConnectionEditMode.EditTemplate)
            {
                this.ipImage.AddDefaultImageList(DefaultColoredLargeImages);
            }

            // The first default image is the plain large image for the tool type; when that list is
            // empty the image is left unset.
            if (this.ConnectionModel.Image == null)
            {
                var defaultImages = this.DefaultColoredLargeImages();

                if (defaultImages.Length > 0)
                {
                    this.ipImage.Image = (NSImage)defaultImages[0].Image;
                }
            }

            // Focus is set on DidMoveToWindow, once the view is in a window; while the nib is
            // still loading there is no window for the field to take focus in.
            this.View.DidMoveToWindow += this.SetInitialFocus;
        }

        public override void CalculatePreferredSize()
        {
            // Reassigns the view's current preferred size, so nothing is recomputed here.
            var height = this.View.PreferredSize.Height;
            var width = this.View.PreferredSize.Width;

            this.View.PreferredSize = new CGSize(width, height);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // A blank name is an error only if there is also no DefaultName to fall back on.
            if (string.IsNullOrWhiteSpace(this.ConnectionModel.Name))
            {
                if (string.IsNullOrWhiteSpace(this.DefaultName))
                {
                    UIManager.ShowValidationMessage(Properties.MsgResources.TheSessionToolNameIsRequired);
                    return false;
                }
            }

            // CanSaveInGroup is told whether the entry is new; a false result blocks OK.
            if (!this.CanSaveInGroup(this.ConnectionModel.Group, this.IsNew))
            {
                return false;
            }

            // Whitespace-only names also count as blank here, as in the earlier check.
            if (string.IsNullOrWhiteSpace(this.ConnectionModel.Name))
            {
                this.ConnectionModel.Name = this.DefaultName;
            }

            return true;
        }

        public override void SaveSelectedType(IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
        {
            // Only the first selected descriptor is used. Its TypeValue is converted to a tool
            // type and its SubType is copied to the model.
            var typeDescriptor = selectedTypeDescriptors.FirstOrDefault();

            this.ConnectionModel.Connection.Tools.ConnectionType = SessionToolConnectionTypeDescriptor.ToSessionToolConnectionType(typeDescriptor.TypeValue);
            this.ConnectionModel.Tools.ConnectionSubType = typeDescriptor.SubType;
        }

        private RDMImage[] DefaultColoredLargeImages()
        {
            var image = Kernel.ImageService.GetDefaultLargeImage(this.ConnectionModel.Connection.Tools.ConnectionType, this.ConnectionModel.Connection.Tools.ConnectionSubType);

            if (image != null)
            {
                var retVal = new List<RDMImage> { new RDMImage(image, null, null) };

                var colors = RDMImagePicker.GetDefaultColoredLargeImages(Connection).ToArray();

                if (colors != null)
                {
                    retVal.AddRange(colors);
                }

                return retVal.ToArray();
            }
            else
            {
                return new RDMImage[] { };
            }
        }

        private void SetInitialFocus()
        {
            var focus = this.txtName.BecomeFirstResponder();
        }

        #region Actions

        [Action("butBrowseClick:")]
        private void ButBrowseClick(NSObject sender)
        {
            var selectGroupController = new SelectGroupController { ShowSessionGroup = true, AllowsMultipleSelection = true };

            // Lists the private connections when that service is current; otherwise the main
            // connection list is shown.
            if (Kernel.PrivateConnectionService.IsCurrent)
            {
                selectGroupController.LoadConnectionList(Kernel.PrivateConnectionService.Connections);
            }
            else
            {
                selectGroupController.LoadConnectionList(Kernel.ConnectionService.Connections);
            }

            // Cancel or an empty selection returns without touching ConnectionModel.Group.
            if (DialogHelper.RunSheetForController(selectGroupController) == DialogResult.Cancel || selectGroupController.SelectedNodes.IsNullOrEmpty())
                return;

            var group = string.Empty;

            foreach (var node in selectGroupController.SelectedNodes)
            {
                // Nodes without a parent are skipped, so a top-level node never enters the result.
                if (node.ParentNode == null)
                    continue;

                // Tags are joined by newlines: nodes tagged A\B and C give "A\B", then a newline,
                // then "C".
                if (!String.IsNullOrEmpty(group))
                {
                    group += Environment.NewLine;

                }
                group += node.Tag;
            }

            this.ConnectionModel.Group = group;
        }

    #endregion
    }
}
