/*
 * Lets the user pick a Spiceworks group in a sheet. When the view loads, it logs in with the host,
 * username and password given to the constructor and fetches the groups behind a wait dialog. It
 * shows their names through a data table that the nib's array controller binds to. The fetched
 * array and the list model are set together on the main thread, and SelectedGroup maps the
 * selected name back to that array; Refresh repeats the whole fetch.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Core;
using Core.Data;
using Daldevel.SpiceworksManagement;
using Daldevel.SpiceworksManagement.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SpiceworksSelectGroupController")]
    public class SpiceworksSelectGroupController : BaseViewController
    {
        private readonly string _host;
        private readonly string _password;
        private readonly string _username;
        /// <summary>
        /// Holds the last fetched groups and stays null until a fetch returns at least one group.
        /// </summary>
        private SpiceworksGroup[] _groups;
        private SimpleArrayModel _listModel;

        /// <summary>
        /// The Export name and the WillChangeValue/DidChangeValue pair make the setter
        /// KVO-compliant, so the nib's binding to listModel sees each new model.
        /// </summary>
        [Export("listModel")]
        public SimpleArrayModel ListModel
        {
            get { return _listModel; }
            set
            {
                this.WillChangeValue("listModel");
                _listModel = value;
                this.DidChangeValue("listModel");
            }
        }

        [Outlet]
        private NSArrayController acList { get; set; }

        [Outlet]
        private HeaderView hvHeader { get; set; }

        [Outlet]
        private NSTableView tvGroups { get; set; }

        public SpiceworksSelectGroupController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SpiceworksSelectGroupController(NSCoder coder) : base(coder)
        {
        }

        public SpiceworksSelectGroupController(string host, string username, string password) : base("SpiceworksSelectGroup", NSBundle.MainBundle)
        {
            _host = host;
            _username = username;
            _password = password;
        }

        public SpiceworksSelectGroup View
        {
            get { return (SpiceworksSelectGroup)base.View; }
        }

        /// <summary>
        /// Returns the first group whose Name equals the selected name, so two groups sharing a
        /// name resolve to the earlier one. It returns null when nothing is selected or no name
        /// matches.
        /// </summary>
        public SpiceworksGroup SelectedGroup
        {
            get
            {
                if (SelectedObject != null)
                {
                    foreach (var item in _groups)
                    {
                        if (SelectedObject == item.Name)
                        {
                            return item;
                        }
                    }
                }
                return null;
            }
        }

        public string SelectedObject
        {
            get
            {
                // Reads the Name column of the first selected row. The key is the same resource
                // string GenerateGroupsTable uses for its column, so the two must stay in step.
                if (acList.SelectedObjects.Any())
                {
                    return ((NSDictionary)((BindingNode)acList.SelectedObjects[0]).ContentObject)[Properties.MsgResources.Name].ToString();
                }

                return null;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeader.Title = "Available Groups";

            // Starts a fetch as soon as the view is loaded, so the sheet opens with the wait
            // dialog up.
            UpdateList();
        }

        /// <summary>
        /// Builds a one-column table of group names in array order; for example, groups A and B
        /// give two rows, A then B.
        /// </summary>
        private DataTable GenerateGroupsTable(SpiceworksGroup[] groups)
        {
            var table = new DataTable();

            table.Columns.Add(Properties.MsgResources.Name);

            foreach (var item in groups)
            {
                var name = item.Name;

                table.Rows.Add(new[] { name });
            }

            return table;
        }

        private void UpdateList()
        {
            // Login and fetch run inside the wait-progress callback, and each UI change and the
            // _groups write are posted with InvokeOnMainThread.
            Kernel.UIService.ShowWaitProgress(Properties.MsgResources.PleaseWaitWhileTheGroupsAreLoading, () =>
            {
                try
                {
                    var login = SpiceworksManager.Login(_host, _username, _password);
                    // A failed login shows an error and leaves the current list unchanged.
                    if (!login.Result)
                    {
                        InvokeOnMainThread(() => Kernel.UIService.ShowErrorMessage(Properties.MsgResources.UnableToLoginToSpiceworks));
                        return;
                    }

                    var groupsResult = login.WebClient.GetGroups();
                    // A null group array counts as an API error: the message goes to the error
                    // dialog, and the raw XML goes to ApiError.
                    if (groupsResult.SpiceworksGroups == null)
                    {
                        InvokeOnMainThread(() =>
                        {
                            Kernel.UIService.ShowErrorMessage(Properties.MsgResources.UnableToRetrieveTheGroups + Environment.NewLine + groupsResult.Message);
                            SpiceworksManager.ApiError(groupsResult.Xml);
                        });
                        return;
                    }

                    var spiceworksGroups = groupsResult.SpiceworksGroups;

                    if (spiceworksGroups == null)
                    {
                        return;
                    }

                    // An empty result returns silently, which keeps the previous list and _groups.
                    if (!spiceworksGroups.Any())
                    {
                        return;
                    }

                    var objects = GenerateGroupsTable(spiceworksGroups);

                    // Setting _groups and ListModel in one main-thread block keeps SelectedGroup's
                    // lookup in step with what the table shows.
                    InvokeOnMainThread(() =>
                    {
                        _groups = spiceworksGroups;
                        ListModel = new DataTableModel(objects);
                    });
                }
                catch (Exception ex)
                {
                    // Any exception from login or fetch is shown with its message, and the old
                    // list stays in place.
                    InvokeOnMainThread(() => Kernel.UIService.ShowErrorMessage(Properties.MsgResources.UnableToRetrieveTheGroups + Environment.NewLine + ex.Message));
                }
            });
        }

        [Action("butRefresh_Click:")]
        private void butRefresh_Click(NSObject sender)
        {
            // Reruns the same login and fetch, replacing the list only if groups come back.
            UpdateList();
        }

        /// <summary>
        /// Disposes each outlet and sets it to null, skipping outlets that are already null.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acList != null)
            {
                acList.Dispose();
                acList = null;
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
    }
}
