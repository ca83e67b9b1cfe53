/*
 * Edits one backup note in a dialog and keeps the OK button enabled only while the note is not
 * empty. The caller sets Note before showing the dialog and reads Note after OK.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;

using Client;

using StaticResources = Daldevel.RemoteDesktopManager.Properties.StaticResources;

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register ("BackupNoteViewController")]
	public class BackupNoteViewController : BaseViewController
	{
		string note;

		[Outlet]
		private HeaderView headerView { get; set; }

		public BackupNoteViewController (NativeHandle handle) : base (handle)
		{

		}

		[Export ("initWithCoder:")]
		public BackupNoteViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Loads the BackupNoteView nib from the main bundle.
		/// </summary>
		public BackupNoteViewController (ConnectionEngine engine) : base(engine, "BackupNoteView", NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// The setter refreshes OK enablement inside the KVO change bracket, so every assignment,
		/// including one from a binding, updates the button.
		/// </summary>
		[Export("note")]
		public string Note
        {
            get
            {
                return this.note;
            }

            set
            {
                this.WillChangeValue("note");
                this.note = value;
                this.SetControlStates();
                this.DidChangeValue("note");
            }
        }

		public BackupNoteView View
		{
			get { return (BackupNoteView) base.View; }
		}

        /// <summary>
        /// Applies the OK state before setting the header title and image.
        /// </summary>
        public override void AwakeFromNib()
        {
            SetControlStates();

            this.headerView.Title = UIResources.gbBackupNote;
            this.headerView.Image = ImageResources.RibbonNoteLarge;
            base.AwakeFromNib();
        }

        /// <summary>
        /// DialogHost may be null when Note is set before the controller is shown, and the update
        /// is skipped then; null or empty text disables OK.
        /// </summary>
        private void SetControlStates()
        {
            if (this.DialogHost != null)
            {
                this.DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(this.Note);
            }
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
