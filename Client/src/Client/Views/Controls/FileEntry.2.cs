/*
 * A flow-box tile that shows an icon and a name for a directory or a file. It exposes the wrapped
 * object and turns raw mouse and drop events into typed events for its owner. The constructor
 * picks a folder or document icon by runtime type; any other object leaves File null and the image
 * and label as built. The button handlers filter by button number, so only a right release and a
 * left press are forwarded.
 */
using System;
using System.IO;
using Client.Helpers;
using Client.Interfaces;
using Client.Models;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Controls
{
    public class FileEntry : FlowBoxChild
    {
        [UI] private readonly Image imgFile = null;
        [UI] private readonly Label lblName = null;
        [UI] private readonly EventBox eventBox = null;

        public FileEntry(object file) : this(file, BuilderHelper.CreateBuilder()) { }

        private FileEntry(object file, Builder builder) : base(builder.GetRawOwnedObject("FileEntry"))
        {
            builder.Autoconnect(this);

            // Both cases put the name in the label and in its tooltip.
            switch (file)
            {
                case DirectoryInfo info:
                    File = info;
                    imgFile.Pixbuf = ImageResources.GroupFolderLarge.ToPixbuf();
                    lblName.Text = info.Name;
                    lblName.TooltipText = info.Name;
                    break;
                case FileInfo info:
                    File = info;
                    imgFile.Pixbuf = ImageResources.RibbonDocumentLarge.ToPixbuf();
                    lblName.Text = info.Name;
                    lblName.TooltipText = info.Name;
                    break;
            }
        }

        public EventBox EventBox => eventBox;
        public object File { get; }

        /*
         * ConnectBeforeAttribute allows right click without bringing the flowbox entry in the selected state.
         * And left click only in button press since pressing and releasing does the job.
         */
        [GLib.ConnectBefore]
        private void OnButtonReleased(object sender, ButtonReleaseEventArgs args)
        {
            // Button 3 is the secondary mouse button; other buttons are ignored.
            if (args.Event.Button != 3)
                return;

            RightClicked?.Invoke(this, args);
        }

        [GLib.ConnectBefore]
        private void OnButtonPressed(object sender, ButtonPressEventArgs args)
        {
            // Button 1 is the primary mouse button.
            if (args.Event.Button != 1)
                return;

            LeftClicked?.Invoke(this, args);

        }

        [GLib.ConnectBefore]
        private void OnDragDrop(object sender, DragDropArgs args)
        {
            // Drops are forwarded unfiltered, with this tile as the source.
            DragReceived?.Invoke(this,args);
        }

        public event Action<FileEntry, ButtonReleaseEventArgs> RightClicked;
        public event Action<FileEntry, ButtonPressEventArgs> LeftClicked;
        public event Action<FileEntry, DragDropArgs> DragReceived;
    }
}
