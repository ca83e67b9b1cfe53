using System;
using System.Linq;
using Daldevel.Licensing.Entities;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Licenses;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The licence tokens of the licence list: a token verifies only with the licensing key, which is
    /// not part of this source, so no token is valid and the licence server is not reached.
    /// </summary>
    public static partial class RegistrationManager
    {
        /// <summary>
        /// The licence server's token for a serial; there is no licence server here, so none.
        /// </summary>
        public static DaldevelLicense GetJwtLicenses(string serial, bool showMessage)
        {
            return null;
        }

        public static LicenseValidationResult ValidateTokenJWT(string token)
        {
            return string.IsNullOrEmpty(token) ? LicenseValidationResult.NoLicense : LicenseValidationResult.InvalidLicense;
        }

        public static LicenseValidationResult ValidateTokenJWT(TokenMetadata tokenMetadata)
        {
            return ValidateTokenJWT(tokenMetadata?.RawToken);
        }

        public static bool IsExpiredJwt(JwtLicense license)
        {
            return license == null || license.IsExpired;
        }

        /// <summary>
        /// An expired perpetual licence still upgrades until its expiration; without one the period is over.
        /// </summary>
        public static bool CheckFreeUpgradePeriodOver(DateTime? expirationDate)
        {
            return !expirationDate.HasValue || expirationDate.Value < DateTime.Now;
        }

        /// <summary>
        /// An exclusive licence must be the only licence of the data source (other than its own serial).
        /// </summary>
        public static bool VerifyLicenseExclusivity(DataSourceLicense[] licenses, JwtLicense license)
        {
            return license == null || !license.IsExclusive || licenses == null || licenses.All(l => l.Serial == license.Serial);
        }
    }
}
