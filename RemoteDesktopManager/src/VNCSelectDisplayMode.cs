namespace Daldevel.RemoteDesktopManager
{
    public enum VNCSelectDisplayMode
    {
        None,
        Default,
        AlwaysPromptSelection,
        AskOnEachConnection,
        FirstDisplay,
        Fullscreen,
        Index,
        Keyboard,
        NotSet,
        Prompt,
        ScreenNumber,
        SelectDisplay,
        Show,
        Specific,
        UseSpecificScreen,
        Windowed,
    }
}
