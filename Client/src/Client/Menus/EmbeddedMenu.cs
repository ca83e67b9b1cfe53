/*
 * Builds the context menu for an embedded remote session view from a builder definition and keeps
 * its items in step with that view's connection. The constructor binds the widgets, adds the
 * view's special commands to a submenu and registers six action buttons tied to the main window's
 * tree source. Each popup first detaches the toggle handlers, then copies the current smart
 * sizing, smart resolution and full-screen state into the check items, then reattaches the
 * handlers, so showing the state never triggers a change. Toggling a sizing item keeps the two
 * sizing options mutually exclusive. For configured RDP connections it also applies and stores the
 * resulting mode.
 */
using Client.Helpers;

using System.Collections.Generic;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Interfaces;
using Client.Views;
using Client.Views.Controls;
using Client.Views.Embedded;
using UI = Client.Utils.UI;
using Daldevel.RemoteDesktopManager.Managers;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Client.Windows;
using Task = System.Threading.Tasks.Task;
using Daldevel.RemoteDesktopManager;
using ActionButton = Client.Views.Controls.ActionButton;
using IEmbeddedView = Client.Interfaces.IEmbeddedView;

namespace Client.Menus;

public partial class EmbeddedMenu : Menu, IActionButtonDisplay
{
    [UI] private readonly CheckMenuItem mnuFullscreen;
	[UI] private readonly CheckMenuItem mnuToggleSmartSizing;
	[UI] private readonly CheckMenuItem mnuToggleSmartResolution;
	[UI] private readonly Menu specialCommandSubmenu;

	[UI] private readonly MenuItem mnuClipboard;
	[UI] private readonly MenuItem mnuSettings;
	[UI] private readonly MenuItem mnuSpecialCommand;

	private readonly IEmbeddedView embeddedView;
	private bool canFullscreen;

	public EmbeddedMenu(IEmbeddedView embedded) : this(embedded, BuilderHelper.CreateBuilder())
	{
	}

    public List<ActionButton> ActionButtons { get; } = new List<ActionButton>();

    /// <summary>
    /// The base Menu wraps the raw object named after this class, so the UI definition must contain
    /// a menu with the id EmbeddedMenu.
    /// </summary>
    private EmbeddedMenu(IEmbeddedView embedded, Builder builder) : base(builder.GetRawOwnedObject(nameof(EmbeddedMenu)))
	{
		// Autoconnect fills the [UI] fields from builder objects of the same name and connects the
		// definition's signal handlers to this instance's methods, so it must run before any field
		// is used.
		builder.Autoconnect(this);

		BuilderHelper.Translate(this);

		embeddedView = embedded;
		this.Source = UIManager.FrmMain.TreeSource;

		// The clipboard item appears only when the view reports it can type clipboard text.
		mnuClipboard.Visible = embedded.CanTypeClipboard;

		MenuItem[] specialCommands = embedded.GetSpecialCommands();

		// With no special commands, the submenu item keeps the visibility set in the definition;
		// OnPopUp recomputes it from the submenu's visible children on each popup.
		if (specialCommands.Length > 0)
		{
			mnuSpecialCommand.Visible = true;

			foreach (MenuItem menuItem in specialCommands)
			{
				menuItem.Visible = true;
				// Every item routes to OnSpecialCommand, which passes the item's Name to the view,
				// so each item's Name must identify its command.
				menuItem.Activated += OnSpecialCommand;
				specialCommandSubmenu.Add(menuItem);
			}	
		}

        // Buttons are looked up by builder id; the broadcast input and manage broadcast items
        // share BroadcastCommandsState but differ in the second constructor flag.
        ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuReconnect"), true, Source) { ActionState = ActionStateManager.ReconnectState });
        ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuBroadcastInput"), false, Source) { ActionState = ActionStateManager.BroadcastCommandsState });
        ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuManageBroadcast"), true, Source) { ActionState = ActionStateManager.BroadcastCommandsState });
        ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuRemoveFromBroadcast"), true, Source) { ActionState = ActionStateManager.RemoveFromBroadcastState });
        ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuAddToBroadcast"), true, Source) { ActionState = ActionStateManager.AddToBroadcastState });
        ActionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuLogOff"), true, Source) { ActionState = ActionStateManager.LogOffState });

        RefreshActionButtons();
    }

    public IConnectionSource Source { get; }

    /// <summary>
    /// Used when a caller has already computed the control states, so no new
    /// ConnectionControlStates is built here.
    /// </summary>
    void IActionButtonDisplay.RefreshActionButtons(ConnectionControlStates states) => ActionButtons.ForEach(button => button.SetControlState(Source, states));

    public void RefreshActionButtons()
    {
        ConnectionControlStates states = new ConnectionControlStates(Source, null);

        ActionButtons.ForEach((ActionButton button) => { button.SetControlState(Source, states); });
    }

	private void OnClose(object sender, System.EventArgs args)
	{
		EmbeddedViewManager.Close(embeddedView);
	}

	// The view's window enters or leaves full screen as the item is checked.
	private void OnFullScreen(object sender, System.EventArgs args)
	{
		(embeddedView as BaseEmbeddedView)?.ToggleFullScreen(mnuFullscreen.Active);
	}

	private void OnSpecialCommand(object sender, System.EventArgs args)
	{
		if(!(sender is MenuItem menuItem))
		{
			return;
		}
		
		embeddedView.ExecuteSpecialCommand(menuItem.Name);
	}

	private void OnTypeClipboard(object sender, System.EventArgs args)
	{
		ConnectionManager.FocusConnection(embeddedView.Connection);

		// The continuation runs on a thread-pool thread about 500 ms after the focus call, so the
		// send is marshalled back through ThreadManager.Invoke.
		Task.Delay(500).ContinueWith(
			delegate(Task task)
		{
			ThreadManager.Invoke(SendKeyManager.SendClipboard);
		});
	}

	private void OnToggleSizingChange(object sender, System.EventArgs args)
	{
		// Both items checked means one was just turned on, so the other is switched off. The other
		// item's handler is detached during the change so the assignment does not re-enter this
		// method. Example: with smart resolution on, checking smart sizing sets smart resolution
		// to !true, which is false.
		if (mnuToggleSmartSizing.Active && mnuToggleSmartResolution.Active)
		{
			if(sender == mnuToggleSmartSizing)
			{
				mnuToggleSmartResolution.Toggled -= OnToggleSizingChange;
				mnuToggleSmartResolution.Active = !mnuToggleSmartSizing.Active;
				mnuToggleSmartResolution.Toggled += OnToggleSizingChange;
			}
			else
			{
				mnuToggleSmartSizing.Toggled -= OnToggleSizingChange;
				mnuToggleSmartSizing.Active = !mnuToggleSmartResolution.Active;
				mnuToggleSmartSizing.Toggled += OnToggleSizingChange;
			}
		}

		// The exclusivity above applies to every connection type; only configured RDP connections
		// get the mode applied.
		Connection connection = embeddedView.Connection;

		if (connection == null || connection.ConnectionType != ConnectionType.RDPConfigured)
		{
			return;
		}
		
		// Smart sizing wins over smart resolution; with both off the session keeps its actual size.
		RDPScreenSizingMode mode = RDPScreenSizingMode.ActualSize;
		
		if(mnuToggleSmartSizing.Active)
		{
			mode = RDPScreenSizingMode.SmartSizing;
		}
		else if(mnuToggleSmartResolution.Active)
		{
			mode = RDPScreenSizingMode.SmartResolution;
		}

		// For an EmbeddedRDPView, the display change runs through ThreadManager.Invoke and the
		// mode is written into the connection's RDP settings; for any other view neither happens.
		if(embeddedView is EmbeddedRDPView freEmbeddedRDP)
		{
			ThreadManager.Invoke(() =>
			{
				freEmbeddedRDP.ChangeDisplayMode(mode);
			});

			connection.RDP.ScreenSizingMode = mode;
		}
	}

	private void OnPopUp(object sender, PoppedUpArgs args)
	{
		// The handlers come off before the items are set from the current state, so these
		// assignments do not fire OnToggleSizingChange or OnFullScreen; they are reattached at the
		// end.
		mnuToggleSmartSizing.Toggled -= OnToggleSizingChange;
		mnuToggleSmartResolution.Toggled -= OnToggleSizingChange;
		mnuFullscreen.Toggled -= OnFullScreen;
		
		mnuSpecialCommand.Visible = specialCommandSubmenu.Children.Any(w => w.Visible);

		// Smart sizing can be changed only at a zoom level of exactly 100; at other zoom levels it
		// stays visible but insensitive.
		mnuToggleSmartSizing.Sensitive = embeddedView.Connection != null && embeddedView.Connection.ConnectionType == ConnectionType.RDPConfigured && embeddedView.Connection.RDP.ZoomLevel == 100;
		mnuToggleSmartSizing.Visible = embeddedView.Connection != null && embeddedView.Connection.ConnectionType == ConnectionType.RDPConfigured;
		mnuToggleSmartSizing.Active = embeddedView.Connection != null && embeddedView is EmbeddedRDPView {SmartSizing: true};

		mnuToggleSmartResolution.Visible = embeddedView.Connection != null && embeddedView.Connection.ConnectionType == ConnectionType.RDPConfigured;
		mnuToggleSmartResolution.Active = embeddedView.Connection != null && embeddedView is EmbeddedRDPView {SmartResolution: true};

        // Full screen is read from the GDK window state only for a view in its own top-level
        // window; inside the main window the item shows unchecked.
        if (embeddedView is BaseEmbeddedView view && view.Toplevel is Gtk.Window window && window is not MainWindow)
        {
            mnuFullscreen.Active = (window.Window.State & Gdk.WindowState.Fullscreen) == Gdk.WindowState.Fullscreen;
        }
        else
        {
            mnuFullscreen.Active = false;
        }

        // The settings item is hidden when it has no submenu or when none of the submenu's
        // children is visible.
        mnuSettings.Visible = mnuSettings.Submenu is Menu submenu && submenu.Children.Any(w => w.Visible);

		mnuToggleSmartSizing.Toggled += OnToggleSizingChange;
		mnuToggleSmartResolution.Toggled += OnToggleSizingChange;
		mnuFullscreen.Toggled += OnFullScreen;

		RefreshActionButtons();
	}
}
