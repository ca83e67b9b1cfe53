/*
 * Shows a smart folder on the dashboard as a split view, with an action panel on one side and a
 * tab view with an entries list and an overview on the other. AwakeFromNib builds the panes and
 * tabs and then restores the saved tab, which SaveOptions writes back. Selecting the entries tab
 * runs LoadEntries. In Normal search mode, LoadEntries filters connections by the smart folder's
 * name pattern and tags through SearchConnection, then hands the result to the list controller. A
 * connection change reloads the selected tab only while a smart folder is selected.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;
    using System.Text.RegularExpressions;
    using AppKit;
    using Client;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.Services;
    using Daldevel.Utils;
    using Foundation;

	[Register("DashboardSmartFolderViewController")]
    public class DashboardSmartFolderViewController : BaseDashboardViewController
    {
	    private readonly ActionPanelViewController _actionPanelViewController = new ActionPanelViewController();
        private readonly ConnectionListViewController _connectionListViewController = new ConnectionListViewController(OptionManager.OptionExtension.DashboardSmartFolerViewInfo);

	    public DashboardSmartFolderViewController(IntPtr handle) : base(handle) {}

	    [Export("initWithCoder:")]
	    public DashboardSmartFolderViewController(NSCoder coder) : base(coder) { }

	    public DashboardSmartFolderViewController() : base(Resources.DashboardSmartFolderViewController) { }

	    public new DashboardSmartFolderView View { get { return (DashboardSmartFolderView)base.View; } }

	    /// <summary>
	    /// Each match is a separator, either a curly brace or an ellipsis. Nothing is captured, so
	    /// SearchConnection's pieces are the text between the separators, in the same order as the matches.
	    /// </summary>
	    private static readonly Regex _tagsRegex = new Regex("\\{|…");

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
	    /// Wires the split view delegate, embeds the action panel, configures the entries list and
	    /// adds the two tab pages. Each tab page gets a callback that fills it when it is loaded.
	    /// </summary>
	    public override void AwakeFromNib()
	    {
		    splitView.Delegate = new NSSplitViewDelegate_Detail(this);
		    View.PreventDrawingWithSubViews = false;
		    View.BackgroundColour = NSColor.WindowBackground;
		    rightBox.FillColor = ColorConstants.DashboardDarkBackground;
		    tabView.TranslatesAutoresizingMaskIntoConstraints = false;
		    cvActionPanelContainer.AddSubview(_actionPanelViewController.View);
			_actionPanelViewController.View.ResetConstraintsForEmbedding(cvActionPanelContainer);
		    UIManager.InitializeGroupBoxForDashboard(boxActions, null, false);

		    _connectionListViewController.ShowSubConnectionParentName = true;
		    _connectionListViewController.AllowGroups = true;
		    _connectionListViewController.AllowCredentials = true;
		    _connectionListViewController.BorderType = NSBorderType.BezelBorder;

		    var mnuActionPanelNew = _actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuAddEntry, null);
		    var mnuActionPanelProperties = _actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuProperties, null);

		    // Tab order matters: Entries is index 0 and Overview is index 1, and the saved tab
		    // index refers to this order.
		    tabView.AddTabPage(_connectionListViewController.View, UIResources.gbEntries, Resources.NavAllTemplate, ColorConstants.DashboardBoxBorder, null, TabView_EntriesLoadingView);
			tabView.AddTabPage(overviewPanelView, UIResources.gbOverview, Resources.DescriptionTemplate, ColorConstants.DashboardBoxBorder, null, TabView_OverviewLoadingView);
		    tabView.RefreshButtons();
		    // Called only after both tabs exist, so LoadOptions compares the saved index against
		    // the real tab count.
		    LoadOptions();

		    base.AwakeFromNib();
	    }

	    /// <summary>
	    /// Places the divider 175 points past its minimum position and restores the saved tab.
	    /// </summary>
	    public void LoadOptions()
	    {
		    splitView.SetPositionOfDivider(splitView.MinPositionOfDivider((nint)0) + 175, (nint)0);
		    int index = OptionManager.OptionExtension.DashboardSmartFolderSelectedTab;
		    // An out-of-range saved index falls back to the first tab. For example, a saved index
		    // of 5 with two tabs, or a saved index of -1, selects tab 0.
		    if (OptionManager.OptionExtension.DashboardSmartFolderSelectedTab >= tabView.TabCount || index < 0) index = 0;
		    tabView.SelectedTab = index;
	    }

	    public override void SaveOptions()
	    {
		    OptionManager.OptionExtension.DashboardSmartFolderSelectedTab = tabView.SelectedTab;
	    }

	    public override void ViewWillAppear()
	    {
		    tabView.RefreshButtons();
	    }

	    /// <summary>
	    /// Reloads and refreshes the tab view only while a smart folder is the selected item, then
	    /// lets the base class react.
	    /// </summary>
	    protected override void ConnectionDidChange()
	    {
		    if (IsSmartFolderSelected)
		    {
			    tabView.ReloadSelectedTab();
			    tabView.RefreshButtons();
		    }

		    base.ConnectionDidChange();
	    }

		private void TabView_EntriesLoadingView()
	    {
		    LoadEntries();
	    }

	    /// <summary>
	    /// Only Normal search mode computes a list; in any other mode, null is passed to
	    /// LoadConnections.
	    /// </summary>
	    private void LoadEntries()
        {
            Connection[] connections = null;

            if (ConnectionModel.Connection.SmartFolder.SmartFolderSearchMode == SmartFolderSearchMode.Normal)
            {
                connections = SearchConnection(ConnectionModel.Connection);
            }

            _connectionListViewController.LoadedGroup = ConnectionModel.Connection.Group;
            // Sub-connections are hidden in the list whenever the smart folder does not show them.
            _connectionListViewController.IgnoreSubConnection = !ConnectionModel.Connection.SmartFolder.ShowSubConnections;
            _connectionListViewController.LoadConnections(connections);
        }

		private void TabView_OverviewLoadingView()
	    {
		    LoadConnectionOverview(true);
	    }

		/// <summary>
		/// Search all connection that correspond to the smart folder option
		/// </summary>
		private Connection[] SearchConnection(Connection connection)
		{
			List<Connection> connections;

			// The candidate set includes sub-connections from the current UI engine only when the
			// smart folder asks for them; otherwise it is ConnectionManager.Connections.
			if (connection.SmartFolder.ShowSubConnections)
			{
				connections = Managers.EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections.ToList();
			}
			else
			{
				connections = ConnectionManager.Connections.ToList();
			}

			// With neither a name nor tags set, every candidate connection is returned unfiltered.
			if (string.IsNullOrEmpty(connection.SmartFolder.NameToSearch) && string.IsNullOrEmpty(connection.SmartFolder.TagsToSearch)) return connections.ToArray();

			var connectionToShows = new List<Connection>();

			//SmartFolder Name
			if (!string.IsNullOrEmpty(connection.SmartFolder.NameToSearch))
			{
				// Lowercasing both the pattern and each connection name makes all name matching
				// case-insensitive.
				string nameToSearch = connection.SmartFolder.NameToSearch.ToLowerInvariant();
				nameToSearch = StringUtils.ReduceWhitespace(nameToSearch.Trim());

				var connectionsByName = connections.ToList();

				// Without a separator, the whole pattern is a plain substring test on the
				// connection name.
				if (!(nameToSearch.Contains("{") || nameToSearch.Contains("…")))
				{
					connectionToShows = connectionsByName.Where(cnx => cnx.Name.ToLowerInvariant().Contains(nameToSearch)).ToList();
				}
				else
				{
					// The pieces and separators are evaluated strictly left to right. For
					// "web{prod…db", the pieces are web, prod and db, and the separators are "{"
					// and "…". Pass 1 keeps names containing both web and prod; pass 2 then adds
					// names containing db, giving (web AND prod) OR db. An empty piece, as in
					// "web{", matches every name.
					List<string> valuesToSearch = _tagsRegex.Split(nameToSearch).Select(s => s.Trim()).ToArray().ToList();
					List<string> valuesToFilter = _tagsRegex.Matches(nameToSearch).Cast<Match>().Select(m => m.Value.Trim()).ToArray().ToList();

					if (valuesToSearch.Count == 0) return null;

					for (int i = 1; i < valuesToSearch.Count; i++)
					{
						if (valuesToFilter.Count < i)
						{
							// Only the first pass matches the pair against the full list; later
							// passes narrow the running result, even when it is empty.
							if (i == 1)
							{
								connectionToShows = connectionsByName.Where(cnx => cnx.Name.ToLowerInvariant().Contains(valuesToSearch[i]) && cnx.Name.ToLowerInvariant().Contains(valuesToSearch[i - 1])).ToList();
							}
							else
							{
								connectionToShows = connectionToShows.Where(cnx => cnx.Name.ToLowerInvariant().Contains(valuesToSearch[i])).ToList();
							}
						}
						else if (valuesToFilter[i - 1] == "{")
						{
							if (i == 1)
							{
								// On the first pass, "{" acts as AND: a name must contain both the
								// piece before it and the piece after it.
								connectionToShows = connectionsByName.Where(cnx => cnx.Name.ToLowerInvariant().Contains(valuesToSearch[i]) && cnx.Name.ToLowerInvariant().Contains(valuesToSearch[i - 1])).ToList();
							}
							else
							{
								// On a later pass, "{" narrows everything accumulated so far. For
								// example, "a…b{c" means (a OR b) AND c.
								connectionToShows =
									connectionToShows.Where(cnx => cnx.Name.ToLowerInvariant().Contains(valuesToSearch[i]))
										.ToList();
							}
						}
						else if (valuesToFilter[i - 1] == "…")
						{
							if (i == 1)
							{
								// On the first pass, "…" acts as OR: a name may contain either
								// neighbouring piece.
								connectionToShows =
									connectionsByName.Where(cnx => cnx.Name.ToLowerInvariant().Contains(valuesToSearch[i - 1]) || cnx.Name.ToLowerInvariant().Contains(valuesToSearch[i]))
										.ToList();
							}
							else
							{
								// On a later pass, "…" adds matches from the full candidate list
								// to the running result. Keying by ID keeps a connection that
								// appears on both sides from being listed twice.
								Dictionary<Guid, Connection> dict = connectionToShows.ToDictionary(c => c.ID);
								foreach (Connection cnx in connectionsByName.Where(cnx => cnx.Name.ToLowerInvariant().Contains(valuesToSearch[i])))
								{
									dict[cnx.ID] = cnx;
								}
								connectionToShows = dict.Values.ToList();
							}
						}
					}
				}
			}

			// With only tags set, the tag filter starts from all candidates rather than an empty
			// list.
			if (string.IsNullOrEmpty(connection.SmartFolder.NameToSearch))
			{
				connectionToShows = connections.ToList();
			}

			//SmartFolder Tags
			if (!string.IsNullOrEmpty(connection.SmartFolder.TagsToSearch))
			{
				// Tags are split on single spaces and, unlike the name pattern, are not
				// lowercased.
				string[] tagsArray = connection.SmartFolder.TagsToSearch.Trim().Split(' ').Select(x => x.Trim()).ToArray();
				var connectionsByTags = new List<Connection>();

				foreach (Connection cnx in connectionToShows)
				{
					foreach (string keyword in tagsArray)
					{
						if (cnx.MetaInformation.Keywords.Contains(keyword))
						{
							connectionsByTags.Add(cnx);
							// Stopping at the first matching keyword adds each connection at most
							// once, however many of its keywords match.
							break;
						}
					}
				}

				// The tag filter is applied to the name result, so a connection must pass both the
				// name and tag filters to be shown.
				connectionToShows = connectionsByTags;
			}

			return connectionToShows.ToArray();
		}

	    /// <summary>
	    /// Disposes each designer outlet that is set and then clears its reference.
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

	    private class NSSplitViewDelegate_Detail : NSSplitViewDelegate
	    {
		    private readonly DashboardSmartFolderViewController _controller;

		    public NSSplitViewDelegate_Detail(DashboardSmartFolderViewController controller)
		    {
			    _controller = controller;
		    }

		    /// <summary>
		    /// Returning false for the actions pane keeps its size fixed when the split view
		    /// resizes, so the other pane takes up the change.
		    /// </summary>
		    public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
		    {
			    return !ReferenceEquals(view, _controller.svActionsPane);
		    }
	    }
    }
}
