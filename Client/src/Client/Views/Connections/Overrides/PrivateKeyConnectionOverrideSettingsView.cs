/*
 * Edits the private-key part of a connection override for the FTP, port-forward, SSH shell, SSH
 * tunnel and PuTTY connection types. A check box enables the override, and a child
 * PrivateKeySettingsView placed in boxPrivateKeySettingsView holds the key settings. Loading turns
 * the override's private-key fields into a DataPrivateKey, keeping only the fields that matter for
 * the chosen key type and blanking the rest, and passes it to the child view. Saving writes the
 * flag and asks the child view to save only when the override is on. Control states keep the child
 * view enabled only while the box is checked.
 */
using Client.Utils;
using Client.ViewModels.Prompts;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using Daldevel.RemoteDesktopManager;
using Gtk;

namespace Client.Views.Connections.Overrides
{
    /// <summary>
    /// The attributes list the five connection type descriptors this view is declared for.
    /// </summary>
    [OverrideSettingsViewForTypeDescriptor(typeof(FtpConnectionTypeDescriptor))]
    [OverrideSettingsViewForTypeDescriptor(typeof(NativePortForwardConnectionTypeDescriptor))]
    [OverrideSettingsViewForTypeDescriptor(typeof(NativeSshShellConnectionTypeDescriptor))]
    [OverrideSettingsViewForTypeDescriptor(typeof(NativeSshTunnelConnectionTypeDescriptor))]
    [OverrideSettingsViewForTypeDescriptor(typeof(PuttyConnectionTypeDescriptor))]
    public class PrivateKeyConnectionOverrideSettingsView : BaseConnectionOverrideView
    {
        #region Constants
        
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #endregion

        #region Fields

        [Builder.Object] private readonly Gtk.CheckButton chkOverridePrivateKey;
        [Builder.Object] private readonly Gtk.Box boxPrivateKeySettingsView;
        
        private readonly PrivateKeySettingsView privateKeySettingsView;

        #endregion

        /// <summary>
        /// The child settings view is created with the engine, placed in the builder's box and made
        /// visible explicitly, because adding it to the box does not show it.
        /// </summary>
        public PrivateKeyConnectionOverrideSettingsView(
            ConnectionEngine engine,
            Connection connection, 
            BaseConnectionOverride connectionOverride,
            ConnectionOverrideMode overrideMode) : base(engine, connection, connectionOverride, overrideMode)
        {
            this.privateKeySettingsView = new PrivateKeySettingsView(this.Engine);
            this.boxPrivateKeySettingsView.Add(this.privateKeySettingsView);
            this.privateKeySettingsView.Visible = true;
        }


        /// <summary>
        /// Builds a fresh DataPrivateKey rather than passing the override straight through, so
        /// fields that do not belong to the selected key type reach the child view as empty
        /// strings.
        /// </summary>
        public sealed override bool LoadConnectionInControls(BaseConnectionOverride connectionOverride)
        {
            // The passphrase starts empty, so a key type not listed in the switch below reaches
            // the child view with only its type and an empty passphrase set.
            DataPrivateKey privateKey = new()
            {
                PrivateKeyPassPhrase = string.Empty,
                PrivateKeyType = connectionOverride.PrivateKeyType
            };

            // Field sets by type: File keeps the file name and passphrase; Embedded also keeps the
            // key data. PrivateKeyConnection and DynamicConnection keep the connection ID and the
            // dynamic description and value. NoPrivateKey, CredentialUsername and DynamicFile
            // blank every field. The search string is blanked in every case.
            switch (privateKey.PrivateKeyType)
            {
                case PrivateKeyType.NoPrivateKey:
                    privateKey.PrivateKeyType = PrivateKeyType.NoPrivateKey;
                    privateKey.PrivateKeyConnectionID = string.Empty;
                    privateKey.PrivateKeyFileName = string.Empty;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPassPhrase = string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;
                    privateKey.PrivateKeyDynamicDescription = string.Empty;
                    privateKey.PrivateKeyDynamicValue = string.Empty;
                    break;
                // PrivateKeyPromptForPassPhrase is copied only for File and Embedded keys. A
                // stored passphrase is kept only when prompting is off; for example, with
                // prompting on, the child view receives an empty passphrase even if one is stored.
                case PrivateKeyType.PrivateKeyFile:
                    privateKey.PrivateKeyType = PrivateKeyType.PrivateKeyFile;
                    privateKey.PrivateKeyConnectionID = string.Empty;
                    privateKey.PrivateKeyFileName = connectionOverride.PrivateKeyFileName;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPromptForPassPhrase = connectionOverride.PrivateKeyPromptForPassPhrase;
                    privateKey.PrivateKeyPassPhrase = !connectionOverride.PrivateKeyPromptForPassPhrase ? connectionOverride.PrivateKeyPassPhrase : string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;
                    privateKey.PrivateKeyDynamicDescription = string.Empty;
                    privateKey.PrivateKeyDynamicValue = string.Empty;
                    break;
                case PrivateKeyType.PrivateKeyEmbedded:
                    privateKey.PrivateKeyType = PrivateKeyType.PrivateKeyEmbedded;
                    privateKey.PrivateKeyConnectionID = string.Empty;
                    privateKey.PrivateKeyFileName = connectionOverride.PrivateKeyFileName;
                    privateKey.PrivateKeyData = connectionOverride.PrivateKeyData;
                    privateKey.PrivateKeyPromptForPassPhrase = connectionOverride.PrivateKeyPromptForPassPhrase;
                    privateKey.PrivateKeyPassPhrase = !connectionOverride.PrivateKeyPromptForPassPhrase ? connectionOverride.PrivateKeyPassPhrase : string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;
                    privateKey.PrivateKeyDynamicDescription = string.Empty;
                    privateKey.PrivateKeyDynamicValue = string.Empty;
                    break;
                case PrivateKeyType.PrivateKeyConnection:
                    privateKey.PrivateKeyType = PrivateKeyType.PrivateKeyConnection;
                    privateKey.PrivateKeyConnectionID = connectionOverride.PrivateKeyConnectionID;
                    privateKey.PrivateKeyFileName = string.Empty;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPassPhrase = string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;
                    privateKey.PrivateKeyDynamicDescription = connectionOverride.PrivateKeyDynamicDescription;
                    privateKey.PrivateKeyDynamicValue = connectionOverride.PrivateKeyDynamicValue;
                    break;
                case PrivateKeyType.CredentialUsername:
                    privateKey.PrivateKeyType = PrivateKeyType.CredentialUsername;
                    privateKey.PrivateKeyConnectionID = string.Empty;
                    privateKey.PrivateKeyFileName = string.Empty;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPassPhrase = string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;
                    privateKey.PrivateKeyDynamicDescription = string.Empty;
                    privateKey.PrivateKeyDynamicValue = string.Empty;
                    break;
                case PrivateKeyType.DynamicConnection:
                    privateKey.PrivateKeyType = PrivateKeyType.DynamicConnection;
                    privateKey.PrivateKeyConnectionID = connectionOverride.PrivateKeyConnectionID;
                    privateKey.PrivateKeyFileName = string.Empty;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPassPhrase = string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;
                    privateKey.PrivateKeyDynamicDescription = connectionOverride.PrivateKeyDynamicDescription;
                    privateKey.PrivateKeyDynamicValue = connectionOverride.PrivateKeyDynamicValue;
                    break;
                case PrivateKeyType.DynamicFile:
                    privateKey.PrivateKeyType = PrivateKeyType.DynamicFile;
                    privateKey.PrivateKeyConnectionID = string.Empty;
                    privateKey.PrivateKeyFileName = string.Empty;
                    privateKey.PrivateKeyData = string.Empty;
                    privateKey.PrivateKeyPassPhrase = string.Empty;
                    privateKey.PrivateKeySearchString = string.Empty;
                    privateKey.PrivateKeyDynamicDescription = string.Empty;
                    privateKey.PrivateKeyDynamicValue = string.Empty;
                    break;
            }

            // The check box is set before SetControlStates runs, so the child view's sensitivity
            // matches the loaded OverridePrivateKey.
            this.chkOverridePrivateKey.Active = connectionOverride.OverridePrivateKey;
            this.privateKeySettingsView.LoadPrivateKey(this.Engine, privateKey, this.Connection, true);

            this.SetControlStates();
            return true;
        }



        /// <summary>
        /// The flag is always written. When the override is off, this short-circuits to true
        /// without asking the child view to save, so the override's key fields are left as they
        /// were. When it is on, the result is whatever the child view's SaveConnectionOverride
        /// returns.
        /// </summary>
        public override bool SaveConnectionFromControls(BaseConnectionOverride connectionOverride)
        {
            connectionOverride.OverridePrivateKey = this.chkOverridePrivateKey.Active;
            return !connectionOverride.OverridePrivateKey || this.privateKeySettingsView.SaveConnectionOverride(connectionOverride);
        }


        /// <summary>
        /// The child view's own control states are refreshed only while the override is active;
        /// when the box is unchecked the view is just disabled and its inner state is left alone.
        /// </summary>
        private void SetControlStates()
        {
            this.privateKeySettingsView.Sensitive = this.chkOverridePrivateKey.Active;
            if (!this.chkOverridePrivateKey.Active)
            {
                return;
            }

            this.privateKeySettingsView.SetControlStates();
        }

        #region Events Handlers
        /// <summary>
        /// Event-handler overload that applies the same logic as the parameterless
        /// SetControlStates.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            this.SetControlStates();
        }


        #endregion

    }
}
