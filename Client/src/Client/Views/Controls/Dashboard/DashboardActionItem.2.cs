/*
 * Dashboard tile for a flow box, built from a builder layout. The private constructor takes the
 * root object named after the class, fills the button, image and label fields, and wraps the tile
 * in an ActionButton. Its properties are write-only setters that pass values straight into those
 * widgets, and Clicked forwards each subscription to the inner button's own event.
 */
#nullable enable

using Client.Helpers;
using Client.Models;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Utils;

using Daldevel.RemoteDesktopManager.Models;

using Gdk;

using Gtk;

namespace Client.Views.Controls.Dashboard
{
    public class DashboardActionItem : FlowBoxChild
    {
        public DashboardActionItem()
            : this(BuilderHelper.CreateBuilder())
        {
        }

        private DashboardActionItem(Builder builder)
            : base(builder.GetRawOwnedObject(nameof(DashboardActionItem)))
        {
            // Autoconnect fills the fields marked Builder.Object; until it runs, button,
            // imgConnection and lblTitle are null, so nothing that touches them may come before
            // this call.
            builder.Autoconnect(this);

            actionButton = new ActionButton(this, true, null);
            Visible = true;
        }

        [Builder.Object]
        private readonly Button button;

        [Builder.Object]
        private readonly Image imgConnection;

        [Builder.Object]
        private readonly Label lblTitle;

        private readonly ActionButton actionButton;

        /// <summary>
        /// Adding or removing a handler here only attaches it to or detaches it from the inner
        /// button, so the tile keeps no list of its own.
        /// </summary>
        public event System.EventHandler Clicked
        {
            add => button.Clicked += value;
            remove => button.Clicked -= value;
        }

        public ActionButton ActionButton => actionButton;

        public ActionState ActionState
        {
            set => actionButton.ActionState = value;
        }

        public Pixbuf Image
        {
            set => imgConnection.Pixbuf = value;
        }

        public string Title
        {
            set => lblTitle.Text = value;
        }
    }
}
