namespace Daldevel.RemoteDesktopManager.Business
{
    public enum PamCategoryType
    {
        General,
        BuiltIn,
        Custom,
        Group,
        VerifiedPlaying,
    }
}
