/*
 * Runs a preferences pane where the user edits application keyboard shortcuts and keeps a list of
 * ignored key combinations. A background task groups ShortcutManager.Shortcuts by path into a tree
 * of root nodes. It then hands the tree to the main thread, where a debounced text filter decides
 * which nodes reach the tree controller. Editing the selected shortcut's key or modifiers changes
 * KVO-observed node properties, and those changes turn on the Save and Reset flags. Each change to
 * the ignored list is written to OptionManager and saved, then reloaded into the array controller
 * in the background; a generation counter makes stale loads drop their results. AwakeFromNib wires
 * the data sources, bindings and observers that every later step relies on.
 */
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using AppKit;
using CoreGraphics;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ShortcutUserInterfacePreferencesViewController")]
	public partial class ShortcutUserInterfacePreferencesViewController : BasePreferencesViewController, INSOutlineViewDataSource, INSTableViewDataSource
	{
		/// <summary>
		/// Pasteboard type that marks a drag coming from the shortcut outline. Only its presence is
		/// checked; the payload written is an empty string, and the dragged shortcuts are read from
		/// the tree selection instead.
		/// </summary>
		private const string DRAG_TYPE = "com.daldevel.preferences.shortcut.drag";

		/// <summary>
		/// Modifier labels are read once and concatenated in the order Ctrl, Alt, Shift, Cmd to
		/// build every shortcut and key combination representation below.
		/// </summary>
		private static readonly string ShiftOption = string.Format(UIResources.butShift);
		private static readonly string AltOption = string.Format(UIResources.butAlt);
		private static readonly string CtrlOption = string.Format(UIResources.butCtrl);
		private static readonly string CmdOption = string.Format(UIResources.butCmd);

		private bool mCanAddKeyCombination;
		private bool mCanReset;
		private bool mCanRestoreDefault;
		private bool mCanSave;
		private string mFilter;
		private bool mHasSelection;
		private bool mShowDragOverlay;
		private MappedShortcutModel mKeyCombination;
		/// <summary>
		/// Debounce timer for the filter text. AwakeFromNib sets AutoReset to false, so it fires
		/// once 250 ms after the last change. Its Elapsed event runs off the main thread, which is
		/// why the handler marshals through ThreadManager.
		/// </summary>
		private readonly Timer mFilterTimer = new Timer(250);
		/// <summary>
		/// Top-level tree nodes, meaning paths with no separator. GetNode fills this list inside
		/// LoadRootItems, and FilterContent reads it only after mRootItemsLoaded is set on the main
		/// thread.
		/// </summary>
		private readonly List<ApplicationRootNodeItem> mRootItems = new List<ApplicationRootNodeItem>();
		private bool mRootItemsLoaded;
		/// <summary>
		/// Bumped on each refresh of the ignored list. A background load applies its rows only if
		/// the counter still holds the value it read when it started.
		/// </summary>
		private int mIgnoredKeyCombinationsGeneration;

		[Export("initWithCoder:")]
		public ShortcutUserInterfacePreferencesViewController(NSCoder coder) : base(coder)
		{
		}

		public ShortcutUserInterfacePreferencesViewController() : base("ShortcutUserInterfacePreferencesView")
		{
		}

		public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNameComputer);

		[Export("KeyCombination")]
		public MappedShortcutModel KeyCombination => mKeyCombination ?? (mKeyCombination = new MappedShortcutModel(new MappedShortcut()));

		public ShortcutUserInterfacePreferencesView View => (ShortcutUserInterfacePreferencesView)base.View;

		[Export("altLabel")] private string AltLabel => string.Format(UIResources.butAlt);

		[Export("canAddKeyCombination")]
		private bool CanAddKeyCombination
		{
			get { return mCanAddKeyCombination; }
			set
			{
				// The Will/DidChangeValue pair around the write is what lets Cocoa bindings on
				// "canAddKeyCombination" refresh the UI; the other flag setters follow the same
				// pattern.
				WillChangeValue(nameof(CanAddKeyCombination));
				mCanAddKeyCombination = value;
				DidChangeValue(nameof(CanAddKeyCombination));
			}
		}

		[Export("canReset")]
		private bool CanReset
		{
			get { return mCanReset; }
			set
			{
				WillChangeValue(nameof(CanReset));
				mCanReset = value;
				DidChangeValue(nameof(CanReset));
			}
		}

		[Export("canRestoreDefault")]
		private bool CanRestoreDefault
		{
			get { return mCanRestoreDefault; }
			set
			{
				WillChangeValue(nameof(CanRestoreDefault));
				mCanRestoreDefault = value;
				DidChangeValue(nameof(CanRestoreDefault));
			}
		}

		[Export("canSave")]
		private bool CanSave
		{
			get { return mCanSave; }
			set
			{
				WillChangeValue(nameof(CanSave));
				mCanSave = value;
				DidChangeValue(nameof(CanSave));
			}
		}

		[Export("cmdLabel")]
		private string CmdLabel => string.Format(UIResources.butCmd);

		[Export("ctrlLabel")]
		private string CtrlLabel => string.Format(UIResources.butCtrl);

		[Export("filter")]
		private string Filter
		{
			get { return mFilter; }
			set
			{
				WillChangeValue("filter");
				mFilter = value;
				DidChangeValue("filter");

				// Stopping and restarting pushes the filter pass back to 250 ms after the latest
				// keystroke. Typing "cop" quickly therefore filters once, not three times.
				mFilterTimer.Stop();
				mFilterTimer.Start();
			}
		}

		[Export("hasSelection")]
		private bool HasSelection
		{
			get { return mHasSelection; }
			set
			{
				WillChangeValue(nameof(HasSelection));
				mHasSelection = value;
				DidChangeValue(nameof(HasSelection));
			}
		}

		[Export("shiftLabel")] private string ShiftLabel => string.Format(UIResources.butShift);

		[Export("showDragOverlay")]
		private bool ShowDragOverlay
		{
			get { return mShowDragOverlay; }
			set
			{
				WillChangeValue(nameof(ShowDragOverlay));
				mShowDragOverlay = value;
				DidChangeValue(nameof(ShowDragOverlay));
			}
		}

		[Export("useDefaultIgnoredKeyCombinations")]
		private bool UseDefaultIgnoredKeyCombinations
		{
			// Reads and writes the shared options object directly. Nothing is persisted here; each
			// caller runs OptionManager.SaveOptions after changing it.
			get { return OptionManager.Options.UseDefaultIgnoredKeyCombinations; }
			set
			{
				WillChangeValue(nameof(UseDefaultIgnoredKeyCombinations));
				OptionManager.Options.UseDefaultIgnoredKeyCombinations = value;
				DidChangeValue(nameof(UseDefaultIgnoredKeyCombinations));
			}
		}

		[Export("tableView:acceptDrop:row:dropOperation:")]
		public bool AcceptDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
		{
			// Refuses drops that did not start in the shortcut outline.
			if (info.DraggingPasteboard.GetStringForType(DRAG_TYPE) == null) return false;

			// The dropped shortcuts are the tree's current selection, not the dragged items.
			// Shortcuts already in the resolved ignored list, matched by ShortcutName, are skipped
			// so no name is added twice.
			var keyCombinations = shortcutTreeController.SelectedObjects.Where(som => som is ApplicationShortcutNodeItem).Cast<ApplicationShortcutNodeItem>().Where(sn => !OptionManager.Options.ResolvedIgnoredKeyCombinations.Any(ikc => ikc.ShortcutName == sn.ShortcutName));

			// If every selected shortcut is already ignored, the drop is refused and nothing is
			// saved.
			if (!keyCombinations.Any()) return false;

			// This projection is lazy. It is evaluated only by ToArray below, and each new entry
			// resolves its shortcut at that point.
			var newKeys = keyCombinations.Select(kc =>
			{
				var key = new IgnoredKeyCombination(kc.ShortcutName);

				key.ResolveShortcut();

				return key;
			});

			// The resolved list plus the new entries becomes the explicit list.
			// UseDefaultIgnoredKeyCombinations is then turned off so this list, rather than the
			// defaults, is what gets saved.
			OptionManager.Options.IgnoredKeyCombinations = OptionManager.Options.ResolvedIgnoredKeyCombinations.Concat(newKeys).ToArray();
			UseDefaultIgnoredKeyCombinations = false;
			OptionManager.SaveOptions(false);

			// Reloads the table from the options that were just saved.
			ProcessIgnoredKeyCombinations();

			return true;
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// FILTER

			mFilterTimer.AutoReset = false;
			// The handler only marshals to the main thread; the actual filtering happens in
			// FilterContent.
			mFilterTimer.Elapsed += FilterTimer_Elapsed;

			// SHORTCUTS

			shortcutOutlineView.DataSource = this;
			keyCodeView.Mode = KeyCodeView.DataMode.KeyEquivalent;

			// Only the key equivalent is bound to the selected shortcut. Modifier changes arrive
			// separately through FlagsDidChange and are mirrored onto the node by
			// KeyCodeView_FlagsDidChange.
			keyCodeView.Bind("keyEquivalent", selectedShortcutObjectController, "selection.keyEquivalent", null);
			keyCodeView.FlagsDidChange += KeyCodeView_FlagsDidChange;
			// The Initial option invokes SelectedShortcutChanged once right away, so HasSelection
			// and the object controller start out consistent with the empty tree.
			ObservingHandler.StartObserving(shortcutTreeController, "selectedObjects", NSKeyValueObservingOptions.Initial, SelectedShortcutChanged);

			// Restore Default is offered only when the options already hold application shortcuts.
			CanRestoreDefault = OptionManager.Options.ApplicationShortcuts.Any();

			// KEY COMBINATIONS

			ignoredKeyCombinationTableView.DataSource = this;
			// Registering the drag type lets ValidateDrop and AcceptDrop receive outline drags.
			// SetDeleteAction sends the delete key to RemoveIgnoredKeyCombination.
			ignoredKeyCombinationTableView.RegisterForDraggedTypes(new[] { DRAG_TYPE });
			ignoredKeyCombinationTableView.DraggingDestinationFeedbackStyle = NSTableViewDraggingDestinationFeedbackStyle.None;
			ignoredKeyCombinationTableView.SetDeleteAction(RemoveIgnoredKeyCombination, null);

			keyCombinationKeyCodeView.Bind("keyCode", this, "KeyCombination.LocalKeyCode", null);
			keyCombinationKeyCodeView.FlagsDidChange += KeyCombinationKeyCodeView_FlagsDidChange;
			// With NSKeyValueObservingOptions.New, KeyCombinationChanged runs on each key code
			// change and re-evaluates the Add button.
			ObservingHandler.StartObserving(this, "KeyCombination.LocalKeyCode", NSKeyValueObservingOptions.New, KeyCombinationChanged);

			// The tree is built off the main thread, and the outline stays empty until
			// LoadRootItems posts its results back.
			Task.Run(LoadRootItems);

			ProcessIgnoredKeyCombinations();
		}

		[Export("outlineView:draggingSession:endedAtPoint:operation:")]
		public void DraggingSessionEnded(NSOutlineView outlineView, NSDraggingSession session, CGPoint screenPoint, NSDragOperation operation)
		{
			// Hides the drop hint overlay whether or not the drag ended in a drop.
			ShowDragOverlay = false;
		}

		[Export("outlineView:draggingSession:willBeginAtPoint:forItems:")]
		public void DraggingSessionWillBegin(NSOutlineView outlineView, NSDraggingSession session, CGPoint screenPoint, NSArray draggedItems)
		{
			ShowDragOverlay = true;
		}

		/// <summary>
		/// Writes an empty-string marker under DRAG_TYPE when the selection holds at least one
		/// shortcut. A selection that is all folders cannot be dragged, because the method then
		/// returns false.
		/// </summary>
		[Export("outlineView:writeItems:toPasteboard:")]
		public bool OutlineViewwriteItemstoPasteboard(NSOutlineView outlineView, NSArray items, NSPasteboard pboard)
		{
			if (shortcutTreeController.SelectedObjects.Any(som => som is ApplicationShortcutNodeItem))
			{
				bool success = pboard.SetStringForType(string.Empty, DRAG_TYPE);

				return true;
			}

			return false;
		}

		[Export("tableView:validateDrop:proposedRow:proposedDropOperation:")]
		public NSDragOperation ValidateDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
		{
			// Only drags carrying the marker get a Move cursor; all other drags are refused.
			return info.DraggingPasteboard.GetStringForType(DRAG_TYPE) != null ? NSDragOperation.Move : NSDragOperation.None;
		}

		/// <summary>
		/// Strips one leading underscore and one trailing ellipsis from a menu title. For example,
		/// "_Open..." gives "Open", and "..." gives an empty string.
		/// </summary>
		protected static string ProcessShortcutName(string name)
		{
			if (name.StartsWith("_")) name = name.Substring(1, name.Length - 1);
			if (name.EndsWith("...")) name = name.Substring(0, name.Length - 3);

			return name;
		}

		protected override void Initialize()
		{
			// Title is set before base.Initialize runs.
			Title = UIResources.gbShortcuts;

			base.Initialize();
		}

		private void FilterContent()
		{
			// Filter changes that arrive before the background load finishes are ignored;
			// LoadRootItems calls this method again once loading is done.
			if (!mRootItemsLoaded) return;

			// The tree content is rebuilt from scratch. Setting Filter on each root pushes the
			// text down through nested roots, and a root is added only if something under it still
			// matches.
			shortcutTreeController.Content = new NSMutableArray();
			foreach (var node in mRootItems)
			{
				node.Filter = Filter;

				if (node.Children.Any()) shortcutTreeController.AddObject(node);
			}

			// Expands every node so filtered matches are visible without opening folders by hand.
			shortcutOutlineView.ExpandAll();
		}

		private void FilterTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			ThreadManager.Invoke(FilterContent, false, false);
		}

		private void KeyCodeView_FlagsDidChange(NSEventModifierMask modifierMask)
		{
			// When no single shortcut is selected, the Content is NSNil rather than a node, so
			// modifier changes are dropped.
			if (!(selectedShortcutObjectController.Content is ApplicationShortcutNodeItem sm)) return;

			// Each flag is tested by ANDing with its mask. For example, a mask holding Shift and
			// Command sets ShiftDown and CommandDown to true and the other two to false.
			sm.ShiftDown = ((long)modifierMask & (long)NSEventModifierMask.ShiftKeyMask) != 0;
			sm.CommandDown = ((long)modifierMask & (long)NSEventModifierMask.CommandKeyMask) != 0;
			sm.ControlDown = ((long)modifierMask & (long)NSEventModifierMask.ControlKeyMask) != 0;
			sm.AlternateDown = ((long)modifierMask & (long)NSEventModifierMask.AlternateKeyMask) != 0;
		}

		/// <summary>
		/// Returns the node for a full path, building missing ancestors recursively and caching
		/// each one by its full path. For "Edit" + separator + "Find", the parent "Edit" is created
		/// first and added to mRootItems as a top-level node. Then "Find" is created and added
		/// under it.
		/// </summary>
		private ApplicationRootNodeItem GetNode(string name, Dictionary<string, ApplicationRootNodeItem> dictionary)
		{
			ApplicationRootNodeItem node;

			if (dictionary.TryGetValue(name, out node))
				return node;

			var lastSeparatorIndex = name.LastIndexOf(ShortcutManager.SHORTCUT_PATH_SEPARATOR);

			if (lastSeparatorIndex < 0)
			{
				node = new ApplicationRootNodeItem(name);

				mRootItems.Add(node);
			}
			else
			{
				var path = name.Substring(0, lastSeparatorIndex);

				// The text after the last separator becomes this node's name. The constructor
				// passes it through ProcessShortcutName.
				node = new ApplicationRootNodeItem(name.Substring(lastSeparatorIndex + 1, (name.Length - path.Length) - 1));

				var parent = GetNode(path, dictionary);

				parent.AddNode(node);
			}

			dictionary.Add(name, node);

			return node;
		}

		private void KeyCombinationKeyCodeView_FlagsDidChange(NSEventModifierMask modifierMask)
		{
			// Same bit tests as for the selected shortcut, but written into the model for a new
			// ignored combination.
			KeyCombination.LocalShiftDown = ((long)modifierMask & (long)NSEventModifierMask.ShiftKeyMask) != 0;
			KeyCombination.LocalCommandDown = ((long)modifierMask & (long)NSEventModifierMask.CommandKeyMask) != 0;
			KeyCombination.LocalControlDown = ((long)modifierMask & (long)NSEventModifierMask.ControlKeyMask) != 0;
			KeyCombination.LocalAlternateDown = ((long)modifierMask & (long)NSEventModifierMask.AlternateKeyMask) != 0;
		}

		private void KeyCombinationChanged()
		{
			// A key code of -1 means no key has been entered yet, so Add stays disabled until a
			// real key is pressed.
			CanAddKeyCombination = KeyCombination.LocalKeyCode >= 0;
		}

		private void ProcessIgnoredKeyCombinations()
		{
			// The table is cleared at once. The counter bump then makes any load still running
			// discard its result, so only a load started after this point fills the table.
			ignoredKeyCombinationArrayController.Clear();
			System.Threading.Interlocked.Increment(ref mIgnoredKeyCombinationsGeneration);

			var _ = Task.Run(LoadIgnoredKeyCombinations);
		}

		private void ObserveShortcutChanged()
		{
			// Any key or modifier edit on any shortcut node enables both Save and Reset.
			CanSave = true;
			CanReset = true;
		}

		private void SelectedShortcutChanged()
		{
			var selectedObjects = shortcutTreeController.SelectedObjects;

			if (selectedObjects != null)
			{
				// Only a single selected shortcut is editable; selecting a folder or several items
				// clears the editor.
				if (selectedObjects.Length == 1 && selectedObjects[0] is ApplicationShortcutNodeItem sm)
				{
					HasSelection = true;
					selectedShortcutObjectController.Content = sm;
					return;
				}
			}

			HasSelection = false;
			selectedShortcutObjectController.Content = ObjectHelper.NSNil;
		}

		// ACTIONS
		[Action("AddIgnoredKeyCombination:")]
		private void AddIgnoredKeyCombination(NSObject sender)
		{
			// A combination counts as a duplicate when both its key code and its modifier mask
			// match an existing entry.
			if (OptionManager.Options.ResolvedIgnoredKeyCombinations.Any(ikc => ikc.KeyCode == KeyCombination.LocalKeyCode && ikc.ModifierMask == KeyCombination.MappedShortcut.LocalMasks))
			{
				NativeMessageBox.ShowError(MsgResources.ThisKeyCombinationIsAlreadyInTheList);
				return;
			}

			// Appends the typed combination, switches off the defaults so the explicit list is
			// used, and persists it.
			OptionManager.Options.IgnoredKeyCombinations = OptionManager.Options.ResolvedIgnoredKeyCombinations
				.Concat(new[]
				{
					new IgnoredKeyCombination(KeyCombination.LocalKeyCode, KeyCombination.MappedShortcut.LocalMasks)
				}).ToArray();
			UseDefaultIgnoredKeyCombinations = false;
			OptionManager.SaveOptions(false);

			// Clearing the entry model also disables the Add button, because LocalKeyCode is
			// observed by KeyCombinationChanged.
			KeyCombination.LocalKeyCode = -1;
			KeyCombination.LocalShiftDown = false;
			KeyCombination.LocalControlDown = false;
			KeyCombination.LocalAlternateDown = false;
			KeyCombination.LocalCommandDown = false;

			ProcessIgnoredKeyCombinations();
		}

		// ACTIONS
		[Action("RemoveIgnoredKeyCombination:")]
		private void RemoveIgnoredKeyCombination(NSObject sender)
		{
			// Removes the selected rows' combinations from the resolved list. The match uses
			// Contains, so it depends on IgnoredKeyCombination's equality.
			var keyCombinations = ignoredKeyCombinationArrayController.SelectedObjects.Cast<ApplicationKeyCombinationNodeItem>().Select(kcn => kcn.IgnoredKeyCombination).ToArray();
			OptionManager.Options.IgnoredKeyCombinations = OptionManager.Options.ResolvedIgnoredKeyCombinations.Where(ikc => !keyCombinations.Contains(ikc)).ToArray();
			UseDefaultIgnoredKeyCombinations = false;
			OptionManager.SaveOptions(false);

			ProcessIgnoredKeyCombinations();
		}

		// ACTIONS
		[Action("ResetShortcuts:")]
		private void ResetShortcuts(NSObject sender)
		{
			// After ShortcutManager.ResetShortcuts, the outline is reloaded and the selection
			// cleared, so the editor drops its bound node. Save and Reset are switched off.
			ShortcutManager.ResetShortcuts();
			shortcutOutlineView.ReloadData();
			shortcutTreeController.SelectionIndexPaths = new NSIndexPath[] { };

			CanSave = false;
			CanRestoreDefault = OptionManager.Options.ApplicationShortcuts.Any();
			CanReset = false;
		}

		// ACTIONS
		[Action("RestoreDefaultIgnoredKeyCombinations:")]
		private void RestoreDefaultIgnoredKeyCombinations(NSObject sender)
		{
			// Clearing the explicit list and setting the flag makes the options fall back to the
			// default combinations.
			OptionManager.Options.IgnoredKeyCombinations = null;
			UseDefaultIgnoredKeyCombinations = true;
			OptionManager.SaveOptions(false);

			// Each default entry resolves its shortcut so that rows based on shortcuts can show
			// their current key equivalents.
			OptionManager.Options.ResolvedIgnoredKeyCombinations.ForEach(c => c.ResolveShortcut());

			ProcessIgnoredKeyCombinations();
		}

		// ACTIONS
		[Action("RestoreDefaultShortcuts:")]
		private void RestoreDefaultShortcuts(NSObject sender)
		{
			ShortcutManager.RestoreDefaultShortcuts();
			shortcutOutlineView.ReloadData();
			shortcutTreeController.SelectionIndexPaths = new NSIndexPath[] { };

			// Save stays available because the restored defaults are only applied in memory until
			// SaveShortcuts runs.
			CanSave = true;
			CanRestoreDefault = false;
			CanReset = true;
		}

		// ACTIONS
		[Action("SaveShortcuts:")]
		private void SaveShortcuts(NSObject sender)
		{
			ShortcutManager.SaveShortcuts();
			// Saved shortcuts are applied immediately.
			ShortcutManager.ApplyPreferences();
			shortcutOutlineView.ReloadData();
			shortcutTreeController.SelectionIndexPaths = new NSIndexPath[] { };

			CanSave = false;
			CanRestoreDefault = OptionManager.Options.ApplicationShortcuts.Any();
			CanReset = false;

			// Rows for ignored shortcuts display the shortcut's key equivalent, which may have
			// just changed.
			ignoredKeyCombinationTableView.ReloadData();
		}

		private void LoadRootItems()
		{
			var dictionary = new Dictionary<string, ApplicationRootNodeItem>();
			// Shortcuts sharing a Path go under the same parent node, which GetNode creates on
			// first use.
			foreach (var grouping in ShortcutManager.Shortcuts.GroupBy(s => s.Path))
			{
				var parent = GetNode(grouping.Key, dictionary);

				foreach (var shortcut in grouping)
				{
					var shortcutNodeItem = new ApplicationShortcutNodeItem(shortcut);

					parent.AddNode(shortcutNodeItem);

					// Every leaf node is observed on its five editable keys, so any edit routes to
					// ObserveShortcutChanged.
					ObservingHandler.StartObserving(shortcutNodeItem, "keyEquivalent", NSKeyValueObservingOptions.New, ObserveShortcutChanged);
					ObservingHandler.StartObserving(shortcutNodeItem, "alternateDown", NSKeyValueObservingOptions.New, ObserveShortcutChanged);
					ObservingHandler.StartObserving(shortcutNodeItem, "commandDown", NSKeyValueObservingOptions.New, ObserveShortcutChanged);
					ObservingHandler.StartObserving(shortcutNodeItem, "controlDown", NSKeyValueObservingOptions.New, ObserveShortcutChanged);
					ObservingHandler.StartObserving(shortcutNodeItem, "shiftDown", NSKeyValueObservingOptions.New, ObserveShortcutChanged);
				}
			}

			// Setting the loaded flag and filtering both happen on the main thread, where the tree
			// controller may be touched.
			ThreadManager.Invoke(delegate
			{
				mRootItemsLoaded = true;
				FilterContent();
			}, false, false);
		}

		private void LoadIgnoredKeyCombinations()
		{
			// Records the counter before reading the options, so the check below can tell whether
			// a newer refresh started meanwhile.
			var generation = System.Threading.Volatile.Read(ref mIgnoredKeyCombinationsGeneration);
			var keyCombinationItems = new List<ApplicationKeyCombinationNodeItem>();

			foreach (var keyCombination in OptionManager.Options.ResolvedIgnoredKeyCombinations)
			{
				keyCombinationItems.Add(new ApplicationKeyCombinationNodeItem(keyCombination));
			}

			ThreadManager.Invoke(delegate
			{
				// A newer ProcessIgnoredKeyCombinations call has started, so these rows are
				// outdated and are dropped.
				if (generation != mIgnoredKeyCombinationsGeneration) return;

				ignoredKeyCombinationArrayController.Clear();
				ignoredKeyCombinationArrayController.AddObjects(NSArray.FromObjects(keyCombinationItems.ToArray()));
				// Starts the reloaded table with no selection.
				ignoredKeyCombinationArrayController.SelectionIndexes = new NSIndexSet();
			}, false, false);
		}

		/// <summary>
		/// Base tree node. The children of a node are its unfiltered items when filter is empty.
		/// Otherwise a child root is kept if it has visible children of its own, and a leaf is kept
		/// if its name contains the filter, ignoring case. For example, filter "cop" keeps "Copy".
		/// </summary>
		private abstract class ApplicationNodeItem : NSObject
		{
			protected string filter;

			protected readonly List<ApplicationNodeItem> items = new List<ApplicationNodeItem>();

			protected ApplicationNodeItem()
			{
			}

			[Export("name")]
			public abstract string Name { get; }

			[Export("shortcutRepresentation")]
			public abstract string ShortcutRepresentation { get; }

			[Export("children")]
			public ApplicationNodeItem[] Children
			{
				get
				{
					if (string.IsNullOrEmpty(filter))
					{
						return items.ToArray();
					}

					return items.Where(c =>
					{
						var node = c as ApplicationRootNodeItem;
						if (node != null) return node.Children.Any();

						return c.Name.ToUpper().Contains(filter.ToUpper());
					}).ToArray();
				}
			}

			[Export("count")]
			public int Count => items.Count;

			[Export("leaf")]
			public bool Leaf => Count == 0;
		}

		private class ApplicationRootNodeItem : ApplicationNodeItem
		{
			private readonly string name;

			public ApplicationRootNodeItem(string path)
			{
				name = ProcessShortcutName(path);
			}

			[Export("filter")]
			public string Filter
			{
				get { return filter; }
				set
				{
					// Setting Filter changes "filter", and KVO then reports that "children" has
					// changed. The value is also pushed to nested roots so their own Children are
					// filtered the same way.
					WillChangeValue("filter");
					filter = value;
					DidChangeValue("filter");

					foreach (var child in items.OfType<ApplicationRootNodeItem>())
					{
						child.Filter = filter;
					}
				}
			}

			public override string Name => name;

			public override string ShortcutRepresentation => string.Empty;

			[Export("keyPathsForValuesAffectingChildren")]
			public static NSSet GetKeyPathsForValuesAffectingChildren()
			{
				return new NSSet("filter");
			}

			// NODE ITEM ADDITIONS
			public void AddNode(ApplicationNodeItem item)
			{
				items.Add(item);
			}
		}

		/// <summary>
		/// Leaf node that wraps one ShortcutManager.Shortcut. Each modifier appears as a bool
		/// property backed by a single bit of ModifierMask, and the node is the KVO target for the
		/// editor bindings.
		/// </summary>
		private class ApplicationShortcutNodeItem : ApplicationNodeItem
		{
			private readonly ShortcutManager.Shortcut shortcut;
			private NSArray mAvailableModes;

			public ApplicationShortcutNodeItem(ShortcutManager.Shortcut shortcut)
			{
				this.shortcut = shortcut;
			}

			[Export("alternateDown")]
			public bool AlternateDown
			{
				get
				{
					if (shortcut == null) return false;

					// Returns true only when the Alternate bit is set in the shortcut's current
					// mask.
					return ((long)shortcut.ModifierMask & (long)NSEventModifierMask.AlternateKeyMask) != 0;
				}
				set
				{
					if (shortcut != null)
					{
						WillChangeValue("alternateDown");
						if (value)
						{
							// OR sets the bit and AND with the complement clears it, leaving the
							// other modifier bits untouched.
							shortcut.ModifierMask |= NSEventModifierMask.AlternateKeyMask;
						}
						else
						{
							shortcut.ModifierMask &= ~NSEventModifierMask.AlternateKeyMask;
						}
						DidChangeValue("alternateDown");
					}
				}
			}

			[Export("commandDown")]
			public bool CommandDown
			{
				get
				{
					if (shortcut == null) return false;

					return ((long)shortcut.ModifierMask & (long)NSEventModifierMask.CommandKeyMask) != 0;
				}
				set
				{
					if (shortcut != null)
					{
						WillChangeValue("commandDown");
						if (value)
						{
							shortcut.ModifierMask |= NSEventModifierMask.CommandKeyMask;
						}
						else
						{
							shortcut.ModifierMask &= ~NSEventModifierMask.CommandKeyMask;
						}
						DidChangeValue("commandDown");
					}
				}
			}

			[Export("controlDown")]
			public bool ControlDown
			{
				get
				{
					if (shortcut == null) return false;

					return ((long)shortcut.ModifierMask & (long)NSEventModifierMask.ControlKeyMask) != 0;
				}
				set
				{
					if (shortcut != null)
					{
						WillChangeValue("controlDown");
						if (value)
						{
							shortcut.ModifierMask |= NSEventModifierMask.ControlKeyMask;
						}
						else
						{
							shortcut.ModifierMask &= ~NSEventModifierMask.ControlKeyMask;
						}
						DidChangeValue("controlDown");
					}
				}
			}

			public override string Name
			{
				get
				{
					var name = ProcessShortcutName(shortcut.Title);

					// When several shortcuts share a title, the shortcut's Name is appended after
					// a separator so rows can be told apart.
					if (shortcut.SharingTitle) return name + ShortcutManager.SHORTCUT_PATH_SEPARATOR + shortcut.Name;

					return name;
				}
			}

			[Export("shiftDown")]
			public bool ShiftDown
			{
				get
				{
					if (shortcut == null) return false;

					return ((long)shortcut.ModifierMask & (long)NSEventModifierMask.ShiftKeyMask) != 0;
				}
				set
				{
					if (shortcut != null)
					{
						WillChangeValue("shiftDown");
						if (value)
						{
							shortcut.ModifierMask |= NSEventModifierMask.ShiftKeyMask;
						}
						else
						{
							shortcut.ModifierMask &= ~NSEventModifierMask.ShiftKeyMask;
						}
						DidChangeValue("shiftDown");
					}
				}
			}

			public string ShortcutName => shortcut?.Name;

			public override string ShortcutRepresentation
			{
				get
				{
					// In Default mode the text shows "Default", a separator, then the default
					// modifiers and key, or "None" when there is no default key. System mode shows
					// "None". Every other mode uses the live modifier and key values.
					switch (shortcut.Mode)
					{
						case ApplicationShortcutMode.Default:

							if (string.IsNullOrEmpty(shortcut.DefaultKeyEquivalent)) return $"{UIResources.lblDefault}{ShortcutManager.SHORTCUT_PATH_SEPARATOR}{UIResources.lblNone}";

							var ctrl = ((long)shortcut.DefaultModifierMask & (long)NSEventModifierMask.ControlKeyMask) != 0;
							var alt = ((long)shortcut.DefaultModifierMask & (long)NSEventModifierMask.AlternateKeyMask) != 0;
							var shift = ((long)shortcut.DefaultModifierMask & (long)NSEventModifierMask.ShiftKeyMask) != 0;
							var cmd = ((long)shortcut.DefaultModifierMask & (long)NSEventModifierMask.CommandKeyMask) != 0;

							return string.Format("{0}{1}{2}{3}{4}{5}{6}", UIResources.lblDefault, ShortcutManager.SHORTCUT_PATH_SEPARATOR, ctrl ? CtrlOption : string.Empty, alt ? AltOption : string.Empty, shift ? ShiftOption : string.Empty, cmd ? CmdOption : string.Empty, KeyEquivalentHelper.GetMacKeyEquivalentRepresentation(shortcut.DefaultKeyEquivalent));
						case ApplicationShortcutMode.System:
							return UIResources.lblNone;
						default:
							if (string.IsNullOrEmpty(KeyEquivalent)) return string.Empty;
							return string.Format("{0}{1}{2}{3}{4}", ControlDown ? CtrlOption : string.Empty, AlternateDown ? AltOption : string.Empty, ShiftDown ? ShiftOption : string.Empty, CommandDown ? CmdOption : string.Empty, KeyEquivalentHelper.GetMacKeyEquivalentRepresentation(KeyEquivalent));
					}
				}
			}

			[Export("availableModes")]
			private NSArray ApplicationShortcutModes
			{
				get
				{
					// The enum value list is built once per node and reused for Mode lookups.
					if (mAvailableModes == null) mAvailableModes = UIHelper.GetEnumValues<ApplicationShortcutMode>(null);
					return mAvailableModes;
				}
			}

			[Export("isCustom")]
			private bool IsCustom
			{
				get
				{
					return shortcut.Mode == ApplicationShortcutMode.Custom;
				}
			}

			[Export("keyEquivalent")]
			private string KeyEquivalent
			{
				get
				{
					if (shortcut == null) return string.Empty;

					return shortcut.KeyEquivalent;
				}
				set
				{
					if (shortcut != null)
					{
						WillChangeValue("keyEquivalent");
						shortcut.KeyEquivalent = value;
						DidChangeValue("keyEquivalent");
					}
				}
			}

			[Export("mode")]
			private EnumValueModel Mode
			{
				get
				{
					// Maps the shortcut's enum value back to the matching EnumValueModel for the
					// popup binding.
					return ApplicationShortcutModes.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)shortcut.Mode);
				}
				set
				{
					WillChangeValue("mode");
					// A null or undefined value falls back to Default mode.
					if (value == null || !Enum.IsDefined(typeof(ApplicationShortcutMode), value.Value))
					{
						shortcut.Mode = ApplicationShortcutMode.Default;
					}
					else
					{
						shortcut.Mode = (ApplicationShortcutMode)value.Value;
					}
					DidChangeValue("mode");
					// Default mode copies the default key and modifiers, and System mode clears
					// them. Other modes keep the current values. Each of these setters fires KVO,
					// so the change enables Save.
					switch (shortcut.Mode)
					{
						case ApplicationShortcutMode.Default:
							KeyEquivalent = shortcut.DefaultKeyEquivalent;
							ShiftDown = ((long)shortcut.DefaultModifierMask & (long)NSEventModifierMask.ShiftKeyMask) != 0;
							CommandDown = ((long)shortcut.DefaultModifierMask & (long)NSEventModifierMask.CommandKeyMask) != 0;
							ControlDown = ((long)shortcut.DefaultModifierMask & (long)NSEventModifierMask.ControlKeyMask) != 0;
							AlternateDown = ((long)shortcut.DefaultModifierMask & (long)NSEventModifierMask.AlternateKeyMask) != 0;
							break;
						case ApplicationShortcutMode.System:
							KeyEquivalent = string.Empty;
							ShiftDown = false;
							CommandDown = false;
							ControlDown = false;
							AlternateDown = false;
							break;
					}
				}
			}

			[Export("keyPathsForValuesAffectingIsCustom")]
			public static NSSet GetKeyPathsForValuesAffectingIsCustom()
			{
				return new NSSet("mode");
			}

			[Export("keyPathsForValuesAffectingShortcutRepresentation")]
			public static NSSet GetKeyPathsForValuesAffectingShortcutRepresentation()
			{
				return new NSSet("alternateDown", "commandDown", "controlDown", "mode", "keyEquivalent", "shiftDown");
			}
		}

		/// <summary>
		/// Row model for one ignored combination. Its Source text is computed once, at
		/// construction. A Custom entry shows the Custom label. Otherwise the text is the shortcuts
		/// heading, the shortcut's path with escaped separators, and the cleaned title. For
		/// example, path "Edit" and title "_Copy..." give the heading, then "Edit", then "Copy".
		/// </summary>
		private class ApplicationKeyCombinationNodeItem : NSObject
		{
			private readonly string mSource;

			public ApplicationKeyCombinationNodeItem(IgnoredKeyCombination ignoredKeyCombination)
			{
				this.IgnoredKeyCombination = ignoredKeyCombination;

				if (IgnoredKeyCombination.Mode == IgnoredKeyCombinationMode.Custom)
				{
					this.mSource = UIResources.lblCustom;
					return;
				}

				// The shortcut is looked up by name. If none is found, the path and title are
				// empty, so Source ends after the heading and its separator.
				var shortcut = ShortcutManager.Shortcuts.FirstOrDefault(sh => sh.Name == IgnoredKeyCombination.ShortcutName);

				var title = shortcut?.Title ?? string.Empty;
				var path = shortcut?.Path ?? string.Empty;

				if (!string.IsNullOrEmpty(path))
					path = $"{path.Replace(ShortcutManager.SHORTCUT_PATH_SEPARATOR, ShortcutManager.SHORTCUT_PATH_SEPARATOR_ESCAPED)}{ShortcutManager.SHORTCUT_PATH_SEPARATOR_ESCAPED}";

				this.mSource = $"{UIResources.gbShortcuts}{ShortcutManager.SHORTCUT_PATH_SEPARATOR_ESCAPED}{path}{ProcessShortcutName(title)}";
			}

			public IgnoredKeyCombination IgnoredKeyCombination { get; }

			[Export("keyCombinationRepresentation")]
			public string KeyCombinationRepresentation
			{
				get
				{
					bool control, alternate, shift, command;
					string value;

					// Custom entries show their stored key code and mask. Entries based on
					// shortcuts show the shortcut's key equivalent and mask, or nothing when that
					// shortcut has no key.
					if (IgnoredKeyCombination.Mode == IgnoredKeyCombinationMode.Custom)
					{
						control = (IgnoredKeyCombination.ModifierMask & (uint)NSEventModifierMask.ControlKeyMask) != 0;
						alternate = (IgnoredKeyCombination.ModifierMask & (uint)NSEventModifierMask.AlternateKeyMask) != 0;
						shift = (IgnoredKeyCombination.ModifierMask & (uint)NSEventModifierMask.ShiftKeyMask) != 0;
						command = (IgnoredKeyCombination.ModifierMask & (uint)NSEventModifierMask.CommandKeyMask) != 0;

						value = KeyCodeHelper.GetMacKeyCodeRepresentation(IgnoredKeyCombination.KeyCode);
					}
					else
					{
						if (string.IsNullOrEmpty(IgnoredKeyCombination.ShortcutKeyEquivalent)) return string.Empty;

						control = (IgnoredKeyCombination.ShortcutModifierMask & (uint)NSEventModifierMask.ControlKeyMask) != 0;
						alternate = (IgnoredKeyCombination.ShortcutModifierMask & (uint)NSEventModifierMask.AlternateKeyMask) != 0;
						shift = (IgnoredKeyCombination.ShortcutModifierMask & (uint)NSEventModifierMask.ShiftKeyMask) != 0;
						command = (IgnoredKeyCombination.ShortcutModifierMask & (uint)NSEventModifierMask.CommandKeyMask) != 0;

						value = KeyEquivalentHelper.GetMacKeyEquivalentRepresentation(IgnoredKeyCombination.ShortcutKeyEquivalent);
					}

					return $"{(control ? CtrlOption : string.Empty)}{(alternate ? AltOption : string.Empty)}{(shift ? ShiftOption : string.Empty)}{(command ? CmdOption : string.Empty)}{value}";
				}
			}

			[Export("source")]
			public string Source => mSource;
		}
	}
}
