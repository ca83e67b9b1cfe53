namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The IDs credentials held in memory are kept under when they aren't an entry's own: the user's personal
    /// credential is kept under its built-in credential ID.
    /// </summary>
    public static class CredentialIdConstants
    {
        public const string Personal = ConnectionGuid.CredMyPersonalCredential;
    }
}
