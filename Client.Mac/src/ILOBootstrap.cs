namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The keys the iLO settings page binds to on the entry's iLO model.
    /// </summary>
    public static class ILOBootstrap
    {
        public const string ModelKeyILODynamicInput = "password";
    }
}
