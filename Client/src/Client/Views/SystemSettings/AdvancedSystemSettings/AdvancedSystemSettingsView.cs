/*
 * Advanced data source settings page. It shows the database ID, offers forced migration of
 * user-specific settings when the data source supports it, and shows the security frame only for
 * SQL Server. The controls are filled once at construction, and Save writes back only the
 * migration flag.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.SystemSettings.AdvancedSystemSettings
{
    public class AdvancedSystemSettingsView : BaseSystemSettingsView
    {
        [Builder.Object] private readonly Frame frameInformation;
        [Builder.Object] private readonly Frame frameSecurity;
        [Builder.Object] private readonly Entry txtDatabaseID;
        [Builder.Object] private readonly CheckButton chkForceUserSpecificSettingsMigration;
        private bool isForceUserSpecificSettingsMigrationSupported;

        public AdvancedSystemSettingsView(ConnectionEngine engine) : this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        private AdvancedSystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine, builder.GetRawOwnedObject(nameof(AdvancedSystemSettingsView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // Runs after Autoconnect because it writes to the builder-bound fields.
            this.LoadSettings(this.Engine.DataSource);
        }
        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
            // Saved as true only when the box is checked and the source supports it, so a checked
            // but hidden box still saves false.
            dataSourceSettings.ForceUserSpecificSettingsMigration = this.chkForceUserSpecificSettingsMigration.Active && this.isForceUserSpecificSettingsMigrationSupported;
            return true;
        }

        private void LoadSettings(Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource)
        {
            var settings = dataSource.GetEditDataSourceSettings();
            this.txtDatabaseID.Text = settings.DBID;
            this.chkForceUserSpecificSettingsMigration.Active = settings.ForceUserSpecificSettingsMigration;
            this.chkForceUserSpecificSettingsMigration.Visible = this.isForceUserSpecificSettingsMigrationSupported = dataSource.IsForceUserSpecificSettingsMigrationSupported;

            this.frameSecurity.Visible = dataSource.DataSourceType == Daldevel.RemoteDesktopManager.DataSourceType.SQLServer;
            // When the security frame is hidden, the information frame expands vertically to take
            // its space.
            this.frameInformation.Vexpand = !this.frameSecurity.Visible;

        }
    }
}
