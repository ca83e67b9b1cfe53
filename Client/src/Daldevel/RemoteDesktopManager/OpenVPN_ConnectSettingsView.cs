/*
 * Edits the settings of an OpenVPN Connect add-on VPN in an AppKit dialog, keeping a configuration
 * model loaded from XML add-on properties. The model comes from either the unified VPN store or
 * the Mac-specific store, depending on UseUnifiedVPN. It is written back to that same store on OK
 * or save. Grid controls bind to the model through key-value coding, and the selected profile type
 * decides whether the file-path row or the embedded-data row is shown. When UseUnifiedVPN flips,
 * the current edits are saved to the store being left and the model is reloaded from the other
 * store.
 */
using System;
using AppKit;
using CoreText;
using Foundation;
using ObjCRuntime;
using Client;
using Daldevel.UIGrid;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid.Core;
using Daldevel.Utils;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Native view class for the nib, with only the constructors that AppKit needs to create it
    /// from a handle or unarchive it.
    /// </summary>
    [Register("OpenVPNConnectSettingsView")]
    public class OpenVPNConnectSettingsView : BaseView
    {
        public OpenVPNConnectSettingsView(NativeHandle handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public OpenVPNConnectSettingsView(NSCoder coder) : base(coder)
        {

        }
    }

    /// <summary>
    /// Links the OpenVPN Connect add-on descriptor to this editor; the connection fields go on the
    /// first tab and the shared advanced VPN settings on the second.
    /// </summary>
    [EditorForAddOn(typeof(OpenVPNConnectAddOnDescriptor))]
    [Register("OpenVPNConnectSettingsViewController")]
    public class OpenVPNConnectSettingsViewController : VPNSettingsViewController
    {
        [Outlet]
        NSView tabViewConnection { get; set; }

        [Outlet]
        NSTabView tabViewOpenVPN { get; set; }

        /// <summary>
        /// Sizes passed to the grid cells, with the text view height also used as the height of the
        /// profile data row.
        /// </summary>
        const int LABEL_WIDTH = 200;
        const int TEXTFIELD_WIDTH = 320;
        const int TEXTVIEW_HEIGHT = 150;

        /// <summary>
        /// Created in BuildAdvancedTab; SaveConnectionFromControls forwards to it, so the advanced
        /// tab must be built before a save.
        /// </summary>
        AdvancedVPNSettingsViewController advancedVPNSettingsViewController;

        /// <summary>
        /// Built lazily by the ConfigurationModel getter; setting it to null makes the next read
        /// reload from the connection's properties.
        /// </summary>
        OpenVPNConnectConfigurationModel configurationModel;

        /// <summary>
        /// Kept so that ProfileTypeChanged can show or hide the file row and the data row after the
        /// grid is built.
        /// </summary>
        UIRow fileUIRow;
        UIRow dataUIRow;

        /// <summary>
        /// Second tab item; BuildAdvancedTab puts the advanced controller's view here.
        /// </summary>
        public override NSView AdvancedView => tabViewOpenVPN.Items[1].View;

        /// <summary>
        /// Exported as configurationModel so that bindings on key paths like
        /// self.configurationModel.profilePath resolve through it.
        /// </summary>
        [Export("configurationModel")]
        public OpenVPNConnectConfigurationModel ConfigurationModel
        {
            get
            {
                // Loads from the store that UseUnifiedVPN selects: when it is true,
                // VPN.AddOn.Properties is parsed; when false, VPNMac.AddOn.Properties is.
                if (configurationModel == null)
                {
                    if (ConnectionModel.Connection.VPN.UseUnifiedVPN)
                        configurationModel = new OpenVPNConnectConfigurationModel(Engine, OpenVPNConnectConfiguration.FromXml(ConnectionModel.Connection.VPN.AddOn.Properties));
                    else
                        configurationModel = new OpenVPNConnectConfigurationModel(Engine, OpenVPNConnectConfiguration.FromXml(ConnectionModel.Connection.VPNMac.AddOn.Properties));
                }

                return configurationModel;
            }

            set
            {
                // Wrapping the assignment in change notifications lets every bound control and the
                // profile type observer see the replacement model.
                WillChangeValue("configurationModel");

                configurationModel = value;

                DidChangeValue("configurationModel");
            }
        }

        public override NSView SettingsView => tabViewOpenVPN.Items[0].View;

        public OpenVPNConnectSettingsView View => (OpenVPNConnectSettingsView)base.View;

        public OpenVPNConnectSettingsViewController(NativeHandle handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public OpenVPNConnectSettingsViewController(NSCoder coder) : base(coder)
        {

        }

        /// <summary>
        /// Loads the OpenVPNConnectSettingsView nib from the main bundle.
        /// </summary>
        public OpenVPNConnectSettingsViewController(Managers.ConnectionEngine engine, AddOnVPNTypeDescriptor descriptor) : base(engine, descriptor, "OpenVPNConnectSettingsView", NSBundle.MainBundle)
        {

        }

        /// <summary>
        /// Lets the user pick one OpenVPN configuration file and stores only its path; a cancelled
        /// panel, an empty array or a blank path leaves the model unchanged.
        /// </summary>
        void BrowseProfile(object sender, EventArgs e)
        {
            Kernel.UIService.ShowOpenPanel(FilterConsts.OPENVPN_CONFIGURATION, false, filePath =>
            {
                var fileName = filePath?.Length > 0 ? filePath[0] : null; // only 1 file should be selected

                if (string.IsNullOrWhiteSpace(fileName))
                    return;

                ConfigurationModel.ProfilePath = fileName;
            });
        }

        /// <summary>
        /// Unlike BrowseProfile, this reads the chosen file and replaces ProfileData with its full
        /// text instead of keeping the path.
        /// </summary>
        void BrowseProfileData(object sender, EventArgs e)
        {
            Kernel.UIService.ShowOpenPanel(FilterConsts.OPENVPN_CONFIGURATION, false, filePath =>
            {
                var fileName = filePath?.Length > 0 ? filePath[0] : null; // only 1 file should be selected

                if (string.IsNullOrWhiteSpace(fileName))
                    return;

                ConfigurationModel.ProfileData = FileUtils.ReadAllText(fileName);
            });
        }

        /// <summary>
        /// Binding vpnEnabled and connectionModel to this controller makes the advanced controller
        /// follow the same values before its view replaces tab 1.
        /// </summary>
        void BuildAdvancedTab()
        {
            advancedVPNSettingsViewController = new AdvancedVPNSettingsViewController(Engine, ConnectionTypeDescriptor);
            advancedVPNSettingsViewController.Bind("vpnEnabled", this, "vpnEnabled");
            advancedVPNSettingsViewController.Bind("connectionModel", this, "connectionModel");
            tabViewOpenVPN.Item(1).View = advancedVPNSettingsViewController.View;
        }

        void BuildConnectionGrid()
        {
            // Continuous updates push each keystroke to the model instead of waiting for editing
            // to end.
            BindingOptions continuousBinding = new BindingOptions { ContinuouslyUpdatesValue = true };

            var grid = new UIGrid.UIGrid(Class.Name);

            var box = grid.CreateBox();

            var modeCb = new UIPopUpButtonCell(TEXTFIELD_WIDTH);
            // The popup lists the available launch modes, shows each one's text, and writes the
            // chosen object back to the model's selected launch mode.
            modeCb.NativeButton.Bind("content", this, "self.configurationModel.openVPNConnectAvailableLaunchMode");
            modeCb.NativeButton.Bind("contentValues", this, "self.configurationModel.openVPNConnectAvailableLaunchMode.text");
            modeCb.NativeButton.Bind("selectedObject", this, "self.configurationModel.openVPNConnectSelectedLaunchMode");
            box.CreateStandardRow(new UILabelCell(UIResources.lblLaunchMode, width: LABEL_WIDTH), modeCb);

            var profileNameCb = new UITextFieldCell(TEXTFIELD_WIDTH);
            profileNameCb.NativeTextField.Bind("value", this, "self.configurationModel.profileName", continuousBinding);
            box.CreateStandardRow(new UILabelCell(UIResources.lblProfileName, width: LABEL_WIDTH), profileNameCb);

            var profileTypeCb = new UIPopUpButtonCell(TEXTFIELD_WIDTH);
            profileTypeCb.NativeButton.Bind("content", this, "self.configurationModel.openVPNConnectAvailableProfileType");
            profileTypeCb.NativeButton.Bind("contentValues", this, "self.configurationModel.openVPNConnectAvailableProfileType.text");
            profileTypeCb.NativeButton.Bind("selectedObject", this, "self.configurationModel.openVPNConnectSelectedProfileType");
            box.CreateStandardRow(new UILabelCell(UIResources.lblProfileType, width: LABEL_WIDTH), profileTypeCb);

            var profileFile = new UITextFieldCell(TEXTFIELD_WIDTH) { RightPadding = 1 };
            profileFile.NativeTextField.Bind("value", this, "self.configurationModel.profilePath", continuousBinding);
            var browseProfileFile = new UIButtonCell(NSImage.ImageNamed(NSImageName.Folder), true);
            // The handler is registered with both an attach lambda and a detach lambda, so
            // EventSubscriptionHandler can remove it as well as add it.
            EventSubscriptionHandler.RegisterEventHandler(BrowseProfile, eventHandler => browseProfileFile.NativeButton.Activated += eventHandler, eventHandler => browseProfileFile.NativeButton.Activated -= eventHandler);

            fileUIRow = box.CreateStandardRow(new UILabelCell(UIResources.lblProfileFile, width: LABEL_WIDTH), profileFile, browseProfileFile);

            // The text view is read-only; its content changes only through the browse and clear
            // buttons.
            var profileData = new UITextViewCell(TEXTVIEW_HEIGHT, TEXTFIELD_WIDTH, true) { RightPadding = 1 };
            profileData.NativeTextView.Editable = false;
            profileData.NativeTextView.Bind("value", this, "self.configurationModel.profileData", continuousBinding);
            profileData.NativeTextView.Editable = false;

            var viewDataFile = new UIButtonCell(NSImage.ImageNamed(NSImageName.QuickLookTemplate), true) { RightPadding = 1 };
            EventSubscriptionHandler.RegisterEventHandler(ViewProfileData, eventHandler => viewDataFile.NativeButton.Activated += eventHandler, eventHandler => viewDataFile.NativeButton.Activated -= eventHandler);

            var browseDataFile = new UIButtonCell(NSImage.ImageNamed(NSImageName.Folder), true) { RightPadding = 1 };
            EventSubscriptionHandler.RegisterEventHandler(BrowseProfileData, eventHandler => browseDataFile.NativeButton.Activated += eventHandler, eventHandler => browseDataFile.NativeButton.Activated -= eventHandler);

            var clearData = new UIButtonCell(NSImage.ImageNamed(NSImageName.StopProgressFreestandingTemplate), true) { RightPadding = 1 };
            EventSubscriptionHandler.RegisterEventHandler(ClearData, eventHandler => clearData.NativeButton.Activated += eventHandler, eventHandler => clearData.NativeButton.Activated -= eventHandler);

            // This row is given the text view's height so the 150-point view fits, with view,
            // browse and clear buttons after it.
            dataUIRow = box.CreateRow(TEXTVIEW_HEIGHT, new UILabelCell(UIResources.lblProfileData, width: LABEL_WIDTH), profileData, viewDataFile, browseDataFile, clearData);

            grid.EmbedUnder(tabViewConnection);

            // Initial makes ProfileTypeChanged run at once, so only the matching row is visible
            // from the start; this must follow the creation of both rows.
            ObservingHandler.StartObserving(this, "self.configurationModel.openVPNConnectSelectedProfileType", NSKeyValueObservingOptions.Initial, ProfileTypeChanged);
        }

        /// <summary>
        /// Asks for confirmation only when there is data to lose; empty data is cleared without a
        /// prompt.
        /// </summary>
        void ClearData(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(ConfigurationModel.ProfileData) && !UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToDeleteData))
                return;
            ConfigurationModel.ProfileData = string.Empty;
        }

        /// <summary>
        /// Shows the row that matches the selected profile type; a value that matches neither type
        /// hides both rows.
        /// </summary>
        void ProfileTypeChanged()
        {
            fileUIRow.Visible = ConfigurationModel.OpenVPNConnectSelectedProfileType.Value == (int)OpenVPNConnectProfileType.File;
            dataUIRow.Visible = ConfigurationModel.OpenVPNConnectSelectedProfileType.Value == (int)OpenVPNConnectProfileType.Data;
        }

        /// <summary>
        /// Because the observer fires after the change, the flag already holds its new value: if it
        /// just became true, the edits belonged to the Mac store, so they are saved to VPNMac
        /// before reloading from VPN, and the reverse when it becomes false.
        /// </summary>
        void UseUnifiedVPNChanged(string keyPath, NSObject observable, NSDictionary change)
        {
            // get/set OpenVPN connect settings based on unifiedVpn
            if (ConnectionModel.Connection.VPN.UseUnifiedVPN)
            {
                ConnectionModel.Connection.VPNMac.AddOn.Properties = ConfigurationModel.ToXml();
                ConfigurationModel = new OpenVPNConnectConfigurationModel(Engine, OpenVPNConnectConfiguration.FromXml(ConnectionModel.Connection.VPN.AddOn.Properties));
            }
            else
            {
                ConnectionModel.Connection.VPN.AddOn.Properties = ConfigurationModel.ToXml();
                ConfigurationModel = new OpenVPNConnectConfigurationModel(Engine, OpenVPNConnectConfiguration.FromXml(ConnectionModel.Connection.VPNMac.AddOn.Properties));
            }
        }

        /// <summary>
        /// Does nothing when there is no data; otherwise shows the data in a sheet and releases the
        /// controller in finally, even if the sheet throws.
        /// </summary>
        void ViewProfileData(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(ConfigurationModel.ProfileData))
                return;
            var controller = new ShowDataViewController(Engine, ConfigurationModel.ProfileData, UIResources.lblProfileData, ImageResources.GetSvgLargeImage(ImageResources.OpenVPNConnect));
            try
            {
                DialogHelper.RunSheetForController(controller);
            }
            finally
            {
                controller.Release();
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Observes the unified flag with New only, so the handler does not run during setup,
            // only on later toggles.
            ObservingHandler.StartObserving(ConnectionModel.VPN, "useUnifiedVPN", NSKeyValueObservingOptions.New, UseUnifiedVPNChanged);

            BuildConnectionGrid();
            BuildAdvancedTab();
        }

        /// <summary>
        /// Base validation runs first, and a false result stops the save and keeps the dialog open.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // save openvpn connect settings based on unifiedVpn
            if (ConnectionModel.Connection.VPN.UseUnifiedVPN)
                ConnectionModel.Connection.VPN.AddOn.Properties = ConfigurationModel.ToXml();
            else
                ConnectionModel.Connection.VPNMac.AddOn.Properties = ConfigurationModel.ToXml();

            return true;
        }

        public override void SaveConnectionFromControls(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            // Like OnBeforeOKClick, this writes to the store that UseUnifiedVPN selects.
            if (ConnectionModel.Connection.VPN.UseUnifiedVPN)
                connection.VPN.AddOn.Properties = ConfigurationModel.ToXml();
            else
                connection.VPNMac.AddOn.Properties = ConfigurationModel.ToXml();

            // Lets the advanced tab write its own fields into the same connection.
            advancedVPNSettingsViewController.SaveConnectionFromControls(connection);
        }

        /// <summary>
        /// Clearing both stores and nulling the model makes the next read rebuild it from the empty
        /// properties, and the null assignment notifies the bindings.
        /// </summary>
        public override void SetToDefault()
        {
            // reset both openvpn connect settings
            ConnectionModel.Connection.VPN.AddOn.Properties = String.Empty;
            ConnectionModel.Connection.VPNMac.AddOn.Properties = String.Empty;
            ConfigurationModel = null;
        }

        /// <summary>
        /// Disposes each outlet and nulls it, so a second call skips the outlets already released.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (tabViewConnection != null)
            {
                tabViewConnection.Dispose();
                tabViewConnection = null;
            }

            if (tabViewOpenVPN != null)
            {
                tabViewOpenVPN.Dispose();
                tabViewOpenVPN = null;
            }
        }
    }
}
