namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>What a check-in does to the account, unless the policy keeps the default.</summary>
    public class PamCheckInActionInfo
    {
        public PamCheckInAction[] Actions { get; set; } = [];

        public PamCheckInActionMode Mode { get; set; }
    }
}
