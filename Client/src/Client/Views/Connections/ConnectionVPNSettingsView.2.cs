/*
 * Provides the VPN tab of a connection editor in a GTK builder layout. The constructor fills the
 * open, close and type combos from the connection and reads its advanced settings into a private
 * object. Changing the type rebuilds a type-specific page at notebook index 1. SetControlStates
 * then recomputes which widgets are enabled and visible from the selected mode, type and
 * credential source. Saving first validates with CanSave, then writes the controls, the credential
 * choice and the advanced settings into the target Connection, and finally lets the type page save
 * its own fields.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Utils;
using Client.Presenters.Connections;
using Client.Views.Connections.VPNSettings;
using Client.Windows.Select;
using Client.Windows.VPN;
using Daldevel.Cadeau;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using UI = Gtk.Builder.ObjectAttribute;
using AdvancedVPNSettingsView = Client.Views.Connections.VPNSettings.AdvancedVPNSettingsView;

namespace Client.Views.Connections
{
    public class ConnectionVPNSettingsView : BaseConnectionSettingsView
    {
        [UI] private readonly Notebook notebook = null;

        [UI] private readonly Label lblType = null;
        [UI] private readonly Label lblUnsupported = null;
        [UI] private readonly ComboBox cbVPNType = null;
        [UI] private readonly ListStore storeVPNType = null;
        private const int COMBO_BOX_NAME = 0;
        private const int COMBO_BOX_VALUE = 1;

        [UI] private readonly Label lblConnect = null;
        [UI] private readonly ComboBox cbVPNOpenMode = null;
        [UI] private readonly ListStore storeVPNOpenMode = null;

        [UI] private readonly Button butAdvancedSettings = null;

        [UI] private readonly Label lblClose = null;
        [UI] private readonly ComboBox cbVPNCloseMode = null;
        [UI] private readonly ListStore storeVPNCloseMode = null;

        [UI] private readonly Label lblVPNGroup = null;
        [UI] private readonly ComboBox cbVPNGroupName = null;
        [UI] private readonly ListStore storeVPNGroupName = null;
        [UI] private readonly Button butAddVPNGroup = null; 
        
        [UI] private readonly Image imgLogo = null;
        [UI] private readonly Button butConnectVPN = null;
        [UI] private readonly Button butDisconnectVPN = null;
        
        // This version opens the advanced settings in their own window (OnAdvancedSettings): the embedded view stays null.
        private readonly AdvancedVPNSettingsView advancedVpnSettingsView = null;

        [UI] private readonly ComboBox cbCredentialMode = null;
        [UI] private readonly ListStore storeCredentialMode = null;
        [UI] private readonly Button butMyCredentials = null;
        /// <summary>
        /// Column indexes of storeVPNType, in the same order the constructor appends them: small
        /// image, display name, then the VPNTypeDescriptor that CurrentVPNTypeDescriptor reads
        /// back.
        /// </summary>
        private const int COMBO_BOX_VPN_IMAGE = 0;
        private const int COMBO_BOX_VPN_NAME = 1;
        private const int COMBO_BOX_VPN_VALUE = 2;

        [UI] private readonly ComboBox cbCredentialSession = null;
        [UI] private readonly ListStore storeCredentialSession = null;
        [UI] private readonly Button butCredentialSession = null;
        
        [UI] private readonly Entry txtPrivateVaultSearch = null;

        [UI] private readonly Button butClearCredentialDynamicValue = null;
        [UI] private readonly Button butCredentialDynamicValue = null;

        [UI] private readonly Button butCredentialConnectionGroup = null;

        [UI] private readonly Frame frameInstallationPath = null;
        /// <summary>
        /// The last page built by LoadVPNTypeFromControls. It is set even when the factory returns
        /// null, so SetControlStates never toggles the sensitivity of a page from an earlier type.
        /// </summary>
        private BaseVPNSettingsView currentFrame;
        
        private readonly List<BaseVPNSettingsView> vpnFrameList = new List<BaseVPNSettingsView>();
        /// <summary>
        /// Created and loaded from the connection once in the constructor. It is handed to the
        /// advanced settings window, and SaveConnectionFromControls writes it back with
        /// SaveToConnection.
        /// </summary>
        private readonly VPNConnectionAdvancedSettings advancedSettings;
        public bool EmbeddedMode { get; set; }

        public ConnectionVPNSettingsView(ConnectionEngine engine, Connection connection) : base(engine, connection)
        {
            // The advanced settings are read before the combos are filled, so CanSave and the
            // advanced window both see the connection's stored values.
            advancedSettings = new VPNConnectionAdvancedSettings();
            advancedSettings.LoadFromConnection(Connection);

            // The entry's own modes, group and VPN type are shown selected; its type's page follows (OnTypeChange).
            cbVPNOpenMode.PopulateLocalized<VPNMode>(mode => mode == Connection.VPN.Mode);
            cbVPNCloseMode.PopulateLocalized<VPNCloseMode>(mode => mode == Connection.VPN.CloseMode);
            cbVPNGroupName.Entry.Text = Connection.VPN.VPNGroupName;
            foreach (VPNTypeDescriptor descriptor in VPNService.Descriptors)
            {
                // Each row stores the descriptor itself in column 2. Selection is matched on the
                // Application and ApplicationSubType pair, and when several descriptors match, the
                // last one appended stays active.
                TreeIter iter = storeVPNType.AppendValues((Gdk.Pixbuf)descriptor.DefaultSmallImage, descriptor.DisplayName, descriptor);
                if (descriptor.Application == Connection.VPN.Application && descriptor.ApplicationSubType == Connection.VPN.ApplicationSubType)
                {
                    cbVPNType.SetActiveIter(iter);
                }
            }

            // Runs once here, so the widget states match the values just loaded even before any
            // change handler fires.
            SetControlStates();
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so an AzNetPeerVNet connection keeps the type enabled
        /// in any mode. For example, mode AzureBastion on another connection type gives false, and
        /// view mode always gives false.
        /// </summary>
        private bool VPNTypeEnabled => (Connection.ConnectionType == ConnectionType.AzNetPeerVNet || CurrentVPNMode != VPNMode.AzureBastion) && !IsViewMode;
        /// <summary>
        /// For a connection other than AzNetPeerVNet, VPN controls are enabled only when the mode
        /// is neither None nor AzureBastion. With mode None this is false, while an AzNetPeerVNet
        /// connection gives true in any mode outside view mode.
        /// </summary>
        private bool VPNEnabled => (Connection.ConnectionType == ConnectionType.AzNetPeerVNet || CurrentVPNMode != VPNMode.None && CurrentVPNMode != VPNMode.AzureBastion) && !IsViewMode;
        private bool AllowCloseMode => CurrentVPNMode != VPNMode.None;
        private string CredentialConnectionGroup { get; set; } = null;
        
        /// <summary>
        /// Maps the selected credential source to the identifier stored in
        /// VPNCredentialConnectionID. The fixed modes map to constant identifiers, while
        /// SameCredentials reads the ID of the Connection in column 1 of the selected session row.
        /// </summary>
        private string CredentialConnectionID
        {
            get
            {
                switch (CredentialSourceMode)
                {
                    case CredentialSourceMode.None:
                        return string.Empty;
                    case CredentialSourceMode.MyPersonalCredentials:
                        return "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
                    case CredentialSourceMode.CurrentUser:
                        return "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
                    case CredentialSourceMode.AccessPoint:
                    case CredentialSourceMode.AccessProfile:
                        return "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
                    case CredentialSourceMode.MostFrequentlyUsed:
                        return "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
                    case CredentialSourceMode.AskForCredentials:
                        return "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
                    case CredentialSourceMode.PrivateVault:
                        return "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
                    case CredentialSourceMode.SameCredentials:
                    default:

                        TreeIter iter;
                        if (!cbCredentialSession.GetActiveIter(out iter) || !(storeCredentialSession.GetValue(iter, 1) is Connection c))
                        {
                            // With no active session row, or a row that holds no Connection, the
                            // result is null rather than the empty string that None returns.
                            return null;
                        }

                        return c.ID.ToString();
                }
            }
            set
            {
                if (cbCredentialSession == null)
                {
                    return;
                }

                // Resets to the first row before any lookup, so an empty value or one of the fixed
                // identifiers below leaves that first row selected.
                cbCredentialSession.Active = 0;

                if (string.IsNullOrEmpty(value) || value == "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA" || value == "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF" 
                                                || value == "E2CC9029-CA3A-4308-BA54-16D5029BC8ED"
                                                || value == "9F3C3BCF-068A-4927-B996-CA52154CAE3B"
                                                || value == "245A4245-48E7-4DF5-9C4C-11861D8E1F81"
                                                || value == "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC"
                                                || value == "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F")
                    {
                        return;
                    }

                bool found = false;
                storeCredentialSession.Foreach((model, path, iter) =>
                {
                    // Matches on the ID string, ignoring case, so a value written in another
                    // letter case still selects its row. Returning false keeps Foreach walking the
                    // rows.
                    if (!(model.GetValue(iter, 1) is Connection c) || !string.Equals(c.ID.ToString(), value, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return false;
                    }

                    cbCredentialSession.SetActiveIter(iter);
                    found = true;

                    // Returning true stops Foreach at the first matching row.
                    return true;
                });

                // An identifier that matches no row keeps row 0 selected. The message warns that
                // the stored choice will not survive the next save.
                if (!found)
                {
                    UIManager.ShowValidationMessage(MsgResources.UnableToFindTheCredentialsSessionForTheVPNThisSettingWillBeLost);
                }
            }
        }

        private string CredentialDynamicConnectionID { get; set; }
        private string CredentialDynamicDescription { get; set; }
        private string CredentialDynamicValue { get; set; }

        /// <summary>
        /// The type-specific page is always expected at notebook index 1. Any other page there
        /// yields null, which SaveInConnection and CanSave treat as having no type page.
        /// </summary>
        private BaseVPNSettingsView CurrentVPNSettingView => notebook.GetNthPage(1) as BaseVPNSettingsView;

        private CredentialSourceMode CredentialSourceMode
        {
            get
            {
                TreeIter iterMode;
                if (cbCredentialMode.GetActiveIter(out iterMode))
                {                    
                    // Column 1 of storeCredentialMode holds the enum value; with no active row the
                    // mode falls back to None.
                    return (CredentialSourceMode)storeCredentialMode.GetValue(iterMode, 1);
                }
                
                return CredentialSourceMode.None;                
            }
        }

        private VPNTypeDescriptor CurrentVPNTypeDescriptor
        {
            get
            {
                TreeIter iterVPN;
                if (cbVPNType.GetActiveIter(out iterVPN))
                {
                    return storeVPNType.GetValue(iterVPN, COMBO_BOX_VPN_VALUE) as VPNTypeDescriptor;
                }

                return null;
            }
        }

        private VPNMode CurrentVPNMode
        {
            get
            {
                TreeIter iterMode;
                if (cbVPNOpenMode.GetActiveIter(out iterMode))
                {
                    return (VPNMode)storeVPNOpenMode.GetValue(iterMode, 1);
                }

                // With no active row this returns the enum value 0. The same applies to the close
                // mode below.
                return 0;
            }
        }

        private VPNCloseMode CurrentVPNCloseMode
        {
            get
            {
                TreeIter iterMode;
                if (cbVPNCloseMode.GetActiveIter(out iterMode))
                {
                    return (VPNCloseMode)storeVPNCloseMode.GetValue(iterMode, 1);
                }

                return 0;
            }
        }

        /// <summary>
        /// Validation runs before anything is written, so a failed check leaves connectionToSave
        /// untouched. Once it passes, the controls are written before the type page's Save runs, so
        /// a failing page save returns false after the common VPN fields have already changed.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (!CanSave())
            {
                return false;
            }

            SaveConnectionFromControls(connectionToSave);
            // A null page makes ?. yield null, which is not equal to false, so a missing page
            // counts as success. The same holds for the advanced view below.
            if (CurrentVPNSettingView?.Save() == false)
            {
                return false;
            }
            if (advancedVpnSettingsView?.Save() == false)
            {
                return false;
            }
            
            return true;
        }
        
        /// <summary>
        /// Returns true when saving may go ahead, and shows a validation message for the first
        /// failed rule.
        /// </summary>
        private bool CanSave()
        {
            if (CurrentVPNMode == VPNMode.None)
            {
                return true;
            }

            // Parsed as descriptor == null || (page == null && descriptor.IsSupported). So a
            // selected but unsupported type with no page still passes, while a supported type
            // without its page is rejected.
            if (CurrentVPNTypeDescriptor == null || CurrentVPNSettingView == null && CurrentVPNTypeDescriptor.IsSupported)
            {
                UIManager.ShowValidationMessage(MsgResources.NoVPNTypeSelected);
                return false;
            }

            // Detecting an external VPN requires an adapter name from the advanced settings. An
            // empty or null name blocks the save.
            if (CurrentVPNMode == VPNMode.AutomaticDetectExternalVPN && String.IsNullOrEmpty(advancedSettings.DetectNetworkAdapterName))
            {
                UIManager.ShowValidationMessage(MsgResources.TheVPNNetworkAdapterNameIsRequired);
                return false;
            }

            // A missing page counts as valid through ?? true; otherwise the page's own check
            // decides.
            if (!(CurrentVPNSettingView?.CanSaveConnectionFromControls() ?? true))
            {
                return false;
            }

            return true;
        }

        private void SaveConnectionFromControls(Connection connectionToSave)
        {
            // Without a target or its VPN object there is nothing to write, and the call returns
            // silently.
            if (connectionToSave?.VPN == null)
            {
                return;
            }

            // Peered virtual network connections always save with mode None and close mode Ignore.
            // Every other field is skipped.
            if (connectionToSave.ConnectionType == ConnectionType.AzNetPeerVNet)
            {
                connectionToSave.VPN.Mode = VPNMode.None;
                connectionToSave.VPN.CloseMode = VPNCloseMode.Ignore;

                return;
            }

            connectionToSave.ResetVPN();

            // The dynamic value belongs to the credential it was browsed for. If the selection has
            // since moved to another credential, it is dropped, so it is not saved against the
            // wrong one.
            if (CredentialDynamicConnectionID != CredentialConnectionID)
            {
                CredentialDynamicValue = string.Empty;
                CredentialDynamicDescription = string.Empty;
            }

            connectionToSave.VPN.VPNCredentialConnectionID = CredentialConnectionID;
            // The dynamic fields are blanked first, and only MostFrequentlyUsed and
            // SameCredentials copy them back below.
            connectionToSave.VPN.CredentialDynamicValue = string.Empty;
            connectionToSave.VPN.CredentialDynamicDescription = string.Empty;
            connectionToSave.VPN.CredentialConnectionGroup = CredentialConnectionGroup;
            switch (CredentialSourceMode)
            {
                case CredentialSourceMode.CurrentUser:
                {
                    connectionToSave.VPN.VPNCredentialConnectionID = "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
                    break;
                }
                case CredentialSourceMode.MyPersonalCredentials: 
                {
                    connectionToSave.VPN.VPNCredentialConnectionID = "9F3C3BCF-068A-4927-B996-CA52154CAE3B";
                    break;
                }
                case CredentialSourceMode.AccessPoint:
                case CredentialSourceMode.AccessProfile:
                {
                    connectionToSave.VPN.VPNCredentialConnectionID = "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF";
                    break;
                }
                case CredentialSourceMode.MostFrequentlyUsed:
                {
                    connectionToSave.VPN.VPNCredentialConnectionID = "245A4245-48E7-4DF5-9C4C-11861D8E1F81";
                    connectionToSave.VPN.CredentialDynamicValue = CredentialDynamicValue;
                    connectionToSave.VPN.CredentialDynamicDescription = CredentialDynamicDescription;
                    break;
                }
                case CredentialSourceMode.PrivateVault:
                {
                    connectionToSave.VPN.VPNCredentialConnectionID = "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC";
                    // The search text is stored only in PrivateVault mode, even though the entry
                    // keeps its text in the other modes.
                    connectionToSave.VPN.PrivateVaultSearchString = txtPrivateVaultSearch.Text;
                    break;
                }
                case CredentialSourceMode.SameCredentials:
                {
                    connectionToSave.VPN.VPNCredentialConnectionID = CredentialConnectionID;
                    connectionToSave.VPN.CredentialDynamicValue = CredentialDynamicValue;
                    connectionToSave.VPN.CredentialDynamicDescription = CredentialDynamicDescription;
                    break;
                }
                case CredentialSourceMode.AskForCredentials:
                {
                    connectionToSave.VPN.VPNCredentialConnectionID = "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F";
                    break;
                }
                case CredentialSourceMode.None:
                    break;
            }

            connectionToSave.VPN.Mode = CurrentVPNMode;
            connectionToSave.VPN.CloseMode = CurrentVPNCloseMode;
            connectionToSave.VPN.VPNGroupName = cbVPNGroupName.Entry.Text;

            // With no type selected, the previous Application and ApplicationSubType values are
            // left as they are.
            if (CurrentVPNTypeDescriptor != null)
            {
                connectionToSave.VPN.Application = CurrentVPNTypeDescriptor.Application;
                connectionToSave.VPN.ApplicationSubType = CurrentVPNTypeDescriptor.ApplicationSubType;
            }

            // Runs last, after the mode, credential and type fields have been written.
            advancedSettings.SaveToConnection(connectionToSave);
        }

        private void LoadVPNTypeFromControls()
        {
            VPNTypeDescriptor vpnTypeDescriptor = CurrentVPNTypeDescriptor;
            if (vpnTypeDescriptor == null)
            {
                return;
            }

            // The page comes from a factory keyed by the descriptor, with the engine, connection
            // and edit mode as constructor arguments. A null or non-BaseVPNSettingsView result
            // leaves the type with no settings page.
            BaseVPNSettingsView vpnSettingsView = SettingsViewFactories.SettingsView.Create(vpnTypeDescriptor, new object[] { Engine, Connection, ConnectionEditMode }) as BaseVPNSettingsView;
            currentFrame = vpnSettingsView;

            // The logo is updated before the null check, so a type without a page still shows its
            // large image.
            imgLogo.Pixbuf = (Gdk.Pixbuf)vpnTypeDescriptor.DefaultLargeImage;
            if (vpnSettingsView == null)
            {
                return;
            }

            // Views are registered once per Application and ApplicationSubType pair, so switching
            // back to a type replaces the older entry with the new view. SetControlStates walks this list.
            vpnFrameList.RemoveAll(view => view.Application == vpnSettingsView.Application && view.ApplicationSubType == vpnSettingsView.ApplicationSubType);
            vpnFrameList.Add(vpnSettingsView);

            // Inserted at index 1, where CurrentVPNSettingView reads it. The tab label appends the
            // type's display name, for example "Settings (name)".
            notebook.InsertPage(vpnSettingsView, new Label(UIResources.lblSettings + " (" + CurrentVPNTypeDescriptor.DisplayName + ")"), 1);
            // The page is read back through CurrentVPNSettingView, which now returns the page just
            // inserted. It is given the connection's privacy flag and ID, then its list is
            // refreshed and it loads the connection's values.
            CurrentVPNSettingView.IsPrivate = Connection.IsPrivate;
            CurrentVPNSettingView.CurrentConnectionID = Connection.ID;
            CurrentVPNSettingView.RefreshVPNList();
            CurrentVPNSettingView.LoadInControls(Connection);
        }

        /// <summary>
        /// Recomputes every widget's state from the current selections, and each change handler
        /// calls it again afterwards. It also pushes the credential and embedded flags into every
        /// registered type page.
        /// </summary>
        private void SetControlStates()
        {
            bool supportVPNClose = CurrentVPNTypeDescriptor != null && CurrentVPNTypeDescriptor.SupportVPNClose;
            bool supportsVPNOpen = CurrentVPNTypeDescriptor != null && CurrentVPNTypeDescriptor.SupportVPNOpen;
            bool isAzVnet = Connection.ConnectionType == ConnectionType.AzNetPeerVNet;

            //hack for Az Bastion Peering
            if (isAzVnet)
            {
                // Selects the first open mode row whose column 1 holds None. Returning true stops
                // the walk, and the combo is then locked further below.
                storeVPNOpenMode.Foreach((model, path, iterVpnType) =>
                {
                    if ((VPNMode)model.GetValue(iterVpnType, COMBO_BOX_VPN_NAME) != VPNMode.None)
                    {
                        return false;
                    }

                    cbVPNOpenMode.SetActiveIter(iterVpnType);
                    return true;
                });
            }
            lblUnsupported.Visible = !SupportManager.IsSupported(CurrentVPNTypeDescriptor);

            // Credential choice needs a type that supports credentials, and the VPN must be
            // enabled or the mode must be AzureBastion.
            cbCredentialMode.Sensitive = CurrentVPNTypeDescriptor != null && CurrentVPNTypeDescriptor.SupportCredentials && (VPNEnabled || CurrentVPNMode == VPNMode.AzureBastion);
            txtPrivateVaultSearch.Sensitive = cbCredentialMode.Sensitive || CurrentVPNMode == VPNMode.AzureBastion;
            txtPrivateVaultSearch.Visible = CredentialSourceMode == CredentialSourceMode.PrivateVault;

            cbCredentialSession.Sensitive = CredentialSourceMode != CredentialSourceMode.None && (VPNEnabled || CurrentVPNMode == VPNMode.AzureBastion);
            cbCredentialSession.Visible = CredentialSourceMode == CredentialSourceMode.SameCredentials;

            butCredentialSession.Sensitive = CredentialSourceMode != CredentialSourceMode.None && (VPNEnabled || CurrentVPNMode == VPNMode.AzureBastion);
            butCredentialSession.Visible = CredentialSourceMode == CredentialSourceMode.SameCredentials;

            butMyCredentials.Sensitive = CredentialSourceMode == CredentialSourceMode.MyPersonalCredentials;
            butMyCredentials.Visible = CredentialSourceMode == CredentialSourceMode.MyPersonalCredentials;

            // The browse button appears only for SameCredentials, and only when
            // CredentialTypeManager reports that the chosen credential supports a dynamic value.
            butCredentialDynamicValue.Visible = CredentialSourceMode == CredentialSourceMode.SameCredentials && CredentialTypeManager.SupportCredentialDynamicValue(CredentialConnectionID, false);

            // A stored description is shown only if it was browsed for the credential now
            // selected. Otherwise the default label returns and the clear button hides.
            if (!string.IsNullOrEmpty(CredentialDynamicDescription) && CredentialDynamicConnectionID == CredentialConnectionID)
            {
                butCredentialDynamicValue.Label = CredentialDynamicDescription;
                butClearCredentialDynamicValue.Visible = true;
            }
            else
            {
                butCredentialDynamicValue.Label = UIResources.butCredentialDynamicValue;
                butClearCredentialDynamicValue.Visible = false;
            }

            // The group picker appears only when the SameCredentials identifier equals the
            // all-zero GUID string.
            butCredentialConnectionGroup.Visible = CredentialSourceMode == CredentialSourceMode.SameCredentials && CredentialConnectionID == Guid.Empty.ToString();
            butCredentialConnectionGroup.Sensitive = !IsViewMode;

            cbVPNOpenMode.Sensitive = !IsViewMode && !isAzVnet;

            // Close mode needs a type that supports closing, an open mode other than None, an
            // enabled VPN and edit mode. The group name additionally requires a close mode other
            // than Ignore.
            bool allowCloseMode = supportVPNClose && !IsViewMode && AllowCloseMode && VPNEnabled;
            lblClose.Sensitive = cbVPNCloseMode.Sensitive = allowCloseMode;

            lblVPNGroup.Sensitive = cbVPNGroupName.Sensitive = allowCloseMode && CurrentVPNCloseMode != VPNCloseMode.Ignore && !isAzVnet;
            butAddVPNGroup.Sensitive = cbVPNGroupName.Sensitive;

            butConnectVPN.Sensitive = supportsVPNOpen && VPNEnabled && !isAzVnet;
            butDisconnectVPN.Sensitive = supportVPNClose && VPNEnabled && !isAzVnet;

            VPNMode vpnMode = CurrentVPNMode;
            // The advanced settings button appears only for the four automatic modes, and only
            // while the VPN is enabled.
            butAdvancedSettings.Visible = VPNEnabled && (vpnMode == VPNMode.AutomaticUsingVpnProfile || vpnMode == VPNMode.AutomaticUsingVpnGroup || vpnMode == VPNMode.AutomaticDetectExternalVPN || vpnMode == VPNMode.AutomaticDetectExternalVPNWithTimer);

            if (currentFrame != null)
            {
                currentFrame.Sensitive = VPNEnabled;
            }

            lblType.Sensitive = cbVPNType.Sensitive = VPNTypeEnabled && !isAzVnet;

            // Walks every page registered for a type, not only the one shown. Each gets the same
            // credential repository flag, which is true only when a source other than None is
            // chosen and the credential combo is enabled.
            foreach (BaseVPNSettingsView vpnView in vpnFrameList)
            {
                vpnView.UseCredentialRepository = CredentialSourceMode != CredentialSourceMode.None && cbCredentialMode.Sensitive;
                vpnView.IsEmbeddedMode = EmbeddedMode;
                vpnView.SetControlStates();
            }

            advancedVpnSettingsView?.VPNEnabled = VPNEnabled;
            advancedVpnSettingsView?.SetControlStates();

            // The installation path frame shows only when the selected type lists at least one
            // installation path entry.
            bool installationPathVisible = CurrentVPNTypeDescriptor != null && CurrentVPNTypeDescriptor.InstallationPathInfos.Length != 0;
            frameInstallationPath.Visible = installationPathVisible;

            // Signals the selected descriptor under the "VPNType" key each time states are
            // recomputed, even when no type is selected.
            OptionChangeManager.SignalChanges(this, "VPNType", CurrentVPNTypeDescriptor);
        }

        /// <summary>
        /// Lets the user pick a credential group. An empty result is labelled with the "all"
        /// resource text, and the window is disposed whether or not OK was pressed.
        /// </summary>
        private void OnSelectCredentialConnectionGroup(object sender, EventArgs args)
        {
            SelectGroupWindow window = new SelectGroupWindow(false, false, false, true);

            window.LoadConnectionList(CredentialConnectionGroup, EngineCurrencyManager.CurrentUIEngine.Credentials, false, true, true);

            if (window.Run() == (int)ResponseType.Ok)
            {
                CredentialConnectionGroup = window.CurrentGroup;
                butCredentialConnectionGroup.Label = string.IsNullOrEmpty(CredentialConnectionGroup) ? UIResources.lblAll : CredentialConnectionGroup;
            }

            window.Dispose();
        }

        private void OnBrowseCredentialDynamicParameter(object sender, EventArgs args)
        {
            // Passes the Connection found for the current credential identifier together with the
            // current value and description, so the browser can start from them.
            CredentialDynamicParameterBrowseResult result = CredentialTypeManager.BrowseDynamicValue(Connection, EngineCurrencyManager.DataSourceEngine.FindConnection(CredentialConnectionID), CredentialDynamicValue, CredentialDynamicDescription);

            if (result == null || !result.Result)
            {
                return;
            }

            CredentialDynamicValue = result.Value;
            CredentialDynamicDescription = result.Description;
            // Records which credential the value belongs to. SetControlStates and
            // SaveConnectionFromControls compare this against the current identifier.
            CredentialDynamicConnectionID = CredentialConnectionID;

            SetControlStates();
        }

        /// <summary>
        /// Clears the value, the description and the owning identifier together, so the label and
        /// clear button reset on the next SetControlStates.
        /// </summary>
        private void OnClearDynamicValue(object sender, EventArgs args)
        {
            CredentialDynamicValue = string.Empty;
            CredentialDynamicDescription = string.Empty;
            CredentialDynamicConnectionID = string.Empty;

            SetControlStates();
        }

        private void OnAddVPNGroup(object sender, EventArgs args)
        {
            NewVPNGroupNameWindow window = new NewVPNGroupNameWindow();
            if (window.Run() == (int)ResponseType.Ok)
            {
                // Only the entry text changes. storeVPNGroupName gets no new row here.
                cbVPNGroupName.Entry.Text = window.VPNGroupName;
            }
            window.Dispose();
        }

        /// <summary>
        /// Removes the old type page only when index 1 holds one, so a different page at that index
        /// is left alone before the new page is inserted.
        /// </summary>
        private void OnTypeChange(object sender, EventArgs args)
        {
            if (notebook.GetNthPage(1) is BaseVPNSettingsView)
            {
                notebook.RemovePage(1);
            }

            LoadVPNTypeFromControls();
            SetControlStates();
        }

        private void OnAdvancedSettings(object sender, EventArgs args)
        {
            // The window receives the same advancedSettings instance that
            // SaveConnectionFromControls later writes out. Its result code is not checked.
            ConnectionVPNAdvancedSettingsWindow window = new ConnectionVPNAdvancedSettingsWindow(advancedSettings, CurrentVPNMode);
            window.Run();
            window.Dispose();
        }

        private void OnCredentialSession(object sender, EventArgs args)
        {
            Connection credential = Kernel.UIService.SelectCredential(null, null, null, false, false, false, true, true, false, false);

            if (credential == null)
            {
                return;
            }

            // Matches by reference, unlike the CredentialConnectionID setter, which matches by ID.
            // A selected credential that is not the same object as a row in storeCredentialSession
            // leaves the selection unchanged.
            storeCredentialSession.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, 1) is Connection c) || !ReferenceEquals(c, credential))
                {
                    return false;
                }

                cbCredentialSession.SetActiveIter(iter);
                return true;
            });
        }
        /// <summary>
        /// Runs the same validation as saving, then writes the controls into the edited Connection
        /// itself before opening the VPN with it.
        /// </summary>
        private void OnConnectVPN(object sender, EventArgs args)
        {
            if (!CanSave())
            {
                return;
            }

            SaveConnectionFromControls(Connection);
            VPNManager.OpenVPN(Connection, null);
        }

        private void OnDisconnectVPN(object sender, EventArgs args)
        {
            // Writes the current controls into the edited Connection before closing, without the
            // CanSave check used when connecting.
            SaveConnectionFromControls(Connection);
            VPNManager.CloseVPN(Connection, true);
        }

        private void OnMyCredentials(object sender, EventArgs args)
        {
            ActionManager.EditMyPersonalCredentials();
        }

        /// <summary>
        /// Updates only the advanced view, through null-conditional calls.
        /// </summary>
        private void OnVPNModeChange(object sender, EventArgs args)
        {
            advancedVpnSettingsView?.VPNEnabled = VPNEnabled;
            advancedVpnSettingsView?.SetControlStates();
        }
    }
}
