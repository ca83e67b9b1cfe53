using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Base of Connection and of the per-kind settings it holds (RDP, SSH, web, data entry, ...).
    /// Each hook below does nothing here (the bool ones answer false: not handled); a kind
    /// overrides those that concern its own fields.
    /// </summary>
    public abstract class BaseConnection
    {
        /// <summary>
        /// The ID of the entry that holds these settings; the entry sets it when it creates or re-identifies them.
        /// </summary>
        [XmlIgnore]
        public Guid Cid { get; set; }

        /// <summary>
        /// A member-by-member copy: lists and other objects the settings hold are shared with the copy.
        /// </summary>
        protected internal BaseConnection MemberwiseCopy() => (BaseConnection)MemberwiseClone();

        /// <summary>
        /// True while every settable property holds its type's default, an empty text counting as unset.
        /// </summary>
        protected bool HasOnlyDefaultValues()
        {
            foreach (var property in GetType().GetProperties())
            {
                if (property.Name == nameof(Cid) || !property.CanWrite || !property.CanRead || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                object value = property.GetValue(this);
                object empty = property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null;
                if (!(Equals(value, empty) || value is string text && text.Length == 0 || value is Array array && array.Length == 0))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Whether a user name can be set on the entry: any value but null can.
        /// </summary>
        protected bool CanSetConnectionUserName(Connection connection, ConnectionType connectionType, string connectionSubType, string userName) => userName != null;

        protected bool CanSetConnectionDomain(Connection connection, ConnectionType connectionType, string connectionSubType, string domain) => domain != null;

        protected bool CanSetPassword(Connection connection, ConnectionType connectionType, string connectionSubType, string password) => password != null;

        protected bool CanSetCredentials(Connection connection, ConnectionType connectionType, string connectionSubType, string userName, string password, string domain) => userName != null || password != null || domain != null;

        /// <summary>
        /// A password that breaks the entry's policy is set only when forced.
        /// </summary>
        protected bool CanSetPasswordViolation(Connection connection, ConnectionType connectionType, string connectionSubType, bool force) => force;

        public virtual void AfterDeserialization() { }
        protected internal virtual void ApplyConnectionOverrideSettings(Connection connection, BaseConnectionOverride connectionOverride, bool useGatewayAsCredentials) { }
        protected internal virtual void ApplyOverride(Connection connection, BaseConnectionOverride connectionOverride, bool overrideCredentials) { }
        protected internal virtual void CleanComplexMemberLists() { }
        public virtual void CleanCredentials() { }
        public virtual void CleanPasswords() { }
        public virtual void CleanSensitiveInformation() { }
        public virtual void Clear() { }
        public virtual void ClearAllCredentials() { }
        public virtual void ClearCredentential() { }
        public virtual void ClearCredententialAndPersonalInformation() { }
        public virtual void ClearCredential() { }
        public virtual void ClearCredentialEntryID() { }
        public virtual void ClearCredentials() { }
        public virtual void ClearDataEntryPassword() { }
        public virtual void ClearEpiloginOldSharedSecret() { }
        protected internal virtual void ClearLazySubConnections() { }
        public virtual void ClearLoginInfo() { }
        public virtual void ClearLoginName() { }
        public virtual void ClearOnlyPasswordCredentials() { }
        public virtual void ClearPassword() { }
        public virtual void ClearPasswordOnPolicy() { }
        public virtual void ClearPasswords() { }
        public virtual void ClearUserCredentials() { }
        public virtual void ClearUserNameOnPolicy() { }
        public virtual void ClearUsername() { }
        protected internal virtual bool ConvertFrom(Connection connection, ConnectionType inputType, string dataSourceName, string password) => false;
        protected internal virtual bool ConvertUserNameFrom(Connection connection, ConnectionType inputType, string dataSourceName, string userName) => false;
        protected internal virtual void CopyOverrideCredentials(Connection pConnection, BaseConnectionOverride pOverride, bool pCopyPassword) { }
        public virtual void DeepCleanSensitiveInformation() { }
        protected internal virtual void Dispose() { }
        public virtual void EraseCredential() { }
        protected internal virtual bool FromConnectionXml(Connection connection, ConnectionType connectionType, string version, string connectionXml) => false;
        protected internal virtual bool GetCustomDomain(Connection serverConnection, ConnectionType connectionType, string serverConnectionGroupForSession, string domain) => false;
        protected internal virtual bool GetCustomDomainPassword(Connection serverConnection, ConnectionType connectionType, string serverConnectionGroupForSession, string password) => false;
        protected internal virtual bool GetCustomDomainUserName(Connection serverConnection, ConnectionType connectionType, string serverConnectionGroupForSession, string userName) => false;
        protected internal virtual bool IsCredentialValid(Connection connection, ConnectionType connectionType, string control, string credential) => false;
        protected internal virtual bool IsUserNameValid(Connection connection, ConnectionType connectionType, string control, string credential) => false;
        protected internal virtual bool SetUserName(Connection connection, ConnectionType connectionType, string cryptoKey, string value) => false;
        protected internal virtual bool HandleCredentialPassword(Connection connection, ConnectionType conType, string baseUrl, string pwd) => false;
        protected internal virtual bool HandleCredentialUsername(Connection connection, ConnectionType conType, string baseUrl, string username) => false;
        public virtual void InitCredentialsConnection() { }
        public virtual void InitCredentialsPasswordConnection() { }
        protected internal virtual bool LegacyConvertForm(Connection connection, ConnectionType connectionType, string formKey, string data) => false;
        protected internal virtual bool LegacyConvertFormPassword(Connection connection, ConnectionType connectionType, string formKey, string data) => false;
        protected internal virtual bool LegacyConvertFormUsername(Connection connection, ConnectionType connectionType, string formKey, string data) => false;
        protected internal virtual bool ManageAfterCredentialEntryReply(Connection connection, ConnectionType connectionType, string username, string domain) => false;
        protected internal virtual bool ManageAfterPasswordEntryReply(Connection connection, ConnectionType connectionType, string username, string password) => false;
        protected internal virtual bool ManageAfterUserNameEntryReply(Connection connection, ConnectionType connectionType, string username, string newUserName) => false;
        protected internal virtual bool OnChangeConnectionSessionCredentialDomain(Connection connection, ConnectionType connectionType, string itemID, string newDomain) => false;
        protected internal virtual bool OnChangeConnectionSessionCredentialPassword(Connection connection, ConnectionType connectionType, string itemID, string oldPassword) => false;
        protected internal virtual bool OnChangeConnectionSessionCredentialUsername(Connection connection, ConnectionType connectionType, string itemID, string newUserName) => false;
        public virtual void OnClearArguments() { }
        public virtual void OnClearPassword() { }
        protected internal virtual bool OnSetDomain(Connection sender, ConnectionType connectionType, string tunnelID, string domain) => false;
        protected internal virtual bool OnSetLoginName(Connection sender, ConnectionType connectionType, string tunnelID, string loginName) => false;
        protected internal virtual bool OnSetPassword(Connection sender, ConnectionType connectionType, string tunnelID, string password) => false;
        protected internal virtual bool OnUpdateArgument(Connection parent, ConnectionType parentType, string name, string value) => false;
        protected internal virtual bool OnUpdatePassword(Connection parent, ConnectionType parentType, string name, string value) => false;
        protected internal virtual bool OnUpdateUserName(Connection parent, ConnectionType parentType, string name, string value) => false;
        protected internal virtual bool OverrideCredentialsInternal(Connection con, ConnectionType conType, string user, string password) => false;
        protected internal virtual void OverrideEntryConnection(Connection overrideConnection, BaseConnectionOverride overrideData, bool parentOverride) { }
        protected internal virtual void OverridePropertyIfExists(Connection connection, BaseConnectionOverride pConnectionOverride, bool withCredentials) { }
        protected internal virtual bool OverrideUsernameInternal(Connection con, ConnectionType conType, string user, string username) => false;
        protected internal virtual void ResetCachedData() { }
        protected internal virtual void ResetConnectionFields() { }
        public virtual void ResetPasswordField() { }
        public virtual void ResetUsernamePasswordField() { }
        protected internal virtual bool SetAdditionalDescription(Connection parent, ConnectionType type, string fieldName, string fieldValue) => false;
        protected internal virtual bool SetAlwaysAskForPassword(Connection connection, ConnectionType connectionType, string parameterName, bool parameterValue) => false;
        protected internal virtual bool SetConnectionDomain(Connection parConnectionBase, ConnectionType parType, string parSubType, string parDomain) => false;
        protected internal virtual bool SetConnectionField(Connection parent, ConnectionType type, string fieldName, string fieldValue) => false;
        protected internal virtual bool SetConnectionFieldDomain(Connection connection, ConnectionType joinedType, string joinedName, string domain) => false;
        protected internal virtual bool SetConnectionFieldPassword(Connection connection, ConnectionType joinedType, string joinedName, string password) => false;
        protected internal virtual bool SetConnectionFieldUsername(Connection connection, ConnectionType joinedType, string joinedName, string username) => false;
        protected internal virtual bool SetConnectionPassword(Connection parConnectionBase, ConnectionType parType, string parSubType, string parPassword) => false;
        protected internal virtual bool SetConnectionUsername(Connection parConnectionBase, ConnectionType parType, string parSubType, string parUsername) => false;
        protected internal virtual bool SetCredential(Connection connection, ConnectionType entryType, string sourcePassword, string newPassword) => false;
        protected internal virtual bool SetCredentialDomain(Connection connection, ConnectionType type, string addonid, string domain) => false;
        protected internal virtual bool SetCredentialPassword(Connection connection, ConnectionType type, string addonid, string password) => false;
        protected internal virtual bool SetCredentialUser(Connection connection, ConnectionType entryType, string sourcePassword, string newUserName) => false;
        protected internal virtual bool SetCredentialUsername(Connection connection, ConnectionType type, string addonid, string username) => false;
        protected internal virtual bool SetDefaultDomainCredentials(Connection pConnection, ConnectionType pConnectionType, string pUserName, string pDefaultDomain) => false;
        protected internal virtual bool SetDefaultPasswordCredentials(Connection pConnection, ConnectionType pConnectionType, string pUserName, string pDefaultPassword) => false;
        protected internal virtual bool SetDefaultUserCredentials(Connection pConnection, ConnectionType pConnectionType, string pUserName, string pDefaultUser) => false;
        protected internal virtual bool SetDomain(Connection connection, ConnectionType connectionType, string parameterName, string parameterValue) => false;
        protected internal virtual bool SetDomainField(Connection record, ConnectionType connectionType, string currentSessionId, string parameter) => false;
        protected internal virtual bool SetDomainFromCredentialConnection(Connection connection, ConnectionType connectionType, string credentialConnectionID, string domain) => false;
        protected internal virtual bool SetDomainFromParent(Connection parent, ConnectionType parentType, string parentConnectionType, string value) => false;
        protected internal virtual bool SetDomainValue(Connection connection, ConnectionType connectionType, string argsString, string domainPtIns) => false;
        protected internal virtual bool SetEmbeddedViewOptionally(Connection parent, ConnectionType type, string fieldName, string fieldValue) => false;
        protected internal virtual bool SetField(Connection baseConnection, ConnectionType type, string fieldName, string value) => false;
        protected internal virtual bool SetFieldPassword(Connection baseConnection, ConnectionType type, string fieldName, string value) => false;
        protected internal virtual bool SetFieldUser(Connection baseConnection, ConnectionType type, string fieldName, string value) => false;
        protected internal virtual bool SetPassword(Connection connection, ConnectionType connectionType, string parameterName, string parameterValue) => false;
        protected internal virtual bool SetPasswordField(Connection record, ConnectionType connectionType, string currentSessionId, string parameter) => false;
        protected internal virtual bool SetPasswordFromCredentialConnection(Connection connection, ConnectionType connectionType, string credentialConnectionID, string password) => false;
        protected internal virtual bool SetPasswordFromParent(Connection parent, ConnectionType parentType, string parentConnectionType, string value) => false;
        protected internal virtual bool SetPasswordValue(Connection connection, ConnectionType connectionType, string argsString, string passwordPtIns) => false;
        protected internal virtual bool SetUserNameFromParent(Connection parent, ConnectionType parentType, string parentConnectionType, string value) => false;
        protected internal virtual bool SetUserNameValue(Connection connection, ConnectionType connectionType, string argsString, string usernamePtIns) => false;
        protected internal virtual bool SetUsername(Connection connection, ConnectionType connectionType, string parameterName, string parameterValue) => false;
        protected internal virtual bool SetUsernameField(Connection record, ConnectionType connectionType, string currentSessionId, string parameter) => false;
        protected internal virtual bool SetUsernameFromCredentialConnection(Connection connection, ConnectionType connectionType, string credentialConnectionID, string username) => false;
        protected internal virtual bool TrySavePassword(Connection currentDsConnection, ConnectionType connectionType, string text, string password) => false;
        protected internal virtual bool TrySaveUsername(Connection currentDsConnection, ConnectionType connectionType, string text, string username) => false;
        protected internal virtual bool TrySetCredentialsDomain(Connection connection, ConnectionType overrideType, string connectionId, string newDomain) => false;
        protected internal virtual bool TrySetCredentialsPassword(Connection connection, ConnectionType overrideType, string connectionId, string newVaultSafePassword) => false;
        protected internal virtual bool TrySetCredentialsPromptCredentials(Connection connection, ConnectionType overrideType, string connectionId, bool newPromptCredentials) => false;
        protected internal virtual bool TrySetCredentialsUserName(Connection connection, ConnectionType overrideType, string connectionId, string newVaultSafePassword) => false;
        protected internal virtual bool TrySetDomain(Connection connection, ConnectionType connectionType, string subConnectionType, string domain) => false;
        protected internal virtual bool TrySetPassword(Connection connection, ConnectionType connectionType, string subConnectionType, string password) => false;
        protected internal virtual bool TrySetUsername(Connection connection, ConnectionType connectionType, string subConnectionType, string username) => false;
        protected internal virtual bool _setDomain(Connection connection, ConnectionType type, string password, string domain) => false;
        protected internal virtual bool _setPassword(Connection connection, ConnectionType type, string password, string newPassword) => false;
        protected internal virtual bool _setUserName(Connection connection, ConnectionType type, string imageId, string userName) => false;
    }
}
