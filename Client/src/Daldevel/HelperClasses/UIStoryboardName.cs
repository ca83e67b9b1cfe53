namespace Daldevel.HelperClasses
{
    /// <summary>
    /// Names of the storyboards and nibs the view controllers load; a name is the view's own name.
    /// </summary>
    public static class UIStoryboardName
    {
        public static string EmbeddedRemoteProgramsView => nameof(EmbeddedRemoteProgramsView);
    }
}
