/*
 * Lists embedded terminal containers in a table through an array controller and lets the user turn
 * broadcasting on or off for the selected ones. Refresh rebuilds the list from the containers
 * passed in while keeping the earlier selection. Each row is a TerminalItem whose Broadcasting
 * value is read from and written to TerminalBroadcastManager rather than stored on the item.
 * Before the context menu's actions run on the selection, its delegate moves the selection to the
 * clicked row and shows only the add or remove items that apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ManageTerminalBroadcastWindowController")]
	public class ManageTerminalBroadcastWindowController : Client.BaseWindowController
	{
		public ManageTerminalBroadcastWindowController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ManageTerminalBroadcastWindowController(NSCoder coder) : base(coder)
		{
		}

		public ManageTerminalBroadcastWindowController() : base(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(80150))
		{
		}

		[Outlet]
		NSArrayController acTerminals { get; set; }

		[Outlet]
		NSMenu acTerminalsMenu { get; set; }

		[Outlet]
		Client.HeaderView hvHeaderView { get; set; }

		[Outlet]
		NSMenuItem mnuAddToBroadcast { get; set; }

		[Outlet]
		NSMenuItem mnuRemoveFromBroadcast { get; set; }

		[Outlet]
		NSTableView tvTerminals { get; set; }

		#region Actions

		[Action("butCloseClick:")]
		void butCloseClick(NSObject sender)
		{
			Window.Close();
		}

		[Action("mnuAddToBroadcastClick:")]
		void mnuAddToBroadcastClick(NSObject sender)
		{
			// Every selected row is switched on, including rows that are already broadcasting.
			var terminals = acTerminals.SelectedObjects.Select(obj => obj as TerminalItem).ToArray();
			if (terminals == null)
				return;

			foreach(var item in terminals)
				item.Broadcasting = true;
		}

		[Action("mnuFocusClick:")]
		void mnuFocusClick(NSObject sender)
		{
			var result = acTerminals.SelectedObjects;
			if(result == null || result.Length == 0)
				return;

			// Only the first selected row is focused; any other selected rows are ignored.
			var terminal = result[0] as ManageTerminalBroadcastWindowController.TerminalItem;
			if(terminal == null)
				return;

			EmbeddedViewManager.FocusEmbeddedView(view => view == terminal.TerminalContainer);
		}
		
		[Action("mnuRemoveFromBroadcastClick:")]
		void mnuRemoveFromBroadcastClick(NSObject sender)
		{
			var terminals = acTerminals.SelectedObjects.Select(obj => obj as TerminalItem).ToArray();
			if (terminals == null)
				return;

			foreach (var item in terminals)
				item.Broadcasting = false;
		}
		#endregion

		void ReleaseDesignerOutlets()
		{
			if (acTerminals != null)
			{
				acTerminals.Dispose();
				acTerminals = null;
			}

			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}

			if (mnuRemoveFromBroadcast != null)
			{
				mnuRemoveFromBroadcast.Dispose();
				mnuRemoveFromBroadcast = null;
			}

			if (mnuAddToBroadcast != null)
			{
				mnuAddToBroadcast.Dispose();
				mnuAddToBroadcast = null;
			}

			if (acTerminalsMenu != null)
			{
				acTerminalsMenu.Dispose();
				acTerminalsMenu = null;
			}

			if (tvTerminals != null)
			{
				tvTerminals.Dispose();
				tvTerminals = null;
			}
		}

		/// <summary>
		/// Reports false when no window is loaded yet, so callers need not check for one.
		/// </summary>
		public bool Visible
		{
			get
			{
				if (Window != null)
					return Window.IsVisible;
				return false;
			}
		}

		public new ManageTerminalBroadcastWindow Window
		{
			get
			{
				return (ManageTerminalBroadcastWindow)base.Window;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.hvHeaderView.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.FrmManageBroadcast_WizardTitle;
		}

		public void Refresh(Dictionary<IEmbeddedContainerView, bool> terminalContainers)
		{
			// The selection is captured before Clear so it can be restored onto the new items that
			// wrap the same containers.
			var selected_terminal_windows = acTerminals.SelectedObjects.Select(obj => obj as TerminalItem).ToArray();
			acTerminals.Clear();

			if (terminalContainers == null)
				return;

			// The index counts rows in the order the keys are added. For example, with keys a, b
			// and c and b selected before, b is found at index 1, so the set becomes {1} and b
			// stays selected.
			uint index = 0;
			var indexes = new NSMutableIndexSet();
			foreach (IEmbeddedContainerView item in terminalContainers.Keys)
			{
				if (selected_terminal_windows != null)
				{
					if (selected_terminal_windows.Select(terminal => terminal.TerminalContainer).Contains(item))
						indexes.Add(index);
				}

				acTerminals.AddObject(new TerminalItem(item as EmbeddedContainerViewController));
				index++;
			}

			// Assigned after every row is added, so each restored index points at an existing row.
			acTerminals.SelectionIndexes = indexes;
		}

		protected override void Initialize()
		{
			base.Initialize();

			// The window starts hidden, so Visible stays false until it is shown elsewhere.
			Window.IsVisible = false;

			// The delegate updates the selection and the menu items each time the table's context
			// menu opens.
			acTerminalsMenu.Delegate = new TerminalsMenuDelegate(this);
		}

		class TerminalItem : NSObject
		{
			private string title;
			private EmbeddedContainerViewController terminalContainer;

			public TerminalItem(EmbeddedContainerViewController terminalContainer)
			{
				// The title is copied once here; the binding that follows keeps it in step with
				// later changes on the container.
				TerminalContainer = terminalContainer;
				this.Title = this.TerminalContainer.Title;
				Bind(new NSString(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(29027)), TerminalContainer, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(29027), ObjectHelper.NSDictionaryEmpty);
			}

			[Export("broadcasting")]
			public bool Broadcasting
			{
				// Nothing is cached on the item, so the value always matches the manager, even
				// when broadcasting is changed from outside this window.
				get
				{
					return TerminalBroadcastManager.IsBroadcasting(TerminalContainer);
				}
				set
				{
					// Wrapping the manager call in will/did change notifications lets key-value
					// observers, such as bound table cells, refresh after the state changes.
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(154719));

					if (value)
						TerminalBroadcastManager.StartBroadcasting(TerminalContainer);
					else
						TerminalBroadcastManager.StopBroadcasting(TerminalContainer);

					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(154719));
				}
			}

			[Export("image")]
			public NSImage Image { get { return TerminalContainer.NativeImage; } }

			public EmbeddedContainerViewController TerminalContainer
			{
				get { return terminalContainer; }
				private set { terminalContainer = value; }
			}

			[Export("title")]
			public string Title
			{
				get
				{
					return title;
				}
				set
				{
					WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(29027));
					title = value;
					DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(29027));
				}
			}

			protected override void Dispose(bool disposing)
			{
				// The binding added in the constructor is removed before the native object is
				// released.
				Unbind(new NSString(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(29027)));

				base.Dispose(disposing);
			}
		}

		class TerminalsMenuDelegate : NSMenuDelegate
		{
			private readonly ManageTerminalBroadcastWindowController controller;

			public TerminalsMenuDelegate(ManageTerminalBroadcastWindowController controller)
			{
				this.controller = controller;
			}

			public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
			{
			}

			public override void MenuWillOpen(NSMenu menu)
			{
				// On a right-click over a row outside the selection, that row alone becomes
				// selected, so the menu acts on what was clicked. A click inside the selection
				// keeps the whole selection.
				if (controller.tvTerminals.ClickedRow >= 0)
				{
					if (!controller.acTerminals.SelectionIndexes.Contains((uint)controller.tvTerminals.ClickedRow))
						controller.acTerminals.SelectionIndex = (nuint)controller.tvTerminals.ClickedRow;
				}

				var terminals = controller.acTerminals.SelectedObjects.Select(obj => obj as TerminalItem).ToArray();
				// With nothing selected, only the add item is shown.
				if (terminals == null || terminals.Length == 0)
				{
					controller.mnuAddToBroadcast.Hidden = false;
					controller.mnuRemoveFromBroadcast.Hidden = true;
					return;
				}

				bool acTerminal_non_broadcasting_terminals = false;
				bool acTerminal_broadcasting_terminals = false;

				// The loop stops as soon as both kinds have been seen. For example, with three
				// rows where the first is broadcasting and the second is not, it ends after two
				// checks.
				for (int i = 0; i < terminals.Length && (!acTerminal_non_broadcasting_terminals || !acTerminal_broadcasting_terminals); i++)
				{
					if (terminals[i].Broadcasting)
						acTerminal_broadcasting_terminals = true;
					else
						acTerminal_non_broadcasting_terminals = true;
				}

				// The add item is hidden when every selected row is already broadcasting, and the
				// remove item when none is, so a mixed selection shows both.
				controller.mnuAddToBroadcast.Hidden = !acTerminal_non_broadcasting_terminals;
				controller.mnuRemoveFromBroadcast.Hidden = !acTerminal_broadcasting_terminals;
			}
		}
	}
}
