using Foundation;

namespace SessionLogs
{
    /// <summary>
    /// Key-value observing with delegates as the session controllers call it (AddObserver/Observe with a change
    /// handler); the front end's <see cref="Client.ObservingHandler"/> does the observing, and disposing removes
    /// every registration.
    /// </summary>
    public class KeyValueObserver : Client.ObservingHandler
    {
        public delegate void ChangeHandler(string keyPath, NSObject ofObject, NSDictionary change);

        public delegate void ObservationHandler(string keyPath, NSObject ofObject, NSDictionary change);

        public void AddObserver(NSObject observed, string keyPath, NSKeyValueObservingOptions options, ChangeHandler handler)
        {
            if (handler != null)
            {
                StartObserving(observed, keyPath, options, new ObserveValueEventHandler(handler));
            }
        }

        public void Observe(NSObject observed, string keyPath, NSKeyValueObservingOptions options, ChangeHandler handler) => AddObserver(observed, keyPath, options, handler);

        public void Observe(NSObject observed, string keyPath, NSKeyValueObservingOptions options, ObservationHandler handler)
        {
            if (handler != null)
            {
                StartObserving(observed, keyPath, options, new ObserveValueEventHandler(handler));
            }
        }
    }
}
