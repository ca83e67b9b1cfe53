/*
 * Shows a data source's advanced settings in a GTK panel and writes two of them back. The
 * constructor binds the builder's widgets, then LoadSettings fills them from the data source's
 * edit settings and decides what is visible. Save later copies the two checkbox values into a
 * settings object, counting each only where its control applies to this data source.
 */
namespace Client.Views.DataSourceSettings.AdvancedDataSourceSettings
{
    using System;
    using Client.Helpers;
    using Client.Views.Controls;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.DataSources;
    using Gdk;
    using Gtk;
    using Daldevel.RemoteDesktopManager.Business.DataSources;
    using Daldevel.RemoteDesktopManager.Managers;

    public class AdvancedDataSourceSettingsView : BgalvoTecSourceSettingsView
    {
        [Builder.Object("imgWarning")]
        private readonly Image imgWarning;
        [Builder.Object("frameInformation")]
        private readonly Frame frameInformation;
        [Builder.Object("frameSecurity")]
        private readonly Frame frameSecurity;
        [Builder.Object("txtDatabaseID")]
        private readonly Entry txtDatabaseID;
        [Builder.Object("chkAllowRightsPropagationByRole")]
        private readonly CheckButton chkAllowRightsPropagationByRole;
        [Builder.Object("chkForceUserSpecificSettingsMigration")]
        private readonly CheckButton chkForceUserSpecificSettingsMigration;

        /// <summary>
        /// Taken from the data source at load time so Save can ignore the migration checkbox when
        /// unsupported, since the hidden box may still hold a loaded value.
        /// </summary>
        private bool isForceUserSpecificSettingsMigrationSupported;

        public AdvancedDataSourceSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/DataSourceSettings/AdvancedDataSourceSettings/AdvancedDataSourceSettingsView.cs"))
        { }

        private AdvancedDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Autoconnect fills the fields marked with Builder.Object, so it must run before any
            // of them, such as imgWarning below, is used.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.imgWarning.Pixbuf = (Pixbuf)ImageResources.WarningSmall;

            this.LoadSettings(dataSource);
        }

        /// <summary>
        /// Returns true in every case. The rights flag counts only while the security frame is
        /// shown, so a checked box on a non SQL Server source saves as false.
        /// </summary>
        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
            dataSourceSettings.AllowRightsPropagationByRole = this.frameSecurity.Visible && this.chkAllowRightsPropagationByRole.Active;
            dataSourceSettings.ForceUserSpecificSettingsMigration = this.chkForceUserSpecificSettingsMigration.Active && this.isForceUserSpecificSettingsMigrationSupported;
            return true;
        }

        private void LoadSettings(BaseConnectionDataSource dataSource)
        {
            var setting = dataSource.GetEditDataSourceSettings();

            this.txtDatabaseID.Text = setting.DBID;

            this.chkAllowRightsPropagationByRole.Active = setting.AllowRightsPropagationByRole;

            this.chkForceUserSpecificSettingsMigration.Active = setting.ForceUserSpecificSettingsMigration;
            // One chained assignment both records support and shows or hides the checkbox from it.
            this.chkForceUserSpecificSettingsMigration.Visible = this.isForceUserSpecificSettingsMigrationSupported = dataSource.IsForceUserSpecificSettingsMigrationSupported;

            this.frameSecurity.Visible = dataSource.DataSourceType == DataSourceType.SqlServer;
            // The information frame takes the spare vertical space when the security frame is
            // hidden.
            this.frameInformation.Vexpand = !this.frameSecurity.Visible;
        }
    }
}
