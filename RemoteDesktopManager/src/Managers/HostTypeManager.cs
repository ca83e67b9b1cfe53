/*
 * Works out the host name a connection should use from its host source mode: a literal value, a
 * connection found by ID, or the last group in the inherited-group list that does not itself
 * inherit. GetHost finds that source through GetInheritedHostConnection. For host connector
 * sources that use a template host or prompt for one, GetHost hands a clone to PrepareTemplate,
 * which may ask the user for a host, pick a template and apply the connector's settings to a clone
 * of it. PrepareHost writes the resolved host back as a literal value, so later lookups no longer
 * follow the link.
 */
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class HostTypeManager
    {
        #region Host type

        public static bool IsRepositorySupported { get { return true; } }

        /// <summary>
        /// An empty string means nothing was asked for (null connection or resolve false). Null
        /// means the source was not found or template preparation stopped. PrepareHost relies on
        /// this difference.
        /// </summary>
        public static string GetHost(Connection connection, bool resolve, bool neverPrompt = false, ConnectionEngine engine = null)
        {
            if (connection == null || !resolve)
            {
                return string.Empty;
            }

            if (engine == null)
            {
                // The engine is chosen here so the lookup below does not fall back to the data
                // source engine.
                engine = EngineCurrencyManager.EngineOrDefault(connection);
            }

            if (connection.HostSourceMode == HostSourceMode.Value)
            {
                return connection.Host;
            }

            var hostConnection = GetInheritedHostConnection(connection, engine);
            if (hostConnection == null)
            {
                return null;
            }

            if (hostConnection.ConnectionType == ConnectionType.HostConnector)
            {
                if (hostConnection.HostDetails.UseTemplateHost || hostConnection.HostDetails.PromptForHost)
                {
                    // PrepareTemplate works on this clone rather than on the connection returned
                    // by the lookup.
                    hostConnection = hostConnection.Clone(true, true);
                    hostConnection = PrepareTemplate(hostConnection, neverPrompt);
                }
            }

            return hostConnection?.Host;
        }

        public static Connection GetInheritedHostConnection(Connection connection, ConnectionEngine engine = null)
        {
            if (connection == null)
            {
                return null;
            }

            if (engine == null)
            {
                engine = EngineCurrencyManager.DataSourceEngine;
            }

            switch (connection.HostSourceMode)
            {
                case HostSourceMode.Connection:
                    return engine.FindConnection(connection.HostConnectionID);
                case HostSourceMode.Inheritance:
                    var inheritedGroups = GroupConnectionTypeManager.GetInheritedGroups(connection, true, engine);
                    // This scans from the end of the array towards the start. The first group not
                    // set to Inheritance decides only if it names a host connection ID, which is
                    // then looked up, or has a host of its own, in which case the group is
                    // returned; otherwise the scan goes on. For example, with [A(Value, Host "x"),
                    // B(Inheritance)], B is skipped and A is returned.
                    for (int i = inheritedGroups.Length - 1; i > -1; i--)
                    {
                        var group = inheritedGroups[i];
                        if (group != null && group.HostSourceMode != HostSourceMode.Inheritance)
                        {
                            if (!string.IsNullOrEmpty(group.HostConnectionID))
                            {
                                return engine.FindConnection(group.HostConnectionID);
                            }
                            else if (!string.IsNullOrEmpty(group.Host))
                            {
                                return group;
                            }
                        }
                    }
                    return null;
            }

            return null;
        }

        /// <summary>
        /// A Value-mode connection with an empty host gives false. Any other mode gives true
        /// without checking that its source resolves.
        /// </summary>
        public static bool HasHost(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(connection.Host))
            {
                return true;
            }

            return connection.HostSourceMode != HostSourceMode.Value;
        }

        public static bool PrepareHost(Connection connection, Connection inheritingConnection = null, bool neverPrompt = false, ConnectionEngine engine = null, bool promptForConnection = false)
        {
            // A false result means the connection was left unchanged.
            if (connection == null || connection.HostSourceMode == HostSourceMode.Value)
            {
                return false;
            }

            if (engine == null)
            {
                engine = EngineCurrencyManager.EngineOrDefault(connection);
            }

            string host = GetHost(connection, true, neverPrompt, engine);

            if (host == null)
            {
                return false;
            }

            // Clearing the ID and switching to Value fixes the result. An Inheritance connection
            // that resolves to "srv1" becomes Value with Host "srv1".
            connection.HostConnectionID = string.Empty;
            connection.HostSourceMode = HostSourceMode.Value;
            connection.Host = host;

            return true;
        }

        public static Connection PrepareTemplate(Connection connection, bool neverPrompt = false)
        {
            if (connection == null || connection.ConnectionType != ConnectionType.HostConnector)
            {
                return connection;
            }

            // Null is returned, with no dialog, when neverPrompt is set or the user enters no
            // host.
            if (connection.HostDetails.PromptForHost)
            {
                if (neverPrompt)
                {
                    return null;
                }

                var host = UIService.ShowTextFieldDialog(UIResources.gbHostName, string.Empty, UIResources.lblHost);
                if (string.IsNullOrEmpty(host))
                {
                    return null;
                }

                connection.Host = host;
            }

            if (connection.HostDetails.TemplateIDList.Length == 0)
            {
                return connection;
            }

            Connection template;

            // A single template ID is used without asking. Several need a user choice, so
            // neverPrompt stops here.
            if (connection.HostDetails.TemplateIDList.Length == 1)
            {
                template = TemplateManager.FindTemplate(connection.HostDetails.TemplateIDList[0].ToString());
            }
            else
            {
                if (neverPrompt)
                {
                    return null;
                }

                template = TemplateManager.SelectHostConnectorTemplate(connection.HostDetails.TemplateIDList, TemplateManager.IsLocalTemplateSupported);
            }

            if (template == null)
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToFindTheTemplatePleaseCheckYourSettings);
                return null;
            }

            var result = template.Clone(false, false);
            // Several flags are the negation of the connector's UseTemplateHost,
            // UseTemplateCredentials and UseTemplateInformation options.
            TemplateManager.ApplySpecificSettingsToTemplate(result, connection, !connection.HostDetails.UseTemplateHost, !connection.HostDetails.UseTemplateCredentials, !connection.HostDetails.UseTemplateCredentials, !connection.HostDetails.UseTemplateCredentials, false, true, false, !connection.HostDetails.UseTemplateInformation, false);

            return result;
        }

        #endregion
    }
}
