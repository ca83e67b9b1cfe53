/*
 * Builds a searchable palette of terminal connections for the terminal in the current embedded
 * view, and runs the chosen one against that terminal. Each search change calls FilterItems, which
 * clears the flow box and gathers terminal-type connections from the user or main engine plus the
 * global engine. It drops those the role cannot execute or whose palette availability resolves to
 * False, and matches the rest by filter expression or by name. The matches become
 * CommandPaletteItem widgets and the first one is selected, after which SetControlStates shows or
 * hides the preview box. Running an item hides the window, executes it as a macro and disposes the
 * window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Utils;
using Client.Views.Controls;
using Gdk;
using Gtk;
using Image = Daldevel.Drawing.Image;

namespace Client.Windows;

public class TerminalCommandPaletteWindow : BaseWindow
{
	private static Image systemVaultImageSmall;
	#pragma warning disable 649
	[UI] private readonly CheckMenuItem chkShowCommandPreview;
	[UI] private readonly CheckMenuItem chkUseSearchFilterOperators;
	[UI] private readonly SearchEntry txtSearch;
	[UI] private readonly FlowBox fbCommandPalettes;
	[UI] private readonly Gtk.Image imgPreview;
	[UI] private readonly Label lblConnectionNamePreview;
	[UI] private readonly TextView txtCommandPreview;
	[UI] private readonly Box boxPreview;
	#pragma warning restore 649

	/// <summary>
	/// Captured once by the field initializer when the window is built, so later changes of the
	/// embedded view do not affect it; when it is null every search yields an empty list.
	/// </summary>
	private readonly Connection currentTerminalConnection = EmbeddedViewManager.CurrentEmbeddedView?.Connection;

	public TerminalCommandPaletteWindow() : base()
	{
		// Keeps the static Instance from pointing at a destroyed window.
		Destroyed += (_, _) => { Instance = null; };
		
		SetControlStates();
	}

	private static bool ShowCommandPreview => OptionManager.OptionExtension.TerminalCommandPaletteShowCommandPreview;

	/// <summary>
	/// Loaded on first use and cached in the static field, so every palette window shares one
	/// image.
	/// </summary>
	private static Image SystemVaultImageSmall => systemVaultImageSmall
	                                              ?? (systemVaultImageSmall =
		                                              ImageResources.GetSvgSmallImage(SvgNames
			                                              .SystemVaultRepository));
	
	private static bool UseSearchOperators => OptionManager.OptionExtension.TerminalCommandPaletteUseSearchFilterAndOperators;

	public static TerminalCommandPaletteWindow Instance { get; set; }

	private void CreateCommandPaletteItemFromConnection(List<Connection> list, List<CommandPaletteItem> result)
	{
		using var stopwatch =
			DebugStopwatchManager.Create(nameof(CreateCommandPaletteItemFromConnection), true, ProfilerLevel.Info);

		// Sorts the caller's list in place with Connection's own ordering, which also decides
		// which item FilterItems selects first.
		list.Sort();

		foreach (var connection in list)
		{
			var item = new CommandPaletteItem(Engine, connection);

			if (connection.IsGlobal)
			{
				// Global connections get the system vault icon as their alternate image, which
				// sets them apart in the list.
				item.AlternateStateImage = SystemVaultImageSmall;
			}

			result.Add(item);
		}
	}

	private void SetControlStates()
	{
		// Toggles
		chkShowCommandPreview.Active = OptionManager.OptionExtension.TerminalCommandPaletteShowCommandPreview;
		chkUseSearchFilterOperators.Active = OptionManager.OptionExtension.TerminalCommandPaletteUseSearchFilterAndOperators;
		
		// Preview
		if (fbCommandPalettes.SelectedChildren.Length == 0 ||
		    fbCommandPalettes.SelectedChildren.FirstOrDefault() is not CommandPaletteItem ||
		    !ShowCommandPreview)
		{
			boxPreview.Hide();
			ApplicationManager.DoEvents(); // Peek the main window loop to make sure Hide() get executed
			// Shrinks the window back to its requested size once the hidden preview no longer
			// takes space.
			Resize(WidthRequest, HeightRequest);
		}
		else
		{
			boxPreview.ShowAll();
		}
		
		// Flowbox
		fbCommandPalettes.Visible = fbCommandPalettes.Children.Length > 0;
	}
	
	private void FilterItems(string text)
	{
		using (DebugStopwatchManager.Create("CommandPaletteFilterItems", true, ProfilerLevel.Info))
		{
			// Clearing first means that empty text, or a missing terminal, leaves an empty list
			// when the method returns early.
			fbCommandPalettes.ClearWidgets();

			if (string.IsNullOrEmpty(text))
			{
				SetControlStates();
				return;
			}

			var itemList = new List<CommandPaletteItem>();

			// We don't need to filter connection how using the current terminal consideration.
			if (currentTerminalConnection == null)
			{
				SetControlStates();
				return;
			}

			// A private terminal searches the user engine and any other terminal searches the main
			// engine; global connections are appended in both cases.
			var connections = (currentTerminalConnection.IsPrivate
				? Engine.UserEngine.Connections
				: Engine.Connections).Concat(EngineCurrencyManager.GlobalEngine.Connections).ToArray();


			var connectionList = new List<Connection>();
			foreach (var connection in connections.Where(c =>
				         c.Tools.ConnectionType == SessionToolConnectionType.Terminal))
			{
				if (!Engine.Role.CanExecute(connection))
				{
					continue;
				}

				var availability = connection.Tools.TerminalCommandPaletteAvailability;
				
				// Default defers to the application option. For example, Default with the option
				// set to False skips the connection, and Default with the option set to True keeps
				// it.
				if (availability == DefaultBoolean.Default)
				{
					availability = OptionManager.Options.TerminalCommandPaletteAvailability;
				}

				if (availability == DefaultBoolean.False)
				{
					continue;
				}

				// If the search operators are enabled and the filter matches the connection
				if (UseSearchOperators &&
					FilterManager.Include(Engine, connection, false,
						FilterManager.ToCaseInsensitiveFilter(text)))
				{
					connectionList.Add(connection);
				}
				// Else if the connection name matches the search text
				else if (connection.Name.Contains(text, StringComparison.OrdinalIgnoreCase))
				{
					connectionList.Add(connection);
				}
			}

			CreateCommandPaletteItemFromConnection(connectionList, itemList);

			itemList.ForEach(item => fbCommandPalettes.Add(item));

			// Selecting the first match gives Return and the preview a target without any click.
			if (fbCommandPalettes.Children.FirstOrDefault() is CommandPaletteItem commandPalette)
			{
				fbCommandPalettes.SelectChild(commandPalette);
			}
		}
		
		// Runs after the stopwatch scope, so that preview visibility follows the new selection.
		SetControlStates();
	}

	private void DoSearch ()
	{
		FilterItems(txtSearch.Text);
	}

	private void ExecuteCommand(CommandPaletteItem commandPaletteItem)
	{
		// Return with nothing selected reaches this method with null and does nothing.
		if (commandPaletteItem == null)
		{
			return;
		}
		
		Hide();
		
		// Passes both the connection of the current terminal and the chosen connection, in
		// ConnectionAndTerminal mode.
		ActionManager.ExecuteMacroScriptTool(Engine,
			currentTerminalConnection,
			commandPaletteItem.Connection,
			mode: ExecuteMacroScriptMode.ConnectionAndTerminal);
		Dispose();
	}
	
	// Signal handlers

	private void OnChildActivated(object sender, ChildActivatedArgs args)
	{
		if (args.Child is not CommandPaletteItem commandPalette)
		{
			return;
		}
		
		ExecuteCommand(commandPalette);
	}

	private void OnSearchChanged(object sender, EventArgs args)
	{
		DoSearch();
	}
	
	private void OnSelectedChildChanged(object sender, EventArgs args)
	{
		UpdatePreview();
	}
	
	private void UpdatePreview()
	{
		// When the preview is off or nothing is selected, the fields keep their previous values.
		if (!ShowCommandPreview || fbCommandPalettes.SelectedChildren.FirstOrDefault() is not CommandPaletteItem item)
		{
			return;
		}
		
		lblConnectionNamePreview.Text = item.Connection.Name;
		imgPreview.Pixbuf = (Pixbuf)item.Image;
		txtCommandPreview.Buffer.Text = item.Connection.CommandLine;
	}

	private void OnShowCommandPreviewToggled(object sender, EventArgs args)
	{
		// Saves the option first, because ShowCommandPreview and SetControlStates read it back
		// from OptionManager.
		OptionManager.OptionExtension.TerminalCommandPaletteShowCommandPreview = chkShowCommandPreview.Active;
		
		if (ShowCommandPreview)
		{
			UpdatePreview();
		}

		SetControlStates();
	}

	private void OnUseSearchFilterOperatorsToggled(object sender, EventArgs args)
	{
		// Only the option changes here; the results shown are filtered again on the next search
		// change.
		OptionManager.OptionExtension.TerminalCommandPaletteUseSearchFilterAndOperators =
			chkUseSearchFilterOperators.Active;
		
		SetControlStates();
	}
	
	private void OnEditPreview(object sender, EventArgs args)
	{
		// Expects a selected child, because First() is used; a child that is not a palette item
		// passes a null connection to the editor. The window closes only when the edit reports
		// success, after the connections are refreshed.
		if (!ActionManager.EditConnection(Engine,
			    new VirtualConnectionSource(fbCommandPalettes.SelectedChildren.First() is CommandPaletteItem item
				    ? item.Connection
				    : null)))
		{
			return;
		}

		ActionManager.RefreshConnections(Engine, false);
		Hide();
		Dispose();
	}
	
	/// <summary>
	/// ConnectBefore runs this handler ahead of the default key handling, and RetVal = true stops
	/// Return from being handled further once the command has run.
	/// </summary>
	[GLib.ConnectBefore]
	private void OnKeyPressed(object sender, KeyPressEventArgs args)
	{
		if (args.Event.Key != Gdk.Key.Return)
		{
			return;
		}
		
		ExecuteCommand(fbCommandPalettes.SelectedChildren.FirstOrDefault() as CommandPaletteItem);
		args.RetVal = true;
	}
}
