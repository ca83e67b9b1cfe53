/*
 * Builds a flow box tile that shows a folder or document icon and the name of a DirectoryInfo or
 * FileInfo, with the name also used as the tooltip. Primary button presses, secondary button
 * releases and drops are re-raised as events carrying the tile itself, so a parent view can act on
 * the File the tile holds.
 */
using System;
using System.IO;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Action = System.Action;
using DirectoryInfo = System.IO.DirectoryInfo;
using FileInfo = System.IO.FileInfo;

namespace Client.Views.Controls;

public class FileEntry : FlowBoxChild
{
    public event Action<FileEntry, ButtonReleaseEventArgs>? RightClicked;
    public event Action<FileEntry, ButtonPressEventArgs>? LeftClicked;
    public event Action<FileEntry, DragDropArgs>? DragReceived;

    public EventBox EventBox => this.eventBox;
    /// <summary>
    /// Holds the DirectoryInfo or FileInfo given to the constructor; for any other object it stays
    /// null and the image and label keep their builder defaults.
    /// </summary>
    public object File { get; }

    #region Builder widgets

    [Builder.Object] private readonly Image imgFile;
    [Builder.Object] private readonly Label lblName;
    [Builder.Object] private readonly EventBox eventBox;

    #endregion

    public FileEntry(object file) : this(file, BuilderHelper.CreateBuilder(BuilderHelper.GetCallingFile()))
    {
    }

    private FileEntry(object file, Builder builder) : base(builder.GetRawOwnedObject(nameof(FileEntry)))
    {
        builder.Autoconnect(this);

        switch (file)
        {
            case DirectoryInfo directory:
                this.File = directory;
                this.imgFile.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Folder, ImagePaletteType.Tucson).ToPixbuf();
                this.lblName.Text = directory.Name;
                this.lblName.TooltipText = directory.Name;
                break;

            case FileInfo fileInfo:
                this.File = fileInfo;
                this.imgFile.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Document, ImagePaletteType.Aqua).ToPixbuf();
                this.lblName.Text = fileInfo.Name;
                this.lblName.TooltipText = fileInfo.Name;
                break;
        }
    }

    /// <summary>
    /// ConnectBefore makes the handler run before the widget's default handlers for the event.
    /// </summary>
    [GLib.ConnectBefore]
    private void OnButtonReleased(object sender, ButtonReleaseEventArgs args)
    {
        // Only button 3, the secondary mouse button, raises RightClicked.
        if (args.Event.Button != 3)
            return;

        this.RightClicked?.Invoke(this, args);
    }

    [GLib.ConnectBefore]
    private void OnButtonPressed(object sender, ButtonPressEventArgs args)
    {
        // Only button 1, the primary mouse button, raises LeftClicked.
        if (args.Event.Button != 1)
            return;

        this.LeftClicked?.Invoke(this, args);
    }

    [GLib.ConnectBefore]
    private void OnDragDrop(object sender, DragDropArgs args)
    {
        this.DragReceived?.Invoke(this, args);
    }
}
