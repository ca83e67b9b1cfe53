/*
 * A command palette entry for one connection, built from the UI definition and filled with the
 * connection's name, main group and type name. Its image is the connection's own large image when
 * it has an image or a linked image. Otherwise the connection's SVG name is rendered through
 * ImageResources. The Image property converts between the Daldevel image type and the Gdk.Pixbuf
 * of the img widget by explicit casts.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using ConnectionExtensions = Daldevel.RemoteDesktopManager.Business.ConnectionExtensions;
using Image = Daldevel.Drawing.Image;

namespace Client.Views.Controls;

public class CommandPaletteItem:FlowBoxChild
{
    [UI] readonly Gtk.Image img = null;
    [UI] readonly Label lblName = null;
    [UI] readonly Label lblDescription = null;
    [UI] readonly Label lblType = null;
    public CommandPaletteItem(ConnectionEngine engine,Connection connection):this(engine,connection,BuilderHelper.CreateBuilder())
    {
    }

    CommandPaletteItem(ConnectionEngine engine,Connection connection,Builder builder) : base(BuilderHelper.GetRootWidget(builder))
    {
        builder.Autoconnect(this);
        WidgetUtils.Translate(this);

        string svgImage = string.Empty;
        
        lblName.Text = connection.Name;
        lblDescription.Text = connection.GroupMain;

        if (connection.HasLinkedImage || connection.HasImage)
        {
            Image = connection.GetLargeImage(engine);
        }

        else
        {
            svgImage = connection.GetSvgName(engine);
        }
        
        // The SVG fallback applies only when no own image was requested, because svgImage stays
        // empty on the other branch.
        if (Image == null && !string.IsNullOrEmpty(svgImage))
        {
            Image = ImageResources.GetSvgLargeImage(svgImage, connection.GetImagePaletteType(), ImageEffect.Normal);
        }
        
        lblType.Text = connection.ConnectionTypeName;

        this.Connection = connection;
    }

    public Image Image
    {
        get => (Image)img.Pixbuf;
        set => img.Pixbuf = (Gdk.Pixbuf)value;
    }

    public Image AlternateStateImage { get; set; }


    public Connection Connection { get; init; }
}
