/*
 * Loads a connection's web autofill settings into check boxes and a delay spinner, and writes them
 * back. The constructor copies each value from connection.Web into its widget, and
 * SaveInConnection copies the widget states back in the same order. OnAutoFillDelay keeps the
 * spinner's sensitivity tied to its check box. OnAuthenticationModeChanged shows the delay box for
 * the two autofill modes.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using static Gtk.Builder;
using Gtk;
using Client.Utils;

namespace Client.Views.Connections.ConnectionSettings.WebBrowserConnectionSettings
{
    public class WebBrowserAuthenticationSettingsView : BaseConnectionSettingsView
    {
        #region Private Fields

        /// <summary>
        /// These fields are read in the constructor body, so they must already be bound to their
        /// widgets when it runs.
        /// </summary>
        [Object]
        private readonly CheckButton chkAutofillDelay;
        [Object]
        private readonly CheckButton chkAutoFillLogin;
        [Object]
        private readonly CheckButton chkAutoSubmit;
        [Object]
        private readonly SpinButton sbAutoFillDelay;

        [Object]
        private readonly Box boxAutoFillDelay;
        [Object]
        private readonly CheckButton chkOnlySendPasswordInHtmlPasswordField;
        [Object]
        private readonly CheckButton chkSkipCredentialConfirmationWhenUsingBasicAuth;

        #endregion Private Fields

        #region Public Constructors

        public Connection Connection { get; set; }

        public WebBrowserAuthenticationSettingsView(ConnectionEngine engine, Connection connection)
            : base(engine, connection, ConnectionEditMode.OBSOLETE)
        {
            this.chkAutoFillLogin.Active = connection.Web.AutoFillLogin;
            this.chkAutofillDelay.Active = connection.Web.EnableAutoFillDelay;
            // The delay spinner is editable only while its check box is on. OnAutoFillDelay keeps
            // this in sync afterwards.
            this.sbAutoFillDelay.Sensitive = this.chkAutofillDelay.Active;
            // GTK clamps a stored delay that falls outside the spinner's adjustment range, and
            // SaveInConnection then writes back the clamped value.
            this.sbAutoFillDelay.Value = connection.Web.AutoFillDelay;
            this.chkAutoSubmit.Active = connection.Web.AutoSubmit;
            this.chkOnlySendPasswordInHtmlPasswordField.Active = connection.Web.OnlySendPasswordInPasswordField;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Only these two modes change the delay box. Any other mode leaves its visibility as it
        /// was.
        /// </summary>
        public void OnAuthenticationModeChanged(WebBrowserAuthenticationMode newMode)
        {
            switch (newMode)
            {
                case WebBrowserAuthenticationMode.AutoFillAndSubmit:
                    this.boxAutoFillDelay.Visible = true;
                    break;
                case WebBrowserAuthenticationMode.AutoFillOnly:
                    this.boxAutoFillDelay.Visible = true;
                    break;
            }
        }

        #endregion Public Methods
        /// <summary>
        /// Writes to whatever the Connection property holds, which can differ from the connection
        /// given to the constructor.
        /// </summary>
        public bool Save()
        {
            return this.SaveInConnection(Connection);
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Each value loaded in the constructor is written back here, so saving with no edits
            // leaves those five values as they were, apart from any clamped delay.
            connectionToSave.Web.AutoFillLogin = this.chkAutoFillLogin.Active;
            connectionToSave.Web.EnableAutoFillDelay = this.chkAutofillDelay.Active;
            // The delay value is saved even when the delay is disabled, so it returns when
            // re-enabled.
            connectionToSave.Web.AutoFillDelay = this.sbAutoFillDelay.ValueAsInt;
            connectionToSave.Web.AutoSubmit = this.chkAutoSubmit.Active;
            connectionToSave.Web.OnlySendPasswordInPasswordField = this.chkOnlySendPasswordInHtmlPasswordField.Active;

            // Nothing is validated, so the save always reports success.
            return true;
        }

        /// <summary>
        /// Repeats the constructor's sync step each time it runs, so the spinner is editable only
        /// while the delay check box is on.
        /// </summary>
        private void OnAutoFillDelay(object sender, EventArgs args)
        {
            this.sbAutoFillDelay.Sensitive = this.chkAutofillDelay.Active;
        }
    }
}
