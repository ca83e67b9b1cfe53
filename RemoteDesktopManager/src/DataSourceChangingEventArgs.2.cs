/*
 * Event data pairing a current data source with a new one; both properties are settable, so a
 * handler can substitute either, and the inherited Cancel flag lets it mark the event cancelled.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    public class DataSourceChangingEventArgs : CancelEventArgs
    {
        public DataSourceChangingEventArgs(BaseConnectionDataSource currentDataSource, BaseConnectionDataSource newDataSource)
        {
            CurrentDataSource = currentDataSource;
            NewDataSource = newDataSource;
        }

        public BaseConnectionDataSource CurrentDataSource { get; set; }
        public BaseConnectionDataSource NewDataSource { get; set; }
    }
}
