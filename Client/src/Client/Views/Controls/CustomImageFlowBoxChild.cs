/*
 * Shows one CustomImageInfo as a flow-box tile, with its image above a centred caption that wraps.
 * The constructor converts the image to a pixbuf, stacks both widgets in a vertical box with 5
 * pixels of spacing, and marks each widget visible itself. No ShowAll call is made, so every
 * widget must be made visible one by one.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using GLib;
using Object = GLib.Object;

namespace Client.Views.Controls
{
    public class CustomImageFlowBoxChild : FlowBoxChild
    {
        protected internal CustomImageFlowBoxChild(CustomImageInfo imageInfo)
        {
            ImageInfo = imageInfo;
            
            var box = new Box(Orientation.Vertical, 5)
            {
                Visible = true
            };
            
            box.Add(new Image(ImageInfo.Image.ToPixbuf()) { Visible = true });
            box.Add(new Label(imageInfo.Text)
            {
                Visible = true,
                Halign = Align.Center,
                Hexpand = true,
                MaxWidthChars = 15,
                Justify = Justification.Center,
                Wrap = true,
                LineWrapMode = Pango.WrapMode.WordChar
            });
            
            Add(box);
            Visible = true;
        }
        
        public CustomImageInfo ImageInfo { get; set; }
    }
}
