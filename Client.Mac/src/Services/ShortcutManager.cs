using System.Collections.Generic;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
	/// <summary>
	/// The application's keyboard shortcuts on macOS. Every named menu item registers here while the
	/// main menu is built, and the key equivalent it was built with becomes its default. Each
	/// shortcut's mode then chooses the keys its item gets: the default, the user's own, or none.
	/// </summary>
	public static class ShortcutManager
	{
		public class Shortcut
		{
			private NSMenuItem _menuItem;

			public string Name { get; set; }

			/// <summary>
			/// The menu the item sits in, as given when it was registered.
			/// </summary>
			public string Path { get; set; }

			public ApplicationShortcutMode Mode { get; set; }

			/// <summary>
			/// The keys in effect; ApplyPreferences sets them from the mode.
			/// </summary>
			public string KeyEquivalent { get; set; }

			public NSEventModifierMask ModifierMask { get; set; }

			public string DefaultKeyEquivalent { get; set; }

			public NSEventModifierMask DefaultModifierMask { get; set; }

			/// <summary>
			/// The title of its menu item, else its name.
			/// </summary>
			public string Title => _menuItem?.Title ?? Name;

			/// <summary>
			/// Whether another shortcut of the same menu has the same title.
			/// </summary>
			public bool SharingTitle => Shortcuts.Any(s => s != this && s.Path == Path && s.Title == Title);

			public NSMenuItem GetMenuItem()
			{
				return _menuItem;
			}

			internal void SetMenuItem(NSMenuItem menuItem)
			{
				_menuItem = menuItem;
			}
		}

		private const NSEventModifierMask ShortcutModifiers = NSEventModifierMask.ShiftKeyMask | NSEventModifierMask.ControlKeyMask | NSEventModifierMask.AlternateKeyMask | NSEventModifierMask.CommandKeyMask;

		/// <summary>
		/// Joins the menus of a shortcut's path, as the main menu builds it ("File.Import").
		/// </summary>
		public const string SHORTCUT_PATH_SEPARATOR = ".";

		/// <summary>
		/// The separator as a path is shown to the user.
		/// </summary>
		public const string SHORTCUT_PATH_SEPARATOR_ESCAPED = " > ";

		public static readonly List<Shortcut> Shortcuts = new List<Shortcut>();

		/// <summary>
		/// Registers a menu item under its name and parent menu. Registering the same name in the
		/// same menu again (the menu is rebuilt) points the shortcut at the new item and keeps the
		/// user's choice.
		/// </summary>
		public static Shortcut AddShortcut(string name, NSMenuItem menuItem, string parent)
		{
			var shortcut = Shortcuts.FirstOrDefault(s => s.Name == name && s.Path == parent);
			if (shortcut == null)
			{
				shortcut = new Shortcut
				{
					Name = name,
					Path = parent,
					DefaultKeyEquivalent = menuItem.KeyEquivalent ?? string.Empty,
					DefaultModifierMask = menuItem.KeyEquivalentModifierMask,
					KeyEquivalent = menuItem.KeyEquivalent ?? string.Empty,
					ModifierMask = menuItem.KeyEquivalentModifierMask
				};
				Shortcuts.Add(shortcut);
				LoadSaved(shortcut);
			}

			shortcut.SetMenuItem(menuItem);
			return shortcut;
		}

		/// <summary>
		/// Gives every registered item the keys its shortcut's mode selects.
		/// </summary>
		public static void ApplyPreferences()
		{
			foreach (var shortcut in Shortcuts)
			{
				switch (shortcut.Mode)
				{
					case ApplicationShortcutMode.Custom:
						break;
					case ApplicationShortcutMode.None:
						shortcut.KeyEquivalent = string.Empty;
						shortcut.ModifierMask = 0;
						break;
					default:
						shortcut.KeyEquivalent = shortcut.DefaultKeyEquivalent;
						shortcut.ModifierMask = shortcut.DefaultModifierMask;
						break;
				}

				var menuItem = shortcut.GetMenuItem();
				if (menuItem != null)
				{
					menuItem.KeyEquivalent = shortcut.KeyEquivalent ?? string.Empty;
					menuItem.KeyEquivalentModifierMask = shortcut.ModifierMask;
				}
			}
		}

		/// <summary>
		/// Puts every shortcut back to what the options hold, dropping unsaved edits.
		/// </summary>
		public static void ResetShortcuts()
		{
			foreach (var shortcut in Shortcuts)
			{
				LoadSaved(shortcut);
			}
		}

		/// <summary>
		/// Every shortcut back to its menu's own keys; kept only once saved.
		/// </summary>
		public static void RestoreDefaultShortcuts()
		{
			foreach (var shortcut in Shortcuts)
			{
				shortcut.Mode = ApplicationShortcutMode.Default;
				shortcut.KeyEquivalent = shortcut.DefaultKeyEquivalent;
				shortcut.ModifierMask = shortcut.DefaultModifierMask;
			}
		}

		/// <summary>
		/// Stores the shortcuts that differ from their default mode in the options and saves them.
		/// </summary>
		public static void SaveShortcuts()
		{
			OptionManager.Options.ApplicationShortcuts = Shortcuts.Where(s => s.Mode != ApplicationShortcutMode.Default).Select(s => new ApplicationShortcut
			{
				Name = s.Name,
				Mode = s.Mode,
				KeyEquivalent = s.KeyEquivalent ?? string.Empty,
				ModifierMask = (uint)s.ModifierMask
			}).ToArray();
			OptionManager.SaveOptions(false);
		}

		/// <summary>
		/// The key equivalent a key press gives a menu item: its character without modifiers.
		/// </summary>
		public static string GetKeyEquivalent(NSEvent theEvent)
		{
			return theEvent?.CharactersIgnoringModifiers?.ToLowerInvariant() ?? string.Empty;
		}

		/// <summary>
		/// Gives a shortcut-based ignored combination the current keys of its shortcut (none when no
		/// shortcut of that name is registered).
		/// </summary>
		public static void ResolveShortcut(this IgnoredKeyCombination keyCombination)
		{
			var shortcut = Shortcuts.FirstOrDefault(s => s.Name == keyCombination.ShortcutName);
			keyCombination.ShortcutKeyEquivalent = shortcut?.KeyEquivalent ?? string.Empty;
			keyCombination.ShortcutModifierMask = (uint)(shortcut?.ModifierMask ?? 0);
		}

		private static void LoadSaved(Shortcut shortcut)
		{
			var saved = OptionManager.Options?.ApplicationShortcuts?.FirstOrDefault(s => s.Name == shortcut.Name);
			shortcut.Mode = saved?.Mode ?? ApplicationShortcutMode.Default;
			shortcut.KeyEquivalent = saved?.Mode == ApplicationShortcutMode.Custom ? saved.KeyEquivalent ?? string.Empty : shortcut.DefaultKeyEquivalent;
			shortcut.ModifierMask = saved?.Mode == ApplicationShortcutMode.Custom ? (NSEventModifierMask)saved.ModifierMask : shortcut.DefaultModifierMask;
		}

		/// <summary>
		/// Whether a key press is one of the application's shortcuts, so a view that takes the
		/// keyboard (a remote session) lets the menu handle it instead.
		/// </summary>
		public static bool IsFilteredEvent(NSEvent theEvent)
		{
			if (theEvent == null || theEvent.Type != NSEventType.KeyDown)
			{
				return false;
			}

			var key = theEvent.CharactersIgnoringModifiers?.ToLowerInvariant();
			var modifiers = theEvent.ModifierFlags & ShortcutModifiers;
			return !string.IsNullOrEmpty(key) && Shortcuts.Any(s => !string.IsNullOrEmpty(s.KeyEquivalent) && s.KeyEquivalent.ToLowerInvariant() == key && (s.ModifierMask & ShortcutModifiers) == modifiers);
		}

		/// <summary>
		/// Whether a menu action (its selector name) belongs to a registered shortcut's item, so windows keep it enabled.
		/// </summary>
		public static bool IsSupportedAction(string actionName)
		{
			return !string.IsNullOrEmpty(actionName) && Shortcuts.Any(s => s.GetMenuItem()?.Action?.Name == actionName);
		}
	}
}
