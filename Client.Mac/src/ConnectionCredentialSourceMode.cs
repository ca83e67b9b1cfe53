namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Where an entry's settings take its credentials from: the values of the credential mode choices
    /// (ConnectionModel.CredentialSourceModeValue), compared with EnumValueModel.Value.
    /// </summary>
    public static class ConnectionCredentialSourceMode
    {
        public const int Default = 0;
        public const int SharedCredential = 1;
        public const int PersonalCredential = 2;
        public const int PrivateVaultCredential = 3;
        public const int ConnectionCredential = 4;
        public const int PrivateCredential = 5;
        public const int Password = 6;
        public const int Captured = 7;
        public const int BeyondTrust = 8;
    }
}
