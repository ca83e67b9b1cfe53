using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The registration service Kernel hands out: the licence checks of RegistrationManager, as they are. The
    /// store is not part of this build, so Buy and RequestTrial grant nothing: the registration stays unpaid.
    /// </summary>
    public class RegistrationService : IRegistrationService
    {
        public string ServiceName => "RegistrationService";

        public bool IsBeta => RegistrationManager.IsBeta;

        public string CurrentEditionLabel => IsFreeEdition ? UIResources.gbFreeEdition : BusinessResources.ApplicationEdition_Enterprise;

        /// <summary>
        /// Set by the start for the edition it launches.
        /// </summary>
        public bool IsFreeEdition { get; set; } = RegistrationManager.IsFreeEdition;

        public bool IsEnterpriseEdition => RegistrationManager.IsEnterpriseEdition;

        public string EnterpriseLabel => BusinessResources.ApplicationEdition_Enterprise;

        public bool IsRegisteredFree => RegistrationManager.IsRegisteredFree;

        public bool IsTrial => RegistrationManager.IsTrial;

        public string Serial
        {
            get => RegistrationManager.Serial;
            set => RegistrationManager.Serial = value;
        }

        public int TrialRemainingDays => RegistrationManager.TrialRemainingDays;

        public DateTime? UpgradeExpiration => RegistrationManager.UpgradeExpiration;

        public void Buy()
        {
        }

        public RegistrationStatus CheckRegistration() => RegistrationManager.CheckRegistration();

        public DateTime? GetExpirationDateFromSerial(string serial) => RegistrationManager.GetExpirationDateFromSerial(serial);

        public string GetExpirationLabel() => RegistrationManager.GetExpirationLabel();

        public string GetExpirationLabel(DateTime? date, bool isSubscription) => RegistrationManager.GetExpirationLabel(date, isSubscription);

        public bool IsReady(ConnectionEngine engine = null) => RegistrationManager.IsReady(engine);

        public bool IsValidLicense(string serial) => RegistrationManager.IsValidLicense(serial);

        public void RequestTrial()
        {
        }

        public bool ValidateEnterprise() => RegistrationManager.ValidateEnterprise();
    }
}
