/*
 * Shows a checkbox that turns a credential override on or off above an embedded CredentialView
 * holding the credential details, whose sensitivity follows the checkbox. It loads from and saves
 * to either a connection override or a CredentialOverrideData; in both cases details are saved
 * only while the checkbox is on. When given a raw parent container it adds itself into it, which
 * lets another override view embed it in its own layout.
 */
using System;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections.Overrides
{
    #nullable enable

    public sealed partial class CredentialOverrideSettingsView : BaseConnectionOverrideView
    {
    #pragma warning disable CS0169
    #pragma warning disable CS0649

        #region Controls

        [Builder.Object] private readonly CheckButton chkOverrideCredential = null!;

    #pragma warning restore CS0169
    #pragma warning restore CS0649

        #endregion

        private readonly CredentialView credentialView;

        #region Initialization

        public CredentialOverrideSettingsView(Connection connection, BaseConnectionOverride? connectionOverride, ConnectionOverrideMode overrideMode, IntPtr? rawParentContainer = null)
            : base(connection, connectionOverride, overrideMode)
        {
            // Wrapping the raw pointer in a Container lets this view be added into a box created
            // by another builder; the border is zeroed so it sits flush there.
            if (rawParentContainer != null)
            {
                this.BorderWidth = 0;
                // This is inefficient but can't find any other way to extract GtkBox properties from its builder
                var vcTmp = new Container(rawParentContainer.Value);
                vcTmp.Add(this);
            }

            // Built in this view's own "boxCredentialView" container, with its credentials label
            // hidden and flagged as a credential override.
            this.credentialView = new CredentialView(this.Engine, connection, this.Builder.GetRawOwnedObject("boxCredentialView")) { ShowLabelCredentials = false, IsCredentialOverride = true };
        }

        #endregion

        #region PublicPrivateProperties

        /// <summary>
        /// Read by the general settings view to decide whether to save credentials at all.
        /// </summary>
        public bool OverrideCredential => this.chkOverrideCredential.Active;

        public bool ShowExistingCredentials
        {
            get => this.credentialView.ShowExistingCredentials;

            set
            {
                this.credentialView.ShowExistingCredentials = value;
            }
        }

        public CredentialOverrideData CredentialOverrideData
        {
            get => this.credentialView.CredentialOverrideData;
        }

        #endregion

        #region Loading

        /// <summary>
        /// Sets the checkbox before loading details, then makes the credential view sensitive only
        /// when it is checked.
        /// </summary>
        public override bool LoadConnectionInControls(BaseConnectionOverride? connectionOverride)
        {
            this.chkOverrideCredential.Active = connectionOverride.OverrideCredential;
            this.credentialView.LoadConnectionInControls(connectionOverride);
            this.credentialView.Sensitive = this.chkOverrideCredential.Active;
            return true;
        }

        public bool LoadConnectionInControls(CredentialOverrideData overrideData)
        {
            this.chkOverrideCredential.Active = overrideData.OverrideCredential;
            // This overload also passes the view's OverrideMode to the credential view.
            this.credentialView.LoadConnectionInControls(overrideData, this.OverrideMode);
            this.credentialView.Sensitive = this.chkOverrideCredential.Active;
            return true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The flag is always written, the credential details only when it is on; always returns
        /// true.
        /// </summary>
        public override bool SaveConnectionFromControls(BaseConnectionOverride? newConnectionOverride)
        {
            newConnectionOverride.OverrideCredential = this.chkOverrideCredential.Active;
            if (newConnectionOverride.OverrideCredential)
            {
                this.credentialView.SaveConnectionFromControls(newConnectionOverride);
            }

            return true;
        }

        /// <summary>
        /// Writes the controls into the data the view was loaded with, not into an override.
        /// </summary>
        public bool SaveConnectionFromControls(CredentialOverrideData overrideData)
        {
            overrideData.OverrideCredential = this.chkOverrideCredential.Active;
            if (overrideData.OverrideCredential)
            {
                // Details are saved only while the override is on.
                this.credentialView.SaveConnectionFromControls(null);
            }

            return true;
        }
        #endregion

        #region EventHandler

        /// <summary>
        /// Keeps the credential view's sensitivity in step with the checkbox when the user toggles
        /// it.
        /// </summary>
        private void OnOverrideCredentialToggle(object? sender, EventArgs args)
        {
            this.credentialView.Sensitive = this.chkOverrideCredential.Active;
        }

        #endregion
    }
}
