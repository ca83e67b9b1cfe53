namespace Daldevel.RemoteDesktopManager
{
    public enum DuplicateEntrySuffixMethod
    {
        Advanced,
        Append,
        Increment,
        IncrementalValue,
    }
}
