using System.Collections.Generic;
using System.Linq;
using AppKit;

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
