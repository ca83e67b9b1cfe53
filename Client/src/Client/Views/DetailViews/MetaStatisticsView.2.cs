/*
 * Shows who created and last updated a connection and when, in four labels taken from a builder
 * definition. LoadConnectionInControls either fills all four from the connection or clears them
 * all.
 */
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Helpers;
using Client.Utils;

namespace Client.Views.DetailViews
{
    public class MetaStatisticsView : Frame
    {
        [UI] private readonly Label lblCreatedByValue = null;
        [UI] private readonly Label lblCreationDateTimeValue = null;
        [UI] private readonly Label lblLastUpdatedByValue = null;
        [UI] private readonly Label lblLastUpdateDateTimeValue = null;

        public MetaStatisticsView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private MetaStatisticsView(Builder builder) : base(builder.GetRawOwnedObject("MetaStatisticsView"))
        {
            builder.Autoconnect(this);
            this.Translate();
        }
        
        /// <summary>
        /// Clears every label when there is no connection or the connection's engine context does
        /// not allow viewing information, so no values from an earlier connection remain.
        /// </summary>
        public void LoadConnectionInControls(Connection connection)
        {
            if (connection is null || !EngineCurrencyManager.EngineOrDefault(connection).Context.CanViewInformations)
            {
                this.lblCreatedByValue.Text = string.Empty;
                this.lblCreationDateTimeValue.Text = string.Empty;
                this.lblLastUpdatedByValue.Text = string.Empty;
                this.lblLastUpdateDateTimeValue.Text = string.Empty;
                return;
            }

            // A creator of "Unknown" is shown as blank, while the updater is shown exactly as
            // stored. Both dates use ToText(true).
            this.lblCreatedByValue.Text = connection.CreatedBy == "Unknown" ? string.Empty : connection.CreatedBy;
            this.lblLastUpdatedByValue.Text = connection.UpdatedBy;
            this.lblCreationDateTimeValue.Text = connection.CreationDateTime.ToText(true);
            this.lblLastUpdateDateTimeValue.Text = connection.UpdateDateTime.ToText(true);
        }
    }
}
