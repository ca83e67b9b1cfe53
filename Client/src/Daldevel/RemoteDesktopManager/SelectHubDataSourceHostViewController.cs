/*
 * Shows the user's hubs in a table and returns the URL of the chosen one. The list passed to the
 * constructor is kept until AwakeFromNib, where it is filtered, wrapped in UserServiceModel
 * objects and handed to the nib's array controller. The OK button, and a double-click, take effect
 * only when a row is selected. The caller reads SelectedUrl after the dialog closes.
 */
using System;
using System.Linq;

using Foundation;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Cloud.ApiWrapper.Models;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectHubDataSourceHostViewController")]
    public class SelectHubDataSourceHostViewController : Client.BaseViewController
	{
		private readonly UserService[] _userServices;

		public SelectHubDataSourceHostViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectHubDataSourceHostViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Only this constructor stores the hub list and names the "SelectHubSource" nib. The other
		/// constructors leave _userServices null.
		/// </summary>
		public SelectHubDataSourceHostViewController(UserService[] userServices) : base("SelectHubSource", NSBundle.MainBundle)
		{
			_userServices = userServices;
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			headerView.Title = UIResources.gbHubDataSourceSelect;
			headerView.Image = ImageResources.DashboardHubLarge;

			if (DialogHost != null)
			{
				DialogHost.OKButton.Title = UIResources.butSelect;
				// The OK button is enabled from the count of selected objects passed through
				// HasSelectionTransformer, so the button follows the table's selection without any
				// code.
				DialogHost.OKButton.Bind("Enabled", arrayController, "selectedObjects.@count", new NSObjectExtensions.BindingOptions { ValueTransformer = new HasSelectionTransformer() });
			}

            // A null-or-empty list gives an empty array. Otherwise only services with Version 3 or
            // higher are shown, so services at versions 2, 3 and 4 produce two rows.
            this.arrayController.Content = _userServices.IsNullOrEmpty() ? new NSArray() : NSArray.FromNSObjects(_userServices.Where(u => u.Version >= 3).Select(u => new UserServiceModel(u)).ToArray());
		}
        [Action("TableViewDoubleClick:")]
		private void TableViewDoubleClick(NSObject sender)
		{
            // A double-click on empty space leaves the dialog open.
            if (SelectedModel == null)
                return;

            this.DialogHost.Close(System.Windows.Forms.DialogResult.OK);
		}

		public string SelectedUrl
		{
			get
			{
				return this.SelectedModel?.Url;
			}
		}

        public new SelectHubDataSourceHostView View
		{
			get { return (SelectHubDataSourceHostView)base.View; }
		}

        /// <summary>
        /// Takes the first selected object and gives null when nothing is selected or that object
        /// is not a UserServiceModel. SelectedUrl is then null as well.
        /// </summary>
        UserServiceModel SelectedModel { get { return this.arrayController.SelectedObjects?.Length > 0 ? this.arrayController.SelectedObjects[0] as UserServiceModel : null; } }

		#region Designer

		[Outlet]
		private NSArrayController arrayController { get; set; }

		[Outlet]
		private Client.HeaderView headerView { get; set; }

		/// <summary>
		/// Each outlet is disposed and then set to null, so a second call skips the ones already
		/// released.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}

			if (arrayController != null)
			{
				arrayController.Dispose();
				arrayController = null;
			}
		}

		#endregion
	}
}
