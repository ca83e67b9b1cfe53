/*
 * A view controller contract exposing a data source, a toolbar, a change event and a refresh
 * method.
 */
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System;

namespace Client
{
    public interface IDataSourceInfoViewController
    {
        /// <summary>
        /// Raised by implementers when DataSource changes.
        /// </summary>
        event EventHandler DataSourceChanged;
        BaseConnectionDataSource DataSource { get; }
        ActionBar Toolbar { get; }
        void RefreshInformation();
    }
}
