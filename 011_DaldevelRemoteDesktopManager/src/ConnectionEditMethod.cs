namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Define how the connection editor needs to open its content
    /// </summary>
    public enum ConnectionEditMethod
    {
        New,
        NewSubConnection,
        Edit
    }
}
