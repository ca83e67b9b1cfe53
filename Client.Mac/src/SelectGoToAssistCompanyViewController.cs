/*
 * Lets the user pick one company from a list fetched with an access token. AwakeFromNib sets the
 * header, adds a refresh button and loads the list; each load replaces the cached company list and
 * binds a new one-column table to the array controller through the listModel key. Selection is
 * read back in two steps: the first selected row's companyname value, then the first cached
 * company with that name.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Core;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectGoToAssistCompanyViewController")]
	public partial class SelectGoToAssistCompanyViewController : BaseViewController
	{
		#region Members

        /// <summary>
        /// Passed to every fetch, including the ones started by the refresh button.
        /// </summary>
        private readonly string _accessToken;
        private SimpleArrayModel _listModel;
        /// <summary>
        /// Must hold the same companies as the displayed table, because SelectedCompany matches
        /// names against it.
        /// </summary>
        private SortableBindingList<GoToAssistCompany> _companies;

        #endregion

        #region Accessors

        [Export("listModel")]
        public SimpleArrayModel ListModel
        {
            get { return _listModel; }
            set
            {
                // The change notifications make the bound array controller pick up the new model.
                WillChangeValue("listModel");
                _listModel = value;
                DidChangeValue("listModel");
            }
        }

        public GoToAssistCompany SelectedCompany
        {
            get
            {
                // Null when nothing is selected; if two companies share a name, the first in the
                // list wins.
                return SelectedCompanyName == null ? null : _companies.FirstOrDefault(x => SelectedCompanyName == x.CompanyName);
            }
        }

        public string SelectedCompanyName
        {
            get
            {
                // Reads only the first selected row; the companyname key must match the column
                // added in GetData.
                return acList.SelectedObjects.Any() ? ((NSDictionary)((BindingNode)acList.SelectedObjects[0]).ContentObject)[@"companyname"].ToString() : null;
            }
        }

        public SelectGoToAssistCompanyView View => (SelectGoToAssistCompanyView)base.View;

        #endregion

        #region Constructors

        public SelectGoToAssistCompanyViewController(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// Called when created from Unmanaged code
		/// </summary>
		/// <param name="coder"></param>
		[Export("initWithCoder:")]
		public SelectGoToAssistCompanyViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
        /// Constructor
        /// </summary>
        public SelectGoToAssistCompanyViewController(string accessToken) : base(Client.ClientApplication.IsMac() ? "SelectGoToAssistCompany_Mac" : "SelectGoToAssistCompany", NSBundle.MainBundle)
        {
            _accessToken = accessToken;
        }

        #endregion

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeader.NSImage = ImageResources.SessionGoToAssistLarge.ToNSImage();
            hvHeader.Title = Properties.UIResources.FrmSelectGoToAssistCompany_WizardTitle;

            // Refresh reruns the whole load, replacing both the cached list and the bound model.
            NSButton btnRefresh = abActions.AddActionButton((sender, e) => LoadGoToAssistCompanies(), NSImage.ImageNamed("refresh"), Properties.UIResources.lblRefresh);

            LoadGoToAssistCompanies();
        }

        public void LoadGoToAssistCompanies()
        {
            // The fetch runs directly on the calling thread, here the thread running AwakeFromNib
            // or the button handler.
            _companies = new SortableBindingList<GoToAssistCompany>(GoToAssistHelper.GetCompanies(_accessToken));

            // An empty result closes the dialog without building or binding a model.
            if (_companies.Count == 0)
            {
                DialogHost.Close();
                return;
            }

            DataTable table = GetData(_companies);
            ListModel = new DataTableModel(table);
        }

        /// <summary>
        /// Builds a table with one companyname column and one row per company in list order, so
        /// three companies give three rows.
        /// </summary>
        private DataTable GetData(SortableBindingList<GoToAssistCompany> goToassistSessions)
        {
            DataTable table = new DataTable();

            table.Columns.Add(@"companyname");

            foreach (var session in goToassistSessions)
            {
                var name = session.CompanyName;

                table.Rows.Add(name);
            }

            return table;
        }

        #endregion
    }
}
