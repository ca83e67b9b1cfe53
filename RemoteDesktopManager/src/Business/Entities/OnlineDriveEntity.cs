namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>A file of the online drive, as the online account returns it.</summary>
    public class OnlineDriveEntity
    {
        public byte[] Data { get; set; }
    }
}
