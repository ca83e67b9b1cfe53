/*
 * Presents a ConnectionPlayList as an entry, with a DataSourceConnectionSource setting. The
 * constructor gives each instance an empty play list.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    public class PlayListConnection : BaseConnection
    {
        public PlayListConnection()
        {
            this.ConnectionPlayList = new ConnectionPlayList();
            this.DataSourceConnectionSource = DataSourceConnectionSource.Default;
        }

        public ConnectionPlayList ConnectionPlayList
        {
            get;
            set;
        }        

        [DefaultValue(DataSourceConnectionSource.Default)]
        public DataSourceConnectionSource DataSourceConnectionSource
        {
            get;
            set;
        }

        /// <summary>
        /// The copy holds the same ConnectionPlayList reference, so item changes made through
        /// either object show in both.
        /// </summary>
        public PlayListConnection CloneConnection()
        {
            PlayListConnection retConnection = this.MemberwiseClone() as PlayListConnection;
            return retConnection;
        }
    }
}
