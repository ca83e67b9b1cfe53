/*
 * Reports whether the configured SSH algorithm lists differ from the library defaults, and turns
 * that result into a dashboard entry. EnableUseOfUnsecureSSHKey builds default cipher, host key,
 * key exchange and MAC lists and parses the four sensitive option strings into a matching set. It
 * then asks UnsecureSshAlgorithmEnabled to compare each pair by SSH name and enabled state.
 */
using System.Linq;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SecurityWeaknessInsecureSshAlgorithms : SecurityWeakness
    {
        /// <summary>
        /// The check runs twice per construction, once for the score and once for the pass flag.
        /// Any changed enabled state gives 0 and false, and no change gives 20 and true.
        /// </summary>
        public SecurityWeaknessInsecureSshAlgorithms() : base(SecurityDashboardWeakness.InsecureSshAlgorithms, !EnableUseOfUnsecureSSHKey() ? 20 : 0, 20, SeverityLevel.Medium, (!EnableUseOfUnsecureSSHKey()), Daldevel.RemoteDesktopManager.Properties.MsgResources.SecurityWeakness_InsecureSshAlgorithms, "NIST SP 800-53r5 (CM-6, SC-12)", SecurityReportCategory.ServerConfiguration)
        {
        }
        
        private static bool EnableUseOfUnsecureSSHKey()
        {
            var useOfvulnerable = false;

            // Each default list comes from its own SshAlgorithms instance and serves as the
            // baseline for the comparison.
            var cipherItemsDefualt = new SshAlgorithms().GetCipherList();
            var hostKeyItemsDefault = new SshAlgorithms().GetHostKeyList();
            var kexItemsDefault = new SshAlgorithms().GetKexList();
            var macItemsDefault = new SshAlgorithms().GetMacList();
            
            // Turns the four current option strings into one algorithm set through the terminal
            // service.
            var algorithms = Kernel.TerminalService.SshAlgorithmList(
                OptionManager.OptionSensitive.SshAlgorithmCipherString,
                OptionManager.OptionSensitive.SshAlgorithmHostKeyString,
                OptionManager.OptionSensitive.SshAlgorithmKexString,
                OptionManager.OptionSensitive.SshAlgorithmMacString);
            
            // The || chain stops at the first category that differs, so no further categories are
            // compared once one has changed.
            if (UnsecureSshAlgorithmEnabled(algorithms.GetCipherList(), cipherItemsDefualt) ||
                UnsecureSshAlgorithmEnabled(algorithms.GetHostKeyList(), hostKeyItemsDefault) ||
                UnsecureSshAlgorithmEnabled(algorithms.GetKexList(), kexItemsDefault) ||
                UnsecureSshAlgorithmEnabled(algorithms.GetMacList(), macItemsDefault))
            {
                useOfvulnerable = true;
            }

            return useOfvulnerable;
        }

        /// <summary>
        /// Returns true when any configured item whose SSH name also appears in the defaults has a
        /// different IsEnabled value. This covers a cipher that is off by default but turned on,
        /// and the reverse. Names missing from the defaults are skipped, and an empty array returns
        /// false.
        /// </summary>
        private static bool UnsecureSshAlgorithmEnabled(SshAlgorithms.Item[] algorithmItems, SshAlgorithms.Item[] defaultItems)
        {
            var enableUnsecureAlgorithm = false;
            
            foreach (var item in algorithmItems)
            {
                // Matching uses the exact SshName, and if the defaults hold duplicate names, only
                // the first match counts.
                var itemSameAsDefault = defaultItems.FirstOrDefault(x => x.SshName == item.SshName);
                if (itemSameAsDefault != null)
                {
                    if (itemSameAsDefault.IsEnabled != item.IsEnabled)
                    {
                        // The loop keeps checking the remaining items, but once the result is true
                        // it stays true.
                        enableUnsecureAlgorithm = true;
                    }
                }
            }

            return enableUnsecureAlgorithm;
        }
    }
}
