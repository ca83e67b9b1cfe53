/*
 * Runs a dialog page whose three buttons each record a PlayListSelectionType (None,
 * SelectedEntries or OpenedTabs) in SelectionType and then close the dialog host. AwakeFromNib
 * fills the header, hides the host's Cancel button and relabels OK as a close button. The caller's
 * only way to learn the outcome is to read SelectionType once the dialog has ended.
 */
using System;
using AppKit;
using Core.Interop;
using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	#region PlayListDefaultSelectionViewController
	[Register(nameof(PlayListDefaultSelectionViewController))]
	public class PlayListDefaultSelectionViewController : BaseViewController
	{
		#region Fields
		private HeaderView headerViewField;
		/// <summary>
		/// Holds the enum's default until one of the three actions assigns it; closing the dialog
		/// any other way leaves it as it was.
		/// </summary>
		private PlayListSelectionType selectionType;
		#endregion

		#region Constructors
		public PlayListDefaultSelectionViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PlayListDefaultSelectionViewController(NSCoder coder) : base(coder)
		{
		}

		public PlayListDefaultSelectionViewController() : base(nameof(PlayListDefaultSelectionViewController), NSBundle.MainBundle)
		{
		}
		#endregion

		#region Properties
		[Outlet]
		private HeaderView headerView
		{
			get { return this.headerViewField; }
			set { this.headerViewField = value; }
		}

		public PlayListSelectionType SelectionType
		{
			get { return this.selectionType; }
			set { this.selectionType = value; }
		}

		public new PlayListDefaultSelectionView View
		{
			get { return (PlayListDefaultSelectionView) base.View; }
		}
		#endregion

		#region Methods
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.headerView.Title = UIResources.FrmPlayListEditor_WizardTitle;		
			this.headerView.Image = ImageResources.RibbonPlayListLarge;
			// Cancel is hidden and OK is relabeled because the choice itself is made by the three
			// action buttons, not by the host's buttons.
			this.DialogHost.CancelButton.Hidden = true;
			this.DialogHost.OKButton.Title = UIResources.butClose;
		}

		/// <summary>
		/// Disposes the header outlet and clears the reference; the null check makes a repeated
		/// call do nothing.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (this.headerView != null)
			{
				this.headerView.Dispose();
				this.headerView = null;
			}
		}
		#endregion

		#region Actions
		/// <summary>
		/// Called when Loading empty play list (No selection)
		/// </summary>
		[Action("butNoSelection_Click:")]
		private void noSelectionButtonEvent(NSObject sender)
		{
			// The value is stored before Close, so it is already in place when the dialog ends.
			this.SelectionType = PlayListSelectionType.None;
			this.DialogHost.Close();
		}

		[Action("butSelectedEntries_Click:")]
		private void selectEntriesButtonEvent(NSObject sender)
		{
			this.SelectionType = PlayListSelectionType.SelectedEntries;
			this.DialogHost.Close();
		}

		[Action("butOpennedTab_Click:")]
		private void openedTabButtonEvent(NSObject sender)
		{
			this.SelectionType = PlayListSelectionType.OpenedTabs;
			this.DialogHost.Close();
		}
		#endregion
	}
	#endregion
}
