/*
 * Manages the list of PMPro token entries: tokens from user settings are wrapped in models and
 * held by an array controller that backs the table. New, Edit and double-click open the account
 * editor with all current tokens so it can reject duplicates, and Delete asks for confirmation
 * before removing an entry. An observer on the controller's selection keeps HasSelection current;
 * it is added in AwakeFromNib and removed in Release. Pressing OK writes the arranged tokens back
 * into user settings and saves them.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presenters;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using MacCore;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PMProMyAccountSettingsViewController")]
	public partial class PMProMyAccountSettingsViewController : BaseViewController
	{
		#region Constructors

		// Called when created from unmanaged code
		public PMProMyAccountSettingsViewController(IntPtr handle) : base(handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public PMProMyAccountSettingsViewController(NSCoder coder) : base(coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public PMProMyAccountSettingsViewController() : base("PMProMyAccountSettingsView", NSBundle.MainBundle)
		{
		}

		/// Shortcut to the typed View.
		public new PMProMyAccountSettingsView View => (PMProMyAccountSettingsView)base.View;

		#endregion

		#region Members

		NSArrayController acAccountsField;
		HeaderView headerViewField;
		NSTableView tcAccountsField;
		bool hasSelection;
		NSSortDescriptor[] sortDescriptors = new NSSortDescriptor[0];

		#endregion

		#region Outlets

		[Outlet] NSArrayController acAccounts
		{
			get { return acAccountsField; }
			set { acAccountsField = value; }
		}

		[Outlet] HeaderView headerView
		{
			get { return headerViewField; }
			set { headerViewField = value; }
		}

		[Outlet] NSTableView tcAccounts
		{
			get { return tcAccountsField; }
			set { tcAccountsField = value; }
		}

		#endregion

		#region Actions

		[Action("butDeleteClick:")]
		void DeleteClick(NSObject sender)
		{
			var model = SelectedToken;

			if (model == null)
			{
				return;
			}

			// The entry is removed only after confirmation, and the message names its user name.
			if (Kernel.UIService.ShowConfirmationMessage(string.Format(MsgResources.DeleteThisXTokenEntry, model.UserName)))
			{
				acAccounts.Remove(model);
			}
		}

		[Action("butEditClick:")]
		void EditClick(NSObject sender)
		{
			var model = SelectedToken;

			if (model == null)
			{
				return;
			}

			// false tells the editor that this entry already exists, so it skips this entry in its
			// duplicate check.
			var token = EditToken(model, false);

			if (token != null)
			{
				// Fields are copied onto the existing model in place, so the same list entry shows
				// the edited values.
				model.UserName = token.UserName;
				model.Workstation = token.Workstation;
				model.Token = token.Token;

				SelectToken(token.Token);
			}
		}

		[Action("butNewClick:")]
		void NewClick(NSObject sender)
		{
			// A blank token model is edited as new; only a non-null result is added to the list
			// and selected.
			var token = EditToken(new PMProTokenModel(new PMProToken()), true);

			if (token != null)
			{
				acAccounts.AddObject(new PMProTokenModel(token));
				SelectToken(token.Token);
			}
		}
		#endregion

		#region Overridden Members

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
			headerView.Title = UIResources.FrmPMProMyAccountSettings_WizardTitle;
			headerView.Image = ImageResources.CredentialPMProLarge;

			// The list is filled before the selection observer is added, so loading raises no
			// selection notifications here.
			LoadPMProTokens(Kernel.DataSourceService.UserSettings.PMProTokenArray);

			acAccounts.AddObserver(this, "selectionIndexes", NSKeyValueObservingOptions.New, IntPtr.Zero);
			tcAccounts.DoubleClick += AccountsDoubleClick;
		}

		#endregion

		public void LoadPMProTokens(PMProToken[] pmproTokens)
		{
			// Sorts the caller's array in place by ordinal user name, so upper-case names come
			// first: "Zoe" precedes "adam".
			Array.Sort(pmproTokens, (x, y) => string.CompareOrdinal(x.UserName, y.UserName));

			foreach (var pmproToken in pmproTokens)
			{
				var model = new PMProTokenModel(pmproToken);
				acAccounts.AddObject(model);
			}

			// Clears any selection made while adding, so the list opens with nothing selected.
			acAccounts.SelectionIndexes = new NSIndexSet();
		}

		public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
		{
			if (keyPath == "selectionIndexes")
			{
				if (control == acAccounts)
				{
					// Sets the exported hasSelection flag from whether the controller has a
					// selected model.
					HasSelection = SelectedToken != null;
					return;
				}
			}

			base.ObserveValue(keyPath, control, change, context);
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// Replaces the stored array with the entries in the controller's arranged order, then
			// writes the settings.
			Kernel.DataSourceService.UserSettings.PMProTokenArray = AllTokens.Select(m => m.PmProToken).ToArray();
			Kernel.DataSourceService.SaveUserSettings();
			return true;
		}

		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}
			
			acAccounts.RemoveObserver(this, "selectionIndexes", IntPtr.Zero);

			return true;
		}

		PMProToken EditToken(PMProTokenModel model, bool isNew)
		{
			// Passes all current tokens so the editor can check the edited token against every
			// other entry.
			var now = Kernel.UIService.ShowPMProAccountEditor(AllTokens.Select(m => m.PmProToken).ToArray(), model.PmProToken, isNew);

			if (now == null)
			{
				return null;
			}

			return now;
		}

		void SelectToken(string token)
		{
			if (string.IsNullOrEmpty(token))
			{
				return;
			}

			var models = acAccounts.ArrangedObjects().Cast<PMProTokenModel>().ToArray();

			for (var i = 0; i < models.Length; i++)
			{
				if (models[i] != null)
				{
					// A match requires the stored token to equal the upper-cased argument; the
					// first match is selected and the search stops.
					if (models[i].PmProToken.Token == token.ToUpper())
					{
						acAccounts.SelectionIndexes = new NSIndexSet(i);
						return;
					}
				}
			}
		}

		void AccountsDoubleClick(object sender, EventArgs e)
		{
			// Double-click reuses the Edit path; the sender is not used.
			EditClick(null);
		}
	}
}
