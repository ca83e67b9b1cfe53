/*
 * Pairs either raw bytes or a file path with a subtype string. Each two-argument constructor sets
 * one of Data or Path and leaves the other null, and the parameterless constructor leaves all
 * three null.
 */
namespace RemoteDesktopManager.AddOn
{
    public class EmbeddedDataInfo
    {
        public EmbeddedDataInfo()
        {
        }

        public EmbeddedDataInfo(byte[] data, string subType)
        {
            this.Data = data;
            this.SubType = subType;
        }

        public EmbeddedDataInfo(string path, string subType)
        {
            this.Path = path;
            this.SubType = subType;
        }

        public byte[] Data
        {
            get;
            set;
        }

        public string Path
        {
            get;
            set;
        }

        public string SubType
        {
            get;
            set;
        }
    }
}
