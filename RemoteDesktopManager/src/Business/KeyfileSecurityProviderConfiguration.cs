namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The data source's half of the key file provider: the master key, encrypted with the key in the key file.</summary>
    public class KeyfileSecurityProviderConfiguration
    {
        public string EncryptedMasterkey { get; set; }
    }
}
