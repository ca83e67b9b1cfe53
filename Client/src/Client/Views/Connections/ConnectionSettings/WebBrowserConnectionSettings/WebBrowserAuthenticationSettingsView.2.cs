/*
 * Maps a web connection's auto-fill login options to check buttons and a spin button. The
 * constructor reads them from connection.Web, and SaveInConnection writes them back and always
 * returns true. The delay spin button can be edited only while its check button is active: the
 * constructor sets this and OnAutoFillDelay keeps it in step.
 */
using System;
using Client.Views.Controls.WebBrowser;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings.WebBrowserConnectionSettings
{
    public class WebBrowserAuthenticationSettingsView : BaseConnectionSettingsView
    {
        public Connection Connection { get; set; }
        [Builder.Object] private readonly CheckButton chkAutofillDelay;
        [Builder.Object] private readonly CheckButton chkAutoFillLogin;
        [Builder.Object] private readonly CheckButton chkAutoSubmit;
        [Builder.Object] private readonly SpinButton sbAutoFillDelay;
        [Builder.Object] private readonly Box boxAutoFillDelay;//box delay auto fill
        [Builder.Object] private readonly CheckButton chkOnlySendPasswordInHtmlPasswordField;
        [Builder.Object] private readonly CheckButton chkSkipCredentialConfirmationWhenUsingBasicAuth;

        public WebBrowserAuthenticationSettingsView(Connection connection) : base(connection)
        {
            //use auto-fill login
            chkAutoFillLogin.Active = connection.Web.AutoFillLogin;
            chkAutofillDelay.Active = connection.Web.EnableAutoFillDelay;
            sbAutoFillDelay.Sensitive = chkAutofillDelay.Active;
            sbAutoFillDelay.Value = connection.Web.AutoFillDelay;
            chkAutoSubmit.Active = connection.Web.AutoSubmit;
            chkOnlySendPasswordInHtmlPasswordField.Active = connection.Web.OnlySendPasswordInPasswordField;
        }

       

        /// <summary>
        /// Shows the delay box for HTML authentication and hides it for basic authentication; other
        /// modes leave its visibility unchanged.
        /// </summary>
        public void OnAuthenticationModeChanged(WebBrowserAuthenticationMode newMode)
        {
            switch (newMode)
            {
                case WebBrowserAuthenticationMode.HTMLAuthentication:
                    boxAutoFillDelay.Visible = true;
                    break;
                case WebBrowserAuthenticationMode.BasicAuthentication:
                    boxAutoFillDelay.Visible = false;
                    break;
            }
        }

        public bool Save()
        {
            return SaveInConnection(Connection);
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.Web.AutoFillLogin = chkAutoFillLogin.Active;
            connectionToSave.Web.EnableAutoFillDelay = chkAutofillDelay.Active;
            // The spin button's value is stored as an integer.
            connectionToSave.Web.AutoFillDelay = sbAutoFillDelay.ValueAsInt;
            connectionToSave.Web.AutoSubmit = chkAutoSubmit.Active;
            connectionToSave.Web.OnlySendPasswordInPasswordField = chkOnlySendPasswordInHtmlPasswordField.Active;
            return true;
        }

        /// <summary>
        /// Handler for the delay check button that keeps the spin button's sensitivity in step with
        /// it.
        /// </summary>
        private void OnAutoFillDelay(object sender, EventArgs args)
        {
            sbAutoFillDelay.Sensitive = chkAutofillDelay.Active;
        }
    }
}
