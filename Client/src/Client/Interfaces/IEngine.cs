namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// A window, control or view model that holds a ConnectionEngine and takes a new one when the
    /// engine it works on changes.
    /// </summary>
    public interface IEngine
    {
        ConnectionEngine Engine { get; }

        void ClearEngine(bool doOnEngineChanged = true);

        void LoadEngine(ConnectionEngine engine);
    }
}
