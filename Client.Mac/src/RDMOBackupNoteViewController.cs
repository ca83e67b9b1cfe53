/*
 * Controls a dialog that collects a note for an online backup, with the header set up on load and
 * the OK button enabled only while the note is non-empty. Each change to the note, including one
 * made through a binding, re-evaluates that state before the change notification completes.
 */
using System;
using Client;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using Core.Graphics;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMOBackupNoteViewController")]
	public class RDMOBackupNoteViewController : BaseViewController
	{
		#region Properties 

		public RDMOBackupNoteView View => (RDMOBackupNoteView)base.View;

		[Outlet]
		HeaderView headerView { get; set; }

		string _note;
		[Export("note")]
		public string Note
		{
			get
			{
				return _note;
			}
			set
			{
				this.WillChangeValue("note");
				_note = value;
				SetControlStates();
				this.DidChangeValue("note");
			}
		}

		#endregion

		#region Constructors

		public RDMOBackupNoteViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RDMOBackupNoteViewController(NSCoder coder) : base(coder)
		{
		}

		public RDMOBackupNoteViewController() : base("RDMOBackupNoteViewController", NSBundle.MainBundle)
		{
		}

		#endregion

		#region Methods

		public override void AwakeFromNib()
		{
			SetControlStates();

			headerView.Title = UIResources.FrmRDMOBackupNote_WizardTitle;
			headerView.Image = ImageResources.RibbonNoteLarge;

			base.AwakeFromNib();
		}

		/// <summary>
		/// The null check lets this run when no dialog host is attached, in which case nothing
		/// changes; when a host is attached, an empty or null note disables OK.
		/// </summary>
		void SetControlStates()
		{
			if (DialogHost != null)
				DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(Note);
		}

		void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}

		#endregion
	}
}
