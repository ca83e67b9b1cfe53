using Client.Model;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Interfaces;

/// <summary>
/// Gives an activity access to its connection engine and the injector built around it.
/// </summary>
public interface IActivityEngineInjector
{
    ConnectionEngineInjector EngineInjector { get; }
    void CreateEngineInjectorViewModel();  
    ConnectionEngine ProvidedEngine { get; }
}
