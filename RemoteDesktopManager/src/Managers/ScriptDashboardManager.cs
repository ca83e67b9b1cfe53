/*
 * Routes script-dashboard operations on a Connection to the right settings block, chosen by its
 * connection type and, for sessions, by the session tool type. PowerShell and Script entries and
 * sessions with a PowerShell or Script tool use the PowerShell block, command prompt sessions use
 * Cmd, and other session tools use Tools, Script or Events. ApplyCustomParameters and
 * GetCustomParameters choose the same target in each case, so parameters written by one are read
 * back by the other. IsIncluded decides whether an entry shows on a dashboard by combining the
 * vault-scope Support checks with the shared or system script modes and their ID lists.
 */
using System;
using System.Linq;
using System.Management.Automation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ScriptDashboardManager
    {
        /// <summary>
        /// Writes credentials into a script-style connection, leaving other connection types and
        /// other session tools unchanged. Both arguments must be non-null; otherwise nothing
        /// happens.
        /// </summary>
        public static void ApplyCredentials(Connection connection, Connection credentials)
        {
            if (connection is null || credentials is null)
            {
                return;
            }

            switch (connection.ConnectionType)
            {
                case ConnectionType.PowerShell:
                case ConnectionType.Script:
                    {
                        // Runs before the new values are assigned, so whatever it resets cannot
                        // overwrite what the branch below sets.
                        connection.ClearCredential();

                        connection.RunAsConnection.CredentialSource = RunAsCredentialSource.CredentialRepository;

                        // One fixed credential ID is handled apart: its user name, domain and
                        // password are copied onto the connection and the linked ID is emptied.
                        // Any other credential entry is referenced only through its ID string.
                        if(credentials.ID == Guid.Parse("2904ECF2-D3B5-4912-95DC-93F091CA032D"))
                        {
                            connection.CredentialConnectionID = string.Empty;
                            connection.HostUserName = credentials.HostUserName;
                            connection.HostDomain = credentials.HostDomain;
                            connection.HostPassword = credentials.HostPassword;
                        }
                        else
                        {
                            connection.CredentialConnectionID = credentials.IDString;
                        }

                        break;
                    }

                case ConnectionType.Session:
                    {
                        if (connection.Tools.ConnectionType == SessionToolConnectionType.PowerShell ||
                            connection.Tools.ConnectionType == SessionToolConnectionType.Script)
                        {
                            // Both flags are set to false before the explicit user name, domain
                            // and password are stored on the PowerShell block.
                            connection.PowerShell.RunAsDifferentUser = false;
                            connection.PowerShell.UseSessionCredentials = false;
                            connection.PowerShell.UserName = credentials.HostUserName;
                            connection.PowerShell.Domain = credentials.HostDomain;
                            connection.PowerShell.Password = credentials.HostPassword;
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Stores the parameter set on the block that matches the connection and turns off
        /// prompting on open for the stored object, so the script runs with these values without
        /// asking. Types other than PowerShell, Script and Session are ignored.
        /// </summary>
        public static void ApplyCustomParameters(Connection connection, CustomParameters customParameters)
        {
            if (connection is null || customParameters is null)
            {
                return;
            }

            switch (connection.ConnectionType)
            {
                case ConnectionType.PowerShell:
                case ConnectionType.Script:
                    {
                        connection.PowerShell.CustomParameters = customParameters;
                        connection.PowerShell.CustomParameters.PromptForParametersOnOpen = false;
                        break;
                    }

                case ConnectionType.Session:
                    {
                        if (connection.Tools.ConnectionType == SessionToolConnectionType.PowerShell ||
                            connection.Tools.ConnectionType == SessionToolConnectionType.Script)
                        {
                            connection.PowerShell.CustomParameters = customParameters;
                            connection.PowerShell.CustomParameters.PromptForParametersOnOpen = false;
                        }
                        else if (connection.Tools.ConnectionType == SessionToolConnectionType.CommandPrompt)
                        {
                            connection.Cmd.CustomParameters = customParameters;
                            connection.Cmd.CustomParameters.PromptForParametersOnOpen = false;
                            // For the command prompt, prompting is turned off in two places: on
                            // the parameter object and on the Cmd block itself.
                            connection.Cmd.PromptForParametersOnOpen = false;
                        }
                        else
                        {
                            // Session tools other than PowerShell, script and command prompt
                            // receive parameters here; command prompt parameters go to Cmd, where
                            // GetCustomParameters reads them.
                            connection.Tools.CustomParameters = customParameters;
                            connection.Tools.CustomParameters.PromptForParametersOnOpen = false;
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Reads parameters from the same block that ApplyCustomParameters writes to. A null
        /// connection or an unhandled connection type yields a new CustomParameters instance
        /// instead of a stored one.
        /// </summary>
        public static CustomParameters GetCustomParameters(Connection connection)
        {
            if (connection is null)
            {
                return new CustomParameters();
            }

            switch (connection.ConnectionType)
            {
                case ConnectionType.PowerShell:
                case ConnectionType.Script:
                    {
                        return connection.PowerShell.CustomParameters;
                    }

                case ConnectionType.Session:
                    {
                        if (connection.Tools.ConnectionType == SessionToolConnectionType.PowerShell ||
                            connection.Tools.ConnectionType == SessionToolConnectionType.Script)
                        {
                            return connection.PowerShell.CustomParameters;
                        }
                        else if (connection.Tools.ConnectionType == SessionToolConnectionType.CommandPrompt)
                        {
                            return connection.Cmd.CustomParameters;
                        }
                        else
                        {
                            return connection.Tools.CustomParameters;
                        }
                    }
            }

            return new CustomParameters();
        }

        /// <summary>
        /// Returns the script text in this order: embedded script if set, otherwise Command when no
        /// file name is set, otherwise the content of the named file. For a session, the PowerShell
        /// block is used only for PowerShell and Script tools. A null connection or unhandled type
        /// returns an empty string.
        /// </summary>
        public static string GetScriptText(Connection connection)
        {
            if (connection is null)
            {
                return string.Empty;
            }

            switch (connection.ConnectionType)
            {
                case ConnectionType.PowerShell:
                case ConnectionType.Script:
                    {
                        if (connection.PowerShell.IsEmbeddedScript)
                        {
                            return connection.PowerShell.EmbeddedScript;
                        }
                        else if(string.IsNullOrEmpty(connection.PowerShell.FileName))
                        {
                            return connection.PowerShell.Command;
                        }
                        else
                        {
                            // The stored name is passed through RemoveQuotes before the existence
                            // check. A quoted path such as "C:\Scripts\a b.ps1" is then tested and
                            // read as a bare path.
                            var filename = StringUtils.RemoveQuotes(connection.PowerShell.FileName);

                            if (FileUtils.Exists(filename))
                            {
                                return FileUtils.ReadAllText(filename);
                            }
                        }

                        // Reached only when a file name is set but the file does not exist; the
                        // method then returns an empty string.
                        break;
                    }

                case ConnectionType.Session:
                    {
                        if (connection.Tools.ConnectionType == SessionToolConnectionType.PowerShell ||
                            connection.Tools.ConnectionType == SessionToolConnectionType.Script)
                        {
                            if (connection.PowerShell.IsEmbeddedScript)
                            {
                                return connection.PowerShell.EmbeddedScript;
                            }
                            else if (string.IsNullOrEmpty(connection.PowerShell.FileName))
                            {
                                return connection.PowerShell.Command;
                            }
                            else
                            {
                                var filename = StringUtils.RemoveQuotes(connection.PowerShell.FileName);

                                if (FileUtils.Exists(filename))
                                {
                                    return FileUtils.ReadAllText(filename);
                                }
                            }
                        }
                        else if (connection.Tools.ConnectionType == SessionToolConnectionType.TypingMacro)
                        {
                            // Typing-macro tools keep their text in the after-connection macro on
                            // Events, not in a script block.
                            return connection.Events.AfterConnectionTypingMacro;
                        }
                        else if (connection.Script.IsEmbeddedScript)
                        {
                            // Any other session tool returns the embedded Script text when
                            // present, and falls back to the command line otherwise.
                            return connection.Script.EmbeddedScript;
                        }
                        else
                        {
                            return connection.CommandLine;
                        }

                        // Reached only from the PowerShell or Script tool branch when the named
                        // file is missing.
                        break;
                    }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gives an empty array when the connection is null or its list is null, so callers can
        /// enumerate without checks.
        /// </summary>
        public static string[] GetSharedScriptsIDs(Connection connection)
        {
            return connection?.ScriptDashboard.SharedScriptsIDs ?? Array.Empty<string>();
        }
        public static string[] GetSystemScriptsIDs(Connection connection)
        {
            return connection?.ScriptDashboard.SystemScriptsIDs ?? Array.Empty<string>();
        }

        /// <summary>
        /// Decides whether an entry appears on the given dashboard. Private entries depend only on
        /// the user-vault switch. Global entries need system-vault support, and shared entries need
        /// shared-vault support. In UseSelectedScript mode the entry's ID must also be in the
        /// matching list. Example: a global entry, system vault included, mode UseSelectedScript,
        /// list holding its ID string gives true; the same entry missing from the list gives false.
        /// </summary>
        public static bool IsIncluded(Connection scriptDashboardConnection, Connection connection)
        {
            if (connection is null)
            {
                return false;
            }

            if (scriptDashboardConnection is null)
            {
                // With no dashboard to filter by, every non-null entry is included.
                return true;
            }

            // Checked first, so a private entry never reaches the global or shared rules even if
            // it also carries those flags.
            if (connection.IsPrivate)
            {
                return SupportUserVaultEntries(scriptDashboardConnection);
            }
            
            if (connection.IsGlobal)
            {
                // IDs are matched by ordinal string equality against the Guid's default text form,
                // so stored IDs must use that exact text, including case.
                return SupportSystemVaultEntries(scriptDashboardConnection) &&
                       (GetSystemScriptsMode(scriptDashboardConnection) != ScriptDashboardScriptsMode.UseSelectedScript || GetSystemScriptsIDs(scriptDashboardConnection).Any(s => s.Equals(connection.ID.ToString())));
            }

            // Entries that are neither private nor global are treated as shared.
            return SupportSharedVaultEntries(scriptDashboardConnection) &&
                   (GetSharedScriptsMode(scriptDashboardConnection) != ScriptDashboardScriptsMode.UseSelectedScript || GetSharedScriptsIDs(scriptDashboardConnection).Any(s => s.Equals(connection.ID.ToString())));
        }

        public static bool SupportExecuteCustom(Connection connection)
        {
            // Delegates entirely to ConnectionDefinitionManager with false as the second argument.
            return ConnectionDefinitionManager.IsSessionScriptToolType(connection, false);
        }

        public static bool SupportExecuteSelectCredentials(Connection connection)
        {
            // Delegates entirely to ConnectionDefinitionManager with false as the second argument.
            return ConnectionDefinitionManager.IsSessionType(connection, false);
        }

        /// <summary>
        /// A null dashboard supports shared entries. Otherwise the dashboard's
        /// IncludeSharedVaultEntries switch must be on. When the dashboard itself is private, the
        /// data source must also allow macro and script tool use from the private vault.
        /// </summary>
        public static bool SupportSharedVaultEntries(Connection connection, ConnectionEngine engine = null)
        {
            if (connection is null)
            {
                return true;
            }

            if (engine is null)
            {
                // Without an explicit engine, the current data source engine's settings are used.
                engine = EngineCurrencyManager.DataSourceEngine;
            }

            return connection.ScriptDashboard.IncludeSharedVaultEntries && (!connection.IsPrivate || engine.DataSourceSettings.AllowMacroScriptToolUsageFromPrivateVault);
        }

        /// <summary>
        /// Same pattern as the shared check, but for system entries. A private dashboard
        /// additionally needs the data source to allow the global vault inside the user vault.
        /// </summary>
        public static bool SupportSystemVaultEntries(Connection connection, ConnectionEngine engine = null)
        {
            if (connection is null)
            {
                return true;
            }

            if (engine is null)
            {
                // Without an explicit engine, the current data source engine's settings are used.
                engine = EngineCurrencyManager.DataSourceEngine;
            }

            return connection.ScriptDashboard.IncludeSystemVaultEntries && (!connection.IsPrivate || engine.DataSourceSettings.AllowGlobalVaultInUserVault);
        }

        public static bool SupportUserVaultEntries(Connection connection)
        {
            // Unlike the shared and system checks, no data source setting applies here, and a null
            // dashboard counts as supporting user entries.
            return connection?.ScriptDashboard.IncludeUserVaultEntries ?? true;
        }

        private static ScriptDashboardScriptsMode GetSharedScriptsMode(Connection connection)
        {
            // A null connection gives NoScript, which is not UseSelectedScript, so no ID filtering
            // would follow from it.
            return connection?.ScriptDashboard.SharedScriptsMode ?? ScriptDashboardScriptsMode.NoScript;
        }

        private static ScriptDashboardScriptsMode GetSystemScriptsMode(Connection connection)
        {
            // Same fallback as the shared mode: a null connection yields NoScript.
            return connection?.ScriptDashboard.SystemScriptsMode ?? ScriptDashboardScriptsMode.NoScript;
        }
    }
}
