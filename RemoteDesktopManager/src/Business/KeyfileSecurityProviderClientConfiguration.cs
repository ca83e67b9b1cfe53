namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>This machine's half of the key file provider: where its key file is.</summary>
    public class KeyfileSecurityProviderClientConfiguration
    {
        public KeyfileSecurityProviderClientConfiguration()
        {
        }

        public KeyfileSecurityProviderClientConfiguration(string filePath)
        {
            this.FilePath = filePath;
        }

        public string FilePath { get; set; }
    }
}
