namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The override editors' pages: each credential page edits a CredentialOverrideData, which these
    /// fill from the override's entry, tool or VPN credentials and write back; the custom fields page
    /// edits a copy of the override.
    /// </summary>
    public partial class BaseConnectionOverride
    {
        public void LoadCredentialInControls(CredentialOverrideData data)
        {
            data.OverrideCredential = this.OverrideCredential;
            data.CredentialConnectionID = this.CredentialConnectionID ?? string.Empty;
            data.CredentialConnectionGroup = this.CredentialConnectionGroup ?? string.Empty;
            data.CredentialDynamicDescription = this.CredentialDynamicDescription ?? string.Empty;
            data.CredentialDynamicValue = this.CredentialDynamicValue ?? string.Empty;
            data.PersonalCredentialConnectionID = this.PersonalCredentialConnectionID ?? string.Empty;
            data.PamCredentialId = this.PamCredentialId ?? string.Empty;
            data.PamCredentialName = this.PamCredentialName ?? string.Empty;
            data.PamCredentialVaultId = this.PamCredentialVaultId ?? string.Empty;
            data.Credentials = this.Credentials;
            data.UserName = this.UserName ?? string.Empty;
            data.Domain = this.Domain ?? string.Empty;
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

        public void LoadToolsCredentialInControls(CredentialOverrideData data)
        {
            data.OverrideCredential = this.OverrideToolCredential;
            data.CredentialConnectionID = this.ToolCredentialConnectionID ?? string.Empty;
            data.CredentialConnectionGroup = this.ToolCredentialConnectionGroup ?? string.Empty;
            data.CredentialDynamicDescription = this.ToolCredentialDynamicDescription ?? string.Empty;
            data.CredentialDynamicValue = this.ToolCredentialDynamicValue ?? string.Empty;
            data.PersonalCredentialConnectionID = this.ToolPersonalConnectionID ?? string.Empty;
            data.UserName = this.ToolUserName ?? string.Empty;
            data.Domain = this.ToolDomain ?? string.Empty;
            data.Password = this.ToolPassword;
        }

        public void SaveToolsCredentialFromControls(CredentialOverrideData data)
        {
            this.OverrideToolCredential = data.OverrideCredential;
            this.ToolCredentialConnectionID = data.CredentialConnectionID;
            this.ToolCredentialConnectionGroup = data.CredentialConnectionGroup;
            this.ToolCredentialDynamicDescription = data.CredentialDynamicDescription;
            this.ToolCredentialDynamicValue = data.CredentialDynamicValue;
            this.ToolPersonalConnectionID = data.PersonalCredentialConnectionID;
            this.ToolUserName = data.UserName;
            this.ToolDomain = data.Domain;
            this.ToolPassword = data.Password;
        }

        public void LoadVPNCredentialInControls(CredentialOverrideData data)
        {
            data.OverrideCredential = this.OverrideVPNCredential;
            data.CredentialConnectionID = this.VPNCredentialConnectionID ?? string.Empty;
            data.CredentialConnectionGroup = this.VPNCredentialConnectionGroup ?? string.Empty;
            data.CredentialDynamicDescription = this.VPNCredentialDynamicDescription ?? string.Empty;
            data.CredentialDynamicValue = this.VPNCredentialDynamicValue ?? string.Empty;
            data.PersonalCredentialConnectionID = this.VPNPersonalConnectionID ?? string.Empty;
            data.UserName = this.VPNUserName ?? string.Empty;
            data.Domain = this.VPNDomain ?? string.Empty;
            data.Password = this.VPNPassword;
        }

        public void SaveVPNCredentialFromControls(CredentialOverrideData data)
        {
            this.OverrideVPNCredential = data.OverrideCredential;
            this.VPNCredentialConnectionID = data.CredentialConnectionID;
            this.VPNCredentialConnectionGroup = data.CredentialConnectionGroup;
            this.VPNCredentialDynamicDescription = data.CredentialDynamicDescription;
            this.VPNCredentialDynamicValue = data.CredentialDynamicValue;
            this.VPNPersonalConnectionID = data.PersonalCredentialConnectionID;
            this.VPNUserName = data.UserName;
            this.VPNDomain = data.Domain;
            this.VPNPassword = data.Password;
        }

        public void LoadCustomFieldsInControls(BaseConnectionOverride target)
        {
            target.OverrideCustomFields = this.OverrideCustomFields;
            target.CustomField1Value = this.CustomField1Value;
            target.CustomField2Value = this.CustomField2Value;
            target.CustomField3Value = this.CustomField3Value;
            target.CustomField4Value = this.CustomField4Value;
            target.CustomField5Value = this.CustomField5Value;
            target.CustomField1Hidden = this.CustomField1Hidden;
            target.CustomField2Hidden = this.CustomField2Hidden;
            target.CustomField3Hidden = this.CustomField3Hidden;
            target.CustomField4Hidden = this.CustomField4Hidden;
            target.CustomField5Hidden = this.CustomField5Hidden;
        }
    }
}
