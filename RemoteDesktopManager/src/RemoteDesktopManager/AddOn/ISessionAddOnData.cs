namespace RemoteDesktopManager.AddOn
{
    public interface ISessionAddOnData
    {
    }
}
