/*
 * Lets the user pick a Spiceworks group and then a device, using the host and credentials given at
 * construction. Groups are fetched behind a wait-progress dialog and shown through the listModel
 * binding. Devices are fetched the same way on Refresh, and each group selection change rebuilds
 * the device list from the cached device result, filtered to the selected group. Both lists are
 * name tables (devices add a description column), and the Selected properties map the selected
 * row's name back to the downloaded objects. Login, API and exception errors are shown through
 * UIService on the main thread.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using Core;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.SpiceworksManagement;
using Daldevel.SpiceworksManagement.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SpiceworksSelectDeviceViewController")]
    public class SpiceworksSelectDeviceViewController : Client.BaseViewController
    {
        /// <summary>
        /// Credentials passed to every SpiceworksManager.Login call; only the three-argument
        /// constructor sets them, so instances built by the nib constructors keep them null.
        /// </summary>
        private readonly string _host;
        private readonly string _password;
        private readonly string _username;


        /// <summary>
        /// Unfiltered device array from the latest load; the table may show only a subset, but
        /// SelectedDevice searches this whole array by name.
        /// </summary>
        private SpiceworksDevice[] _spiceworksDeviceResult;
        /// <summary>
        /// Group array from the latest non-empty group load, searched by SelectedGroup.
        /// </summary>
        private SpiceworksGroup[] _spiceworksGroupResult;
        private SimpleArrayModel _listModel;
        private SimpleArrayModel _listModelDevices;
        /// <summary>
        /// Kept so a group selection change can refilter without signing in and downloading devices
        /// again; LoadDevices with useCache set reads it, and each successful device load writes it.
        /// </summary>
        private SpiceworksDevicesResult _spiceworksDevicesResultCache;

        [Outlet]
        private NSArrayController acList { get; set; }

        [Outlet]
        private NSArrayController acListDevice { get; set; }

        [Outlet]
        private Client.HeaderView hvHeader { get; set; }

        [Outlet]
        private NSTableView tvGroups { get; set; }
        
        /// <summary>
        /// The Will/Did pair raises KVO change notifications for the exported key, so anything
        /// bound to listModel reloads when a new model is assigned; a plain field write would not
        /// notify the bindings.
        /// </summary>
        [Export("listModel")]
        public SimpleArrayModel ListModel
        {
            get { return _listModel; }
            set
            {
                this.WillChangeValue("listModel");
                this._listModel = value;
                this.DidChangeValue("listModel");
            }
        }

        /// <summary>
        /// Same KVO pattern as listModel, for the device table.
        /// </summary>
        [Export("listModelDevices")]
        public SimpleArrayModel ListModelDevices
        {
            get { return _listModelDevices; }
            set
            {
                this.WillChangeValue("listModelDevices");
                this._listModelDevices = value;
                this.DidChangeValue("listModelDevices");
            }
        }

        /// <summary>
        /// Maps the selected device row back to its object by comparing the row's name with each
        /// downloaded device; with duplicate names the first match wins, and no selection gives
        /// null.
        /// </summary>
        public SpiceworksDevice SelectedDevice
        {
            get
            {
                if (SelectedObject != null)
                {
                    foreach (var spiceworksDevice in _spiceworksDeviceResult)
                    {
                        if (SelectedObject == spiceworksDevice.Name)
                        {
                            return spiceworksDevice;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Group counterpart of SelectedDevice, matching SelectedObjectGroup against the downloaded
        /// groups by name.
        /// </summary>
        public SpiceworksGroup SelectedGroup
        {
            get
            {
                if (SelectedObjectGroup != null)
                {
                    foreach (var spiceworksGroup in _spiceworksGroupResult)
                    {
                        if (SelectedObjectGroup == spiceworksGroup.Name)
                        {
                            return spiceworksGroup;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Reads the Col0 cell, which DataTableFromResult fills with the device name, from the
        /// first selected row through the binding node's dictionary; returns null when nothing is
        /// selected.
        /// </summary>
        public String SelectedObject
        {
            get
            {
                if (acListDevice.SelectedObjects.Any())
                    return ((NSDictionary)((Client.BindingNode)acListDevice.SelectedObjects[0]).ContentObject)["Col0"].ToString();

                return null;
            }
        }

        /// <summary>
        /// Same lookup on the group controller; the device DataTableFromResult also reads it to
        /// filter rows.
        /// </summary>
        public String SelectedObjectGroup
        {
            get
            {
                if (acList.SelectedObjects.Any())
                    return ((NSDictionary)((Client.BindingNode)acList.SelectedObjects[0]).ContentObject)["Col0"].ToString();

                return null;
            }
        }

        /// <summary>
        /// Starts two separate wait-progress loads, each signing in on its own: one reloads groups,
        /// the other reloads all devices uncached and replaces the cache.
        /// </summary>
        [Action("butRefresh_Click:")]
        private void butRefresh_Click(NSObject sender)
        {
            LoadGroups();
            
            LoadDevices(false);
        }

        public SpiceworksSelectDeviceViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SpiceworksSelectDeviceViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the SpiceworksSelectDeviceView nib from the main bundle and keeps the credentials
        /// for later sign-ins.
        /// </summary>
        public SpiceworksSelectDeviceViewController(string host, string username, string password)
            : base("SpiceworksSelectDeviceView", NSBundle.MainBundle)
        {
            _host = host;
            _username = username;
            _password = password;
        }

        /// <summary>
        /// Outlets are connected by now, so the delegate and header can be set here; only groups
        /// are fetched at this point, and devices are filled in by Refresh or by a group selection
        /// change.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            tvGroups.Delegate =new TableDelegate(this);

            hvHeader.Title = MsgResources.PleaseSelectADevice;


            LoadGroups();
        }

        /// <summary>
        /// Rebuilds the device list on every group table selection change, using the cached device
        /// result when one exists, so switching groups needs no new download once devices have been
        /// loaded.
        /// </summary>
        private class TableDelegate : NSTableViewDelegate
        {
            private readonly SpiceworksSelectDeviceViewController _view;

            public TableDelegate(SpiceworksSelectDeviceViewController view)
            {
                _view = view;
            }

            public override void SelectionDidChange(Foundation.NSNotification notification)
            {
                _view.LoadDevices(true);
            }
        }


        /// <summary>
        /// Builds a one-column table of group names; Col0 is the column SelectedObjectGroup reads
        /// back.
        /// </summary>
        private DataTable DataTableFromResult(SpiceworksGroup[] spiceworksGroupResult)
        {
            var dataTable = new DataTable();
            dataTable.Columns.Add("Col0");

            foreach (var spiceworksGroup in spiceworksGroupResult)
                dataTable.Rows.Add(spiceworksGroup.Name);

            return dataTable;
        }


        /// <summary>
        /// Keeps only devices in the selected group when one is selected. Example: with group
        /// "Servers" selected, a device is added only if GetDeviceGroups for it contains "servers";
        /// with no group selected every device is added. A group with no matching devices gives an
        /// empty table, which callers still assign.
        /// </summary>
        private DataTable DataTableFromResult(SpiceworksDevice[] spiceworksDeviceResult)
        {
            var dataTable = new DataTable();
            dataTable.Columns.Add("Col0");
            dataTable.Columns.Add(MsgResources.Description);

            foreach (var spiceworksDevice in spiceworksDeviceResult)
            {
                if (SelectedObjectGroup != null)
                {
                    // The selected group name is lowercased before the Contains lookup.
                    if (!SpiceworksManager.GetDeviceGroups(spiceworksDevice).Contains(SelectedObjectGroup.ToLower()))
                        continue;
                }

                dataTable.Rows.Add(spiceworksDevice.Name, spiceworksDevice.Description);
            }

            return dataTable;
        }

        /// <summary>
        /// With useCache false it only queues LoadInternalDevices behind the wait dialog and
        /// returns. With useCache true it rebuilds the table from the cache when there is one, and
        /// otherwise signs in and fetches directly, without a wait dialog.
        /// </summary>
        private void LoadDevices(bool useCache = false)
        {
            if (!useCache)
            {
                UIService.ShowWaitProgress(MsgResources
                    .PleaseWaitWhileTheGroupsAndDevicesAreLoading, LoadInternalDevices);

                return;
            }


            try
            {
                SpiceworksDevicesResult spiceworksRes;
                // useCache is always true at this point, so this only tests for a cache; a hit
                // skips the network entirely.
                if (useCache && _spiceworksDevicesResultCache != null)
                {
                    spiceworksRes = _spiceworksDevicesResultCache;
                }
                else
                {
                    var result = SpiceworksManager.Login(_host, _username, _password);
                    if (!result.Result)
                    {
                        InvokeOnMainThread(() => { bool res = UIService.ShowErrorMessage(MsgResources.UnableToLoginToSpiceworks); });
                        return;
                    }

                    spiceworksRes = result.WebClient.GetDevices();
                    // Only a result that has a device array is cached, so a cached result never
                    // takes the error branch below.
                    if (spiceworksRes.SpiceworksDevices != null)
                        _spiceworksDevicesResultCache = spiceworksRes;
                }

                if (spiceworksRes.SpiceworksDevices == null)
                {
                    InvokeOnMainThread(
                        () =>
                        {
                            bool res = UIService.ShowErrorMessage(
                                MsgResources.UnableToRetrieveTheGroups + "\n" + spiceworksRes.Message);
                            SpiceworksManager.ApiError(spiceworksRes.Xml);
                        });
                    return;
                }

                _spiceworksDeviceResult = spiceworksRes.SpiceworksDevices;

                // An empty device array leaves the earlier device table in place instead of
                // clearing it.
                if (_spiceworksDeviceResult == null || !_spiceworksDeviceResult.Any())
                    return;


                var dataTableDevice = DataTableFromResult(_spiceworksDeviceResult);

                this.ListModelDevices = new DataTableModel(dataTableDevice);
            }
            catch (Exception ex)
            {
                InvokeOnMainThread(() => { bool res = UIService.ShowErrorMessage(ex.Message); });
            }
        }

        /// <summary>
        /// Only groups are fetched and bound by the callee, despite its name.
        /// </summary>
        private void LoadGroups()
        {
            UIService.ShowWaitProgress(MsgResources.PleaseWaitWhileTheGroupsAndDevicesAreLoading,LoadDevicesAndGroups);
        }

        /// <summary>
        /// Uncached device load used by Refresh; it always signs in and fetches, and refreshes
        /// the cache.
        /// </summary>
        private void LoadInternalDevices()
        {
            try
            {
                var result = SpiceworksManager.Login(_host, _username, _password);
                if (!result.Result)
                {
                    // Each failure path reports through InvokeOnMainThread and returns before
                    // touching the cache or the bound model.
                    InvokeOnMainThread(
                        () =>
                        {
                            bool res = UIService.ShowErrorMessage(MsgResources.UnableToLoginToSpiceworks);
                        });
                    return;
                }

                var spiceworksDevicesResult = result.WebClient.GetDevices();

                if (spiceworksDevicesResult.SpiceworksDevices == null)
                {
                    InvokeOnMainThread(
                        () =>
                        {
                            bool res = UIService.ShowErrorMessage(
                                MsgResources.UnableToRetrieveTheGroups + "\n" + spiceworksDevicesResult.Message);
                            SpiceworksManager.ApiError(spiceworksDevicesResult.Xml);
                        });
                    return;
                }


                _spiceworksDeviceResult = spiceworksDevicesResult.SpiceworksDevices;
                // Set before the empty check, so an empty download still becomes the cache that
                // later group changes read.
                _spiceworksDevicesResultCache = spiceworksDevicesResult;


                if (_spiceworksDeviceResult == null || !_spiceworksDeviceResult.Any())
                    return;

                

                var dataTableDevice = DataTableFromResult(_spiceworksDeviceResult);


                this.ListModelDevices = new DataTableModel(dataTableDevice);
            }
            catch (Exception ex)
            {
                InvokeOnMainThread(() => { bool res = UIService.ShowErrorMessage(ex.Message); });
            }
        }


        /// <summary>
        /// Signs in and fetches groups, binding them through ListModel; an API failure shows the
        /// message and passes the raw XML to SpiceworksManager.ApiError.
        /// </summary>
        private void LoadDevicesAndGroups()
        {


            try
            {
                var result = SpiceworksManager.Login(_host, _username, _password);
                if (!result.Result)
                {
                    InvokeOnMainThread(
                        () =>
                        {
                            bool res = UIService.ShowErrorMessage(MsgResources.UnableToLoginToSpiceworks);
                        });
                    return;
                }

                var spiceworksGroupsResult = result.WebClient.GetGroups();

                if (spiceworksGroupsResult.SpiceworksGroups == null)
                {
                    InvokeOnMainThread(
                        () =>
                        {
                            bool res = UIService.ShowErrorMessage(
                                MsgResources.UnableToRetrieveTheGroups + "\n" + spiceworksGroupsResult.Message);
                            SpiceworksManager.ApiError(spiceworksGroupsResult.Xml);
                        });
                    return;
                }

                // With no groups the earlier group model stays in place, and so do the groups it
                // shows.
                if (spiceworksGroupsResult.SpiceworksGroups == null || !spiceworksGroupsResult.SpiceworksGroups.Any())
                    return;

                _spiceworksGroupResult = spiceworksGroupsResult.SpiceworksGroups;

                var dataTable = DataTableFromResult(_spiceworksGroupResult);


                this.ListModel = new DataTableModel(dataTable);
                
            }
            catch (Exception ex)
            {
                // Unlike the device loaders, this prefixes the exception text with the groups
                // error message.
                InvokeOnMainThread(() => { bool res = UIService.ShowErrorMessage(MsgResources.UnableToRetrieveTheGroups + "\n" + ex.Message); });
            }

        }

        /// <summary>
        /// Disposes each outlet and then nulls it, so a repeated call skips objects already
        /// released; the Selected properties read these outlets and must not be used afterwards.
        /// </summary>
        private void CleanupUnmanagedResources()
        {
            if (acList != null)
            {
                acList.Dispose();
                acList = null;
            }

            if (acListDevice != null)
            {
                acListDevice.Dispose();
                acListDevice = null;
            }

            if (hvHeader != null)
            {
                hvHeader.Dispose();
                hvHeader = null;
            }

            if (tvGroups != null)
            {
                tvGroups.Dispose();
                tvGroups = null;
            }
        }
        /// <summary>
        /// Hides the base View with a typed view; the cast throws if the loaded view is not a
        /// SpiceworksSelectGroup.
        /// </summary>
        public new SpiceworksSelectGroup View => (SpiceworksSelectGroup) base.View;
    }
}
