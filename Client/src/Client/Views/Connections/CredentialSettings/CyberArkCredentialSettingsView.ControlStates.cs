using Daldevel.RemoteDesktopManager;

namespace Client.Views.Connections.CredentialSettings
{
    public partial class CyberArkCredentialSettingsView
    {
        /// <summary>
        /// The login rows follow the credential mode (the linked AAM entry, else the user name and password unless the
        /// account settings are used; SQL mode always logs in by user name and password), the one-time-code rows the
        /// append check and their source, the custom domain field its domain field, the account and ticketing rows their checks.
        /// </summary>
        private void SetControlState()
        {
            var sql = this.AuthenticationMode == CyberArkAuthenticationMode.Sql;
            var aam = !sql && this.cbAuthenticationCredentialMode.GetActiveIter(out var iter)
                && (CyberArkAuthenticationCredentialMode)this.storeAuthenticationCredentialMode.GetValue(iter, COMBOBOX_COLUMN_VALUE) == CyberArkAuthenticationCredentialMode.AAMConnection;

            this.cbAuthenticationCredentialMode.Sensitive = !sql;
            this.cbAuthenticationCredentials.Sensitive = aam;
            this.chkUseMyAccount.Sensitive = !aam;
            this.txtUsername.Sensitive = this.txtPassword.Sensitive = !aam && !this.chkUseMyAccount.Active;
            this.chkAppendRSACodeToPassword.Sensitive = !aam;
            this.cbRSASecurIDSource.Sensitive = !aam && this.chkAppendRSACodeToPassword.Active;
            this.cbRSASecurIDCredential.Sensitive = this.cbRSASecurIDSource.Sensitive && this.RsaSecurIDCredentialSource == CyberArkRSASecurIDCredentialSource.Database;
            this.txtRSASecurIDUserVaultSearch.Sensitive = this.cbRSASecurIDSource.Sensitive && this.RsaSecurIDCredentialSource != CyberArkRSASecurIDCredentialSource.Database;
            this.txtCustomDomainField.Sensitive = this.cbDomainField.GetActiveIter(out var fieldIter)
                && (CyberArkDomainField)this.storeDomainField.GetValue(fieldIter, COMBOBOX_COLUMN_VALUE) == CyberArkDomainField.Custom;
            this.butBrowseAccounts.Sensitive = this.txtAccount.Sensitive = !this.chkAlwaysPromptWithList.Active;
            this.txtTicketingSystem.Sensitive = this.chkAskForTicketNumber.Active;
        }
    }
}
