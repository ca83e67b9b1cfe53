namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Hooks SerializationManager and EncryptionManager call on an object they write or have just read.
    /// </summary>
    public interface ISerializationEvents
    {
        void BeforeSerialization();

        void AfterDeserialization();
    }
}
