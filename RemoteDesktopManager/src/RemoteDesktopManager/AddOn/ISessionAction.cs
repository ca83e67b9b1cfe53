namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An action a session add-on offers on its open session.
    /// </summary>
    public interface ISessionAction
    {
    }
}
