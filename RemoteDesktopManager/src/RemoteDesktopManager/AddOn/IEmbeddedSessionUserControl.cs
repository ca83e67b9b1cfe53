namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// The view a session add-on opens in an embedded tab.
    /// </summary>
    public interface IEmbeddedSessionUserControl
    {
    }
}
