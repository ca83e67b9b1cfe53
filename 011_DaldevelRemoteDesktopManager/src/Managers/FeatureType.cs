namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Feature flags; order any new value last, because these are implicit integers and inserting
    /// one earlier shifts every later value.
    /// </summary>
    public enum FeatureType
    {
        CyberArkDashboard,
        DaldevelGateway,
        DODToHubPersonalMigrator,
        OfflineInMemory,
        OnboardingWizard,
        QuickConnect,
        RDMCheckOut,
        RDMJump,
        ReportAnIssue,
        SessionRecording,
        SystemVaultTree,
        TemporaryAccess,
        UserInterfaceInteraction,
        WakeOnLan,
        CyberArkPSMForSSH,
        BackgroundVaultSync,
    }
}
