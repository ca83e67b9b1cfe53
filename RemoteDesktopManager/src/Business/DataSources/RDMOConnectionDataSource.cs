/*
 * Describes a data source kind that is marked as removed. It supplies its images, category, type
 * and display names, plus a message that explains the removal. Its storage operations refuse to
 * act: reading connections yields null, while deleting or saving yields false. Its images all come
 * from one SVG resource, drawn in the dashboard palette for the dashboard image and the brand
 * palette for the large and small images.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable]
    public class RDMOConnectionDataSource : BaseConnectionDataSource
    {
        /// <summary>
        /// Only this image uses the dashboard palette; the large and small images below use the
        /// brand palette.
        /// </summary>
        public override Image DashboardImageLarge => ImageResources.GetSvgLargeImage(SvgNames.RDMO, ImagePaletteType.Dashboard, ImageEffect.None);
        public override Image ImageLarge => ImageResources.GetSvgLargeImage(SvgNames.RDMO, ImagePaletteType.Brand, ImageEffect.None);
        public override Image ImageSmall => ImageResources.GetSvgSmallImage(SvgNames.RDMO, ImagePaletteType.Brand, ImageEffect.None);
        public override DataSourceCategory DataSourceCategory => DataSourceCategory.OnlineStorage;
        public override DataSourceType DataSourceType => DataSourceType.DODatabase;
        public override DataSourceUsage DataSourceUsage => DataSourceUsage.Standard;
        /// <summary>
        /// Because this is true, the message on the next line is the text given for the source.
        /// </summary>
        public override bool IsRemoved => true;
        public override string IsRemovedMessage => MsgResources.DODBDatabaseNoLongerSupported;
        public override string SvgName => SvgNames.Cloud;
        public override string TypeName => BusinessResources.DataSourceType_DODB;
        public override bool DeleteConnection(Connection connection) => false;
        /// <summary>
        /// This gives null, not an empty array, so callers must check for null before they loop
        /// over the connections.
        /// </summary>
        public override Connection[] GetConnections(ConnectionEngine engine = null) => null;
        /// <summary>
        /// The nullable result is set to false, not null, so a save attempt always reports that it
        /// did not succeed.
        /// </summary>
        public override bool? SaveConnection(Connection connection, ConnectionEngine engine = null) => false;
        /// <summary>
        /// This kind of data source is no longer supported (IsRemoved), so no subscription key can be applied to
        /// it: every key is refused.
        /// </summary>
        public RDMOApplyLicenseResult ApplyLicense(string subscriptionKey) => RDMOApplyLicenseResult.InvalidSubscriptionKey;
    }
}
