namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// The add-ins' nib names; a nib name's value is its own name (no nib is in the first commit).
    /// </summary>
    public static class AddinResources
    {
        public static string EditDataEntrySecurityQuestionsValues_Dialog => nameof(EditDataEntrySecurityQuestionsValues_Dialog);
    }
}
