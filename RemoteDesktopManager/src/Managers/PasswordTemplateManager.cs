/*
 * Decides, from the current data source and its settings, whether password templates can be edited
 * locally, as shared templates, or at all, and whether shared templates are supported. Every
 * property reads ConnectionManager state on each access and caches nothing, so a result changes as
 * soon as the data source, its settings or the offline state changes. CanEdit combines the local
 * and shared checks. Every property returns false while there is no data source or no data source
 * settings.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Manager class for password templates
    /// </summary>
    public static class PasswordTemplateManager
    {
        /// <summary>
        /// Determins if the user can edit the password templates in the Administrator dialog
        /// </summary>
        public static bool CanEdit
        {
            get
            {
                // Local permission is checked first, so CanEditShared is evaluated only when local
                // editing is denied.
                if (PasswordTemplateManager.CanEditLocal)
                {
                    return true;
                }

                return PasswordTemplateManager.CanEditShared;
            }
        }

        /// <summary>
        /// Determins if the user can edit the local password templates in the Administrator dialog
        /// </summary>
        public static bool CanEditLocal
        {
            get
            {
                if (ConnectionManager.DataSource is null)
                {
                    return false;
                }

                if (ConnectionManager.DataSourceSettings is null)
                {
                    return false;
                }

                // Local editing is allowed when the settings permit it, or when the data source is
                // not advanced or does not support data source settings, so such sources permit
                // local templates whatever the flag says.
                return ConnectionManager.DataSourceSettings.AllowLocalPasswordTemplates || !DataSourceManager.IsAdvancedDataSource || !ConnectionManager.DataSource.IsDataSourceSettingsSupported;
            }
        }

        /// <summary>
        /// Determins if the user can edit the shared password templates in the Administrator dialog
        /// </summary>
        public static bool CanEditShared
        {
            get
            {
                if (ConnectionManager.DataSourceSettings is null)
                {
                    return false;
                }

                if (ConnectionManager.DataSourceSettings.AllowSharedPasswordTemplates is false)
                {
                    return false;
                }

                var ds = ConnectionManager.DataSource;

                if (ds is null)
                {
                    return false;
                }

                // Shared templates cannot be edited while offline, even by a user holding the
                // Administration right.
                if (OfflineManager.IsOffline)
                {
                    return false;
                }

                // Only data sources that support settings, or a hub, reach the role check, and the
                // user must then hold the Administration right; any other source denies shared
                // editing.
                if (ds.IsDataSourceSettingsSupported || DataSourceManager.IsHub)
                {
                    return ds.Engine.Role.HasAccess(SecurityRoleDataSourceRight.Administration);
                }

                return false;
            }
        }

        public static bool SupportShared
        {
            get
            {
                if (ConnectionManager.DataSource == null)
                {
                    return false;
                }

                if (ConnectionManager.DataSourceSettings is null)
                {
                    return false;
                }

                // Unlike CanEditShared, this skips the offline and role checks, so shared
                // templates can be supported but still not be editable by the current user.
                if (ConnectionManager.DataSourceSettings.AllowSharedPasswordTemplates is false)
                {
                    return false;
                }

                return true;
            }
        }
    }
}
