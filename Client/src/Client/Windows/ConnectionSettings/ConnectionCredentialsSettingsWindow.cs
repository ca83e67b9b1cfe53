/*
 * Specializes the settings window for credential entries and for the account credential views. The
 * constructor forwards every mode to the base window. In the CredentialView and
 * PrivilegedAccountView modes it also shows a clear button wired to OnClearCredentials. Before the
 * base save runs, Save copies the selected descriptor's type and subtype onto the entry's
 * Credentials object. Type change follows the inherited multi-entry list setting.
 */
using Client.Utils;
using Client.Views.Connections;
using Client.Views.Connections.CredentialSettings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Intefaces;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;

namespace Client.Windows.ConnectionSettings
{
    public sealed class ConnectionCredentialsSettingsWindow : BaseConnectionSettingsWindow
    {
        /// <summary>
        /// Bound through the [UI] attribute; it gets a click handler and is made visible only in
        /// the two account credential view modes.
        /// </summary>
        [UI]
        private readonly Button butClearCredentials;

        public ConnectionCredentialsSettingsWindow(ConnectionEngine engine, Connection connection, IConnectionTypeDescriptor typeDescriptor,
            Daldevel.RemoteDesktopManager.ConnectionOverrideMode overrideMode, Daldevel.RemoteDesktopManager.ConnectionEditMode connectionEditMode,
            Daldevel.RemoteDesktopManager.ConnectionEditMethod connectionEditMethod, Daldevel.RemoteDesktopManager.MyAccountSettingsCredentialMode myAccountSettingsCredentialMode,
            bool isNew, bool showGeneral = true, bool canChangeType = false, bool isMyDefaultPrivateKeyMode = false, bool isMyDefaultPrivilegedAccountMode = false, bool isMyDefaultCredentialsMode = false)
            : base(engine, connection, typeDescriptor, overrideMode, connectionEditMode, connectionEditMethod, isNew, showGeneral, canChangeType, isMyDefaultPrivateKeyMode, isMyDefaultPrivilegedAccountMode, isMyDefaultCredentialsMode, myAccountSettingsCredentialMode)
        {
                // In every other mode the button keeps whatever visibility the UI definition gives
                // it and gets no handler, so OnClearCredentials can only run in these two modes.
                if(MyAccountSettingsCredentialMode == Daldevel.RemoteDesktopManager.MyAccountSettingsCredentialMode.CredentialView ||
                MyAccountSettingsCredentialMode == Daldevel.RemoteDesktopManager.MyAccountSettingsCredentialMode.PrivilegedAccountView)
            {
                this.butClearCredentials.Visible = true;
                this.butClearCredentials.Clicked += OnClearCredentials;
            }
        }

        /// <summary>
        /// Type change is allowed exactly when the inherited AllowMultiEntryList is true.
        /// </summary>
        public override bool AllowChangeType
        {
            get
            {
                return this.AllowMultiEntryList;
            }
        }

        protected override BaseGeneralSettingsView GetGeneralSettings()
        {
            return new CredentialGeneralSettingsView(Engine, Connection, this.ConnectionEditMode, Connection.Group);
        }

        protected override void Save()
        {
            // Both credential fields are set before base.Save, so they are already on the entry
            // when the base save runs; the type value is converted from the descriptor's TypeValue
            // to the credential resolver type.
            this.Connection.Credentials.CredentialType = CredentialResolverConnectionTypeDescriptor.ToCredentialResolverConnectionType(this.Descriptor.TypeValue);
            this.Connection.Credentials.ConnectionSubType = this.Descriptor.SubType;
            base.Save();
        }

        protected override IConnectionTypeDescriptor[] GetDescriptors()
        {
            return CredentialTypeManager.Descriptors;
        }

        private void OnClearCredentials(object sender, EventArgs args)
        {
            // Nothing is cleared and the window stays open unless the user answers Yes to the
            // warning.
            if (UIService.ShowYesNoWarningMessage(UIResources.lblAreYouSureYouWantToClearYourCredentials) == System.Windows.Forms.DialogResult.Yes)
            {
                // A mode other than the two listed clears nothing but still closes the window
                // below.
                switch (MyAccountSettingsCredentialMode)
                {
                    case Daldevel.RemoteDesktopManager.MyAccountSettingsCredentialMode.CredentialView:
                        TemplateManager.ClearMyPersonalCredentials(this.Engine);
                        break;
                    case Daldevel.RemoteDesktopManager.MyAccountSettingsCredentialMode.PrivilegedAccountView:
                        TemplateManager.ClearMyPrivilegedAccount(this.Engine);
                        break;
                }
                // After clearing, the dialog responds with Cancel, so the caller sees a cancel
                // response rather than an accept.
                this.Respond(ResponseType.Cancel);
            }
        }
    }
}
