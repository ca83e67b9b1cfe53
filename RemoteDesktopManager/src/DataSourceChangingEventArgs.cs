/*
 * Event arguments for a pending switch between two data sources, holding the current one and the
 * proposed one. Inheriting CancelEventArgs lets a handler set Cancel, and both properties have
 * setters, so a handler may also replace either source before the raiser reads them back.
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
