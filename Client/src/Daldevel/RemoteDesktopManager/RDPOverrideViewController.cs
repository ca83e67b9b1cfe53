/*
 * Builds a macOS settings panel that lets a user override RDP connection options (screen size,
 * sound, gateway, drive redirection, printers, cameras, ports, location, clipboard, smart cards)
 * on a BaseConnectionOverrideModel held in ConnectionOverrideModel. LoadView calls BuildUIGrid,
 * which binds every control to model keys through Cocoa bindings and keeps the indented detail
 * rows in fields. LoadView then registers key-value observers so that SetControlStates runs
 * whenever an override flag, redirectDrivesMac or screenSize changes; SetControlStates shows or
 * hides those rows and sets the enabled state of the custom-size fields and the Configure button.
 * Two buttons open modal sheets for drive selection and gateway credentials. OnBeforeOKClick
 * derives UsesHardDrives from the drive settings before the dialog is accepted.
 */
using System;

using AppKit;
using Foundation;

using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Client;
using Client.Scaffolds;
using Client.Rdm;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The attribute associates this controller with RDPConnectionTypeDescriptor.
    /// </summary>
    [OverrideSettingsViewForTypeDescriptor(typeof(RDPConnectionTypeDescriptor))]
    public class RDPOverrideViewController : BaseOverrideController
    {
        /// <summary>
        /// Backing store for the KVO-compliant CustomEnabled property; the custom width and height
        /// controls bind their enabled state to it.
        /// </summary>
        private bool customEnabled;
        /// <summary>
        /// Set only in the constructors; when true, LoadView adds no HeaderView above the grid.
        /// </summary>
        private readonly bool noHeader;

        private UIButtonCell butConfigure;

        private UIRow allDiskRow;
        private UIRow audioQualityRow;
        private UIRow camerasUIRow;
        private UIRow clipboardUIRow;
        private UIRow configureRow;
        private UIRow customSizeRow;
        private UIRow desktopSizeRow;
        private UIRow gatewayRow;
        private UIRow homeFolderRow;
        private UIRow locationUIRow;
        private UIRow portsUIRow;
        private UIRow printersUIRow;
        private UIRow sizingModeRow;
        private UIRow smartCardsUIRow;
        private UIRow soundHookRow;
        private UIRow specificFolderRow;

        /// <summary>
        /// Embedding constructor: it sets noHeader so that LoadView adds no title header.
        /// </summary>
        public RDPOverrideViewController(ConnectionEngine engine) : base(engine)
        {
            noHeader = true;
        }

        /// <summary>
        /// Wraps the given override in a new BaseConnectionOverrideModel tied to Engine and shows
        /// the header; the mode argument is not stored.
        /// </summary>
        public RDPOverrideViewController(ConnectionEngine engine, BaseConnectionOverride connectionOverride, ConnectionOverrideMode mode) : base(engine)
        {
            ConnectionOverrideModel = new BaseConnectionOverrideModel(Engine, connectionOverride);
            noHeader = false;
        }

        /// <summary>
        /// Exported under the key "customEnabled" so the "self.customEnabled" bindings in
        /// BuildUIGrid can resolve it.
        /// </summary>
        [Export ("customEnabled")]
        bool CustomEnabled
        {
            get { return customEnabled; }
            // The WillChangeValue/DidChangeValue pair sends the KVO notifications; without them
            // the bound text fields and steppers would keep their old enabled state when
            // SetControlStates assigns a new value.
            set { WillChangeValue("customEnabled"); customEnabled = value; DidChangeValue("customEnabled"); }
        }

        /// <summary>
        /// The order matters here: the grid must be built before the observers are registered and
        /// before SetControlStates runs, because SetControlStates dereferences the row fields that
        /// BuildUIGrid assigns.
        /// </summary>
        public override void LoadView()
        {
            base.LoadView();

            UIGrid.UIGrid uiGrid = null;

            HeaderView headerView = null;
            if (!noHeader)
            {
                // The header is created only in the constructor that supplies an override.
                headerView = new HeaderView();
                headerView.TranslatesAutoresizingMaskIntoConstraints = false;
                headerView.Title = UIResources.gbRDPOverride;
                headerView.Image = ImageResources.ApplicationRDMLarge;
                headerView.EmbedUnder(View);
            }

            uiGrid = BuildUIGrid();
            // headerView is still null when noHeader is true, so the grid is embedded with no
            // header to place it under.
            uiGrid.EmbedUnder(View, headerView);

            var size = uiGrid.GetMinimumSize(false, false);
            // The width follows the grid's computed minimum size. The height is fixed at 600
            // whatever the grid's content.
            View.PreferredSize = new CoreGraphics.CGSize(size.Width, 600);

            // Each override flag below has a set of dependent rows in SetControlStates, so every
            // flag change re-runs it.
            ObservingHandler.StartObserving(this, "self.connectionOverrideModel.overrideScreenSize", NSKeyValueObservingOptions.New, SetControlStates);
            ObservingHandler.StartObserving(this, "self.connectionOverrideModel.overrideRemoteSound", NSKeyValueObservingOptions.New, SetControlStates);
            ObservingHandler.StartObserving(this, "self.connectionOverrideModel.overrideGateway", NSKeyValueObservingOptions.New, SetControlStates);
            ObservingHandler.StartObserving(this, "self.connectionOverrideModel.overrideResources", NSKeyValueObservingOptions.New, SetControlStates);
            ObservingHandler.StartObserving(this, "self.connectionOverrideModel.overridePrinters", NSKeyValueObservingOptions.New, SetControlStates);
            ObservingHandler.StartObserving(this, "self.connectionOverrideModel.overrideCameras", NSKeyValueObservingOptions.New, SetControlStates);
            ObservingHandler.StartObserving(this, "self.connectionOverrideModel.overridePorts", NSKeyValueObservingOptions.New, SetControlStates);
            ObservingHandler.StartObserving(this, "self.connectionOverrideModel.overrideLocation", NSKeyValueObservingOptions.New, SetControlStates);
            ObservingHandler.StartObserving(this, "self.connectionOverrideModel.overrideClipboard", NSKeyValueObservingOptions.New, SetControlStates);
            ObservingHandler.StartObserving(this, "self.connectionOverrideModel.overrideSmartCards", NSKeyValueObservingOptions.New, SetControlStates);
            // redirectDrivesMac is observed because it controls whether the Configure button is
            // enabled.
            ObservingHandler.StartObserving(this, "self.connectionOverrideModel.redirectDrivesMac", NSKeyValueObservingOptions.New, SetControlStates);

            // screenSize is observed because CustomEnabled depends on ScreenSizeValue.
            ObservingHandler.StartObserving(this, "self.connectionOverrideModel.screenSize", NSKeyValueObservingOptions.New, SetControlStates);

            // Brings visibility and enabled states in line with the model's initial values before
            // any observer fires.
            SetControlStates();
        }

        /// <summary>
        /// Returns false only when the base check rejects the click; otherwise it recomputes
        /// UsesHardDrives and accepts.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }
            else
            {
                // UsesHardDrives becomes true only if OverrideResources is set and either root or
                // home redirection is on, or specific-folder redirection is on with at least one
                // drive chosen. For example, with override on, root and home off, drives on and
                // two redirected drives, the flag is true. With the same settings and zero drives,
                // it is false. With OverrideResources off, it is false whatever the other settings
                // are.
                if (ConnectionOverrideModel.OverrideResources && (!(!ConnectionOverrideModel.RedirectRootMac && !ConnectionOverrideModel.RedirectHomeMac) ||
                    (ConnectionOverrideModel.RedirectDrivesMac && ConnectionOverrideModel.BaseConnectionOverride.RedirectedDrivesMac.Length > 0 )) ) 
                {
                    ConnectionOverrideModel.UsesHardDrives = true;
                } 
                else
                {
                    ConnectionOverrideModel.UsesHardDrives = false;
                }

                return true;
            }
        }

        /// <summary>
        /// Places every section in one UIBox. Each section has a top-level override checkbox
        /// followed by indented rows (a 50-wide UISpaceCell) stored in fields for SetControlStates.
        /// </summary>
        private UIGrid.UIGrid BuildUIGrid()
        {
            // The grid is given the Objective-C class name of this controller.
            var uigrid = new UIGrid.UIGrid(Class.Name);

            //======================================================================================================
            // Screen Size
            //======================================================================================================
            UIBox boxScreenSize = uigrid.CreateBox();

            var checkBoxOverrideScreenSize = new UICheckBoxCell(UIResources.lblOverrideScreenSize);
            // Two-way binding; toggling the checkbox changes overrideScreenSize, which the
            // observer in LoadView turns into a SetControlStates call.
            checkBoxOverrideScreenSize.NativeButton.Bind("value", this, "self.connectionOverrideModel.overrideScreenSize");
            boxScreenSize.CreateCheckboxRow(checkBoxOverrideScreenSize);

            var sizingModeList = new UIPopUpButtonCell(150);
            // The popup's content is the model's list, the titles shown come from each item's
            // "text", and selectedObject writes the chosen item back to screenSizingMode.
            sizingModeList.NativeButton.Bind("content", this, "self.connectionOverrideModel.availableScreenSizingModes");
            sizingModeList.NativeButton.Bind("contentValues", this, "self.connectionOverrideModel.availableScreenSizingModes.text");
            sizingModeList.NativeButton.Bind("selectedObject", this, "self.connectionOverrideModel.screenSizingMode");

            // Kept in a field so SetControlStates can hide it when the screen-size override is
            // off.
            this.sizingModeRow = boxScreenSize.CreateStandardRow(new UISpaceCell(50), new UILabelCell(UIResources.lblScreenSizingMode, 150, true), sizingModeList);

            var screenSizeList = new UIPopUpButtonCell(150);
            screenSizeList.NativeButton.Bind("content", this, "self.connectionOverrideModel.availableScreenSize");
            screenSizeList.NativeButton.Bind("contentValues", this, "self.connectionOverrideModel.availableScreenSize.text");
            // Changing this selection updates screenSize, which is observed and so re-evaluates
            // CustomEnabled.
            screenSizeList.NativeButton.Bind("selectedObject", this, "self.connectionOverrideModel.screenSize");

            var checkBoxScreenSizeCentered = new UICheckBoxCell(UIResources.lblCenterInScreen);
            // The centering checkbox shares the desktop size row and is shown or hidden with it.
            checkBoxScreenSizeCentered.NativeButton.Bind("value", this, "self.connectionOverrideModel.externalRDPCentered");

            this.desktopSizeRow = boxScreenSize.CreateStandardRow(new UISpaceCell(50), new UILabelCell(UIResources.lblRemoteDesktopSize, 150, true), screenSizeList, checkBoxScreenSizeCentered);

            // The width field accepts 0 to 4096.
            var numFieldWidth = new UINumFieldCell(50, 0, 4096);
            // ContinuouslyUpdatesValue pushes each edit to customWidth as the user types, not only
            // when editing ends. The value transformer is applied between the field and the model
            // value.
            numFieldWidth.NativeTextField.Bind("value", this, "self.connectionOverrideModel.customWidth", new BindingOptions { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });
            numFieldWidth.NativeTextField.Bind("enabled", this, "self.customEnabled");
            var stepperCellWidth = new UIStepperCell(0, 4096);
            // The stepper is bound to the same key as the text field, so changing either one
            // updates the other through the model.
            stepperCellWidth.NativeStepper.Bind("value", this, "self.connectionOverrideModel.customWidth");
            stepperCellWidth.NativeStepper.Bind("enabled", this, "self.customEnabled");

            // Height is limited to 0 to 2048, half the width range; the stepper below uses the
            // same bounds.
            var numFieldHeight = new UINumFieldCell(50, 0, 2048);
            numFieldHeight.NativeTextField.Bind("value", this, "self.connectionOverrideModel.customHeight", new BindingOptions { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });
            numFieldHeight.NativeTextField.Bind("enabled", this, "self.customEnabled");
            var stepperCellHeight = new UIStepperCell(0, 2048);
            stepperCellHeight.NativeStepper.Bind("value", this, "self.connectionOverrideModel.customHeight");
            stepperCellHeight.NativeStepper.Bind("enabled", this, "self.customEnabled");

            // Width and height controls share one row, so they are hidden or shown together.
            this.customSizeRow = boxScreenSize.CreateStandardRow(new UISpaceCell(50),
                new UILabelCell(UIResources.lblCustomWidth, 150, true), numFieldWidth, stepperCellWidth,
                new UILabelCell(UIResources.lblCustomHeight, 150, true), numFieldHeight, stepperCellHeight);

            //======================================================================================================
            // Sound
            //======================================================================================================

            var checkBoxOverrideSound = new UICheckBoxCell(UIResources.lblOverrideRemoteSound);
            // The sound section goes into the same box as screen size; its two detail rows depend
            // on overrideRemoteSound.
            checkBoxOverrideSound.NativeButton.Bind("value", this, "self.connectionOverrideModel.overrideRemoteSound");
            boxScreenSize.CreateCheckboxRow(checkBoxOverrideSound);

            var soundHookList = new UIPopUpButtonCell(150);
            soundHookList.NativeButton.Bind("content", this, "self.connectionOverrideModel.availableSoundHooks");
            soundHookList.NativeButton.Bind("contentValues", this, "self.connectionOverrideModel.availableSoundHooks.text");
            soundHookList.NativeButton.Bind("selectedObject", this, "self.connectionOverrideModel.selectedSoundHook");

            soundHookRow = boxScreenSize.CreateStandardRow(new UISpaceCell(50), new UILabelCell(UIResources.lblSoundHook, 150, true), soundHookList);

            var audioQualityList = new UIPopUpButtonCell(150);
            audioQualityList.NativeButton.Bind("content", this, "self.connectionOverrideModel.availableAudioQualityModes");
            audioQualityList.NativeButton.Bind("contentValues", this, "self.connectionOverrideModel.availableAudioQualityModes.text");
            audioQualityList.NativeButton.Bind("selectedObject", this, "self.connectionOverrideModel.selectedAudioQuality");

            audioQualityRow = boxScreenSize.CreateStandardRow(new UISpaceCell(50), new UILabelCell(UIResources.lblAudioQualityMode, 150, true), audioQualityList);

            // ================================================================================================
            // Gateway
            // ================================================================================================
            var checkBoxOverrideGateway = new UICheckBoxCell(UIResources.lblOverrideGateway);
            checkBoxOverrideGateway.NativeButton.Bind("value", this, "self.connectionOverrideModel.overrideGateway");
            boxScreenSize.CreateCheckboxRow(checkBoxOverrideGateway);
            var butCredentialOverride = new UIButtonCell(UIResources.lblCredentials, 150);
            // RegisterEventHandler is given both the subscribe and the unsubscribe action for the
            // Activated event, so the handler can be detached as well as attached.
            EventSubscriptionHandler.RegisterEventHandler(CredentialsOverride,
                eventHandler => butCredentialOverride.NativeButton.Activated += eventHandler,
                eventHandler => butCredentialOverride.NativeButton.Activated -= eventHandler);

            // Only the credentials button sits under the gateway checkbox; the gateway settings
            // themselves are edited in the sheet that CredentialsOverride opens.
            this.gatewayRow = boxScreenSize.CreateStandardRow(new UISpaceCell(50), butCredentialOverride);

            // ================================================================================================
            // Hard Drive
            // ================================================================================================
            var checkBoxOverrideHardDrives = new UICheckBoxCell(UIResources.lblOverrideHardDrives);
            // overrideResources controls four rows below and is also the first condition in
            // OnBeforeOKClick.
            checkBoxOverrideHardDrives.NativeButton.Bind("value", this, "self.connectionOverrideModel.overrideResources");
            boxScreenSize.CreateCheckboxRow(checkBoxOverrideHardDrives);

            var checkBoxAllDisk = new UICheckBoxCell(UIResources.lblRedirectAllDiskDrives);
            // redirectRootMac and redirectHomeMac feed the UsesHardDrives decision in
            // OnBeforeOKClick.
            checkBoxAllDisk.NativeButton.Bind("value", this, "self.connectionOverrideModel.redirectRootMac");
            this.allDiskRow = boxScreenSize.CreateCheckboxRow(new UISpaceCell(50), checkBoxAllDisk);

            var checkBoxHomeFolder = new UICheckBoxCell(UIResources.lblRedirectHomeFolder);
            checkBoxHomeFolder.NativeButton.Bind("value", this, "self.connectionOverrideModel.redirectHomeMac");
            this.homeFolderRow = boxScreenSize.CreateCheckboxRow(new UISpaceCell(50), checkBoxHomeFolder);

            var checkBoxSpecificDisk = new UICheckBoxCell(UIResources.lblRedirectSpecificFolders);
            // This flag both enables butConfigure in SetControlStates and gates the drive-count
            // check in OnBeforeOKClick.
            checkBoxSpecificDisk.NativeButton.Bind("value", this, "self.connectionOverrideModel.redirectDrivesMac");
            this.specificFolderRow = boxScreenSize.CreateCheckboxRow(new UISpaceCell(50), checkBoxSpecificDisk);

            // Stored in a field, not a local, because SetControlStates sets its Enabled state.
            this.butConfigure = new UIButtonCell(UIResources.lblConfigure, 150);
            EventSubscriptionHandler.RegisterEventHandler(ConfigureHardDrive,
               eventHandler => butConfigure.NativeButton.Activated += eventHandler,
               eventHandler => butConfigure.NativeButton.Activated -= eventHandler);

            this.configureRow = boxScreenSize.CreateStandardRow(new UISpaceCell(50), butConfigure);

            // ================================================================================================
            // Printers
            // ================================================================================================
            var checkBoxOverridePrinters = new UICheckBoxCell(UIResources.lblOverridePrinters);
            // Printers, cameras, ports, location, clipboard and smart cards follow the same
            // pattern: an override checkbox plus a single indented "uses" checkbox row whose
            // visibility tracks that override flag.
            checkBoxOverridePrinters.NativeButton.Bind("value", this, "self.connectionOverrideModel.overridePrinters");
            boxScreenSize.CreateCheckboxRow(checkBoxOverridePrinters);

            var checkBoxUsesPrinters = new UICheckBoxCell(UIResources.lblPrinters);
            checkBoxUsesPrinters.NativeButton.Bind("value", this, "self.connectionOverrideModel.usesPrinters");
            this.printersUIRow = boxScreenSize.CreateCheckboxRow(new UISpaceCell(50), checkBoxUsesPrinters);

            // ================================================================================================
            // Cameras
            // ================================================================================================
            var checkBoxOverrideCameras = new UICheckBoxCell(UIResources.lblOverrideCameras);
            checkBoxOverrideCameras.NativeButton.Bind("value", this, "self.connectionOverrideModel.overrideCameras");
            boxScreenSize.CreateCheckboxRow(checkBoxOverrideCameras);

            var checkBoxUsesCameras = new UICheckBoxCell(UIResources.lblCameras);
            checkBoxUsesCameras.NativeButton.Bind("value", this, "self.connectionOverrideModel.usesCameras");
            this.camerasUIRow = boxScreenSize.CreateCheckboxRow(new UISpaceCell(50), checkBoxUsesCameras);

            // ================================================================================================
            // Ports
            // ================================================================================================
            var checkBoxOverridePorts = new UICheckBoxCell(UIResources.lblOverridePorts);
            checkBoxOverridePorts.NativeButton.Bind("value", this, "self.connectionOverrideModel.overridePorts");
            boxScreenSize.CreateCheckboxRow(checkBoxOverridePorts);

            var checkBoxUsesPorts = new UICheckBoxCell(UIResources.lblPorts);
            checkBoxUsesPorts.NativeButton.Bind("value", this, "self.connectionOverrideModel.usesPorts");
            this.portsUIRow = boxScreenSize.CreateCheckboxRow(new UISpaceCell(50), checkBoxUsesPorts);

            // ================================================================================================
            // Location
            // ================================================================================================
            var checkBoxOverrideLocation = new UICheckBoxCell(UIResources.lblOverrideLocation);
            checkBoxOverrideLocation.NativeButton.Bind("value", this, "self.connectionOverrideModel.overrideLocation");
            boxScreenSize.CreateCheckboxRow(checkBoxOverrideLocation);

            var checkBoxUsesLocation = new UICheckBoxCell(UIResources.lblLocation);
            checkBoxUsesLocation.NativeButton.Bind("value", this, "self.connectionOverrideModel.usesLocation");
            this.locationUIRow = boxScreenSize.CreateCheckboxRow(new UISpaceCell(50), checkBoxUsesLocation);

            // ================================================================================================
            // Clipboard
            // ================================================================================================
            var checkBoxOverrideClipboard = new UICheckBoxCell(UIResources.lblOverrideClipboard);
            checkBoxOverrideClipboard.NativeButton.Bind("value", this, "self.connectionOverrideModel.overrideClipboard");
            boxScreenSize.CreateCheckboxRow(checkBoxOverrideClipboard);

            var checkBoxUsesClipboard = new UICheckBoxCell(UIResources.lblClipboard);
            checkBoxUsesClipboard.NativeButton.Bind("value", this, "self.connectionOverrideModel.usesClipboard");
            this.clipboardUIRow = boxScreenSize.CreateCheckboxRow(new UISpaceCell(50), checkBoxUsesClipboard);

            // ================================================================================================
            // Smart Cards
            // ================================================================================================
            var checkBoxOverrideSmartCards = new UICheckBoxCell(UIResources.lblOverrideSmartCards);
            checkBoxOverrideSmartCards.NativeButton.Bind("value", this, "self.connectionOverrideModel.overrideSmartCards");
            boxScreenSize.CreateCheckboxRow(checkBoxOverrideSmartCards);

            var checkBoxUsesSmartCards = new UICheckBoxCell(UIResources.lblSmartcard);
            checkBoxUsesSmartCards.NativeButton.Bind("value", this, "self.connectionOverrideModel.usesSmartCards");
            this.smartCardsUIRow = boxScreenSize.CreateCheckboxRow(new UISpaceCell(50), checkBoxUsesSmartCards);

            // By this point every row field has been assigned, which SetControlStates relies on.
            return uigrid;
        }

        /// <summary>
        /// Edits the list of redirected drives on the underlying override, not through a model
        /// property.
        /// </summary>
        private void ConfigureHardDrive(object sender, EventArgs e)
        {
            // The dialog starts from the current RedirectedDrivesMac array.
            var form = new SelectRDPDrivesViewController(Engine, ConnectionOverrideModel.BaseConnectionOverride.RedirectedDrivesMac);
            try
            {
                var result = DialogHelper.RunSheetForController(form, true);
                // Only an OK result writes the selection back; any other result leaves the
                // existing drive list unchanged.
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    ConnectionOverrideModel.BaseConnectionOverride.RedirectedDrivesMac = form.GetRedirectedDrives();
                }
            }
            finally
            {
                // Released in finally so the sheet controller is released even if running the
                // sheet throws.
                form.Release();
            }
        }

        private void CredentialsOverride(object sender, EventArgs e)
        {
            // The gateway sheet gets this controller's model object, so its edits are made on that
            // same model; the sheet's result is not checked at all.
            var form = new RDPGatewayOverrideViewController(Engine)
            {
                ConnectionOverrideModel = this.ConnectionOverrideModel,
            };
            try
            {
                DialogHelper.RunSheetForController(form, true);
            }
            finally
            {
                form.Release();
            }
        }

        /// <summary>
        /// Called once from LoadView and again by each observer. It reads only model values, so it
        /// can run any number of times.
        /// </summary>
        private void SetControlStates()
        {
            // The three screen-size rows share the OverrideScreenSize flag and appear or disappear
            // together.
            sizingModeRow.Visible = ConnectionOverrideModel.OverrideScreenSize;
            desktopSizeRow.Visible = ConnectionOverrideModel.OverrideScreenSize;
            customSizeRow.Visible = ConnectionOverrideModel.OverrideScreenSize;
            soundHookRow.Visible = ConnectionOverrideModel.OverrideRemoteSound;
            audioQualityRow.Visible = ConnectionOverrideModel.OverrideRemoteSound;
            gatewayRow.Visible = ConnectionOverrideModel.OverrideGateway;
            // All four drive rows, including the Configure button row, depend on
            // OverrideResources.
            allDiskRow.Visible = ConnectionOverrideModel.OverrideResources;
            homeFolderRow.Visible = ConnectionOverrideModel.OverrideResources;
            specificFolderRow.Visible = ConnectionOverrideModel.OverrideResources;
            configureRow.Visible = ConnectionOverrideModel.OverrideResources;
            printersUIRow.Visible = ConnectionOverrideModel.OverridePrinters;
            camerasUIRow.Visible = ConnectionOverrideModel.OverrideCameras;
            portsUIRow.Visible = ConnectionOverrideModel.OverridePorts;
            locationUIRow.Visible = ConnectionOverrideModel.OverrideLocation;
            clipboardUIRow.Visible = ConnectionOverrideModel.OverrideClipboard;
            smartCardsUIRow.Visible = ConnectionOverrideModel.OverrideSmartCards;

            // Custom width and height are editable only while ScreenSizeValue.Value equals 21; any
            // other selection disables both fields and steppers through the customEnabled binding.
            CustomEnabled = ConnectionOverrideModel.ScreenSizeValue.Value == 21;

            // The Configure button row can be visible but disabled: visibility follows
            // OverrideResources, and enabled follows RedirectDrivesMac.
            butConfigure.Enabled = ConnectionOverrideModel.RedirectDrivesMac;
        }
    }
}
