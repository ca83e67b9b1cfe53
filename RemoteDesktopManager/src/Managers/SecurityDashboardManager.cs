using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Gathers the security dashboard's checks for a data source: each weakness is scored from the
    /// data source setting or application option it names.
    /// </summary>
    static class SecurityDashboardManager
    {
        public static SecurityDashboardInfoEntity GetSecurityData(ConnectionEngine engine)
        {
            var infoEntity = new SecurityDashboardInfoEntity();
            var settings = engine.DataSourceSettings;

            if (settings != null)
            {
                infoEntity.AddWeakness(new SecurityWeaknessAllowOffline(settings.OfflineMode != OfflineMode.Disabled));
                infoEntity.AddWeakness(new SecurityWeaknessForceMfa(settings.ForceDataSourceTwoFactor));
                infoEntity.AddWeakness(new SecurityWeaknessMinimalVersion(settings));
                infoEntity.AddWeakness(new SecurityWeaknessPasswordStrengthEngine(settings.PasswordStrengthMethod));
                infoEntity.AddWeakness(new SecurityWeaknessPasswordTemplate(settings.DefaultPasswordTemplate));
                infoEntity.AddWeakness(new SecurityWeaknessCustomUserPasswordExpiration(settings.PasswordExpirationTime));
            }

            if (engine.DataSource is BaseXmlConnectionDataSource xmlDataSource)
            {
                infoEntity.AddWeakness(new SecurityWeaknessMasterkeyConfigured(xmlDataSource.MasterKey?.Length > 0));
            }

            infoEntity.AddWeakness(new SecurityWeaknessApplicationPasswordEncryption(OptionManager.Options.ApplicationPasswordEncrypt));
            infoEntity.AddWeakness(new SecurityWeaknessAESForZipEncryption(OptionManager.Options.UseZipCryptoCompression));
            infoEntity.AddWeakness(new SecurityWeaknessRDPAuthenticationLevel(OptionManager.Options.RDPAuthenticationLevel));
            infoEntity.AddWeakness(new SecurityWeaknessInsecureSshAlgorithms());
            infoEntity.AddWeakness(new SecurityWeaknessInsecureSshKey());

            return infoEntity;
        }
    }
}
