namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// Base of the classes that open a session add-on's external application.
    /// </summary>
    public abstract class BaseSessionAddOnConnector
    {
    }
}
