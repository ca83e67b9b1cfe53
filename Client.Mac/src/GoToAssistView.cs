/*
 * These macOS view controllers let the user pick a GoToAssist computer or a TeamPass credential,
 * override web connection settings, and edit the user's TeamPass API key. The GoToAssist picker
 * fetches unattended machines with a company id and access token, turns them into a two-column
 * table, and publishes it through the KVO-observed ListModel property. The TeamPass picker points
 * the helper at its host and key, fetches folders and then each folder's items by blocking on Task
 * results, and builds a tree of root, folders and credentials for an outline view. The account
 * settings controller loads the stored API key into a text field and writes it back on OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Client;
using Client.Controls;
using Client.ViewControllers;
using Core;
using Core.Windows.ViewControllers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectGoToAssistComputerViewController")]
	public class SelectGoToAssistComputerViewController : BaseViewController
	{
		#region Outlets

		[Outlet]
		ActionBar abActions { get; set; }

		[Outlet]
		NSArrayController acList { get; set; }

		[Outlet]
		HeaderView hvHeader { get; set; }

		#endregion Outlets

		/// <summary>
		/// Disposes each outlet that is set and nulls it, so a repeated call skips the ones already
		/// released.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (this.acList != null) {
				this.acList.Dispose ();
				this.acList = null;
			}

			if (this.hvHeader != null) {
				this.hvHeader.Dispose ();
				this.hvHeader = null;
			}

			if (this.abActions != null) {
				this.abActions.Dispose ();
				this.abActions = null;
			}
		}

		#region Properties


		/// <summary>
		/// Both values come only from the string constructor; every PerformRefresh passes them to
		/// the machine query.
		/// </summary>
		readonly string mAccessToken;
		readonly string mCompanyId;

		SimpleArrayModel mListModel;
		/// <summary>
		/// Exported as "listModel" so bindings can observe it; the setter wraps the assignment in
		/// WillChangeValue/DidChangeValue so observers see each replacement.
		/// </summary>
		[Export ("listModel")]
		public SimpleArrayModel ListModel {
			get {
				return mListModel;
			}
			set {
				WillChangeValue ("listModel");
				mListModel = value;
				DidChangeValue ("listModel");
			}
		}



		/// <summary>
		/// Replaced wholesale on each refresh; SelectedMachine searches this list, not the table
		/// built from it.
		/// </summary>
		SortableBindingList<GoToAssistMachine> mMachines;


		/// <summary>
		/// Matches the selected name against each machine's MachineName; the first match wins, so
		/// duplicate names resolve to the earliest machine, and null is returned when nothing is
		/// selected or no name matches.
		/// </summary>
		public GoToAssistMachine SelectedMachine {
			get {
				if (SelectedMachineName != null) {
					foreach (GoToAssistMachine machine in mMachines) {
						if (SelectedMachineName == machine.MachineName) {
							return machine;
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Unwraps the first selected arranged object into its NSDictionary row and reads "model",
		/// the column ConvertToDataTable fills with the machine name; a row ("PC-01", "Online")
		/// yields "PC-01".
		/// </summary>
		public string SelectedMachineName {
			get {
				if (acList.SelectedObjects.Any ()) {
					return ((NSDictionary)((BindingNode)acList.SelectedObjects [0]).ContentObject) ["model"].ToString ();
				}

				return null;
			}
		}

		/// <summary>
		/// Hides the base View with a typed cast, which throws InvalidCastException if the loaded
		/// view is some other type.
		/// </summary>
		public new SelectGoToAssistComputerView View {
			get { return (SelectGoToAssistComputerView)base.View; }
		}

		#endregion

		#region Constructors

		public SelectGoToAssistComputerViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SelectGoToAssistComputerViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Loads the "SelectGoToAssistComputer" nib from the main bundle and keeps the credentials
		/// for every later refresh.
		/// </summary>
		public SelectGoToAssistComputerViewController (string companyId, string accessToken) : base ("SelectGoToAssistComputer", NSBundle.MainBundle)
		{
			mCompanyId = companyId;
			mAccessToken = accessToken;
		}

		#endregion

		#region NSViewController

		/// <summary>
		/// Sets up the header and the refresh button before the first load, so the list is already
		/// filled when the view is shown.
		/// </summary>
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			hvHeader.NSImage = (NSImage)ImageResources.SessionGoToAssistLarge;
			hvHeader.Title = UIResources.FrmSelectGotoAssistUnattendedComputer_WizardTitle;

			NSButton buttonRefresh = abActions.AddActionButton (this.ButtonRefresh_Click, NSImage.ImageNamed ("NSRefreshTemplate"), UIResources.lblRefresh);


			this.PerformRefresh ();
		}

		private void ButtonRefresh_Click (object sender, EventArgs e)
		{
			this.PerformRefresh ();
		}

		#endregion

		/// <summary>
		/// Rows.Add fills columns by position, so the name lands in "model" and the status in
		/// "AdditionalData"; an empty list gives a table with both columns and no rows.
		/// </summary>
		DataTable ConvertToDataTable (SortableBindingList<GoToAssistMachine> machines)
		{
			var table = new DataTable ();
			table.Columns.Add ("model");
			table.Columns.Add ("AdditionalData");
			foreach (GoToAssistMachine machine in machines) {
				var machineName = machine.MachineName;
				var status = machine.MachineStatus;
				table.Rows.Add (machineName, status);
			}

			return table;
		}

		void PerformRefresh ()
		{
			mMachines = new SortableBindingList<GoToAssistMachine> (GoToAssistHelper.GetUnnatendedMachines (mCompanyId, mAccessToken));

			// Closing the dialog host does not return early, so an empty model is still built and
			// assigned afterwards.
			if (mMachines.Count == 0) {
				this.DialogHost.Close ();
			}

			var datatable = this.ConvertToDataTable (mMachines);
			// Assigning through the property, not the field, raises the KVO notification that
			// makes the bound array controller reload.
			this.ListModel = new DataTableModel (datatable);
		}
	}

	[Register ("WebConnectionOverrideView")]
	public class WebConnectionOverrideView : BaseView
	{
		public WebConnectionOverrideView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public WebConnectionOverrideView (NSCoder coder) : base (coder)
		{
		}
	}

	/// <summary>
	/// Ties this controller to the web browser connection type descriptor; it has no outlets or
	/// logic beyond loading its nib.
	/// </summary>
	[OverrideSettingsViewForTypeDescriptor (typeof (WebBrowserConnectionTypeDescriptor))]
	[Register ("WebConnectionOverrideViewController")]
	public class WebConnectionOverrideViewController : BaseOverrideController
	{
		public WebConnectionOverrideViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public WebConnectionOverrideViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Loads the nib named "WebConnectionView".
		/// </summary>
		public WebConnectionOverrideViewController () : base ("WebConnectionView")
		{
		}

		public new WebConnectionOverrideView View {
			get { return (WebConnectionOverrideView)base.View; }
		}
	}

	[Register ("SelectTeamPassEntryView")]
	public class SelectTeamPassEntryView : BaseView
	{
		public SelectTeamPassEntryView (IntPtr handle) : base (handle)
		{
		}

        [Export("initWithCoder:")]
        public SelectTeamPassEntryView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{

		}
	}

	[Register("SelectTeamPassEntryViewController")]
	public class SelectTeamPassEntryViewController : BaseViewController
	{
		#region Outlets

		[Outlet]
		HeaderView hvHeader { get; set; }

		[Outlet]
		NSOutlineView ovList { get; set; }

		[Outlet]
		NSTreeController tcList { get; set; }

		#endregion Outlets

		/// <summary>
		/// Wired to the nib's refresh button through the "butRefresh_Click:" selector; it rebuilds
		/// the whole tree.
		/// </summary>
		[Action("butRefresh_Click:")]
		void Refresh_Clicked (NSObject sender)
		{
			PerformRefresh ();
		}

		void ReleaseDesignerOutlets ()
		{
			if (this.hvHeader != null) {
				this.hvHeader.Dispose ();
				this.hvHeader = null;
			}

			if (this.ovList != null) {
				this.ovList.Dispose ();
				this.ovList = null;
			}

			if (this.tcList != null) {
				this.tcList.Dispose ();
				this.tcList = null;
			}
		}

		#region member

		/// <summary>
		/// Set only by the string constructor; PerformRefresh copies host and key onto the helper
		/// before every fetch.
		/// </summary>
		readonly string m_apiKey;
		readonly string m_host;
		readonly string m_userName;

		/// <summary>
		/// Folders from the last refresh, replaced each time PerformRefresh runs.
		/// </summary>
		List<TeamPassManagement.TeamPassFolder> allItems;

		/// <summary>
		/// Tree node that also carries a TeamPass item ID; only credential leaves get an ID, while
		/// the root and folders keep null.
		/// </summary>
		public class CredentialNode : FtpNode
		{
			string m_ID;

			public CredentialNode (string name, string path, NSImage icon, EventHandler e) : base (name, path, icon, e)
			{
			}

			public string ID {
				get
				{
					return m_ID;
				}
				set
				{
					m_ID = value;
				}
			}
		}

		#endregion

		#region Consturctors

		public SelectTeamPassEntryViewController(IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectTeamPassEntryViewController(NSCoder coder) : base (coder)
		{
		}

		public SelectTeamPassEntryViewController (string host, string apikey, string username) : base ("SelectTeamPassEntry", NSBundle.MainBundle)
		{
			m_host = host;
			m_apiKey = apikey;
			m_userName = username;
		}
		#endregion

		#region NSViewController

		public override void AwakeFromNib ()
		{
            base.AwakeFromNib();
            // Delegate and data source are set before the first refresh, so its rows are drawn and
            // expanded by these classes.
            ovList.Delegate = new DelegateImplementation();
            ovList.DataSource = new DataSourceImplementation();

            hvHeader.NSImage = (NSImage)ImageResources.SessionTeampassLarge;
			hvHeader.Title = UIResources.FrmSelectTeamPasswordEntry_Title;

			PerformRefresh ();
		}

		#endregion


		#region Methods

		/// <summary>
		/// Runs the item lookup on the thread pool and blocks on Result, returning the first entry;
		/// an empty result list throws ArgumentOutOfRangeException.
		/// </summary>
		public TeamPassManagement.TeamPassItem SelectedCredentialItem(string id)
		{
			Task<List<TeamPassManagement.TeamPassItem>> task = Task.Run(() => TeamPassManagement.TeamPassHelper.GetItemInformation(id));

			return task.Result[0];
		}

		public CredentialNode SelectedCredential {
			get {
				// Takes the first selected node, so it throws when nothing is selected; a selected
				// root or folder comes back with a null ID.
				return (CredentialNode)tcList.SelectedObjects[0];
			}
		}

		public new SelectTeamPassEntryView View {
			get { return (SelectTeamPassEntryView)base.View; }
		}

		/// <summary>
		/// Writes to the helper type itself, not to this instance; the next PerformRefresh
		/// overwrites these values with the constructor's host and key.
		/// </summary>
		public void SetupTeamPass(string host, string apikey)
		{
			TeamPassManagement.TeamPassHelper.Uri = host;
			TeamPassManagement.TeamPassHelper.ApiKey = apikey;
		}

		#endregion

		#region Helper

		/// <summary>
		/// Builds a single "model" column holding each folder title in list order.
		/// </summary>
		DataTable ConvertToDataTable (List<TeamPassManagement.TeamPassFolder> folders)
		{
			var table = new DataTable ();
			table.Columns.Add ("model");
			foreach (TeamPassManagement.TeamPassFolder folder in folders) {
				var newFolder = folder.Title;
				table.Rows.Add (newFolder);
			}

			return table;
		}

		void PerformRefresh ()
		{
			//Clear the model
			tcList.Content = ObjectHelper.NSNil;

			// Re-applied on each refresh so the fetch uses this controller's host and key even if
			// SetupTeamPass or other code changed them.
			TeamPassManagement.TeamPassHelper.Uri = m_host;
			TeamPassManagement.TeamPassHelper.ApiKey = m_apiKey;

			// Blocks the calling thread until the folder list for this user arrives.
			allItems = Task.Run (() => TeamPassManagement.TeamPassHelper.GetFolders (m_userName)).Result;

			//Create root
			var root = new  CredentialNode (m_userName, m_userName, ImageResources.GroupFolderSmall, null);

			// Both lists are reused across folders; lCredentials is emptied after each one.
			List<CredentialNode> lFolders = new List<CredentialNode> ();
			List<CredentialNode> lCredentials = new List<CredentialNode> ();

			foreach (var folder in allItems)
			{
				// One blocking request per folder, so refresh time grows with the folder count.
				var items = Task.Run(() => TeamPassManagement.TeamPassHelper.GetItemsInFolder(folder.ID)).Result;

                // Leaf = false makes the folder expandable and picks the folder icon in the
                // delegate.
                var newFolder = new CredentialNode (folder.Title, folder.Title, ImageResources.GroupFolderSmall, null) { Leaf = false };

                foreach (var item in items)
                {
                    var newCredential = new CredentialNode(item.Label, item.Label, ImageResources.CredentialTeampassSmall, null) { Leaf = true };
                    // The ID is what SelectedCredentialItem later uses to fetch the full entry.
                    newCredential.ID = item.ID;
                    lCredentials.Add(newCredential);
                }

                //Add the credentials in the folder
                if (lCredentials.Count > 0)
                {
                    // ToArray copies the credentials, so the Clear below does not empty this
                    // folder's children.
                    newFolder.RefreshChildren(lCredentials.ToArray());
                    // Folders without items are dropped: folders A with two items and B with none
                    // leave only A under the root.
                    lFolders.Add(newFolder);
                }

                lCredentials.Clear();
			}

			root.RefreshChildren (lFolders.ToArray ());

			// The content was cleared at the start, so the tree ends up with this single root as
			// its top node.
			tcList.InsertObject (root, NSIndexPath.FromIndex (0));

			// Expands every level so the credentials are visible without clicking.
			Extensions.ExpandAll (ovList);
        }

		#endregion

		private class DelegateImplementation : NSOutlineViewDelegate
		{

            /// <summary>
            /// Items arrive as NSTreeNode wrappers; the CredentialNode is their RepresentedObject,
            /// and the cell is made from the nib's "ColumnName" identifier.
            /// </summary>
            public override NSView GetView (NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
                var credentials = (CredentialNode)((NSTreeNode)item).RepresentedObject;

                var cellView = (NSTableCellView)outlineView.MakeView("ColumnName", this);

                // The icon follows Leaf rather than the icon passed to the node's constructor.
                if (credentials.Leaf == false)
                {
                    cellView.ImageView.Image = ImageResources.GroupFolderSmall;
                }               
                else
                {
                    cellView.ImageView.Image = ImageResources.CredentialTeampassSmall;
                }
                cellView.TextField.StringValue = credentials.Name;
                return cellView;
            }
        }

		private class DataSourceImplementation : NSOutlineViewDataSource
		{
            public override bool ItemExpandable(NSOutlineView outlineView, NSObject item)
			{
                // Items arrive as tree-controller nodes; folders, not credentials, are expandable.
                if (!((CredentialNode)((NSTreeNode)item).RepresentedObject).Leaf) { return true; }
                return false;
            }
        }
	}

	[Register ("TeamPassMyAccountSettingsView")]
	public class TeamPassMyAccountSettingsView : BaseView
	{
		public TeamPassMyAccountSettingsView (IntPtr handle) : base (handle)
		{
		}

        [Export("initWithCoder:")]
        public TeamPassMyAccountSettingsView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{

		}
	}

	[Register("TeamPassMyAccountSettingsViewController")]
	public class TeamPassMyAccountSettingsViewController : BaseViewController
	{
		#region Outlets

		[Outlet]
		HeaderView headerView { get; set; }

		[Outlet]
		NSTextField txtApiKey { get; set; }

		#endregion Outlets

		void ReleaseDesignerOutlets ()
		{
			if (this.txtApiKey != null) {
				this.txtApiKey.Dispose ();
				this.txtApiKey = null;
			}

			if (this.headerView != null) {
				this.headerView.Dispose ();
				this.headerView = null;
			}
		}

		#region Consturctors

		public TeamPassMyAccountSettingsViewController(IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public TeamPassMyAccountSettingsViewController(NSCoder coder) : base (coder)
		{
		}

		public TeamPassMyAccountSettingsViewController () : base ("TeamPassMyAccountSettings", NSBundle.MainBundle)
		{
		}
        #endregion

        #region Properties

		public new TeamPassMyAccountSettingsView View {
			get { return (TeamPassMyAccountSettingsView)base.View; }
		}

		#endregion

		#region NSViewController

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			this.headerView.Title = UIResources.FrmTeamPassMyAccountSettings_WizardTitle;
			this.headerView.Image = ImageResources.CredentialTeampassLarge;

			// Shows the key currently stored in user settings.
			this.txtApiKey.StringValue = DataSourceService.UserSettings.TeamPassApiKey;
		}

		#endregion

		#region BaseDialogViewController

		/// <summary>
		/// Copies the field into user settings without validation, so an empty field stores an
		/// empty key; it always returns true.
		/// </summary>
		public override bool OnBeforeOKClick ()
		{
			DataSourceService.UserSettings.TeamPassApiKey = this.txtApiKey.StringValue;

			return true;
		}

		#endregion
	}
}
