/*
 * Edits the terminal's list of syntax-highlighting rules on a preferences page. AwakeFromNib
 * copies the option's items into a private list. Add, remove, duplicate, edit, import and move all
 * change that list, and Bind then rebuilds the array controller's content from it. OnClose writes
 * the list back to the option. A key-value observer on the controller's selection index enables
 * and disables the action-bar buttons, and export and import go through the nested list wrapper
 * and a .json file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.Agent.Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SyntaxHighLightingTerminalTypePreferenceViewController")]
	public class SyntaxHighLightingTerminalTypePreferenceViewController : BasePreferencesViewController
	{
		NSButton btnDelete;
		NSButton btnDuplicate;
		NSButton btnEdit;
		NSButton btnMoveDown;
		NSButton btnMoveUp;

		/// <summary>
		/// The editable copy of the rules; the array controller only holds wrapper models rebuilt
		/// from it, so the order and contents here are what OnClose saves.
		/// </summary>
		readonly List<SyntaxHighlightingItem> _items = new List<SyntaxHighlightingItem>();

		[Export ("initWithCoder:")]
		public SyntaxHighLightingTerminalTypePreferenceViewController (NSCoder coder) : base (coder)
		{
		}

		public SyntaxHighLightingTerminalTypePreferenceViewController () : base ($"{nameof(SyntaxHighLightingTerminalTypePreferenceViewController)}")
		{
		}

		[Outlet]
		ActionBar acBar { get; set; }

		[Outlet]
		NSArrayController acHighlightingItems { get; set; }

		void UnInitializeControls()
		{
			if (this.acBar != null)
			{
				this.acBar.Dispose();
				this.acBar = null;
			}
			if (this.acHighlightingItems != null)
			{
				this.acHighlightingItems.Dispose();
				this.acHighlightingItems = null;
			}
		}

		public override NSImage Icon => NSImage.ImageNamed($"{Client.AppkitConstants.NSImageNameNetwork}");

		public new SyntaxHighLightingTerminalTypePreferenceView View => (SyntaxHighLightingTerminalTypePreferenceView)base.View;

		/// <summary>
		/// Returns the underlying item of the first selected wrapper, or null when nothing is
		/// selected or the object is not a SyntaxHighlightingItemModel; removal and moves look this
		/// item up in _items, so it has to match an entry there.
		/// </summary>
		SyntaxHighlightingItem Selected
		{
			get
			{
				if (_items == null || acHighlightingItems.SelectedObjects == null || acHighlightingItems.SelectedObjects.Length == 0 || !(acHighlightingItems.SelectedObjects[0] as SyntaxHighlightingItemModel is SyntaxHighlightingItemModel model))
					return null;

				return model.GetSyntaxHighlightingItem;
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// Copies the option's entries into the private list; the option's array is not
			// replaced until OnClose assigns a new one.
			_items.AddRange (Model.Option.Terminal.SyntaxHighlightingItemArray);
			// Buttons are created before observing starts because ManageSelection sets their
			// Enabled state, and Bind fills the controller before the first selection change.
			InitializeButtons();
			Bind();
			ObservingHandler.StartObserving(acHighlightingItems, $"{nameof(acHighlightingItems.SelectionIndex)}", NSKeyValueObservingOptions.New,
				ManageSelection);
		}

		public override void OnClose()
		{
			// Saves the edited list, including its current order, back to the option as a new
			// array.
			if (_items != null)
				Model.Option.Terminal.SyntaxHighlightingItemArray = _items.ToArray();

			base.OnClose();
		}

		protected override void Initialize()
		{
			Title = UIResources.gbSyntaxHighlighting;
			base.Initialize();
		}

		void ManageSelection(string fieldName, NSObject o, NSDictionary change)
		{
			// Delete, duplicate and edit all act on the selection, so they are enabled only when
			// there are items and one is selected.
			if (acHighlightingItems.ArrangedObjects().Length == 0 || acHighlightingItems.SelectedObjects.Length == 0)
			{
				btnDelete.Enabled = false;
				btnDuplicate.Enabled = false;
				btnEdit.Enabled = false;
			}
			else
			{
				btnDelete.Enabled = true;
				btnDuplicate.Enabled = true;
				btnEdit.Enabled = true;
			}

			// Moving needs at least two items and a selection; with three items, index 0 enables
			// only down, index 2 only up, index 1 both, and every other case falls through to
			// disable both.
			if (acHighlightingItems.ArrangedObjects().Length > 1)
			{
				if (acHighlightingItems.SelectedObjects.Length >= 1)
				{
					if (acHighlightingItems.SelectionIndex == 0)
					{
						btnMoveUp.Enabled = false;
						btnMoveDown.Enabled = true;
					}
					else if ((nint)acHighlightingItems.SelectionIndex == acHighlightingItems.ArrangedObjects().Length - 1)
					{
						btnMoveUp.Enabled = true;
						btnMoveDown.Enabled = false;
					}
					else
					{
						btnMoveDown.Enabled = true;
						btnMoveUp.Enabled = true;
					}
					return;
				}
			}

			btnMoveDown.Enabled = false;
			btnMoveUp.Enabled = false;
		}

		void OnAddClicked (object sender, EventArgs e)
		{
			// The sheet starts from a blank item, and the result is appended only when it closes
			// with OK.
			using (var controller = new SyntaxHighlightingViewController(new SyntaxHighlightingItem()))
			{
				var res = DialogHelper.RunSheetForController(controller);

				if (res != DialogResult.OK)
					return;

				if (controller.Item != null)
					_items.Add(controller.Item);

				Bind();
			}
		}

		void OnRemoveClicked(object sender, EventArgs e)
		{
			var selected = this.Selected;
			if (selected == null)
				return;

			// The confirmation defaults to no, and only an explicit yes removes the item.
			var res = Client.MessageBox.Question(MsgResources.DoYouReallyWantToRemoveThisItem, false);

			if (res != DialogResult.Yes)
				return;
			var removed = _items.Remove(selected);
			Bind();
		}

		void OnDuplicateClicked (object sender, EventArgs e)
		{
			if (Selected == null)
				return;

			// Copies each field into a new item so editing the copy leaves the original untouched;
			// on OK the copy is appended at the end rather than next to the original.
			var controller = new SyntaxHighlightingViewController(new SyntaxHighlightingItem
			{
				Name = this.Selected.Name, 
				Keyword = this.Selected.Keyword,
				BackgroundColor = this.Selected.BackgroundColor,
				ForegroundColor = this.Selected.ForegroundColor,
				IsUnderlined = this.Selected.IsUnderlined,
				IsCaseSensitive = this.Selected.IsCaseSensitive,
				IsCompleteWord = this.Selected.IsCompleteWord
			});

			try
			{
				var res = DialogHelper.RunSheetForController(controller);

				if (res != DialogResult.OK)
					return;

				if (controller.Item != null)
					_items.Add(controller.Item);

				Bind();
			}
			finally {
				controller?.Dispose();
			}
		}

		void OnEditClicked (object sender, EventArgs e)
		{
			if (Selected == null)
				return;

			// Passes the selected item itself rather than a copy, and on OK nothing is added; the
			// list is only rebound to refresh the display.
			using (var controller = new SyntaxHighlightingViewController(this.Selected))
			{
				var res = DialogHelper.RunSheetForController(controller);
				if (res != DialogResult.OK)
					return;

				Bind();
			}
		}

		void OnExportClicked (object sender, EventArgs e)
		{
			// Stays empty if the save panel is cancelled, because only the callback assigns it,
			// and then nothing is written.
			string path = string.Empty;

			DialogHelper.ShowSavePanel(new[] {"json"}, "syntaxhighlighting", false, true, delegate(string fileName)
			 {
				 if (fileName != null && fileName.Length > 0)
					 path = fileName;
			 }, false);

			if (string.IsNullOrEmpty(path))
				return;

			// Wraps the array in the list class so import can load the same shape back.
			var givt = new SyntaxHighlightingItemList();
			givt.Items = _items.ToArray();

			var data = SerializationManager.SaveObjectToString(givt);

			// A failed write is logged and reported to the user.
			try
			{
				System.IO.File.WriteAllText(path, data);
			}
			catch (Exception ex)
			{
				LogManager.LogSilentError(ex);
				Client.MessageBox.ShowErrorMessage(ex.Message);
			}
		}

		void OnImportClicked (object sender, EventArgs e)
		{
			string path = string.Empty;

			DialogHelper.ShowOpenPanel(new[] {"json"}, false, delegate(string[] fileNames)
			{
				if (fileNames != null && fileNames.Length > 0)
					path = fileNames[0];
			}, false, true);

			if (path == null || string.IsNullOrEmpty(path))
				return;

			// A file that does not load as a SyntaxHighlightingItemList shows an info message and
			// leaves the list unchanged.
			if (!(SerializationManager.LoadObjectFromFile(path, typeof(Daldevel.RemoteDesktopManager.SyntaxHighLightingTerminalTypePreferenceViewController.SyntaxHighlightingItemList)) is Daldevel.RemoteDesktopManager.SyntaxHighLightingTerminalTypePreferenceViewController.SyntaxHighlightingItemList list))
			{
				Client.MessageBox.ShowInfo(string.Format(MsgResources.UnableToImportTheFileX, path));
				return;
			}
			// Imported items are appended after the existing ones, with no check for duplicates.
			_items.AddRange(list.Items);

			Bind();
		}

		void OnMoveDownClicked (object sender, EventArgs e)
		{
			// The last item cannot move down, because the index must be below the final position.
			if(this.Selected != null)
				if ((nint)acHighlightingItems.SelectionIndex < (acHighlightingItems.ArrangedObjects().Length-1))
				{
					
					// Remove then insert one place later; with [A,B,C] and B at 1, removal gives
					// [A,C] and insertion at 2 gives [A,C,B].
					var idx = (int)acHighlightingItems.SelectionIndex + 1;

					var s = this.Selected;
					_items.Remove(s);
					_items.Insert(idx, s);
					Bind();
					// Bind replaces the controller's content, so the selection is set again to
					// follow the moved item.
					acHighlightingItems.SelectionIndex = (nuint)idx;
				}
		}

		void OnMoveUpClicked (object sender, EventArgs e)
		{
			if (this.Selected != null)
				if ((nint)acHighlightingItems.SelectionIndex <= (acHighlightingItems.ArrangedObjects().Length- 1))
				{
					// With [A,B,C] and C at 2, removal gives [A,B] and insertion at 1 gives
					// [A,C,B]; ManageSelection disables this button at index 0.
					var idx = (int)acHighlightingItems.SelectionIndex - 1;

					var s = this.Selected;
					_items.Remove(s);
					_items.Insert(idx, s);
					Bind();
					acHighlightingItems.SelectionIndex = (nuint)idx;
				}
		}

		void Bind()
		{
			// Clears and re-wraps every item in list order, so the controller's indexes match the
			// _items indexes that the move handlers use.
			acHighlightingItems.Clear();
			foreach (var item in _items)
			{
				acHighlightingItems.AddObject(new SyntaxHighlightingItemModel(item));
			}
		}

		void InitializeButtons()
		{
			// Add needs no field because it is never disabled; the buttons kept as fields are the
			// ones ManageSelection toggles.
			acBar.AddActionButton(OnAddClicked, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAdd);
			btnEdit = acBar.AddActionButton(OnEditClicked, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit);

			btnDuplicate = acBar.AddActionButton(OnDuplicateClicked, Resources.CloneTemplate, UIResources.lblDuplicate);
			btnDelete = acBar.AddActionButton(OnRemoveClicked, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butDelete);
			btnMoveUp = acBar.AddActionButton(OnMoveUpClicked, '▲', UIResources.butMoveUp);
			btnMoveDown = acBar.AddActionButton(OnMoveDownClicked, '▼', UIResources.butMoveDown);

			// Import and export stay enabled regardless of selection, so they are kept only as
			// locals.
			var btnImport = acBar.AddActionButton(OnImportClicked, Resources.ImportTemplate, UIResources.butImport);
			var btnExport = acBar.AddActionButton(OnExportClicked, Resources.ExportTemplate, UIResources.butExport);
		}

		/// <summary>
		/// Serialization wrapper that export writes and import reads back.
		/// </summary>
		public class SyntaxHighlightingItemList
		{
			public SyntaxHighlightingItemList()
			{
			}

			public SyntaxHighlightingItem[] Items { get; set; }
		}
	}
}
