/*
 * Edits a data entry. It exposes bindable properties for the data source kind, the display modes
 * offered and whether the monitor option is enabled. It lets the user pick one or more groups and
 * validates the entry on OK. On awake, the image picker is bound to the model's image, with a
 * default image derived from the entry's connection types, and the enabled state of the monitor
 * option follows changes to the data entry type. Selected type descriptors are turned into the
 * entry's list of connection type infos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Enums;
using Foundation;
using AppKit;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
	[ViewForConnectionType(ConnectionType.DataEntry)]
	[Register ("ConnectionDataEntryViewController")]
	public class ConnectionDataEntryViewController : BaseConnectionViewController
	{
		public ConnectionDataEntryViewController (IntPtr handle) : base (handle)
		{

		}

		[Export("initWithCoder:")]
		public ConnectionDataEntryViewController(NSCoder coder) : base(coder)
		{

		}

        public ConnectionDataEntryViewController(Connection connection) : base(connection, ClassNameConstants.ConnectionDataEntryView, NSBundle.MainBundle)
		{

		}


        [Outlet] 
        NSBox boxDataEntryDetailInfo { get; set; }
		
		[Outlet]
		NSBox boxDataEntryHeaderInfo { get; set; }
		
		[Outlet]
		RDMImagePicker ipEntryImage { get; set; }
		
		[Outlet]
		NSTextField txtName { get; set;}


        [Action("butBrowseClick:")]
        void ButBrowseClick(NSObject sender)
        {
            // Group nodes can be picked, and more than one at a time.
            var controller = new SelectGroupController();
            controller.ShowSessionGroup = true;
            controller.AllowsMultipleSelection = true;

            // The picker lists the private connections when that service is current, and the
            // regular connection list otherwise.
            if (Kernel.PrivateConnectionService.IsCurrent)
            {
                controller.LoadConnectionList(Kernel.PrivateConnectionService.Connections);
            }
            else
            {
                controller.LoadConnectionList(Kernel.ConnectionService.Connections);
            }

            var dialogResult = DialogHelper.RunSheetForController(controller);

            // On cancel, or when nothing is selected, the existing group is left unchanged.
            if (dialogResult == System.Windows.Forms.DialogResult.Cancel || controller.SelectedNodes.IsNullOrEmpty())
            {
                return;
            }

            var result = string.Empty;
            foreach (TreeListNode node in controller.SelectedNodes)
            {
                // Nodes without a parent are skipped. The tags of the other nodes are joined with
                // Separators.Group; for example, picking the root plus groups A and B gives A, the
                // separator, then B.
                if (node.ParentNode != null)
                {
                    if (!string.IsNullOrEmpty(result))
                    {
                        result += Separators.Group;
                    }

                    result += node.Tag.ToString();
                }
            }

            // The result replaces the group; it is not added to it. If only parentless nodes were
            // selected, the group becomes an empty string.
            ConnectionModel.Group = result;
        }


		private void ReleaseDesignerOutlets()
		{

            if(boxDataEntryDetailInfo != null) {
                boxDataEntryDetailInfo.Dispose();
                boxDataEntryDetailInfo = null;
            }

            if(boxDataEntryHeaderInfo != null) {
                boxDataEntryHeaderInfo.Dispose();
                boxDataEntryHeaderInfo = null;
            }

            if(ipEntryImage != null) {
                ipEntryImage.Dispose();
                ipEntryImage = null;
            }

            if(txtName != null) {
                txtName.Dispose();
                txtName = null;
            }
			
		}

        /// <summary>
        /// Exported so that bindings can react to whether the current data source is advanced.
        /// </summary>
        [Export("isAdvancedDataSource")]
        public bool IsAdvancedDataSource
        {
            get
            {
                return Kernel.ConnectionService.DataSource.IsAdvancedDataSource;
            }
        }

        public new ConnectionDataEntryView View
        {
            get
            {
                return (ConnectionDataEntryView) base.View;
            }
        }

        [Export("availableDisplayModes")]
        NSArray AvailableDisplayModes
        {
            get
            {
                // The list is built on first read and then cached in availableDisplayModes.
                if (availableDisplayModes == null)
                {
                    var supportExternal = false;

                    // A single connection type that supports external display is enough to keep
                    // the External mode.
                    foreach (var info in Connection.DataEntry.ConnectionTypeInfos)
                    {
                        if (DataEntryConnectionTypeManager.Find(info.DataEntryConnectionType, info.SubConnectionType).SupportExternal)
                        {
                            supportExternal = true;
                            break;
                        }
                    }

                    var modes = ConnectionModel.AvailableDisplayModes.ToManagedArray<EnumValueModel>();
                    
					// If none of the entry's types supports external display, the External mode is
					// removed from the choices.
					if (!supportExternal)
                    {
                        modes = modes.Where(c => c.Value != (int)ConnectionDisplayMode.External).ToArray();
                    }

                    availableDisplayModes = NSArray.FromNSObjects<EnumValueModel>(modes);
                }

                return availableDisplayModes;
            }
        }

        [Export("displayMonitorEnabled")]
        bool DisplayMonitorEnabled
        {
            get
            {
                return displayMonitorEnabled;
            }

            // The property is wrapped in will-change and did-change notifications so that controls
            // bound to "displayMonitorEnabled" update.
            set
            {
                WillChangeValue("displayMonitorEnabled");
                displayMonitorEnabled = value;
                DidChangeValue("displayMonitorEnabled");
            }
        }

        bool displayMonitorEnabled;
        NSArray availableDisplayModes;


		public override void AwakeFromNib()
		{
			base.AwakeFromNib ();

			// The picker's image is bound to the model's Image property, so an image chosen in the
			// picker is written to the model.
			ipEntryImage.Bind ("image", ConnectionModel, "Image", null);

			// With no stored image, the picker shows the default image derived from the connection
			// types.
			if(ConnectionModel.Image == null)
			{
				ipEntryImage.Image = GetDefaultImages()[0].ToNSImage();
			}

            View.DidMoveToWindow += () =>
            {
                var result = txtName.BecomeFirstResponder();
            };

            // The monitor option is disabled while the connection's display mode is Monitor. It is
            // evaluated again each time DataEntryType changes.
            DisplayMonitorEnabled = ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.Monitor;

            ObservingHandler.StartObserving(ConnectionModel, "DataEntryType", Foundation.NSKeyValueObservingOptions.New, (s, o, c) =>
			{
				DisplayMonitorEnabled = ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.Monitor;
			});
		}


		public override void CalculatePreferredSize()
		{
            // In template mode the header is left out. For example, a 120-point header and a
            // 300-point detail box give 420, or 300 in template mode.
            var height = (ConnectionEditMode == ConnectionEditMode.Template ? 0 : boxDataEntryHeaderInfo.Frame.Height) + boxDataEntryDetailInfo.Frame.Height;
            var width = boxDataEntryHeaderInfo.Frame.Width;

            View.PreferredSize = new CoreGraphics.CGSize(width, height);
		}

		public override bool OnBeforeOKClick()
		{
			// Encryption is switched on before the checks run, so it stays set even when
			// validation fails.
			ConnectionModel.Encrypt = true;

            // The group check comes before the name check; if it fails, OK stops without any name
            // message.
            if (!CanSaveInGroup(ConnectionModel.Group, IsNew))
                return false;
            if (string.IsNullOrWhiteSpace(ConnectionModel.Name))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheDataEntryNameIsRequired);
                return false;
            }
            
			return base.OnBeforeOKClick();
		}

        public override void SaveSelectedType(IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
        {
            // A null selection leaves the existing type infos in place.
            if(selectedTypeDescriptors == null)
            {
                return;
            }

            var connectionTypeInfos = new List<Business.DataEntryConnectionTypeInfo>();
            foreach (var item in selectedTypeDescriptors)
            {
                DataEntryConnectionTypeInfo connectionTypeInfo = null;
                
                connectionTypeInfo = new DataEntryConnectionTypeInfo((DataEntryConnectionType) item.TypeValue, item.SubType);
				connectionTypeInfos.Add(connectionTypeInfo);
            }

            // The whole array is replaced, so types that are not in the selection are dropped.
            Connection.DataEntry.ConnectionTypeInfos = connectionTypeInfos.ToArray();
        }

        public override void SetImage(NSImage image)
		{
			ipEntryImage.Image = image;
		}

        IImage[] GetDefaultImages()
        {
            IImage image = null;

            // A type's image is used only when it is the only type with a default image. When a
            // second type also has one, image is reset to null and the loop stops. For example, [A
            // with an image, B with none] gives A's image, while [A with an image, B with an
            // image] gives the OneLine default.
            foreach (var type in ConnectionModel.Connection.DataEntry.ConnectionTypes)
            {
                var loopImage = Kernel.ImageService.GetDefaultLargeImage(type.DataEntryConnectionType, type.SubConnectionType);
                if (image != null && loopImage != null)
                {
                    image = null;
                    break;  
                }

                image = loopImage ?? image;
            }

            // The OneLine image is the fallback both when no type has an image and when several
            // do.
            if (image == null)
            {
                image = Kernel.ImageService.GetDefaultLargeImage(DataEntryConnectionType.OneLine, string.Empty);
            }

            return new[] { image };
        }

        IImage[] GetWebIcons()
        {
            // Returns an empty array when there is no URL, or when no favicon is found for it.
            if (string.IsNullOrWhiteSpace(ConnectionModel.DataEntry.Url))
            {
                return new IImage[] { }; ;
            }

            var image = Kernel.ImageService.GetFavicon(ConnectionModel.DataEntry.Url, null, 2000);

            if (image == null)
            {
                return new IImage[] { }; ;
            }
            
            return new[] { image };
        }
    }
}
