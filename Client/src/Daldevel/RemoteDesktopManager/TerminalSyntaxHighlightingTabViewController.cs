/*
 * Settings tab that manages syntax highlighting profiles and picks the default one. profileList is
 * the working copy: AwakeFromNib loads it from DataSourceSettings, the action bar's add, edit,
 * duplicate, delete and import handlers change it, and OnBeforeOKClick writes it back together
 * with the default profile ID. After each change, RefreshList rebuilds the array controller's
 * content from the list and RefreshDefaultProfileCombo rebuilds the default-profile popup. A
 * key-value observer on the controller's selection enables edit, duplicate and delete only while a
 * row is selected.
 */
using Client;
using Client.Controls;
using Client.Scaffolds;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TerminalSyntaxHighlightingTabViewController")]
	public class TerminalSyntaxHighlightingTabViewController: BgalvoTecSourceSettingsViewController
	{
		/// <summary>
		/// Assigned by SetButtonInActionBar and toggled by selectionIndexesChanged.
		/// </summary>
		private NSButton butDelete;
		private NSButton butDuplicate;
		private NSButton butEdit;

		#region < CTor >

		public TerminalSyntaxHighlightingTabViewController(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public TerminalSyntaxHighlightingTabViewController(NSCoder coder) : base(coder)
		{
		}
		
		public TerminalSyntaxHighlightingTabViewController(ConnectionEngine engine) : base(engine,"TerminalSyntaxHighlightingTabView", NSBundle.MainBundle)
		{
		}

		#endregion

		#region < Properties >

		public SyntaxHighlightingProfileModel CurrentProfile
		{
			get
			{
				if (acProfiles != null && acProfiles.SelectedObjects.Length > 0)
				{
					return acProfiles.SelectedObjects[0] as SyntaxHighlightingProfileModel;
				}

				return null;
			}
		}

		public new TerminalSyntaxHighlightingTabView View => (TerminalSyntaxHighlightingTabView)base.View;

		/// <summary>
		/// Working list that both the table and the popup are rebuilt from. It is written to the
		/// settings only in OnBeforeOKClick.
		/// </summary>
		private readonly List<SyntaxHighlightingProfile> profileList = new List<SyntaxHighlightingProfile>();

		[Outlet]
		private ActionBar acBar { get; set; }

		[Outlet]
		private NSArrayController acProfiles { get; set; }

		[Outlet]
		private SectionedPopupButton popProfiles { get; set; }

		#endregion

		#region < Methods >

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			profileList.AddRange(DataSourceSettingsModel.DataSourceSettings.SyntaxHighlightingProfileArray);
			// The buttons must exist before observing starts, because the Initial option calls
			// selectionIndexesChanged at once and that sets Enabled on them.
			this.SetButtonInActionBar();
			this.RefreshList();
			// Passing the stored default ID makes the combo reselect it; later refreshes pass no
			// ID and keep the current selection, or fall back to the first entry.
			this.RefreshDefaultProfileCombo(DataSourceSettingsModel.SyntaxhighlightingDefaultProfileID);

			// The initial call disables edit, duplicate and delete while nothing is selected.
			ObservingHandler.StartObserving(this.acProfiles, "selectionIndexes", NSKeyValueObservingOptions.Initial, this.selectionIndexesChanged);
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;


			// Default Profile
			if (popProfiles.Menu != null)
				DataSourceSettingsModel.SyntaxhighlightingDefaultProfileID = popProfiles.SelectedItem is ProfileMenuItem p ? p.SyntaxProfile.ID : string.Empty;

			// The whole stored array is replaced by the working list.
			DataSourceSettingsModel.DataSourceSettings.SyntaxHighlightingProfileArray = profileList.ToArray();
			return true;
		}

		protected override void Initialize()
		{
			Title = UIResources.gbSyntaxHighlighting;
			base.Initialize();
		}

		private void butAdd_Click(object sender, EventArgs args)
		{
			// The using declaration disposes the sheet controller when the method returns. The
			// profile is added only when the sheet ends with OK.
			using var vc = new SyntaxHighLightingTerminalTypePreferenceViewController(this.Engine, new SyntaxHighlightingProfile());
			if (DialogHelper.RunSheetForController(vc) == System.Windows.Forms.DialogResult.OK)
			{
				SyntaxHighlightingProfile profile = vc.HighlightingProfile;
				this.profileList.Add(profile);
				RefreshList();
				RefreshDefaultProfileCombo();
			}
		}

		private void butDelete_Click(object sender, EventArgs args)
		{
			if (UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToRemoveThisItem, false) != System.Windows.Forms.DialogResult.Yes)
				return;

			if (this.CurrentProfile == null)
				return;

			this.profileList.Remove(CurrentProfile.SyntaxHighlightingProfile);
			this.RefreshList();
			RefreshDefaultProfileCombo();
		}

		private void butDuplicate_Click(object sender, EventArgs args)
		{
			if (CurrentProfile == null)
				return;

			var newProfile = new SyntaxHighlightingProfile();
			// The copy gets a fresh ID, so it stays distinct from the original when the
			// default-profile popup matches by ID.
			newProfile.ID = System.Guid.NewGuid().ToString();
			newProfile.Name = CurrentProfile.Name;
			newProfile.Description = CurrentProfile.Description;

			// Items are rebuilt field by field, so edits in the duplicate's sheet do not reach the
			// original's item objects.
			List<SyntaxHighlightingItem> temp = new List<SyntaxHighlightingItem>();
			foreach (var item in CurrentProfile.SyntaxHighlightingProfile.SyntaxHighlightingItemArray)
			{
				var newHighlightItem = new SyntaxHighlightingItem();
				newHighlightItem.Name = item.Name;
				newHighlightItem.Keyword = item.Keyword;
				newHighlightItem.ForegroundColor = item.ForegroundColor;
				newHighlightItem.BackgroundColor = item.BackgroundColor;
				newHighlightItem.IsUnderlined = item.IsUnderlined;
				newHighlightItem.IsCaseSensitive = item.IsCaseSensitive;
				newHighlightItem.IsCompleteWord = item.IsCompleteWord;
				newHighlightItem.IsEnabled = item.IsEnabled;
				temp.Add(newHighlightItem);
			}

			newProfile.SyntaxHighlightingItemArray = temp.ToArray();

			using var vc = new SyntaxHighLightingTerminalTypePreferenceViewController(this.Engine, newProfile);
			if (DialogHelper.RunSheetForController(vc) == System.Windows.Forms.DialogResult.OK)
			{
				this.profileList.Add(vc.HighlightingProfile);
				RefreshList();
				RefreshDefaultProfileCombo();
			}
		}

		private void butEdit_Click(object sender, EventArgs args)
		{
			using var vc = new SyntaxHighLightingTerminalTypePreferenceViewController(this.Engine, this.CurrentProfile.SyntaxHighlightingProfile);
			if (DialogHelper.RunSheetForController(vc) == System.Windows.Forms.DialogResult.OK)
			{
				// The edited profile takes the original's slot, which keeps the list order. For
				// example, editing B in [A, B, C] gives index 1; removing B leaves [A, C], and
				// inserting B' at 1 gives [A, B', C].
				int index = this.profileList.IndexOf(this.CurrentProfile.SyntaxHighlightingProfile);
				this.profileList.Remove(this.CurrentProfile.SyntaxHighlightingProfile);
				this.profileList.Insert(index, vc.HighlightingProfile);
				RefreshList();
				RefreshDefaultProfileCombo();
			}
		}

		private void butExport_Click(object sender, EventArgs args)
		{
			string filePath = String.Empty;
			// The callback fills filePath only for a non-empty result. An empty path afterwards
			// means nothing was chosen.
			DialogHelper.ShowSavePanel(FilterConsts.XML_FILTER, "Saved_Highlighting_Items", false, true, file =>
			{
				if (file != null && file.Length > 0)
				{
					filePath = file;
				}
			});

			if (String.IsNullOrEmpty(filePath))
				return;

			// This local shadows the field; this.profileList still refers to the working list.
			var profileList = new SyntaxHighlightingProfileList();
			profileList.Profiles = this.profileList.ToArray();
			// All profiles are saved as one SyntaxHighlightingProfileList, the same type that
			// butImport_Click loads.
			string xml = SerializationManager.SaveObjectToString(profileList);
			try
			{
				File.WriteAllText(filePath, xml);
			}
			catch (Exception ex)
			{
				// Write failures are logged and shown to the user.
				LogManager.LogSilentError(ex);
				UIManager.ShowErrorMessage(ex.Message);
			}
		}

		private void butImport_Click(object sender, EventArgs args)
		{
			string fileName = String.Empty;
			DialogHelper.ShowOpenPanel(FilterConsts.XML_FILTER, false, file =>
			{
				if (file != null && file.Length > 0)
				{
					fileName = file[0];
				}
			});

			if (fileName == null || String.IsNullOrEmpty(fileName))
				return;

			try
			{
				// A null result and a thrown exception both show the same "unable to import"
				// message. Only the exception is logged.
				var temp = SerializationManager.LoadObjectFromFile<SyntaxHighlightingProfileList>(fileName);
				if (temp == null)
				{
					UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToImportTheFileX, fileName));
					return;
				}

				// Imported profiles get new IDs, so re-importing an exported file cannot duplicate
				// IDs that are already in the list.
				foreach (var profile in temp.Profiles)
				{
					profile.ID = Guid.NewGuid().ToString();
				}

				this.profileList.AddRange(temp.Profiles);
				RefreshList();
				RefreshDefaultProfileCombo();
			}
			catch (Exception ex)
			{
				LogManager.LogSilentError(ex);
				UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToImportTheFileX, fileName));
			}
		}

		private void RefreshDefaultProfileCombo(string id = null)
		{
			// Builds a new menu on every call; the item whose ID matches id (or, without id, the
			// currently selected profile) is selected, otherwise the first item.
			id ??= popProfiles.SelectedItem is ProfileMenuItem current ? current.SyntaxProfile.ID : null;
			ProfileMenuItem selectMenu = null;
			popProfiles.Menu = new NSMenu();

			// With no profiles, a single blank-named item is added so the popup still has an
			// entry.
			if (this.profileList.Count == 0)
			{
				var profile = new SyntaxHighlightingProfile { Name = string.Empty };
				popProfiles.Menu.AddItem(new ProfileMenuItem(profile));
				popProfiles.SelectItem(new ProfileMenuItem(profile));
			}
			else
			{
				foreach (var item in this.profileList)
				{
					// If several profiles share the ID, selectMenu is overwritten each time, so
					// the last match is selected.
					if (id != null && item.ID == id)
					{
						selectMenu = new ProfileMenuItem(item);
						popProfiles.Menu.AddItem(selectMenu);
					}
					else
					{
						popProfiles.Menu.AddItem(new ProfileMenuItem(item));
					}
				}

				if (selectMenu != null)
				{
					popProfiles.SelectItem(selectMenu);
				}
				else
				{
					// When no item matches, the first profile is selected. For example, after the
					// default profile is deleted, the popup falls back to the first entry.
					popProfiles.SelectItem(0);
				}
			}
		}

		private void RefreshList()
		{
			acProfiles.Clear();
			// Fresh model wrappers are created from profileList on every call, so the table always
			// reflects the current list.
			acProfiles.Content = NSArray.FromNSObjects(this.profileList.Select(g => new SyntaxHighlightingProfileModel(Engine, g)).ToArray()).MutableCopy();
		}

		private void selectionIndexesChanged(string keyPath, NSObject observable, NSDictionary change)
		{
			// Edit, duplicate and delete are disabled when the list is empty or no row is
			// selected.
			if (acProfiles.ArrangedObjects().Length == 0 || acProfiles.SelectedObjects.Length == 0)
			{
				butEdit.Enabled = false;
				butDuplicate.Enabled = false;
				butDelete.Enabled = false;
			}
			else
			{
				butEdit.Enabled = true;
				butDuplicate.Enabled = true;
				butDelete.Enabled = true;
			}
		}

		private void SetButtonInActionBar()
		{
			acBar.AddActionButton(this.butAdd_Click, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.lblAdd);
			butEdit = acBar.AddActionButton(this.butEdit_Click, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.lblEdit);
			butDuplicate = acBar.AddActionButton(this.butDuplicate_Click, Properties.Resources.CloneTemplate, UIResources.lblDuplicate);
			butDelete = acBar.AddActionButton(this.butDelete_Click, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.lblDelete);
			acBar.AddActionButton(this.butImport_Click, Properties.Resources.ImportTemplate, UIResources.lblImport);
			acBar.AddActionButton(this.butExport_Click, Properties.Resources.ExportTemplate, UIResources.lblExport);
		}

		[Action(@"ProfileDoubleClick:")]
		private void ProfileDoubleClick(NSObject sender)
		{
			if (CurrentProfile == null)
				return;

			// Same replace-in-place flow as butEdit_Click, reached by double-clicking a row.
			using var vc = new SyntaxHighLightingTerminalTypePreferenceViewController(this.Engine, CurrentProfile.SyntaxHighlightingProfile);
			if (DialogHelper.RunSheetForController(vc) == System.Windows.Forms.DialogResult.OK)
			{
				int index = this.profileList.IndexOf(this.CurrentProfile.SyntaxHighlightingProfile);
				this.profileList.Remove(this.CurrentProfile.SyntaxHighlightingProfile);
				this.profileList.Insert(index, vc.HighlightingProfile);
				RefreshList();
				RefreshDefaultProfileCombo();
			}
		}

		private void ReleaseDesignerOutlets()
		{
			// Each outlet is disposed and then nulled, so a repeated call skips it.
			if (acBar != null)
			{
				acBar.Dispose();
				acBar = null;
			}

			if (acProfiles != null)
			{
				acProfiles.Dispose();
				acProfiles = null;
			}

			if (popProfiles != null)
			{
				popProfiles.Dispose();
				popProfiles = null;
			}
		}

		#endregion

		/// <summary>
		/// Menu item that carries its profile, so the popup's selection maps back to a profile ID.
		/// Its title is the profile's name.
		/// </summary>
		private class ProfileMenuItem : NSMenuItem
		{
			public SyntaxHighlightingProfile SyntaxProfile { get; private set; }

			public ProfileMenuItem(SyntaxHighlightingProfile profile)
			{
				Title = profile.Name;
				SyntaxProfile = profile;
			}
		}
	}
}
