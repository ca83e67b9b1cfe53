/*
 * Lets the user pick a play list default: each of three buttons records a PlayListSelectionType
 * and closes the host dialog. Cancel is hidden and OK is retitled Close, so closing with OK leaves
 * SelectionType at its last value, None by default.
 */
using System;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PlayListDefaultSelectionViewController")]
	public class PlayListDefaultSelectionViewController : Client.BaseViewController
	{
		#region Constructors
		public PlayListDefaultSelectionViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PlayListDefaultSelectionViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the PlayListDefaultSelectionView interface from the main bundle.
		/// </summary>
		public PlayListDefaultSelectionViewController() : base("PlayListDefaultSelectionView", NSBundle.MainBundle)
		{
			
		}
		#endregion

		[Outlet]
		Client.HeaderView headerView { get; set; }

		public PlayListSelectionType SelectionType { get; set; } = PlayListSelectionType.None;

		public new PlayListDefaultSelectionView View => (PlayListDefaultSelectionView)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			headerView.Title = UIResources.FrmPlayListEditor_WizardTitle;
			headerView.Image = ImageResources.RibbonPlayListLarge;

			// DialogHost is dereferenced here, so a dialog host must already be present.
			this.DialogHost.CancelButton.Hidden = true;
			this.DialogHost.OKButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butClose;
		}

		[Action("butNoSelection_Click:")]
		private void butNoSelection_Click(Foundation.NSObject sender)
		{
			// The choice is stored before closing, so the caller can read SelectionType once the
			// dialog closes.
			SelectionType = PlayListSelectionType.None;
			DialogHost.Close();
		}

		[Action("butOpennedTab_Click:")]
		private void butOpennedTab_Click(Foundation.NSObject sender)
		{
			SelectionType = PlayListSelectionType.OpenedTab;
			DialogHost.Close();
		}

		[Action("butSelectedEntries_Click:")]
		private void butSelectedEntries_Click(Foundation.NSObject sender)
		{
			SelectionType = PlayListSelectionType.Selection;
			DialogHost.Close();
		}

		private void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}
	}
}
