/*
 * Edits the terminal's syntax-highlighting rules as a preferences page. _originalItemList is the
 * working copy: AwakeFromNib fills it from the stored options, and add, edit, duplicate, remove,
 * move, and import all change it. After each change, CurrentSortSynchronize rebuilds the array
 * controller from that list. OnClose assigns the list back to the options. A selection observer
 * enables or disables the item and move buttons from the current selection and its position.
 * Export and import serialize the whole list through a wrapper holding an Items array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SyntaxHighLightingTerminalTypePreferenceViewController")]
	public partial class SyntaxHighLightingTerminalTypePreferenceViewController : BasePreferencesViewController
	{
		#region Nested class
		/// <summary>
		/// Wrapper used by export and import so the items are serialized as one object with an
		/// Items array.
		/// </summary>
		public class SyntaxHighlightingItemList

		{
			public SyntaxHighlightingItemList()
			{

			}

			public SyntaxHighlightingItem[] Items { get; set; }
			
		}

		#endregion
		#region Constructors


		[Export("initWithCoder:")]
		public SyntaxHighLightingTerminalTypePreferenceViewController(NSCoder coder) : base(coder)
		{
		}

		public SyntaxHighLightingTerminalTypePreferenceViewController() : base(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(145994))
		{
		}

		#endregion

		#region Methods

#pragma warning disable 108

		public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNameNetwork);

		public new SyntaxHighLightingTerminalTypePreferenceView View => (SyntaxHighLightingTerminalTypePreferenceView) base.View;

		/// <summary>
		/// Returns the item behind the first selected row, or null when nothing is selected or the
		/// row is not a SyntaxHighlightingItemModel; with several rows selected, only the first
		/// counts.
		/// </summary>
		private SyntaxHighlightingItem CurrentItem
		{
			get
			{
				if (_originalItemList == null || this.acHighlightingItems.SelectedObjects == null || this.acHighlightingItems.SelectedObjects.Length == 0) return null;

				var model = this.acHighlightingItems.SelectedObjects[0] as SyntaxHighlightingItemModel;

				if (model == null) return null;

				return model.GetSyntaxHighlightingItem;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Copies the stored items into the working list, then fills the table from it and
			// starts observing the selection so the buttons follow later selection changes.
			this._originalItemList.AddRange(Model.Option.Terminal.SyntaxHighlightingItemArray);


			this.SetupActionBar();

			this.CurrentSortSynchronize();

			ObservingHandler.StartObserving(acHighlightingItems, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(606), NSKeyValueObservingOptions.New, this.OnSelectionObserveEvent);
		}

		public override void OnClose()
		{
			// Assigns a new array built from the working list, so every change made on this page
			// takes effect when the page closes.
			if (_originalItemList != null)
				Model.Option.Terminal.SyntaxHighlightingItemArray = _originalItemList.ToArray();

			base.OnClose();
		}

		protected override void Initialize()
		{
			this.Title = Properties.UIResources.gbSyntaxHighlighting;

			base.Initialize();
		}

		private void OnSelectionObserveEvent(string keyPath, NSObject ofObject, NSDictionary change)
		{
			// Item actions need a selected row; an empty list or no selection disables remove,
			// duplicate and edit.
			if (this.acHighlightingItems.ArrangedObjects().Length == 0 || this.acHighlightingItems.SelectedObjects.Length == 0)
			{
				this.butRemove.Enabled = false;
				this.butDuplicate.Enabled = false;
				this.butEdit.Enabled = false;
			}
			else
			{
				this.butRemove.Enabled = true;
				this.butDuplicate.Enabled = true;
				this.butEdit.Enabled = true;
			}


			// Moving needs at least two rows and a selection. Row 0 can only go down and the last
			// row only up; with 3 rows, index 2 enables Up only. A one-row list disables both
			// buttons.
			if (this.acHighlightingItems.ArrangedObjects().Length > 1 && this.acHighlightingItems.SelectedObjects.Length >= 1)
			{
				if (this.acHighlightingItems.SelectionIndex == 0)
				{
					this.butUp.Enabled = false;
					this.butDown.Enabled = true;
				}
				else if ((long)this.acHighlightingItems.SelectionIndex == this.acHighlightingItems.ArrangedObjects().Length - 1)
				{
					this.butUp.Enabled = true;
					this.butDown.Enabled = false;
				}
				else
				{
					this.butUp.Enabled = true;
					this.butDown.Enabled = true;
				}
			}
			else
			{
				this.butUp.Enabled = false;
				this.butDown.Enabled = false;
			}

		}

		private void OnAddClick(object sender, EventArgs e)
		{
			var newItem = new SyntaxHighlightingItem();
			// The dialog edits a new blank item. Only an OK result adds c.Item, and the using
			// block disposes the dialog controller on every path.
			using (var c = new SyntaxHighlightingViewController(newItem))
			{
				if (DialogHelper.RunSheetForController(c) != DialogResult.OK) return;

				if (c.Item != null)
					_originalItemList.Add(c.Item);

				this.CurrentSortSynchronize();
			}
		}

		private void OnEditClick(object sender, EventArgs e)
		{
			var item = this.CurrentItem;

			if (item == null) return;

			// The dialog edits the selected item itself. On OK the table is rebuilt to show the
			// new values; on cancel nothing is rebuilt.
			using (var c = new SyntaxHighlightingViewController(item))
			{
				if (DialogHelper.RunSheetForController(c) != DialogResult.OK) return;
				
				this.CurrentSortSynchronize();
			}
			
		}

		private void OnRemoveClick(object sender, EventArgs e)
		{
			var item = this.CurrentItem;

			if (item == null) return;

			// Anything but Yes keeps the item; on Yes, List.Remove drops the first entry equal to
			// it.
			if (UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToRemoveThisItem, false) != DialogResult.Yes) return;

			this._originalItemList.Remove(item);

			this.CurrentSortSynchronize();
		}

		private void OnDuplicateClick(object sender, EventArgs e)
		{
			var item = this.CurrentItem;

			if (item == null) return;

			// Copies each listed property into a new item so the dialog edits the copy, not the
			// original; the copy is added only on OK.
			var newItem = new SyntaxHighlightingItem()
			{
				Name = item.Name,
				Keyword = item.Keyword,
				ForegroundColor = item.ForegroundColor,
				BackgroundColor = item.BackgroundColor,
				IsUnderlined = item.IsUnderlined,
				IsCaseSensitive = item.IsCaseSensitive,
				IsCompleteWord = item.IsCompleteWord,
			};

			using (var c = new SyntaxHighlightingViewController(newItem))
			{
				if (DialogHelper.RunSheetForController(c) != DialogResult.OK) return;

				if (c.Item != null)
					this._originalItemList.Add(c.Item);

				this.CurrentSortSynchronize();
			}		
		}

		private void OnExportClick(object sender, EventArgs e)
		{
			var selectedPath = string.Empty;

			// The callback stores only a non-null, non-empty path; if selectedPath is still empty
			// afterwards, nothing is written.
			DialogHelper.ShowSavePanel(new string[] {A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(145938)}, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(145945), false, true, s =>
			{
				if (s == null) return;

				if (s.Length <= 0) return;

				selectedPath = s;
			});

			if (string.IsNullOrEmpty(selectedPath)) return;

			// Serializes the whole working list, not just the selection. File.WriteAllText then
			// writes it in one call, replacing any existing file at that path.
			var xml = SerializationManager.SaveObjectToString(new SyntaxHighlightingItemList()
			{
				Items = _originalItemList.ToArray()
			});

			try
			{
				System.IO.File.WriteAllText(selectedPath, xml);
			}
			catch(Exception ex)
			{
				// A write failure is logged and reported to the user.
				LogManager.LogSilentError(ex, true);
				UIManager.ShowErrorMessage(ex.Message);
			}

			
		}

		private void OnImportClick(object sender, EventArgs ea)
		{
			var selectedPath = string.Empty;

			// Only the first chosen file is kept as the import source.
			DialogHelper.ShowOpenPanel(new string[] {A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(145938)}, false, s =>
			{
				if (s == null) return;

				if (s.Length == 0) return;

				selectedPath = s[0];
			}, false, true);

			if (string.IsNullOrEmpty(selectedPath)) return;

			// A file that does not load as a SyntaxHighlightingItemList gives null and an error
			// message. Otherwise its items are appended after the existing ones, including any
			// that duplicate current entries.
			var list = SerializationManager.LoadObjectFromFile(selectedPath, typeof(SyntaxHighlightingItemList)) as SyntaxHighlightingItemList;

			if (list == null)
			{
				UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToImportTheFileX));
				return;
			}
			
			_originalItemList.AddRange(list.Items);

			this.CurrentSortSynchronize();


		}

		private void OnDownClick(object sender, EventArgs e)
		{
			var item = this.CurrentItem;
			if (item == null) return;

			// Only rows above the last can move down. With 4 rows, index 1 is removed and
			// reinserted at 2, the table is rebuilt, and index 2 is reselected, because the
			// rebuild clears the controller's contents.
			if (this.acHighlightingItems.SelectionIndex < (ulong)(this.acHighlightingItems.ArrangedObjects().Length - 1))
			{
				var selectedIndex = (int)this.acHighlightingItems.SelectionIndex + 1;

				_originalItemList.Remove(item);
				_originalItemList.Insert(selectedIndex, item);

				this.CurrentSortSynchronize();

				this.acHighlightingItems.SetSelectionIndex((ulong) selectedIndex);
			}

		}

		private void OnUpClick(object sender, EventArgs e)
		{
			var item = this.CurrentItem;
			if (item == null) return;

			// Up is disabled on the first row by the selection observer. This guard also stops
			// index 0, where selectedIndex would become -1.
			if (this.acHighlightingItems.SelectionIndex > 0 && this.acHighlightingItems.SelectionIndex <= (ulong)(this.acHighlightingItems.ArrangedObjects().Length - 1))
			{
				// With the selection at 3, the item is removed and reinserted at 2, swapping it
				// with the row above; the new index is then reselected after the rebuild.
				var selectedIndex = (int) this.acHighlightingItems.SelectionIndex - 1;

				_originalItemList.Remove(item);
				_originalItemList.Insert(selectedIndex, item);

				this.CurrentSortSynchronize();

				this.acHighlightingItems.SetSelectionIndex((ulong)selectedIndex);
			}
		}

		/// <summary>
		/// Clears the controller and re-adds a fresh model for each item in list order, so table
		/// rows match _originalItemList indices, which the move handlers rely on.
		/// </summary>
		private void CurrentSortSynchronize()
		{
			this.acHighlightingItems.Clear();

			foreach (SyntaxHighlightingItem searchItem in _originalItemList)
			{
				this.acHighlightingItems.AddObject(new SyntaxHighlightingItemModel(searchItem));
			}
		}


		#endregion
		#region Initialization
		private void SetupActionBar()
		{
			var table = this.acBar;
			// Add, import and export are kept only as locals and are never toggled here; the
			// buttons stored in fields are the ones the selection observer enables and disables.
			var butAdd = table.AddActionButton(this.OnAddClick, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAdd);
			this.butEdit = table.AddActionButton(OnEditClick, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit);
			this.butDuplicate = table.AddActionButton(OnDuplicateClick, Resources.CloneTemplate, UIResources.lblDuplicate);
			this.butRemove = table.AddActionButton(OnRemoveClick, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butDelete);
			this.butUp = table.AddActionButton(OnUpClick, '▲', UIResources.butMoveUp);
			this.butDown = table.AddActionButton(OnDownClick, '▼', UIResources.butMoveDown);
			var butImport = table.AddActionButton(OnImportClick, Resources.ImportTemplate, UIResources.butImport);
			var butExport = table.AddActionButton(OnExportClick, Resources.ExportTemplate, UIResources.butExport);
		}
		#endregion

		#region properties

		#region Outlets

		#region ActionBar

		/// <summary>
		/// Disposes both outlets and sets them to null so a repeated call skips them.
		/// </summary>
		private void DisposeTableView()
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
		[Outlet]
		private ActionBar acBar { get; set; }

		private NSButton butEdit;

		private NSButton butDuplicate;

		private NSButton butRemove;

		private NSButton butUp;

		private NSButton butDown;

		[Outlet] 
		private NSArrayController acHighlightingItems {get;set;}

		#endregion
		#endregion

		#region Fields

		/// <summary>
		/// The working copy that every action edits; OnClose replaces the stored options array with
		/// its contents.
		/// </summary>
		private readonly List<SyntaxHighlightingItem> _originalItemList = new List<SyntaxHighlightingItem>();

		#endregion

		#endregion
	}
}
