namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The image of a custom image entry, as the image managers read and write it: the entry's own
    /// Image bytes and their ImageMD5.
    /// </summary>
    public class ConnectionCustomImage
    {
        readonly Connection connection;

        public ConnectionCustomImage(Connection connection)
        {
            this.connection = connection;
        }

        public byte[] Image
        {
            get { return connection.Image; }
            set { connection.Image = value; }
        }

        public string ImageMD5
        {
            get { return connection.ImageMD5; }
            set { connection.ImageMD5 = value; }
        }
    }
}
