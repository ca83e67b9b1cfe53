/*
 * Edits the dashboard configuration mode in the data source's editable settings through a combo
 * box and a lock checkbox. The stored LockedByServer value has no combo entry, so it is shown as
 * WarnIfLockedByServer with the checkbox ticked, and Save folds that pair back into
 * LockedByServer. The checkbox is visible only while warn mode is selected. SetControlStates runs
 * once the combo is populated and again on each selection change.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Enums;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.SystemSettings.ApplicationSystemSettings
{
    public class DashboardSystemSettingsView : BaseSystemSettingsView
    {
        [Builder.Object] private readonly ComboBox cbDashboardConfigurationMode;
        [Builder.Object] private readonly CheckButton chkDisallowSelectingDifferentDashboard;

        public DashboardSystemSettingsView(ConnectionEngine engine) :
            this(BuilderHelper.CreateBuilder(), engine)
        {
        }

        /// <summary>
        /// Autoconnect must run first because the readonly widget fields are filled by the builder
        /// rather than assigned in code, and every later step reads them.
        /// </summary>
        private DashboardSystemSettingsView(Builder builder, ConnectionEngine engine) : base(engine,
            builder.GetRawOwnedObject("DashboardSystemSettingsView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            var settings = Engine.DataSource.GetEditDataSourceSettings();

            // LockedByServer is shown in the combo as WarnIfLockedByServer plus the checked box,
            // since it is excluded from the combo list.
            var mode = settings.DashboardConfigurationMode == DashboardConfigurationMode.LockedByServer
                ? DashboardConfigurationMode.WarnIfLockedByServer
                : settings.DashboardConfigurationMode;
            
            // LockedByServer is left out of the combo list. For example, a stored LockedByServer
            // selects WarnIfLockedByServer here, and the next line ticks the checkbox.
            WidgetUtils.PopulateLocalized(this.cbDashboardConfigurationMode, mode, new []{ DashboardConfigurationMode.LockedByServer } );
            this.chkDisallowSelectingDifferentDashboard.Active = settings.DashboardConfigurationMode == DashboardConfigurationMode.LockedByServer;
            
            this.SetControlStates();
        }

        public override bool Save(Daldevel.RemoteDesktopManager.Business.DataSourceSettings settings)
        {
            var selectedDashboardConfigurationMode = this.cbDashboardConfigurationMode.GetSelectedValue<DashboardConfigurationMode>();

            // NotConfigured is stored as is, and the checkbox is ignored even if it is still
            // ticked.
            if (selectedDashboardConfigurationMode == DashboardConfigurationMode.NotConfigured)
            {
                settings.DashboardConfigurationMode = DashboardConfigurationMode.NotConfigured;
                return true;
            }
            
            // Folds the checkbox back into the stored mode, so LockedByServer round-trips.
            settings.DashboardConfigurationMode = selectedDashboardConfigurationMode == DashboardConfigurationMode.WarnIfLockedByServer && this.chkDisallowSelectingDifferentDashboard.Active
                ? DashboardConfigurationMode.LockedByServer
                : selectedDashboardConfigurationMode;
            
            return true;
        }

        private void SetControlStates()
        {
            var dashboardConfigurationMode = this.cbDashboardConfigurationMode.GetSelectedValue<DashboardConfigurationMode>();
            // The lock checkbox only applies in warn mode.
            this.chkDisallowSelectingDifferentDashboard.Visible = dashboardConfigurationMode == DashboardConfigurationMode.WarnIfLockedByServer;
        }

        /// <summary>
        /// Re-evaluates visibility on each selection change. A checkbox hidden by leaving warn mode
        /// keeps its Active state, but Save reads that state only in warn mode.
        /// </summary>
        private void OnDashboardConfigurationModeChanged(object sender, System.EventArgs args)
        {
            this.SetControlStates();
        }
    }
}
