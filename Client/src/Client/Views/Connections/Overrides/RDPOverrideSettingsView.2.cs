/*
 * Edits the RDP override: for each area a pair of an override checkbox and its value controls.
 * LoadConnectionInControls copies an override object into the widgets, and
 * SaveConnectionFromControls copies them back. Gateway credentials go through a child credential
 * view, which is created on the first load and reused after that. The constructor loads nothing,
 * so a load must run before a save; the save uses the child view when the gateway override is on.
 * The isLoading flag keeps toggle handlers from updating control states part way through a load,
 * and a single update runs once the load ends.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Client.Interfaces;
using Client.Utils;
using Client.Windows.Select;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.RdmTools;
using Daldevel.Utils;

using Gtk;

#endregion

namespace Client.Views.Connections.Overrides
{
    [OverrideSettingsViewForTypeDescriptor(typeof(RDPConnectionTypeDescriptor))]
    public sealed class RDPOverrideSettingsView : BaseConnectionOverrideView
    {
        #region Fields

        /// <summary>
        /// True only while LoadConnectionInControls fills the widgets; the toggle handler checks it
        /// to skip the state update until the load has finished.
        /// </summary>
        private      bool                              isLoading;
        [Builder.Object] private readonly Button           btnBrowseFolders;
        [Builder.Object] private readonly ComboBox         cbRemoteDesktopSize;
        [Builder.Object] private readonly ComboBox         cbScreenSizingMode;
        [Builder.Object] private readonly ComboBox         cbRemoteAudio;
        [Builder.Object] private readonly ComboBox         cbRemoteAudioRecording;
        [Builder.Object] private readonly ComboBox         cbKeyboard;
        [Builder.Object] private readonly CheckButton      chkSpanMultipleDisplays;
        [Builder.Object] private readonly CheckButton      chkUseAllMonitors;
        [Builder.Object] private readonly CheckButton      chkCenterOnScreen;
        [Builder.Object] private readonly CheckButton      chkPrinters;
        [Builder.Object] private readonly CheckButton      chkSerialPorts;
        [Builder.Object] private readonly CheckButton      chkLocation;
        [Builder.Object] private readonly CheckButton      chkOverrideClipboard;
        [Builder.Object] private readonly CheckButton      chkOverrideGateway;
        [Builder.Object] private readonly CheckButton      chkOverrideHardDrives;
        [Builder.Object] private readonly CheckButton      chkOverrideKeyboard;
        [Builder.Object] private readonly CheckButton      chkOverrideLocation;
        [Builder.Object] private readonly CheckButton      chkOverridePorts;
        [Builder.Object] private readonly CheckButton      chkOverridePrinters;
        [Builder.Object] private readonly CheckButton      chkOverrideRemoteSound;
        [Builder.Object] private readonly CheckButton      chkOverrideScreenSize;
        [Builder.Object] private readonly CheckButton      chkOverrideSmartCards;
        [Builder.Object] private readonly CheckButton      chkClipboard;
        [Builder.Object] private readonly CheckButton      chkSmartCards;
        [Builder.Object] private readonly CheckButton      chkRedirectAll;
        [Builder.Object] private readonly CheckButton      chkRedirectHome;
        [Builder.Object] private readonly CheckButton      chkRedirectSpecificFolders;
        [Builder.Object] private readonly Frame            frmHardDrives;
        [Builder.Object] private readonly Label            lblCustomWidth;
        [Builder.Object] private readonly Label            lblCustomHeight;
        [Builder.Object] private readonly SpinButton       sbCustomWidth;
        [Builder.Object] private readonly SpinButton       sbCustomHeight;
        /// <summary>
        /// Null until the first LoadConnectionInControls; after that the same view is kept and only
        /// its data is reloaded.
        /// </summary>
        private                           CredentialOverrideSettingsView credentialView;
        /// <summary>
        /// The working list of redirected folders. BrowseFolders replaces it, and a save copies it
        /// into the override.
        /// </summary>
        private                           List<string>     redirectedDrives         = new List<string>();
        private                           bool?            gatewayBypassLocalTempValue = false;

        #endregion

        #region Constructors

        public RDPOverrideSettingsView
        (
            Connection connection,
            BaseConnectionOverride connectionOverride,
            ConnectionOverrideMode overrideMode
        ) : base(connection, connectionOverride, overrideMode)
        {
        }

        #endregion

        #region Methods

        public override bool LoadConnectionInControls(BaseConnectionOverride connectionOverride)
        {
            this.isLoading = true;
            this.chkOverrideScreenSize.Active = connectionOverride.OverrideScreenSize;
            (this.cbScreenSizingMode.Model as ListStore)?.Clear();
            // The list store is cleared before repopulating so a second load does not add the
            // entries twice; the two all-screen sizing modes are left out of this list.
            this.cbScreenSizingMode.PopulateLocalized(value => value == connectionOverride.RDPScreenSizingMode, excluded: new[] {RDPScreenSizingMode.DisplayAllScreen, RDPScreenSizingMode.DisplaySpanAllScreens});
            (this.cbRemoteDesktopSize.Model as ListStore)?.Clear();
            // Preselects the row whose ScreenSize equals the stored one.
            this.cbRemoteDesktopSize.PopulateLocalized(value => value == connectionOverride.ScreenSize);
            this.chkCenterOnScreen.Active = connectionOverride.ExternalRDPCentered;
            this.chkSpanMultipleDisplays.Active = connectionOverride.Span;
            this.chkUseAllMonitors.Active = connectionOverride.MultiMonitors;
            // Custom width and height are loaded whatever the size is, but
            // OnRemoteDesktopSizeChange shows them only for ScreenSize.Custom.
            this.sbCustomWidth.Value = connectionOverride.CustomWidth;
            this.sbCustomHeight.Value = connectionOverride.CustomHeight;
            this.chkOverrideRemoteSound.Active = connectionOverride.OverrideRemoteSound;
            (cbRemoteAudio.Model as ListStore)?.Clear();
            this.cbRemoteAudio.PopulateLocalized(value => value == connectionOverride.RemoteComputerSound);
            this.chkOverrideKeyboard.Active = connectionOverride.OverrideKeyboardHook;
            (cbKeyboard.Model as ListStore)?.Clear();
            // OnFullScreen is left out of the keyboard choices.
            this.cbKeyboard.PopulateLocalized(value => value == connectionOverride.KeyboardHook,
                                              excluded: new[] {KeyboardHook.OnFullScreen});
            // The child view is bound to the gridCredential widget and gets the override passed on
            // this first load; later loads skip this.
            if (this.credentialView == null)
            {
                this.credentialView = new CredentialOverrideSettingsView(Connection, connectionOverride, OverrideMode, (IntPtr?)Builder.GetRawOwnedObject("gridCredential"));
            }
            // The gateway credential fields are first copied into the child view's own data
            // object, and then the child view fills its controls from that object.
            connectionOverride.LoadGatewayCredentialInControls(this.credentialView.CredentialOverrideData);
            this.credentialView.LoadConnectionInControls(this.credentialView.CredentialOverrideData);
            // One chained assignment sets the gateway checkbox and the child view's sensitivity
            // from OverrideGateway.
            this.credentialView.Sensitive = this.chkOverrideGateway.Active = connectionOverride.OverrideGateway;
            this.chkOverrideHardDrives.Active = connectionOverride.OverrideResources;
            this.chkRedirectAll.Active = connectionOverride.RedirectRootMac;
            this.chkRedirectHome.Active = connectionOverride.RedirectHomeMac;
            this.chkRedirectSpecificFolders.Active = connectionOverride.RedirectDrivesMac;
            // The browse button starts out enabled only when specific folders are to be
            // redirected.
            this.btnBrowseFolders.Sensitive = chkRedirectSpecificFolders.Active;
            // Replaces the current list, so loading twice into the same view does not list drives
            // twice; a null list counts as empty.
            this.redirectedDrives.Clear();
            // The stored list replaces the current one, and a null list counts as empty.
            this.redirectedDrives.AddRange(connectionOverride.RedirectedDrives ?? Array.Empty<string>());
            this.chkOverridePrinters.Active = connectionOverride.OverridePrinters;
            this.chkPrinters.Active = connectionOverride.UsesPrinters;
            this.chkOverridePorts.Active = connectionOverride.OverridePorts;
            this.chkSerialPorts.Active = connectionOverride.UsesPorts;
            this.chkOverrideLocation.Active = connectionOverride.OverrideLocation;
            this.chkLocation.Active = connectionOverride.UsesLocation;
            this.chkOverrideClipboard.Active = connectionOverride.OverrideClipboard;
            this.chkClipboard.Active = connectionOverride.UsesClipboard;
            this.chkOverrideSmartCards.Active = connectionOverride.OverrideSmartCards;
            this.chkSmartCards.Active = connectionOverride.UsesSmartCards;
            // The flag is cleared before the single state update so that it runs, syncing the
            // browse button and credential view with the values just loaded.
            this.isLoading = false;
            this.SetControlStates();
            return true;
        }

        public override bool SaveConnectionFromControls(BaseConnectionOverride connectionOverride)
        {
            // A null override is rejected with false, and nothing is written.
            if (connectionOverride == null)
                return false;

            connectionOverride.OverrideScreenSize = this.chkOverrideScreenSize.Active;
            connectionOverride.ScreenSize = cbRemoteDesktopSize.GetSelectedValue<ScreenSize>();
            connectionOverride.CustomWidth = (int)sbCustomWidth.Value;
            connectionOverride.CustomHeight = (int)sbCustomHeight.Value;
            connectionOverride.RDPScreenSizingMode = cbScreenSizingMode.GetSelectedValue<RDPScreenSizingMode>();
            connectionOverride.MultiMonitors = this.chkUseAllMonitors.Active;
            connectionOverride.Span = this.chkSpanMultipleDisplays.Active;
            connectionOverride.ExternalRDPCentered = this.chkCenterOnScreen.Active;
            connectionOverride.OverrideGateway = this.chkOverrideGateway.Active;
            // Without a gateway override all eight gateway credential fields are blanked, so
            // earlier values do not stay behind. With it, the child view first saves its controls
            // into its data object, and that object is then copied into the override.
            if (!connectionOverride.OverrideGateway)
            {
                connectionOverride.GatewayCredentialConnectionID = String.Empty;
                connectionOverride.GatewayPersonalConnectionID = String.Empty;
                connectionOverride.GatewayDomain = String.Empty;
                connectionOverride.GatewayPassword = String.Empty;
                connectionOverride.GatewayUserName = String.Empty;
                connectionOverride.GatewayCredentialDynamicValue = String.Empty;
                connectionOverride.GatewayCredentialDynamicDescription = String.Empty;
                connectionOverride.GatewayCredentialConnectionGroup = String.Empty;
            }
            else
            {
                credentialView.SaveConnectionFromControls(credentialView.CredentialOverrideData);
                connectionOverride.SaveGatewayCredentialFromControls(credentialView.CredentialOverrideData);
            }
            connectionOverride.OverrideKeyboardHook = chkOverrideKeyboard.Active;
            connectionOverride.KeyboardHook = cbKeyboard.GetSelectedValue<KeyboardHook>();
            // A checked but insensitive hard drive checkbox saves false, so only an enabled,
            // checked box turns the override on.
            connectionOverride.OverrideResources = this.chkOverrideHardDrives.Active && chkOverrideHardDrives.Sensitive;
            connectionOverride.RedirectRootMac = this.chkRedirectAll.Active;
            connectionOverride.RedirectHomeMac = this.chkRedirectHome.Active;
            connectionOverride.RedirectDrivesMac = this.chkRedirectSpecificFolders.Active;
            // UsesHardDrives follows the folder list: an empty list saves false with an empty
            // array, while two folders save true with a new two-element array, which later edits
            // to the list do not change.
            if (redirectedDrives.IsNullOrEmpty())
            {
                connectionOverride.UsesHardDrives = false;
                connectionOverride.RedirectedDrives = ArrayUtils.Empty<string>();
            }
            else
            {
                connectionOverride.UsesHardDrives = true;
                connectionOverride.RedirectedDrives = redirectedDrives.ToArray();
            }
            connectionOverride.OverridePrinters = this.chkOverridePrinters.Active;
            connectionOverride.UsesPrinters = this.chkPrinters.Active;
            connectionOverride.OverrideRemoteSound = this.chkOverrideRemoteSound.Active;
            connectionOverride.RemoteComputerSound = this.cbRemoteAudio.GetSelectedValue<SoundHook>();
            connectionOverride.OverridePorts = this.chkOverridePorts.Active;
            connectionOverride.UsesPorts = this.chkSerialPorts.Active;
            connectionOverride.OverrideLocation = this.chkOverrideLocation.Active;
            connectionOverride.UsesLocation = this.chkLocation.Active;
            connectionOverride.OverrideClipboard = this.chkOverrideClipboard.Active;
            connectionOverride.UsesClipboard = this.chkClipboard.Active;
            connectionOverride.OverrideSmartCards = this.chkOverrideSmartCards.Active;
            connectionOverride.UsesSmartCards = this.chkSmartCards.Active;
            return true;
        }

        /// <summary>
        /// Toggle handler. If the toggle sits directly in a Frame, every other child of that frame
        /// is enabled only while the toggle is active, and the toggle itself stays enabled. This
        /// part runs even during a load; the shared state update below is skipped until loading
        /// ends.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            if (sender is ToggleButton toggle && toggle.Parent is Frame frame)
            {
                frame.Children.ForEach(widget => widget.Sensitive = widget == toggle || toggle.Active);
            }
            if (this.isLoading)
                return;
            this.SetControlStates();
        }
        /// <summary>
        /// The browse button needs the specific-folders checkbox to be both sensitive and active,
        /// so a disabled frame keeps it off even when checked. The credential view follows the
        /// gateway checkbox. Both lines dereference credentialView, so this needs a completed load.
        /// </summary>
        private void SetControlStates()
        {
            btnBrowseFolders.Sensitive = chkRedirectSpecificFolders.Sensitive && chkRedirectSpecificFolders.Active;
            credentialView.Sensitive = chkOverrideGateway.Active;
        }
        /// <summary>
        /// The dialog starts from the current list, and only the Apply response replaces it with
        /// the dialog's folders; any other response keeps the list. The window is disposed when the
        /// method exits.
        /// </summary>
        private void BrowseFolders(object sender, EventArgs args)
        {
            using FolderSelectionWindow folderSelection = new FolderSelectionWindow(redirectedDrives);
            if (folderSelection.Run() != (int)ResponseType.Apply)
                return;
            redirectedDrives = folderSelection.FolderList;
        }
        private void OnRemoteDesktopSizeChange(object sender, EventArgs args)
        {
            // Returns early while the combo has no active row, for example while it is being
            // repopulated, so no selection is read.
            if (!this.cbRemoteDesktopSize.GetActiveIter(out _))
                return;
            // The four custom size widgets are shown only for ScreenSize.Custom and hidden for
            // every other size.
            bool customCondition = cbRemoteDesktopSize.GetSelectedValue<ScreenSize>() == ScreenSize.Custom;
            lblCustomHeight.Visible = customCondition;
            lblCustomWidth.Visible = customCondition;
            sbCustomHeight.Visible = customCondition;
            sbCustomWidth.Visible = customCondition;
        }
        #endregion
    }
}
