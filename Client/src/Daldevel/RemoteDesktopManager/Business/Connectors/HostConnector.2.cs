/*
 * Opens a host entry by delegating to another connection: either one of its child entries or a
 * copy of a template filled with the host's own settings. When the double-click action is Browse,
 * a child is picked directly if there is only one, by the configured sub-connection ID, or through
 * a selection sheet. Otherwise the host name may be prompted for, and a template is looked up,
 * copied and customised. Every non-null result passes through AssignNewGuid before it is returned.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

using Daldevel.RemoteDesktopManager.ConnectionTypeDescriptors;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(HostConnectionTypeDescriptor), false)]
    public class HostConnector : BaseConnector
    {
        public HostConnector() { }

        public override Results.ConnectionResult Connect(Business.Connection connection, OpenConnectionMode openConnectionMode)
        {

            // Browse mode never uses a template and opens one of the host's children instead; a
            // host with no children yields null.
            if (connection.HostDetails.DoubleClickAction == DoubleClickActions.Browse)
            {
                //Open a child
                if (connection.Children.Length == 0)
                    return null;
                // With exactly one child there is nothing to choose, so it is opened without
                // looking at SubConnectionToLaunch.
                if (connection.Children.Length == 1)
                    return AssignNewGuid(ActionManager.OpenConnection(connection.Children[0], openConnectionMode));

                // The configured sub-connection is looked up among the current UI engine's
                // connections that have sub-connections, not among this host's children. Either an
                // empty setting or no match falls back to the selection sheet.
                var firstSubConnection = EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.FirstOrDefault(subConnection => subConnection.ID == connection.HostDetails.SubConnectionToLaunch.ToGuid());
                // The sheet lists only this host's children. When the user confirms with OK, the
                // first selected node's Tag is cast to Connection and opened; any other dialog
                // result yields null.
                if (string.IsNullOrEmpty(connection.HostDetails.SubConnectionToLaunch) || firstSubConnection == null) {
                    var frm = new SelectEntryViewController();
                    try
                    {
                        frm.LoadConnectionList(connection.Children);
                        if (DialogHelper.RunSheetForController(frm) == System.Windows.Forms.DialogResult.OK)
                            return AssignNewGuid(ActionManager.OpenConnection((Connection)(frm.SelectedNodes[0].Tag), openConnectionMode));
                        return null;
                    }
                    finally
                    {
                        // Release is in the finally block, so the controller is released whether
                        // the sheet was confirmed, dismissed or threw.
                        frm.Release();
                    }
                }
                else
                {
                    // A credential connection ID equal to the empty GUID's string form makes the
                    // sub-connection take its credentials from the host. A clone receives the
                    // host's user name, domain and password, and its CredentialConnectionID is
                    // cleared to an empty string. The stored sub-connection is not modified.
                    if (firstSubConnection.CredentialConnectionID == Guid.Empty.ToString())
                    {
                        var newConnection = firstSubConnection.Clone(false);
                        newConnection.HostUserName = connection.HostUserName;
                        newConnection.HostDomain = connection.HostDomain;
                        newConnection.HostPassword = connection.HostPassword;
                        newConnection.CredentialConnectionID = string.Empty;
                        return AssignNewGuid(ActionManager.OpenConnection(newConnection , openConnectionMode));
                    }
                    return AssignNewGuid(ActionManager.OpenConnection(firstSubConnection, openConnectionMode));
                }
            }
            else
            {
                // The new host name is written onto the passed-in connection itself, before any
                // template is chosen; an empty or null answer aborts with null.
                if (connection.HostDetails.PromptForHost)
                {
                    string newHostname = UIService.ShowTextFieldDialog(UIResources.FrmEnterHostName_WizardTitle, string.Empty, UIResources.lblHost);

                    if (string.IsNullOrEmpty(newHostname))
                    {
                        return null;
                    }
                    else
                    {
                        connection.Host = newHostname;
                    }
                }

                Connection template = null;

                // A template is only chosen in Connect mode; in any other non-Browse mode,
                // template stays null and the error below is shown. A single template ID is
                // resolved directly. Any other count, zero included, goes to
                // SelectHostConnectorTemplate along with whether local templates are supported.
                if (connection.HostDetails.DoubleClickAction == DoubleClickActions.Connect)
                {
                    if (connection.HostDetails.TemplateIDList.Length == 1)
                    {
                        template = TemplateManager.FindTemplate(connection.HostDetails.TemplateIDList[0].ToString());
                    }
                    else
                    {
                        template = TemplateManager.SelectHostConnectorTemplate(connection.HostDetails.TemplateIDList, TemplateManager.IsLocalTemplateSupported);
                    }
                }

                if (template == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToFindTheTemplatePleaseCheckYourSettings);
                    return null;
                }
                // Cloning means the settings below go onto a copy rather than onto the template
                // object returned by TemplateManager.
                template = template.Clone(false);
                // Each UseTemplate flag is negated, so the host entry's values are applied where
                // the template's own are not to be used. The credentials flag is passed three
                // times.
                TemplateManager.ApplySpecificSettingsToTemplate(template, connection,
                    !connection.HostDetails.UseTemplateHost,
                    !connection.HostDetails.UseTemplateCredentials,
                    !connection.HostDetails.UseTemplateCredentials, !connection.HostDetails.UseTemplateCredentials,
                    false, true, false, !connection.HostDetails.UseTemplateInformation, false, true, true);
                return AssignNewGuid(ActionManager.OpenConnection(template, openConnectionMode));
            }
        }

        /// <summary>
        /// A null result is returned unchanged, so OpenConnection's result can be passed straight
        /// through. Otherwise NewID is called on the result before it is returned.
        /// </summary>
        private static ConnectionResult AssignNewGuid(ConnectionResult result)
        {
            if (result == null) return null;
            result.NewID();
            return result;
        }
    }
}
