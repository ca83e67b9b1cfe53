/*
 * Stores a data source's dashboard vault layout as a single XML file in that data source's local
 * app data directory. Add and edit both overwrite the file, delete removes it, and the
 * vault-layout getter reads it back. The user, layout and vault IDs passed in are never used, so
 * each data source holds exactly one layout.
 */
using System;
using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class DashboardSubDataSource : SubDataSource
    {
        /// <summary>
        /// Layouts are saved to local app data, not to the database.
        /// </summary>
        public virtual bool IsLocalAppDataSave { get; } = true;
        public virtual bool IsLocalDatabaseSave { get; } = false;
        public virtual bool IsOfflineEditSupported { get; } = true;
        public virtual bool IsSupported { get; } = true;

        const string DashboardLayoutFileName = "LocalDashboardLayout.xml";

        /// <summary>
        /// Recomputed from Parent on each access.
        /// </summary>
        string DataSourceLocalAppData => FileManager.GetLocalAppDataDataSourceDirectory(Parent);

        public virtual void AddDashboardVaultLayout(global::RemoteDesktopManager.Business.Shared.Dashboard.DashboardWidgetVaultLayout widgetVaultLayout, Guid userID)
        {
            AddWidgetLayoutToAppData(widgetVaultLayout);

        }

        public virtual void DeleteDashboardVaultLayout(Guid layout, Guid userID)
        {
            // Removes the file whatever layout ID is given; a missing file is a no-op.
            var path = DataSourceLocalAppData + @"\" + DashboardLayoutFileName;

            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public virtual void EditDashboardVaultLayout(global::RemoteDesktopManager.Business.Shared.Dashboard.DashboardWidgetVaultLayout widgetVaultLayout, Guid userID)
        {
            AddWidgetLayoutToAppData(widgetVaultLayout);
        }

        /// <summary>
        /// Per-user dashboard layouts are not kept here, so this always returns null.
        /// </summary>
        public virtual global::RemoteDesktopManager.Business.Shared.Dashboard.DashboardWidgetLayout GetDashboardLayoutByID(Guid userId)
        {
            return null;
        }

        public virtual global::RemoteDesktopManager.Business.Shared.Dashboard.DashboardWidgetVaultLayout GetDashboardVaultLayoutByID(Guid vaultLayoutID, Guid userID, Guid vaultID)
        {
            var path = DataSourceLocalAppData + @"\" + DashboardLayoutFileName;

            //Not existing, it's ok just don't throw
            if (!File.Exists(path))
            {
                return null;
            }

            // Parses the whole file on every call; no result is cached.
            return global::RemoteDesktopManager.Business.Shared.Dashboard.DashboardWidgetVaultLayout.LoadObjectFromString(File.ReadAllText(path));
        }

        void AddWidgetLayoutToAppData(global::RemoteDesktopManager.Business.Shared.Dashboard.DashboardWidgetVaultLayout widgetLayout)
        {
            try
            {
                // The directory is created first because WriteAllText does not create it. Any
                // failure is logged silently, so add and edit never throw.
                Directory.CreateDirectory(DataSourceLocalAppData);
                File.WriteAllText(DataSourceLocalAppData + @"\" + DashboardLayoutFileName, widgetLayout.SaveObjectToString());
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
        }
    }
}
