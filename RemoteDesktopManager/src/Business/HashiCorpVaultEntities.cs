using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A key/value secrets engine of a HashiCorp Vault, listed at the top of the entry picker; its name is its mount point.
    /// </summary>
    public class HashiCorpVaultEngine : IHashiCorpVaultEntity
    {
        public HashiCorpVaultEngine(string name, HashiCorpVaultEngineType engineType)
        {
            Name = name;
            EngineType = engineType;
        }

        public HashiCorpVaultEngineType EngineType { get; set; }

        public Image Image => ImageResources.RibbonPlayListSmall;

        public string Name { get; set; }
    }

    /// <summary>
    /// A secret, or a folder of secrets (its key ends with "/"), under an engine's mount point.
    /// </summary>
    public class HashiCorpVaultSecret : IHashiCorpVaultEntity
    {
        public HashiCorpVaultSecret(string name, string path, string mountPoint, HashiCorpVaultEngineType engineType, bool isFolder)
        {
            Name = name;
            Path = path;
            MountPoint = mountPoint;
            EngineType = engineType;
            IsFolder = isFolder;
        }

        public HashiCorpVaultEngineType EngineType { get; set; }

        public Image Image => IsFolder ? ImageResources.RibbonFolderSmall : ImageResources.RibbonDocumentSmall;

        public bool IsFolder { get; }

        public string MountPoint { get; }

        public string Name { get; set; }

        public string Path { get; }
    }

    /// <summary>
    /// One key/value pair of a secret: the row the entry picker returns.
    /// </summary>
    public class HashiCorpVaultVersion : IHashiCorpVaultEntity
    {
        public HashiCorpVaultVersion(string name, string value, HashiCorpVaultEngineType engineType)
        {
            Name = name;
            Value = value;
            EngineType = engineType;
        }

        public HashiCorpVaultEngineType EngineType { get; set; }

        public Image Image => ImageResources.RibbonDocumentSmall;

        public string Name { get; set; }

        public string Value { get; }
    }
}
