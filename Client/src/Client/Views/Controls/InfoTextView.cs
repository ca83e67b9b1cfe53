/*
 * A framed panel with a large SVG image next to an information label. When it is built from an
 * existing Label, the panel takes that label's place in its container and then uses the label
 * itself for its text, so Text edits the caller's label. The image is redrawn whenever SvgName or
 * ImagePalette is set, each time using the other property's current value.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using GLib;
using Gtk;

namespace Client.Views.Controls
{
    public class InfoTextView : Frame
    {
        [Builder.ObjectAttribute] private readonly Box boxInfo = default;

        [Builder.ObjectAttribute] private readonly Image imgImage = default;

        [Builder.ObjectAttribute] private readonly Label lblInformation = default;

        private string svgName;

        private ImagePaletteType imagePalette;

        public InfoTextView() : this(BuilderHelper.CreateBuilder()) { }
        public InfoTextView(Label label) : this(BuilderHelper.CreateBuilder(), label) { }
        private InfoTextView(Builder builder, Label label = null) : base(builder.GetRawOwnedObject("InfoTextView"))
        {
            builder.Autoconnect(this);

            this.Translate();
            if (label is not null)
            {
                // A label without a container parent is not moved, and the panel keeps its own
                // label.
                if (label.Parent is not Container parent)
                {
                    return;
                }

                label.ReplaceBy(this);
                lblInformation.ReplaceBy(label, true);
                lblInformation = label;
            }
        }

        public bool OutlineVisible
        {
            // Any shadow other than None reads as visible, while setting true always uses
            // EtchedOut.
            get => ShadowType != ShadowType.None;
            set => ShadowType = value ? ShadowType.EtchedOut : ShadowType.None;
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
                // The new palette is stored first, then the image is rebuilt with the current
                // SvgName.
                imgImage.Pixbuf = ImageResources.GetSvgLargeImage(SvgName, imagePalette = value);
            }
        }

        public string SvgName
        {
            get => svgName;
            set
            {
                // The new name is stored first, then the image is rebuilt with the current
                // palette.
                imgImage.Pixbuf = ImageResources.GetSvgLargeImage(svgName = value, ImagePalette);
            }
        }
    }
}
