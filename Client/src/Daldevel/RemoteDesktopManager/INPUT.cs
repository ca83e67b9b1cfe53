using System;
using System.Runtime.InteropServices;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// One input event in the layout of the Win32 SendInput structure, as the sessions pass key presses on to the
    /// embedded views (DispatchInput): the event's kind and its keyboard data.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct INPUT
    {
        public uint Type;
        public INPUTDATA Data;
    }

    [StructLayout(LayoutKind.Explicit)]
    public struct INPUTDATA
    {
        [FieldOffset(0)]
        public KEYBDINPUT Keyboard;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct KEYBDINPUT
    {
        public ushort Vk;
        public ushort Scan;
        public uint Flags;
        public uint Time;
        public IntPtr ExtraInfo;
    }
}
