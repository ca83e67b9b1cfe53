/*
 * Edits the advanced SSH terminal options of a Connection. The constructor copies the connection's
 * Terminal values into the bound controls, and SaveInConnection writes them back. The Cipher,
 * HostKey, Kex and Mac algorithm lists live in the sshAlgorithmLists tuple: LoadSettings fills it,
 * the settings dialog replaces it, and SaveInConnection keeps it only for the Custom support mode.
 * The toggle and change handlers show or enable dependent controls. The disconnect action combo
 * also stands for CloseOnDisconnect, which saving sets to true.
 */
using System;
using System.Collections.Generic;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Windows.Select;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    public class SshShellConnectionSettingsAdvancedView : BaseSshShellConnectionSettingsView
    {
        /// <summary>
        /// LoadSettings runs right after the base constructor, so the bound widget fields must
        /// already hold their widgets by then.
        /// </summary>
        public SshShellConnectionSettingsAdvancedView(Connection connection, ConnectionEngine engine)
            : base(engine, connection)
        {
            LoadSettings(connection);
        }

        /// <summary>
        /// Returns false when the protocol or interactive authentication combo has no active row.
        /// Otherwise it writes every Terminal field handled here and returns true. Two enum values
        /// are read from column COMBOBOX_INDEX_VALUE of their ListStore, and the others through
        /// GetSelectedValue.
        /// </summary>
        public override bool SaveInConnection(Connection connection)
        {
            if (!this.cbInternetProtocol.GetActiveIter(out var iter)) return false;

            connection.Terminal.InternetProtocol = (InternetProtocol) this.internetProtocolStore.GetValue(iter, COMBOBOX_INDEX_VALUE);

            if (!this.cbInteractiveAuthentication.GetActiveIter(out var interactiveAuthenticationIter)) return false;

            connection.Terminal.AlgorithmSupportMode = this.cbAlgorithmSupport.GetSelectedValue<TerminalAlgorithmSupportMode>();

            // Only Custom keeps the algorithm lists and any other mode blanks all four. Lists
            // edited in the dialog are therefore dropped if the mode is changed away from Custom
            // before saving, even though the tuple still holds them.
            if (connection.Terminal.AlgorithmSupportMode == TerminalAlgorithmSupportMode.Custom)
            {
                connection.Terminal.SshAlgorithmCipherList = sshAlgorithmLists.Cipher;
                connection.Terminal.SshAlgorithmHostKeyList = sshAlgorithmLists.HostKey;
                connection.Terminal.SshAlgorithmKexList = sshAlgorithmLists.Kex;
                connection.Terminal.SshAlgorithmMacList = sshAlgorithmLists.Mac;
            }
            else
            {
                connection.Terminal.SshAlgorithmCipherList = string.Empty;
                connection.Terminal.SshAlgorithmHostKeyList = string.Empty;
                connection.Terminal.SshAlgorithmKexList = string.Empty;
                connection.Terminal.SshAlgorithmMacList = string.Empty;
            }

            connection.Terminal.InteractiveAuthOnTerminal = (DefaultBoolean)this.interactiveAuthenticationStore.GetValue(interactiveAuthenticationIter, COMBOBOX_INDEX_VALUE);
            connection.Terminal.EnableTCPKeepalives = this.ckbEnableTCPKeepalives.Active;
            connection.Terminal.LocallyManagedTCPKeepalive = this.ckbSendKeepalivePings.Active;
            connection.Terminal.TCPKeepaliveInterval = this.spinKeepalivePings.ValueAsInt;
            connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean = this.cbAlwaysAcceptFingerprint.GetSelectedValue<DefaultBoolean>();
            connection.Terminal.TryAgent = this.ckbUseSshAuthenticationAgent.Active;
            connection.Terminal.AllowAgentForwarding = this.ckbAllowSshAuthenticationAgentForwarding.Active;
            connection.Terminal.TCPDisableNagle = this.chkDisableNaglesAlgorithm.Active;
            connection.Terminal.DisconnectAction = this.cbDisconnectAction.GetSelectedValue<TerminalDisconnectAction>();
            // This pairs with LoadSettings showing NoAction when CloseOnDisconnect is false. Such
            // a connection, saved without changes, stores NoAction with CloseOnDisconnect true.
            connection.Terminal.CloseOnDisconnect = true;

            return true;
        }

        private void LoadSettings(Connection connection)
        {
            // If the connection does not close on disconnect, the stored DisconnectAction is
            // ignored and NoAction is shown.
            var disconnectAction = connection.Terminal.CloseOnDisconnect ? connection.Terminal.DisconnectAction : TerminalDisconnectAction.NoAction;

            EnumComboBox.Init(this.cbDisconnectAction, disconnectAction);
            // Each predicate compares a candidate enum value with the connection's stored value,
            // which ties the combo's initial choice to the connection.
            WidgetUtils.PopulateLocalized<InternetProtocol>(this.cbInternetProtocol, protocol => protocol == connection.Terminal.InternetProtocol);
            WidgetUtils.PopulateLocalized<DefaultBoolean>(this.cbInteractiveAuthentication, value => value == connection.Terminal.InteractiveAuthOnTerminal);
            WidgetUtils.PopulateLocalized<TerminalAlgorithmSupportMode>(this.cbAlgorithmSupport, value => value == connection.Terminal.AlgorithmSupportMode);
            // The working copy lets the dialog edit the lists without touching the connection
            // until SaveInConnection.
            this.sshAlgorithmLists = (connection.Terminal.SshAlgorithmCipherList, connection.Terminal.SshAlgorithmHostKeyList, connection.Terminal.SshAlgorithmKexList, connection.Terminal.SshAlgorithmMacList);
            this.ckbEnableTCPKeepalives.Active = connection.Terminal.EnableTCPKeepalives;
            this.ckbSendKeepalivePings.Active = connection.Terminal.LocallyManagedTCPKeepalive;
            this.spinKeepalivePings.Value = connection.Terminal.TCPKeepaliveInterval;

            // The Default entry gets its own label: the localized Default text, then the global
            // terminal option's localized text in parentheses. This shows what Default currently
            // resolves to.
            WidgetUtils.PopulateLocalized<DefaultBoolean>(this.cbAlwaysAcceptFingerprint, obj => obj == connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean,
                null, new Dictionary<DefaultBoolean, string> { { DefaultBoolean.Default, $"{BusinessResources.DefaultBoolean_Default} ({LocalizationManager.GetEnumText(OptionManager.Options.Terminal.AlwaysAcceptFingerprint)})" } });

            this.ckbUseSshAuthenticationAgent.Active = connection.Terminal.TryAgent;
            this.ckbAllowSshAuthenticationAgentForwarding.Active = connection.Terminal.AllowAgentForwarding;

            this.chkDisableNaglesAlgorithm.Active = connection.Terminal.TCPDisableNagle;

        }

        private void OnAligorithmSupportChanged(object sender, EventArgs args)
        {
            this.butAlgorithmSupportSettings.Visible =
                this.cbAlgorithmSupport.GetSelectedValue<TerminalAlgorithmSupportMode>() == TerminalAlgorithmSupportMode.Custom;
        }

        /// <summary>
        /// Opens the dialog with the tuple's lists. On Ok, the four returned strings replace the
        /// tuple entries in the order Cipher, HostKey, Kex, Mac. Any other response leaves them
        /// unchanged.
        /// </summary>
        private void OnAlgorithmSupportSettings(object sender, EventArgs args)
        {
            using var window = new TerminalAlgorithmSupportSettingsWindow();

            window.LoadConnectionInControls(this.sshAlgorithmLists.Cipher, this.sshAlgorithmLists.HostKey, this.sshAlgorithmLists.Kex, this.sshAlgorithmLists.Mac);

            if (window.Run() != (int) ResponseType.Ok) return;

            var window1 = window.SaveConnectionFromControls();
            this.sshAlgorithmLists.Cipher = window1.Item1;
            this.sshAlgorithmLists.HostKey = window1.Item2;
            this.sshAlgorithmLists.Kex = window1.Item3;
            this.sshAlgorithmLists.Mac = window1.Item4;
        }

        /// <summary>
        /// Only this check box controls whether the interval can be edited; Enable TCP keepalives
        /// has no effect on it here.
        /// </summary>
        private void OnSendKeepalivePingsToggle(object sender, EventArgs args)
        {
            this.spinKeepalivePings.Sensitive = this.ckbSendKeepalivePings.Active;
        }

        /// <summary>
        /// The agent info box is visible only while the agent check box is active.
        /// </summary>
        private void OnUseSshAuthenticationAgentToggle(object sender, EventArgs args)
        {
            this.boxSshAuthenticationInfo.Visible = this.ckbUseSshAuthenticationAgent.Active;
        }

        /// <summary>
        /// Column of both backing list stores that SaveInConnection casts to the enum value.
        /// </summary>
        private const int COMBOBOX_INDEX_VALUE = 1;

        [UI] private readonly ComboBox cbInternetProtocol = null;
        [UI] private readonly ListStore internetProtocolStore = null;

        [UI] private readonly ComboBox cbInteractiveAuthentication = null;
        [UI] private readonly ListStore interactiveAuthenticationStore = null;

        [UI] private readonly CheckButton ckbEnableTCPKeepalives = null;
        [UI] private readonly CheckButton ckbSendKeepalivePings = null;
        [UI] private readonly SpinButton spinKeepalivePings = null;

        [UI] private readonly ComboBox cbAlwaysAcceptFingerprint = null;

        [UI] private readonly CheckButton ckbUseSshAuthenticationAgent = null;
        [UI] private readonly CheckButton chkDisableNaglesAlgorithm = null;
        [UI] private readonly Box boxSshAuthenticationInfo = null;

        [UI] private readonly CheckButton ckbAllowSshAuthenticationAgentForwarding = null;
        [UI] private readonly ComboBox cbAlgorithmSupport = null;
        [UI] private readonly ComboBox cbDisconnectAction = null;
        [UI] private readonly Button butAlgorithmSupportSettings = null;

        private (string Cipher, string HostKey, string Kex, string Mac) sshAlgorithmLists;
    }
}
