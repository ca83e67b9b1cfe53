/*
 * Preferences pane controller for SSH shell sessions that loads the
 * SSHShellSessionTypePreferencesView nib and exposes its view typed as SshShellPreferencesView. It
 * supplies the pane's icon and localized title and restores the model's defaults from a button
 * action. It also keeps Preferences.CopyAsPlainText in step with the model's clipboard copy mode.
 */
using System;
using Foundation;
using AppKit;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManager;

namespace SessionLogs
{
	[Register("SSHShellSessionTypePreferencesViewController")]
	public sealed class SshShellPreferencesViewController : PreferencesViewController
	{
		#region Variables

		private readonly KeyValueObserver _observer = new KeyValueObserver();

		#endregion

		#region Constructor

		[Export("initWithCoder:")]
		public SshShellPreferencesViewController(NSCoder coder) : base(coder)
		{
		}

		public SshShellPreferencesViewController() : base("SSHShellSessionTypePreferencesView")
		{
		}

		#endregion

		#region Actions

		[Action("butRestoreDefaultsClick:")]
		void butRestoreDefaultsClick(Foundation.NSObject sender)
		{
			this.Model.RestoreDefaults();
		}

		#endregion

		void ReleaseDesignerOutlets()
		{
		}

		#region Methods

		public override NSImage Icon
		{
			get
			{
				return NSImage.ImageNamed((string)ChangeKeys.SshIcon);
			}
		}

		public new SshShellPreferencesView TypedView
		{
			get { return (SshShellPreferencesView)base.TypedView; }
		}

		public override void RefreshCopyOption()
		{
			base.RefreshCopyOption();

			// A copy mode value of 1 selects plain-text copying; any other value clears
			// CopyAsPlainText.
			Preferences.CopyAsPlainText = this.Model.ClipBoardCopyMode.Value == 1;
		}

		protected override void Dispose(bool disposing)
		{
			// Releases the observer before the base class disposes the controller.
			_observer.Dispose();
			base.Dispose(disposing);
		}

		protected override void ApplyLocalizedTitle()
		{
			Title = Captions.gbSSHShell;
			base.ApplyLocalizedTitle();
		}

		#endregion
	}
}
