/*
 * Edits a list of forbidden passwords in a dialog page. On wake the list is read from the
 * forbidden password file and then shown in the form. On OK, and before each export, the form is
 * written back into the list, which is sorted and handed to PasswordQualityHelper for saving.
 * Export and import move the list to and from a text file with one password per line.
 */
namespace Daldevel.RemoteDesktopManager
{
	using AppKit;
	using Client;
	using Foundation;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Utils;
	using System.IO;
	using Managers;
	using Properties;
	using CoreFoundation;
	using Business;

	[Register (nameof(ForbiddenPasswordViewController))]
	public partial class ForbiddenPasswordViewController : BaseViewController
	{
		#region Constructors

		public ForbiddenPasswordViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ForbiddenPasswordViewController (NSCoder coder) : base (coder)
		{
		}

		public ForbiddenPasswordViewController () : base ("ForbiddenPasswordViewController", NSBundle.MainBundle)
		{
		}

		#endregion

		#region Outlets

		[Outlet]
        HeaderView headerView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (headerView != null)
			{
				headerView.Dispose ();
				headerView = null;
			}
		}

		#endregion

		#region Methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
            headerView.Title = Properties.UIResources.FrmForbiddenPassword_WizardTitle;
            headerView.Image = ImageResources.RibbonPasswordGeneratorLarge;

			// The list is filled from disk before PopulateForm runs.
			LoadPasswords();
			PopulateForm();
		}

		public override bool OnBeforeOKClick()
		{
			SaveForbiddenPasswords();
			return base.OnBeforeOKClick();
		}

		[Action("butExport_Click:")]
		void ButExport_Click(NSObject sender)
		{
			// Saving happens before the panel opens, so the list is synced, sorted and persisted
			// even if the user cancels; a null or empty path then writes nothing.
			SaveForbiddenPasswords();

			DialogHelper.ShowSavePanel(FilterConsts.PASSWORD_FILTER, string.Empty, true, true, (f) =>
			{
				if(string.IsNullOrEmpty(f))
					return;

				File.WriteAllLines(f, forbiddenPasswords.ToArray());
			});
		}

		[Action("butImport_Click:")]
		void ButImport_Click(NSObject sender)
		{
			DialogHelper.ShowOpenPanel(FilterConsts.PASSWORD_FILTER, false, (f) =>
			{
				if (ArrayUtils.IsNullOrEmpty(f))
					return;

				// Only the first selected path is read, and an empty first entry ends the import.
				if (string.IsNullOrEmpty(f[0]))
					return;

				try
				{
					AppendPasswords(File.ReadAllLines(f[0]).ToList());
				}
				catch (Exception ex)
				{
					// A missing or unreadable file is logged and reported to the user, and
					// AppendPasswords is not reached, so the list stays as it was.
					LogManager.LogSilentError(ex);
					UIManager.ShowErrorMessage(MsgResources.UnableToLoadTheData + Environment.NewLine + ex.Message);
				}
			});
		}

		void SaveForbiddenPasswords()
		{
			SaveToForm();
			forbiddenPasswords.Sort();

			PasswordQualityHelper.SaveForbiddenPasswords(forbiddenPasswords.ToArray());
		}

		void LoadPasswords()
		{
			// With no file the list keeps its initial empty state; otherwise it is replaced, not
			// merged, with the file's lines, blank lines included.
			if (!File.Exists(FileManager.ForbiddenPasswordFileName))
				return;

			var fileLines = File.ReadAllLines(FileManager.ForbiddenPasswordFileName);
			forbiddenPasswords = fileLines.ToList();
		}
		#endregion

		#region Properties

		public new ForbiddenPasswordView View
		{
			get { return (ForbiddenPasswordView)base.View; }
		}

		List<string> forbiddenPasswords = new List<string>();

		[Export("forbiddenPasswordText")]
		public string ForbiddenPasswordText
		{
			get
			{
				return _forbiddenPasswordText;
			}
			set
			{
				WillChangeValue("forbiddenPasswordText");
				_forbiddenPasswordText = value;
				DidChangeValue("forbiddenPasswordText");
			}
		}
		string _forbiddenPasswordText;

		#endregion
	}
}
