namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// What happens when a user vault search finds no entry: nothing, ask first, always let the user
    /// pick one, or leave the open alone.
    /// </summary>
    public enum EmptyUserVaultSearchPromptForCredentials
    {
        Never,
        Prompt,
        Always,
        IgnoreConnectionOpen,
        PromptAskWithSearchCreateOrSelectWithoutSearch,
        PromptAskWithSearchCreteOrDoNotCreateNew,
        PromptAskYesToSearchForWithoutSearch
    }
}
