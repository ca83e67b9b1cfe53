/*
 * Edits the VPN part of a connection on macOS through a ConnectionModel, exposing
 * key-value-observable flags that the nib binds its controls to. AwakeFromNib observes the model's
 * VPN fields, and each change recomputes the flags and the visibility of the credential controls.
 * A per-application settings sub-controller is created by a factory, bound to this controller's
 * connectionModel, vpnEnabled and enabled keys, cached by application and subtype, and shown in
 * tabs 1 and 2. OnBeforeOKClick validates or resets that sub-controller,
 * SaveConnectionFromControls copies the VPN fields into a target connection, and Release frees
 * every cached sub-controller. ConnectionModel must be set before the nib awakes, since
 * AwakeFromNib dereferences it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using Core;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Plugins;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Daldevel.SpiceworksManagement;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.ActionServices;
namespace Daldevel.RemoteDesktopManager
{
    [Register ("ConnectionVPNViewController")]
	public partial class ConnectionVPNViewController : BaseViewController
    {
        /// <summary>
        /// Setting the model raises will/did-change notifications for "connectionModel", which is
        /// the key each settings sub-controller binds its own connectionModel to, so they follow
        /// the new model.
        /// </summary>
        [Export("connectionModel")]
        public ConnectionModel ConnectionModel
        {
            get { return connectionModel; }
            set { WillChangeValue("connectionModel"); connectionModel = value; DidChangeValue("connectionModel"); }
        }
        private ConnectionModel connectionModel;

		/// <summary>
		/// The sub-controller whose views fill tabs 1 and 2; it stays null when the application is
		/// unsupported or no type has loaded yet, and OnBeforeOKClick and
		/// SaveConnectionFromControls then skip it.
		/// </summary>
		private VPNSettingsViewController settingsViewController;
		/// <summary>
		/// Holds one sub-controller per application and subtype pair created so far, so switching
		/// back reuses it instead of building a new one; Release frees and empties it.
		/// </summary>
		private readonly List<VPNSettingsViewController> caches = new List<VPNSettingsViewController>();

		[Export("enabled")]
        public bool Enabled
        {
            get { return enabled; }
            // SetControlStates runs before DidChangeValue, so VPNEnabled already reflects the new
            // value when observers of "enabled", including bound sub-controllers, are notified.
            set { WillChangeValue("enabled"); this.enabled = value; SetControlStates(); DidChangeValue("enabled"); }
        }
        private bool enabled = true;

        [Export("credentialEnabled")]
        public bool CredentialEnabled
        {
            get { return credentialEnabled; }
            set { WillChangeValue("credentialEnabled"); this.credentialEnabled = value; DidChangeValue("credentialEnabled"); }
        }
        private bool credentialEnabled = false;

        [Export("isConnectPingHost")]
        public bool IsConnectPingHost
        {
            get { return isConnectPingHost; }
            set { WillChangeValue("isConnectPingHost"); this.isConnectPingHost = value; DidChangeValue("isConnectPingHost"); }
        }
        private bool isConnectPingHost = false;

       

        [Export("unsupportedApplication")]
        public bool UnsupportedApplication
        {
            get { return unsupportedApplication; }
            set { WillChangeValue("unsupportedApplication"); this.unsupportedApplication = value; DidChangeValue("unsupportedApplication"); }
        }
        private bool unsupportedApplication = false;

        [Export("unsupportedMode")]
        public bool UnsupportedMode
        {
            get { return unsupportedMode; }
            set { WillChangeValue("unsupportedMode"); this.unsupportedMode = value; DidChangeValue("unsupportedMode"); }
        }
        private bool unsupportedMode = false;

        [Export("isVPN")]
        public bool IsVPN
        {
            // Reads through ConnectionModel, so it needs the model to be set.
            get { return this.ConnectionModel.Connection.ConnectionType == ConnectionType.VPN; }
        }

        private UnsupportedVPNSettingsViewController unsupportedVPNSettingsViewController = null;
        public UnsupportedVPNSettingsViewController UnsupportedVPNSettingsViewController
        {
            get {
                // Created lazily once; the same view is placed in both tabs 1 and 2 whenever no
                // settings controller can be made.
                if (unsupportedVPNSettingsViewController == null)
                {
                    unsupportedVPNSettingsViewController = new UnsupportedVPNSettingsViewController();
                }
                return unsupportedVPNSettingsViewController;
            }
        }

        [Export("vpnEnabled")]
        public bool VPNEnabled
        {
            get { return vpnEnabled; }
            set { WillChangeValue("vpnEnabled"); this.vpnEnabled = value; DidChangeValue("vpnEnabled"); }
        }
        private bool vpnEnabled = false;

        [Export("vpnCloseModeEnabled")]
        public bool VPNCloseModeEnabled
        {
            get { return vpnCloseModeEnabled; }
            set { WillChangeValue("vpnCloseModeEnabled"); this.vpnCloseModeEnabled = value; DidChangeValue("vpnCloseModeEnabled"); }
        }
        private bool vpnCloseModeEnabled = false;


        [Export("vpnGroupNameEnabled")]
        public bool VPNGroupNameEnabled
        {
            get { return vpnGroupNameEnabled; }
            set { WillChangeValue("vpnGroupNameEnabled"); this.vpnGroupNameEnabled = value; DidChangeValue("vpnGroupNameEnabled"); }
        }
        private bool vpnGroupNameEnabled = false;

        [Export("vpnGroupNames")]
        public string[] VPNGroupNames
        {
            // Recomputed on every read from all connections of the current UI engine; nothing is
            // cached.
            get { return Kernel.VPNService.GetAllVPNGroupName(EngineCurrencyManager.CurrentUIEngine.ConnectionsAll); }
        }

        public ConnectionVPNView View
        {
            // The cast throws if the loaded view is not a ConnectionVPNView.
            get { return (ConnectionVPNView)base.View; }
        }

        public ConnectionVPNViewController(IntPtr handle) : base(handle)
        {
        }

		[Export ("initWithCoder:")]
		public ConnectionVPNViewController (NSCoder coder) : base (coder)
		{
            
		}

		/// <summary>
		/// Loads the nib named ConnectionVPNViewController from the main bundle.
		/// </summary>
		public ConnectionVPNViewController () : base ("ConnectionVPNViewController", NSBundle.MainBundle)
		{
		}

		partial void butAdvancedSettingsClick (Foundation.NSObject sender)
		{
            ConnectionVPNAdvancedSettingsViewController view = new ConnectionVPNAdvancedSettingsViewController();

            // The dialog works on copies; the model gets the ping host and port back only when the
            // sheet returns OK.
            view.PingCustomHost = ConnectionModel.VPN.PingCustomHost;
            view.PingCustomPort = ConnectionModel.VPN.PingCustomPort;

            if (DialogHelper.RunSheetForController(view) == System.Windows.Forms.DialogResult.OK)
            {
                ConnectionModel.VPN.PingCustomHost = view.PingCustomHost;
                ConnectionModel.VPN.PingCustomPort = view.PingCustomPort;
            }
        }

        partial void butBrowseCredentialsClick(Foundation.NSObject sender)
        {
            Connection con = Kernel.ActionService.BrowseCredentials();

            // A null result leaves the current credential connection unchanged.
            if (con != null)
            {
                ConnectionModel.VPN.VPNCredentialConnection = new ConnectionModel(con);
            }
        }

        partial void butChangeCredentialsGroupClick(Foundation.NSObject sender)
        {
            SelectGroupController view = new SelectGroupController()
            {
                ShowCredentialGroup = true,
                ShowSessionGroup = false,
                AllowsMultipleSelection = false
            };

            view.LoadConnectionList(EngineCurrencyManager.CurrentUIEngine.Credentials);

            // A cancel or an empty selection leaves the current group untouched.
            if (DialogHelper.RunSheetForController(view) == System.Windows.Forms.DialogResult.Cancel || view.SelectedNodes.IsNullOrEmpty())
                return;

            string strGroupName = String.Empty;
            // Joins the Tags of selected nodes that have a parent with backslashes; root nodes are
            // skipped. Example: two non-root nodes tagged "Team" and "Prod" give "Team\Prod",
            // while a root alone gives an empty group.
            foreach (TreeListNode node in view.SelectedNodes)
            {
                if (node.ParentNode != null)
                {
                    if (!string.IsNullOrEmpty(strGroupName))
                        strGroupName += @"\";

                    strGroupName += node.Tag.ToString();
                }
            }

            ConnectionModel.VPN.CredentialConnectionGroup = strGroupName;
        }

        partial void butConnectVPNClick(Foundation.NSObject sender)
        {
            var result = Kernel.VPNService.OpenVPN(ConnectionModel.Connection);
        }

        partial void butDeleteSelectedLastPassClick(Foundation.NSObject sender)
        {
            // Clearing the description makes the next visibility pass hide the delete button.
            ConnectionModel.VPN.CredentialDynamicValue = string.Empty;
            ConnectionModel.VPN.CredentialDynamicDescription = string.Empty;

            UpdateDynamicControlsVisibility();

        }

        partial void butDisconnectVPNClick(Foundation.NSObject sender)
        {
            bool result = Kernel.VPNService.CloseVPN(ConnectionModel.Connection);
        }

        partial void butSelectFromListClick(Foundation.NSObject sender)
        {
            // The account list is read only if initialisation with the selected credential's
            // credentials succeeds; otherwise accounts stays null, an error is logged silently and
            // the model is left unchanged.
            Kernel.LastPassService.Init(this.ConnectionModel.VPN.VPNCredentialConnection.Credentials.CredentialsConnection);
            IEnumerable<PasswordManagerAccess.LastPass.Account> accounts = null;
            if (Kernel.LastPassService.IsInitialized)
                accounts = Kernel.LastPassService.AccountList();

            if (accounts == null)
            {
                LogManager.LogSilentError("ConnectionVPN_InvalidLastPassLogin");
                return;
            }

            ISelectLastPassResult result = Kernel.UIService.ShowSelectLastPassEntry(accounts, null);

            if (result.Canceled)
                return;

            // The chosen entry's id and name become the dynamic value and description stored on
            // the model.
            CredentialDynamicParameterBrowseResult credentialDynamicParameterBrowseResult = new CredentialDynamicParameterBrowseResult(true, result.UuId, result.Name);

            ConnectionModel.VPN.CredentialDynamicValue = credentialDynamicParameterBrowseResult.Value;
            ConnectionModel.VPN.CredentialDynamicDescription = credentialDynamicParameterBrowseResult.Description;

            UpdateDynamicControlsVisibility();
        }

        private void CredentialDataContextChange(string keyPath, NSObject ofObject, NSDictionary change)
        {
			UpdateDynamicControlsVisibility();
		}

        private void UpdateDynamicControlsVisibility()
        {
            // True only when a model exists and CredentialSourceModeValue is non-null with Value
            // 1; for example, a Value of 0 hides every credential control below.
            bool isValidCredential = !(ConnectionModel == null || ConnectionModel.VPN.CredentialSourceModeValue == null || ConnectionModel.VPN.CredentialSourceModeValue.Value != 1);

            // The group label and its button show only with a valid credential source and a
            // credential connection ID equal to the string form of Guid.Empty; any other ID hides
            // them.
            this.lblCredentialGroupName.Hidden = !isValidCredential || this.ConnectionModel.VPN.VPNCredentialConnectionID != Guid.Empty.ToString();
            this.butChangeCredentialsGroup.Hidden = !isValidCredential || this.ConnectionModel.VPN.VPNCredentialConnectionID != Guid.Empty.ToString();

            // When the chosen credential type does not support dynamic values, the button is
            // hidden and any earlier selection is cleared from the model, so a switch of
            // credential type drops it.
            if (isValidCredential && CredentialTypeManager.SupportCredentialDynamicValue(ConnectionModel.VPN.VPNCredentialConnectionID))
            {
                this.butSelectFromList.Hidden = false;
            }
            else
            {
                this.butSelectFromList.Hidden = true;
                ConnectionModel.VPN.CredentialDynamicValue = string.Empty;
                ConnectionModel.VPN.CredentialDynamicDescription = string.Empty;
            }

            // The delete button needs both a visible select button and a stored description.
            if (!this.butSelectFromList.Hidden && !string.IsNullOrEmpty(ConnectionModel.VPN.CredentialDynamicDescription))
            {
                this.butDeleteSelectedLastPass.Hidden = false;
            }
            else
            {
                this.butDeleteSelectedLastPass.Hidden = true;
            }

            // The credential list and browse button depend on the credential source alone.
            this.cbCredentials.Hidden = !isValidCredential;
            this.butBrowseCredentials.Hidden = !isValidCredential;

		}

		/// <summary>
		/// Runs for application and subtype changes; it only recomputes flags and does not swap the
		/// settings sub-controller.
		/// </summary>
		private void vpnDataContextChange(string keyPath, NSObject ofObject, NSDictionary change)
        {
            SetControlStates();
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Each observer is registered with the Initial option, so its handler also runs once
            // right away; the sub-controller for the current application is then loaded before the
            // flags are computed.
            ObservingHandler.StartObserving(this.ConnectionModel.VPN, "credentialDynamicValue", NSKeyValueObservingOptions.Initial, CredentialDataContextChange);
            ObservingHandler.StartObserving(this.ConnectionModel.VPN, "credentialDynamicDescription", NSKeyValueObservingOptions.Initial, CredentialDataContextChange);
            ObservingHandler.StartObserving(this.ConnectionModel.VPN, "credentialSourceModeEnabled", NSKeyValueObservingOptions.Initial, VPNModeBindingChange);
            ObservingHandler.StartObserving(this.ConnectionModel.VPN, "application", NSKeyValueObservingOptions.Initial, vpnDataContextChange);
            ObservingHandler.StartObserving(this.ConnectionModel.VPN, "applicationSubType", NSKeyValueObservingOptions.Initial, vpnDataContextChange);
            VPNApplicationTypeBindingChange(Kernel.VPNService.Find((VPNApplication)this.ConnectionModel.VPN.Application.Value, this.ConnectionModel.VPN.Application.Id));
            SetControlStates();
        }

        /// <summary>
        /// Order matters: the outgoing sub-controller is reset to defaults before the one for the
        /// current category type is looked up and shown.
        /// </summary>
        private void VPNModeBindingChange(string keyPath, NSObject ofObject, NSDictionary change)
        {
            SetControlStates();

            settingsViewController?.SetToDefault();

            VPNApplicationTypeBindingChange(Kernel.VPNService.Find((VPNApplication)ConnectionModel.VPN.CurrentCategoryVPNType.Value, ConnectionModel.VPN.CurrentCategoryVPNType.Id));
        }

		private void VPNApplicationTypeBindingChange(VPNTypeDescriptor typeDescriptor)
		{
            // A connection whose own type is VPN gets no settings sub-controller; the tabs and the
            // current reference are left as they are.
            if (this.ConnectionModel.Connection.ConnectionType == ConnectionType.VPN)
                return;

            // The outgoing sub-controller stops tracking the model while hidden; cached
            // controllers bind again in the else branch below.
            settingsViewController?.Unbind(new NSString("connectionModel"));

			// The cache lookup key is the Application on Connection.VPN paired with the
			// ApplicationSubType on the model's VPN.
			settingsViewController = caches.FirstOrDefault(s => s.Application == this.ConnectionModel.Connection.VPN.Application && s.ApplicationSubType == this.ConnectionModel.VPN.ApplicationSubType);
            if (settingsViewController == null)
            {
                BaseSettingsViewController controller = null;
                // For Spiceworks the factory is used only when SupportManager.IsAddSupport accepts
                // the descriptor; otherwise controller stays null and the unsupported view is
                // shown.
                if (this.ConnectionModel.Connection.VPN.Application != VPNApplication.Spiceworks || SupportManager.IsAddSupport(typeDescriptor))
                    controller = ViewControllerFactories.SettingsView.CreateController(typeDescriptor);

                if (controller == null)
                {
                    // settingsViewController is null here, so both tabs show the shared
                    // unsupported view and later validation and saving skip any sub-controller.
                    UnsupportedApplication = true;
                    this.tabVPN.Items[1].View = this.UnsupportedVPNSettingsViewController.View;
                    this.tabVPN.Items[2].View = this.UnsupportedVPNSettingsViewController.View;
                    return;
                }

                // A new sub-controller is bound to connectionModel, vpnEnabled and enabled on this
                // controller so it mirrors its state, then cached for reuse.
                controller.Bind(new NSString("connectionModel"), this, "connectionModel", ObjectHelper.NSDictionaryEmpty);
                settingsViewController = controller as VPNSettingsViewController;
                settingsViewController.Bind(new NSString("vpnEnabled"), this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);
                settingsViewController.Bind(new NSString("enabled"), this, "enabled", ObjectHelper.NSDictionaryEmpty);
                caches.Add(settingsViewController);
            }
            else
            {
                settingsViewController.Bind(new NSString("connectionModel"), this, "connectionModel", ObjectHelper.NSDictionaryEmpty);
            }

            UnsupportedApplication = false;
			if (settingsViewController != null)
			{
				// Loading the view makes sure SettingsView and AdvancedView exist before they are
				// put in the tabs.
				settingsViewController.LoadView();
                this.tabVPN.Items[1].View = settingsViewController.SettingsView;
                this.tabVPN.Items[2].View = settingsViewController.AdvancedView;
            }
		}

		/// <summary>
		/// A base failure stops at once. In Default mode the sub-controller is reset and not
		/// validated; otherwise its own check decides, and with no sub-controller the result is
		/// true.
		/// </summary>
		public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            bool result = true;
            if (settingsViewController != null)
            {
                if (ConnectionModel.VPN.Mode.Value == (int)VPNMode.Default)
                {
                    settingsViewController.SetToDefault();
                }
                else
                {
                    result = settingsViewController.OnBeforeOKClick();
                }
            }
            
            return result;
        }        

        public void SaveConnectionFromControls(Connection connection)
        {
            // A null connection or a null VPN section means nothing is saved.
            if (connection == null || connection.VPN == null)
                return;

            // For a VPN-type connection only mode and close mode are written, set to fixed values;
            // no other field is copied.
            if (connection.ConnectionType == ConnectionType.VPN)
            {
                // force valid setting
                connection.VPN.Mode = VPNMode.Default;
                connection.VPN.CloseMode = VPNCloseMode.KeepOriginal;
            }
            else
            {
                // Shared fields are copied from the edited model first, then the sub-controller
                // writes its application-specific ones into the same connection.
                connection.VPN.VPNCredentialConnectionID = this.ConnectionModel.Connection.VPN.VPNCredentialConnectionID;
                connection.VPN.CredentialDynamicValue = this.ConnectionModel.Connection.VPN.CredentialDynamicValue;
                connection.VPN.CredentialDynamicDescription = this.ConnectionModel.Connection.VPN.CredentialDynamicDescription;
                connection.VPN.CredentialConnectionGroup = this.ConnectionModel.Connection.VPN.CredentialConnectionGroup;
                connection.VPN.Mode = this.ConnectionModel.Connection.VPN.Mode;
                connection.VPN.CloseMode = this.ConnectionModel.Connection.VPN.CloseMode;
                connection.VPN.VPNGroupName = this.ConnectionModel.Connection.VPN.VPNGroupName;
                connection.VPN.Application = this.ConnectionModel.Connection.VPN.Application;
                connection.VPN.ApplicationSubType = this.ConnectionModel.Connection.VPN.ApplicationSubType;

                settingsViewController?.SaveConnectionFromControls(connection);
            }
        }

		/// <summary>
		/// Flags follow the mode: OpenVPNPingConnection enables close mode and the ping host, and
		/// group names need the ApplicationGroupName close mode too. VPNEnabled is false for
		/// Default or NoCredentials, or whenever Enabled is false.
		/// </summary>
		public void SetControlStates()
        {
            this.UnsupportedMode = ConnectionModel.VPN.Mode.Value == (int)VPNMode.Unspecified;
            this.VPNCloseModeEnabled = ConnectionModel.VPN.Mode.Value == (int)VPNMode.OpenVPNProcess || ConnectionModel.VPN.Mode.Value == (int)VPNMode.OpenVPNPingConnection;
            this.VPNGroupNameEnabled = VPNCloseModeEnabled && ConnectionModel.VPN.CloseMode.Value == (int)VPNCloseMode.ApplicationGroupName;
            this.VPNEnabled = ConnectionModel.VPN.Mode.Value != (int)VPNMode.Default && ConnectionModel.VPN.Mode.Value != (int)VPNMode.NoCredentials && this.Enabled;

            // With no descriptor for the current category type, credentials stay disabled;
            // otherwise they need descriptor support and VPNEnabled.
            VPNTypeDescriptor typedesc = Kernel.VPNService.Find((VPNApplication)this.ConnectionModel.VPN.CurrentCategoryVPNType.Value, this.ConnectionModel.VPN.CurrentCategoryVPNType.Id);
            if (typedesc != null)
            {
                CredentialEnabled = typedesc.SupportCredentials && VPNEnabled;
            }
            else
            {
                CredentialEnabled = false;
            }

            IsConnectPingHost = ConnectionModel.VPN.Mode.Value == (int)VPNMode.OpenVPNPingConnection;
        }

        /// <summary>
        /// Nothing is freed if the base release fails. Otherwise the unsupported controller and
        /// every cached sub-controller are released, and the cache and current reference are
        /// cleared, so a later load builds new ones.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            unsupportedVPNSettingsViewController?.Release();
            unsupportedVPNSettingsViewController = null;

            foreach (VPNSettingsViewController cached in caches)
                cached?.Release();
            caches.Clear();
            settingsViewController = null;

            return true;
        }
    }
}
