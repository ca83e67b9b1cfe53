using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Caches one ConnectionEngine per data source ID and, inside that, per repository ID, so every
    /// lookup for the same pair returns the same instance.
    /// </summary>
    public static class EngineCurrencyManager
    {
        /// <summary>
        /// Outer key is the data source ID, inner key the repository ID; both levels are only read
        /// or written under engineMappingsLock.
        /// </summary>
        private static readonly Dictionary<Guid, Dictionary<Guid, ConnectionEngine>>
            engineMappings = new Dictionary<Guid, Dictionary<Guid, ConnectionEngine>>();

        private static readonly object engineMappingsLock = new();

        /// <summary>
        /// The engine currently used for data-source based UI actions.
        /// </summary>
        public static ConnectionEngine CurrentUIEngine
        {
            get
            {
                // Private vault wins over global vault, which wins over the current data source,
                // when both managers report being current.
                if (PrivateConnectionManager.IsCurrent)
                    return PrivateVaultEngine;
                else if (GlobalConnectionManager.IsCurrent)
                    return GlobalEngine;
                else
                    return DataSourceEngine;
            }
        }

        /// <summary>
        /// The engine (created when required) for the current datasource
        /// </summary>
        public static ConnectionEngine DataSourceEngine => Engine(ConnectionManager.DataSource);

        /// <summary>
        /// The engine (created when required) for the global vault datasource
        /// </summary>
        public static ConnectionEngine GlobalEngine => Engine(ConnectionManager.DataSource.GlobalVaultDataSource);

        /// <summary>
        /// The engine (created when required) for a the private vault datasource
        /// </summary>
        public static ConnectionEngine PrivateVaultEngine => Engine(PrivateConnectionManager.PrivateDataSource);

        /// <summary>
        /// The engine (created when required) for a specific data source.
        /// This gets the main engine for the the users vault if the data source is a user vault data source.
        /// </summary>
        /// <param name="dataSourceID">The data source ID of the engine to get</param>
        /// <returns>The requested engine with the main repository.</returns>
        public static ConnectionEngine Engine(Guid dataSourceID)
        {
            // Tries a direct data source match first, then falls back to a data source whose user
            // vault has this ID.
            var dataSource = DataSourceManager.DataSources.FirstOrDefault(d => d.ID == dataSourceID);
            if (dataSource != null)
            {
                return Engine(dataSource);
            }

            dataSource = DataSourceManager.DataSources.FirstOrDefault(d => d.UserVaultDataSource?.ID == dataSourceID);

            // Returns null when neither lookup matches, because the private overload returns null
            // for a null data source.
            return Engine(dataSource?.UserVaultDataSource);
        }


        /// <summary>
        /// The engine (created when required) for a specific data source and repository.
        /// </summary>
        /// <param name="dataSourceID">The data source ID of the engine to get</param>
        /// <param name="repositoryID">The repository ID of the engine to get</param>
        /// <returns>The requested engine with the matching repository if any, null otherwise.</returns>
        public static ConnectionEngine Engine(Guid dataSourceID, Guid repositoryID)
        {
            lock (engineMappingsLock)
            {
                // Only reads the cache and never creates an engine, so it returns null for an
                // uncached pair.
                return engineMappings.GetValueOrDefault(dataSourceID)?.GetValueOrDefault(repositoryID);
            }
        }

        /// <summary>
        /// The engine (created when required) for a specific data source and repository.
        /// </summary>
        /// <param name="dataSource">The data source of the engine to get</param>
        /// <param name="repositoryID">The repository ID of the engine to get</param>
        /// <returns>The engine for the data source that has the matching repository, creates it if there is no existing match.</returns>
        public static ConnectionEngine Engine(BaseConnectionDataSource dataSource, Guid repositoryID)
        {
            return Engine(dataSource, repository: null, repositoryID: repositoryID);
        }

        /// <summary>
        /// The engine (created when required) for a specific data source, optionally specifying a repository to load.
        /// </summary>
        /// <param name="dataSource">The data source of the engine to get</param>
        /// <param name="repository">If specified, the repository to use for the created engine.
        /// Leave null to use the main repository of the data source.</param>
        /// <returns>The engine for the data source, either the cached one or a newly created one.</returns>
        public static ConnectionEngine Engine(BaseConnectionDataSource dataSource, RepositoryEntity repository = null)
        {
            return Engine(dataSource, repository, repositoryID: null);
        }

        /// <summary>
        /// Resolves the repository key in a fixed priority: explicit repository, then explicit ID,
        /// then global vault, then the data source's own repository.
        /// </summary>
        private static ConnectionEngine Engine(
            BaseConnectionDataSource dataSource,
            RepositoryEntity repository,
            Guid? repositoryID)
        {
            if (dataSource == null)
                return null;

            // Creation and lookup share one lock so two callers cannot add the same key twice,
            // which Dictionary.Add would reject by throwing.
            lock (engineMappingsLock)
            {
                if (!engineMappings.TryGetValue(dataSource.ID, out var engines))
                {
                    engines = new();
                    engineMappings.Add(dataSource.ID, engines);
                }

                var repositoryIdForCachingEngine = dataSource.RepositoryID.ToGuid();

                if (repository != null)
                {
                    repositoryIdForCachingEngine = repository.ID;
                }
                else if (repositoryID != null)
                {
                    repositoryIdForCachingEngine = repositoryID.Value;
                }
                else if (dataSource.VaultMode == VaultMode.Global)
                {
                    repositoryIdForCachingEngine = RepositoryManager.GlobalRepositoryID;
                }
                else if (dataSource.UserVaultMode || dataSource.Security.IsRepositorySupported)
                {
                    // Gives the same value as the default set above, so this branch leaves the key
                    // unchanged.
                    repositoryIdForCachingEngine = dataSource.RepositoryID.ToGuid();
                }

                if (!engines.TryGetValue(repositoryIdForCachingEngine, out var engine))
                {
                    if (repository == null)
                    {
                        // When the cache holds no repository with this ID, a placeholder with an
                        // empty name is built so the engine still gets a repository.
                        repository = GetRepository(repositoryIdForCachingEngine) ?? new RepositoryEntity()
                        {
                            ID = repositoryIdForCachingEngine,
                            Name = String.Empty,
                        };
                    }

                    engine = new ConnectionEngine(dataSource, repositoryIdForCachingEngine.ToString(), repository);
                    // The engine is cached before the offline settings load, so a later lookup
                    // finds it even if that load fails.
                    engines.Add(repositoryIdForCachingEngine, engine);
                    
                    //Load the rdm.ini settings from offline to the engine if it was not already loaded.
                    ConnectionManager.LoadDataSourceSettingsFromOfflineIfNotYetLoaded(engine);
                }
                else
                {
                    // A cached engine can outlive a data source object with the same ID, so it is
                    // rebound to the instance passed in.
                    if (engine.DataSource != dataSource)
                        engine.SetDataSource(dataSource);

                    repository = GetRepository(repositoryIdForCachingEngine);

                    // A cached engine keeps its current repository when the cache no longer holds
                    // that ID.
                    if (repository != null && engine.Repository != repository)
                    {
                        engine.SetRepository(repository);
                    }
                }

                return engine;

                RepositoryEntity GetRepository(Guid repositoryId)
                {
                    return dataSource.Context.GetRepositoriesFromCache(true, false)
                        .FirstOrDefault(r => r.ID == repositoryId);
                }
            }
        }

        /// <summary>
        /// Tries to find the engine that was used to load the connection and returns it,
        /// if the connection engine is not readily available (it is enqued to load or not loaded),
        /// the default view engine is returned.
        /// </summary>
        /// <param name="connection">The connection to find the engine for</param>
        /// <returns>The engine the connection was loaded with, if available, otherwise the default view engine.</returns>
        public static ConnectionEngine EngineOrDefault(this Connection connection)
        {
            return FromConnection(connection) ?? DataSourceEngine;
        }

        public static ConnectionEngine EngineOrDefault(this IEnumerable<Connection> connections)
        {
            // Only the first connection decides the engine; a null or empty sequence falls back to
            // the data source engine.
            return connections?
                       .FirstOrDefault()?
                       .EngineOrDefault() ?? DataSourceEngine;
        }
        
        public static ConnectionEngine FirstOrDefault(BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
                return null;

            lock (engineMappingsLock)
            {
                var engines = engineMappings
                    .GetValueOrDefault(dataSource.ID)?
                    .Values;

                // Any cached engine for the data source is taken, with no repository preference;
                // with none cached it falls back to dataSource.Engine.
                return engines?.FirstOrDefault() ?? dataSource.Engine;
            }
        }

        public static ConnectionEngine FromConnection(Connection connection)
        {
            // A null connection gives the data source engine rather than null.
            if (connection == null)
                return DataSourceEngine;

            if (connection.IsPrivate)
                return PrivateVaultEngine;

            if (connection.RepositoryID.ToGuid() == RepositoryManager.GlobalRepositoryID)
                return GlobalEngine;

            var engine = DataSourceEngine;
            // Repository IDs are compared as strings with case ignored, so GUID strings differing
            // only in letter case still match.
            if (string.Equals(engine.RepositoryID, connection.RepositoryID, StringComparison.OrdinalIgnoreCase))
                return engine;

            // Without repository support, every entry belongs to the single main engine.
            if (!engine.DataSource.Security.IsRepositorySupported)
                return engine;

            return Engine(engine.DataSource, connection.RepositoryID.ToGuid());
        }

        /// <summary>
        /// Tries to find the engine the tree is drawing from, using the context of the datasource tree,
        /// and falls back to the default datasource engine.
        /// </summary>
        /// <param name="connectionSourceContext"> The context for the actions / data in the current view </param>
        /// <returns>The engine currently viewed, if available - otherwise the default datasource engine.</returns>
        public static ConnectionEngine FromConnectionSourceContext(ConnectionSourceContext connectionSourceContext)
        {
            return connectionSourceContext switch
            {
                ConnectionSourceContext.PrivateTreeView => PrivateVaultEngine,
                ConnectionSourceContext.GlobalTreeView => GlobalEngine,
                _ => DataSourceEngine
            };
        }

        /// <summary>
        /// A null engine becomes the current UI engine; with <paramref name="logWhenNull"/> the missing engine is logged.
        /// </summary>
        public static void AssertNotNull(ref ConnectionEngine engine, bool logWhenNull = false)
        {
            if (engine != null)
                return;
            if (logWhenNull)
                LogManager.LogDebug("No engine given: the current UI engine is used.");
            engine = CurrentUIEngine;
        }

        /// <summary>
        /// A null engine becomes the engine of the view the source shows (private, global or the data source's).
        /// </summary>
        public static void AssertNotNull(ref ConnectionEngine engine, IConnectionSource source)
        {
            engine ??= source != null ? FromConnectionSourceContext(source.ConnectionSourceContext) : CurrentUIEngine;
        }

        //Should only be used when loading a repository in ViewEntriesLoader and Open entries in ConnectionManager.
        public static ConnectionEngine GetEngineToLoad(Guid dataSourceID, Guid repositoryID)
        {
            var engine = Engine(dataSourceID, repositoryID);

            if (engine == null)
            {
                // Searches the configured data sources in options, not DataSourceManager, to find
                // one to create the engine from.
                var dataSource = OptionManager.OptionSensitive.DataSources.FirstOrDefault(d => d.ID == dataSourceID);

                if (dataSource == null)
                    return null;

                engine = Engine(dataSource, repositoryID);
            }

            if (engine == null)
                return null;

            ConnectionManager.LoadConnections(ref engine);
            return engine;
        }
    }
}
