/*
 * Base descriptor for PAM entry types, the counterpart of PamProviderTypeDescriptor that works on
 * connection.PAM instead of connection.PAMProvider. It keys NameID and TypeID on the PAM
 * connection type and defaults to the General category and creatable entries. It exports an
 * optional provider row plus a user-name row to HTML. Most subclasses only pass a name, type value
 * and icon. IsOfType matches a stored type value and sub-type against this type and its template
 * ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    #region PamTypeDescriptor

    public class PamTypeDescriptor : BaseConnectionTypeDescriptor, IConnectionTypeDescriptor<PamConnectionType>
    {
        #region Constructors

        /// <summary>
        /// The type value is taken as object here and read back through the ConnectionType cast.
        /// </summary>
        public PamTypeDescriptor(string name, object connectionType, string svgName) : base(name, connectionType, svgName)
        {
            IsExcludedFromFree = true;
        }

        #endregion

        #region Properties

        public virtual string AnyIdentityTemplateID => string.Empty;

        public PamConnectionType ConnectionType
        {
            get => (PamConnectionType)TypeValue;
            protected set => TypeValue = value;
        }

        public virtual string ID => GetType().Name;
        public override ImagePaletteType ImagePaletteType => ImagePaletteType.PAM;

        public virtual bool IsCreatable => true;

        public override string[] Keywords => new[] { "pam" };

        public override string NameID =>NameIDManager.GetNameID(RemoteDesktopManager.ConnectionType.PAM, ConnectionType, SubType, AnyIdentityTemplateID);
        public virtual PamCategoryType PamCategoryType => PamCategoryType.General;

        public override string TypeID => PamTypeManager.GetTypeID(RemoteDesktopManager.ConnectionType.PAM, ConnectionType, SubType, AnyIdentityTemplateID);

        #endregion

        #region Methods

        #region Public methods
        public static PamConnectionType ToPamConnectionType(object connectionTypeValue)
        {
            return connectionTypeValue == null ? PamConnectionType.Unknown : (PamConnectionType)connectionTypeValue;
        }
        public virtual OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters)
        {
            if (parameters == null)
            {
                return [];
            }

            List<OverviewRow> rows = [];

            // The provider row is added only when the entry has a provider ID. An empty provider
            // name still drops it below.
            if (connection.PAM.ProviderId.HasValue)
            {
                rows.Add(new OverviewRow
                {
                    ClassName = "Provider",
                    Label = UIResources.lblProvider,
                    Value = connection.PAM.ProviderName
                });
            }

            rows.Add(new OverviewRowHref
            {
                ClassName = "Username",
                Label = UIResources.lblUserName,
                Value = connection.PAM.Username,
                Href = ProtocolHandlerManager.GenerateUriExecuteAction(ProtocolHandlerExecuteAction.Copy),
                ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Copy2, HtmlExportManager.ActionButtonColor)
            });

            // Empty or whitespace values are removed, so an entry with no provider and no user
            // name exports no rows.
            return rows.Where(x => !string.IsNullOrWhiteSpace(x.Value)).ToArray();
        }

        public virtual void InitializeConnection(Connection connection)
        {
            // Sets only PamType. The overrides shown in the AnyIdentity and Azure AD user
            // descriptors set PamType themselves without calling this.
            connection.PAM.PamType = ConnectionType;
        }

        public override bool IsOfType(object connectionType, string connectionSubType)
        {
            return IsOfType(ToPamConnectionType(connectionType), connectionSubType);
        }

        public bool IsOfType(PamConnectionType connectionType, string connectionSubType)
        {
            bool AreEqals(string value1, string value2) => string.Equals(value1.NullToEmpty(), value2.NullToEmpty(), StringComparison.OrdinalIgnoreCase);

            // Unlike the provider version, the sub-type is compared with the template ID, not with
            // SubType. For example, a DomainUser descriptor matches (DomainUser, null) or
            // (DomainUser, "") but not (DomainUser, "x"), and an AnyIdentity descriptor matches
            // only its own template ID, ignoring case.
            return ConnectionType == connectionType && AreEqals(connectionSubType, AnyIdentityTemplateID);
        }

        #endregion

        #endregion
    }

    #endregion
}
