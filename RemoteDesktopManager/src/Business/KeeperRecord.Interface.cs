namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The record as the vault pickers hand it on: the members it lacks are read as
    /// KeeperPasswordRecord reads the same password record.
    /// </summary>
    public partial class KeeperRecord : IKeeperRecord
    {
        public string[] CustomFields => new KeeperPasswordRecord(_passwordRecord).CustomFields;

        public string Url => new KeeperPasswordRecord(_passwordRecord).Url;

        public string GetDomain(CredentialsConnection credentialsConnection) => new KeeperPasswordRecord(_passwordRecord).GetDomain(credentialsConnection);

        public DataPrivateKey GetPrivateKey(CredentialsConnection credentialsConnection) => new KeeperPasswordRecord(_passwordRecord).GetPrivateKey(credentialsConnection);
    }
}
