namespace Daldevel.RemoteDesktopManager
{
    [System.Flags]
    public enum SerializationMode
    {
        None = 0,
        Default = 1,
        AllFull = 2,
        Clear = 4,
        Compare = 8,
        Crypted = 16,
        CutCopy = 32,
        Full = 64,
        FullData = 128,
        Json = 256,
        Jump = 512,
        Offline = 1024,
        PropertyAttribute = 2048,
        RegenID = 4096,
        Variable = 8192,
        WEMPassword = 16384,
    }
}
