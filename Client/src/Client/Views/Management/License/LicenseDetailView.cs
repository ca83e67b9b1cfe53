/*
 * Shows one license's product name, expiration, description and status image in a grid loaded from
 * a builder definition. Each widget's content is exposed as a read/write property, so callers fill
 * the view without touching the widgets.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.Drawing;
using Gtk;

namespace Client.Views.Management.License
{
    public class LicenseDetailView : Grid
    {
        [UI] private readonly Gtk.Image imgLicenseStatus = null;
        [UI] private readonly Label lblProductValue = null;
        [UI] private readonly Label lblExpirationValue = null;
        [UI] private readonly Label lblDescriptionValue = null;

        public LicenseDetailView() : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The grid is the builder object named after this class. Autoconnect must run before any
        /// property is used, because it fills the [UI] fields that every property reads and writes
        /// through.
        /// </summary>
        private LicenseDetailView(Builder builder) : base(builder.GetRawOwnedObject(nameof(LicenseDetailView)))
        {
            builder.Autoconnect(this);
            this.Translate();
        }

        public string Description
        {
            get => this.lblDescriptionValue.Text;
            set => this.lblDescriptionValue.Text = value;
        }

        public string Expiration
        {
            get => this.lblExpirationValue.Text;
            set => this.lblExpirationValue.Text = value;
        }

        /// <summary>
        /// Casts convert between Gdk.Pixbuf and Daldevel.Drawing.Image in both directions.
        /// </summary>
        public Daldevel.Drawing.Image ImageStatus
        {
            get => (Daldevel.Drawing.Image)this.imgLicenseStatus.Pixbuf;
            set => this.imgLicenseStatus.Pixbuf = (Gdk.Pixbuf)value;
        }

        public string ProductName
        {
            get => this.lblProductValue.Text;
            set => this.lblProductValue.Text = value;
        }

        /// <summary>
        /// Hides or shows only the description value label; its text is kept while hidden.
        /// </summary>
        public bool ShowDescription
        {
            get => this.lblDescriptionValue.Visible;
            set => this.lblDescriptionValue.Visible = value;
        }
    }
}
