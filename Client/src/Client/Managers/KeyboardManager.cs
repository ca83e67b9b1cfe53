/*
 * Reports whether Control or Shift is held and injects synthetic key press or release events into
 * GTK. Events go either through EventHelper.Put or straight to a given widget. SendKey fills
 * EventKeyStruct by hand, marshals it into an unmanaged block, and wraps that block in an EventKey
 * for SendEvent. The block is freed once dispatch returns.
 */
using Gdk;

using Daldevel.RemoteDesktopManager.Managers;
using System;

namespace Client.Managers;

public static class KeyboardManager
{
    /// <summary>
    /// Fields are marshalled in declaration order into the native key event that EventKey reads, so
    /// reordering or retyping one field shifts every field after it.
    /// </summary>
    private struct EventKeyStruct
    {
        public EventType type;
        public IntPtr window;
        public sbyte send_event;
        public uint time;
        public uint state;
        public uint keyval;
        public int length;
        public IntPtr _string;
        public ushort hardware_keycode;
        public byte group;
    }

    /// <summary>
    /// Each flag tests one modifier bit of the default keymap's current modifier state.
    /// </summary>
    public static bool ControlPressed => (Keymap.Default.ModifierState & (uint)ModifierType.ControlMask) != 0;
    public static bool ShiftPressed => (Keymap.Default.ModifierState & (uint)ModifierType.ShiftMask) != 0;

    public static void SendEvent(EventKey eventKey, Gtk.Widget widget = null)
    {
        if (widget == null)
        {
            EventHelper.Put(eventKey);
        }
        else
        {
            widget.ProcessEvent(eventKey);
        }
    }

    public static void SendKey(Key key, bool isDown, Gtk.Widget widget = null)
    {
        SendKeyEvent(key, isDown, widget);
    }

    private static void SendKeyEvent(Key key, bool isDown, Gtk.Widget widget = null)
    {
        uint keyValue = (uint)key;
        // Without a widget, the event targets the main window.
        var window = widget?.Window ?? UIManager.FrmMain.GetMainWindow();
        // The first keymap entry for the keyval supplies the hardware keycode and group. A keyval
        // with no entry sends 0 for both.
        KeymapKey[] keys = Keymap.Default.GetEntriesForKeyval(keyValue);

        // Can't use EventKey structure, since its size is hardcoded in the
        // library. See https://github.com/GtkSharp/GtkSharp/issues/302
        // I'll convert by hand for now since I'm not comfortable with changing
        // the generated file.

        EventKeyStruct arg0 = new()
        {
            state = Keymap.Default.ModifierState,
            type = isDown ? EventType.KeyPress : EventType.KeyRelease,
            hardware_keycode = (keys.Length > 0) ? (ushort)keys[0].Keycode : (ushort)0,
            keyval = keyValue,
            group = (keys.Length > 0) ? (byte)keys[0].Group : (byte)0,
            window = window.Handle,
            send_event = 0,
            _string = IntPtr.Zero,
            length = 0,
            time = 0,
        };

        nint argPtr = GLib.Marshaller.StructureToPtrAlloc(arg0);
        try
        {
            SendEvent(new EventKey(argPtr), widget);
        }
        finally
        {
            GLib.Marshaller.Free(argPtr);
        }
    }
}
