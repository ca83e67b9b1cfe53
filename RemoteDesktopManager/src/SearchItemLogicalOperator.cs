namespace Daldevel.RemoteDesktopManager
{
    public enum SearchItemLogicalOperator
    {
        None,
        All,
        And,
        One,
        Or,
    }
}
