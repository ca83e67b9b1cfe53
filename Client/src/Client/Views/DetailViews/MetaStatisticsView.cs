/*
 * Shows who created and who last updated a connection and when, in four labels taken from the
 * builder layout. LoadConnectionInControls fills them from a Connection, or blanks all four when
 * there is no connection or the engine context does not allow viewing information.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using Daldevel.RemoteDesktopManager;
using Gtk;
using Client.Utils;
using Label = Gtk.Label;


namespace Client.Views.DetailViews
{
    public class MetaStatisticsView : BaseView
    {
        [UI] private readonly Label lblCreatedByValue = null;
        [UI] private readonly Label lblCreationDateTimeValue = null;
        [UI] private readonly Label lblLastUpdatedByValue = null;
        [UI] private readonly Label lblLastUpdateDateTimeValue = null;
                
        public MetaStatisticsView(ConnectionEngine engine) : this(engine, Helpers.BuilderHelper.CreateBuilder())
        {

        }

        /// <summary>The other version's form, without an engine: the current UI engine's.</summary>
        public MetaStatisticsView() : this((ConnectionEngine)null)
        {
        }

        private MetaStatisticsView(ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(MetaStatisticsView)))
        {
            builder.Autoconnect(this);
            Helpers.BuilderHelper.Translate(this);
        }

        public void LoadConnectionInControls(Connection connection)
        {
            // All labels are blanked so values from a previously loaded connection do not linger.
            if (connection is null || !this.Engine.Context.CanViewInformations)
            {
                lblCreatedByValue.Text =  String.Empty;
                lblCreationDateTimeValue.Text = String.Empty;
                lblLastUpdatedByValue.Text = String.Empty;
                lblLastUpdateDateTimeValue.Text =  String.Empty;
                return;
            }

            // A creator equal to "Unknown" is shown as blank; the updater is shown as stored.
            lblCreatedByValue.Text = connection.CreatedBy == "Unknown" ? String.Empty : connection.CreatedBy;
            lblLastUpdatedByValue.Text = connection.UpdatedBy;
            lblCreationDateTimeValue.Text = connection.CreationDateTime.ToText();
            lblLastUpdateDateTimeValue.Text = connection.UpdateDateTime.ToText();
        }
    }
}
