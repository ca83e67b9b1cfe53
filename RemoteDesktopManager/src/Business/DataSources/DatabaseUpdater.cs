using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Brings a database data source's schema to the newest version by running the upgrade steps above
    /// the version stored in its DatabaseInfo table. Actions starts empty: a data source adds its own
    /// steps (the SQLite one its schema, as the version-0 init script).
    /// </summary>
    public class DatabaseUpdater
    {
        private readonly IDatabaseUpdater dataSource;

        public DatabaseUpdater(IDatabaseUpdater dataSource)
        {
            this.dataSource = dataSource;
        }

        public List<DatabaseUpgradeAction> Actions { get; } = new List<DatabaseUpgradeAction>();

        /// <summary>The version stored in DatabaseInfo; 0 when the table can't be read.</summary>
        public int DatabaseVersion
        {
            get
            {
                try
                {
                    return this.dataSource.ExecuteScalar<int>($"SELECT DatabaseVersion FROM {this.dataSource.SQLTablePrefix}DatabaseInfo");
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex);
                    return 0;
                }
            }
        }

        public int UpgradeActionCount => this.PendingActions(this.DatabaseVersion).Count;

        public bool IsUpgradeRequired => this.UpgradeActionCount > 0;

        /// <summary>The script run before Upgrade, on an empty database: the first step's, if any.</summary>
        public string DBScriptInit => this.Actions.Where(a => a.Version == 0).Select(a => a.Script).FirstOrDefault() ?? "SELECT 1";

        /// <summary>Every step's script, in order, for the log viewer.</summary>
        public string DBScriptFullUpgrade => string.Join(Environment.NewLine, this.Actions.OrderBy(a => a.Version).Select(a => a.Script));

        public bool Upgrade(bool silent = false, Action<string> logInfo = null)
        {
            var pending = this.PendingActions(this.DatabaseVersion);
            if (pending.Count > 0 && !silent && !this.dataSource.UpgradeConfirmationPrompt())
                return false;

            if (pending.Count > 0)
                this.dataSource.ShowWaitProgress(silent);
            try
            {
                foreach (var action in pending)
                {
                    try
                    {
                        logInfo?.Invoke($"{action.Version}");
                        this.dataSource.ExecuteNonQuery(action.Script);
                        this.dataSource.ExecuteNonQuery($"UPDATE {this.dataSource.SQLTablePrefix}DatabaseInfo SET DatabaseVersion = @Version", new[] { this.dataSource.CreateParameter("@Version", action.Version) });
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogError(ex);
                        this.dataSource.ShowUpgradeError(ex, action);
                        return false;
                    }
                }
            }
            finally
            {
                if (pending.Count > 0)
                    UIManager.HideWaitProgress();
            }

            this.dataSource.DatabaseVersionInit(this.DatabaseVersion);
            return true;
        }

        private List<DatabaseUpgradeAction> PendingActions(int version) => this.Actions.Where(a => a.Version > version).OrderBy(a => a.Version).ToList();
    }
}
