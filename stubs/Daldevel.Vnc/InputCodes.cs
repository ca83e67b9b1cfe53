// Stand-in for the native VNC session library's input codes (not in the first commit, can't be had): the GTK
// pointer button numbers the GTK VNC control reads events by, the RFB pointer mask bits it sends, and the
// keyboard flag of the Win32-style INPUT records the sessions dispatch. Only the members the control uses.
namespace Daldevel.Vnc
{
    /// <summary>GDK's pointer button numbers (X11's: 4 and 5 are the wheel).</summary>
    public enum GuiToMouseButtonCodes : uint
    {
        Left = 1,
        Middle = 2,
        Right = 3,
        ScrollUp = 4,
        ScrollDown = 5
    }

    /// <summary>The RFB encodings a session can prefer; the values are the RFB encoding numbers.</summary>
    public enum VncEncoding : uint
    {
        Raw = 0,
        HexTile = 5,
        Zlib = 6,
        Tight = 7,
        ZRLE = 16
    }
}

namespace Daldevel.NativeSessions
{
    /// <summary>The RFB pointer event's button mask bits.</summary>
    public enum MouseButton
    {
        ActionButton1 = 0x01,
        MiddleButton = 0x02,
        ActionButton2 = 0x04,
        WheelScrollUp = 0x08,
        WheelScrollDown = 0x10
    }

    /// <summary>The flags of an INPUT record's keyboard data (Win32's KEYEVENTF_*).</summary>
    public static class KeyboardFlag
    {
        public const uint KEYUP = 0x0002;
    }
}
