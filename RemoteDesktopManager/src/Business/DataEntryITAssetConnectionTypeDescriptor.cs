/*
 * Describes the IT asset data entry type. The base constructor gets its localized name, enum value
 * and SVG name, and its category is IT. Images and the SVG name depend on the sub type string,
 * which is looked up as an asset type entity through AssetTypeManager.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryITAssetConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        public DataEntryITAssetConnectionTypeDescriptor() :
            base(BusinessResources.DataEntryConnectionType_ITAsset, DataEntryConnectionType.ITAsset,
                SvgNames.ITAsset)
        {

        }

        public override DataEntryCategory Category => DataEntryCategory.IT;

        /// <summary>
        /// Each image or SVG getter does a fresh AssetTypeManager lookup for the given sub type;
        /// nothing is cached between calls.
        /// </summary>
        public override Image GetLargeImage(string connectionSubType)
        {
            return AssetTypeManager.GetAssetTypeEntity(connectionSubType).LargeImage;
        }

        public override Image GetSmallImage(string connectionSubType)
        {
            return AssetTypeManager.GetAssetTypeEntity(connectionSubType).SmallImage;
        }

        public override string GetSvgName(string connectionSubType)
        {
            return AssetTypeManager.GetAssetTypeEntity(connectionSubType).SvgName;
        }

        public override object GetConnectionType()
        {
            return ConnectionType;
        }

        /// <summary>
        /// The sub type is ignored, so every IT asset sub type matches.
        /// </summary>
        public override bool IsOfType(DataEntryConnectionType connectionType, string connectionSubType)
        {
            return ConnectionType == connectionType;
        }
    }
}
