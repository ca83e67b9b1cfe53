/*
 * Lets the user pick a group from a remote service, signing in with the host and credentials given
 * to the constructor. AwakeFromNib and the refresh action both call LoadGroups, which runs inside
 * a wait-progress call: sign in, fetch the groups, store them and publish a one-column table as
 * listModel for the array controller. A failed sign-in, a failed fetch or an exception shows an
 * error on the main thread and leaves the previous list in place. Selection maps the first
 * selected row's groupname back to the first stored group with that name.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Daldevel.SpiceworksManagement;
using Daldevel.SpiceworksManagement.Business;
using Foundation;
using Core;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SpiceworksSelectGroupController")]
    public partial class SpiceworksSelectGroupController : BaseViewController
    {
        /// <summary>
        /// Kept for the life of the controller because every load, including each refresh, signs in
        /// again.
        /// </summary>
        readonly string _host;
        readonly string _password;
        readonly string _username;

        /// <summary>
        /// Null until the first non-empty load; it is set just before ListModel so the name lookup
        /// matches the rows on screen.
        /// </summary>
        SpiceworksGroup[] _groups;

        private SimpleArrayModel _listModel;

        /// <summary>
        /// The change notifications make the bound array controller pick up the new model.
        /// </summary>
        [Export("listModel")]
        public SimpleArrayModel ListModel
        {
            get { return _listModel; }
            set
            {
                WillChangeValue("listModel");
                _listModel = value;
                DidChangeValue("listModel");
            }
        }

        /// <summary>
        /// Null when nothing is selected; if names repeat, the first group with that name is
        /// returned.
        /// </summary>
        public SpiceworksGroup SelectedGroup => SelectedObject == null ? null : _groups.FirstOrDefault(group => SelectedObject == @group.Name);

        /// <summary>
        /// Reads only the first selected row; the groupname key must match the column added in
        /// GetData.
        /// </summary>
        public string SelectedObject => acList.SelectedObjects.Any() ? ((NSDictionary)((BindingNode)acList.SelectedObjects[0]).ContentObject)[@"groupname"].ToString() : null;

        public SpiceworksSelectGroup View => (SpiceworksSelectGroup)base.View;

        #region Constructors
        public SpiceworksSelectGroupController (IntPtr handle) : base (handle)
        {
        }

        /// <summary>
        /// Called when created from UnmanagedCode
        /// </summary>
        /// <param name="coder">Coder.</param>
        [Export("initWithCoder:")]
        public SpiceworksSelectGroupController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpiceworksSelectGroupController"/> class.
        /// </summary>
        public SpiceworksSelectGroupController(string host, string username, string password) : base(Client.ClientApplication.IsMac() ? "SpiceworksSelectGroup_Mac" : "SpiceworksSelectGroup", NSBundle.MainBundle)
        {
            _host = host;
            _username = username;
            _password = password;
        }
        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeader.Title = MsgResources.SelectTheGroupThatYouWantToAccess;

            LoadGroups();
        }

        /// <summary>
        /// Runs the full sign-in and fetch again rather than re-reading stored groups.
        /// </summary>
        partial void butRefresh_Click(NSObject sender)
        {
            LoadGroups();
        }

        /// <summary>
        /// One groupname column and one row per group in array order, so two groups give two rows.
        /// </summary>
        private DataTable GetData(SpiceworksGroup[] groups)
        {
            DataTable table = new DataTable();

            table.Columns.Add(@"groupname");

            foreach (var group in groups)
            {
                var name = group.Name;

                table.Rows.Add(name);
            }

            return table;
        }

        private void LoadGroups()
        {
            // Every step below runs inside the wait-progress callback, and error messages are sent
            // to the main thread with InvokeOnMainThread.
            Kernel.UIService.ShowWaitProgress(MsgResources.PleaseWaitWhileTheGroupsAreLoading, () =>
            {
                try
                {
                    SpiceworksGroupsResult result;

                    SpiceworksLoginResult spiceworksLoginResult = SpiceworksManager.Login(_host, _username, _password);
                    // On a failed sign-in nothing is fetched and the current list stays as it is.
                    if (!spiceworksLoginResult.Result)
                    {
                        InvokeOnMainThread(() => Kernel.UIService.ShowErrorMessage(MsgResources.UnableToLoginToSpiceworks, false));
                        return;
                    }

                    result = spiceworksLoginResult.WebClient.GetGroups();

                    // A null group array marks a failed fetch: the service message is added to the
                    // error text and the raw Xml is passed to ApiError.
                    if (result.SpiceworksGroups == null)
                    {
                        InvokeOnMainThread(() =>
                        {
                            Kernel.UIService.ShowErrorMessage(MsgResources.UnableToRetrieveTheGroups + ": " + result.Message, false);
                            SpiceworksManager.ApiError(result.Xml);
                        });
                        return;
                    }

                    SpiceworksGroup[] groups = result.SpiceworksGroups;;

                    // An empty result leaves the old list model displayed, and the selection
                    // lookup keeps the groups that list shows.
                    if (groups == null || !groups.Any())
                    {
                        return;
                    }

                    _groups = groups;

                    DataTable dataBoundItems = GetData(groups);
                    // Assigning through the property, not the field, sends the change
                    // notifications the table binding needs.
                    ListModel = new DataTableModel(dataBoundItems);
                }
                catch (Exception ex)
                {
                    InvokeOnMainThread(() => Kernel.UIService.ShowErrorMessage(MsgResources.UnableToRetrieveTheGroups + ": " + ex.Message, false));
                }
            });
        }
    }
}
