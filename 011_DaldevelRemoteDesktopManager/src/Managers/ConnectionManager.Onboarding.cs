using Daldevel.RemoteDesktopManager.Business.Onboarding;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        /// <summary>
        /// What the first-run wizard chose, set when it finishes.
        /// </summary>
        public static OnboardingData OnboardingData { get; set; }
    }
}
