/*
 * Lets the user view or edit a CredentialInfo's user name, domain and password in a modal dialog.
 * The constructor copies the three values from the passed object into the entries. OnOk writes
 * them back into that same object and hides the dialog, so the caller reads the result from its
 * own instance. The password entry is wired to the hide-password button and a strength display.
 */
using System;

using Gtk;

using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Interop;
using Daldevel.RemoteDesktopManager.Data;

namespace Client.Windows
{
    public class ContactCredentialsWindow : BaseModalDialog
    {
        #region Widgets

#pragma warning disable CS0169,CS0649

        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtDomain;
        private readonly PasswordEntry txtPassword;

#pragma warning restore CS0169,CS0649

        #endregion

        #region Local Fields
     
        private readonly CredentialInfo credentialInfo;

        #endregion

        #region Constructors

        public ContactCredentialsWindow(CredentialInfo credentialInfo, bool isViewMode) : this(credentialInfo, isViewMode, CreateFromBuilder())
        {
        }

        private ContactCredentialsWindow(CredentialInfo credentialInfo, bool isViewMode, Builder builder) : base(
            builder.GetRawOwnedObject("ContactCredentialsWindow"))
        {
            builder.Autoconnect(this);
            builder.Translate(this);

            new PasswordVisibilityButton(builder.GetRawOwnedObject("butHidePassword"));
            // txtPassword is built by hand from the builder's widget and tied to the hide-password
            // button, which is why it has no Builder.Object attribute.
            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butHidePassword") as Button);
            new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordStrength"), this.txtPassword);

            this.credentialInfo = credentialInfo;
            this.txtUsername.Text = this.credentialInfo.UserName;
            this.txtDomain.Text = this.credentialInfo.Domain;

            // The password goes through PasswordEntry.Password rather than a raw Entry.Text, so
            // the visibility and strength helpers created above work on the same value.
            this.txtPassword.Password = this.credentialInfo.Password;
            // In view mode the entries only lose keyboard focus; their text stays visible and is
            // still written back if OnOk runs.
            this.txtUsername.CanFocus = !isViewMode;
            this.txtDomain.CanFocus = !isViewMode;
            this.txtPassword.CanFocus = !isViewMode;
        }

        #endregion

        #region Methods

        public void OnOk(object sender, EventArgs args)
        {
            // This is the only place the passed CredentialInfo is changed, so closing the dialog
            // any other way leaves it as it was.
            this.credentialInfo.UserName = this.txtUsername.Text;
            this.credentialInfo.Domain = this.txtDomain.Text;
            this.credentialInfo.Password = this.txtPassword.Password;

            this.Hide();
        }

        #endregion
    }
}
