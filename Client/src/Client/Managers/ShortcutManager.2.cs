/*
 * Holds the application's keyboard shortcuts in a static list that is built from a hard-coded
 * default table and then overlaid with key combinations and modes saved in the options. GTK key
 * presses come into HandleKeyPressed, which builds the set of held modifiers plus the pressed key
 * and looks for a shortcut with exactly those keys. A match runs against the main form's tree
 * source and can mark the event handled. SaveShortcuts writes the list back to the options as
 * name, mode and key-string records, and LoadSavedShortcuts reads them on the next start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Objects;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gdk;
using Gtk;

namespace Client.Managers;

public static class ShortcutManager
{
	/// <summary>
	/// Live, editable shortcuts; each entry starts as a copy of a default, so changing one leaves
	/// defaultShortcuts untouched.
	/// </summary>
	public static List<Shortcut> Shortcuts;

	/// <summary>
	/// Reference table of factory bindings, looked up by name through GetDefaultShortcut.
	/// </summary>
	private static List<Shortcut> defaultShortcuts;

	static ShortcutManager()
	{
		defaultShortcuts = new List<Shortcut>();
		Shortcuts = new List<Shortcut>();
		// Defaults must be loaded first: saved definitions only update shortcuts that already
		// exist in Shortcuts under the same name.
		LoadDefaultShortcuts();
		LoadSavedShortcuts();
	}

	public static void HandleKeyPressed(KeyPressEventArgs args)
	{
		// While input grabbing is off or the lock is active, the event is left unhandled for the
		// rest of GTK.
		if (!OptionManager.Options.GrabInput || LockService.IsLocked)
		{
			return;
		}
		Gdk.EventKey @event = args.Event;
		// A press of a bare left modifier is ignored; modifiers only count as part of a
		// combination built in ProcessKeys.
		switch (@event.Key)
		{
		case Key.Control_L:
		case Key.Shift_L:
		case Key.Alt_L:
			return;
		}
		uint keyValue = @event.KeyValue;
		// Lowercase ASCII letters (97 to 122) are moved down by 32 to their uppercase values, so
		// pressing b with Ctrl held (98) becomes 66 and is read as Key.B in the table.
		if (keyValue >= 97 && keyValue <= 122)
		{
			@event.KeyValue -= 32u;
		}
		bool flag = ProcessKeys(@event);
		// The original key value is put back after matching so later handlers see the event
		// unchanged.
		@event.KeyValue = keyValue;
		if (flag)
		{
			// Only a shortcut whose Execute returned true stops further handling of the key.
			args.RetVal = true;
		}
	}

	/// <summary>
	/// Clearing the keys means FindShortcutByKeys can no longer match any shortcut, since it
	/// rejects empty key lists; nothing is persisted until SaveShortcuts runs.
	/// </summary>
	public static void DisableAllShortcuts()
	{
		foreach (Shortcut shortcut in Shortcuts)
		{
			shortcut.Mode = ShortcutMappingMode.Disabled;
			shortcut.Keys.Clear();
		}
	}

	public static Shortcut FindShortcutByKeys(List<Key> keys)
	{
		// Order is ignored: the pressed keys {Shift_L, Control_L, N} match addGroup's {Control_L,
		// Shift_L, N} because the counts are equal and all three are shared. Duplicates cannot
		// match, since {Control_L, Control_L} has count 2 but intersects to 1. If two shortcuts
		// share a combination, the one earlier in the list wins; mode is not checked here.
		return Shortcuts.FirstOrDefault((Shortcut shortcut) => !shortcut.Keys.IsNullOrEmpty() && !keys.IsNullOrEmpty() && keys.Count == shortcut.Keys.Count && shortcut.Keys.Intersect(keys).Count() == keys.Count);
	}

	public static void LoadDefaultShortcuts()
	{
		// Both lists are cleared, so calling this again replaces any loaded or edited bindings
		// with the defaults.
		defaultShortcuts.Clear();
		Shortcuts.Clear();
		// The first argument is the name stored in saved definitions and used to find the shortcut
		// again on load.
		defaultShortcuts.Add(new Shortcut("quickSearch", UIResources.mnuQuickSearch + "...", new List<Key>
		{
			Key.Control_L,
			Key.space
		}, ActionStateManager.QuickSearchState));
		defaultShortcuts.Add(new Shortcut("advancedSearch", UIResources.mnuAdvancedSearch + "...", new List<Key>
		{
			Key.F11
		}, ActionStateManager.AdvancedSearchState));
		defaultShortcuts.Add(new Shortcut("addCredential", UIResources.mnuAddCredential, new List<Key>
		{
			Key.Alt_L,
			Key.Shift_L,
			Key.N
		}, ActionStateManager.AddCredentialState));
		defaultShortcuts.Add(new Shortcut("addGroup", UIResources.mnuAddGroup, new List<Key>
		{
			Key.Control_L,
			Key.Shift_L,
			Key.N
		}, ActionStateManager.AddGroupState));
		defaultShortcuts.Add(new Shortcut("addDataEntry", UIResources.mnuAddDataEntry, new List<Key>
		{
			Key.Control_L,
			Key.I
		}, ActionStateManager.AddDataEntryState));
		defaultShortcuts.Add(new Shortcut("addEntry", UIResources.mnuAddEntry, new List<Key> { Key.Insert }, ActionStateManager.AddEntryState));
		// Some entries pass ShortcutMappingMode.Window explicitly; the rest take whatever default
		// the Shortcut constructor applies.
		defaultShortcuts.Add(new Shortcut("changeDataSource", UIResources.mnuChangeDataSource, new List<Key>
		{
			Key.Control_L,
			Key.Shift_L,
			Key.S
		}, (Action)DataSourceManager.SelectDataSource, ShortcutMappingMode.Window));
		// An empty key list means no default binding; such a shortcut cannot fire until the user
		// assigns keys.
		defaultShortcuts.Add(new Shortcut("clipboardCopy", UIResources.lblClipboard + " - " + UIResources.lblCopy, new List<Key>(), ActionStateManager.ClipboardCopyState));
		defaultShortcuts.Add(new Shortcut("copyPassword", UIResources.lblClipboard + " - " + UIResources.lblCopyPassword, new List<Key>
		{
			Key.Control_L,
			Key.Shift_L,
			Key.B
		}, ActionStateManager.ClipboardPasswordState));
		defaultShortcuts.Add(new Shortcut("clipboardUserName", UIResources.lblClipboard + " - " + UIResources.mnuClipboardUserName, new List<Key>
		{
			Key.Control_L,
			Key.B
		}, ActionStateManager.ClipboardUserNameState));
		defaultShortcuts.Add(new Shortcut("clipBoardHost", UIResources.lblClipboard + " - " + UIResources.mnuClipboardHost, new List<Key>
		{
			Key.Control_L,
			Key.H
		}, ActionStateManager.ClipboardHostState));
		defaultShortcuts.Add(new Shortcut("clipboardUrl", UIResources.lblClipboard + " - " + UIResources.mnuClipboardUrl, new List<Key>
		{
			Key.Control_L,
			Key.Shift_L,
			Key.H
		}, ActionStateManager.ClipboardUrlState));
		defaultShortcuts.Add(new Shortcut("clipboardDomain", UIResources.lblClipboard + " - " + UIResources.mnuClipboardDomain, new List<Key>
		{
			Key.Control_L,
			Key.Alt_L,
			Key.B
		}, ActionStateManager.ClipboardDomainState));
		defaultShortcuts.Add(new Shortcut("delete", UIResources.lblDelete, new List<Key>
		{
			Key.Control_L,
			Key.Delete
		}, ActionStateManager.DeleteConnectionState));
		defaultShortcuts.Add(new Shortcut("duplicateConnection", UIResources.mnuDuplicateConnnection, new List<Key>
		{
			Key.Control_L,
			Key.D
		}, ActionStateManager.CloneConnectionState));
		defaultShortcuts.Add(new Shortcut("editConnection", UIResources.mnuEditConnection, new List<Key>
		{
			Key.Control_L,
			Key.E
		}, ActionStateManager.EditConnectionState));
		defaultShortcuts.Add(new Shortcut("exportSelection", UIResources.mnuExportRDMConnection + "...", new List<Key>(), ActionStateManager.ExportSelectionState));
		defaultShortcuts.Add(new Shortcut("exportAsRemoteDesktopFile", UIResources.mnuExportRDPConnection + "...", new List<Key>(), ActionStateManager.ExportRDPState));
		// forceRefresh and refresh both run RefreshState, only with different keys.
		defaultShortcuts.Add(new Shortcut("forceRefresh", UIResources.mnuForceRefresh, new List<Key>
		{
			Key.Control_L,
			Key.F5
		}, ActionStateManager.RefreshState));
		defaultShortcuts.Add(new Shortcut("onlineHelp", UIResources.lblOnlineHelp, new List<Key> { Key.F1 }, ActionStateManager.HelpOnlineState));
		defaultShortcuts.Add(new Shortcut("importConnection", UIResources.mnuImportConnection + "...", new List<Key>
		{
			Key.Control_L,
			Key.Shift_L,
			Key.I
		}, ActionStateManager.ImportConnectionState, ShortcutMappingMode.Window));
		defaultShortcuts.Add(new Shortcut("openEmbeddedConnection", UIResources.mnuOpenEmbeddedConnection, new List<Key>
		{
			Key.Control_L,
			Key.Return
		}, ActionStateManager.OpenEmbeddedState, ShortcutMappingMode.Window));
		defaultShortcuts.Add(new Shortcut("openExternalConnection", UIResources.mnuOpenExternalConnection, new List<Key>
		{
			Key.Shift_L,
			Key.Return
		}, ActionStateManager.OpenExternalState, ShortcutMappingMode.Window));
		defaultShortcuts.Add(new Shortcut("openFullScreenConnection", UIResources.mnuOpenFullScreenConnection, new List<Key>
		{
			Key.Alt_L,
			Key.Return
		}, ActionStateManager.OpenFullscreenState, ShortcutMappingMode.Window));
		defaultShortcuts.Add(new Shortcut("clipboardPaste", UIResources.lblClipboard + " - " + UIResources.lblPaste, new List<Key>(), ActionStateManager.ClipboardPasteState));
		defaultShortcuts.Add(new Shortcut("quickConnect", UIResources.lblQuickConnect, new List<Key>
		{
			Key.Control_L,
			Key.Alt_L,
			Key.Q
		}, ActionStateManager.ShowQuickConnectState));
		defaultShortcuts.Add(new Shortcut("refresh", UIResources.lblRefresh, new List<Key> { Key.F5 }, ActionStateManager.RefreshState));
		defaultShortcuts.Add(new Shortcut("renameConnection", UIResources.lblRename, new List<Key> { Key.F2 }, ActionStateManager.RenameConnectionState));
		// The layout and view-mode entries use inline delegates that act on the main form or view
		// mode directly.
		defaultShortcuts.Add(new Shortcut("layoutLeftPane", UIResources.mnuLayoutLeftPane, new List<Key>
		{
			Key.Control_L,
			Key.Shift_L,
			Key.F8
		}, delegate
		{
			UIManager.FrmMain.ToggleNavigation();
		}));
		defaultShortcuts.Add(new Shortcut("layoutHeaderPane", UIResources.gbTabBar, new List<Key>
		{
			Key.Control_L,
			Key.Shift_L,
			Key.F11
		}, delegate
		{
			UIManager.FrmMain.ToggleMenu();
		}));
		defaultShortcuts.Add(new Shortcut("layoutStatusBar", UIResources.gbStatusBar, new List<Key>
		{
			Key.Control_L,
			Key.Shift_L,
			Key.F7
		}, delegate
		{
			UIManager.FrmMain.ToggleStatusBar();
		}));
		defaultShortcuts.Add(new Shortcut("viewPassword", UIResources.lblViewPassword, new List<Key>
		{
			Key.Control_L,
			Key.P
		}, ActionStateManager.ViewPasswordState));
		defaultShortcuts.Add(new Shortcut("vaultViewMode", UIResources.lblVault, new List<Key> { Key.F6 }, delegate
		{
			UIManager.ViewMode = ViewMode.Connection;
		}));
		defaultShortcuts.Add(new Shortcut("myVaultViewMode", UIResources.gbUserVault, new List<Key> { Key.F7 }, delegate
		{
			UIManager.ViewMode = ViewMode.PersonalConnection;
		}));
		defaultShortcuts.Add(new Shortcut("openedConnectionViewMode", UIResources.lblOpenedConnections, new List<Key> { Key.F8 }, delegate
		{
			UIManager.ViewMode = ViewMode.OpenedConnection;
		}));
		defaultShortcuts.Add(new Shortcut("favoriteViewMode", UIResources.lblFavorites, new List<Key> { Key.F9 }, delegate
		{
			UIManager.ViewMode = ViewMode.Favorite;
		}));
		defaultShortcuts.Add(new Shortcut("executeCommandFromPalette", UIResources.mnuExecuteCommandFromPalette, new List<Key>
		{
			Key.Control_L,
			Key.Shift_L,
			Key.P
		}, ActionManager.ShowTerminalCommandPalette));
		// Copies are added so that edits to Shortcuts never change the default table.
		defaultShortcuts.ForEach(delegate(Shortcut s)
		{
			Shortcuts.Add(new Shortcut(s));
		});
	}

	public static void SaveShortcuts()
	{
		List<ShortcutDefinition> list = new List<ShortcutDefinition>();
		foreach (Shortcut shortcut in Shortcuts)
		{
			ShortcutDefinition item = new ShortcutDefinition
			{
				Mode = shortcut.Mode,
				Shortcut = ((shortcut.GetKeysString() == UIResources.lblNone) ? string.Empty : shortcut.GetKeysString()),
				Name = shortcut.Name
			};
			list.Add(item);
		}
		// The whole array is replaced, so the saved set always mirrors the current list.
		OptionManager.Options.ShortcutDefinitions = list.ToArray();
	}

	public static Shortcut GetDefaultShortcut(string shortcutName)
	{
		// Returns null when no default has that name.
		return defaultShortcuts.FirstOrDefault((Shortcut s) => s.Name == shortcutName);
	}

	public static bool IsContentFocused()
	{
		// The dashboard view and views without a connection result never count as focused content
		// here; otherwise the RDP and web browser checks decide.
		if (EmbeddedViewManager.CurrentEmbeddedView != null && !(EmbeddedViewManager.CurrentEmbeddedView is EmbeddedDashboardView) && EmbeddedViewManager.CurrentEmbeddedView.ConnectionResult != null && EmbeddedViewManager.CurrentEmbeddedView.IsContentFocused())
		{
			return true;
		}
		return IsRDPFocused() || IsWebBrowserFocused();
	}

	private static void LoadSavedShortcuts()
	{
		ShortcutDefinition[] shortcutDefinitions = OptionManager.Options.ShortcutDefinitions;
		// Definitions whose name matches no shortcut are skipped; if a name appears twice, the
		// later one is applied last and wins.
		for (int i = 0; i < shortcutDefinitions.Length; i++)
		{
			ShortcutDefinition definition = shortcutDefinitions[i];
			// Enum.Parse throws on a name that is not a Key member, and because this runs from the
			// static constructor, the exception surfaces when ShortcutManager is first used.
			List<Key> list = ShortcutToKeys(definition.Shortcut);
			Shortcut shortcut = Shortcuts.Find((Shortcut s) => s.Name == definition.Name);
			if (shortcut != null)
			{
				shortcut.Keys = list;
				shortcut.Mode = definition.Mode;
			}
		}
	}

	private static List<Key> ShortcutToKeys(string shortcut)
	{
		List<Key> list = new List<Key>();
		if (string.IsNullOrEmpty(shortcut))
		{
			return list;
		}
		// For example, "Control_L+Shift_L+N" yields three keys and "F5" yields one; Enum.Parse is
		// case-sensitive here.
		if (shortcut.Contains("+"))
		{
			string[] array = shortcut.Split("+");
			list.AddRange(array.Select((string part) => (Key)Enum.Parse(typeof(Key), part)));
		}
		else
		{
			list.Add((Key)Enum.Parse(typeof(Key), shortcut));
		}
		return list;
	}

	private static bool ProcessKeys(Gdk.EventKey evnt)
	{
		List<Key> list = new List<Key>();
		// Control and Shift come from KeyboardManager's tracked state, while Alt comes from the
		// event's Mod1 mask; their order does not matter because matching ignores order.
		if (KeyboardManager.ControlPressed)
		{
			list.Add(Key.Control_L);
		}
		if (KeyboardManager.ShiftPressed)
		{
			list.Add(Key.Shift_L);
		}
		if ((evnt.State & ModifierType.Mod1Mask) != 0)
		{
			list.Add(Key.Alt_L);
		}
		list.Add(evnt.Key);
		if (list.IsEmpty())
		{
			return false;
		}
		Shortcut shortcut = FindShortcutByKeys(list);
		if (shortcut != null)
		{
			// Execute's result is passed back so a shortcut can decline and let the key continue
			// to the focused widget.
			return shortcut.Execute(((IMainForm)UIManager.FrmMain).TreeSource);
		}
		return false;
	}

	private static bool IsWebBrowserFocused()
	{
		if (EmbeddedViewManager.CurrentEmbeddedView == null)
		{
			return false;
		}
		// Only an embedded web browser view is checked; other view types report false.
		if (EmbeddedViewManager.CurrentEmbeddedView is EmbeddedWebBrowserView)
		{
			return EmbeddedViewManager.CurrentEmbeddedView.IsContentFocused();
		}
		return false;
	}

	private static bool IsRDPFocused()
	{
		if (EmbeddedViewManager.CurrentEmbeddedView == null)
		{
			return false;
		}
		// Views flagged as RDP report focus through their own IsContentFocused.
		if (EmbeddedViewManager.CurrentEmbeddedView.IsRDP)
		{
			return EmbeddedViewManager.CurrentEmbeddedView.IsContentFocused();
		}
		return false;
	}
}
