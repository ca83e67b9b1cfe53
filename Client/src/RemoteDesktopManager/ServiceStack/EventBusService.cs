/*
 * In-process event bus: Post pushes any object into one Subject, and GetEvent<T> passes
 * subscribers only the later posts of type T. Nothing is replayed.
 */
using Daldevel.RemoteDesktopManager.Services;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace RemoteDesktopManager.ServiceStack;

public class EventBusService : IEventBusService
{
    private readonly Subject<object> subject = new();

    public string ServiceName { get; } = nameof(EventBusService);

    public IObservable<T> GetEvent<T>()
    {
        return subject.OfType<T>();
    }

    public void Post(object eventObject)
    {
        subject.OnNext(eventObject);
    }
}
