/*
 * Drives the convert-entry step. On nib load it sets the header's title and image, and it holds
 * the entry name, title and keep-in-group flag as bindable properties. Setting the entry name also
 * re-evaluates the host dialog's OK button against the current title.
 */
using System;
using AppKit;
using Core.Graphics;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("RefactoringConvertEntryViewController")]
	public partial class RefactoringConvertEntryViewController : BaseViewController
	{
		#region Constructors

		public RefactoringConvertEntryViewController (IntPtr handle) : base (handle)
		{
			
		}
		
		[Export ("initWithCoder:")]
		public RefactoringConvertEntryViewController (NSCoder coder) : base (coder)
		{
			
		}

		public RefactoringConvertEntryViewController () : base (nameof(RefactoringConvertEntryViewController), NSBundle.MainBundle)
		{
		}

		#endregion

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			
			// Outlets are connected by the time AwakeFromNib runs, so the header can be configured
			// here rather than in a constructor.
			this.headerView.Title = Properties.UIResources.FrmRefactoringConvertEntry_WizardTitle_Credential;			
			this.headerView.Image = ImageResources.RibbonCredentialsLarge;
		}

		public new RefactoringConvertEntryView View
		{
			// The explicit cast throws if the nib's root view is not a
			// RefactoringConvertEntryView.
			get { return (RefactoringConvertEntryView) base.View; }
		}

		#region Accessors

		private string entryName;

		private bool keepInTheSameGroup;

		private string title;

		[Outlet]
		private HeaderView headerView { get; set; }

		[Export ("entryName")]
		public string EntryName
		{
			get { return this.entryName; }
			set
			{
				this.WillChangeValue(nameof(EntryName));
				this.entryName = value;
				this.DidChangeValue(nameof(EntryName));

				if (DialogHost != null)
				{
					// OK is enabled only when the name is non-null and the title has
					// non-whitespace text. For example, name "" with title "Web" enables it, while
					// name "Web" with title "  " disables it.
					DialogHost.OKButton.Enabled = this.entryName != null && !string.IsNullOrWhiteSpace(this.title);
				}
			}
		}

		[Export ("keepInTheSameGroup")]
		public bool KeepInTheSameGroup
		{
			get { return this.keepInTheSameGroup; }
			set
			{
				this.WillChangeValue(nameof(KeepInTheSameGroup));
				this.keepInTheSameGroup = value;
				this.DidChangeValue(nameof(KeepInTheSameGroup));
			}
		}

		[Export ("title")]
		public string Title
		{
			get { return this.title; }
			set
			{
				this.WillChangeValue(nameof(Title));
				this.title = value;
				this.DidChangeValue(nameof(Title));
			}
		}

		#endregion
		
		void ReleaseDesignerOutlets ()
		{
			// Disposes the outlet and clears it, so the null check makes a repeated call do
			// nothing.
			if (this.headerView != null) {
				this.headerView.Dispose ();
				this.headerView = null;
			}
		}
	}
}
