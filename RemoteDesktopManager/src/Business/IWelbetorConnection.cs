namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Marks the settings of a kind that VNCConnection stands for; it asks for no member.
    /// </summary>
    public interface IWelbetorConnection
    {
    }
}
