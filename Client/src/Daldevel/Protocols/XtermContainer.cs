using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using Gtk;
using SkiaSharp;

namespace Daldevel.Protocols
{
    /// <summary>
    /// The GTK windows' host of this library's terminal: the terminal's area with a vertical scroll
    /// bar on its right and a horizontal one under it. The terminal itself is the library's macOS
    /// view (an AppKit/Skia view), which the host sizes to its area and has paint the terminal's
    /// buffer when it marks itself for display (as AppKit asks a view to draw); the host shows what
    /// it painted. The host is the GTK widget that takes the focus and the keyboard for it: keys go
    /// to the terminal as the macOS view's KeyDown sends them (special keys as terminal keys, the
    /// rest as typed text).
    /// </summary>
    public class XtermContainer : EventBox
    {
        private static readonly Dictionary<Gdk.Key, TerminalKeys> keys = new()
        {
            [Gdk.Key.Return] = TerminalKeys.TERMINAL_KEY_ENTER, [Gdk.Key.KP_Enter] = TerminalKeys.TERMINAL_KEY_ENTER,
            [Gdk.Key.Tab] = TerminalKeys.TERMINAL_KEY_TAB, [Gdk.Key.ISO_Left_Tab] = TerminalKeys.TERMINAL_KEY_TAB,
            [Gdk.Key.BackSpace] = TerminalKeys.TERMINAL_KEY_BACKSPACE, [Gdk.Key.Escape] = TerminalKeys.TERMINAL_KEY_ESCAPE,
            [Gdk.Key.Up] = TerminalKeys.TERMINAL_KEY_UP, [Gdk.Key.Down] = TerminalKeys.TERMINAL_KEY_DOWN,
            [Gdk.Key.Right] = TerminalKeys.TERMINAL_KEY_RIGHT, [Gdk.Key.Left] = TerminalKeys.TERMINAL_KEY_LEFT,
            [Gdk.Key.Delete] = TerminalKeys.TERMINAL_KEY_DELETE, [Gdk.Key.Insert] = TerminalKeys.TERMINAL_KEY_INSERT,
            [Gdk.Key.Page_Up] = TerminalKeys.TERMINAL_KEY_PAGEUP, [Gdk.Key.Page_Down] = TerminalKeys.TERMINAL_KEY_PAGEDOWN,
            [Gdk.Key.Home] = TerminalKeys.TERMINAL_KEY_HOME, [Gdk.Key.End] = TerminalKeys.TERMINAL_KEY_END,
            [Gdk.Key.F1] = TerminalKeys.TERMINAL_KEY_F1, [Gdk.Key.F2] = TerminalKeys.TERMINAL_KEY_F2,
            [Gdk.Key.F3] = TerminalKeys.TERMINAL_KEY_F3, [Gdk.Key.F4] = TerminalKeys.TERMINAL_KEY_F4,
            [Gdk.Key.F5] = TerminalKeys.TERMINAL_KEY_F5, [Gdk.Key.F6] = TerminalKeys.TERMINAL_KEY_F6,
            [Gdk.Key.F7] = TerminalKeys.TERMINAL_KEY_F7, [Gdk.Key.F8] = TerminalKeys.TERMINAL_KEY_F8,
            [Gdk.Key.F9] = TerminalKeys.TERMINAL_KEY_F9, [Gdk.Key.F10] = TerminalKeys.TERMINAL_KEY_F10,
            [Gdk.Key.F11] = TerminalKeys.TERMINAL_KEY_F11, [Gdk.Key.F12] = TerminalKeys.TERMINAL_KEY_F12,
        };

        private readonly DrawingArea area = new DrawingArea { Hexpand = true, Vexpand = true };
        private bool destroyed;

        protected XtermContainer(Xterm terminal)
        {
            Terminal = terminal;
            CanFocus = true;
            Events |= Gdk.EventMask.ButtonPressMask | Gdk.EventMask.KeyPressMask | Gdk.EventMask.KeyReleaseMask | Gdk.EventMask.FocusChangeMask;

            var grid = new Grid();
            grid.Attach(area, 0, 0, 1, 1);
            grid.Attach(new VScrollbar(null), 1, 0, 1, 1);
            grid.Attach(new HScrollbar(null), 0, 1, 1, 1);
            Add(grid);

            // The terminal's grid follows the area (and the remote side with it), as the macOS view's frame.
            area.SizeAllocated += (o, args) => Terminal.Frame = new CGRect(0, 0, args.Allocation.Width, args.Allocation.Height);
            area.Drawn += OnAreaDrawn;
            // The terminal refreshes at most every 50 ms; the area redraws as often, when the terminal asked for it.
            GLib.Timeout.Add(50, () =>
            {
                if (!destroyed && Terminal.NeedsDisplay)
                {
                    area.QueueDraw();
                }

                return !destroyed;
            });
        }

        public Xterm Terminal { get; }

        protected override void OnDestroyed()
        {
            destroyed = true;
            base.OnDestroyed();
        }

        private void OnAreaDrawn(object o, DrawnArgs args)
        {
            var painted = Terminal.Snapshot;
            Terminal.NeedsDisplay = false;
            Terminal.DrawRect(Terminal.Bounds);

            // A paint that failed (the terminal skips that frame) leaves the last one shown and is tried again at the
            // next refresh.
            Terminal.NeedsDisplay |= ReferenceEquals(painted, Terminal.Snapshot);

            if (Terminal.Snapshot is not { } image)
            {
                return;
            }

            using var surface = new Cairo.ImageSurface(Cairo.Format.Argb32, image.Width, image.Height);
            surface.Flush();
            image.ReadPixels(new SKImageInfo(image.Width, image.Height, SKColorType.Bgra8888, SKAlphaType.Premul), surface.DataPtr, surface.Stride, 0, 0);
            surface.MarkDirty();
            args.Cr.SetSourceSurface(surface, 0, 0);
            args.Cr.Paint();
        }

        protected override bool OnFocusInEvent(Gdk.EventFocus evnt)
        {
            Terminal.BecomeFirstResponder();
            return base.OnFocusInEvent(evnt);
        }

        protected override bool OnFocusOutEvent(Gdk.EventFocus evnt)
        {
            Terminal.ResignFirstResponder();
            return base.OnFocusOutEvent(evnt);
        }

        protected override bool OnKeyPressEvent(Gdk.EventKey evnt)
        {
            var modifier = TerminalModifier.NONE;

            if ((evnt.State & Gdk.ModifierType.ControlMask) != 0)
            {
                modifier |= TerminalModifier.CTRL;
            }

            if ((evnt.State & Gdk.ModifierType.Mod1Mask) != 0)
            {
                modifier |= TerminalModifier.ALT;
            }

            if ((evnt.State & Gdk.ModifierType.ShiftMask) != 0)
            {
                modifier |= TerminalModifier.SHIFT;
            }

            Terminal.ResetScroll();

            if (keys.TryGetValue(evnt.Key, out var key))
            {
                Terminal.Send(key, modifier);
                return true;
            }

            var unicode = (char)Gdk.Keyval.ToUnicode(evnt.KeyValue);

            if (unicode == 0)
            {
                return base.OnKeyPressEvent(evnt);
            }

            // Ctrl with a letter or one of @[\]^_ gives its control character; Alt sends Escape first.
            var text = (modifier & TerminalModifier.CTRL) != 0 && unicode is >= '@' and <= '~' ? ((char)(unicode & 0x1f)).ToString() : unicode.ToString();
            Terminal.InsertText(new NSString((modifier & TerminalModifier.ALT) != 0 ? "\x1b" + text : text));
            return true;
        }
    }
}
