using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A window whose password fields use the password generator: the engine whose settings the
    /// generator takes.
    /// </summary>
    public interface IPasswordGeneratorSettings
    {
        IConnectionEngine Engine { get; }
    }
}
