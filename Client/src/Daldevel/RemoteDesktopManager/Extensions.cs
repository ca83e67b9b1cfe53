/*
 * Extension helpers that link GTK widgets with the application's own types. They clear style
 * classes and container children, find a StackSidebar's inner list to watch its selection, convert
 * images between the two sides, and format colours and dates. The helpers are independent and
 * share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gdk;
using Gtk;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Core;

namespace Daldevel.RemoteDesktopManager;

public static partial class Extensions
{
    public static void ClearClasses(this Gtk.StyleContext context)
    {
        foreach (var styleClass in context.ListClasses())
        {
            context.RemoveClass(styleClass);
        }
    }

    public static void ClearWidgets(this Gtk.Container widget, Gtk.Widget[] excludedWidgets = null)
    {
        // Children are removed last to first and disposed after removal; widgets in
        // excludedWidgets stay attached.
        foreach (var oControl in widget.Children.Reverse())
        {
            if (excludedWidgets == null || !excludedWidgets.Contains(oControl))
            {
                widget.Remove(oControl);
                oControl.Dispose();
            }
        }
    }

    public static void AddSelectedRowsChangedHandler(this StackSidebar widget, System.EventHandler onSelectedRowsChanged, int maxIterationCount = 5)
    {
        var child = widget.Child;

        // Walks down first children at most maxIterationCount levels; if no ListBox is found, the
        // handler is silently not attached.
        for (int i = 0; i < maxIterationCount; i++)
        {
            if (child is ListBox listBox)
            {
                listBox.SelectedRowsChanged += onSelectedRowsChanged;
                return;
            }

            if (child is not Container { Children.Length: > 0 } container)
            {
                return;
            }

            child = container.Children[0];
        }
    }

    /// <summary>
    /// The core's image as a pixbuf: its encoded bytes decoded, or, for art known only by name, a
    /// blank (transparent) placeholder of its size.
    /// </summary>
    public static Gdk.Pixbuf ToPixbuf(this Daldevel.Drawing.Image image)
    {
        if (image == null)
        {
            return null;
        }

        if (image.Data != null)
        {
            return new Gdk.Pixbuf(image.Data);
        }

        // Math.Max keeps the placeholder at least 1×1 when the image reports a zero width or
        // height.
        var pixbuf = new Gdk.Pixbuf(Gdk.Colorspace.Rgb, true, 8, Math.Max(image.Width, 1), Math.Max(image.Height, 1));
        // Filling with 0 clears every channel, alpha included, so the placeholder is fully
        // transparent.
        pixbuf.Fill(0);
        return pixbuf;
    }

    /// <summary>
    /// The pixbuf as a core image holding its PNG encoding.
    /// </summary>
    public static Daldevel.Drawing.Image ToImage(this Gdk.Pixbuf pixbuf)
    {
        return pixbuf == null ? null : new Daldevel.Drawing.Image(pixbuf.SaveToBuffer("png"));
    }

    public static string ToHexColor(this Gdk.RGBA rgba)
    {
        //RGBA to Hex
        return $"#{(int)(rgba.Red * 255):X02}{(int)(rgba.Green * 255):X02}{(int)(rgba.Blue * 255):X02}";
    }

    public static Gdk.RGBA GetColorFromHex(this string colorInformation)
    {
        return ImagePaletteManager.ToColor(colorInformation);
    }

    public static Core.IWindow ToIWindow(this Gdk.Window window)
    {
        return new Client.GdkWindowWrapper(window);
    }

    public static string ToText(this DateTime? dateTime, bool showTime = false)
    {
        if (dateTime != null) //  time defined.
        {
            // The date uses FormatManager's format; with showTime the short time follows after a
            // space. A null date gives an empty string.
            return dateTime.Value.ToString(FormatManager.GetDateTimeFormat(false, false)) + (showTime ? " " + dateTime.Value.ToShortTimeString() : string.Empty);
        }

        // default value
        return string.Empty;
    }
}
