using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

// ReSharper disable once CheckNamespace
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The template service Kernel hands out (TemplateManager's service). Local templates are the options' template
    /// list (Option.Templates); shared templates are the data source engine's, saved and deleted through the engine.
    /// A type's default template and the user's own entries (My Personal Credentials, My Privileged Account, My
    /// Personal Private Key) are template files (.rdt, the tree's template extension): the defaults in the default
    /// template folder the data source or options name (the application's Templates folder when none is named), the
    /// user's own in the user's local folder of the data source.
    /// </summary>
    public class TemplateService : ITemplateService
    {
        private const string MyPersonalPrivateKeyID = "MyPersonalPrivateKey";

        public string ServiceName => "TemplateService";

        /// <summary>
        /// Local templates unless the data source's settings turn them off (a data source without settings, such as
        /// the local SQLite one, has none to turn them off).
        /// </summary>
        public bool IsLocalTemplateSupported
        {
            get
            {
                var dataSource = ConnectionManager.DataSource;
                return dataSource == null || !dataSource.IsDataSourceSettingsSupported || !dataSource.IsDataSourceSettingsLoaded || dataSource.Context.DataSourceSettings.AllowLocalTemplates;
            }
        }

        public Connection[] LocalTemplates => OptionManager.Options.Templates?.ToArray() ?? Array.Empty<Connection>();

        public Connection[] SharedTemplates
            => ConnectionManager.DataSource?.IsSharedTemplateSupported == true ? EngineCurrencyManager.DataSourceEngine?.Templates ?? Array.Empty<Connection>() : Array.Empty<Connection>();

        public SortableBindingList<Connection> Templates
            => new SortableBindingList<Connection>((IsLocalTemplateSupported ? LocalTemplates : Array.Empty<Connection>()).Concat(SharedTemplates));

        /// <summary>
        /// Copies the chosen parts of source onto destination, through the kinds' own host and credential members.
        /// </summary>
        public void ApplySpecificSettingsToTemplate(Connection destination, Connection source, bool applyHost = true, bool applyUsername = true, bool applyDomain = true, bool applyPassword = true, bool applyDescription = true, bool applyGroup = true, bool applyVPN = false, bool applyInformation = true, bool applyCustomImage = false, bool keepAlternateHost = true, bool applyTags = true, bool applyName = true, bool applyPort = false)
        {
            if (destination == null || source == null)
            {
                return;
            }

            var types = Kernel.ConnectionTypeService;
            if (applyHost)
            {
                types.SetHost(destination, types.GetHost(source));
            }

            if (applyPort)
            {
                types.SetHostPort(destination, types.GetHostPort(source));
            }

            if (applyUsername)
            {
                types.SetHostUserName(destination, types.GetHostUserName(source, false));
            }

            if (applyDomain)
            {
                types.SetHostDomain(destination, types.GetHostDomain(source, false));
            }

            if (applyPassword)
            {
                types.SetHostPassword(destination, types.GetHostPassword(source, CredentialResolveMode.NotResolve));
            }

            if (applyName)
            {
                destination.Name = source.Name;
            }

            if (applyDescription)
            {
                destination.Description = source.Description;
            }

            if (applyGroup)
            {
                destination.Group = source.Group;
            }

            if (applyVPN)
            {
                destination.VPN = source.VPN;
            }

            var keywords = destination.MetaInformation.Keywords;
            if (applyInformation)
            {
                destination.MetaInformation = source.MetaInformation;
            }

            destination.MetaInformation.Keywords = applyTags ? source.MetaInformation.Keywords : keywords;

            if (applyCustomImage)
            {
                destination.CustomImageID = source.CustomImageID;
            }

            if (!keepAlternateHost)
            {
                destination.AlternateHosts = source.AlternateHosts;
                destination.AlternateHostMode = source.AlternateHostMode;
            }
        }

        /// <summary>
        /// The default template stored under the descriptor's type ID; reset builds a fresh entry of that type instead.
        /// </summary>
        public Connection CreateDefaultTypeTemplate(string defaultTemplateTypeId, string subTemplateId, bool allowNull, string currentGroup, bool reset = false)
        {
            var type = AllDescriptors().FirstOrDefault(d => d.TypeID == defaultTemplateTypeId) is BaseConnectionTypeDescriptor descriptor ? descriptor.GetConnectionType() : null;
            return FromDefault(reset ? null : defaultTemplateTypeId + subTemplateId, allowNull && !reset, currentGroup, () => NewOfType(type, subTemplateId, currentGroup, null));
        }

        public Connection CreateDefaultTypeTemplate(ConnectionType connectionType, string connectionSubType, bool allowNull, string currentGroup, ConnectionEngine engine)
            => FromDefault(ConnectionTypeManager.GetTypeID(connectionType, connectionSubType), allowNull, currentGroup, () => NewOfType(connectionType, connectionSubType, currentGroup, engine));

        public Connection CreateDefaultTypeTemplate(GroupConnectionType connectionType, string connectionSubType, bool allowNull, string currentGroup)
            => FromDefault(GroupConnectionTypeManager.GetTypeID(connectionType, connectionSubType), allowNull, currentGroup, () => NewOfType(connectionType, connectionSubType, currentGroup, null));

        public Connection CreateDefaultTypeTemplate(DataEntryConnectionType connectionType, string connectionSubType, bool allowNull, string currentGroup)
            => FromDefault(DataEntryConnectionTypeManager.GetTypeID(connectionType, connectionSubType), allowNull, currentGroup, () => NewOfType(connectionType, connectionSubType, currentGroup, null));

        public Connection CreateDefaultTypeTemplate(CredentialResolverConnectionType connectionType, string connectionSubType, bool allowNull, string currentGroup)
            => FromDefault(CredentialTypeManager.GetTypeID(connectionType, connectionSubType), allowNull, currentGroup, () => NewOfType(connectionType, connectionSubType, currentGroup, null));

        public Connection CreateDefaultTypeTemplate(DocumentConnectionType connectionType, string connectionSubType, bool allowNull, string currentGroup)
            => FromDefault(DocumentTypeManager.GetTypeID(connectionType, connectionSubType), allowNull, currentGroup, () => NewOfType(connectionType, connectionSubType, currentGroup, null));

        /// <summary>
        /// A new entry made from the template of that ID; without one, an empty entry of the default type, or null.
        /// </summary>
        public Connection CreateFromTemplate(string id, bool allowEmpty = true, ConnectionType defaultType = ConnectionType.RDPConfigured, ConnectionEngine engine = null)
        {
            var template = FindTemplate(id, true);
            if (template == null)
            {
                return allowEmpty ? ConnectionManager.CreateConnectionInstance(defaultType, true, engine: engine) : null;
            }

            var connection = template.Clone(false, true);
            InitializeTemplateInstance(connection);

            // An entry of the engine it is made in, as one made without a template (CreateConnectionInstance).
            engine ??= EngineCurrencyManager.CurrentUIEngine;
            connection.RepositoryID = engine.RepositoryID;
            connection.IsPrivate = engine.IsPrivate;
            return connection;
        }

        public Connection CreateMyPersonalCredentials(bool allowNull = false)
            => MyEntry(ConnectionGuid.CredMyPersonalCredential, allowNull, CredentialResolverConnectionType.Default, UIResources.gbMyPersonalCredentials);

        public Connection CreateMyPersonalPrivateKey(bool allowNull = false)
            => MyEntry(MyPersonalPrivateKeyID, allowNull, CredentialResolverConnectionType.PrivateKey, string.Empty);

        public Connection CreateMyPrivilegedAccount(bool allowNull = false)
            => MyEntry(ConnectionGuid.CredMyPrivilegedAccount, allowNull, CredentialResolverConnectionType.Default, UIResources.gbMyPrivilegedAccount);

        /// <summary>
        /// Forgets the user's saved personal credentials (the next read makes a blank entry again).
        /// </summary>
        public void ClearMyPersonalCredentials(ConnectionEngine engine)
            => DeleteTemplateFile(MyEntryFileName(ConnectionGuid.CredMyPersonalCredential, engine));

        public void ClearMyPrivilegedAccount(ConnectionEngine engine)
            => DeleteTemplateFile(MyEntryFileName(ConnectionGuid.CredMyPrivilegedAccount, engine));

        /// <summary>
        /// Opens the type's default template (or a new one) in the entry editor and stores it on OK.
        /// </summary>
        public bool EditDefaultTypeTemplate(string defaultTemplateTypeId, string subTemplateId = null)
        {
            var template = CreateDefaultTypeTemplate(defaultTemplateTypeId, subTemplateId, false, string.Empty);
            if (template == null)
            {
                return false;
            }

            var result = Kernel.ActionService.ShowConnectionEditor(template, true, true, ConnectionEditMode.AddNew);
            if (result != DialogResult.OK)
            {
                return false;
            }

            SaveTemplateFile(DefaultTemplateFileName(defaultTemplateTypeId + subTemplateId), template);
            return true;
        }

        /// <summary>
        /// Opens the user's own entry (or a new one) in the entry editor, in the mode that entry needs, and stores it
        /// in the user's local folder of the engine's data source on OK.
        /// </summary>
        public bool EditMyPersonalCredentials(ConnectionEngine engine)
            => EditMyEntry(CreateMyPersonalCredentials(), ConnectionGuid.CredMyPersonalCredential, engine, new ConnectionEditorParameters { IsMyDefaultCredentialsMode = true });

        public bool EditMyPersonalPrivateKey(ConnectionEngine engine)
            => EditMyEntry(CreateMyPersonalPrivateKey(), MyPersonalPrivateKeyID, engine, new ConnectionEditorParameters { IsMyDefaultPrivateKeyMode = true });

        public bool EditMyPrivilegedAccount(ConnectionEngine engine)
            => EditMyEntry(CreateMyPrivilegedAccount(), ConnectionGuid.CredMyPrivilegedAccount, engine, new ConnectionEditorParameters { IsMyPrivilegedCredentialsMode = true });

        public Connection FindTemplate(string id, bool includeTemplateGroupChildren = false)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            var templates = Templates;
            return templates.FirstOrDefault(t => string.Equals(t.IDString, id, StringComparison.OrdinalIgnoreCase))
                ?? (includeTemplateGroupChildren
                    ? templates.SelectMany(t => t.TemplateGroup ?? Array.Empty<Connection>()).FirstOrDefault(c => string.Equals(c.IDString, id, StringComparison.OrdinalIgnoreCase))
                    : null);
        }

        public Connection FindTemplateByName(string name)
            => Templates.FirstOrDefault(t => string.Equals(GetTemplateName(t), name, StringComparison.OrdinalIgnoreCase));

        public string GetTemplateName(Connection connection)
            => connection == null ? string.Empty : string.IsNullOrEmpty(connection.TemplateName) ? connection.Name : connection.TemplateName;

        public bool HasDefaultTypeTemplate(string defaultTemplateTypeId, string subTemplateId = null)
            => File.Exists(DefaultTemplateFileName(defaultTemplateTypeId + subTemplateId));

        /// <summary>
        /// Turns a copy of a template into an ordinary entry that remembers the template it came from.
        /// </summary>
        public void InitializeTemplateInstance(Connection connection, bool resetId = true)
        {
            if (connection == null)
            {
                return;
            }

            if (connection.IsTemplate)
            {
                SetTemplateSourceID(connection, resetId);
            }
            else if (resetId)
            {
                connection.ID = Guid.NewGuid();
            }

            connection.SharedTemplate = false;
            connection.LocalTemplate = false;
        }

        /// <summary>
        /// Adds the template to its list (the options' for a local template, the engine's for a shared one), replacing
        /// the one of the same ID; save writes it where it lives (the options, or the data source).
        /// </summary>
        public void LegacyAddTemplate(Connection connection, bool b)
        {
            if (connection == null)
            {
                return;
            }

            if (connection.LocalTemplate)
            {
                var templates = OptionManager.Options.Templates;
                foreach (var existing in templates.Where(t => t.ID == connection.ID).ToArray())
                {
                    templates.Remove(existing);
                }

                templates.Add(connection);
                if (b)
                {
                    OptionManager.SaveOptions();
                }

                return;
            }

            var engine = EngineCurrencyManager.DataSourceEngine;
            if (b)
            {
                engine?.SaveTemplate(connection);
            }

            // The template cache the engine's Templates read is its global vault's; a data source without a global
            // vault keeps a saved template there too (SaveTemplate clears the cache only where one is supported).
            if (!b || engine?.DataSource.IsGlobalVaultSupported == false)
            {
                engine?.DataSource.GlobalVaultDataSource.Engine.LegacyAddTemplate(connection);
            }
        }

        public void RemoveLocalTemplate(Connection connection)
        {
            var templates = OptionManager.Options.Templates;
            foreach (var existing in templates.Where(t => t.ID == connection?.ID).ToArray())
            {
                templates.Remove(existing);
            }

            OptionManager.SaveOptions();
        }

        public void RemoveSharedTemplate(Connection connection)
        {
            if (connection != null)
            {
                EngineCurrencyManager.DataSourceEngine?.DeleteTemplate(connection);
            }
        }

        public void ResetDefaultTypeTemplate(string defaultTemplateTypeId)
        {
            var fileName = DefaultTemplateFileName(defaultTemplateTypeId);
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }

        public CredentialMyPersonalCredentialResolver ResolveMyDefaultCredentials(ConnectionEngine engine, CredentialResolveParameters credentialResolveParameters = null)
        {
            var personal = CreateMyPersonalCredentials(true);
            if (personal == null)
            {
                return null;
            }

            var resolver = new CredentialMyPersonalCredentialResolver(personal.Credentials);
            return resolver.Execute(personal, personal, CredentialRepositoryDestination.Session, engine, credentialResolveParameters) ? resolver : null;
        }

        public CredentialMyPrivilegedAccountResolver ResolveMyPrivilegedAccount(ConnectionEngine engine, CredentialResolveParameters credentialResolveParameters = null)
        {
            var account = CreateMyPrivilegedAccount(true);
            if (account == null)
            {
                return null;
            }

            var resolver = new CredentialMyPrivilegedAccountResolver(account.Credentials);
            return resolver.Execute(account, account, CredentialRepositoryDestination.Session, engine, credentialResolveParameters) ? resolver : null;
        }

        public void SaveMyPersonalCredentialTypeTemplate(Connection myPersonalCredentials, ConnectionEngine engine)
            => SaveTemplateFile(MyEntryFileName(ConnectionGuid.CredMyPersonalCredential, engine), myPersonalCredentials);

        /// <summary>
        /// The template the user picks for a new entry (a blank entry offered too), made into a new entry.
        /// </summary>
        public Connection SelectAddEntryTemplate(bool isOpenWithParameter = false)
            => SelectTemplate(false, null, IsLocalTemplateSupported, isOpenWithParameter);

        /// <summary>
        /// The host's own template when it names one, else the one the user picks among the host's templates.
        /// </summary>
        public Connection SelectHostConnectorTemplate(Guid[] templatesID, bool allowLocalTemplates)
        {
            var templates = (templatesID ?? Array.Empty<Guid>())
                .Select(id => FindTemplate(id.ToString()))
                .Where(t => t != null && (allowLocalTemplates || !t.LocalTemplate))
                .ToArray();
            return templates.Length == 1 ? templates[0] : templates.Length == 0 ? null : SelectTemplate(true, templates, allowLocalTemplates);
        }

        /// <summary>
        /// The user's pick among the templates (all of them when none are given) as a new entry, or the template
        /// itself when keepId is set; null when cancelled.
        /// </summary>
        public Connection SelectTemplate(bool keepId = false, Connection[] templates = null, bool allowLocalTemplates = false, bool isOpenWithParameters = false)
        {
            templates ??= Templates.Where(t => allowLocalTemplates || !t.LocalTemplate).ToArray();
            var result = Kernel.UIService.ShowSelectTemplate(templates, !keepId, false, isOpenWithParameters);
            if (result == null || result.Result != DialogResult.OK)
            {
                return null;
            }

            var template = templates.FirstOrDefault(t => string.Equals(t.IDString, result.TemplateId, StringComparison.OrdinalIgnoreCase));
            if (template == null)
            {
                return keepId ? null : ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured, true);
            }

            if (keepId)
            {
                return template;
            }

            var connection = template.Clone(false, true);
            InitializeTemplateInstance(connection);
            return connection;
        }

        /// <summary>
        /// The entry remembers the template it is made from; resetID gives it an ID of its own.
        /// </summary>
        public void SetTemplateSourceID(Connection connection, bool resetID)
        {
            if (connection == null)
            {
                return;
            }

            connection.TemplateSourceID = connection.IDString;
            if (resetID)
            {
                connection.ID = Guid.NewGuid();
            }
        }

        private static IConnectionTypeDescriptor[] AllDescriptors()
            => ConnectionTypeManager.Descriptors.Cast<IConnectionTypeDescriptor>()
                .Concat(GroupConnectionTypeManager.Descriptors)
                .Concat(DataEntryConnectionTypeManager.Descriptors)
                .Concat(CredentialTypeManager.Descriptors)
                .Concat(DocumentTypeManager.Descriptors)
                .ToArray();

        /// <summary>
        /// A new entry of the kind the type value names (ConnectionManager's plain instance, without default
        /// settings, which would come back here), in the group; null for an unknown type.
        /// </summary>
        private static Connection NewOfType(object type, string subType, string currentGroup, ConnectionEngine engine)
        {
            Connection connection;
            switch (type)
            {
                case ConnectionType t:
                    connection = ConnectionManager.CreateConnectionInstance(t, false, engine: engine);
                    connection.ConnectionSubType = subType;
                    break;
                case GroupConnectionType t:
                    connection = ConnectionManager.CreateGroupConnection(currentGroup);
                    connection.GroupDetails.GroupType = t;
                    break;
                case DataEntryConnectionType t:
                    connection = DataEntryConnectionTypeManager.CreateConnection(t);
                    break;
                case CredentialResolverConnectionType t:
                    connection = ConnectionManager.CreateConnectionInstance(ConnectionType.Credential, false);
                    connection.Credentials.CredentialType = t;
                    break;
                case DocumentConnectionType t:
                    connection = ConnectionManager.CreateConnectionInstance(ConnectionType.Document, false);
                    connection.Document.DocumentType = t;
                    connection.Document.ConnectionSubType = subType ?? string.Empty;
                    break;
                default:
                    return null;
            }

            if (!string.IsNullOrEmpty(currentGroup))
            {
                connection.Group = currentGroup;
            }

            return connection;
        }

        /// <summary>
        /// The stored default of the type ID as a new entry in the group (none read for a null ID); without one, null
        /// when allowed, else a new entry.
        /// </summary>
        private static Connection FromDefault(string typeID, bool allowNull, string currentGroup, Func<Connection> create)
        {
            var connection = typeID == null ? null : LoadTemplateFile(DefaultTemplateFileName(typeID));
            if (connection != null)
            {
                return Instance(connection, currentGroup);
            }

            return allowNull ? null : create();
        }

        private static Connection Instance(Connection template, string currentGroup)
        {
            template.ID = Guid.NewGuid();
            if (!string.IsNullOrEmpty(currentGroup))
            {
                template.Group = currentGroup;
            }

            return template;
        }

        private static bool EditMyEntry(Connection entry, string id, ConnectionEngine engine, ConnectionEditorParameters parameters)
        {
            parameters.Connection = entry;
            parameters.ConnectionEditMode = ConnectionEditMode.Normal;
            if (!Kernel.UIService.ShowConnectionEditor(parameters).Edited)
            {
                return false;
            }

            SaveTemplateFile(MyEntryFileName(id, engine), entry);
            return true;
        }

        private static Connection MyEntry(string id, bool allowNull, CredentialResolverConnectionType credentialType, string name)
        {
            var connection = LoadTemplateFile(MyEntryFileName(id, EngineCurrencyManager.DataSourceEngine));
            if (connection != null || allowNull)
            {
                return connection;
            }

            connection = ConnectionManager.CreateConnectionInstance(ConnectionType.Credential, false);
            connection.Credentials.CredentialType = credentialType;
            connection.Name = name;
            return connection;
        }

        /// <summary>
        /// The default template folder the data source's settings name, else the options', else the application's.
        /// </summary>
        private static string DefaultTemplateFileName(string typeID)
        {
            var dataSource = ConnectionManager.DataSource;
            var folder = dataSource?.IsDataSourceSettingsLoaded == true ? dataSource.Context.DataSourceSettings.DefaultTemplatePath : null;
            if (string.IsNullOrEmpty(folder))
            {
                folder = (OptionManager.Options as Business.Options.Option)?.DefaultTemplatePath;
            }

            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(FileManager.ApplicationDirectory, "Templates");
            }

            return Path.Combine(VariableManager.ExpandVariables(folder), FileManager.ReplaceInvalidChars(typeID ?? string.Empty) + ExtensionConsts.RDT_EXTENSION);
        }

        private static string MyEntryFileName(string id, ConnectionEngine engine)
            => Path.Combine(FileManager.GetLocalAppDataDataSourceDirectory(engine?.DataSource), id + ExtensionConsts.RDT_EXTENSION);

        private static void DeleteTemplateFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }

        private static Connection LoadTemplateFile(string fileName)
            => File.Exists(fileName) ? SerializationManager.LoadObjectFromFile(fileName, typeof(Connection)) as Connection : null;

        private static void SaveTemplateFile(string fileName, Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            SerializationManager.SaveObjectToFile(fileName, connection);
        }
    }
}
