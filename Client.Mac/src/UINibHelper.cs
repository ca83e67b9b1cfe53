namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The names of the nibs view controllers load, each the name of the view it holds.
    /// </summary>
    internal static class UINibHelper
    {
        internal const string SelectBitWardenEntryViewName = "SelectBitWardenEntryView";
    }
}
