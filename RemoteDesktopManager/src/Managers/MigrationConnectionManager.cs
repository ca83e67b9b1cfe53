/*
 * Brings stored connections and whole data sources up to the current data format by running a
 * fixed, ordered list of migration actions. A data source's root records how many actions have
 * already been applied as its DataVersion, and MigrateDataSource runs only the remaining actions,
 * stamping the version after each one. MigrateConnection runs every action on one connection and
 * its children, then saves once if anything changed. MigrateLegacyConnectionAction is one of those
 * actions; it normalizes older connection settings field by field. A static list of data source
 * IDs blocks re-entrant migration of the same data source while one is in progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers.Migrate;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Normalizes a single connection in place, setting hasChanged for each rewrite so the caller
    /// knows whether a save is needed.
    /// </summary>
    public class MigrateLegacyConnectionAction : MigrateConnectionAction
    {
        /// <summary>
        /// Compared through ToString, which gives the lowercase form without braces, so the check
        /// at the serial step uses a case-insensitive match.
        /// </summary>
        private static readonly Guid SERIAL_ADDON_ID = new Guid("{A067CAF6-848A-4f33-9926-D03F9702AAF5}");

        public override bool Migrate(Connection connection)
        {
            //Must return true to indicate that the connection must be saved

            bool hasChanged = false;

            // Only one trailing backslash pattern is checked here; the helper decides how much is
            // stripped.
            if (connection.Group != null && connection.Group.EndsWith('\\'))
            {
                connection.Group = StringUtils.RemoveTraillingSlash(connection.Group);
                hasChanged = true;
            }

            // A connection stays a shared template only while its legacy parent is one too.
            if (connection.SharedTemplate && connection.ParentLegacy != null && !connection.ParentLegacy.SharedTemplate)
            {
                connection.SharedTemplate = false;
                hasChanged = true;
            }


            //Handle special case where DescriptionMode is not properly set, can be caused by custom template
            if (string.IsNullOrEmpty(connection.Description) && connection.DescriptionMode == DescriptionMode.None)
            {
                // When both RTF and URL descriptions are present, RTF wins because it is tested
                // first.
                if (!string.IsNullOrEmpty(connection.DescriptionRtf))
                {
                    connection.DescriptionMode = DescriptionMode.Rtf;
                    hasChanged = true;
                }
                else if (!string.IsNullOrEmpty(connection.DescriptionUrl))
                {
                    connection.DescriptionMode = DescriptionMode.Url;
                    hasChanged = true;
                }
            }

            //Clean-up empty description rtf
            if (!string.IsNullOrEmpty(connection.DescriptionRtf) && connection.DescriptionRtf == "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang4105{\\fonttbl{\\f0\\fnil\\fcharset0 Tahoma;}}\n\\viewkind4\\uc1\\pard\\f0\\fs17\\par\n}\n")
            {
                // Only this exact RTF text is blanked; any other RTF content, even if visually
                // empty, is left untouched.
                connection.DescriptionRtf = string.Empty;
                hasChanged = true;
            }

            if (connection.ConnectionType == ConnectionType.OpenUrl)
            {
                // OpenUrl entries become RDPConfigured with SubMode 1, so later checks in this
                // method see the new type.
                connection.ConnectionType = ConnectionType.RDPConfigured;
                connection.SubMode = 1;
                hasChanged = true;
            }

            // A non-empty HyperVInstanceID forces the RDP type to HyperV.
            if (connection.ConnectionType == ConnectionType.RDPConfigured && !string.IsNullOrEmpty(connection.RDP.HyperVInstanceID) && connection.RDP.RDPType != RDPType.HyperV)
            {
                connection.RDP.RDPType = RDPType.HyperV;
                hasChanged = true;
            }

            if (connection.ConnectionType == ConnectionType.DataEntry)
            {
                if (connection.HasDataEntry)
                {
                    foreach (DataEntryConnectionTypeInfo info in connection.DataEntry.ConnectionTypeInfos)
                    {
                        // Null infos and empty sub-types are skipped, so the later null checks on
                        // SubConnectionType never fail here.
                        if (info == null || string.IsNullOrEmpty(info.SubConnectionType))
                        {
                            continue;
                        }

                        if (info.SubConnectionType != null && info.SubConnectionType.Contains("85c04a4d-17d8-4997-a0b2-09c7c49c50f7", StringComparison.OrdinalIgnoreCase))
                        {
                            // This writes the same GUID digits as SERIAL_ADDON_ID, so the RTF
                            // check below matches in the same iteration and converts the entry to
                            // SerialKey in one pass.
                            info.SubConnectionType = "A067CAF6-848A-4f33-9926-D03F9702AAF5";
                            hasChanged = true;
                        }

                        //Migrate RTF serial to Serial Key
                        if (info.DataEntryConnectionType == DataEntryConnectionType.RTF && info.SubConnectionType != null && string.Equals(info.SubConnectionType, SERIAL_ADDON_ID.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            // The serial fields are copied to the connection-level DataEntry, so
                            // if several infos match, the last one processed wins.
                            SerialDataEntryConfiguration configuration = SerialDataEntryConfiguration.FromXml(info.Data);

                            info.SubConnectionType = string.Empty;
                            info.DataEntryConnectionType = DataEntryConnectionType.SerialKey;
                            connection.DataEntry.Software = configuration.Software;
                            connection.DataEntry.SoftwareSerials = configuration.Serial;
                            connection.DataEntry.SoftwareUserName = configuration.RegistrationName;
                            connection.DataEntry.SoftwareVersion = configuration.Version;
                            hasChanged = true;
                        }
                    }
                }

                // SubMode is reset for every DataEntry connection, even one without a DataEntry
                // object.
                if (connection.SubMode != 0)
                {
                    connection.SubMode = 0;
                    hasChanged = true;
                }
            }

            // A working directory that has been set means the default one must not be used.
            if (!string.IsNullOrEmpty(connection.CommandLineWorkingDirectory) && connection.Cmd.UseDefaultWorkingDirectory)
            {
                connection.Cmd.UseDefaultWorkingDirectory = false;
                hasChanged = true;
            }

            if (connection.HasVPN)
            {
                // ExternalCustom is mapped to RuleBased.
                if (connection.VPN.Mode == VPNMode.ExternalCustom)
                {
                    connection.VPN.Mode = VPNMode.RuleBased;
                    hasChanged = true;
                }

                // A FortiClient phonebook value under the Default type is reinterpreted as a file
                // path.
                if (connection.VPN.Application == VPNApplication.FortiClientVPN && connection.VPN.PhoneBookType == PhonebookTypeList.Default && !string.IsNullOrEmpty(connection.VPN.Phonebook))
                {
                    connection.VPN.PhoneBookType = PhonebookTypeList.File;
                    hasChanged = true;
                }
            }


            // Applies only to real group entries, not templates, when at least one of Name or
            // GroupMain is set, so that one can fill the other.
            if (connection.ConnectionType == ConnectionType.Group && !connection.SharedTemplate && !connection.LocalTemplate && (!string.IsNullOrEmpty(connection.Name) || !string.IsNullOrEmpty(connection.GroupMain)))
            {
                if (string.IsNullOrEmpty(connection.Name))
                {
                    // Takes the last segment that SplitGroup returns for GroupMain.
                    connection.Name = GroupConnectionManager.SplitGroup(connection.GroupMain, false).LastOrDefault();
                    hasChanged = true;
                }
                else if (string.IsNullOrEmpty(connection.GroupMain))
                {
                    connection.GroupMain = connection.Name;
                }
            }
            // True tells the caller the connection must be saved.
            return hasChanged;
        }
    }

    /// <summary>
    /// Runs the ordered migration actions; an action's position plus one is the data version it
    /// produces.
    /// </summary>
    public static class MigrationConnectionManager
    {

        //New MigrateConnectionAction should go at the end!!
        private static readonly List<MigrateConnectionAction> actions = new List<MigrateConnectionAction>();

        //To prevent data source's initialization from overlapping
        private static readonly List<Guid> engineMigrationInstances = new List<Guid>();

        /// <summary>
        /// Returns a copy so callers cannot reorder or extend the internal list.
        /// </summary>
        public static MigrateConnectionAction[] Actions
        {
            get
            {
                return actions.ToArray();
            }
        }

        /// <summary>
        /// The order here defines the versions. Thirteen actions mean the current version is 13.
        /// Inserting or removing an entry would shift indices, so stored versions would skip or
        /// re-run actions.
        /// </summary>
        static MigrationConnectionManager()
        {
            //Do not modify existing entries!!

            actions.Add(new MigrateConnectionAction());
            actions.Add(new MigrateLegacyConnectionAction());
            actions.Add(new MigrateRtfSecureNoteAction());
            actions.Add(new MigrateWalletAction());
            actions.Add(new MigrateAlarmAndCustomAction());
            actions.Add(new MigrateIntegratedSessionAddOnsAction());
            actions.Add(new MigrateIntegratedOfficeDocumentAddOnsAction());
            actions.Add(new MigrateEntryOTPSettingsAction());
            actions.Add(new MigrateSecretServerSOAPAction());
            actions.Add(new MigrateConnectionLogModesAction());
            actions.Add(new MigrateConnectionCustomFieldsAction());
            actions.Add(new MigrateAddOnPhaseOneAction());

            actions.Add(new MigrateApplicationSendKeyAction());
        }

        /// <summary>
        /// Migrates one connection and its direct children, and saves the parent once if any step
        /// reported a change.
        /// </summary>
        public static void MigrateConnection(ConnectionEngine engine, Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            // SELROVIA tracking is switched off only while the migration runs. The finally block turns
            // it back on even when the method returns early for non-admin users or throws.
            SELROVIAConnectionManager.Disabled = true;

            try
            {
                // Only admins and vault owners migrate entries. The finally block still re-enables
                // SELROVIA on this early return.
                if (!engine.IsAdminOrVaultOwner)
                {
                    return;
                }

                // Every action runs on the parent, with no version check.
                bool hasChanged = DoMigrate(engine, connection);

                connection.Children.ForEach((child) =>
                {
                    // DoMigrate is called before the || so it always runs; putting hasChanged
                    // first would skip it once a change was found.
                    hasChanged = DoMigrate(engine, child) || hasChanged;
                    // Children also get their Group cleared.
                    hasChanged = DoMigrateChild(child) || hasChanged;
                });

                BaseConnectionDataSource dataSource = engine?.DataSource;

                // Without a data source, changes stay in memory only.
                if (hasChanged && dataSource != null)
                {
                    ConnectionManager.SaveConnection(dataSource, connection, null, true, true);
                }
            }
            finally
            {
                SELROVIAConnectionManager.Disabled = false;
            }
        }

        /// <summary>
        /// Runs all actions and does not stop at the first one that reports a change, so each
        /// action sees the connection.
        /// </summary>
        private static bool DoMigrate(ConnectionEngine engine, Connection connection)
        {
            bool result = false;
            foreach (MigrateConnectionAction action in actions)
            {
                if (action.Migrate(engine, connection))
                {
                    result = true;
                }
            }
            return result;
        }

        private static bool DoMigrateChild(Connection child)
        {
            // A null Group also differs from string.Empty, so it is set to empty and counts as a
            // change.
            if (child != null && child.Group != string.Empty)
            {
                child.Group = string.Empty;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies pending versioned actions to an entire data source. Returns true when any data
        /// changed or the cache was reset.
        /// </summary>
        public static bool MigrateDataSource(ConnectionEngine engine)
        {
            //Some migrations can call this method again, prevent infinite recursion
            if (engineMigrationInstances.Contains(engine.DataSource.ID))
            {
                return false;
            }

            // Non-administrators can migrate only a user vault.
            if (!engine.Context.IsAdministrator && !engine.DataSource.UserVaultMode)
            {
                return false;
            }

            BaseConnectionDataSource dataSource = engine.DataSource;

            // Any of these conditions skips migration without changes.
            if (!ConnectionManager.IsReady || engine.IsOffline || dataSource.IsReadOnly || !dataSource.CanMigrateDataSource() || RepositoryManager.IsNoneRepositoryCurrent || RegistrationManager.IsLimitedMode(engine.DataSource))
            {
                return false;
            }

            try
            {
                //Prevent multiple migrations for the same data source
                engineMigrationInstances.Add(engine.DataSource.ID);

                Connection root = null;

                //If there is no root connection, add one. This root connection is required when creating other connections
                if (!engine.HasRootConnection)
                {
                    // In a Hub data source the root cannot be created here, so the cache is reset
                    // and true is returned to signal a change.
                    if (DataSourceManager.IsHub)
                    {
                        //Root cannot be null in Hub, error occurred while migrating or opening vault
                        BusinessManager.LogService.LogSilentError("Trying to migration unexisting root");
                        dataSource.ResetConnectionCache(engine);
                        return true;

                    }
                    else if (dataSource.UserVaultMode && dataSource.IsPrivateVaultMigrationSupported)
                    {
                        // A private vault root is keyed on the repository ID.
                        root = Connection.CreateRoot(engine.RepositoryID.ToGuid());
                        root.RepositoryID = engine.RepositoryID;
                        root.IsPrivate = true;
                        engine.SaveRoot(root, null);
                    }
                    else if (dataSource.VaultMode == VaultMode.Global && dataSource.IsGlobalVaultRootSupported)
                    {
                        // A global vault gets the same root but not marked private.
                        root = Connection.CreateRoot(engine.RepositoryID.ToGuid());
                        root.RepositoryID = engine.RepositoryID;
                        engine.SaveRoot(root, null);
                    }
                    else
                    {
                        Managers.LogManager.LogDebug("Migrating data - root is null", DebugLevel.Info, false);
                        return false;
                    }
                }

                // A root created above is used directly; otherwise the engine's existing root is
                // read.
                if (root == null)
                {
                    root = engine.RootConnection;
                }

                bool hasSubConnectionChanged = false;

                // Sub-entry migration runs on every call, outside the versioned sequence.
                if (engine.DataSource.SupportSubConnectionMigration && ForceMigrate(engine, new MigrateSubConnectionsAction()))
                {
                    hasSubConnectionChanged = true;

                    Managers.LogManager.LogDebug("Migrated sub entries", DebugLevel.Info, false);
                }

                int dataVersion = root.Root.DataVersion;

                // Example: DataVersion 13 with 13 actions means nothing is pending; only the
                // sub-entry result is returned.
                if (dataVersion >= actions.Count)
                {
                    Managers.LogManager.LogDebug("Migrating data - up to date", DebugLevel.Info, false);
                    return hasSubConnectionChanged;
                }

                //Performance timer
                using (DebugStopwatchManager.Create("MigrateDataSource: version 1." + dataVersion, true))
                {
                    // The timer's label carries the starting version, such as 1.5.
                    return ShowMigrationProgressDialog(engine, dataVersion) || hasSubConnectionChanged;
                }
            }
            finally
            {
                // Always unregistered, even after an exception or an early return inside the try.
                engineMigrationInstances.Remove(engine.DataSource.ID);
            }
        }

        /// <summary>
        /// Every action runs on the credentials, and the result is true if any of them changed
        /// something.
        /// </summary>
        public static bool MigrateMyPersonnalCredentials(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            bool result = false;

            foreach (MigrateConnectionAction action in actions)
            {
                if (action.MigrateMyPersonalCredentials(connection))
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Applies one action to the whole internal connection list regardless of data version.
        /// </summary>
        private static bool ForceMigrate(ConnectionEngine engine, MigrateConnectionAction migrate)
        {
            if (migrate != null)
            {
                return migrate.Migrate(engine, engine?.InternalConnectionList.ToArray());
            }

            return false;
        }

        private static bool ShowMigrationProgressDialog(ConnectionEngine engine, int dataVersion)
        {
            // The root is required because it stores the version being advanced.
            if (!engine.HasRootConnection)
            {
                Managers.LogManager.LogDebug("Migrating data - No root, kick out", DebugLevel.Info, false);
                return false;
            }

            BaseConnectionDataSource dataSource = engine.DataSource;
            Connection root = engine.RootConnection;
            // The connection list is read once, so every step works on the same array.
            Connection[] connections = engine.ConnectionsAllNotSorted;
            bool hasChanged = false;

            // The progress maximum is the action count minus one.
            UIService.ShowWaitProgress(string.Format(MsgResources.Migrating), actions.Count - 1, (progressWindow) =>
            {
                try
                {
                    // If versions matches, do not do anything
                    for (int kw = dataVersion + 1; kw <= actions.Count; kw++)
                    {
                        progressWindow?.SetProgress(kw);

                        string version = "1." + kw;

                        progressWindow?.SetMessage(string.Format(MsgResources.MigratingDataContentToVersionX, version));
                        Managers.LogManager.LogDebug(string.Format(MsgResources.MigratingDataContentToVersionX, version), DebugLevel.Info, false);

                        // Each step runs in its own batch, which the finally block ends even if
                        // the action throws.
                        dataSource.BeginBatch();

                        try
                        {
                            // The action runs before the || so it executes even after an earlier
                            // step reported a change.
                            hasChanged = actions[kw - 1].Migrate(engine, connections) || hasChanged;

                            // Stamping after each step means an interrupted run resumes with the
                            // next action instead of repeating finished ones.
                            root.Root.DataVersion = kw;

                            try
                            {
                                dataSource.Engine.SaveRoot(root, null);
                                Managers.LogManager.LogDebug("Migrating data - saving root", DebugLevel.Info, false);
                            }
                            catch (Exception ex2)
                            {
                                // A failed root save is only logged; the loop goes on with the
                                // version already advanced in memory.
                                Managers.LogManager.LogDebugErrorWithoutErrorHandling(ex2);
                            }
                        }
                        finally
                        {
                            dataSource.EndBatch();
                        }
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    // Access and I/O errors stop the remaining steps, and the method then returns
                    // false even if earlier steps changed data; other exceptions are not caught
                    // here.
                    LogManager.LogDebug(ex, false, true);
                    hasChanged = false;
                }
                catch (IOException ex)
                {
                    LogManager.LogDebug(ex, false, true);
                    hasChanged = false;
                }
            }, null);

            // The result is read after ShowWaitProgress returns, so it reflects whatever the
            // callback set by then.
            return hasChanged;
        }
    }
}
