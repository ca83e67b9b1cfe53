/*
 * Exposes the MySQL data source's offline mode, ping method and session caching settings as Cocoa
 * key-value coded properties built from EnumValueModel integers. Each setter checks the incoming
 * integer against its enum and falls back to a fixed value when it is null or undefined. The
 * private IsCurrent helpers compare a model's integer with the stored setting.
 * ServerConnectionString derives a connection string that names no database.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Foundation;
using System;
using System.Security.AccessControl;
using System.Security.Cryptography;

namespace Client.Scaffolds
{   
    public partial class MySQLConnectionDataSourceModel : NSObject, IConnectionDataSourceModel
    {
        [Export("offlineMode")]
        public EnumValueModel OfflineModeValue
        {
            set
            {
                // The Will/Did pair around the write lets observers bound to the exported key see
                // the new value; the key string must match the Export name.
                this.WillChangeValue("offlineMode");

                // Null or an integer the enum does not define stores the enum's zero value instead
                // of throwing on the cast.
                if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.OfflineMode), value.Value))
                {
                    _mySQLConnectionDataSource.OfflineMode = default(Daldevel.RemoteDesktopManager.OfflineMode);
                }
                else
                {
                    _mySQLConnectionDataSource.OfflineMode = (Daldevel.RemoteDesktopManager.OfflineMode)value.Value;
                }

                this.DidChangeValue("offlineMode");
            }
        }

        [Export("pingOnlineMethod")]
        public EnumValueModel PingOnlineMethodValue
        {
            set
            {
                this.WillChangeValue("pingOnlineMethod");

                // Same fallback rule as offline mode: invalid input stores the zero value of
                // PingOnlineMethod.
                if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.PingOnlineMethod), value.Value))
                {
                    _mySQLConnectionDataSource.PingOnlineMethod = default(Daldevel.RemoteDesktopManager.PingOnlineMethod);
                }
                else
                {
                    _mySQLConnectionDataSource.PingOnlineMethod = (Daldevel.RemoteDesktopManager.PingOnlineMethod)value.Value;
                }

                this.DidChangeValue("pingOnlineMethod");
            }
        }

        public string ServerConnectionString
        {
            get
            {
                // Works on a clone so clearing Database does not change the live data source's
                // settings.
                var ds = _mySQLConnectionDataSource.Clone() as MySQLConnectionDataSource;
                ds.Database = string.Empty;
                return ds.ConnectionString;
            }
        }

        [Export("sessionCachingType")]
        public EnumValueModel SessionCachingTypeValue
        {
            set
            {
                this.WillChangeValue("sessionCachingType");

                // Here invalid or null input stores ActiveConnections, not the enum's zero value.
                if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.SessionCachingType), value.Value))
                {
                    _mySQLConnectionDataSource.SessionCachingType = Daldevel.RemoteDesktopManager.SessionCachingType.ActiveConnections;
                }
                else
                {
                    _mySQLConnectionDataSource.SessionCachingType = (Daldevel.RemoteDesktopManager.SessionCachingType)value.Value;
                }

                this.DidChangeValue("sessionCachingType");
            }
        }

        public DatabaseUpdater Upgrader { get { return _mySQLConnectionDataSource.Upgrader; } }

        public void SendSchemaToSupport(string body = null)
        {
            _mySQLConnectionDataSource.SendSchemaToSupport(body);
        }

        private bool IsCurrentOfflineMode(EnumValueModel model)
        {
            // True when the model's integer equals the stored enum's underlying value; a model
            // with Value 2 matches whichever member is numbered 2.
            return model.Value == (int)_mySQLConnectionDataSource.OfflineMode;
        }

        private bool IsCurrentPingOnlineMethod(EnumValueModel model)
        {
            return model.Value == (int)_mySQLConnectionDataSource.PingOnlineMethod;
        }

        private bool IsCurrentSessionCachingType(EnumValueModel model)
        {
            return model.Value == (int)_mySQLConnectionDataSource.SessionCachingType;
        }
    }
}
