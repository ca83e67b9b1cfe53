/*
 * Builds the rows shown for a credential entry in an HTML export. It starts with a host row. When
 * the descriptor supports credentials and a credential type is set, it picks one of three layouts:
 * a table of password-list items filtered by the user's roles, a single masked connection-string
 * row, or username, domain and password rows from resolved credential info. Rows from the matching
 * credential type descriptor, if one is found, follow, then the connection type's custom rows.
 * Reveal, send and copy buttons depend on engine security, the export mode and whether the entry
 * is a sub-connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialConnectorDescriptor : ConnectionConnectorDescriptor
    {

    public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
    {
        // Missing input yields an empty array, not null.
        if (connection == null || parameters == null)
            return Array.Empty<OverviewRow>();

        ConnectionEngine engine = EngineCurrencyManager.EngineOrDefault(connection);

        // The host row comes first, but the password-list branch clears it.
        List<OverviewRow> ret = new List<OverviewRow>
        {
            new OverviewRow { ClassName = nameof(connection.Host), Label = UIResources.lblHost, Value = connection.GetHost(false, engine) }
        };

        // The type descriptor is looked up before the credential block because its rows are
        // appended whether or not credentials were exported; null means there are no type-specific
        // rows.
        CredentialResolverConnectionTypeDescriptor credConnectionType = CredentialTypeManager.Find(connection);

        if (Descriptor.SupportCredentials && connection.Credentials.CredentialType != CredentialResolverConnectionType.None)
        {
            // Sub-connections never get copying enabled, whatever security allows.
            bool canCopyPassword = engine.Security.CanCopyPassword(connection) && !isSubConnection;
            // The rule is the same as for contacts: export the password only outside intranet
            // mode, when the context does not disable revealing and security permits it.
            bool exportPassword = parameters.Mode != HtmlExportMode.Intranet && !engine.Context.RevealPasswordDisabled && engine.Security.AllowRevealPassword(connection);
            // Unlike for contacts, sending here depends on DaldevelSendManager support, not on the
            // data source setting.
            bool canSendPassword = parameters.Mode == HtmlExportMode.Intranet && DaldevelSendManager.IsSupported && canCopyPassword;
            
            // The password-list layout replaces the host row with a single table. Type rows and
            // custom rows are still appended after it.
            if (connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList &&
                connection.Credentials.PasswordList != null)
            {
                ret.Clear();

                PasswordListItem[] passwordListItems = null;

                if (connection.Credentials.PasswordList != null)
                {
                    // Admins and vault owners see every item. Other users see items that have no
                    // roles, plus items whose roles UserHasRole matches against their user ID
                    // string and logged-in name.
                    if (engine.IsAdminOrVaultOwner)
                    {
                        passwordListItems = connection.Credentials.PasswordList;
                    }
                    else
                    {
                        ContextSubDataSource context = engine.DataSource.Context;

                        passwordListItems = connection.Credentials.PasswordList.Where(x => x.Roles == null || x.Roles.Length == 0 ||
                                                                                           context.Role.UserHasRole(x.Roles, context.User.UserID.ToString(), context.User.CurrentLoggedUserName)).ToArray();
                    }
                }

                if (passwordListItems == null)
                    return Array.Empty<OverviewRow>();

                //add sorting as per connection settings
                passwordListItems = PasswordListHelper.SortPasswordListItems(passwordListItems.ToArray(), connection.Credentials.PasswordListSortPriority);

                // Each entry is one table row of seven cells, matching the seven headers in order.
                List<OverviewTable.Entry[]> entries = new List<OverviewTable.Entry[]>();

                foreach (PasswordListItem item in passwordListItems)
                {
                    ActionButton sendButton = OverviewRow.CreateSendButton(canSendPassword, connection, string.Empty, item.Id);
                    // Unlike send, the reveal button is enabled for any top-level entry without
                    // checking canCopyPassword. It carries the item Id, so the action targets that
                    // item.
                    ActionButton revealButton = OverviewRow.CreateRevealItemButton(!isSubConnection, ProtocolHandlerExecuteAction.CopyPasswordListPassword, item.Id);

                    // An empty password gives a plain empty cell. Otherwise the cell is masked
                    // with parameters.Password and shown only when exportPassword is true.
                    entries.Add(new[]
                    {
                        new OverviewTable.Entry(item.Name, false),
                        new OverviewTable.Entry(item.Host, false),
                        new OverviewTable.Entry(item.User, false),
                        new OverviewTable.Entry(item.Domain, false),
                        string.IsNullOrEmpty(item.Password) ? new OverviewTable.Entry(string.Empty, false) : new OverviewTable.Entry(item.Password, parameters.Password, exportPassword, (ActionButton[])null),
                        new OverviewTable.Entry(item.Description, false),
                        new OverviewTable.Entry(new[] { revealButton, sendButton })
                    });
                }

                // With zero visible items, the table has no rows and its Value is an empty string
                // instead of "Table".
                ret.Add(new OverviewTable
                {
                    Headers = new[]
                    {
                        UIResources.lblName, UIResources.lblHost, UIResources.lblUserName, UIResources.lblDomain, UIResources.lblPassword, UIResources.lblDescription, UIResources.lblActions
                    },
                    Rows = entries.ToArray(),
                    Value = entries.Count > 0 ? "Table" : string.Empty
                });
            }
            else if (connection.Credentials.CredentialType == CredentialResolverConnectionType.ConnectionString) 
            {
                // connection string
                if (parameters.IncludeConnectionPassword)
                {
                    // The send button is given the field path "Credentials.ConnectionString".
                    // Copying uses the CopyCredentialPassword action rather than CopyPassword.
                    ret.Add(new OverviewRowPassword(UIResources.lblConnectionString, connection.Credentials.ConnectionString, parameters.Password, exportPassword,
                        OverviewRow.CreateRevealItemButton(canCopyPassword, ProtocolHandlerExecuteAction.RevealPassword), OverviewRow.CreateSendButton(canSendPassword, connection, nameof(connection.Credentials) + "." + nameof(connection.Credentials.ConnectionString)),
                        OverviewRow.CreateCopyButton(canCopyPassword, ProtocolHandlerExecuteAction.CopyCredentialPassword)));
                }
            }
            else
            {
                // All other credential types resolve through GetCredentialInfo for the export
                // mode; a null result adds no rows in this branch.
                CredentialInfo credentialInfo = GetCredentialInfo(connection, parameters.Mode);

                if (credentialInfo != null)
                {
                    // For top-level entries, the username row links to a protocol-handler URI that
                    // runs CopyUsername and shows a copy icon.
                    ret.Add(isSubConnection ? new OverviewRow { ClassName = nameof(connection.Credentials.UserName), Label = UIResources.lblUserName, Value = credentialInfo.UserName } :
                        new OverviewRowHref { ClassName = nameof(connection.Credentials.UserName), Label = UIResources.lblUserName, Value = credentialInfo.UserName, Href = ProtocolHandlerManager.GenerateUriExecuteAction(ProtocolHandlerExecuteAction.CopyUsername), ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Copy2, HtmlExportManager.ActionButtonColor) });

                    // The domain row gets a copy button for top-level entries.
                    ret.Add(isSubConnection ? new OverviewRow { ClassName = nameof(connection.Credentials.Domain), Label = UIResources.lblDomain, Value = credentialInfo.Domain } :
                        new OverviewRowHref { ClassName = nameof(connection.Credentials.Domain), Label = UIResources.lblDomain, Value = credentialInfo.Domain, Href = ProtocolHandlerManager.GenerateUriExecuteAction(ProtocolHandlerExecuteAction.CopyDomain), ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Copy2, HtmlExportManager.ActionButtonColor) });

                    // The password row needs the include flag, a non-empty password and view
                    // permission, all three together.
                    if (parameters.IncludeConnectionPassword && !string.IsNullOrEmpty(credentialInfo.Password) && 
                         engine.Security.CanViewPassword(connection, false, false))
                    {
                        // The label comes from the credential type descriptor when it provides
                        // one, and otherwise is the generic password label.
                        ret.Add(new OverviewRowViewPassword(credConnectionType?.PasswordLabel ?? UIResources.lblPassword, credentialInfo.Password, parameters.Password, exportPassword,
                            OverviewRow.CreateRevealItemButton(canCopyPassword, ProtocolHandlerExecuteAction.RevealPassword), OverviewRow.CreateSendButton(canSendPassword, connection),
                            OverviewRow.CreateCopyButton(canCopyPassword, ProtocolHandlerExecuteAction.CopyPassword)));
                    
                        // The mnemonic row appears only alongside the password row, and it reads
                        // from the connection's own credentials rather than credentialInfo.
                        ret.Add(new OverviewRow { ClassName = nameof(connection.Credentials.MnemonicPassword), Label = UIResources.lblMnemonicPassword, Value = connection.Credentials.MnemonicPassword });
                    }
                }
            }
        }

        if (credConnectionType != null)
        {
            ret.AddRange(credConnectionType.ExportToHtml(connection, parameters, isSubConnection));        
        }

        //add connection type custom params
        ret.AddRange(ExportToHtmlCustom(connection, parameters));

        // The final order is host (unless cleared), credential rows, credential type rows, then
        // custom rows.
        return ret.ToArray();
    }
    }
}
