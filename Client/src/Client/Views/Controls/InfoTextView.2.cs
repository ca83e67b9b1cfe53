/*
 * A framed panel with an icon and an information label. It can be created on its own or made to
 * take the place of an existing label. Its image is regenerated from the SVG name and palette
 * whenever either one changes.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Controls
{
    public class InfoTextView : Frame
    {
        [UI] private readonly Box boxInfo = null;
        [UI] private readonly Image imgImage = null;
        [UI] private readonly Label lblInformation = null;

        private string svgName;

        private ImagePaletteType imagePalette;

        public InfoTextView() : this(BuilderHelper.CreateBuilder()) { }

        public InfoTextView(Label label) : this(BuilderHelper.CreateBuilder(), label) { }

        private InfoTextView(Builder builder, Label label = null) : base(builder.GetRawOwnedObject("InfoTextView"))
        {
            builder.Autoconnect(this);
            this.Translate();

            // Without a label that sits in a container, the view is returned unattached.
            if (label is null) return;
            if (label.Parent is not Container) return;

            // This view takes the given label's slot in its parent, and then the label replaces
            // the built-in lblInformation. Its text and properties are kept, and Text now targets
            // it.
            label.ReplaceBy(this, false);
            lblInformation.ReplaceBy(label, true);
            lblInformation = label;
        }

        public string Text
        {
            get => lblInformation.Text;
            set => lblInformation.Text = value;
        }

        public ImagePaletteType ImagePalette
        {
            get => imagePalette;
            set
            {
                imagePalette = value;
                // Both setters rebuild the image from the stored name and palette, so setting the
                // palette uses whatever SvgName currently holds.
                imgImage.Pixbuf = (Pixbuf)ImageResources.GetSvgLargeImage(SvgName, value);
            }
        }

        public string SvgName
        {
            get => svgName;
            set
            {
                svgName = value;
                imgImage.Pixbuf = (Pixbuf)ImageResources.GetSvgLargeImage(value, ImagePalette);
            }
        }
    }
}
