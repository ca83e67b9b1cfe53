namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// An action a session add-on offers on the process it opened.
    /// </summary>
    public interface IOpenedProcessAction
    {
    }
}
