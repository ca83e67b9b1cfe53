using System;

namespace Services.Managers
{
    /// <summary>
    /// Tells who listens when a service has started (the Linux start subscribes before it registers the
    /// services).
    /// </summary>
    public static class ServiceMediator
    {
        public static event Action<ServiceStartedArgs> OnServiceStarted;
    }
}
