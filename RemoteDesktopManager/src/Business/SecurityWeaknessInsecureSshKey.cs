/*
 * Scores a dashboard entry by scanning the SSH keys found in the local key manager's default
 * directory. A single key that the manager reports as vulnerable or unsecure gives 0 and false;
 * otherwise the result is 20 and true.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class SecurityWeaknessInsecureSshKey : SecurityWeakness
    {
        /// <summary>
        /// UseOfVulnerableSSHKey is called twice during construction, so the directory is read and
        /// checked twice.
        /// </summary>
        public SecurityWeaknessInsecureSshKey() : base(SecurityDashboardWeakness.InsecureSshKey, !UseOfVulnerableSSHKey() ? 20 : 0, 20, SeverityLevel.Medium, (!UseOfVulnerableSSHKey()), Daldevel.RemoteDesktopManager.Properties.MsgResources.SecurityWeakness_InsecureSshKey, "NIST SP 800-53r5 (CM-6, SC-12)", SecurityReportCategory.ServerConfiguration)
        {
        }
        
        private static bool UseOfVulnerableSSHKey()
        {
            var sshKeyInformationList = LocalSSHKeyManager.GetSSHKeyInformations(LocalSSHKeyManager.DefaultDirectory);

            var useOfvulnerable = false;
            
            // Every key is checked even after a hit, and an empty list leaves the result false.
            foreach (var sshKeyInformation in sshKeyInformationList)
            {
                if (LocalSSHKeyManager.IsVulnerable(sshKeyInformation) || LocalSSHKeyManager.IsUnsecure(sshKeyInformation))
                {
                    useOfvulnerable = true;
                }
            }
            
            return useOfvulnerable;
        }
    }
}
