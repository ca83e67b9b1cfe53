using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PolicyManager
    {
        /// <summary>
        /// Ensures Policy is never null before any caller reads it, though the setter may later
        /// replace it.
        /// </summary>
        static PolicyManager()
        {
            PolicyManager.Policy = new PolicyInformation();
        }

        /// <summary>
        /// Gets the policy information object
        /// </summary>
        public static PolicyInformation Policy { get; set; }

        /// <summary>
        /// Always true, so callers never block the RDP local password policy.
        /// </summary>
        public static bool AllowRDPLocalPasswordPolicy => true;

        /// <summary>
        /// Shows an error message stating that the action is disabled due to a policy
        /// </summary>
        /// <param name="policyName"></param>
        public static void ShowActionDisabledMessage(string policyName)
        {
        }
    }
}
