/*
 * Picks the editor view controller for a connection data source by looking up its exact runtime
 * type plus a small integer tag, then creates that controller by reflection. Pairs with no entry
 * get an unsupported-feature placeholder instead. MaxWidth is worked out lazily as the largest
 * public static float MaxWidth property declared by any mapped controller type.
 */
using System;
using System.Collections.Generic;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System.Reflection;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    internal static class DataSourceViewControllerFactory
    {
        /// <summary>
        /// -1 means not computed yet; any non-negative width found by LoadMaxWidth replaces it.
        /// </summary>
        private static float maxWidth = -1;
        /// <summary>
        /// The key pairs the data source's exact type with a tag from GetDataSourceTag. A subclass
        /// of a mapped type finds no entry, because lookup uses GetType rather than walking base
        /// types.
        /// </summary>
        private static readonly Dictionary<(Type, int), Type> modelViewMapping = new Dictionary<(Type, int), Type>();

        static DataSourceViewControllerFactory()
        {
            modelViewMapping.Add((typeof(DropBoxConnectionDataSource), 0), typeof(DropBoxDataSourceViewController));
            modelViewMapping.Add((typeof(GoogleDriveConnectionDataSource), 0), typeof(GoogleDriveConnectionDataSourceViewController));

            modelViewMapping.Add((typeof(HubConnectionDataSource), 0), typeof(HubDataSourceViewController));
            // Tag 1 routes a HubConnectionDataSource whose IsHubPersonal is true to the personal
            // controller instead of the regular hub controller.
            modelViewMapping.Add((typeof(HubConnectionDataSource), 1), typeof(HubPersonalDataSourceViewController));
            modelViewMapping.Add((typeof(HubPersonalConnectionDataSource), 0), typeof(HubPersonalLegacyDataSourceViewController));

            // MariaDB sources reuse the MySQL editor, so MySQLDataSourceViewController appears
            // twice among the mapped values.
            modelViewMapping.Add((typeof(MariaDBConnectionDataSource), 0), typeof(MySQLDataSourceViewController));
            modelViewMapping.Add((typeof(MySQLConnectionDataSource), 0), typeof(MySQLDataSourceViewController));
            modelViewMapping.Add((typeof(RDMSConnectionDataSource), 0), typeof(RDMSDataSourceViewController));
            modelViewMapping.Add((typeof(SQLiteConnectionDataSource), 0), typeof(SQLiteDataSourceViewController));
            modelViewMapping.Add((typeof(SQLServerConnectionDataSource), 0), typeof(SQLServerDataSourceViewController));

            modelViewMapping.Add((typeof(XmlConnectionDataSource), 0), typeof(XmlDataSourceViewController));
            modelViewMapping.Add((typeof(WebDavConnectionDataSource), 0), typeof(WebDavConnectionDataSourceViewController));
        }


        internal static BgalvoTecSourceViewController CreateController(ConnectionEngine engine, BaseConnectionDataSource dataSource)
        {
            // A hub source with IsHubPersonal true builds the key (HubConnectionDataSource, 1) and
            // gets HubPersonalDataSourceViewController; every other source uses tag 0.
            if (modelViewMapping.TryGetValue((dataSource.GetType(), GetDataSourceTag(dataSource)), out Type controllerType))
            {
                // Activator needs a public constructor on the controller type taking
                // (ConnectionEngine, BaseConnectionDataSource) in that order, or it throws
                // MissingMethodException.
                return (BgalvoTecSourceViewController)Activator.CreateInstance(controllerType, engine, dataSource);
            }

            return new UnsupportedDataSourceViewController(dataSource);
        }

        private static int GetDataSourceTag(BaseConnectionDataSource dataSource)
        {
            // Only hub sources can ever produce a non-zero tag.
            if (dataSource is HubConnectionDataSource hubConnectionDataSource && hubConnectionDataSource.IsHubPersonal)
            {
                return 1;
            }

            return 0;
        }

        public static float MaxWidth
        {
            get
            {
                // If no mapped type yields a non-negative value, maxWidth stays -1 and the scan
                // reruns on every read.
                if (maxWidth < 0)
                {
                    LoadMaxWidth();
                }

                return maxWidth;
            }
        }

        private static void LoadMaxWidth()
        {
            foreach (Type controllerType in modelViewMapping.Values)
            {
                // Only public static properties named exactly MaxWidth count;
                // HubPersonalLegacyDataSourceViewController, for example, returns 820.
                var propInfo = controllerType.GetProperty("MaxWidth", BindingFlags.Static | BindingFlags.Public);

                if (propInfo != null)
                {
                    // The as float? cast yields null for a property of any other type, such as
                    // double, so that property is skipped.
                    float? currentValue = propInfo.GetValue(controllerType, null) as float?;
                    if (currentValue.HasValue && currentValue > maxWidth)
                    {
                        maxWidth = currentValue.Value;
                    }

                }
            }
        }
    }
}
