/*
 * Shows a sheet listing the GoToAssist companies reachable with a given access token and lets the
 * user pick one. Refresh fetches the companies through GoToAssistHelper, keeps them in a list, and
 * projects their names into a one-column DataTable exposed as ListModel for the array controller.
 * AwakeFromNib and the Refresh action both run it. The selection is read from the array
 * controller's first selected row by name and then matched against the kept list.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

#region Controller

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectGoToAssistCompanyViewController")]
	public class SelectGoToAssistCompanyViewController : BaseViewController
	{


		#region Variables

		/// <summary>
		/// Set only by the string constructor; the nib constructors leave it null.
		/// </summary>
		readonly string accessToken;

		SortableBindingList<GoToAssistCompany> companies;

		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeader.NSImage = ImageResources.SessionGoToAssistLarge;
			hvHeader.Title = UIResources.FrmSelectGoToAssistCompany_WizardTitle;

			abActions.AddActionButton(Refresh_Click, NSImage.ImageNamed("ic_refresh_01_24x24.png"), UIResources.lblRefresh);

			Refresh();
		}

		void Refresh_Click(object sender, EventArgs e)
		{
			Refresh();
		}

		public string SelectedCompanyName
		{
			get
			{
				// Only the first selected row is read. With no selection the result is null.
				if (acList.SelectedObjects.Any())
				{
					return ((NSDictionary)((BindingNode)acList.SelectedObjects[0]).ContentObject)["CompanyName"].ToString();
				}
				else
				{
					return null;
				}
			}
		}

		public GoToAssistCompany SelectedCompany
		{
			get
			{
				// Companies are matched by name, so when two share a name the first in the list is
				// returned.
				if (SelectedCompanyName != null)
				{
					foreach (var company in companies)
					{
						if (SelectedCompanyName == company.CompanyName)
						{
							return company;
						}
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Builds one row per company holding only its name. The column key must match the
		/// "CompanyName" key that SelectedCompanyName reads.
		/// </summary>
		DataTable BuildDataSource(SortableBindingList<GoToAssistCompany> companies)
		{
			var dt = new DataTable();
			dt.Columns.Add("CompanyName");

			foreach (var company in companies)
			{
				var name = company.CompanyName;
				dt.Rows.Add(name);
			}

			return dt;
		}

		void Refresh()
		{
			// Replaces the kept list on every refresh, so SelectedCompany resolves against the
			// latest fetch.
			companies = new SortableBindingList<GoToAssistCompany>(GoToAssistHelper.GetCompanies(accessToken));

			if (companies.Count == 0)
			{
				// An empty result closes the dialog without building a table.
				DialogHost.Close();
				return;
			}

			var dt = BuildDataSource(companies);
			this.ListModel = new DataTableModel(dt);
		}

		[Outlet]
		ActionBar abActions { get; set; }

		[Outlet]
		NSArrayController acList { get; set; }

		[Outlet]
		HeaderView hvHeader { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (acList != null)
			{
				acList.Dispose();
				acList = null;
			}
			if (abActions != null)
			{
				abActions.Dispose();
				abActions = null;
			}
			if (hvHeader != null)
			{
				hvHeader.Dispose();
				hvHeader = null;
			}
		}

		SimpleArrayModel listModel;
		/// <summary>
		/// Exported for key-value observing; the setter's change notifications let the bound array
		/// controller reload.
		/// </summary>
		[Export("listModel")]
		public SimpleArrayModel ListModel
		{
			get { return listModel; }
			set
			{
				WillChangeValue("listModel");
				listModel = value;
				DidChangeValue("listModel");
			}
		}

		public SelectGoToAssistCompanyViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectGoToAssistCompanyViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the "SelectGoToAssistCompanyView" nib and keeps the token used by every refresh.
		/// </summary>
		public SelectGoToAssistCompanyViewController(string accessToken) :
			base("SelectGoToAssistCompanyView", NSBundle.MainBundle)
		{
			this.accessToken = accessToken;
		}

		// shortcut for getting at the view with proper type
		public SelectGoToAssistCompanyView View
		{
			get
			{
				return (SelectGoToAssistCompanyView)base.View;
			}
		}
	}
}

#endregion
