/*
 * Declares template management. Templates come as local and shared arrays and a sortable binding
 * list, and new entries are made from a template or from per-type default templates. Personal
 * credentials, a private key and a privileged account are special entries that are created,
 * edited, saved, cleared and resolved against a ConnectionEngine. Pickers let the user choose a
 * template.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ITemplateService : IService
    {
        bool IsLocalTemplateSupported { get; }

        Connection[] LocalTemplates { get; }

        Connection[] SharedTemplates { get; }

        SortableBindingList<Connection> Templates { get; }

        /// <summary>
        /// Copies selected settings from source into destination, one flag per group of fields. By
        /// default host, user name, domain, password, description, group, information, tags and
        /// name are copied and alternate host is kept, while VPN, custom image and port are not.
        /// </summary>
        void ApplySpecificSettingsToTemplate(Connection destination, Connection source, bool applyHost = true, bool applyUsername = true, bool applyDomain = true, bool applyPassword = true, bool applyDescription = true, bool applyGroup = true, bool applyVPN = false, bool applyInformation = true, bool applyCustomImage = false, bool keepAlternateHost = true, bool applyTags = true, bool applyName = true, bool applyPort = false);

        /// <summary>
        /// One of six overloads: this one takes type and sub template ids as strings plus a reset
        /// flag. The others take a typed connection-type enum, and only the ConnectionType overload
        /// takes an engine.
        /// </summary>
        Connection CreateDefaultTypeTemplate(string defaultTemplateTypeId, string subTemplateId, bool allowNull, string currentGroup, bool reset = false);

        Connection CreateDefaultTypeTemplate(ConnectionType connectionType, string connectionSubType, bool allowNull, string currentGroup, ConnectionEngine engine);

        Connection CreateDefaultTypeTemplate(GroupConnectionType connectionType, string connectionSubType, bool allowNull, string currentGroup);

        Connection CreateDefaultTypeTemplate(DataEntryConnectionType connectionType, string connectionSubType, bool allowNull, string currentGroup);

        Connection CreateDefaultTypeTemplate(CredentialResolverConnectionType connectionType, string connectionSubType, bool allowNull, string currentGroup);

        Connection CreateDefaultTypeTemplate(DocumentConnectionType connectionType, string connectionSubType, bool allowNull, string currentGroup);

        Connection CreateFromTemplate(string id, bool allowEmpty = true, ConnectionType defaultType = ConnectionType.RDPConfigured, ConnectionEngine engine = null);

        /// <summary>
        /// Each of these three creates one personal special entry; allowNull defaults to false in
        /// all of them.
        /// </summary>
        Connection CreateMyPersonalCredentials(bool allowNull = false);

        Connection CreateMyPersonalPrivateKey(bool allowNull = false);

        Connection CreateMyPrivilegedAccount(bool allowNull = false);

        bool EditDefaultTypeTemplate(string defaultTemplateTypeId, string subTemplateId = null);

        bool EditMyPersonalCredentials(ConnectionEngine engine);

        bool EditMyPersonalPrivateKey(ConnectionEngine engine);

        bool EditMyPrivilegedAccount(ConnectionEngine engine);

        Connection FindTemplate(string id, bool includeTemplateGroupChildren = false);

        Connection FindTemplateByName(string name);

        string GetTemplateName(Connection connection);

        /// <summary>
        /// subTemplateId is optional here and in EditDefaultTypeTemplate, but required by the
        /// string overload of CreateDefaultTypeTemplate.
        /// </summary>
        bool HasDefaultTypeTemplate(string defaultTemplateTypeId, string subTemplateId = null);

        void InitializeTemplateInstance(Connection connection, bool resetId = true);

        /// <summary>
        /// AddTemplate forwards here by default, so implementing this covers both names unless an
        /// implementation also overrides AddTemplate.
        /// </summary>
        void LegacyAddTemplate(Connection connection, bool b);

        /// <summary>
        /// The same addition as LegacyAddTemplate, under the name the editors call.
        /// </summary>
        void AddTemplate(Connection connection, bool b) => LegacyAddTemplate(connection, b);

        void RemoveLocalTemplate(Connection connection);

        void RemoveSharedTemplate(Connection connection);

        void ResetDefaultTypeTemplate(string defaultTemplateTypeId);

        /// <summary>
        /// Both resolvers take an engine and optional CredentialResolveParameters, null by default,
        /// and return a typed resolver.
        /// </summary>
        CredentialMyPersonalCredentialResolver ResolveMyDefaultCredentials(ConnectionEngine engine, CredentialResolveParameters credentialResolveParameters = null);

        CredentialMyPrivilegedAccountResolver ResolveMyPrivilegedAccount(ConnectionEngine engine, CredentialResolveParameters credentialResolveParameters = null);

        void SaveMyPersonalCredentialTypeTemplate(Connection myPersonalCredentials, ConnectionEngine engine);

        void ClearMyPersonalCredentials(ConnectionEngine engine);

        void ClearMyPrivilegedAccount(ConnectionEngine engine);

        Connection SelectAddEntryTemplate(bool isOpenWithParameter = false);

        /// <summary>
        /// Offers only the templates whose Guids are given; like SelectTemplate, it takes a flag
        /// for allowing local templates.
        /// </summary>
        Connection SelectHostConnectorTemplate(System.Guid[] templatesID, bool allowLocalTemplates);

        Connection SelectTemplate(bool keepId = false, Connection[] templates = null, bool allowLocalTemplates = false, bool isOpenWithParameters = false);

        void SetTemplateSourceID(Connection connection, bool resetID);
    }
}
