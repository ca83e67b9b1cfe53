namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Finds the embedded terminal of an opened entry for the terminal scripts; registered at start.
    /// </summary>
    public interface ITerminalScriptService : IService
    {
        IDaldevelTerminal GetOpenedEmbeddedTerminal(Business.Connection connection);
    }
}
