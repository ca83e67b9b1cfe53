using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Licensing contract; the trial and expiration values are read-only views of the registration
    /// state.
    /// </summary>
    public interface IRegistrationService : IService
    {
        bool IsBeta { get; }

        /// <summary>
        /// The name of the edition this registration runs, as the title bar and About show it.
        /// </summary>
        string CurrentEditionLabel { get; }

        /// <summary>
        /// Whether this is the free edition; the start sets it for the edition it launches.
        /// </summary>
        bool IsFreeEdition { get; set; }

        /// <summary>
        /// Whether the registered licence is an enterprise one.
        /// </summary>
        bool IsEnterpriseEdition { get; }

        /// <summary>
        /// The name of the enterprise edition, as the messages that offer it show it.
        /// </summary>
        string EnterpriseLabel { get; }

        /// <summary>
        /// Whether the free edition is registered; no registration verifies here.
        /// </summary>
        bool IsRegisteredFree { get; }

        bool IsTrial { get; }

        string Serial { get; set; }

        int TrialRemainingDays { get; }

        DateTime? UpgradeExpiration { get; }

        void Buy();

        RegistrationStatus CheckRegistration();

        /// <summary>
        /// The date a serial's licence expires; a serial that doesn't verify has already expired.
        /// </summary>
        DateTime? GetExpirationDateFromSerial(string serial);

        string GetExpirationLabel();

        /// <summary>
        /// Overload that formats a given date; a null date must be handled by the implementation.
        /// </summary>
        string GetExpirationLabel(DateTime? date, bool isSubscription);

        /// <summary>
        /// engine is optional and defaults to null.
        /// </summary>
        bool IsReady(ConnectionEngine engine = null);

        bool IsValidLicense(string serial);

        void RequestTrial();

        bool ValidateEnterprise();
    }
}
