/*
 * Loads a connection's advanced SSH terminal settings into Gtk widgets bound from a builder file,
 * and writes the edited values back into connection.Terminal on save. The constructor calls
 * LoadSettings once; it fills the combo boxes through PopulateLocalized and copies the four SSH
 * algorithm lists into the sshAlgorithmLists tuple. That tuple is a working copy: the algorithm
 * settings dialog edits only the tuple, and SaveInConnection copies it into the connection only
 * when the Override mode is selected. Event handlers keep dependent widgets' visibility and
 * sensitivity in step with their check boxes and combos, and the logging fields are saved only
 * while ShowLogSettings is true.
 */
using System;
using System.Collections.Generic;

using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

using Client.Utils;
using Client.Windows.Select;
using TerminalLogMode = Daldevel.Hub.Interoperability.Common.TerminalLogMode;
using TerminalLogOverwriteMode = Daldevel.Hub.Interoperability.Common.TerminalLogOverwriteMode;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    public class SshShellConnectionSettingsAdvancedView : BaseSshShellConnectionSettingsView
    {
        /// <summary>
        /// Column of each combo list store that holds the enum value read back on save;
        /// CurrentLogMode reads the same column through a literal 1.
        /// </summary>
        private const int COMBOBOX_INDEX_VALUE = 1;

        #region Fields

        [Builder.Object] private readonly ComboBox cbInternetProtocol;
        [Builder.Object] private readonly ListStore internetProtocolStore;
        [Builder.Object] private readonly ComboBox cbInteractiveAuthentication;
        [Builder.Object] private readonly ListStore interactiveAuthenticationStore;
        [Builder.Object] private readonly SpinButton spinVerbose;
        [Builder.Object] private readonly CheckButton ckbCloseOnDisconnectOrError;
        [Builder.Object] private readonly CheckButton ckbEnableTCPKeepalives;
        [Builder.Object] private readonly CheckButton ckbSendKeepalivePings;
        [Builder.Object] private readonly SpinButton spinKeepalivePings;
        [Builder.Object] private readonly ComboBox cbAlwaysAcceptFingerprint;
        [Builder.Object] private readonly CheckButton ckbUseSshAuthenticationAgent;
        [Builder.Object] private readonly CheckButton chkDisableNaglesAlgorithm;
        [Builder.Object] private readonly Box boxSshAuthenticationInfo;
        [Builder.Object] private readonly CheckButton ckbAllowSshAuthenticationAgentForwarding;
        [Builder.Object] private readonly CheckButton ckbEnableLogging;
        [Builder.Object] private readonly Entry txtLogPath;
        [Builder.Object] private readonly ComboBox cbLogMode;
        [Builder.Object] private readonly ListStore logModeStore;
        [Builder.Object] private readonly Button butLogPathBrowse;
        [Builder.Object] private readonly ComboBox cbLogOverwriteMode;
        [Builder.Object] private readonly ListStore logOverwriteModeStore;
        [Builder.Object] private readonly ComboBox cbAlgorithmSupport;
        [Builder.Object] private readonly Button butAlgorithmSupportSettings;
        /// <summary>
        /// Size group whose member widgets are shown or hidden together by the ShowLogSettings
        /// setter.
        /// </summary>
        [Builder.Object] private readonly SizeGroup sgLogging;

        #endregion

        #region Properties

        private bool showLogSettings = true;
        /// <summary>
        /// Setting this to false hides every widget in sgLogging and makes SaveInConnection return
        /// before the logging fields, so the connection keeps its existing EnableLogging, LogPath,
        /// LogMode and LogOverwriteMode values.
        /// </summary>
        public bool ShowLogSettings
        {
            get => showLogSettings;
            set
            {
                showLogSettings = value;
                sgLogging.Widgets.ForEach((widget) => widget.Visible = value);
            }
        }

        /// <summary>
        /// Falls back to TerminalLogMode.Event when no row is active, which keeps the overwrite
        /// mode combo insensitive in the handlers that read this.
        /// </summary>
        private TerminalLogMode CurrentLogMode
        {
            get => cbLogMode.GetActiveIter(out TreeIter iter) ? (TerminalLogMode)logModeStore.GetValue(iter, 1) : TerminalLogMode.Event;
        }

        #endregion

        public SshShellConnectionSettingsAdvancedView(Connection connection, ConnectionEngine engine) : base(connection, engine)
        {
            LoadSettings(connection);
        }

        #region Methods

        /// <summary>
        /// Returns false when the save must not go ahead: an enabled log with an empty path (with
        /// an error message shown), or a required combo with no active row (no message).
        /// InternetProtocol is written before the second combo is checked, so a false return after
        /// that point leaves the fields already assigned changed on the connection.
        /// </summary>
        public override bool SaveInConnection(Connection connection)
        {
            // This check runs before the ShowLogSettings test, so it applies even when the logging
            // widgets are hidden.
            if (ckbEnableLogging.Active && string.IsNullOrEmpty(txtLogPath.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheLogFilePathIsRequired);
                return false;
            }

            if (!cbInternetProtocol.GetActiveIter(out TreeIter iterInternetProtocol))
            {
                return false;
            }
            connection.Terminal.InternetProtocol = (InternetProtocol)internetProtocolStore.GetValue(iterInternetProtocol, COMBOBOX_INDEX_VALUE);

            if (!cbInteractiveAuthentication.GetActiveIter(out TreeIter iterInteractiveAuthentication))
            {
                return false;
            }

            connection.Terminal.AlgorithmSupportMode = cbAlgorithmSupport.GetSelectedValue<TerminalAlgorithmSupportMode>();

            // The four lists come from the working tuple, which may hold dialog edits not yet
            // saved; any mode other than Override clears all four to empty strings, which discards
            // those edits.
            if (connection.Terminal.AlgorithmSupportMode == TerminalAlgorithmSupportMode.Override)
            {
                connection.Terminal.SshAlgorithmCipherList = sshAlgorithmLists.Item1;
                connection.Terminal.SshAlgorithmHostKeyList = sshAlgorithmLists.Item2;
                connection.Terminal.SshAlgorithmKexList = sshAlgorithmLists.Item3;
                connection.Terminal.SshAlgorithmMacList = sshAlgorithmLists.Item4;
            }
            else
            {
                connection.Terminal.SshAlgorithmCipherList = string.Empty;
                connection.Terminal.SshAlgorithmHostKeyList = string.Empty;
                connection.Terminal.SshAlgorithmKexList = string.Empty;
                connection.Terminal.SshAlgorithmMacList = string.Empty;
            }
            connection.Terminal.InteractiveAuthOnTerminal = (DefaultBoolean)interactiveAuthenticationStore.GetValue(iterInteractiveAuthentication, COMBOBOX_INDEX_VALUE);
            connection.Terminal.VerboseLevel = spinVerbose.ValueAsInt;
            connection.Terminal.CloseOnDisconnect = ckbCloseOnDisconnectOrError.Active;
            connection.Terminal.EnableTCPKeepalives = ckbEnableTCPKeepalives.Active;
            connection.Terminal.LocallyManagedTCPKeepalive = ckbSendKeepalivePings.Active;
            connection.Terminal.TCPKeepaliveInterval = spinKeepalivePings.ValueAsInt;
            connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean = cbAlwaysAcceptFingerprint.GetSelectedValue<DefaultBoolean>();
            connection.Terminal.TryAgent = ckbUseSshAuthenticationAgent.Active;
            connection.Terminal.AllowAgentForwarding = ckbAllowSshAuthenticationAgentForwarding.Active;
            connection.Terminal.TCPDisableNagle = chkDisableNaglesAlgorithm.Active;

            // With the logging section hidden, saving stops here and still reports success.
            if (!ShowLogSettings)
            {
                return true;
            }

            connection.Terminal.EnableLogging = ckbEnableLogging.Active;
            connection.Terminal.LogPath = txtLogPath.Text;

            // The log mode and overwrite mode combos are checked only when the logging section is
            // shown.
            if (!cbLogMode.GetActiveIter(out TreeIter iterLogMode))
            {
                return false;
            }
            connection.Terminal.LogMode = (TerminalLogMode)logModeStore.GetValue(iterLogMode, COMBOBOX_INDEX_VALUE);

            if (!cbLogOverwriteMode.GetActiveIter(out TreeIter iterLogOverwriteMode))
            {
                return false;
            }
            connection.Terminal.LogOverwriteMode = (TerminalLogOverwriteMode)logOverwriteModeStore.GetValue(iterLogOverwriteMode, COMBOBOX_INDEX_VALUE);

            return true;
        }

        /// <summary>
        /// Populates each combo with localized enum values and activates the row whose value equals
        /// the connection's current setting. The working algorithm tuple is filled here, before any
        /// dialog can read it. ckbEnableLogging is set last, so the log mode combo is already
        /// populated if a toggle handler reads CurrentLogMode.
        /// </summary>
        private void LoadSettings(Connection connection)
        {
            cbInternetProtocol.PopulateLocalized<InternetProtocol>(
                (value) => value == connection.Terminal.InternetProtocol);
            cbInteractiveAuthentication.PopulateLocalized<DefaultBoolean>((value) => value == connection.Terminal.InteractiveAuthOnTerminal);
            cbAlgorithmSupport.PopulateLocalized<TerminalAlgorithmSupportMode>((value) => value == connection.Terminal.AlgorithmSupportMode);

            sshAlgorithmLists = (connection.Terminal.SshAlgorithmCipherList, 
                                 connection.Terminal.SshAlgorithmHostKeyList, 
                                 connection.Terminal.SshAlgorithmKexList, 
                                 connection.Terminal.SshAlgorithmMacList);

            spinVerbose.Value = connection.Terminal.VerboseLevel;
            ckbCloseOnDisconnectOrError.Active = connection.Terminal.CloseOnDisconnect;
            ckbEnableTCPKeepalives.Active = connection.Terminal.EnableTCPKeepalives;
            ckbSendKeepalivePings.Active = connection.Terminal.LocallyManagedTCPKeepalive;
            spinKeepalivePings.Value = connection.Terminal.TCPKeepaliveInterval;

            // The Default entry's label is replaced by the localized Default text followed by the
            // global AlwaysAcceptFingerprint option's text in parentheses, so the user sees which
            // value Default resolves to.
            cbAlwaysAcceptFingerprint.PopulateLocalized<DefaultBoolean>((obj) => obj == connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean, null, overridenStrings: new Dictionary<DefaultBoolean, string>()
            {
                { DefaultBoolean.Default, $"{BusinessResources.DefaultBoolean_Default} ({LocalizationManager.GetEnumText(OptionManager.Options.Terminal.AlwaysAcceptFingerprint)})" }
            });
          
            ckbUseSshAuthenticationAgent.Active = connection.Terminal.TryAgent;
            ckbAllowSshAuthenticationAgentForwarding.Active = connection.Terminal.AllowAgentForwarding;
            chkDisableNaglesAlgorithm.Active = connection.Terminal.TCPDisableNagle;
            txtLogPath.Text = connection.Terminal.LogPath;
            cbLogMode.PopulateLocalized<TerminalLogMode>(ls => ls == connection.Terminal.LogMode);
            cbLogOverwriteMode.PopulateLocalized<TerminalLogOverwriteMode>(lo => lo == connection.Terminal.LogOverwriteMode);
            ckbEnableLogging.Active = connection.Terminal.EnableLogging;
        }

        #endregion
        #region Events

        /// <summary>
        /// The settings button is shown only for the Override mode, the only mode whose algorithm
        /// lists SaveInConnection keeps.
        /// </summary>
        private void OnAligorithmSupportChanged(object sender, EventArgs args)
        {
            butAlgorithmSupportSettings.Visible = cbAlgorithmSupport.GetSelectedValue<TerminalAlgorithmSupportMode>() == TerminalAlgorithmSupportMode.Override;
        }

        /// <summary>
        /// Working copy of the cipher, host key, key exchange and MAC lists, in that item order,
        /// shared by LoadSettings, the settings dialog handler and SaveInConnection.
        /// </summary>
        private (string, string, string, string) sshAlgorithmLists;
        /// <summary>
        /// Seeds the dialog with the working tuple and, only when it returns Ok, replaces all four
        /// items with the dialog's values; any other response leaves the tuple unchanged. The
        /// connection itself is not touched until SaveInConnection, and the window is disposed when
        /// the method exits.
        /// </summary>
        private void OnAlgorithmSupportSettings(object sender, EventArgs args)
        {
            using var butAlgorithmSupportSettingsWindow = new TerminalAlgorithmSupportSettingsWindow();

            butAlgorithmSupportSettingsWindow.LoadConnectionInControls(sshAlgorithmLists.Item1, 
                                                                       sshAlgorithmLists.Item2, 
                                                                       sshAlgorithmLists.Item3, 
                                                                       sshAlgorithmLists.Item4);

            if (butAlgorithmSupportSettingsWindow.Run() != (int)ResponseType.Ok)
            {
                return;
            }


            var (currCipherList, currHostKeyList, currKexList, currMacList) = butAlgorithmSupportSettingsWindow.SaveConnectionFromControls();

            sshAlgorithmLists.Item1 = currCipherList;
            sshAlgorithmLists.Item2 = currHostKeyList;
            sshAlgorithmLists.Item3 = currKexList;
            sshAlgorithmLists.Item4 = currMacList;
        }

        private void OnSendKeepalivePingsToggle(object sender, EventArgs args)
        {
            spinKeepalivePings.Sensitive = ckbSendKeepalivePings.Active;
        }

        private void OnUseSshAuthenticationAgentToggle(object sender, EventArgs args)
        {
            boxSshAuthenticationInfo.Visible = ckbUseSshAuthenticationAgent.Active;
        }

        /// <summary>
        /// The browse button, path entry and mode combo follow the check box directly; the
        /// overwrite mode combo is also enabled only when the current log mode is
        /// AllPrintableOutput.
        /// </summary>
        private void OnEnableLoggingToggle(object sender, EventArgs args)
        {
            butLogPathBrowse.Sensitive = txtLogPath.Sensitive = cbLogMode.Sensitive= ckbEnableLogging.Active;
            cbLogOverwriteMode.Sensitive = ckbEnableLogging.Active && CurrentLogMode == TerminalLogMode.AllPrintableOutput;
        }

        private void OnLogModeChange(object sender, EventArgs args)
        {
            // Only AllPrintableOutput enables the overwrite mode choice; every other mode disables
            // it.
            cbLogOverwriteMode.Sensitive = CurrentLogMode == TerminalLogMode.AllPrintableOutput;
        }

        private void OnLogPathBrowse(object sender, EventArgs args)
        {
            // The current path seeds the save panel; an empty or whitespace-only result leaves
            // txtLogPath unchanged.
            UIManager.ShowSavePanel(FilterConsts.LOG_FILTER, txtLogPath.Text, (filename) =>
            {
                if (string.IsNullOrWhiteSpace(filename))
                {
                    return;
                }

                txtLogPath.Text = filename;
            });
        }

        #endregion
    }
}
