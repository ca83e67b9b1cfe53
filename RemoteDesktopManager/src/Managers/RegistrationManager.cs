using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Licenses;
using Daldevel.RemoteDesktopManager.Properties;
using Product = Daldevel.Licensing.Enums.Product;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The application's registration: the serial in use and what it allows. A serial counts only
    /// once it verifies, and the keys that verify serials and licence tokens are not part of this
    /// source, so no serial or token does: the application stays unregistered (not ready, limited
    /// mode, no product licensed), whatever serial, setting or data source is given.
    /// </summary>
    public static partial class RegistrationManager
    {
        public const string TRIAL_SERIAL = "TRIAL";

        private static string serial;

        public static bool IsBeta => false;

        public static bool IsEnterpriseEdition => IsValidLicense(Serial) && RegistrationCommonManager.IsPasswordServerEnterprise(Serial);

        /// <summary>
        /// This build is the full edition, not the free one.
        /// </summary>
        public static bool IsFreeEdition => false;

        /// <summary>
        /// The free upgrade period ends with the licence's upgrade expiration; without a verified
        /// serial it is over.
        /// </summary>
        public static bool IsFreeUpgradePeriodOver => !IsLicensedSerial(Serial) || !UpgradeExpiration.HasValue || UpgradeExpiration.Value < DateTime.Now;

        /// <summary>
        /// The free edition counts as registered only with a verified serial, so never here.
        /// </summary>
        public static bool IsRegisteredFree => IsLicensedSerial(Serial);

        public static bool IsTrial => false;

        public static bool IsTrialExpired => !IsLicensedSerial(Serial);

        public static Guid LicenseDatasourceID { get; set; }

        public static string Serial
        {
            get => serial ?? string.Empty;
            set => serial = value;
        }

        /// <summary>
        /// A subscription counts as expired while no valid serial is registered.
        /// </summary>
        public static bool SubscriptionExpired => !IsLicensedSerial(Serial);

        public static DateTime TrialExpiration => DateTime.Today;

        public static int TrialRemainingDays => 0;

        public static DateTime? UpgradeExpiration => LicoriceLicense.Create(Serial)?.ExpirationDate;

        /// <summary>
        /// The licence list is shown to the data source's administrators.
        /// </summary>
        public static bool CanShowLicenses(ConnectionEngine engine = null)
        {
            engine ??= EngineCurrencyManager.DataSourceEngine;
            return engine?.DataSource != null && engine.Context.IsAdministrator;
        }

        public static RegistrationStatus CheckRegistration(ConnectionEngine engine = null)
        {
            if (string.IsNullOrEmpty(Serial) || !IsValidLicense(Serial))
            {
                return RegistrationStatus.SerialNotValid;
            }

            return IsExpired(Serial) ? RegistrationStatus.Expired : RegistrationStatus.IsRegistered;
        }

        /// <summary>
        /// A serial that doesn't verify has already expired: no serial verifies here, so the earliest
        /// date is given whatever the serial.
        /// </summary>
        /// <summary>
        /// The product a serial is a key of, to tell the user what was entered; none while the serial does not
        /// verify, so none here.
        /// </summary>
        public static ProductLicense GetProductLicense(string serial)
        {
            var license = License.ExtractKey(serial);
            return license.IsValid ? ProductLicense.Products.FirstOrDefault(p => p.Product == license.ProductName && p.Type == license.ProductType) : null;
        }

        /// <summary>The days left of the trial, as the registration dialog shows them.</summary>
        public static string GetTrialRemainingDaysLabel()
        {
            return string.Format(MsgResources.YouHaveXDaysLeftToRegister, TrialRemainingDays);
        }

        public static DateTime? GetExpirationDateFromSerial(string serial)
        {
            return DateTime.MinValue;
        }

        public static string GetExpirationLabel()
        {
            return GetExpirationLabel(UpgradeExpiration, false);
        }

        public static string GetExpirationLabel(DateTime? date, bool isSubscription, bool isModule = false)
        {
            if (!date.HasValue)
            {
                return string.Empty;
            }

            return date.Value < DateTime.Now ? MsgResources.LicenseIsExpired : date.Value.ToShortDateString();
        }

        /// <summary>
        /// The status bar's label of a registered licence (its expiration); there is none while no
        /// serial verifies, and then false is returned.
        /// </summary>
        public static bool GetRegistrationLabel(ConnectionEngine engine, out string text)
        {
            text = IsReady(engine) ? GetExpirationLabel() : null;
            return text != null;
        }

        public static string GetLicenseWarningMessage(LicenseWarningType warningType, ConnectionEngine engine = null)
        {
            switch (warningType)
            {
                case LicenseWarningType.Expired:
                case LicenseWarningType.LicenseExpired:
                case LicenseWarningType.RegistrationExpired:
                case LicenseWarningType.DataSourceLicenseExpired:
                case LicenseWarningType.DataSourceSecurityGuardLicenseExpired:
                    return MsgResources.LicenseIsExpired;
                case LicenseWarningType.UserLimitNearlyReached:
                    return MsgResources.AskYourAdministratorToAssignLicense;
                default:
                    return MsgResources.NotificationExpiringLicense;
            }
        }

        public static string GetNotLicensedWarningMessage(ProductLicense.ProductTypes productType)
        {
            return MsgResources.LicenseNotSupportedOrNotValid;
        }

        public static string GetNotLicensedWarningMessage(Product product)
        {
            return MsgResources.LicenseNotSupportedOrNotValid;
        }

        public static bool IsExpired(string serial)
        {
            var licorice = LicoriceLicense.Create(serial);
            return licorice == null ? License.ExtractKey(serial).IsExpired : licorice.IsExpired();
        }

        /// <summary>
        /// A product is licensed by a valid serial of the application or by a valid data source
        /// licence; reverify skips no check (nothing is cached).
        /// </summary>
        public static bool IsLicensed(ProductLicense.ProductTypes productType, bool reverify = false, ConnectionEngine engine = null)
        {
            engine ??= EngineCurrencyManager.DataSourceEngine;
            return IsLicensedSerial(Serial) || (engine?.DataSource != null && engine.Context.Licenses?.Any(l => l.IsValid && !l.IsExpired) == true);
        }

        public static bool IsLicensed(ConnectionEngine engine, Product product, bool reverify = false)
        {
            return IsLicensed(ProductLicense.ProductTypes.None, reverify, engine);
        }

        /// <summary>
        /// The help button of a module's editor: tells why the module isn't available while it isn't licensed.
        /// </summary>
        public static void ModuleHelpAction(ConnectionEngine engine, Product product)
        {
            if (!IsLicensed(engine, product))
            {
                UIManager.ShowWarningMessage(GetNotLicensedWarningMessage(product));
            }
        }

        /// <summary>
        /// The help button of the not-licensed window: as ModuleHelpAction, tells why the product isn't available
        /// while it isn't licensed.
        /// </summary>
        public static void LaunchHelpForProduct(ProductLicense.ProductTypes productType)
        {
            if (!IsLicensed(productType))
            {
                UIManager.ShowWarningMessage(GetNotLicensedWarningMessage(productType));
            }
        }

        /// <summary>
        /// The help button of a credential integration's editor: tells why the integrations aren't available while
        /// they aren't licensed.
        /// </summary>
        public static void LaunchHelpForIntegrations()
        {
            LaunchHelpForProduct(ProductLicense.ProductTypes.AdvancedCredentialResolver);
        }

        public static bool IsLimitedMode()
        {
            return !IsReady();
        }

        public static bool IsLimitedMode(BaseConnectionDataSource dataSource)
        {
            return !IsReady(dataSource?.Engine);
        }

        public static bool IsLimitedMode(ConnectionEngine engine)
        {
            return !IsReady(engine);
        }

        /// <summary>
        /// Ready once a valid, unexpired serial is registered.
        /// </summary>
        public static bool IsReady(ConnectionEngine engine = null)
        {
            return IsLicensedSerial(Serial);
        }

        public static bool IsRegisteredEnterprise(ConnectionEngine engine = null)
        {
            return IsEnterpriseEdition;
        }

        public static bool IsSiteOrBetter(string serial)
        {
            var license = License.ExtractKey(serial);
            return license.IsValid && (license.IsSite || license.IsCountry || license.IsGlobal);
        }

        /// <summary>
        /// A trial is asked for on the product's web site (the trial page): nothing is registered here.
        /// </summary>
        public static void RequestTrial()
        {
            TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteTrial, TrackingManager.CampaignRegistration);
        }

        /// <summary>
        /// A licence is bought on the product's web site (the buy page): nothing is registered here.
        /// </summary>
        public static void Buy()
        {
            TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteBuy, TrackingManager.CampaignRegistration);
        }

        public static bool IsTrialLicense(string serial)
        {
            return string.Equals(serial, TRIAL_SERIAL, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A serial of this product that verifies and is not revoked.
        /// </summary>
        public static bool IsValidLicense(string serial)
        {
            if (string.IsNullOrEmpty(serial) || RegistrationCommonManager.IsBlackListed(serial))
            {
                return false;
            }

            return RegistrationCommonManager.IsRemoteDesktopManager(serial) || License.ExtractKey(serial).IsValid;
        }

        /// <summary>
        /// Says that the free upgrade period is over, unless the user asked not to see it again.
        /// </summary>
        public static void ShowFreeUpgradePeriodOver()
        {
            if (!OptionManager.Options.DontShowFreeUpgradePeriodOver)
            {
                Kernel.UIService.ShowFreeUpgradePeriodOver();
            }
        }

        /// <summary>
        /// Says that the subscription has expired, unless the user asked not to see it again.
        /// </summary>
        public static void ShowSubscriptionExpired()
        {
            if (!OptionManager.Options.DontShowSubscriptionExpired)
            {
                Kernel.UIService.ShowExpiredSubscriptionMessage();
            }
        }

        /// <summary>
        /// Takes the serial of a valid licence that the data source holds.
        /// </summary>
        public static bool TrySetSerial(ConnectionEngine engine)
        {
            var license = engine?.Context.Licenses?.FirstOrDefault(l => l.IsValid && !l.IsExpired && l.ProductName == ApplicationManager.Descriptor.Product);
            if (license == null)
            {
                return false;
            }

            Serial = license.Serial;
            LicenseDatasourceID = engine.DataSource.ID;
            return true;
        }

        /// <summary>
        /// Takes the serial the data source assigned to its logged user.
        /// </summary>
        public static bool TrySetSerialFromUser(ConnectionEngine engine)
        {
            var userSerial = engine?.DataSource == null ? null : LicenseManager.GetUserSerial(engine.Context.User.UserEntity);
            if (userSerial == null)
            {
                return false;
            }

            Serial = userSerial.Serial;
            LicenseDatasourceID = engine.DataSource.ID;
            return true;
        }

        /// <summary>
        /// Refreshes a serial's licence token; no token verifies here, so it never succeeds.
        /// </summary>
        public static bool UpdateJwtLicense(string serial, bool showMessage)
        {
            return RegistrationCommonManager.GetLicenseJwtModels(serial).Any(l => l.IsValid);
        }

        /// <summary>
        /// The licence list's form: refreshes the serial's token for the data source. Like the
        /// serial form, it never succeeds here, as no token verifies.
        /// </summary>
        public static LicenseValidationResult UpdateJwtLicense(BaseConnectionDataSource dataSource, string osc, string serial, bool regenerateLicenseString = false)
        {
            if (string.IsNullOrEmpty(serial))
            {
                return LicenseValidationResult.NoLicense;
            }

            if (RegistrationCommonManager.IsBlackListed(serial))
            {
                return LicenseValidationResult.LicenseIsBlockListed;
            }

            return UpdateJwtLicense(serial, false) ? LicenseValidationResult.Valid : LicenseValidationResult.InvalidLicense;
        }

        public static bool ValidateEnterprise()
        {
            return IsEnterpriseEdition;
        }

        public static bool ValidateLicenseJwt(string token)
        {
            return RegistrationCommonManager.GetLicenseJwtModels(token).Any(l => l.IsValid && !l.IsExpired);
        }

        private static bool IsLicensedSerial(string serial)
        {
            return IsValidLicense(serial) && !IsExpired(serial);
        }
    }
}
