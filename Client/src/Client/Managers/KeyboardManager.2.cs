using System;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using Marshaller = GLib.Marshaller;
using Window = Gdk.Window;

namespace Client.Managers
{
    public static class KeyboardManager
    {
        /// <summary>
        /// Modifier bits as in GDK's modifier mask: 4 is the Control bit, 1 is the Shift bit.
        /// </summary>
        public static bool ControlPressed => (global::Gdk.Keymap.Default.ModifierState & 4U) != 0U;

        public static bool ShiftPressed => (global::Gdk.Keymap.Default.ModifierState & 1U) != 0U;

        /// <summary>
        /// Field order and types must match the native GdkEventKey layout; the event is read
        /// straight from this marshalled memory.
        /// </summary>
        private struct EventKeyStruct
        {
            public EventType type;
            public IntPtr window;
            public sbyte  send_event;
            public uint time;
            public uint state;
            public uint keyval;
            public int length;
            public IntPtr _string;
            public ushort hardware_keycode;
            public byte group;
        }

        public static void SendEvent(EventKey eventKey, Widget widget = null)
        {
            // With no widget the event goes into GDK's event queue; with a widget it is handed to
            // that widget at once.
            if (widget == null)
            {
                EventHelper.Put(eventKey);
            }
            else
            {
                widget.ProcessEvent(eventKey);
            }
        }

        public static void SendKey(Key key, bool isDown, Widget widget = null)
        {
            SendKeyEvent(key, isDown, widget);
        }

        private static void SendKeyEvent(Key key, bool isDown, Widget widget = null)
        {
            var gkey = (uint)key;
            // The target window is the widget's window, or the main form's window when no widget
            // is given.
            var gdkWindow = widget?.Window ?? UIManager.FrmMain.GetMainWindow() as Window;

            // Takes the first hardware keycode and group mapped to the keyval; when none exists
            // both are 0.
            KeymapKey[] entriesForKeyval = Keymap.Default.GetEntriesForKeyval(gkey);

            var nativeKeyEvent = new EventKeyStruct()
            {
                state = Keymap.Default.ModifierState,
                type = isDown ? EventType.KeyPress : EventType.KeyRelease,
                hardware_keycode = entriesForKeyval.Length == 0 ? (ushort)0 : (ushort)entriesForKeyval[0].Keycode,
                keyval = gkey,
                group = entriesForKeyval.Length == 0 ? (byte)0 : (byte)entriesForKeyval[0].Group,
                window = gdkWindow.Handle,
                send_event = 0,
                _string = IntPtr.Zero,
                length = 0,
                time = 0U
            };

            // The native copy is freed as soon as SendEvent returns. A queued event that is still
            // pointing at it after that would be reading freed memory, which is why the free sits
            // in finally right after the send.
            var ptr = Marshaller.StructureToPtrAlloc(nativeKeyEvent);
            try
            {
                var eventKey = new EventKey(ptr);
                SendEvent(eventKey, widget);
            }
            finally
            {
                Marshaller.Free(ptr);
            }
        }
    }
}
