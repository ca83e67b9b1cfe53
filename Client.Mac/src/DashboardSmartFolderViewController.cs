/*
 * Drives the dashboard page for a smart folder entry. AwakeFromNib wires the split view delegate,
 * embeds the action panel, configures the connection list and adds an entries tab and an overview
 * tab, each with a reload callback. It then restores the saved tab. When the connection changes
 * while a smart folder is selected, the visible tab is reloaded. In server-side search mode, the
 * entries tab gets a list built here by filtering connections by name pattern and then by tags.
 * Otherwise the list receives null.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Managers.OptionManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

#endregion

namespace Daldevel.RemoteDesktopManager
{
	[Register("DashboardSmartFolderViewController")]
	public class DashboardSmartFolderViewController : BaseDashboardViewController
	{
		/// <summary>
		/// Tokenizes the name filter: the tokens are the wildcard operators "*" and "?", and the
		/// text between them is the search terms.
		/// </summary>
		private static readonly Regex regex = new Regex(@"\*|\?");


		private readonly ActionPanelViewController actionPanel = new ActionPanelViewController();

		private readonly ConnectionListViewController connectionList =
			new ConnectionListViewController(OptionManager.OptionExtension.DashboardSmartFolerViewInfo);


		public DashboardSmartFolderViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public DashboardSmartFolderViewController(NSCoder coder) : base(coder)
		{
		}

		public DashboardSmartFolderViewController() : base(EnumUIText.DashboardSmartFolderView)
		{
		}

		[Outlet]
		private NSBox boxActions { get; set; }

		[Outlet]
		private NSView cvActionPanelContainer { get; set; }

		[Outlet]
		private NSBox rightBox { get; set; }

		[Outlet]
		private NSSplitView splitView { get; set; }

		[Outlet]
		private NSView svActionsPane { get; set; }

		[Outlet]
		private DashboardTabView tabView { get; set; }

		/// <summary>
		/// Disposes each designer outlet that is set and clears the property, so a second call
		/// skips outlets already released.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (boxActions != null)
			{
				boxActions.Dispose();
				boxActions = null;
			}

			if (cvActionPanelContainer != null)
			{
				cvActionPanelContainer.Dispose();
				cvActionPanelContainer = null;
			}

			if (rightBox != null)
			{
				rightBox.Dispose();
				rightBox = null;
			}

			if (splitView != null)
			{
				splitView.Dispose();
				splitView = null;
			}

			if (svActionsPane != null)
			{
				svActionsPane.Dispose();
				svActionsPane = null;
			}

			if (tabView != null)
			{
				tabView.Dispose();
				tabView = null;
			}
		}

		/// <summary>
		/// The cast throws InvalidCastException if the base view was loaded as some other NSView
		/// type.
		/// </summary>
		public new DashboardSmartFolderView View => (DashboardSmartFolderView) base.View;


		/// <summary>
		/// Order matters here: both tab pages must exist before RefreshButtons and LoadOptions,
		/// because LoadOptions checks the saved index against TabCount. The base implementation
		/// runs last, after the controls are configured.
		/// </summary>
		public override void AwakeFromNib()
		{
			splitView.Delegate = new DashView(this);

			View.PreventDrawingWithSubViews = false;

			View.BackgroundColour = NSColor.WindowBackground;
			rightBox.FillColor = ColorConstants.DashboardDarkBackground;

			tabView.TranslatesAutoresizingMaskIntoConstraints = false;

			cvActionPanelContainer.AddSubview(actionPanel.View);
			// Resets the action panel's constraints so it is laid out inside the container it was
			// just added to.
			actionPanel.View.ResetConstraintsForEmbedding(cvActionPanelContainer);

			boxActions.CreateTitledBox();

			connectionList.ShowSubConnectionParentName = true;
			connectionList.AllowGroups = true;
			connectionList.AllowCredentials = true;
			connectionList.BorderType = NSBorderType.BezelBorder;


			var btnEntryAdd = actionPanel.Add(MainMenuManager.EditMenuManager.MnuAddEntry);
			var btnEntryProperties = actionPanel.Add(MainMenuManager.EditMenuManager.MnuProperties);

			// The closure is the tab's reload callback, so the entries list is rebuilt by
			// ReloadConnections rather than filled once here.
			tabView.AddTabPage(connectionList.View, UIResources.gbEntries, Resources.NavAllTemplate.Tint(ColorConstants.DashboardBoxBorder),
				ColorConstants.DashboardBoxBorder, null, () => ReloadConnections());

			tabView.AddTabPage(overviewPanelView, UIResources.gbOverview, Resources.DescriptionTemplate.Tint(ColorConstants.DashboardBoxBorder),
				ColorConstants.DashboardBoxBorder, null,
				() => LoadConnectionOverview(true));

			tabView.RefreshButtons();
			LoadOptions();
			base.AwakeFromNib();
		}

		public void LoadOptions()
		{
			// Puts divider 0 at 175 points past its minimum position, so the left pane starts at a
			// fixed width.
			splitView.SetPositionOfDivider(splitView.MinPositionOfDivider(0) + 175, 0);

			var tabIndex = OptionManager.OptionExtension.DashboardSmartFolderSelectedTab;

			// ensure selected tab is visible
			if (OptionManager.OptionExtension.DashboardSmartFolderSelectedTab >= tabView.TabCount || tabIndex < 0)
			{
				// A stored value outside the valid range falls back to the first tab; with two
				// tabs, a saved 5 or -1 both become 0.
				tabIndex = 0;
			}

			tabView.SelectedTab = tabIndex;
		}

		public override void SaveOptions()
		{
			// Persists the selected tab so that LoadOptions can restore it.
			OptionManager.OptionExtension.DashboardSmartFolderSelectedTab = tabView.SelectedTab;
		}

		public override void ViewWillAppear()
		{
			tabView.RefreshButtons();
		}

		protected override void ConnectionDidChange()
		{
			// Nothing is reloaded unless a smart folder is the selected connection.
			if (IsSmartFolderSelected)
			{
				tabView.ReloadSelectedTab();
				tabView.RefreshButtons();
			}

			base.ConnectionDidChange();
		}

		/// <summary>
		/// Picks the candidate set, narrows it by the name filter, then narrows that result by
		/// tags, so name and tags combine as AND.
		/// </summary>
		private Connection[] FindSmartFolderConnectionsToLoad(Connection c)
		{
			List<Connection> connections;

			// ShowSubConnections decides whether sub-connections are among the candidates.
			if (c.SmartFolder.ShowSubConnections)
			{
				connections = EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.ToList();
			}
			else
			{
				connections = ConnectionManager.Connections.ToList();
			}

			if (string.IsNullOrEmpty(c.SmartFolder.NameToSearch) && string.IsNullOrEmpty(c.SmartFolder.TagsToSearch))
			{
				return connections.ToArray();
			}

			var filteredConnections = new List<Connection>();

			if (!string.IsNullOrEmpty(c.SmartFolder.NameToSearch))
			{
				var filter = c.SmartFolder.NameToSearch.ToLowerInvariant();

				filter = StringUtils.ReduceWhitespace(filter.Trim());

				var serverSideSearchConnections = connections.ToList();

				// Without wildcard operators, the filter is a plain case-insensitive substring
				// test on the name.
				if (!filter.Contains("*") && !filter.Contains("?"))
				{
					filteredConnections = serverSideSearchConnections.Where(x => x.Name.ToLowerInvariant().Contains(filter)).ToList();
				}
				else
				{
					// Split yields the terms and Matches yields the operators between them, in
					// order. For "web*prod?db" the terms are web, prod, db and the operators are
					// *, ?. Step 1 keeps names containing both prod and web. Step 2 adds every
					// candidate containing db. So * acts as AND with the previous result and ? as
					// OR.
					var commands = regex.Split(filter).Select(x => x.Trim()).ToArray();
					var matches = regex.Matches(filter).Cast<Match>().Select(m => m.Value.Trim()).ToArray();

					if (commands.Length == 0)
					{
						return null;
					}

					for (int i = 1; i < commands.Length; i++)
					{
						if (matches.Length < i)
						{
							if (i == 1)
							{
								// ToList runs the query at once, while i still has this
								// iteration's value; a deferred query would read a later i from
								// the shared loop variable.
								filteredConnections = serverSideSearchConnections.Where(x => x.Name.ToLowerInvariant().Contains(commands[i]) &&
									x.Name.ToLowerInvariant().Contains(commands[i - 1])).ToList();
								continue;
							}

							filteredConnections = filteredConnections.Where(x => x.Name.ToLowerInvariant().Contains(commands[i])).ToList();
							continue;
						}

						if (matches[i - 1] == "*")
						{
							if (i == 1)
							{
								// A trailing operator leaves an empty last term: "web*" gives web
								// and "", and since every name contains "", this keeps the names
								// containing web.
								filteredConnections = serverSideSearchConnections.Where(x => x.Name.ToLowerInvariant().Contains(commands[i]) &&
									x.Name.ToLowerInvariant().Contains(commands[i - 1])).ToList();
								continue;
							}

							filteredConnections = filteredConnections.Where(x => x.Name.ToLowerInvariant().Contains(commands[i])).ToList();
							continue;
						}

						if (matches[i - 1] == "?")
						{
							if (i == 1)
							{
								filteredConnections = serverSideSearchConnections.Where(x => x.Name.ToLowerInvariant().Contains(commands[i]) ||
									x.Name.ToLowerInvariant().Contains(commands[i - 1])).ToList();
								continue;
							}

							// Keying by ID merges the new matches into the earlier result without
							// adding a connection twice.
							var dictionary = filteredConnections.ToDictionary(x => x.ID);

							foreach (var item in serverSideSearchConnections.Where(x => x.Name.ToLowerInvariant().Contains(commands[i])))
							{
								dictionary[item.ID] = item;
							}

							filteredConnections = dictionary.Values.ToList();
						}
					}
				}
			}

			// if there was no name to search by, we start the search by tags from all the connections
			if (string.IsNullOrEmpty(c.SmartFolder.NameToSearch))
			{
				filteredConnections = connections.ToList();
			}

			// Tags are split on single spaces, and a connection is kept when its keywords contain
			// any one tag; the break stops it from being added once per matching tag.
			if (!string.IsNullOrEmpty(c.SmartFolder.TagsToSearch))
			{
				var filterKeywords = c.SmartFolder.TagsToSearch.Trim().Split(' ').Select(x => x.Trim()).ToArray();
				var resultConnections = new List<Connection>();

				foreach (var con in filteredConnections)
				{
					foreach (var keyword in filterKeywords)
					{
						if (con.MetaInformation.Keywords.Contains(keyword))
						{
							resultConnections.Add(con);
							break;
						}
					}
				}

				filteredConnections = resultConnections;
			}

			return filteredConnections.ToArray();
		}

		private void ReloadConnections()
		{
			Connection[] connections = null;

			// Only server-side mode computes the list here; in any other mode connections stays
			// null when handed to the list.
			if (ConnectionModel.Connection.SmartFolder.SmartFolderSearchMode == SmartFolderSearchMode.ServerSide)
			{
				connections = FindSmartFolderConnectionsToLoad(ConnectionModel.Connection);
			}

			connectionList.LoadedGroup = ConnectionModel.Connection.Group;
			// Sub-connections are hidden in the list exactly when the smart folder does not show
			// them.
			connectionList.IgnoreSubConnection = !ConnectionModel.Connection.SmartFolder.ShowSubConnections;
			connectionList.LoadConnections(connections);
		}

		/// <summary>
		/// Split view delegate that returns false for the actions pane from ShouldAdjustSize, so
		/// that pane keeps its size while the split view resizes and the other panes take up the
		/// change.
		/// </summary>
		private class DashView : NSSplitViewDelegate
		{
			private readonly DashboardSmartFolderViewController controller;

			public DashView(DashboardSmartFolderViewController controller)
			{
				this.controller = controller;
			}

			public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
			{
				return !ReferenceEquals(view, controller.svActionsPane);
			}
		}
	}
}
