/*
 * Displays a license's status image, product name, expiration and description in a grid loaded
 * from a builder layout. Each value is exposed as a property that reads and writes the bound
 * widget directly, with no separate stored copy.
 */
using Client.Helpers;
using Client.Utils;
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

        private LicenseDetailView(Builder builder) : base(builder.GetRawOwnedObject("LicenseDetailView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        public string Description { get => lblDescriptionValue.Text; set => lblDescriptionValue.Text = value; }
        public string Expiration { get => lblExpirationValue.Text; set => lblExpirationValue.Text = value; }
        /// <summary>
        /// Converts between the drawing image type and the widget's Pixbuf with explicit casts in
        /// both directions, so an assigned value must be castable to Gdk.Pixbuf.
        /// </summary>
        public Daldevel.Drawing.Image ImageStatus { get => (Daldevel.Drawing.Image)imgLicenseStatus.Pixbuf; set => imgLicenseStatus.Pixbuf = (Gdk.Pixbuf)value; }
        public string ProductName { get => lblProductValue.Text; set => lblProductValue.Text = value; }
        /// <summary>
        /// Toggles the visibility of the description value label only. Its text is left unchanged.
        /// </summary>
        public bool ShowDescription { get => lblDescriptionValue.Visible; set => lblDescriptionValue.Visible = value; }
    }
}
