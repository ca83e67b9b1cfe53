namespace Services.Managers
{
    /// <summary>
    /// The service ServiceMediator.OnServiceStarted tells of.
    /// </summary>
    public class ServiceStartedArgs
    {
        public ServiceStartedArgs(object service)
        {
            Service = service;
        }

        public object Service { get; }
    }
}
