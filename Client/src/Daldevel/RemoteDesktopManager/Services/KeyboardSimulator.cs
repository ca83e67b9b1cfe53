namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The GTK front end's keyboard simulator, registered at start under BaseKeyboardSimulator.
    /// </summary>
    public class KeyboardSimulator : BaseKeyboardSimulator
    {
    }
}
