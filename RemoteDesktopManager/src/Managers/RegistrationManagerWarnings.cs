namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The licence warnings the user hid on the dashboard, shown again from the notification preferences.
    /// </summary>
    internal static class RegistrationManagerWarnings
    {
        private static readonly string[] LicenseWarningPrefixes = { "Kernel.LicensingService", "Kernel.ApplicationInfo", "RDM.LicenseManager" };

        extension(RegistrationManager)
        {
            /// <summary>Unhides, in both hidden-warning lists, every warning whose id starts with a licence prefix.</summary>
            internal static void RestoreLicensesDashboardWarnings()
            {
                foreach (var prefix in LicenseWarningPrefixes)
                    DashboardWarningManager.RestoreWarning(prefix);
            }
        }
    }
}
