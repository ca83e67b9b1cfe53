/*
 * Builds the ordered list of labeled rows that describe a contact entry in an HTML export. It
 * reads the contact's meta information, along with the security checks and data source settings of
 * the engine that owns the connection. It then appends rows for identity, credentials, personal
 * details, address and means of contact, in that order. For top-level entries, the email, phone,
 * chat and website rows become link rows with an action icon; sub-connections get plain text rows.
 * Whether the password is shown, and which reveal, send and copy buttons are enabled, depends on
 * engine security and the export mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ContactConnectorDescriptor : ConnectionConnectorDescriptor
    {
        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            List<OverviewRow> ret = new List<OverviewRow>();

            // Missing input yields an empty array rather than null, so callers can always
            // enumerate the result; the list allocated above is simply dropped.
            if (connection == null || parameters == null)
                return Array.Empty<OverviewRow>();

            // Every security query and setting read below goes to this engine, so permissions are
            // judged per connection.
            ConnectionEngine engine = EngineCurrencyManager.EngineOrDefault(connection);

            // Sub-connections never get reveal or copy enabled, even when security allows copying
            // the password.
            bool canCopyCryptedPassword = engine.Security.CanCopyPassword(connection) && !isSubConnection;
            // Sending needs all three conditions. For example, an export outside intranet mode
            // disables send even when copying is allowed and the data source enables it.
            bool canSendPassword = engine.DataSourceSettings.EnableDaldevelSend && canCopyCryptedPassword && parameters.Mode == HtmlExportMode.Intranet;

            ConnectionMetaInformation mi = connection.MetaInformation;

            ret.Add(new OverviewRow { ClassName = nameof(mi.Company), Label = UIResources.lblCompany, Value = mi.Company });
            ret.Add(new OverviewRow { ClassName = nameof(mi.FirstName), Label = UIResources.lblFirstName, Value = mi.FirstName });
            ret.Add(new OverviewRow { ClassName = nameof(mi.LastName), Label = UIResources.lblLastName, Value = mi.LastName });

            // Only the expiration row is conditional here; the other detail rows are added even
            // when their value is empty.
            if (mi.Expiration.HasValue)
                ret.Add(new OverviewRow { ClassName = nameof(mi.Expiration), Label = UIResources.lblExpiration, Value = HtmlExportManager.GetRowValueDate(mi.Expiration, true) });
            
            // These class names are fixed strings rather than nameof, because the values come from
            // ContactUsername and ContactDomain.
            ret.Add(new OverviewRow { ClassName = "UserName", Label = UIResources.lblUserName, Value = mi.ContactUsername });
            ret.Add(new OverviewRow { ClassName = "Domain", Label = UIResources.lblDomain, Value = mi.ContactDomain });
            // The fourth argument decides whether the password value is exported. It is true only
            // outside intranet mode, when the context does not disable revealing and security
            // allows it. In intranet mode it is always false.
            ret.Add(new OverviewRowPassword(UIResources.lblPassword, mi.ContactPassword, parameters.Password, parameters.Mode != HtmlExportMode.Intranet && !engine.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection),
                OverviewRow.CreateRevealItemButton(canCopyCryptedPassword, ProtocolHandlerExecuteAction.RevealPassword), OverviewRow.CreateSendButton(canSendPassword, connection), OverviewRow.CreateCopyButton(canCopyCryptedPassword, ProtocolHandlerExecuteAction.CopyPassword)));

            // Gender.None renders as an empty cell instead of localized enum text.
            ret.Add(new OverviewRow { ClassName = nameof(mi.Gender), Label = UIResources.lblGender, Value = mi.Gender != Gender.None ? LocalizationManager.GetEnumText(mi.Gender) : string.Empty });
            ret.Add(new OverviewRow { ClassName = "JobTitle", Label = UIResources.lblJobTitle, Value = mi.Title });
            ret.Add(new OverviewRow { ClassName = nameof(mi.Address), Label = UIResources.lblAddress, Value = mi.Address });
            ret.Add(new OverviewRow { ClassName = nameof(mi.City), Label = UIResources.lblCity, Value = mi.City });
            ret.Add(new OverviewRow { ClassName = nameof(mi.State), Label = UIResources.lblState, Value = mi.State });
            ret.Add(new OverviewRow { ClassName = nameof(mi.ZipCode), Label = UIResources.lblZipCode, Value = mi.ZipCode });
            ret.Add(new OverviewRow { ClassName = nameof(mi.Country), Label = UIResources.lblCountry, Value = mi.Country });

            // A spacer row separates the address block from the contact block, except for the
            // Remote contact type.
            if(mi.ContactType != ContactConnectionType.Remote)
                ret.Add(new OverviewRowSpace());

            DataSourceSettings settings = engine.DataSourceSettings;

            //Phone numbers can be call throught another protocol
            string mailProtocol = isSubConnection ? string.Empty : "mailto:" + mi.Email;
            // mailProtocol is empty for sub-connections, but it is only used in the link branch,
            // which sub-connections never take.
            ret.Add(isSubConnection ? new OverviewRow { ClassName = nameof(mi.Email), Label = UIResources.lblEmail, Value = mi.Email} :
                new OverviewRowHref { ClassName = nameof(mi.Email), Label = UIResources.lblEmail, Value = mi.Email, Href = mailProtocol, ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Mail, HtmlExportManager.ActionButtonColor) });

            // With a custom handler, the $PHONE_NUMBER$ placeholder is replaced. For example,
            // handler "sip:$PHONE_NUMBER$" with phone "555-0100" gives "sip:555-0100"; without a
            // handler the result is "tel:555-0100". An empty phone gives just "tel:".
            string phoneProtocol = settings.UseCustomCallProtocolHandler ? settings.CustomCallProtocolHandler.Replace("$PHONE_NUMBER$", mi.Phone) : ("tel:" + mi.Phone);
            string workPhoneProtocol = settings.UseCustomCallProtocolHandler ? settings.CustomCallProtocolHandler.Replace("$PHONE_NUMBER$", mi.WorkPhone) : ("tel:" + mi.WorkPhone);
            string celPhoneProtocol = settings.UseCustomCallProtocolHandler ? settings.CustomCallProtocolHandler.Replace("$PHONE_NUMBER$", mi.Cell) : ("tel:" + mi.Cell);

            ret.Add(isSubConnection ? new OverviewRow { ClassName = nameof(mi.Phone), Label = UIResources.lblPhone, Value = mi.Phone } :
                new OverviewRowHref { ClassName = nameof(mi.Phone), Label = UIResources.lblPhone, Value = mi.Phone, Href = phoneProtocol, ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Calls, HtmlExportManager.ActionButtonColor) });

            ret.Add(isSubConnection ? new OverviewRow { ClassName = nameof(mi.WorkPhone), Label = UIResources.lblWorkPhone, Value = mi.WorkPhone } :
                new OverviewRowHref { ClassName = nameof(mi.WorkPhone), Label = UIResources.lblWorkPhone, Value = mi.WorkPhone, Href = workPhoneProtocol, ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Calls, HtmlExportManager.ActionButtonColor) });

            ret.Add(isSubConnection ? new OverviewRow { ClassName = "CelPhone", Label = UIResources.lblCell, Value = mi.Cell } :
                new OverviewRowHref { ClassName = "CelPhone", Label = UIResources.lblCell, Value = mi.Cell, Href = celPhoneProtocol, ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Calls, HtmlExportManager.ActionButtonColor) });

            ret.Add(new OverviewRow { ClassName = nameof(mi.Fax), Label = UIResources.lblFax, Value = mi.Fax });

            // The chat label falls back to the default resource label when ChatLabel is null or
            // empty.
            string skypeLabel = string.IsNullOrEmpty(mi.ChatLabel) ? UIResources.lblSkype : mi.ChatLabel;

            bool customHandler = settings.UseCustomChatProtocolHandler;
            // The custom handler replaces $CHAT_ID$ with the Skype value; otherwise the callto:
            // scheme is prefixed. The icon switches in step, from the Skype icon to the generic
            // chat icon.
            string skypeProtocol = customHandler ? settings.CustomChatProtocolHandler.Replace("$CHAT_ID$", mi.Skype) : ("callto:" + mi.Skype);
            string skypeIcon = customHandler ? ImageResources.GetSvgRaw(SvgNames.Chat, ImagePaletteType.ConnectionType) : ImageResources.GetSvgRaw(SvgNames.Skype, ImagePaletteType.ConnectionType);
            ret.Add(isSubConnection ? new OverviewRow { ClassName = "Chat", Label = skypeLabel, Value = mi.Skype } :
                new OverviewRowHref { ClassName = "Chat", Label = skypeLabel, Value = mi.Skype, Href = skypeProtocol, ButtonSvg = skypeIcon });

            // The website value is used as the href unchanged, with no scheme added or checked.
            ret.Add(isSubConnection ? new OverviewRow { ClassName = "WebSite", Label = UIResources.lblWebsite, Value = mi.Website } :
                new OverviewRowHref { ClassName = "WebSite", Label = UIResources.lblWebsite, Value = mi.Website, Href = mi.Website, ButtonSvg = ImageResources.GetSvgRaw(SvgNames.OpenWeb, HtmlExportManager.ActionButtonColor) });

            // Rows keep the order in which they were added, which is the order the export shows
            // them.
            return ret.ToArray();
        }
    }
}
