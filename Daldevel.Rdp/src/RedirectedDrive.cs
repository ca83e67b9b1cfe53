namespace Daldevel.Rdp
{
    /// <summary>
    /// A local folder shared with the remote session under a drive name.
    /// </summary>
    public class RedirectedDrive
    {
        public string Name { get; set; }

        public string Path { get; set; }
    }
}
