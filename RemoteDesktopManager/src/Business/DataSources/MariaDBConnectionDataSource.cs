/*
 * Declares the MariaDB data source as a MySQLConnectionDataSource that keeps all inherited
 * behaviour and overrides only its identity: data source type, SVG name, display name and images.
 * Each image is fetched from ImageResources on every get and is marked XmlIgnore, so serialization
 * skips it. The dashboard image uses the Work palette and the others use Light.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml.Serialization;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class MariaDBConnectionDataSource : MySQLConnectionDataSource
    {
        [XmlIgnore]
        public override Image DashboardImageLarge => ImageResources.GetSvgLargeImage(SvgNames.MariaDB, ImagePaletteType.Work);

        [XmlIgnore]
        public override Image ImageLarge => ImageResources.GetSvgLargeImage(SvgNames.MariaDB, ImagePaletteType.Light);

        [XmlIgnore]
        public override Image ImageSmall => ImageResources.GetSvgSmallImage(SvgNames.MariaDB, ImagePaletteType.Light);

        public override DataSourceType DataSourceType => DataSourceType.MariaDB;

        public override string SvgName => SvgNames.MariaDB;

        public override string TypeName => BusinessResources.DataSourceType_MariaDB;
    }
}
