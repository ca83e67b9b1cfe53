/*
 * Edits the list of terminal syntax-highlighting profiles. A private profileList is the working
 * copy. After each add, edit, duplicate, delete or import it is rebuilt into the array controller,
 * as one SyntaxHighlightingProfileModel per profile, and into the default-profile pop-up. On load
 * it takes any loose item array from the terminal options, wrapped as a generated "Default
 * profile", plus the stored profiles. On close it writes the chosen default's ID, empties the
 * loose array and stores profileList as the profile array. Editing runs in a sheet and changes the
 * list only when the sheet returns OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The controller passes this registered name to its base constructor; the two constructors
	/// cover creation from a native handle and from an archive.
	/// </summary>
	[Register("SyntaxHighlightingProfileTerminalTypePreferenceView")]
	public class SyntaxHighlightingProfileTerminalTypePreferenceView : BaseView
	{
		public SyntaxHighlightingProfileTerminalTypePreferenceView(ObjCRuntime.NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SyntaxHighlightingProfileTerminalTypePreferenceView(NSCoder coder) : base(coder)
		{
		}
	}

	[Register("SyntaxHighlightingProfileTerminalTypePreferenceViewController")]
	public class SyntaxHighlightingProfileTerminalTypePreferenceViewController : BasePreferencesViewController
	{
		/// <summary>
		/// Kept so selectionIndexesChanged can turn these buttons on and off; assigned in
		/// SetButtonInActionBar.
		/// </summary>
		private NSButton butDelete;
		private NSButton butDuplicate;
		private NSButton butEdit;
		/// <summary>
		/// The array controller's content and the pop-up menu are rebuilt from this list, and
		/// OnClose saves it.
		/// </summary>
		private readonly List<SyntaxHighlightingProfile> profileList = new List<SyntaxHighlightingProfile>();
		[Outlet] private SectionedPopupButton popProfiles { get; set; }
		[Outlet] private ActionBar acBar { get; set; }
		[Outlet] private NSArrayController acProfiles { get; set; }

		[Export("initWithCoder:")]
		public SyntaxHighlightingProfileTerminalTypePreferenceViewController(NSCoder coder) : base(coder)
		{
		}

		public SyntaxHighlightingProfileTerminalTypePreferenceViewController(ConnectionEngine engine) : base(engine, "SyntaxHighlightingProfileTerminalTypePreferenceView")
		{
		}

		/// <summary>
		/// First selected model, or null when the outlet is not connected or nothing is selected.
		/// </summary>
		public SyntaxHighlightingProfileModel CurrentProfile
		{
			get
			{
				if (this.acProfiles != null && this.acProfiles.SelectedObjects.Length > 0)
				{
					return this.acProfiles.SelectedObjects[0] as SyntaxHighlightingProfileModel;
				}
				return null;
			}
		}

		public override NSImage Icon { get; }

		public new SyntaxHighlightingProfileTerminalTypePreferenceView View
		{
			get
			{
				return (SyntaxHighlightingProfileTerminalTypePreferenceView)base.View;
			}
		}

		/// <summary>
		/// Null when the pop-up has no menu, empty when the selected item is not a ProfileMenuItem.
		/// Handlers read it before rebuilding the menu so the same default can be reselected by ID.
		/// </summary>
		private string SelectedDefaultProfileId
		{
			get
			{

				if (this.popProfiles.Menu != null)
				{
					ProfileMenuItem menuItem = this.popProfiles.SelectedItem as ProfileMenuItem;
					return menuItem == null ? string.Empty : menuItem.SyntaxProfile.ID;
				}
				return null;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			List<SyntaxHighlightingProfile> profiles = new List<SyntaxHighlightingProfile>();

			var selectedProfileID = this.Model.Option.Terminal.SyntaxhighlightingDefaultProfileID;

			// A non-empty loose item array becomes a profile named "Default profile" with a fresh
			// GUID, placed first in the list.
			if (!ArrayUtils.IsNullOrEmpty(this.Model.Option.Terminal.SyntaxHighlightingItemArray))
			{
				SyntaxHighlightingProfile profile = new SyntaxHighlightingProfile();
				profile.ID = Guid.NewGuid().ToString();
				profile.Name = "Default profile";
				profile.SyntaxHighlightingItemArray = this.Model.Option.Terminal.SyntaxHighlightingItemArray;

				profiles.Add(profile);

				selectedProfileID = profile.ID; 
			}

			if (!ArrayUtils.IsNullOrEmpty(this.Model.Option.Terminal.SyntaxHighlightingProfileArray))
			{
				profiles.AddRange(this.Model.Option.Terminal.SyntaxHighlightingProfileArray);
			}

			this.profileList.AddRange(profiles);
			// Must run before the selection observer below, whose handler uses the buttons created
			// here.
			this.SetButtonInActionBar();
			this.RefreshList();
			// Reselects the stored default by ID; when nothing matches, the first entry is chosen.
			this.RefreshDefaultProfileCombo(this.Model.TerminalOption.SyntaxhighlightingDefaultProfileID);

			// Initial runs the handler now, so the edit, duplicate and delete buttons start in the
			// right state.
			ObservingHandler.StartObserving(this.acProfiles, "selectionIndexes", NSKeyValueObservingOptions.Initial, this.selectionIndexesChanged);
		}

		public override void OnClose()
		{
			// Stores the selected item's profile ID as the default, or empty when the selected
			// item is not a ProfileMenuItem.
			if (this.popProfiles.Menu != null)
			{
				ProfileMenuItem menuItem = this.popProfiles.SelectedItem as ProfileMenuItem;
				this.Model.TerminalOption.SyntaxhighlightingDefaultProfileID = menuItem == null ? string.Empty : menuItem.SyntaxProfile.ID;
			}

			// Any loose items were turned into a profile at load, so the loose array is emptied
			// and the full list is stored in its place.
			this.Model.Option.Terminal.SyntaxHighlightingItemArray = Array.Empty<SyntaxHighlightingItem>();
			this.Model.Option.Terminal.SyntaxHighlightingProfileArray = this.profileList.ToArray();

			base.OnClose();
		}

		protected override void Initialize()
		{
			this.Title = UIResources.gbSyntaxHighlighting;
			base.Initialize();
		}

		/// <summary>
		/// Opens the selected profile in an editor sheet. On OK the returned profile replaces the
		/// old one at the same index, and that row is selected again after the content is rebuilt.
		/// </summary>
		[Action("ProfileDoubleClick:")]
		private void ProfileDoubleClick(Foundation.NSObject sender)
		{
			if (this.CurrentProfile == null)
				return;

			using (SyntaxHighLightingTerminalTypePreferenceViewController profileController = new SyntaxHighLightingTerminalTypePreferenceViewController(this.Engine, this.CurrentProfile.SyntaxHighlightingProfile))
			{
				if (DialogHelper.RunSheetForController(profileController, true) != System.Windows.Forms.DialogResult.OK)
					return;

				// Captured before RefreshDefaultProfileCombo replaces the menu, because rebuilding
				// otherwise falls back to the first item.
				var id = this.SelectedDefaultProfileId;
				// Read while the old models are still in the controller; for example, editing the
				// third profile removes index 2 and inserts the edited one back at 2.
				int selectedIndex = this.profileList.IndexOf(CurrentProfile.SyntaxHighlightingProfile);
				this.profileList.Remove(this.CurrentProfile.SyntaxHighlightingProfile);
				this.profileList.Insert(selectedIndex, profileController.HighlightingProfile);
				this.RefreshList();
				this.RefreshDefaultProfileCombo(id);

				this.acProfiles.SelectionIndex = (uint)selectedIndex;
			}
		}

		/// <summary>
		/// Disposes each connected outlet and clears its property, skipping any that are already
		/// null.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (this.acBar != null)
			{
				this.acBar.Dispose();
				this.acBar = null;
			}

			if (this.acProfiles != null)
			{
				this.acProfiles.Dispose();
				this.acProfiles = null;
			}

			if (this.popProfiles != null)
			{
				this.popProfiles.Dispose();
				this.popProfiles = null;
			}
		}

		/// <summary>
		/// A blank profile is edited in a sheet and appended only on OK, with the default kept by
		/// ID.
		/// </summary>
		private void butAdd_Click(object sender, EventArgs args)
		{
			using (var profileController = new SyntaxHighLightingTerminalTypePreferenceViewController(this.Engine, new SyntaxHighlightingProfile()))
			{
				if (DialogHelper.RunSheetForController(profileController, true) != System.Windows.Forms.DialogResult.OK)
					return;

				var id = this.SelectedDefaultProfileId;

				var profile = profileController.HighlightingProfile;
				this.profileList.Add(profile);
				this.RefreshList();
				this.RefreshDefaultProfileCombo(id);
			}
		}

		private void butDelete_Click(object sender, EventArgs args)
		{

			// Confirmation is asked before the selection is checked.
			if (UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToRemoveThisItem) != System.Windows.Forms.DialogResult.Yes)
				return;

			var profile = this.CurrentProfile;

			if (profile == null)
				return;

			// If the deleted profile is the current default, null is passed and the rebuilt pop-up
			// falls back to its first entry; otherwise the existing default is reselected by ID.
			string idDefaultReset = null;
			if (profile.ID != this.SelectedDefaultProfileId)
			{
				idDefaultReset = this.SelectedDefaultProfileId;
			}

			this.profileList.Remove(this.CurrentProfile.SyntaxHighlightingProfile);
			this.RefreshList();
			this.RefreshDefaultProfileCombo(idDefaultReset);
		}

		private void butDuplicate_Click(object sender, EventArgs args)
		{
			var currentProfile = this.CurrentProfile;

			if (currentProfile == null)
				return;

			// The clone gets a new GUID so its ID differs from the source's in the default lookup.
			// Each item is copied into a new object, so changing items in the sheet leaves the
			// source's item objects unchanged.
			SyntaxHighlightingProfile clone = new SyntaxHighlightingProfile();
			clone.ID = Guid.NewGuid().ToString();
			clone.Name = currentProfile.Name;
			clone.Description = currentProfile.SyntaxHighlightingProfileDescription;

			List<SyntaxHighlightingItem> items = new List<SyntaxHighlightingItem>();
			foreach (var item in currentProfile.SyntaxHighlightingProfile.SyntaxHighlightingItemArray)
			{
				SyntaxHighlightingItem copyItem = new SyntaxHighlightingItem();
				copyItem.Name = item.Name;
				copyItem.Keyword = item.Keyword;
				copyItem.ForegroundColor = item.ForegroundColor;
				copyItem.BackgroundColor = item.BackgroundColor;
				copyItem.IsUnderlined = item.IsUnderlined;
				copyItem.IsCaseSensitive = item.IsCaseSensitive;
				copyItem.IsCompleteWord = item.IsCompleteWord;
				copyItem.IsEnabled = item.IsEnabled;
				items.Add(copyItem);
			}

			clone.SyntaxHighlightingItemArray = items.ToArray();

			using (var profileController = new SyntaxHighLightingTerminalTypePreferenceViewController(this.Engine, clone))
			{
				if (DialogHelper.RunSheetForController(profileController, true) != System.Windows.Forms.DialogResult.OK)
					return;

				var id = this.SelectedDefaultProfileId;
				this.profileList.Add(profileController.HighlightingProfile);
				this.RefreshList();
				this.RefreshDefaultProfileCombo(id);
			}
		}

		private void butEdit_Click(object sender, EventArgs args)
		{
			// Same replace-in-place flow as ProfileDoubleClick.
			using (var profileController = new SyntaxHighLightingTerminalTypePreferenceViewController(this.Engine, this.CurrentProfile.SyntaxHighlightingProfile))
			{
				if (DialogHelper.RunSheetForController(profileController, true) != System.Windows.Forms.DialogResult.OK)
					return;

				var id = this.SelectedDefaultProfileId;
				int selectedIndex = this.profileList.IndexOf(CurrentProfile.SyntaxHighlightingProfile);
				this.profileList.Remove(this.CurrentProfile.SyntaxHighlightingProfile);
				this.profileList.Insert(selectedIndex, profileController.HighlightingProfile);
				this.RefreshList();
				this.RefreshDefaultProfileCombo(id);

				this.acProfiles.SelectionIndex = (uint)selectedIndex;
			}
		}

		private void butExport_Click(object sender, EventArgs args)
		{
			string filePath = string.Empty;

			// The callback sets filePath, and the check below reads it after the call returns; if
			// the path is still empty, nothing is written.
			DialogHelper.ShowSavePanel(FilterConsts.XML_FILTER, "Saved_Highlighting_Items", false, true,
				file =>
				{
					if (file != null && file.Length > 0)
					{
						filePath = file;
					}
				});

			if (string.IsNullOrEmpty(filePath))
				return;

			// The whole list is wrapped and serialized to one string. Write failures are logged
			// and shown, not rethrown.
			SyntaxHighlightingProfileList highlightingItems = new SyntaxHighlightingProfileList();
			highlightingItems.Profiles = this.profileList.ToArray();

			var xmlOptions = SerializationManager.SaveObjectToString(highlightingItems);

			try
			{
				System.IO.File.WriteAllText(filePath, xmlOptions);
			}
			catch (Exception ex)
			{
				LogManager.LogSilentError(ex);
				UIManager.ShowErrorMessage(ex.Message);
			}
		}

		private void butImport_Click(object sender, EventArgs args)
		{
			string fileName = string.Empty;

			// Only the first chosen file is used.
			DialogHelper.ShowOpenPanel(FilterConsts.XML_FILTER, false, file =>
				{
					if (file != null && file.Length > 0)
					{
						fileName = file[0];
					}
				});

			if (fileName == null || string.IsNullOrEmpty(fileName))
				return;

			try
			{
				var profileList = SerializationManager.LoadObjectFromFile<SyntaxHighlightingProfileList>(fileName, false);

				// A null load result and a thrown exception both end in the same import-failure
				// message.
				if (profileList == null)
				{
					UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToImportTheFileX, fileName));
					return;
				}

				// Imported profiles get new GUIDs so they cannot match existing IDs; re-importing
				// an exported list adds copies with distinct IDs.
				foreach (var profile in profileList.Profiles)
				{
					profile.ID = Guid.NewGuid().ToString();
				}

				var id = this.SelectedDefaultProfileId;
				this.profileList.AddRange(profileList.Profiles);
				this.RefreshList();
				this.RefreshDefaultProfileCombo(id);
			}
			catch (Exception ex)
			{
				LogManager.LogSilentError(ex);
				UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToImportTheFileX, fileName));
			}
		}

		/// <summary>
		/// Replaces the pop-up's menu with one item per profile in list order and selects the item
		/// whose profile ID equals id; when id is null or matches nothing, the first item is
		/// selected.
		/// </summary>
		private void RefreshDefaultProfileCombo(string id = null)
		{
			ProfileMenuItem menuItemToSelect = null;
			this.popProfiles.Menu = new NSMenu();

			// With no profiles the menu holds a single blank-named item.
			if (this.profileList.Count == 0)
			{
				var defaultProfile = new SyntaxHighlightingProfile { Name = string.Empty };
				this.popProfiles.Menu.AddItem(new ProfileMenuItem(defaultProfile));
				this.popProfiles.SelectItem(new ProfileMenuItem(defaultProfile));
			}
			else
			{
				foreach (var profile in this.profileList)
				{
					if (id != null && profile.ID == id)
					{
						menuItemToSelect = new ProfileMenuItem(profile);
						this.popProfiles.Menu.AddItem(menuItemToSelect);
					}
					else
					{
						this.popProfiles.Menu.AddItem(new ProfileMenuItem(profile));
					}
				}

				if (menuItemToSelect != null)
				{
					this.popProfiles.SelectItem(menuItemToSelect);
				}
				else
				{
					this.popProfiles.SelectItem(0);
				}
			}
		}

		private void RefreshList()
		{
			this.acProfiles.Clear();
			// Clears the controller and sets a mutable array of new wrappers, one per profile;
			// callers that want a row selected set SelectionIndex afterwards.
			acProfiles.Content = NSArray.FromNSObjects(this.profileList.Select(g => new SyntaxHighlightingProfileModel(this.Engine, g)).ToArray()).MutableCopy();
		}

		private void selectionIndexesChanged(string keyPath, Foundation.NSObject observable, Foundation.NSDictionary change)
		{

			// The three buttons share one state: enabled only while the controller has rows and a
			// selection.
			if (acProfiles.ArrangedObjects().Length == 0 || this.acProfiles.SelectedObjects.Length == 0)
			{
				this.butEdit.Enabled = false;
				this.butDuplicate.Enabled = false;
				this.butDelete.Enabled = false;
			}
			else
			{
				this.butEdit.Enabled = true;
				this.butDuplicate.Enabled = true;
				this.butDelete.Enabled = true;
			}
		}

		private void SetButtonInActionBar()
		{
			// Add, import and export are not stored because nothing here toggles them.
			acBar.AddActionButton(new EventHandler(this.butAdd_Click), NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.lblAdd);
			butEdit = acBar.AddActionButton(new EventHandler(this.butEdit_Click), NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.lblEdit);
			butDuplicate = acBar.AddActionButton(new EventHandler(this.butDuplicate_Click), Resources.CloneTemplate, UIResources.lblDuplicate);
			butDelete = acBar.AddActionButton(new EventHandler(this.butDelete_Click), NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.lblDelete);
			acBar.AddActionButton(new EventHandler(this.butImport_Click), Resources.ImportTemplate, UIResources.lblImport);
			acBar.AddActionButton(new EventHandler(this.butExport_Click), Resources.ExportTemplate, UIResources.lblExport);
		}

		/// <summary>
		/// Carries its profile so the chosen default can be read back by ID; the title shown is the
		/// profile name.
		/// </summary>
		private class ProfileMenuItem : NSMenuItem
		{
			public ProfileMenuItem(SyntaxHighlightingProfile profile)
			{
				this.Title = profile.Name;
				this.SyntaxProfile = profile;
			}

			public SyntaxHighlightingProfile SyntaxProfile { get; private set; }
		}
	}
}
