namespace Daldevel.RemoteDesktopManager
{
    public enum VNCKeySymbol
    {
        Alt,
        AltLeft,
        ControlKey,
        ControlLeft,
        CtrlLeft,
        KeySymbol_AltKey,
        KeySymbol_Command,
        KeySymbol_ControlKey,
        KeySymbol_ShiftKey,
        LWin,
        MetaKey,
        MetaLeft,
        ShiftKey,
        ShiftLeft,
        SuperL,
        SuperLeft,
        V_XK_Alt_L,
        V_XK_Control_L,
        V_XK_Shift_L,
        V_XK_Super_L,
        XK_Super_L,
        XK_Super_R,
    }
}
