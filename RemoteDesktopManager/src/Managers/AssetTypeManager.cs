using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The IT asset types. The first commit holds no catalogue of them, so there is one type per asset
    /// group, named as the group's section on the asset summary page, its sub type being the group's name.
    /// </summary>
    public static class AssetTypeManager
    {
        private static readonly Lazy<AssetTypeEntity[]> assetEntities = new Lazy<AssetTypeEntity[]>(() => new[]
        {
            new AssetTypeEntity(AssetType.General, nameof(AssetType.General), UIResources.lblGeneral, SvgNames.ITAsset),
            new AssetTypeEntity(AssetType.Computer, nameof(AssetType.Computer), UIResources.lblComputer, SvgNames.ITAsset),
            new AssetTypeEntity(AssetType.NetworkEquipment, nameof(AssetType.NetworkEquipment), UIResources.lblNetworkEquipment, SvgNames.ITAsset),
            new AssetTypeEntity(AssetType.Peripheral, nameof(AssetType.Peripheral), UIResources.lblPeripherals, SvgNames.ITAsset),
            new AssetTypeEntity(AssetType.Other, nameof(AssetType.Other), UIResources.lblOther, SvgNames.ITAsset),
        });

        public static AssetTypeEntity[] AssetEntities => assetEntities.Value;

        /// <summary>
        /// The type of the sub type (compared without case); the General type for an empty or unknown one.
        /// </summary>
        public static AssetTypeEntity GetAssetTypeEntity(string assetSubType)
        {
            return AssetEntities.FirstOrDefault(e => string.Equals(e.AssetSubType, assetSubType, StringComparison.OrdinalIgnoreCase))
                ?? AssetEntities[0];
        }
    }
}
