/*
 * Base for every credential-source kind, such as a password manager or repository, that
 * connections can draw credentials from. It holds the kind's enum value, category, labels and copy
 * flags. It gives default behaviour that subclasses override as needed: no dynamic-value browsing,
 * no in-memory credentials, a plain CredentialResolver, and a CSV row of host, port, user name,
 * domain and password. Engine and SaveLocation together decide where GetUserSettings reads the
 * user's account settings, which subclass browse flows rely on. Type matching compares the enum
 * value and a case-insensitive sub-type.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public abstract class CredentialResolverConnectionTypeDescriptor : BaseConnectionTypeDescriptor, IConnectionTypeDescriptor<CredentialResolverConnectionType>
    {
        /// <summary>
        /// Shared CSV header for all kinds that don't override GetCsvColumns; its order must match
        /// the array GetCsvValues builds.
        /// </summary>
        private static readonly string[] columnNames = { "Host", "Port", "CredentialUserName", "CredentialDomain", "CredentialPassword" };
        private ConnectionEngine engine;

        protected CredentialResolverConnectionTypeDescriptor(string name, CredentialResolverConnectionType connectionType, string svgName)
            : base(name, connectionType, svgName)
        {
            // Every credential kind is excluded from the free edition, and all three copy actions
            // start enabled; subclasses can turn them off through the protected setters.
            this.IsExcludedFromFree = true;

            this.SupportCopyCredentials = true;
            this.SupportCopyDomain = true;
            this.SupportCopyUsername = true;
        }

        public virtual bool AllowLegacyPersonalCredentials => true;

        public virtual CredentialCategory Category => CredentialCategory.Other;

        /// <summary>
        /// The category the kind is listed under among all kinds, as ConnectionTypeDescriptor has it.
        /// </summary>
        public ConnectionUniversalCategory UniversalCategory { get; protected set; }

        public CredentialResolverConnectionType ConnectionType
        {
            get => (CredentialResolverConnectionType)TypeValue;
            protected set => TypeValue = value;
        }

        public ConnectionEngine Engine
        {
            // When no engine has been assigned, this falls back to the current UI engine, so
            // subclasses can use Engine.Context without setting it first.
            get => engine ?? EngineCurrencyManager.CurrentUIEngine;
            set => engine = value;
        }

        public override ImagePaletteType ImagePaletteType => ImagePaletteType.Large;

        public override string NameID => NameIDManager.GetNameID(ConnectionType, SubType);

        public virtual string PasswordLabel => UIResources.lblPassword;

        public virtual MyAccountSettingsSaveLocation SaveLocation => MyAccountSettingsSaveLocation.PreferenceFile;

        public bool SupportCopyCredentials { get; protected set; }

        public bool SupportCopyDomain { get; protected set; }

        public bool SupportCopyUsername { get; protected set; }

        public override string TypeID => CredentialTypeManager.GetTypeID(ConnectionType, SubType);

        public virtual string UserNameLabel => UIResources.lblUserName;

        public static CredentialResolverConnectionType ToCredentialResolverConnectionType(object connectionTypeValue)
        {
            // A null type value maps to Local. Any other value must be a boxed
            // CredentialResolverConnectionType or its underlying type, or the cast throws.
            if (connectionTypeValue == null)
            {
                return CredentialResolverConnectionType.Local;
            }
            return (CredentialResolverConnectionType)connectionTypeValue;
        }

        public virtual CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credentials, string credentialDynamicValue, string credentialDynamicDescription)
        {
            // Default browse always fails, which matches SupportCredentialDynamicValue returning
            // false; a subclass that enables dynamic values overrides both.
            return new CredentialDynamicParameterBrowseResult(false);
        }

        public virtual BaseInMemoryCredentials CreateInMemoryCredentials(CredentialResolver resolver, Connection connection)
        {
            return null;
        }

        public virtual CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialResolver(credentialsConnection);
        }

        public virtual OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            return Array.Empty<OverviewRow>();
        }

        public override object GetConnectionType()
        {
            return ConnectionType;
        }

        public virtual string[] GetCsvColumns(Connection connection)
        {
            return columnNames;
        }

        public virtual string[] GetCsvValues(Connection connection, bool allowPassword, int rowIndex)
        {
            // Credential entries have no host or port, so those columns are always empty. For
            // example, user "admin" in domain "CORP" with allowPassword false gives "", "",
            // "admin", "CORP", "".
            var host = string.Empty;
            var port = string.Empty;
            var username = connection.Credentials.UserName;
            var domain = connection.Credentials.Domain;
            var password = string.Empty;

            if (allowPassword)
            {
                password = connection.Credentials.Password;
            }

            return new string[] { host, port, username, domain, password };
        }

        public DataSourceUserSettings GetUserSettings()
        {
            // Reads the user's account settings from the location SaveLocation gives; subclasses
            // point SaveLocation at their own user setting.
            return MyAccountSettingsManager.GetUserSettings(SaveLocation, engine);
        }

        public override bool IsOfType(object connectionType, string connectionSubType)
        {
            return (IsOfType(ToCredentialResolverConnectionType(connectionType), connectionSubType));
        }

        public bool IsOfType(CredentialResolverConnectionType connectionType, string connectionSubType)
        {
            // Null and empty sub-types count as equal, and the comparison ignores case, so a null
            // SubType matches "" and "X" matches "x".
            return ConnectionType == connectionType && StringUtils.NullToEmpty(SubType).Equals(StringUtils.NullToEmpty(connectionSubType), StringComparison.OrdinalIgnoreCase);
        }

        public virtual bool ShowMyAccountSettings()
        {
            return false;
        }

        public virtual bool SupportCredentialDynamicValue(Connection connection)
        {
            return false;
        }

        public override string ToCategoryText()
        {
            // The category text is the localized name of Category, so overriding Category also
            // changes this text.
            return LocalizationManager.GetEnumText(Category);
        }
    }
}
