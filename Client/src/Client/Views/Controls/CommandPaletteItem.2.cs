/*
 * Flow box child that shows a connection in a command palette, with its name, main group, type
 * name and a large image. It also keeps the connection for callers.
 */
using Client.Utils;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Image = Daldevel.Drawing.Image;

namespace Client.Views.Controls;

public class CommandPaletteItem : CustomFlowBoxChild
{
    public CommandPaletteItem(Connection connection) : base()
    {
        string connectionSvgType = string.Empty;
        this.lblName.Text = connection.Name;
        this.lblDescription.Text = connection.GroupMain;

        // A stored or linked image takes priority; otherwise the SVG name is read so a fallback
        // image can be used.
        if (connection.HasLinkedImage || connection.HasImage)
        {
            this.Image = connection.GetLargeImage();
        }
        else
        {
            connectionSvgType = connection.GetSvgName();
        }

        // The SVG image is loaded only when no image came from the connection and an SVG name
        // exists.
        if (this.Image is null && !string.IsNullOrEmpty(connectionSvgType))
        {
            this.Image = ImageResources.GetSvgLargeImage(connectionSvgType, connection.GetImagePaletteType());
        }

        this.lblType.Text = connection.ConnectionTypeName;

        this.Connection = connection;
    }
    
    public Image Image
    {
        get => (Image)this.img.Pixbuf;
        set => this.img.Pixbuf = (Gdk.Pixbuf)value;
    }

    /// <summary>
    /// The new modifier hides an inherited member with the same name.
    /// </summary>
    public new Image AlternateStateImage { get; set; }

    public Connection Connection { get; init; }

    [UI] private readonly Gtk.Image img;
    [UI] private readonly Label lblName;
    [UI] private readonly Label lblDescription;
    [UI] private readonly Label lblType;
}
