/*
 * Builds a searchable palette of terminal connections, runs the chosen one as a macro script
 * against the terminal connection that was current when the window was created, and can show a
 * preview of it. Each search change calls FilterItems. FilterItems keeps remote-terminal
 * connections the user can execute whose palette availability is not off and that match the text.
 * It turns them into sorted items and selects the first. Selection changes refresh the preview.
 * SetControlStates runs after every rebuild or option toggle to sync the check menus, the preview
 * box and the list visibility with the saved options and the current selection. Return, item
 * activation and edit all act on the selected item.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Controls;
using Client.Extensions;
using Client.Helpers;
using Client.Managers;
using Client.Utils;
using Client.ViewModels;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Macro;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.UI;
using Daldevel.UI;
using Daldevel.UI.Controls;
using Gdk;
using GLib;
using Gtk;
using Pango;
using GUI = Gtk.Builder.ObjectAttribute;
using Task = System.Threading.Tasks.Task;

namespace Client.Windows;

public class TerminalCommandPaletteWindow : BaseWindow
{
    /// <summary>
    /// Created on first access and then shared by every instance; FilterItems' item builder puts it
    /// on items whose connection is global.
    /// </summary>
    private static Daldevel.Drawing.Image SystemVaultImageSmall
    {
        get
        {
            return systemVaultImageSmall ??= ImageResources.GetSvgSmallImage(
                SvgNames.SystemVaultRepository,
                ImagePaletteType.SystemColor,
                ImageEffect.None);
        }
    }

    private static Daldevel.Drawing.Image? systemVaultImageSmall;

    /// <summary>
    /// Clearing Instance on Destroyed keeps the static property from pointing at a dead window. The
    /// initial SetControlStates runs with an empty list, so the list and the preview box start
    /// hidden.
    /// </summary>
    public TerminalCommandPaletteWindow() : base()
    {
        Destroyed += (sender, args) => Instance = null;
        this.SetControlStates();
    }

    [UI] private readonly CheckMenuItem chkShowCommandPreview = default!;
    [UI] private readonly CheckMenuItem chkUseSearchFilterOperators = default!;
    [UI] private readonly SearchEntry txtSearch = default!;
    [UI] private readonly FlowBox fbCommandPalettes = default!;
    [UI] private readonly Image imgPreview = default!;
    [UI] private readonly Label lblConnectionNamePreview = default!;
    [UI] private readonly TextView txtCommandPreview = default!;
    [UI] private readonly Box boxPreview = default!;

    /// <summary>
    /// Read once, when the window object is constructed, from whatever embedded view is current
    /// then; switching views later does not change the target of this palette.
    /// </summary>
    private readonly Connection? currentTerminalConnection = EmbeddedViewManager.CurrentEmbeddedView?.Connection;

    private static bool ShowCommandPreview => OptionManager.OptionExtension.TerminalCommandPaletteShowCommandPreview;

    private static bool UseSearchOperators => OptionManager.OptionExtension.TerminalCommandPaletteUseSearchFilterAndOperators;

    public static TerminalCommandPaletteWindow? Instance { get; set; }

    /// <summary>
    /// Sorts the list in place using Connection's own ordering, so result order follows that sort
    /// rather than the order in which connections matched.
    /// </summary>
    private static void CreateCommandPaletteItemFromConnection(List<Connection> list, List<CommandPaletteItem> result)
    {
        using (DebugStopwatchManager.Create())
        {
            list.Sort();

            foreach (var connection in list)
            {
                var commandPaletteItem = new CommandPaletteItem(connection);
                if (connection.IsGlobal)
                {
                    commandPaletteItem.AlternateStateImage = SystemVaultImageSmall;
                }

                result.Add(commandPaletteItem);
            }
        }
    }

    private void SetControlStates()
    {
        this.chkShowCommandPreview.Active = OptionManager.OptionExtension.TerminalCommandPaletteShowCommandPreview;
        this.chkUseSearchFilterOperators.Active = OptionManager.OptionExtension.TerminalCommandPaletteUseSearchFilterAndOperators;

        // The preview is visible only when something is selected, that selection is a palette
        // item, and the preview option is on; every other case takes the hide branch.
        if (this.fbCommandPalettes.SelectedChildren.Length > 0 && this.fbCommandPalettes.SelectedChildren.FirstOrDefault() is CommandPaletteItem && ShowCommandPreview)
        {
            this.boxPreview.ShowAll();
        }
        else
        {
            this.boxPreview.Hide();
            // Pending events are processed before the resize so the hidden box no longer counts
            // toward the size. The window can then shrink back to its requested width and height.
            ApplicationManager.DoEvents();
            this.Resize(this.WidthRequest, this.HeightRequest);
        }

        // An empty result, including after a cleared search, hides the list entirely.
        this.fbCommandPalettes.Visible = this.fbCommandPalettes.Children.Length > 0;
    }

    /// <summary>
    /// Clears and rebuilds the list from scratch on every call. Empty text or the lack of a current
    /// terminal connection leaves it empty, and no items can exist without that connection.
    /// </summary>
    private void FilterItems(string text)
    {
        using (DebugStopwatchManager.Create("CommandPaletteFilterItems"))
        {
            this.fbCommandPalettes.ClearWidgets();

            if (string.IsNullOrEmpty(text))
            {
                this.SetControlStates();
                return;
            }

            var commandPaletteItems = new List<CommandPaletteItem>();

            if (this.currentTerminalConnection == null)
            {
                this.SetControlStates();
                return;
            }

            // A private terminal searches private connections, any other searches the regular
            // ones. Global engine connections are appended in both cases.
            var connections =
                (this.currentTerminalConnection.IsPrivate
                    ? PrivateConnectionManager.Connections
                    : ConnectionManager.Connections).Concat(EngineCurrencyManager.GlobalEngine.Connections).ToArray();

            List<Connection> filteredConnections = new List<Connection>();

            foreach (var connection in connections.Where(c => c.Tools.ConnectionType == SessionToolConnectionType.RemoteTerminal))
            {
                // Permission is checked with the connection's own engine role, falling back to the
                // default engine through EngineOrDefault.
                if (EngineCurrencyManager.EngineOrDefault(connection).Role.CanExecute(connection))
                {
                    var terminalCommandPaletteAvailability = connection.Tools.TerminalCommandPaletteAvailability;
                    // Default defers to the global option. For example, Default with a global
                    // False excludes the connection, while an explicit True includes it whatever
                    // the global option says.
                    if (terminalCommandPaletteAvailability == DefaultBoolean.Default)
                    {
                        terminalCommandPaletteAvailability = OptionManager.Options.TerminalCommandPaletteAvailability;
                    }

                    if (terminalCommandPaletteAvailability != DefaultBoolean.False)
                    {
                        // With operators on, the text is parsed as a case-insensitive filter
                        // expression. If that rejects a connection, the name check below still
                        // runs. For example, text "web" with a filter that rejects "WebServer"
                        // still lists it by name.
                        if (UseSearchOperators && FilterManager.Include(connection, false, FilterManager.ToCaseInsensitiveFilter(text)))
                        {
                            filteredConnections.Add(connection);
                        }
                        //Make sure the name always shows up
                        else if (connection.Name.Contains(text, StringComparison.OrdinalIgnoreCase))
                        {
                            filteredConnections.Add(connection);
                        }
                    }
                }
            }

            CreateCommandPaletteItemFromConnection(filteredConnections, commandPaletteItems);

            commandPaletteItems.ForEach(item => fbCommandPalettes.Add(item));

            //select the first item

            if (this.fbCommandPalettes.Children.FirstOrDefault() is CommandPaletteItem firstItem)
            {
                // Preselecting the first match gives Return in OnKeyPressed a target without the
                // user moving the selection.
                this.fbCommandPalettes.SelectChild(firstItem);
            }
        }

        // The early returns also call this, so preview and list visibility always follow the
        // current result.
        this.SetControlStates();
    }

    private void DoSearch()
    {
        this.FilterItems(this.txtSearch.Text);
    }

    /// <summary>
    /// The window is hidden before the macro runs and disposed after, so the palette is gone while
    /// the script works on the terminal.
    /// </summary>
    private void ExecuteCommand(CommandPaletteItem? commandPaletteItem)
    {
        if (commandPaletteItem == null)
        {
            return;
        }
        Hide();
        // The non-null assertion holds for items from this list, because FilterItems only creates
        // items after confirming currentTerminalConnection is set.
        ActionManager.ExecuteMacroScript(currentTerminalConnection!, commandPaletteItem.Connection, ExecuteMacroScriptMode.UserAction);
        Dispose();
    }

    private void OnChildActivated(object sender, ChildActivatedArgs args)
    {
        if (args.Child is not CommandPaletteItem commandPaletteItem)
        {
            return;
        }

        this.ExecuteCommand(commandPaletteItem);
    }

    void OnSearchChanged(object sender, EventArgs args)
    {
        this.DoSearch();
    }

    void OnSelectedChildChanged(object sender, EventArgs args)
    {
        this.UpdatePreview();
    }

    private void UpdatePreview()
    {
        // Returning early leaves the previous preview contents in place; SetControlStates decides
        // whether the box is actually visible.
        if (!ShowCommandPreview || this.fbCommandPalettes.SelectedChildren.FirstOrDefault() is not CommandPaletteItem commandPaletteItem)
            return;

        this.lblConnectionNamePreview.Text = commandPaletteItem.Connection.Name;
        // The item's image is cast directly to a GDK Pixbuf for the image widget.
        this.imgPreview.Pixbuf = (Pixbuf)commandPaletteItem.Image;
        this.txtCommandPreview.Buffer.Text = commandPaletteItem.Connection.CommandLine;
    }

    void OnShowCommandPreviewToggled(object sender, EventArgs args)
    {
        //Save setting
        OptionManager.OptionExtension.TerminalCommandPaletteShowCommandPreview = this.chkShowCommandPreview.Active;

        // The preview is filled before SetControlStates shows the box, so it never appears with
        // stale or empty contents for the current selection.
        if (ShowCommandPreview)
            this.UpdatePreview();

        this.SetControlStates();
    }

    void OnUseSearchFilterOperatorsToggled(object sender, EventArgs args)
    {
        //Save setting
        OptionManager.OptionExtension.TerminalCommandPaletteUseSearchFilterAndOperators = this.chkUseSearchFilterOperators.Active;
        // The list is not refiltered here; the new matching mode takes effect on the next search
        // change.
        this.SetControlStates();
    }

    void OnEditPreview(object sender, EventArgs args)
    {
        // The selected item's connection is wrapped as a one-element virtual source for editing.
        // If the edit reports false, the palette stays open unchanged.
        if (!ActionManager.EditConnection(new VirtualConnectionSource(new[] { (this.fbCommandPalettes.SelectedChildren.First() as CommandPaletteItem)?.Connection! })))
        {
            return;
        }

        // After a successful edit, connections are refreshed and the palette closes rather than
        // showing data that may now be outdated.
        ActionManager.RefreshConnections(false, false, true, false, null, RefreshConnectionsMode.Default);
        Hide();
        Dispose();
    }

    /// <summary>
    /// ConnectBefore runs this before the widgets' default key handling, so Return can be claimed
    /// before the search entry or flow box reacts to it.
    /// </summary>
    [GLib.ConnectBefore]
    private void OnKeyPressed(object sender, KeyPressEventArgs args)
    {
        if (args.Event.Key != Gdk.Key.Return) return;

        this.ExecuteCommand(this.fbCommandPalettes.SelectedChildren.FirstOrDefault() as CommandPaletteItem);

        // Marking the event handled stops further Return processing, even when no item was
        // selected and ExecuteCommand did nothing.
        args.RetVal = true;
    }
}
