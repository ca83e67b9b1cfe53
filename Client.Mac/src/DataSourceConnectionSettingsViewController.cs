/*
 * Edits a connection that switches to another data source. The Browse action opens a data-source
 * picker sheet and stores the chosen source's name and identifier on the connection model.
 * DefaultName looks that source up again from the stored identifier. The OK check refuses a new
 * connection until a source has been chosen.
 */
using System;
using System.Windows.Forms;
using AppKit;
using Client;
using Client.Messages;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof (DataSourceConnectionTypeDescriptor))]
	[Register("DataSourceConnectionSettingsViewController")]
	public class DataSourceConnectionSettingsViewController : BaseSettingsViewController
	{
		public DataSourceConnectionSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public DataSourceConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public DataSourceConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "DataSourceConnectionSettingsView", NSBundle.MainBundle)
		{
		}

		[Action("butBrowseClick:")]
		private void butBrowseClick(NSObject sender)
		{
			// The picker is run as a sheet, and nothing on the model changes unless it returns OK.
			var control = new SelectDataSourceViewController(false);

			if (control.RunSheetForController() == DialogResult.OK)
			{
				ConnectionModel.SwitchDataSourceName = control.DataSource.Name;
				// A source with a DBID is stored by that DBID; otherwise its ID is stored as a
				// string, so SwitchDataSourceID always holds text.
				if (string.IsNullOrEmpty(control.DataSource.DBID))
				{
					ConnectionModel.SwitchDataSourceID = control.DataSource.ID.ToString();
				}
				else
				{
					ConnectionModel.SwitchDataSourceID = control.DataSource.DBID;
				}
			}
		}

		private void ReleaseDesignerOutlets()
		{
		}

		public override string DefaultName
		{
			get
			{
				// Looks the stored identifier up with FindDataSourceByDBID and yields null when no
				// source matches.
				var ds = Kernel.DataSourceService.FindDataSourceByDBID(this.ConnectionModel.SwitchDataSourceID);
				return ds?.Name;
			}
		}

		public new DataSourceConnectionSettingsView View => (DataSourceConnectionSettingsView)base.View;

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			// Only Add mode requires a chosen source; editing an existing connection passes even
			// with an empty SwitchDataSourceID.
			if (ConnectionEditMode == ConnectionEditMode.Add)
			{
                if (string.IsNullOrEmpty(ConnectionModel.SwitchDataSourceID))
				{
					Kernel.UIService.ShowErrorMessage(MsgResources.TheDataSourceIsRequired);
					return false;
				}
			}

			return true;
		}
	}
}
