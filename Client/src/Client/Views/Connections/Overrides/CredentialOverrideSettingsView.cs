/*
 * Edits the credential part of a connection override: one check box turns the override on or off,
 * and an embedded CredentialView holds the actual credential fields. The view can be hosted inside
 * a native GTK container passed in as a raw handle. Loading copies the override flag into the
 * check box, hands the data to the CredentialView and enables that view only while the box is
 * checked. Saving always writes the flag but copies credential fields only when it is checked.
 */
using System;
using System.ComponentModel;
using Client.ViewModels;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Builders;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Client.Utils;
using Client.ViewModels.Credentials;
using Client.ViewModels.Prompts;
using GLib;
using Daldevel.RemoteDesktopManager.Business.Managers;
using Daldevel.RemoteDesktopManager.Databases;
using Daldevel.RemoteDesktopManager.Internal.Client.Databases;

namespace Client.Views.Connections.Overrides
{
    public sealed class CredentialOverrideSettingsView : BaseConnectionOverrideView
    {
        #region Fields

        [Builder.Object] private readonly CheckButton chkOverrideCredential;

        private readonly CredentialView credentialView;

        #endregion

        #region Constructors

        public CredentialOverrideSettingsView(
            ConnectionEngine engine,
            Connection connection,
            BaseConnectionOverride connectionOverride,
            ConnectionOverrideMode overrideMode,
            nint? rawParentContainer = null) : base(engine, connection, connectionOverride, overrideMode)
        {
            // When a raw handle is given, the view wraps it as a Gtk.Container and adds itself to
            // it, dropping its own border so it sits flush inside that host.
            if (rawParentContainer.HasValue)
            {
                this.BorderWidth = 0;
                var parentContainer = new Gtk.Container(rawParentContainer.Value);
                parentContainer.Add(this);
            }

            // The CredentialView is built on the "boxCredentialView" object from this view's
            // builder. It is set up for override editing, with its credentials label hidden.
            this.credentialView = new(this.Engine, connection, this.Builder.GetRawOwnedObject("boxCredentialView"))
            {
                ShowLabelCredentials = false,
                IsCredentialOverride = true
            };
        }

        #endregion

        #region properties

        /// <summary>
        /// Read live from the check box, so it reflects the current UI state rather than the value
        /// that was loaded.
        /// </summary>
        public bool OverrideCredential => this.chkOverrideCredential.Active;

        public bool ShowEmbeddedCredentials
        {
            get => this.credentialView.ShowEmbeddedCredentials;
            set => this.credentialView.ShowEmbeddedCredentials = value;
        }

        public bool ShowExistingCredentials
        {
            get => this.credentialView.ShowExistingCredentials;
            set => this.credentialView.ShowExistingCredentials = value;
        }

        public CredentialOverrideData CredentialOverrideData => this.credentialView.CredentialOverrideData;

        #endregion

        #region Functions

        /// <summary>
        /// The check box is set before the credential view's sensitivity is copied from it, so the
        /// fields open enabled exactly when the loaded override has OverrideCredential set.
        /// </summary>
        public override bool LoadConnectionInControls(BaseConnectionOverride connectionOverride)
        {
            this.chkOverrideCredential.Active = connectionOverride.OverrideCredential;
            this.credentialView.LoadConnectionInControls(connectionOverride);
            this.credentialView.Sensitive = this.chkOverrideCredential.Active;
            
            return true;
        }

        /// <summary>
        /// Overload for CredentialOverrideData, which also passes this view's OverrideMode on to
        /// the credential view.
        /// </summary>
        public bool LoadConnectionInControls(CredentialOverrideData overrideData)
        {
            this.chkOverrideCredential.Active = overrideData.OverrideCredential;
            this.credentialView.LoadConnectionInControls(overrideData, this.OverrideMode);
            this.credentialView.Sensitive = this.chkOverrideCredential.Active;

            return true;
        }

        /// <summary>
        /// When the box is unchecked, the override's credential fields are left as they were and
        /// only OverrideCredential becomes false. This method always returns true.
        /// </summary>
        public override bool SaveConnectionFromControls(BaseConnectionOverride newConnectionOverride)
        {
            newConnectionOverride.OverrideCredential = this.chkOverrideCredential.Active;
            if (this.chkOverrideCredential.Active)
            {
                this.credentialView.SaveConnectionFromControls(newConnectionOverride);
            }

            return true;
        }

        #endregion

        #region Events Handlers

        /// <summary>
        /// Keeps the credential fields enabled only while the override box is checked.
        /// </summary>
        private void OnOverrideCredentialToggle(object sender, EventArgs args)
        {
            this.credentialView.Sensitive = this.chkOverrideCredential.Active;
        }

        #endregion
    }
}
