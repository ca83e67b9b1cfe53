/*
 * Provides the editor for software entries: a view that can show error messages, and a controller
 * that fills the language and software combo boxes, opens the download URL and copies the licensee
 * and serials to the clipboard. AwakeFromNib fills the combo boxes once the outlets are connected.
 * Validation on OK runs only when the entry carries a software-license type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SoftwareDataEntrySettings")]
	public class SoftwareDataEntrySettings : BaseView
	{
		public SoftwareDataEntrySettings(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SoftwareDataEntrySettings(NSCoder coder) : base(coder)
		{
		}

		void _DisposeMyResource()
		{
		}

		/// <summary>
		/// Shows the message as an error over this view's window; true when the user accepted it.
		/// </summary>
		public bool ShowMessageAsError(string message) => Kernel.UIService.ShowErrorMessage(message, Window.ToIWindow());
	}

	[EditorForTypeDescriptor(typeof(Business.DataEntrySoftwareConnectionTypeDescriptor))]
	[Register("SoftwareDataEntrySettingsController")]
	public class SoftwareDataEntrySettingsController : BgalvoTecEntrySettingsViewController
	{
		public SoftwareDataEntrySettingsController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SoftwareDataEntrySettingsController(NSCoder coder) : base(coder)
		{
		}

		public SoftwareDataEntrySettingsController(IConnectionTypeDescriptor descriptor) : base(descriptor, ConnectionTypeStatic.DataEntrySoftware, NSBundle.MainBundle)
		{
		}

		[Outlet]
		NSComboBox cbLanguage { get; set; }
		[Outlet]
		NSComboBox cbSoftware { get; set; }

		[Action("butBrowse_Click:")]
		void btnBrowse_Click(NSObject sender)
		{
			try
			{
				// Hands DownloadUrl to Process.Start; if the launch throws any exception, the
				// error message is shown over the view's window instead.
				var _ = System.Diagnostics.Process.Start(ConnectionModel.DataEntry.DownloadUrl);
			}
			catch
			{
				var _ = View.ShowMessageAsError(MsgResources.UnableToOpenTheURLPleaseMakeSureTheURLIsValid);
			}
		}

		[Action("butLicensedToCopy_Click:")]
		void btnLicenesedTo_Copy_Click(NSObject sender)
		{
			// Copies the licensed-to name held in SoftwareUserName; the next action copies
			// SoftwareSerials the same way.
			var _ = ClipboardManager.Copy(ConnectionModel.DataEntry.SoftwareUserName, true);
		}

		[Action("butLicensesCopy_Click:")]
		void btnLicenses_Copy_Click(NSObject sender)
		{
			var _ = ClipboardManager.Copy(ConnectionModel.DataEntry.SoftwareSerials, true);
		}

		void _DisposeMyResource()
		{
			if (cbLanguage != null)
			{
				cbLanguage.Dispose();
				cbLanguage = null;
			}
			if (cbSoftware != null)
			{
				cbSoftware.Dispose();
				cbSoftware = null;
			}
		}

		/// <summary>
		/// The base view must be a SoftwareDataEntrySettings, or the cast throws; btnBrowse_Click
		/// relies on it for ShowMessageAsError.
		/// </summary>
		public new SoftwareDataEntrySettings View => (SoftwareDataEntrySettings)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			_FillComboBox();
		}

		public override bool OnBeforeOKClick()
		{
			// OK is allowed without base validation unless one of the entry's ConnectionTypeInfos
			// is a SoftwareLicense.
			if(!ConnectionModel.Connection.DataEntry.ConnectionTypeInfos.Any(x => x.DataEntryConnectionType == DataEntryConnectionType.SoftwareLicense))
				return true;

			return base.OnBeforeOKClick();
		}

		void _FillComboBox()
		{
			// Both lists are cleared first, so a second call does not append duplicates.
			cbLanguage.RemoveAll();
			cbSoftware.RemoveAll();

			// The language list starts with the app's localization languages as strings.
			// SoftwareManager then appends languages for the current engine's connections, and it
			// receives that first list as an array.
			var languages = LocalizationManager.LanguageInfos.Select(c => c.ToString()).ToList();
			languages.AddRange(SoftwareManager.GetAllSoftwareLanguages(EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections, languages.ToArray()));

			var sourceForLanguage = new List<NSString>();
			foreach (var language in languages)
			{
				sourceForLanguage.Add(language.ToNSString());
			}

			var sourceForSoftware = new List<NSString>();

			// Software names come from the current UI engine's connections together with their
			// sub-connections.
			var allSoftwareNames = SoftwareManager.GetAllSoftwareNames(EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections);

			foreach (var softwareName in allSoftwareNames)
			{
				sourceForSoftware.Add(softwareName.ToNSString());
			}

			// Each combo box receives its items as a single NSString array.
			cbLanguage.Add(sourceForLanguage.ToArray());
			cbSoftware.Add(sourceForSoftware.ToArray());
		}
	}
}
