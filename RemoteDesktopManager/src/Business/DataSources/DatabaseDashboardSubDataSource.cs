/*
 * Keeps each user's dashboard as one serialized DashboardWidgetLayout row in the prefixed
 * DashboardLayout table, keyed by the user's ID. Reads deserialize the Data column of the first
 * matching row. Adding and editing a vault layout load that row through GetDashboardLayoutByID and
 * change its Layouts array in memory. They then write the whole serialized object back, inserting
 * a new row when the user had none and updating it otherwise. All SQL goes through the parent
 * database connection data source.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using RemoteDesktopManager.Business.Shared.Dashboard;
using System;
using System.Data;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class DatabaseDashboardSubDataSource : DashboardSubDataSource
    {
        public override bool IsLocalAppDataSave => false;

        public override bool IsSupported => true;

        protected DatabaseConnectionDataSource? DataSource => Parent as DatabaseConnectionDataSource;

        /// <summary>
        /// Appends one vault layout to the user's dashboard, and a null layout writes nothing. For
        /// a user with two saved vault layouts, the row is rewritten holding three.
        /// </summary>
        public override void AddDashboardVaultLayout(DashboardWidgetVaultLayout? widgetVaultLayout, System.Guid userId)
        {
            if (widgetVaultLayout == null)
            {
                return;
            }

            var dashboardLayout = GetDashboardLayoutByID(userId);

            var insert = false;

            // With no row yet, this starts a dashboard whose ID is the user ID and marks it for
            // INSERT rather than UPDATE.
            if (dashboardLayout == null)
            {
                insert = true;
                dashboardLayout = new DashboardWidgetLayout
                {
                    ID = userId,
                    Layouts = Array.Empty<DashboardWidgetVaultLayout>()
                };
            }

            // A null Layouts array is treated as empty. The array is copied to a list and rebuilt,
            // because arrays cannot grow.
            var layouts = (dashboardLayout.Layouts ?? (dashboardLayout.Layouts = Array.Empty<DashboardWidgetVaultLayout>())).ToList();
            layouts.Add(widgetVaultLayout);
            dashboardLayout.Layouts = layouts.ToArray();

            if (insert)
            {
                // The INSERT uses positional ? placeholders, so this array must keep the same
                // order as the column list.
                IDbDataParameter[] parameters =
               {
                    DataSource.CreateParameter($"@ID", DataSource.GetGuidDBValue(userId)),
                    DataSource.CreateParameter($"@Data", dashboardLayout.SaveObjectToString()),
                    DataSource.CreateParameter($"@CreationDate", DateTime.UtcNow),
                    DataSource.CreateParameter($"@CreationUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                    DataSource.CreateParameter($"@CreationLoggedUsername", SubDataSource.ToDBString(DataSource.Context.User.CurrentLoggedUserName, 256)),
                    DataSource.CreateParameter($"@ModifiedDate", DateTime.UtcNow),
                    DataSource.CreateParameter($"@ModifiedUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                    DataSource.CreateParameter($"@ModifiedLoggedUsername", SubDataSource.ToDBString(DataSource.Context.User.CurrentLoggedUserName, 256)),
                };

                DataSource.ExecuteNonQuery($"INSERT INTO {DataSource.SQLTablePrefix}DashboardLayout (ID, Data, CreationDate, CreationUsername, CreationLoggedUserName, ModifiedDate, ModifiedUsername, ModifiedLoggedUserName) VALUES (?, ?, ?, ?, ?, ?, ?, ?)", parameters);
            }
            else
            {
                // The whole serialized dashboard replaces Data, and the creation columns keep
                // their values.
                var sql = $"UPDATE {DataSource.SQLTablePrefix}DashboardLayout SET Data=@Data, ModifiedDate=@ModifiedDate, ModifiedUsername=@ModifiedUsername, ModifiedLoggedUsername=@ModifiedLoggedUsername WHERE ID = @ID;";

                IDbDataParameter[] parameters =
                {
                    DataSource.CreateParameter($"Data", dashboardLayout.SaveObjectToString()),
                    DataSource.CreateParameter($"@ModifiedDate", DateTime.UtcNow),
                    DataSource.CreateParameter($"@ModifiedUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName, 0)),
                    DataSource.CreateParameter($"@ModifiedLoggedUsername", SubDataSource.ToDBString(DataSource.Context.User.CurrentLoggedUserName, 0)),
                    DataSource.CreateParameter($"@ID", DataSource.GetGuidDBValue(userId)),
                };

                DataSource.ExecuteNonQuery(sql, parameters);
            }
        }

        public override void DeleteDashboardVaultLayout(System.Guid layoutID, System.Guid userId)
        {
        }

        /// <summary>
        /// Replaces the saved vault layout whose ID matches the given one and rewrites the row.
        /// Nothing is written when the layout is null, the user has no row or no layouts, or no ID
        /// matches.
        /// </summary>
        public override void EditDashboardVaultLayout(DashboardWidgetVaultLayout? widgetVaultLayout, System.Guid userId)
        {
            if (widgetVaultLayout == null)
            {
                return;
            }

            var dashboardLayout = GetDashboardLayoutByID(userId);
            // FindIndex runs on a list copy that keeps the array's order, so the index addresses
            // the array directly. A missing row or Layouts array yields -1. For layouts with IDs
            // [A, B], editing B gives index 1.
            var index = dashboardLayout?.Layouts?.ToList().FindIndex(l => l.ID == widgetVaultLayout.ID) ?? -1;

            if (dashboardLayout?.Layouts == null || index < 0)
            {
                return;
            }

            dashboardLayout.Layouts[index] = widgetVaultLayout;

            var sql = $"UPDATE {DataSource.SQLTablePrefix}DashboardLayout SET Data=@Data, ModifiedDate=@ModifiedDate, ModifiedUsername=@ModifiedUsername, ModifiedLoggedUsername=@ModifiedLoggedUsername WHERE ID = @ID;";

            IDbDataParameter[] parameters =
            {
                DataSource.CreateParameter($"Data", dashboardLayout.SaveObjectToString()),
                DataSource.CreateParameter($"@ModifiedDate", DateTime.UtcNow),
                DataSource.CreateParameter($"@ModifiedUsername", SubDataSource.ToDBString(SecurityManager.CurrentWindowsUserName, 0)),
                DataSource.CreateParameter($"@ModifiedLoggedUsername", SubDataSource.ToDBString(DataSource.Context.User.CurrentLoggedUserName, 0)),
                DataSource.CreateParameter($"@ID", DataSource.GetGuidDBValue(userId)),
            };

            DataSource.ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// Returns the user's deserialized dashboard, or null when unsupported or when no row
        /// exists. Only the first row is read.
        /// </summary>
        public override DashboardWidgetLayout? GetDashboardLayoutByID(System.Guid userId)
        {
            if (!IsSupported)
            {
                return null;
            }

            IDbDataParameter[] parameters =
            {
                DataSource.CreateParameter($"@ID", userId),
            };

            // The positional ? placeholder binds to the single parameter above.
            var dt = DataSource.GetData($"SELECT * FROM {DataSource.SQLTablePrefix}DashboardLayout WHERE ID = ?", parameters);

            if (dt?.Rows == null || dt.Rows.Count == 0)
            {
                return null;
            }

            return DashboardWidgetLayout.LoadObjectFromString(dt.Rows[0]["Data"].ToString());
        }

        /// <summary>
        /// Reads the same row as GetDashboardLayoutByID and returns the first layout whose VaultID
        /// equals the GUID literal below. It returns null when there is no row or the layout list
        /// is empty.
        /// </summary>
        public override DashboardWidgetVaultLayout? GetDashboardVaultLayoutByID(System.Guid vaultLayoutID, System.Guid userId, System.Guid vaultId)
        {
            if (!IsSupported)
            {
                return null;
            }

            IDbDataParameter[] parameters =
            {
                DataSource.CreateParameter($"@ID", userId),
            };

            var dt = DataSource.GetData($"SELECT * FROM {DataSource.SQLTablePrefix}DashboardLayout WHERE ID = ?", parameters);

            if (dt?.Rows == null || dt.Rows.Count == 0)
            {
                return null;
            }

            var dashboardLayout = DashboardWidgetLayout.LoadObjectFromString(dt.Rows[0]["Data"].ToString());

            if (dashboardLayout?.Layouts == null || dashboardLayout.Layouts.Length == 0)
            {
                return null;
            }

            return dashboardLayout.Layouts.FirstOrDefault(l => l.VaultID == "00000000-0000-0000-0000-000000910BA1".ToGuid());
        }
    }
}
