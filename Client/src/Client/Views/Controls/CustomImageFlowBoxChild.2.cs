/*
 * Builds a flow box tile in code, with an image above a centered caption, and keeps the image info
 * it was built from.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Pango;
using Label = Gtk.Label;
using Task = System.Threading.Tasks.Task;
using WrapMode = Pango.WrapMode;

namespace Client.Views.Controls;

public class CustomImageFlowBoxChild : FlowBoxChild
{
    protected internal CustomImageFlowBoxChild(CustomImageInfo imageInfo)
    {
        ImageInfo = imageInfo;

        // Each widget is made visible one by one, since nothing here calls ShowAll.
        Box childBox = new Box(Orientation.Vertical, 5) { Visible = true };
        childBox.Add(new Image(imageInfo.Image.ToPixbuf()) { Visible = true });
        // The caption is held to about 15 characters wide and wraps at word boundaries, breaking
        // inside words only when one word does not fit.
        childBox.Add(new Label(imageInfo.Text)
        {
            Visible = true,
            Halign = Align.Center,
            Hexpand = true,
            MaxWidthChars = 15,
            Justify = Justification.Center,
            Wrap = true,
            LineWrapMode = WrapMode.WordChar,
        });

        Add(childBox);
        Visible = true;
    }

    public CustomImageInfo ImageInfo { get; set; }
}
