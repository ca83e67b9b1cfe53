namespace Daldevel.RemoteDesktopManager
{
    public enum HashiCorpVaultEngineType
    {
        KeyValue1,
        KeyValue2,
        KeyValueVersion2,
        KVV2,
        KvV2 = KVV2,
    }
}
