namespace Daldevel.RemoteDesktopManager.Business.Onboarding
{
    /// <summary>
    /// The pages of the first-run wizard. The pages post these names back to the wizard, which parses them without
    /// regard to case. Step 1 picks the data source, step 2 handles the entries, step 3 the layout and theme.
    /// </summary>
    public enum OnboardingPage
    {
        DataSourceSelection,
        LocalDataSource,
        CloudDataSource,
        TeamDataSource,
        HubBusinessDataSource,
        BRAROVAN,
        ManageEntries,
        ImportEntries,
        UISettings,
        UISettingsFreeUser,
    }
}
