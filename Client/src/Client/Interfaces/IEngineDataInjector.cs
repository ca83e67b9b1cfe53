using Client.Model;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Interfaces;

/// <summary>
/// Gives a view access to the connection, its engine and the injectors built around them.
/// </summary>
public interface IEngineDataInjector
{
    BaseViewDataEngineInjector BaseViewDataEngineInjector { get; }
    ConnectionEngineInjector EngineInjector { get; }
    void CreateEngineDataInjectorViewModel();
    Connection ProvidedConnection { get; }
    ConnectionEngine ProvidedEngine { get; }
}
