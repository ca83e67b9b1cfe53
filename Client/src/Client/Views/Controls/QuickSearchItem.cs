/*
 * A list-box row that shows one quick-search result. Its widgets come from the "QuickSearchItem"
 * builder definition and are bound to the [UI] fields. Name, Description and ItemType read and
 * write the label text directly, so they have no separate backing state. The icon is worked out
 * lazily by Image and reaches the screen only when SetControlStates is called.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Client.Services;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using ListBoxRow = Gtk.ListBoxRow;
using Toolkit = Daldevel.Drawing;
using IFormConnectionContainer = Client.Interfaces.IFormConnectionContainer;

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
        [UI] private readonly ListBoxRow quickSearchRow = null;

        private Toolkit.Image image;

        /// <summary>
        /// Passing a null description gives the label an empty string instead of null, and the
        /// item-type label starts out empty.
        /// </summary>
        public QuickSearchItem(string name, string description = null) : this(BuilderHelper.CreateBuilder())
        {
            Name = name;
            Description = description ?? String.Empty;
            ItemType = String.Empty;
        }

        public ImagePaletteType ImagePaletteType { get; set; } = ImagePaletteType.MenuNormal;

        /// <summary>
        /// The builder's "QuickSearchItem" object becomes this row's native widget. Autoconnect
        /// then fills the [UI] fields, so those fields are null until it runs, and translation has
        /// to come after it.
        /// </summary>
        private QuickSearchItem(Builder builder) : base(builder.GetRawOwnedObject("QuickSearchItem"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
        }

        public Toolkit.Image AlternateStateImage
        {
            get => (Toolkit.Image)this.imgAlternateState.Pixbuf;
            set => this.imgAlternateState.Pixbuf = value;
        }

        public Connection Connection { get; set; }

        public IFormConnectionContainer Container { get; set; }

        public string Description
        {
            get => lblDescription.Text;
            set => lblDescription.Text = value;
        }

        /// <summary>
        /// The icon is resolved in this order: a value set explicitly, then SvgName drawn with
        /// ImagePaletteType, then the large image for Connection under the current UI engine. The
        /// result is cached in the image field, so changing SvgName, ImagePaletteType or Connection
        /// after the first read has no effect. Setting Image to null clears the cache and makes the
        /// next read resolve it again.
        /// </summary>
        public Toolkit.Image Image
        {
            get
            {
                if (image == null && !string.IsNullOrEmpty(this.SvgName))
                {
                    image = ImageResources.GetSvgLargeImage(this.SvgName, this.ImagePaletteType);
                }

                return image ?? (image = ImageManager.GetLargeImage(EngineCurrencyManager.CurrentUIEngine, this.Connection));
            }
            set => image = value;
        }

        public string ItemType
        {
            get => lblConnectionType.Text;
            set => lblConnectionType.Text = value;
        }

        public string Name
        {
            get => lblName.Text;
            set => lblName.Text = value;
        }

        public RepositoryEntity Repository { get; set; }

        public Toolkit.Image StateImage
        {
            get => (Toolkit.Image)this.imgState.Pixbuf;
            set => this.imgState.Pixbuf = value;
        }

        public string SvgName { get; set; }

        /// <summary>
        /// Setting Image or SvgName alone does not update the displayed icon; the row's image
        /// widget only gets its pixbuf here.
        /// </summary>
        public void SetControlStates()
        {
            this.imgConnectionImage.Pixbuf = this.Image;
        }
        
        
        /// <summary>
        /// Returns the name label's text, so a row with no name set gives whatever that label
        /// holds.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
