/*
 * Opens a host entry by launching some other entry in its place, chosen by the host's double-click
 * action. In sub-connection mode it opens a child entry, the configured one or one the user picks
 * from a sheet, and carries the host credentials over when that child inherits them. Otherwise it
 * takes a template, applies the host's settings to a clone and opens that. Every opened result
 * passes through TryRetMacTab, and a null is returned whenever nothing is opened.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using System.Linq;
using System.Windows.Forms;

using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(HostConnectionTypeDescriptor), false)]
    public class HostConnector : BaseConnector
    {
        #region Private Methods

        /// <summary>
        /// A null result from the open call passes through unchanged; any other result has NewID
        /// called on it before it is returned.
        /// </summary>
        private ConnectionResult TryRetMacTab(ConnectionResult connectionResult)
        {
            if (connectionResult == null) return null;
            connectionResult.NewID();

            return connectionResult;
        }

        #endregion

        #region Base Class Override

        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            
            if (connection.HostDetails.DoubleClickAction == DoubleClickActions.SelectOpenInSubConnection)
            {
                if (connection.Children.Length == 0)
                {
                    return null;
                }
                // A single child is opened directly, and the configured SubConnectionToLaunch is
                // not consulted.
                if (connection.Children.Length == 1)
                {
                    return TryRetMacTab(ActionManager.OpenConnection(connection.Children[0], openConnectionMode));
                }

                var target = EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.FirstOrDefault(item => item.ID == connection.HostDetails.SubConnectionToLaunch.ToGuid());

                // The user is prompted when no sub-connection is configured or the configured ID
                // matches no entry in the current engine's list. Cancelling the sheet returns
                // null, and the finally block releases the controller on every path.
                if (connection.HostDetails.SubConnectionToLaunch == Guid.Empty || target == null)
                {
                   // no configured or selected connection, request an user input
                    var selectForm = new SelectEntryViewController();
                    try
                    {
                        selectForm.LoadConnectionList(connection.Children);
                        if (DialogHelper.RunSheetForController(selectForm) != DialogResult.OK)
                            return null;

                        // Only the first selected node is used, and its Tag is cast to a
                        // Connection.
                        return TryRetMacTab(ActionManager.OpenConnection(selectForm.SelectedNodes[0].Tag as Connection, openConnectionMode));
                    }
                    finally
                    {
                        ((BaseViewController)selectForm).Release();
                    }
                }
                // When the target inherits credentials, a clone receives the host's user name,
                // domain and password, and its credential link is cleared so the clone uses those
                // copied values; the stored target itself is not modified.
                if (target.CredentialConnectionID == ConnectionGuid.CredLinkedInherit)
                {
                    Connection copyTarget = target.Clone(false);
                    copyTarget.HostUserName = connection.HostUserName;
                    copyTarget.HostDomain = connection.HostDomain;
                    copyTarget.HostPassword = connection.HostPassword;
                    copyTarget.CredentialConnectionID = String.Empty;

                    return TryRetMacTab(ActionManager.OpenConnection(copyTarget, openConnectionMode));
                }
                return TryRetMacTab(ActionManager.OpenConnection(target, openConnectionMode));
            }
            else 
            {
            Connection template = null;

                if (connection.HostDetails.DoubleClickAction == DoubleClickActions.OpenUsingTemplate)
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
            // Template stays null for any double-click action other than OpenUsingTemplate, and
            // also when no template is found or chosen; all of these show the same message and
            // return null.
            if (template == null)
            {
                var result = MessageBoxHelper.Show(MsgResources.UnableToFindTheTemplatePleaseCheckYourSettings);
                return null;
            }
            // The settings are applied to the clone, not to the template as found. Each
            // UseTemplate flag is negated, so the host's own values are applied where the
            // template's are not used; the credentials flag fills three parameters.
            template = template.Clone(false);
            TemplateManager.ApplySpecificSettingsToTemplate(template, connection, !connection.HostDetails.UseTemplateHost, !connection.HostDetails.UseTemplateCredentials, !connection.HostDetails.UseTemplateCredentials, !connection.HostDetails.UseTemplateCredentials, applyInformation: !connection.HostDetails.UseTemplateInformation);

            return TryRetMacTab(ActionManager.OpenConnection(template, openConnectionMode));
        }

        }

        #endregion
    }
}
