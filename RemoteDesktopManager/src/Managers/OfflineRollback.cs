/*
 * Records offline-engine state at construction, in one of two modes. The context constructor uses
 * the parent data source's meta offline engine and copies its user-override string, both hashes
 * and the user settings. The engine constructor uses a connection engine's offline engine and
 * records that engine, its data source and the offline engine's version bytes. Both public
 * constructors chain to the private one, which stores the offline engine first. Only DataSource
 * and UserSettings can be changed after construction.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class OfflineRollback
    {
        #region Constructors

        public OfflineRollback(ContextSubDataSource context)
            : this(context.Parent.MetaOfflineEngine, true)
        {
            this.DataSource = context.Parent;
        }

        public OfflineRollback(ConnectionEngine engine)
            : this(engine?.OfflineEngine, false)
        {
            this.Engine = engine;

            // With a null engine, DataSource and Version stay unset, and the chained constructor
            // has already left OfflineEngine null.
            if (engine is null)
            {
                return;
            }

            this.DataSource = engine.DataSource;
            this.Version = OfflineEngine.Version;
        }

        private OfflineRollback(BaseOfflineEngine offlineEngine, bool contextMode)
        {
            if (offlineEngine == null)
            {
                return;
            }

            this.OfflineEngine = offlineEngine;

            // Engine mode stops here, so the override and settings values are captured only by the
            // context constructor.
            if (!contextMode)
            {
                return;
            }

            this.UserOverrides = offlineEngine.UserOverrides;
            this.UserOverridesHash = offlineEngine.UserOverridesHash;
            this.UserOverridesHashOriginal = offlineEngine.UserOverridesHashOriginal;
            // The null-conditional chain leaves UserSettings null when there is no security info
            // or custom security.
            this.UserSettings = offlineEngine.SecurityInfoObject?.CustomSecurity?.UserSettings;
        }

        #endregion

        #region Properties

        public BaseConnectionDataSource DataSource { get; set; }

        public DataSourceUserSettings UserSettings { get; set; }

        public ConnectionEngine Engine { get; private set; }

        public BaseOfflineEngine OfflineEngine { get; private set; }

        public string PrivateConnections { get; private set; }

        public string UserOverrides { get; private set; }

        public string UserOverridesHash { get; private set; }

        public string UserOverridesHashOriginal { get; private set; }

        public byte[] Version { get; private set; }

        #endregion
    }
}
