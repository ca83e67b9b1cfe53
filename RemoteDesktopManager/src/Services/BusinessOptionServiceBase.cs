using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The base a front end's option service derives from to take BusinessManager.OptionService
    /// (ServiceInitializer sets it): the core's service with the options the front end answers itself.
    /// ApplicationPassword, ApplicationPasswordEncrypt, EncryptionInfo, NotificationExpiringDays and IsProfilerLevel
    /// are the core service's virtual members.
    /// </summary>
    public abstract class BusinessOptionServiceBase : BusinessOptionService
    {
        public abstract bool DebugRegistration { get; }

        public abstract bool IsProfileEnabled { get; }

        public abstract int SELROVIAPasswordPatternMaxItem { get; }

        public abstract int NotificationExpiringPassportDays { get; }

        public abstract int NotificationExpiringSoftwareRenewalDays { get; }

        public abstract int NotificationExpiringWarrantyDays { get; }

        public abstract PingConnectionMethod PingConnectionMethod { get; }

        public abstract int PingTimeout { get; }

        public abstract bool IsDebugLevel(DebugLevel level);
    }
}
