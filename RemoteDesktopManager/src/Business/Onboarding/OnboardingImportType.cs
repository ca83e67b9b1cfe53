namespace Daldevel.RemoteDesktopManager.Business.Onboarding
{
    /// <summary>
    /// The sources the wizard's import page offers; the page posts the name.
    /// </summary>
    public enum OnboardingImportType
    {
        CSV,
        RDM,
        RoyalTS,
        RDCMan,
    }
}
