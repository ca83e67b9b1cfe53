/*
 * Post publishes any object, and GetEvent<T> returns an observable typed as T.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IEventBusService : IService
    {
        void Post(object eventObject);
        IObservable<T> GetEvent<T>();
    }
}
