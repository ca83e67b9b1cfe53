using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Interfaces;

/// <summary>
/// Controller bound to a single session, identified by SessionID.
/// </summary>
public interface ISessionController : IController, IDisposable
{
     public SessionID SessionID { get; }
}
