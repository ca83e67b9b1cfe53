using System;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// What a DatabaseUpdater needs from the database data source it upgrades.
    /// </summary>
    public interface IDatabaseUpdater
    {
        string SQLTablePrefix { get; }

        T ExecuteScalar<T>(string sql);

        int ExecuteNonQuery(string sql);

        int ExecuteNonQuery(string sql, IDbDataParameter[] parameters);

        IDbDataParameter CreateParameter(string name, object value);

        void DatabaseVersionInit(int dbVersion);

        bool UpgradeConfirmationPrompt();

        void ShowWaitProgress(bool silent);

        void ShowUpgradeError(Exception ex, DatabaseUpgradeAction action);
    }
}
