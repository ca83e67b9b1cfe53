/*
 * Carries up to three string ids (data source, repository and connection) so a connection context
 * can be passed through a Bundle or an Intent and resolved later. Create overloads fill different
 * subsets, and the two GetConnectionEngineInjectorFrom methods rebuild an injector from the same
 * three keys that the CreateConnectionEngineInjector methods write. Engine and Connection resolve
 * lazily on first access and cache what they find. Connection depends on Engine, so it always
 * searches whichever engine was resolved. Equality compares only the ids.
 */
using System;
using Android.Content;
using Android.OS;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils.Android;

namespace Client.Model
{
    public class ConnectionEngineInjector
    {
        #region members
        /// <summary>
        /// Both the Bundle and the Intent paths use these same keys, so each format reads back what
        /// the other writes.
        /// </summary>
        private const string BUNDLE_KEY_DATASOURCE_ID = "PROVIDER_DATASOURCE_ID";
        private const string BUNDLE_KEY_REPOSITORY_ID = "PROVIDER_REPOSITORY_ID";
        private const string BUNDLE_KEY_CONNECTION_ID = "PROVIDER_CONNECTION_ID";

        /// <summary>
        /// A null id means the value was not supplied.
        /// </summary>
        private string injectedDatasourceID = null;
        private string injectedRepositoryID = null;
        private string injectedConnectionID = null;

        /// <summary>
        /// These caches are filled on first access and never reset, so changing the ids afterwards
        /// does not change an engine that is already resolved.
        /// </summary>
        private Connection connection = null;
        private ConnectionEngine engine = null;
        #endregion

        #region properties
        public Connection Connection
        {
            get
            {
                // A null result is not cached, so the lookup repeats on each access until a
                // connection is found.
                if (connection == null)
                {
                    connection = Engine.FindConnection(injectedConnectionID);
                }
                return connection;
            }
        }

        public ConnectionEngine Engine
        {
            get
            {
                // A null or malformed id fails to parse and leaves the default Guid. This parsing
                // runs on every access, even once the engine is cached.
                Guid.TryParse(injectedDatasourceID, out Guid dsID);
                Guid.TryParse(injectedRepositoryID, out Guid repoID);
                // The lookup order is: the exact data source and repository pair, then the data
                // source alone, then the current UI engine with a logged error. Each step runs
                // only while engine is still null.
                if (engine == null)
                {
                    engine = EngineCurrencyManager.Engine(dsID, repoID);
                }

                if (engine == null)
                {
                    engine = EngineCurrencyManager.Engine(dsID);
                }

                if (engine == null)
                {
                    LogManager.LogSilentError("Engine in EngineInjector is null, please investigate how this is happening", true);
                    engine = EngineCurrencyManager.CurrentUIEngine;
                }

                return engine;
            }
        }
        #endregion

        #region constructors
        /// <summary>
        /// The ids are stored as given, with no check of their format.
        /// </summary>
        public ConnectionEngineInjector(string injectedDatasourceId = null, string injectedRepositoryId = null, string injectedConnectionId = null)
        {
            injectedDatasourceID = injectedDatasourceId;
            injectedRepositoryID = injectedRepositoryId;
            injectedConnectionID = injectedConnectionId;
        }

        public static ConnectionEngineInjector Create(string conId) => new ConnectionEngineInjector(null, null, conId);
        public static ConnectionEngineInjector Create(Connection connection) => new ConnectionEngineInjector(null, null, connection.ID.ToString());
        /// <summary>
        /// The engine's repository id is passed as it is, and no connection id is set.
        /// </summary>
        public static ConnectionEngineInjector Create(ConnectionEngine connectionEngine) => new ConnectionEngineInjector(connectionEngine.DataSourceID.ToString(), connectionEngine.RepositoryID, null);
        public static ConnectionEngineInjector Create(ConnectionEngine connectionEngine, string conId) => new ConnectionEngineInjector(connectionEngine.DataSourceID.ToString(), connectionEngine.RepositoryID, conId);
        public static ConnectionEngineInjector Create(ConnectionEngine connectionEngine, Connection connection) => new ConnectionEngineInjector(connectionEngine.DataSourceID.ToString(), connectionEngine.RepositoryID, connection.ID.ToString());
        public static ConnectionEngineInjector Create(string datasourceID, string repositoryID) => new ConnectionEngineInjector(datasourceID, repositoryID, null);
        public static ConnectionEngineInjector Create(string datasourceID, string repositoryID, string connectionID) => new ConnectionEngineInjector(datasourceID, repositoryID, connectionID);

        /// <summary>
        /// This returns null for a null bundle or when all three keys are missing or null. A bundle
        /// with any one id yields an injector whose other ids are null.
        /// </summary>
        public static ConnectionEngineInjector GetConnectionEngineInjectorFromBundle(Bundle bundle)
        {
            if (bundle == null)
            {
                return null;
            }
            var injector = new ConnectionEngineInjector(null, null, null);
            injector.injectedDatasourceID = bundle.GetStringSafe(BUNDLE_KEY_DATASOURCE_ID, null);
            injector.injectedRepositoryID = bundle.GetStringSafe(BUNDLE_KEY_REPOSITORY_ID, null);
            injector.injectedConnectionID = bundle.GetStringSafe(BUNDLE_KEY_CONNECTION_ID, null);
            if (injector.injectedDatasourceID == null && injector.injectedRepositoryID == null && injector.injectedConnectionID == null)
            {
                return null;
            }
            return injector;
        }


        /// <summary>
        /// This mirrors the Bundle version for Intent extras, including returning null when all
        /// three are absent.
        /// </summary>
        public static ConnectionEngineInjector GetConnectionEngineInjectorFromIntent(Intent intent)
        {
            if (intent == null)
            {
                return null;
            }
            var injector = new ConnectionEngineInjector(null, null, null);
            injector.injectedDatasourceID = intent.GetStringExtra(BUNDLE_KEY_DATASOURCE_ID);
            injector.injectedRepositoryID = intent.GetStringExtra(BUNDLE_KEY_REPOSITORY_ID);
            injector.injectedConnectionID = intent.GetStringExtra(BUNDLE_KEY_CONNECTION_ID);
            if (injector.injectedDatasourceID == null && injector.injectedRepositoryID == null && injector.injectedConnectionID == null)
            {
                return null;
            }
            return injector;
        }
        #endregion

        /// <summary>
        /// The three id strings are compared ordinally, and the cached engine and connection are
        /// ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ConnectionEngineInjector;
            if (other == null)
            {
                return false;
            }
            return this.injectedDatasourceID == other.injectedDatasourceID && this.injectedConnectionID == other.injectedConnectionID && this.injectedRepositoryID == other.injectedRepositoryID;
        }

        /// <summary>
        /// All three keys are written even when null, so reading them back returns the same nulls.
        /// The given bundle is changed in place and must not be null.
        /// </summary>
        public Bundle CreateConnectionEngineInjectorBundle(Bundle bundle)
        {
            bundle.PutString(BUNDLE_KEY_DATASOURCE_ID, this.injectedDatasourceID);
            bundle.PutString(BUNDLE_KEY_REPOSITORY_ID, this.injectedRepositoryID);
            bundle.PutString(BUNDLE_KEY_CONNECTION_ID, this.injectedConnectionID);
            return bundle;
        }

        /// <summary>
        /// Like the Bundle version, this writes all three extras into the given intent and returns
        /// it.
        /// </summary>
        public Intent CreateConnectionEngineInjectorIntent(Intent intent)
        {
            intent.PutExtra(BUNDLE_KEY_DATASOURCE_ID, this.injectedDatasourceID);
            intent.PutExtra(BUNDLE_KEY_REPOSITORY_ID, this.injectedRepositoryID);
            intent.PutExtra(BUNDLE_KEY_CONNECTION_ID, this.injectedConnectionID);
            return intent;
        }
    }
}
