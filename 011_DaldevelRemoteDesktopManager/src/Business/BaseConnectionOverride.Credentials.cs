namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The override's credentials handed to and from the credential editors through a
    /// CredentialOverrideData.
    /// </summary>
    public partial class BaseConnectionOverride
    {
        public void LoadCredentialInControls(CredentialOverrideData data)
        {
            data.OverrideCredential = this.OverrideCredential;
            data.CredentialConnectionID = this.CredentialConnectionID;
            data.CredentialConnectionGroup = this.CredentialConnectionGroup;
            data.CredentialDynamicDescription = this.CredentialDynamicDescription;
            data.CredentialDynamicValue = this.CredentialDynamicValue;
            data.PersonalCredentialConnectionID = this.PersonalCredentialConnectionID;
            data.PamCredentialId = this.PamCredentialId;
            data.PamCredentialName = this.PamCredentialName;
            data.PamCredentialVaultId = this.PamCredentialVaultId;
            data.Credentials = this.Credentials;
            data.UserName = this.UserName;
            data.Domain = this.Domain;
            data.Password = this.Password;
        }

        public void SaveCredentialFromControls(CredentialOverrideData data)
        {
            this.OverrideCredential = data.OverrideCredential;
            this.CredentialConnectionID = data.CredentialConnectionID;
            this.CredentialConnectionGroup = data.CredentialConnectionGroup;
            this.CredentialDynamicDescription = data.CredentialDynamicDescription;
            this.CredentialDynamicValue = data.CredentialDynamicValue;
            this.PersonalCredentialConnectionID = data.PersonalCredentialConnectionID;
            this.PamCredentialId = data.PamCredentialId;
            this.PamCredentialName = data.PamCredentialName;
            this.PamCredentialVaultId = data.PamCredentialVaultId;
            this.Credentials = data.Credentials;
            this.UserName = data.UserName;
            this.Domain = data.Domain;
            this.Password = data.Password;
        }
    }
}
