/*
 * Provides the Cocoa view and its controller for editing a data-entry connection. The controller
 * binds the image picker to the connection model and, when the model has no image, shows an icon
 * derived from the entry's connection types instead. It keeps a key-value-observable flag tied to
 * the connection's display mode and recomputes it when the model reports a change. On OK it forces
 * encryption and checks the group and name before deferring to the base checks. The browse action
 * fills the model's Group with a semicolon-separated list from a group selection sheet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using ObjCRuntime;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Daldevel.Cloud.ApiWrapper;
using Client.Resources;
using Daldevel.Drawing;
using Daldevel.Imaging;
using Daldevel.Utils;
using Daldevel.Utils.Mac;
using Daldevel.WaykDen.Client;
using Debug = System.Diagnostics.Debug;

namespace Daldevel.RemoteDesktopManager
{
    #region ConnectionDataEntryView

    [Register("ConnectionDataEntryView")]
    public class ConnectionDataEntryView : BaseView, IFittedView
    {
        /// <summary>
        /// The IntPtr constructor wraps an existing native instance; the initWithCoder: constructor
        /// lets a nib create the view.
        /// </summary>
        public ConnectionDataEntryView (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionDataEntryView (NSCoder coder) : base (coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }

    #endregion

    #region ConnectionDataEntryViewController

    [Register("ConnectionDataEntryViewController"), ViewForConnectionType(Business.ConnectionType.DataEntry)]
	public class ConnectionDataEntryViewController : BaseConnectionViewController
	{
		private NSArray _userTokens;
        /// <summary>
        /// Backing value for DisplayMonitorEnabled; it is true unless the connection shows all
        /// monitors.
        /// </summary>
        private bool _displayMonitorEnabled;

        #region Constructors

        public ConnectionDataEntryViewController (IntPtr handle) : base (handle)
		{
		}

        [Export ("initWithCoder:")]
        public ConnectionDataEntryViewController (NSCoder coder) : base (coder)
		{
		}

        public ConnectionDataEntryViewController(Connection connection) : base (connection, string.Empty, NSBundle.MainBundle)
        {
            
        }

        #endregion

        #region Properties

        [Export("isAdvancedDataSource")]
        public bool IsAdvancedDataSource
        {
            get { return Kernel.ConnectionService.DataSource.IsAdvancedDataSource; }
        }
        
        public new ConnectionDataEntryView View => (ConnectionDataEntryView) base.View;

        [Export ("displayMonitorEnabled")]
        private bool DisplayMonitorEnabled
        {
            get { return _displayMonitorEnabled; }
            // Wrapping the assignment in WillChangeValue/DidChangeValue notifies key-value
            // observers of "displayMonitorEnabled", so bound controls refresh instead of keeping
            // the old value.
            set
            {
                WillChangeValue("displayMonitorEnabled");
                _displayMonitorEnabled = value;
                DidChangeValue("displayMonitorEnabled");
            }
        }
        
        #endregion

        #region Method

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            
            // The binding keeps the picker in sync with the model's Image; when that is null, the
            // picker gets the computed type icon directly.
            ipEntryImage.Bind("Image", ConnectionModel, "Image");
            if (ConnectionModel.Image == null)
                ipEntryImage.Image = (NSImage)GetConnectionIcon()[0];
            
            // Focus is deferred until the view is in a window, because a view outside a window
            // cannot become first responder.
            View.DidMoveToWindow += () => txtName.BecomeFirstResponder();
            DisplayMonitorEnabled = ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.AllMonitors;
            // The flag is recomputed whenever the observed model property changes, since
            // AwakeFromNib sets it only once.
            ObservingHandler.StartObserving(ConnectionModel, IsHostPropertyName, NSKeyValueObservingOptions.New, IsHostPropertyNameChanged);
        }
        
        private void IsHostPropertyNameChanged(string s, NSObject n, NSDictionary s1)
        {
            DisplayMonitorEnabled = ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.AllMonitors;
        }

        public override void CalculatePreferredSize()
        {
            // Quick connect leaves the header box out of the height, e.g. a header of 80 and a
            // detail box of 200 give 280 normally but 200 in quick connect; the width always comes
            // from the header box.
            var height = ((ConnectionEditMode == ConnectionEditMode.QuickConnect) ? 0 : boxDataEntryHeaderInfo.Frame.Height) + boxDataEntryDetailInfo.Frame.Height;
            var width = boxDataEntryHeaderInfo.Frame.Width;

            View.PreferredSize = new CoreGraphics.CGSize(width, height);
        }
        
        public override bool OnBeforeOKClick()
        {
            // Encryption is set before validation, so it stays on even when a check below returns
            // false.
            ConnectionModel.Encrypt = true;

            // Returning false keeps the dialog open; the group check runs before the name check.
            if (!CanSaveInGroup(ConnectionModel.Group, IsNew))
            {
                return false;
            }

            if (String.IsNullOrWhiteSpace(ConnectionModel.Name))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheDataEntryNameIsRequired);
                return false;
            }

            return base.OnBeforeOKClick();
        }

        public override void SaveSelectedType(IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
        {
            // A null selection leaves the existing ConnectionTypeInfos untouched, while an empty
            // sequence replaces them with an empty array.
            if (selectedTypeDescriptors == null)
            {
                return;
            }

            var selectedTypeInfo = new List<DataEntryConnectionTypeInfo>();

            foreach (var selectedTypeDescriptor in selectedTypeDescriptors)
            {
                DataEntryConnectionTypeInfo info = new DataEntryConnectionTypeInfo((DataEntryConnectionType) selectedTypeDescriptor.TypeValue, selectedTypeDescriptor.SubType);

                selectedTypeInfo.Add(info);
            }

            Connection.DataEntry.ConnectionTypeInfos = selectedTypeInfo.ToArray();
        }

        public override void SetImage(NSImage image)
        {
            ipEntryImage.Image = image;
        }

        private Drawing.Image[] GetConnectionIcon()
        {
            Drawing.Image icon = null;

            // A type's icon is kept only when exactly one type has a default image: types yielding
            // [null, A] give A, but [A, B] hit a second image, reset to null and stop, so the
            // generic user/password icon is used, as it is when there are no types.
            foreach (var info in ConnectionModel.Connection.DataEntry.ConnectionTypes)
            {
                var currentIcon = Kernel.ImageService.GetDefaultLargeImage(info.DataEntryConnectionType, info.SubConnectionType);

                if (icon != null && currentIcon != null)
                {
                    icon = null;
                    break;
                }

                icon = currentIcon ?? icon;
            }

            if (icon == null)
            {
                icon = Kernel.ImageService.GetDefaultLargeImage(DataEntryConnectionType.GenericUserPass, String.Empty);
            }

            // The icon is returned as a one-element array, the same array shape GetFavicon
            // returns.
            return new Drawing.Image[] { icon };
        }

        private Drawing.Image[] GetFavicon()
        {
            // A blank URL or a failed lookup yields an empty array rather than null.
            if (String.IsNullOrWhiteSpace(ConnectionModel.DataEntry.Url))
            {
                return new Drawing.Image[0];
            }

            var image = Kernel.ImageService.GetFavicon(ConnectionModel.DataEntry.Url, null, 2000);

            if (image == null)
            {
                return new Drawing.Image[0];
            }

            return new Drawing.Image[]
            {
                (Drawing.Image) image
            };
        }

        #endregion

        #region Outlets

        [Outlet]
        private AppKit.NSBox boxDataEntryDetailInfo { get; set; }

        [Outlet]
        private AppKit.NSBox boxDataEntryHeaderInfo { get; set; }

        [Outlet]
        private RDMImagePicker ipEntryImage { get; set; }

        [Outlet]
        private AppKit.NSTextField txtName { get; set; }

        /// <summary>
        /// Each outlet is disposed and then nulled, so a repeated call skips the ones already
        /// released.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (boxDataEntryDetailInfo != null)
            {
                boxDataEntryDetailInfo.Dispose();
                boxDataEntryDetailInfo = null;
            }

            if (boxDataEntryHeaderInfo != null)
            {
                boxDataEntryHeaderInfo.Dispose();
                boxDataEntryHeaderInfo = null;
            }

            if (ipEntryImage != null)
            {
                ipEntryImage.Dispose();
                ipEntryImage = null;
            }

            if (txtName != null)
            {
                txtName.Dispose();
                txtName = null;
            }
        }

        #endregion

        #region Actions

        [Action("butBrowseClick:")]
        private void butBrowseClick(Foundation.NSObject sender)
        {
            // Multiple selection is allowed, so the resulting Group can list several groups.
            var groupSelectionController = new SelectGroupController()
            {
                ShowSessionGroup = true,
                AllowsMultipleSelection = true
            };

            // The list comes from the private connection service when it is current, otherwise
            // from the main connection service.
            if (Kernel.PrivateConnectionService.IsCurrent)
                groupSelectionController.LoadConnectionList(Kernel.PrivateConnectionService.Connections);
            else
                groupSelectionController.LoadConnectionList(Kernel.ConnectionService.Connections);  

            
            // Cancel or an empty selection leaves Group unchanged.
            if (DialogHelper.RunSheetForController(groupSelectionController) == System.Windows.Forms.DialogResult.Cancel || groupSelectionController.SelectedNodes.IsNullOrEmpty())
                return;

            var groupText = String.Empty;

            foreach (var node in groupSelectionController.SelectedNodes)
            {
                // Nodes without a parent are skipped, so selecting only a root yields an empty
                // string, which is still assigned and clears the group.
                if (node.ParentNode == null)
                    continue;

                // The separator goes only between entries, e.g. tags A and B\C give "A; B\C".
                if (!String.IsNullOrEmpty(groupText))
                    groupText += "; ";

                groupText += node.Tag.ToString();
            }

            ConnectionModel.Group = groupText;
        }
        
        #endregion
    }

    #endregion
}
