/*
 * List-box row for a quick-search result, loaded from a builder, with a name, a description, a
 * type label, a connection image and two state icons. Name, Description and ItemType read and
 * write the label text directly. The connection image is resolved lazily and cached, and it only
 * reaches the screen when SetControlStates is called.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

using Gdk;

using Gtk;

using Daldevel.RemoteDesktopManager;

namespace Client.Views.Controls
{
    public class QuickSearchItem : ListBoxRow
    {
        [UI] private readonly Image imgConnectionImage = null;
        [UI] private readonly Label lblName = null;
        [UI] private readonly Label lblDescription = null;
        [UI] private readonly Label lblConnectionType = null;
        [UI] private readonly Image imgAlternateState = null;
        [UI] private readonly Image imgState = null;

        private Daldevel.Drawing.Image image;

        public QuickSearchItem(string name, string description = null) : this(BuilderHelper.CreateBuilder())
        {
            this.Name = name;
            // A null description becomes an empty string, and ItemType starts empty.
            this.Description = description ?? string.Empty;
            this.ItemType = string.Empty;
        }

        public ImagePaletteType ImagePaletteType { get; set; } = ImagePaletteType.Dark;

        private QuickSearchItem(Builder builder) : base(builder.GetRawOwnedObject(nameof(QuickSearchItem)))
        {
            builder.Autoconnect(this);
            this.Translate();
        }

        public Daldevel.Drawing.Image AlternateStateImage
        {
            get => this.imgAlternateState.Pixbuf;
            set => this.imgAlternateState.Pixbuf = value;
        }

        public Connection Connection { get; set; }

        public IFormConnectionContainer Container { get; set; }

        public string Description
        {
            get => this.lblDescription.Text;
            set => this.lblDescription.Text = value;
        }

        public Daldevel.Drawing.Image Image
        {
            get
            {
                if (this.image == null && !string.IsNullOrEmpty(this.SvgName))
                {
                    // SvgName takes precedence over Connection: the SVG is loaded once, in the
                    // palette set at that moment, and cached. If the load returns null, the getter
                    // falls through to the connection's large image.
                    this.image = ImageResources.GetSvgLargeImage(this.SvgName, this.ImagePaletteType);
                }

                // ??= caches the fallback too, so later changes to Connection, SvgName or
                // ImagePaletteType have no effect until Image is assigned.
                return this.image ??= Daldevel.RemoteDesktopManager.Managers.ImageManager.GetLargeImage(this.Connection);
            }

            // Assigning null clears the cache, so the next read resolves the image again.
            set => this.image = value;
        }

        public string ItemType
        {
            get => this.lblConnectionType.Text;
            set => this.lblConnectionType.Text = value;
        }

        public string Name
        {
            get => this.lblName.Text;
            set => this.lblName.Text = value;
        }

        public RepositoryEntity Repository { get; set; }

        public Daldevel.Drawing.Image StateImage
        {
            get => this.imgState.Pixbuf;
            set => this.imgState.Pixbuf = value;
        }

        public string SvgName { get; set; }

        public void SetControlStates()
        {
            // Copies the resolved image into the widget; any later change to Image stays off
            // screen until this runs again.
            this.imgConnectionImage.Pixbuf = this.Image;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
