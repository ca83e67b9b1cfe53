namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Where a password template's exclusion rule lets its characters appear: only first, only
    /// between the first and last character, or only last.
    /// </summary>
    public enum PasswordExclusionRuleUsageOption
    {
        AtBeginning,
        Inner,
        AtEnd,
    }
}
