/*
 * Asks for settings before a connection is checked out: its name with variables resolved, an
 * optional comment and an automatic check-in time. When the data source has auto check-in enabled,
 * the checkbox starts active and the time is preset from the data source setting. Callers read
 * Comment and ExpirationMinutes after the dialog ends.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows
{
    public class CheckOutSettingsPromptWindow : BaseModalDialog
    {
        [Builder.Object] private readonly CheckButton chkAutomaticCheckInAfter;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly SizeGroup sgName;
        [Builder.Object] private readonly SpinButton spinCheckoutTime;
        [Builder.Object] private readonly TextView txtComment;

        public CheckOutSettingsPromptWindow(Connection connection, ConnectionEngine engine)
            : this(connection, engine, BuilderHelper.CreateBuilder())
        { }

        private CheckOutSettingsPromptWindow(Connection connection, ConnectionEngine engine, Builder builder) : base(builder.GetRawOwnedObject("CheckOutSettingsPromptWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The name is shown with variables already replaced, using the connection and engine
            // passed in.
            this.txtName.Text = VariableManager.ReplaceVariables(connection.Name, connection, default, true, engine);

            if (engine.DataSourceSettings.IsAutoCheckIn)
            {
                this.chkAutomaticCheckInAfter.Active = true;
                this.spinCheckoutTime.Value = engine.DataSourceSettings.AutoCheckInAfter;
            }
        }

        /// <summary>
        /// Returns an empty string in place of a null or empty buffer text.
        /// </summary>
        public string Comment => string.IsNullOrEmpty(this.txtComment.Buffer.Text) ? string.Empty : this.txtComment.Buffer.Text;

        /// <summary>
        /// -1 means no expiry: the spin button is insensitive or its value is 0 or below. For
        /// example, a sensitive spin holding 30 gives 30.
        /// </summary>
        public int ExpirationMinutes => this.spinCheckoutTime.Sensitive && this.spinCheckoutTime.Value > 0 ? this.spinCheckoutTime.ValueAsInt : -1;

        private void SetNameWidgetVisibility(Widget widget)
        {
            // The widget is hidden when the resolved name is empty.
            widget.Visible = !string.IsNullOrEmpty(this.txtName.Text);
        }
    }
}
