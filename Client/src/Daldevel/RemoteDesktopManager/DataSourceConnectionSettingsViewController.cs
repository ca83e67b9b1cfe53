/*
 * Edits a connection that switches to another data source. The Browse sheet picks a data source
 * and stores its name and ID in ConnectionModel. DefaultName turns the stored ID back into a
 * display name, and the OK check refuses to add a connection that has no ID.
 */
using System;

using AppKit;
using Foundation;

using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(DataSourceConnectionTypeDescriptor))]
	[Register("DataSourceConnectionSettingsViewController")]
	public partial class DataSourceConnectionSettingsViewController : BaseSettingsViewController
    {        
        #region Constructors

        public DataSourceConnectionSettingsViewController (IntPtr handle) : base (handle)
		{
        }

		[Export("initWithCoder:")]
		public DataSourceConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Passes the nib name DataSourceConnectionSettingsView and the main bundle to the base, so
		/// the view is built from that nib for the given descriptor.
		/// </summary>
		public DataSourceConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
			: base(descriptor, "DataSourceConnectionSettingsView", NSBundle.MainBundle)
		{

		}

        #endregion

        #region Members

        public override string DefaultName
        {
			get
			{
				// Passes the stored SwitchDataSourceID to FindDataSourceByDBID; when nothing
				// matches, the default name is null.
				var item = Kernel.DataSourceService.FindDataSourceByDBID(this.ConnectionModel.SwitchDataSourceID);
				return item == null ? null : item.Name;
			}
		}

		public new DataSourceConnectionSettingsView View
		{
			get { return (DataSourceConnectionSettingsView)base.View; }
		}

		#endregion

		#region Base Class Override   
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			// The base checks run first and their failure wins. Only Add mode demands a selection,
			// so editing an existing entry with no data source still passes.
			if(this.ConnectionEditMode == ConnectionEditMode.Add && string.IsNullOrEmpty(ConnectionModel.SwitchDataSourceID))
			{
                var response = Kernel.UIService.ShowErrorMessage(MsgResources.TheDataSourceIsRequired);
                return false;
            }
			
			return true;
		}

        #endregion

        #region Events

        partial void butBrowseClick(Foundation.NSObject sender)
        {
			var form = new SelectDataSourceViewController(false);
            // ConnectionModel is left unchanged unless the sheet closes with OK.
            if (DialogHelper.RunSheetForController(form) == System.Windows.Forms.DialogResult.OK)
            {
	            ConnectionModel.SwitchDataSourceName = form.DataSource.Name;
	            // DBID is preferred. A data source without one falls back to the string form of
	            // its ID, so SwitchDataSourceID may hold either kind of value.
	            if (string.IsNullOrEmpty(form.DataSource.DBID))
				{
					ConnectionModel.SwitchDataSourceID = form.DataSource.ID.ToString();
				}
	            else
	            {
		            ConnectionModel.SwitchDataSourceID = form.DataSource.DBID;
	            }
            }
		}
		#endregion    
    }
}
