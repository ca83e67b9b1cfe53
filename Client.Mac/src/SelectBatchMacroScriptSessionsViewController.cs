/*
 * Runs a wizard step that asks which sessions a batch macro should run on. The macro constructor
 * stores the candidate connections and a message naming the macro. When the nib awakes, a session
 * selector is built over those connections with every one preselected and placed inside the box
 * outlet. SelectedConnections then reads the user's choice back from that selector.
 */
using System.Linq;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectBatchMacroScriptSessionsViewController")]
	public class SelectBatchMacroScriptSessionsViewController : BaseViewController
	{
		#region Outlets

		[Outlet]
		private NSBox gbConnectionsList { get; set; }

		[Outlet]
		private HeaderView headerView { get; set; }

		/// <summary>
		/// Disposes each outlet that the nib connected and clears the reference, skipping any that
		/// is already null.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
			if (gbConnectionsList != null)
			{
				gbConnectionsList.Dispose();
				gbConnectionsList = null;
			}
		}
		#endregion

        private readonly Connection[] connectionsToLoad;

		private string message;
		/// <summary>
		/// The setter wraps the assignment in WillChangeValue and DidChangeValue, so a nib control
		/// bound to "message" redraws when the text is set in the constructor.
		/// </summary>
		[Export("message")]
		private string Message
		{
			get
			{
				return message;
			}
			set
			{
				WillChangeValue("message");
				message = value;
				DidChangeValue("message");
			}
		}

		private SelectSessionViewController selectSessionViewController;

		public SelectBatchMacroScriptSessionsViewController(System.IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectBatchMacroScriptSessionsViewController(NSCoder coder) : base(coder)
		{
		}

		public SelectBatchMacroScriptSessionsViewController(string macroName, Connection[] connectionsToLoad) : base("SelectBatchMacroScriptSessionsView", NSBundle.MainBundle)
		{
			Message = string.Format(UIResources.lblExecuteXOnTheFollowingSessions, macroName);
            this.connectionsToLoad = connectionsToLoad;
		}

		public new SelectBatchMacroScriptSessionsView View => (SelectBatchMacroScriptSessionsView)base.View;

		/// <summary>
		/// Null until AwakeFromNib has created the selector.
		/// </summary>
		public Connection[] SelectedConnections => selectSessionViewController?.SelectedConnections;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			headerView.Title = UIResources.FrmSelectBatchMacroScriptSessions_WizardTitle;
			headerView.Image = ImageResources.RibbonSessionToolLarge;

            // Relies on connectionsToLoad, which only the macro constructor assigns; the handle
            // and coder constructors leave it null.
            selectSessionViewController = new SelectSessionViewController(connectionsToLoad, false);
            // Preselects every offered connection by its ID, so confirming without changes selects
            // all of them.
            selectSessionViewController.SelectedConnectionGuids = connectionsToLoad.Select(x => x.ID).ToArray();

			gbConnectionsList.ContentView = selectSessionViewController.View;
		}
	}
}
