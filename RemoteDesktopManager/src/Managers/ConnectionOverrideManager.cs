using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ConnectionOverrideManager
    {
        /// <summary>
        /// List of connections local overrides
        /// </summary>
        private static readonly List<BaseConnectionOverride> connectionLocalOverrides = new List<BaseConnectionOverride>(); 
        
        /// <summary>
        /// Start the edit of an override and return the new override.
        /// </summary>
        /// <param name="connection">Connection where to apply the override.</param>
        /// <param name="connectionOverride">Current override</param>
        /// <param name="connectionOverrideResult">Result connection override applied.</param>
        /// <returns>IF override was configured</returns>
        public static bool TryEditConnectionDataEntryOverride(Connection connection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode, out BaseConnectionOverride connectionOverrideResult)
        {
            connectionOverrideResult = UIService.ShowDataEntryOverrideView(connection, connectionOverride, overrideMode);
            return connectionOverrideResult != null;
        }
        
        /// <summary>
        /// Start the edit of an override and return the new override.
        /// </summary>
        /// <param name="connection">Connection where to apply the override.</param>
        /// <param name="connectionOverride">Current override</param>
        /// <param name="connectionOverrideResult">Result connection override applied.</param>
        /// <returns>IF override was configured</returns>
        public static bool TryEditConnectionGroupOverride(Connection connection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode, out BaseConnectionOverride connectionOverrideResult)
        {
            connectionOverrideResult = UIService.ShowGroupOverrideView(connection, connectionOverride, overrideMode);
            return connectionOverrideResult != null;

        }

        /// <summary>
        /// Start the edit of an override and return the new override.
        /// </summary>
        /// <param name="connection">Connection where to apply the override.</param>
        /// <param name="connectionOverride">Current override</param>
        /// <param name="connectionOverrideResult">Result connection override applied.</param>        
        /// <returns>IF override was configured</returns>
        public static bool TryEditConnectionOverride(Connection connection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode, bool supportPamCredentials, out BaseConnectionOverride connectionOverrideResult)
        {
            connectionOverrideResult = UIService.ShowConnectionOverrideView(connection, connectionOverride, overrideMode, supportPamCredentials);
            return connectionOverrideResult != null;
        }

        /// <summary>
        /// Ask to user if they want to migrate data, merge or delete old settings.
        /// </summary>
        /// <returns>-1 if cancelled, otherwise the index of the chosen action.</returns>
        public static int PromptForMergeAction()
        {
            bool cancelled;
            int result;
            (cancelled, result) = UIService.ShowXYZCancelMessage(ImageResources.GetSvgLargeImage(SvgNames.Warning, ImagePaletteType.Palette, ImageEffect.None), MsgResources.SomeUserSpecificSettingsWereFoundInTheOldFormat, UIResources.lblCancel, new[] { UIResources.butMergeAndDelete, UIResources.butMerge, UIResources.lblDelete });
            return cancelled ? -1 : result;
        }
       
        #region Static Methods
        /// <summary>
        /// Expose all local override
        /// </summary>
        public static BaseConnectionOverride[] ConnectionLocalOverrides => connectionLocalOverrides.ToArray();

        /// <summary>
        /// Generate a string to save all the local connection overrides
        /// </summary>
        public static string ConnectionLocalOverridesSaverString
        {
            // An empty list saves as an empty string, and the setter treats an empty string as no
            // overrides, so the empty state survives a save and load cycle.
            get => connectionLocalOverrides.Count == 0 ? string.Empty : ConnectionOverrideSaver.ToStringObfuscated(connectionLocalOverrides);
            set
            {
                // The list is cleared before parsing, so any value, including null or empty,
                // replaces the current overrides, not merges with them.
                connectionLocalOverrides.Clear();
                if (string.IsNullOrEmpty(value))
                    return;

                ConnectionOverrideSaver overrideRepository = ConnectionOverrideSaver.FromObfuscatedString(value);
                overrideRepository.Fill(connectionLocalOverrides);
            }
        }

        /// <summary>
        /// Check if the user can apply a connection override
        /// </summary>
        public static bool IsConnectionUserOverrideSupported => ConnectionManager.DataSource.Security.IsConnectionUserOverrideSupported;

        /// <summary>
        /// Save a Connection Local Override, if the override is empty it is removed if it exists.
        /// </summary>
        /// <param name="connectionOverride"> Connection override configured. Can be empty to reset. </param>
        public static void AddConnectionLocalOverride(BaseConnectionDataSource dataSource, Connection connection, BaseConnectionOverride connectionOverride, OverrideMode overrideMode)
        {
            var isEmpty = connectionOverride.IsEmpty;

            // The existing override for this connection is always removed first, so at most one
            // local override per connection and repository stays in the list. The empty flag is
            // passed as the logging flag, so removal is logged only when resetting, and only for
            // user-specific mode.
            DoRemoveConnectionOverride(dataSource, connection.ID, connection.RepositoryID.ToGuid(), connectionLocalOverrides,overrideMode,isEmpty);

            // An empty override is never stored; passing one acts as a reset of the local
            // override.
            if (!isEmpty)
            {
                // The ID and repository are stamped from the connection, so
                // DoRemoveConnectionOverride can match this entry next time.
                connectionOverride.ConnectionID = connection.ID;
                connectionOverride.RepositoryID = connection.RepositoryID;
                connectionLocalOverrides.Add(connectionOverride);
            }

            // Saves even when nothing was removed or added, rewriting the sensitive options each
            // call.
            SaveConnectionLocalOverrides();
        }

        /// <summary>
        /// Add a local override or a user specific settings in the cache.
        /// </summary>
        public static void AddConnectionOverrideToCache(BaseConnectionOverride connectionOverride, OverrideMode overrideMode, BaseConnectionDataSource dataSource)
        {
            switch (overrideMode)
            {
                case OverrideMode.UserSpecificSettings:
                    dataSource.Context.UserOverride.AddToCache(connectionOverride);
                    break;
                case OverrideMode.LocalOverride:
                    // Added without removing an existing entry for the same connection, so calling
                    // this twice leaves duplicates; AddConnectionLocalOverride is the path that
                    // replaces.
                    connectionLocalOverrides.Add(connectionOverride);
                    break;
            }
        }

        /// <summary>
        /// Combine connection with overrides.
        /// </summary>
        /// <param name="mode">Override no applied if mode is not supported.</param>
        public static void ApplyOverride(Connection connection, OverrideMode mode, bool applyCredentials, ConnectionEngine engine = null)
        {
            // Connections that disable user-specific settings never receive any override, in
            // either mode.
            if (connection == null || connection.DisableUserSpecificSettings)
                return;

            if (engine == null)
                engine = EngineCurrencyManager.EngineOrDefault(connection);

            var customSettings = engine.Context.UserOverride.GetConnectionOverride(connection, mode);
            if (customSettings == null)
                return;

            connection.ApplyOverride(customSettings, applyCredentials);
        }

        /// <summary>
        /// True if a local override is enabled, User specific settings and local override cannot be enabled at same time.
        /// </summary>
        public static bool ConnectionLocalOverrideEnabled(ConnectionEngine engine = null)
        {
            if (engine == null)
                engine = EngineCurrencyManager.CurrentUIEngine;

            // Local overrides are never enabled while a PAM vault is current or for the global
            // engine; support is read from the default engine's data source. Like the user check
            // below, it returns false when no UI engine exists.
            return engine != null && !PamVaultManager.IsCurrent && !engine.IsGlobal && engine.DefaultEngine.DataSource.Feature.LocalOverride.IsSupported;
        }

        /// <summary>
        /// True if data source support user specific settings data.
        /// </summary>
        public static bool ConnectionUserOverrideEnabled(ConnectionEngine engine = null)
        {
            if (engine == null)
                engine = EngineCurrencyManager.CurrentUIEngine;

            // Also false in user vault mode, and offline only when offline edit is allowed.
            // Returns false instead of throwing when no UI engine exists.
            return engine != null && engine.DataSource.Security.IsConnectionUserOverrideSupported && !engine.DataSource.UserVaultMode && (!engine.IsOffline || engine.AllowOfflineEdit) && !PamVaultManager.IsCurrent && !engine.IsGlobal;
        }

        /// <summary>
        /// Start the local override view to edit it.
        /// This method refresh the dashboard and the main form if the override changed.
        /// </summary>
        public static void EditConnectionOverride(Connection currentConnection, OverrideMode overrideMode, ConnectionEngine engine = null)
        {
            if (engine == null)
                engine = EngineCurrencyManager.EngineOrDefault(currentConnection);

            var customSettings = engine.Context.UserOverride.GetConnectionOverride(currentConnection, overrideMode);

            // Any mode other than local or user-specific maps to None and is passed to the view
            // unchanged.
            ConnectionOverrideMode connectionOverrideMode = ConnectionOverrideMode.None;
            switch (overrideMode)
            {
                case OverrideMode.LocalOverride:
                    connectionOverrideMode = ConnectionOverrideMode.LocalOverride;
                    break;
                case OverrideMode.UserSpecificSettings:
                    connectionOverrideMode = ConnectionOverrideMode.UserSpecificSettings;
                    break;
            }

            // Computed once before the branch because it decides both whether the view offers PAM
            // credentials and whether PAM fields are stripped from the result afterwards.
            bool hasPamFeature = PAMManager.ConnectionSupportsPamCredentials(currentConnection, engine.DataSource, PamAvailableApplicationContext.AtRuntime, true) == PamApplicationContextVerificationResult.Valid;
            
            switch (currentConnection.ConnectionType)
            {
                case ConnectionType.Group:
                    {

                        if (!TryEditConnectionGroupOverride(currentConnection, customSettings, connectionOverrideMode, out BaseConnectionOverride overrideResult))
                            return;

                        if (!hasPamFeature)
                        {
                            overrideResult.PamCredentialId = string.Empty;
                            overrideResult.PamCredentialVaultId = string.Empty;
                            overrideResult.PamCredentialName = string.Empty;
                            // Without PAM support on this data source, the PAM credential fields
                            // are blanked so the saved override keeps no PAM reference. A
                            // credential link equal to this fixed ID is cleared too, while any
                            // other credential link is kept as chosen.
                            if (overrideResult.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE")
                                overrideResult.CredentialConnectionID = string.Empty;
                        }

                        // AssignProperties is called on the edited result with the previous
                        // override as input, after the PAM cleanup; customSettings may be null
                        // here for groups.
                        overrideResult.AssignProperties(customSettings);

                        // Stored through the engine's own context, not the current data source, so
                        // an override edited on a non-current engine lands in that engine's store.
                        engine.Context.UserOverride.AddConnectionOverride(currentConnection, overrideResult, overrideMode);
                        break;
                    }
                case ConnectionType.SmartGroup:
                    {
                        // A smart group with no override yet starts from an empty override. When
                        // one already exists, OverrideCredential is forced on before the view
                        // opens, so the credential block below runs whenever the override has a
                        // credential connection.
                        if (customSettings == null)
                            customSettings = new BaseConnectionOverride();
                        else
                            customSettings.OverrideCredential = true;

                        if (customSettings.OverrideCredential && customSettings.CredentialsConnection != null)
                        {
                            // Only reached when credentials are overridden and a linked credential
                            // connection is set. The link is replaced by this fixed ID plus a copy
                            // of that connection's credentials, and the link object is dropped, so
                            // the edit view gets the credentials inline and not the reference.
                            customSettings.CredentialConnectionID = "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA";
                            customSettings.Credentials = customSettings.CredentialsConnection.Credentials;
                            customSettings.CredentialsConnection = null;
                        }

                        if (!TryEditConnectionOverride(currentConnection, customSettings, connectionOverrideMode, hasPamFeature, out BaseConnectionOverride overrideResult))
                            return;

                        if (!hasPamFeature)
                        {
                            overrideResult.PamCredentialId = string.Empty;
                            overrideResult.PamCredentialVaultId = string.Empty;
                            overrideResult.PamCredentialName = string.Empty;
                            if (overrideResult.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE")
                                overrideResult.CredentialConnectionID = string.Empty;
                        }

                        overrideResult.AssignProperties(customSettings);

                        engine.Context.UserOverride.AddConnectionOverride(currentConnection, overrideResult, overrideMode);
                        break;
                    }
                default:
                    // Every type other than Group and SmartGroup comes here; only DataEntry gets
                    // the data-entry view, all others use the generic connection override view
                    // with the PAM flag.
                    if (currentConnection.ConnectionType == ConnectionType.DataEntry)
                    {
                        if (!TryEditConnectionDataEntryOverride(currentConnection, customSettings, connectionOverrideMode, out BaseConnectionOverride overrideResult))
                            return;

                        if (!hasPamFeature)
                        {
                            overrideResult.PamCredentialId = string.Empty;
                            overrideResult.PamCredentialVaultId = string.Empty;
                            overrideResult.PamCredentialName = string.Empty;
                            if (overrideResult.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE")
                                overrideResult.CredentialConnectionID = string.Empty;
                        }

                        overrideResult.AssignProperties(customSettings);

                        engine.Context.UserOverride.AddConnectionOverride(currentConnection, overrideResult, overrideMode);
                    }
                    else
                    {
                        if (!TryEditConnectionOverride(currentConnection, customSettings, connectionOverrideMode, hasPamFeature, out BaseConnectionOverride overrideResult))
                            return;
                        
                        if (!hasPamFeature)
                        {
                            overrideResult.PamCredentialId = string.Empty;
                            overrideResult.PamCredentialVaultId = string.Empty;
                            overrideResult.PamCredentialName = string.Empty;
                            if (overrideResult.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE")
                                overrideResult.CredentialConnectionID = string.Empty;
                        }

                        overrideResult.AssignProperties(customSettings);                                                

                        engine.Context.UserOverride.AddConnectionOverride(currentConnection, overrideResult, overrideMode);
                    }

                    break;
            }
            
            // Runs only when the edit view returned a result; each cancel path above returns
            // first, so a cancelled edit refreshes nothing.
            RefreshDashboardAndMainForm(new[] {currentConnection},engine);
        }

        

        /// <summary>
        /// True if a Credentials override exists.
        /// </summary>
        /// <param name="mode">Connection settings override mode.</param>
        public static bool HasCredentialsOverride(Connection connection, ContextSubDataSource context, OverrideMode mode = OverrideMode.User)
        {
            var connectionOverride = context.UserOverride.GetConnectionOverride(connection, mode);
            return connectionOverride != null && connectionOverride.OverrideCredential;
        }

        /// <summary>
        /// True if an override exists.
        /// </summary>
        /// <param name="mode">Connection settings override mode.</param>
        public static bool HasOverride(Connection connection, ContextSubDataSource context, OverrideMode mode = OverrideMode.User)
        {
            var connectionOverride = context.UserOverride.GetConnectionOverride(connection, mode);
            return connectionOverride != null;
        }

        /// <summary>
        /// Merge local connection overrides..
        /// </summary>        
        public static void MergeConnectionLocalOverridesSaverString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return;

            ConnectionOverrideSaver overrideRepository = ConnectionOverrideSaver.FromObfuscatedString(value);
            // Unlike the setter above, the current list is kept and the parsed overrides are
            // merged into it. Nothing is saved here; the caller must save.
            overrideRepository.Merge(connectionLocalOverrides);
        }

        /// <summary>
        /// Migrates old settings from a previous version of RDM.
        /// </summary>
        public static void MigrateLocalOverrideToSensitive()
        {
            // Moves the value only when present, then nulls the old option, so running this again
            // does nothing. Neither option store is saved here.
            if (!string.IsNullOrWhiteSpace(OptionManager.OptionExtension.ConnectionLocalOverrides))
            {
                OptionManager.OptionSensitive.ConnectionLocalOverrides = OptionManager.OptionExtension.ConnectionLocalOverrides;
                OptionManager.OptionExtension.ConnectionLocalOverrides = null;
            }
        }

        /// <summary>
        /// Update a section of the FrmMain and the dashboard, this method is lighter than doing a complete refresh.
        /// </summary>
        /// <param name="connections">Array of connection to update, if null or empty, all connections are updated.</param>
        /// <param name="engine">Engine of the connections</param>
        public static void RefreshDashboardAndMainForm(Connection[] connections, ConnectionEngine engine = null)
        {
            // With no connections and no engine there is nothing to scope the refresh to, so it
            // returns; with only an engine, every connection of that engine is reset.
            if (ArrayUtils.IsNullOrEmpty(connections) && engine == null)
                return;

            if (engine == null)
                engine = EngineCurrencyManager.CurrentUIEngine;

            // If some connections need to be refreshed
            if (!ArrayUtils.IsNullOrEmpty(connections))
            {
                // Check if connections selected is a Shortcut
                if (connections.Any(c => c.IsShortcut))
                {
                    // For shortcuts, the matching is done against the engine's list by ID, so
                    // every connection sharing an ID with a selected one is reset, not only the
                    // passed instances.
                    engine.InternalConnectionList.Sort(false);

                    engine.InternalConnectionList.ToArray().Where(c => connections.Any(d => d.ID == c.ID)).ForEach(c => c.ResetOverrideMode());
                }
                else
                    connections.ForEach(c => c.ResetOverrideMode());
            }
            else
            {
                engine.InternalConnectionList.ToArray().ForEach(c => c.ResetOverrideMode());
            }
            // Set before the refresh so the main form rebuilds the connection view even if the
            // list is unchanged.
            UIManager.FrmMain.ForceRefreshConnectionView = true;

            // Offline engines skip the full connection reload and only redraw the main form's
            // view.
            if (!engine.IsOffline)
            {
                ActionManager.RefreshConnections(false, engine: engine, mode: RefreshConnectionsMode.Normal);
            }
            else
            {
                ((IConnectionSource)UIManager.FrmMain).RefreshView(false);
            }

            ActionManager.RefreshDashboard();

        }

        /// <summary>
        /// Remove override of a specific connection
        /// </summary>
        public static void RemoveUserOverride(BaseConnectionDataSource dataSource, Connection currentConnection, OverrideMode mode, bool refreshDashboardAndMainForm = true)
        {
            if (currentConnection == null)
                return;

            switch(mode)
            {
                case OverrideMode.LocalOverride:
                    // Logging is off here, so an explicit removal never writes the
                    // removed-settings log entry.
                    if (dataSource == null)
                        dataSource = ConnectionManager.DataSource;
                    DoRemoveConnectionOverride(dataSource, currentConnection.ID, currentConnection.RepositoryID.ToGuid(), connectionLocalOverrides, mode, false);
                    SaveConnectionLocalOverrides();
                    break;
                case OverrideMode.UserSpecificSettings:
                {
                    if (dataSource == null)
                        dataSource = ConnectionManager.DataSource;
                   
                    var context = dataSource.Context.UserOverride;                    
                    context.RemoveUserOverride(currentConnection);
                    // The refresh is held back while the override context is in a batch;
                    // user-specific mode returns here so the refresh below does not run twice.
                    if (!context.IsInBatch && refreshDashboardAndMainForm)
                        RefreshDashboardAndMainForm(new[] { currentConnection });

                    return;
                }
                // Any other mode does nothing and never refreshes.
                default:
                    return;            
            }

            if(refreshDashboardAndMainForm)
                RefreshDashboardAndMainForm(new[] { currentConnection }); 
        }

        /// <summary>
        /// Save the connection local override.
        /// </summary>
        public static void SaveConnectionLocalOverrides()
        {
            OptionManager.OptionSensitive.ConnectionLocalOverrides = ConnectionLocalOverridesSaverString;
            OptionManager.SaveOptionsSensitive();
        }

        /// <summary>
        /// Set the local overrides. If the array is empty or null, the data will be removed.
        /// </summary>
        public static void SetLocalConnectionOverrides(BaseConnectionOverride[] localOverrides)
        {
            // A null or empty array clears every local override, and the empty state is saved.
            connectionLocalOverrides.Clear();
            if (!ArrayUtils.IsNullOrEmpty(localOverrides))
                connectionLocalOverrides.AddRange(localOverrides);

            SaveConnectionLocalOverrides();
        }

        /// <summary>
        /// Remove the user override or local connection override of the connection
        /// </summary>
        internal static BaseConnectionOverride DoRemoveConnectionOverride(BaseConnectionDataSource dataSource, Guid connectionID, Guid? repositoryID, List<BaseConnectionOverride> overrides, OverrideMode overrideMode, bool logRemovedOverride)
        {
            BaseConnectionOverride connectionOverride = null;
            // Iterates backwards so Remove inside the loop does not skip entries. All matches are
            // removed, not just the first; the last one removed, which is the lowest index, is
            // returned, or null when none matched.
            for (int i = overrides.Count - 1; i >= 0; i--)
            {
                var local = overrides[i];
                
                if (local.ConnectionID != connectionID)
                    continue;

                // On a hub, an override with a repository ID only matches when it equals the given
                // repository, compared case-insensitively. Overrides without a repository ID, or
                // on non-hub sources, match on connection ID alone. A null repositoryID becomes an
                // empty string here and so matches no override that has a repository ID.
                if (dataSource.IsHub && !string.IsNullOrEmpty(local.RepositoryID) && !string.Equals(local.RepositoryID, repositoryID.ToString(), StringComparison.OrdinalIgnoreCase))
                    continue;

                overrides.Remove(local);
                
                connectionOverride = local;
                // Only used for logging; a connection missing from the engine still has its
                // override removed.
                Connection connectionToUpdate = dataSource.Engine.FindConnection(connectionID);
                
                if (connectionToUpdate != null && logRemovedOverride && overrideMode == OverrideMode.UserSpecificSettings)
                    LogManager.LogConnectionRemovedUserSpecificSettings(connectionToUpdate);
            }

            return connectionOverride;
        }
        #endregion

        #region User Override
        /// <summary>
        /// User specific settings of the current VaultDataSource.
        /// </summary>
        public static string ConnectionUserOverridesSaverString
        {
            get => ConnectionManager.DataSource.Context.UserOverride.ConnectionUserOverridesSaverString;
            set => ConnectionManager.DataSource.Context.UserOverride.ConnectionUserOverridesSaverString = value;
        }

        /// <summary>
        /// Specify an override for this connection. override it if already exist.
        /// </summary>
        public static void AddConnectionOverride(Connection connection, BaseConnectionOverride connectionOverride, OverrideMode overrideMode)
        {
            ConnectionManager.DataSource.Context.UserOverride.AddConnectionOverride(connection, connectionOverride, overrideMode);
        }
        
        /// <summary>
        /// Return the user override from the specified connection, if any.
        /// </summary>
        public static BaseConnectionOverride GetConnectionOverride(Connection connection, OverrideMode mode)
        {
            return ConnectionManager.DataSource.Context.UserOverride.GetConnectionOverride(connection, mode);
        }

        /// <summary>
        /// Get connection setting override mode of the connection from the current UI datasource
        /// </summary>
        public static ConnectionSettingOverrideMode GetOverrideMode(Connection connection)
        {
            // Any missing engine, context or override store gives None instead of throwing.
            return EngineCurrencyManager.EngineOrDefault(connection)?.Context?.UserOverride?.GetOverrideMode(connection) ?? ConnectionSettingOverrideMode.None;
        }


        #endregion
        
    }
}
