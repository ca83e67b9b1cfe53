namespace Daldevel.RemoteDesktopManager
{
    public enum SerialFlowControlMode
    {
        None,
        Default,
        CST_CTS,
        CST_DSR,
        CST_DTR,
        Xon_Xoff,
    }
}
