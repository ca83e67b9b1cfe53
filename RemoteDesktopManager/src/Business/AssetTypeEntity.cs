using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One IT asset type: its group, the sub type an asset entry stores (MetaInformation.AssetSubType and
    /// the entry's sub type), the name shown for it and its icon.
    /// </summary>
    public class AssetTypeEntity
    {
        public AssetTypeEntity(AssetType assetType, string assetSubType, string displayName, string svgName)
        {
            AssetType = assetType;
            AssetSubType = assetSubType;
            DisplayName = displayName;
            SvgName = svgName;
        }

        public AssetType AssetType { get; }

        public string AssetSubType { get; }

        public string DisplayName { get; }

        public string SvgName { get; }

        public Image LargeImage => ImageResources.GetSvgLargeImage(SvgName, ImagePaletteType.None);

        public Image SmallImage => ImageResources.GetSvgSmallImage(SvgName, ImagePaletteType.None);

        public override string ToString() => DisplayName;
    }
}
