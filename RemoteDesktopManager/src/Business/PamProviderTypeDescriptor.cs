/*
 * Describes PAM provider connection types, the counterpart of PamTypeDescriptor for the
 * PAMProvider connection type. The base class supplies defaults: no host credentials read or
 * written, no HTML rows, and the AccessProvider icon for most sub-types. It also holds the
 * matching rules used to find a descriptor for a stored type value. The AnyIdentity descriptor is
 * bound to a template that supplies its ID, images and credential properties, and it keeps the
 * user name in custom properties keyed by a template property Guid. The Azure AD descriptor maps
 * client ID and secret to host user name and password and renders them for HTML export.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Models.Shared.Pam;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    #region ActiveDirectoryPamProviderTypeDescriptor

    public class ActiveDirectoryPamProviderTypeDescriptor : PamProviderTypeDescriptor
    {
        #region Constructors

        /// <summary>
        /// Only the name, type and icon differ from the base. The credential getters return empty
        /// strings and SetHostPassword returns false.
        /// </summary>
        public ActiveDirectoryPamProviderTypeDescriptor() : base("Active Directory PAM Provider", PamConnectionType.DomainUser, SvgNames.Domain)
        {
        }

        #endregion
    }

    #endregion
    #region AnyIdentityPamProviderTypeDescriptor

    public partial class AnyIdentityPamProviderTypeDescriptor : PamProviderTypeDescriptor
    {
        #region Constructors

        /// <summary>
        /// The display name is the localized template name, then " - ", then the provider label.
        /// The template must be non-null, since its Name is read here.
        /// </summary>
        public AnyIdentityPamProviderTypeDescriptor(PamProviderTemplateSummary pamProviderTemplate) : base(LocalizationManager.Source.GetTranslation(pamProviderTemplate.Name) + " - " + BusinessResources.ConnectionType_PAMProvider, PamConnectionType.AnyIdentity, SvgNames.Template)
        {
            PamProviderTemplate = pamProviderTemplate;
        }

        #endregion

        #region Properties

        public override string AnyIdentityTemplateID => PamProviderTemplate?.Id.ToString();
        /// <summary>
        /// One ID per template: "AnyIdentityPamProviderTypeDescriptor_" followed by the template
        /// Guid, so descriptors for different templates get different IDs.
        /// </summary>
        public override string ID => $"{GetType().Name}_{PamProviderTemplate.Id}";
        public PamProviderTemplateSummary PamProviderTemplate { get; }

        #endregion

        #region Methods

        #region Public methods
        /// <summary>
        /// The password is kept in the provider's own Password field, not among the custom
        /// properties as the user name is.
        /// </summary>
        public override string GetHostPassword(Connection connection)
        {
            return connection.PAMProvider.Password;
        }

        public override string GetHostUserName(Connection connection)
        {
            // Templates without a user-name property yield null, not the base's empty string.
            // Otherwise the value comes from the custom property whose key converts to that Guid.
            return PamProviderTemplate.GetProviderUserNamePropertyID() is { } userNameId ? GetCustomProperty(connection, userNameId) : null;
        }

        /// <summary>
        /// Same order as the PAM-side descriptor: named custom image, then raw bytes at 64, then
        /// the SVG chosen from the sub-type.
        /// </summary>
        public override Drawing.Image GetLargeImage(string connectionSubType)
        {
            if (!string.IsNullOrEmpty(PamProviderTemplate.ImageName))
            {
                return CustomImageManager.LoadCustomLargeImage(PamProviderTemplate.ImageName);
            }

            if (!PamProviderTemplate.ImageBytes.IsNullOrEmpty())
            {
                return ImageManager.GetImageFromImageBytes(PamProviderTemplate.ImageBytes, 64);
            }

            return base.GetLargeImage(connectionSubType);
        }

        public override Drawing.Image GetSmallImage(string connectionSubType)
        {
            if (!string.IsNullOrEmpty(PamProviderTemplate.ImageName))
            {
                return CustomImageManager.LoadCustomSmallImage(PamProviderTemplate.ImageName);
            }

            if (!PamProviderTemplate.ImageBytes.IsNullOrEmpty())
            {
                return ImageManager.GetImageFromImageBytes(PamProviderTemplate.ImageBytes, 32);
            }

            return base.GetSmallImage(connectionSubType);
        }

        public override void InitializeConnection(Connection connection)
        {
            // The base call sets the provider's PamType to AnyIdentity. Without it the type would
            // keep its previous value while the template data below is written.
            base.InitializeConnection(connection);
            // Stored as the Guid's string form, which is the text AnyIdentityTemplateID returns
            // and IsOfType compares.
            connection.PAMProvider.AnyIdentityTemplateID = PamProviderTemplate.Id.ToString();
            connection.Image = PamProviderTemplate.ImageBytes;
            connection.ImageName = PamProviderTemplate.ImageName;
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            // A password is accepted only when the template defines a password property. That
            // property's ID is not used, because the value goes to the Password field. Otherwise
            // the method returns false and the connection is unchanged.
            if (PamProviderTemplate.GetProviderPasswordPropertyID() is { })
            {
                connection.PAMProvider.Password = password;
                return true;
            }

            return false;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            // When the template has no user-name property, the call does nothing.
            if (PamProviderTemplate.GetProviderUserNamePropertyID() is { } userNameId)
            {
                SetCustomProperty(connection, userNameId, userName);
            }
        }

        #endregion

        #region Private methods
        private static string GetCustomProperty(Connection connection, Guid id)
        {
            // Keys are compared after ToGuid conversion, not as text. Returns null when there is
            // no property list or no key matches.
            return (connection.PAMProvider.CustomProperties?.FirstOrDefault(x => x.Key.ToGuid() == id))?.Value;
        }

        /// <summary>
        /// The counterpart of GetCustomProperty: replaces the property's value, or adds the property.
        /// </summary>
        private static void SetCustomProperty(Connection connection, Guid id, string value)
        {
            // Uses the same Guid match as GetCustomProperty, so an existing entry is updated in
            // place rather than duplicated.
            var property = connection.PAMProvider.CustomProperties?.FirstOrDefault(x => x.Key.ToGuid() == id);
            if (property != null)
            {
                property.Value = value;
                return;
            }

            // Builds a new array holding the existing properties (none if the list was null) plus
            // the new one, keyed by the Guid's default string form.
            connection.PAMProvider.CustomProperties = [.. connection.PAMProvider.CustomProperties ?? [], new SerializableKeyValuePair<string, string>(id.ToString(), value)];
        }
        #endregion

        #endregion
    }

    #endregion

    #region AzureADPamProviderTypeDescriptor

    public class AzureADPamProviderTypeDescriptor : PamProviderTypeDescriptor
    {
        #region Constructors

        /// <summary>
        /// Named from the Azure AD user resource plus the provider label and drawn with the Azure
        /// console icon. GetSvgName still maps the AzureADUser sub-type to Office.
        /// </summary>
        public AzureADPamProviderTypeDescriptor() : base(BusinessResources.PamConnectionType_AzureADUser + " - " + BusinessResources.ConnectionType_PAMProvider, PamConnectionType.AzureADUser, SvgNames.AzureConsole)
        {
        }

        #endregion

        #region Methods

        #region Public methods
        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters)
        {
            // Without export parameters, nothing is exported.
            if (parameters == null)
            {
                return [];
            }
            // The connection's engine decides copy rights, and that one flag drives the reveal,
            // send and copy buttons of the secret row.
            var engine = EngineCurrencyManager.EngineOrDefault(connection);
            var secure = engine.Security.CanCopyPassword(connection);

            var sendButton = false;
            // The send button needs the DaldevelSend export mode, the data-source switch and copy
            // permission together.
            if (parameters.Mode == HtmlExportMode.DaldevelSend)
            {
                // Both conditions must hold: for example, with the data-source setting on but copy
                // denied, no send button is shown.
                sendButton = ConnectionManager.DataSourceSettings.EnableDaldevelSend && secure;
            }

            // Tenant and client ID rows show plain values, with a copy action on the client ID.
            // The secret row allows reveal only outside DaldevelSend mode, when the engine context
            // doesn't disable reveal and security allows it for this connection.
            List<OverviewRow> rows =
            [
                new OverviewRowHref
                {
                    ClassName = "TenantID",
                    Label = UIResources.lblTenantID,
                    Value = connection.PAMProvider.TenantID,
                },
                new OverviewRowHref
                {
                    ClassName = "ClientID",
                    Label = UIResources.lblClientId,
                    Value = connection.PAMProvider.ClientID,
                    Href = ProtocolHandlerManager.GenerateUriExecuteAction(ProtocolHandlerExecuteAction.Copy),
                    ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Copy2, HtmlExportManager.ActionButtonColor)
                },
                new OverviewRowPassword(
                    UIResources.lblClientSecret,
                    connection.PAMProvider.Password,
                    parameters.Password,
                    parameters.Mode != HtmlExportMode.DaldevelSend && !engine.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection, false),
                    OverviewRow.CreateRevealItemButton(secure),
                    OverviewRow.CreateSendButton(sendButton, connection),
                    OverviewRow.CreateCopyButton(secure)
                )
            ];

            // Rows whose Value is null, empty or whitespace are dropped; for example, an unset
            // tenant ID leaves no TenantID row.
            return rows.Where(x => !string.IsNullOrWhiteSpace(x.Value)).ToArray();
        }

        /// <summary>
        /// For Azure AD, the client secret (Password) serves as the host password and the client ID
        /// as the host user name.
        /// </summary>
        public override string GetHostPassword(Connection connection)
        {
            return connection.PAMProvider.Password;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.PAMProvider.ClientID;
        }

        /// <summary>
        /// Always accepted, unlike the AnyIdentity case, which depends on the template.
        /// </summary>
        public override bool SetHostPassword(Connection connection, string password)
        {
            connection.PAMProvider.Password = password;
            return true;
        }

        #endregion

        #endregion
    }

    #endregion

    #region PamProviderTypeDescriptor

    /// <summary>
    /// Base for PAM provider descriptors. It writes to connection.PAMProvider and builds its keys
    /// from the PAMProvider connection type.
    /// </summary>
    public class PamProviderTypeDescriptor : BaseConnectionTypeDescriptor, IConnectionTypeDescriptor<PamConnectionType>
    {
        #region Constructors

        public PamProviderTypeDescriptor(string name, PamConnectionType connectionType, string svgName) : base(name, connectionType, svgName)
        {
            // Every provider descriptor starts with credentials supported and marked excluded from
            // free. Subclasses can change SupportCredentials through its protected setter.
            SupportCredentials = true;
            IsExcludedFromFree = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Empty except for template-based descriptors. It feeds NameID, TypeID and the template
        /// check in IsOfType.
        /// </summary>
        public virtual string AnyIdentityTemplateID => string.Empty;

        public ConnectionCategory Category => ConnectionCategory.PamProvider;
        public PamConnectionType ConnectionType
        {
            get => (PamConnectionType)TypeValue;
            protected set => TypeValue = value;
        }

        public virtual string ID => GetType().Name;
        public override ImagePaletteType ImagePaletteType => ImagePaletteType.PAM;

        public override string[] Keywords => new[] { "pam" };

        /// <summary>
        /// Built from the PAMProvider type, this descriptor's type, sub-type and template ID, so
        /// two AnyIdentity descriptors differ only through their template ID.
        /// </summary>
        public override string NameID =>NameIDManager.GetNameID(RemoteDesktopManager.ConnectionType.PAMProvider, ConnectionType, SubType, AnyIdentityTemplateID);
        public bool SupportCredentials { get; protected set; }

        public override string TypeID => PamTypeManager.GetTypeID(RemoteDesktopManager.ConnectionType.PAMProvider, ConnectionType, SubType, AnyIdentityTemplateID);

        #endregion

        #region Methods

        #region Public methods
        public static PamConnectionType ToPamConnectionType(object connectionTypeValue)
        {
            // A null value maps to Unknown, and any other value is cast directly to the enum.
            return connectionTypeValue == null ? PamConnectionType.Unknown : (PamConnectionType)connectionTypeValue;
        }

        public virtual OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters)
        {
            return [];
        }

        /// <summary>
        /// Base defaults: no host credentials (empty strings), SetHostPassword returns false and
        /// SetHostUserName does nothing, unless a subclass overrides them.
        /// </summary>
        public virtual string GetHostPassword(Connection connection)
        {
            return string.Empty;
        }

        public virtual string GetHostUserName(Connection connection)
        {
            return string.Empty;
        }
        /// <summary>
        /// The icon comes from the sub-type through GetSvgName, not from the svgName passed to the
        /// constructor, and is drawn in this descriptor's palette.
        /// </summary>
        public override Drawing.Image GetLargeImage(string subType)
        {
            return ImageResources.GetSvgLargeImage(GetSvgName(subType), ImagePaletteType);
        }

        public override Drawing.Image GetSmallImage(string connectionSubType)
        {
            return ImageResources.GetSvgSmallImage(GetSvgName(connectionSubType), ImagePaletteType);
        }

        public override string GetSvgName(string connectionSubType)
        {
            // A sub-type that is neither an enum name nor a number falls back to AccessProvider;
            // null or a template Guid string are examples.
            if (!Enum.TryParse(connectionSubType, out PamConnectionType connectionType))
            {
                return SvgNames.AccessProvider;
            }

            // Only WindowsLocalAccount (Windows) and AzureADUser (Office) get their own icon.
            // Every other value, including numbers with no enum member, maps to AccessProvider;
            // for example, "CyberArk" gives AccessProvider.
            return connectionType switch
            {
                PamConnectionType.WindowsLocalAccount => SvgNames.Windows,
                PamConnectionType.Unknown => SvgNames.AccessProvider,
                PamConnectionType.LocalUser => SvgNames.AccessProvider,
                PamConnectionType.DomainUser => SvgNames.AccessProvider,
                PamConnectionType.SqlServer => SvgNames.AccessProvider,
                PamConnectionType.AzureADUser => SvgNames.Office,
                PamConnectionType.CyberArk => SvgNames.AccessProvider,
                PamConnectionType.Delinea => SvgNames.AccessProvider,
                PamConnectionType.BeyondTrust => SvgNames.AccessProvider,
                PamConnectionType.AnyIdentity => SvgNames.AccessProvider,
                _ => SvgNames.AccessProvider
            };
        }

        public virtual void InitializeConnection(Connection connection)
        {
            // AnyIdentity's override calls this first, so the type is set before its template data
            // is added.
            connection.PAMProvider.PamType = ConnectionType;
        }

        public override bool IsOfType(object connectionType, string connectionSubType)
        {
            // Normalizes the raw type value through ToPamConnectionType, so null compares as
            // Unknown.
            return IsOfType(ToPamConnectionType(connectionType), connectionSubType);
        }

        public bool IsOfType(PamConnectionType connectionType, string connectionSubType)
        {
            // A sub-type that parses as a Guid is treated as a template ID with no sub-type;
            // anything else is a plain sub-type with no template ID. For example, an AnyIdentity
            // descriptor matches (AnyIdentity, its Guid string) but not (AnyIdentity, null).
            return Guid.TryParse(connectionSubType, out _) ? IsOfType(connectionType, null, connectionSubType) : IsOfType(connectionType, connectionSubType, null);
        }

        public bool IsOfType(PamConnectionType connectionType, string connectionSubType, string anyIdentityTemplateID)
        {
            // All three parts must match. Null and empty count as equal and case is ignored, so an
            // upper-case Guid string matches the lower-case form from Guid.ToString().
            return ConnectionType == connectionType &&
                   string.Equals(SubType.NullToEmpty(), connectionSubType.NullToEmpty(), StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(AnyIdentityTemplateID.NullToEmpty(), anyIdentityTemplateID.NullToEmpty(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns whether the password was stored; the base stores nothing.
        /// </summary>
        public virtual bool SetHostPassword(Connection connection, string password)
        {
            return false;
        }

        public virtual void SetHostUserName(Connection connection, string userName)
        {
        }

        #endregion

        #endregion
    }

    #endregion
}
