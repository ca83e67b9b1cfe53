namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The keyboard simulator the service initializer registers under this type, so its lookups find the
    /// platform's simulator.
    /// </summary>
    public abstract class BaseKeyboardSimulator
    {
    }
}
