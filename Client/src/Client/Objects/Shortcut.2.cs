/*
 * Binds a named key combination either to an ActionState, which runs only when enabled and visible
 * for the given source, or to a plain delegate. Execute first checks the mapping mode: a global
 * shortcut yields while content has focus, and Execute never runs a broadcast-only shortcut.
 * GetKeysString renders the keys for display.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using Gdk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Action = System.Action;

using Client.Managers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Objects;

public class Shortcut
{
	private readonly ActionState actionState;
	private readonly Action command;
	private readonly string text;

	public Shortcut(string name, string text, List<Key> keys, ActionState actionState, ShortcutMappingMode shortcutMappingMode = ShortcutMappingMode.Global)
	{
		this.text = text;
		this.actionState = actionState;
		Keys = keys;
		Mode = shortcutMappingMode;
		Name = name;
	}

	public Shortcut(string name, string text, List<Key> keys, Action command, ShortcutMappingMode shortcutMappingMode = ShortcutMappingMode.Global)
	{
		this.text = text;
		this.command = command;
		Keys = keys;
		Mode = shortcutMappingMode;
		Name = name;
	}

	/// <summary>
	/// The copy shares the same Keys list object, so changing the list through one shortcut changes
	/// it for the other.
	/// </summary>
	public Shortcut(Shortcut s)
	{
		Keys = s.Keys;
		Mode = s.Mode;
		command = s.command;
		actionState = s.actionState;
		Name = s.Name;
		text = s.Text;
		text = s.Text;
	}

	public List<Key> Keys { get; set; }
	public string Name { get; }

	public string Text => text;
	public ShortcutMappingMode Mode { get; set; }

	/// <summary>
	/// Returns false when the mode blocks the shortcut. It returns true once handled, even when an
	/// ActionState was disabled or hidden and nothing ran.
	/// </summary>
	public bool Execute(IConnectionSource source)
	{
		switch (Mode)
		{
			case ShortcutMappingMode.Global:
			{
				if (ShortcutManager.IsContentFocused())
				{
					return false;
				}

				break;
			}
			case ShortcutMappingMode.BroadcastOnly:
			{
				return false;
			}
		}

		if (actionState != null)
		{
			ConnectionControlStates states = new ConnectionControlStates(source, null);

			if (actionState.Enabled(source, states) && actionState.Visible(source, states))
			{
				actionState.Command(source);
			}

			return true;
		}

		command();

		return true;
	}

	/// <summary>
	/// Gets our key as a string
	/// </summary>
	/// <returns>The keys as string.</returns>
	public string GetKeysString()
	{
		// A null or empty list shows the localized none label. Example: two keys give their enum
		// names joined as first+second, with no trailing plus.
		if (Keys == null ||  Keys.Count == 0)
			return UIResources.lblNone;

		string k = "";

		foreach(Key key in Keys)
		{
			string keyAsString = key.ToString();

			k += keyAsString;
			
			if (Keys.IndexOf(key) != Keys.Count -1)
				k += "+";
		}

		return k;
	}
}
