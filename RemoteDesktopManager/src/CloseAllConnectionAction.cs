namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Define the action possible when closing all connections
    /// </summary>
    public enum CloseAllConnectionAction
    {
        None,
        DisconnectAll,
        LogOffAll,
        Cancel,
        Default,
        AskConfirmation,
        LogOff,
        Ask,
        Close,
    }
}
