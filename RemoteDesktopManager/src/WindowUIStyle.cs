namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The main window's header: a ribbon (full or simplified), or the regular menu and toolbar. Menu is the name other
    /// copies of the front end give Regular.
    /// </summary>
    public enum WindowUIStyle
    {
        Ribbon = 0,
        Regular = 1,
        JumpListRibbon = 2,
        Ribbon_Simplified = 3,
        Menu = Regular,
    }
}
