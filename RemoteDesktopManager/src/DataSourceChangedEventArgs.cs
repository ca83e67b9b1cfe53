/*
 * Carries the data source involved in a change as a read-only property set once in the
 * constructor; inheriting CancelEventArgs adds a settable Cancel flag.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    public class DataSourceChangedEventArgs : CancelEventArgs
    {
        public DataSourceChangedEventArgs(BaseConnectionDataSource connectionDataSource)
        {
            DataSource = connectionDataSource;
        }

        public BaseConnectionDataSource DataSource { get; }
    }
}
