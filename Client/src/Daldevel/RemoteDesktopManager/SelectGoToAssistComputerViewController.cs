/*
 * Shows a sheet listing the unattended GoToAssist machines of one company and lets the user pick
 * one. Refresh calls GoToAssistHelper with the company ID and access token, keeps the machines,
 * and projects name and status into a two-column DataTable exposed as ListModel. AwakeFromNib and
 * the Refresh action both run it. The chosen machine is found by matching the first selected row's
 * name against the kept list.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Core;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

#region Controller

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectGoToAssistComputerViewController")]
	public class SelectGoToAssistComputerViewController : BaseViewController
	{
		#region Variables

		/// <summary>
		/// Both are set only by the two-string constructor and passed unchanged to each refresh.
		/// </summary>
		readonly string companyId;
		readonly string accessToken;

		SortableBindingList<GoToAssistMachine> machines;

		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeader.NSImage = ImageResources.SessionGoToAssistLarge;
			hvHeader.Title = UIResources.FrmSelectGotoAssistUnattendedComputer_WizardTitle;

			abActions.AddActionButton(Refresh_Click, NSImage.ImageNamed("ic_refresh_01_24x24.png"), UIResources.lblRefresh);

			Refresh();
		}

		void Refresh_Click(object sender, EventArgs e)
		{
			Refresh();
		}

		public string SelectedMachineName
		{
			get
			{
				if (acList.SelectedObjects.Any())
				{
					// Reads the "MachineName" column of the first selected row; this key must
					// match the column added in BuildDataSource.
					return ((NSDictionary)((BindingNode)acList.SelectedObjects[0]).ContentObject)["MachineName"].ToString();
				}
				else
				{
					return null;
				}
			}
		}

		public GoToAssistMachine SelectedMachine
		{
			get
			{
				if (SelectedMachineName != null)
				{
					// Matching is by name, so among machines sharing a name the first in the list
					// wins.
					foreach (var machine in machines)
					{
						if (SelectedMachineName == machine.MachineName)
						{
							return machine;
						}
					}
				}

				return null;
			}
		}



		/// <summary>
		/// Each machine becomes one row of name and status, in the order the helper returned them.
		/// </summary>
		DataTable BuildDataSource(SortableBindingList<GoToAssistMachine> machines)
		{
			var dt = new DataTable();
			dt.Columns.Add("MachineName");
			dt.Columns.Add("Status");

			foreach (var machine in machines)
			{
				var name = machine.MachineName;
				var status = machine.MachineStatus;

				dt.Rows.Add(name, status);
			}

			return dt;
		}

		void Refresh()
		{
			// The three trailing arguments are the same fixed values on every refresh.
			machines = new SortableBindingList<GoToAssistMachine>(GoToAssistHelper.GetUnnatendedMachines(companyId, accessToken, 0, null, 0));

			// An empty result asks the dialog host to close.
			if (machines.Count == 0)
			{
				DialogHost.Close();
			}

			var dt = BuildDataSource(machines);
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
			if (hvHeader != null)
			{
				hvHeader.Dispose();
				hvHeader = null;
			}
			if (abActions != null)
			{
				abActions.Dispose();
				abActions = null;
			}
		}



		SimpleArrayModel listModel;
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

		public SelectGoToAssistComputerViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectGoToAssistComputerViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the "SelectGoToAssistComputerView" nib and stores the company and token for
		/// refreshes.
		/// </summary>
		public SelectGoToAssistComputerViewController(string companyId, string accessToken) :
			base("SelectGoToAssistComputerView", NSBundle.MainBundle)
		{
			this.companyId = companyId;
			this.accessToken = accessToken;
		}

		// shortcut for getting at the view with proper type
		public SelectGoToAssistComputerView View
		{
			get
			{
				return (SelectGoToAssistComputerView)base.View;
			}
		}
	}
}

#endregion
