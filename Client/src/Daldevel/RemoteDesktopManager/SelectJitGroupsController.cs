/*
 * Lets the user pick JIT groups from the directory behind a PAM provider connection and turns the
 * checked ones into PamJitGroup objects. LoadView builds a grid with instructions, a search field
 * with a Select All button, and a four-column table. It then loads groups on a background task,
 * using either the OU browse call for Active Directory or the Azure AD call, depending on the
 * provider's PAM type. allGroups holds every loaded item and filteredGroups holds the subset the
 * table shows. Callers invoke CollectSelectedGroupsIfNeeded and then read SelectedGroups.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager;

public class SelectJitGroupsController : Client.BaseViewController
{
	private readonly List<GroupItem> allGroups = [];
	private readonly Connection connection;
	/// <summary>
	/// Holds the ExternalIds of the groups passed in. Loaded items whose ExternalId matches one of
	/// these start out checked.
	/// </summary>
	private readonly List<string> currentlySelectedExternalIds;
	private readonly ConnectionEngine engine;
	private UISearchFieldCell? searchFieldCell;
	private UIButtonCell? selectAllButtonCell;
	private NSTableView? tableView;
	/// <summary>
	/// Replaced, not edited, on each search or reload. It shares GroupItem objects with allGroups,
	/// so a check made in a filtered view is also seen by CollectSelectedGroups.
	/// </summary>
	private List<GroupItem> filteredGroups = [];

	public List<PamJitGroup> SelectedGroups { get; } = [];

	public SelectJitGroupsController(ConnectionEngine engine, Connection connection,
		List<PamJitGroup> currentlySelected)
	{
		this.engine = engine;
		this.connection = connection;
		currentlySelectedExternalIds = currentlySelected.Select(g => g.ExternalId).ToList();
	}

	/// <summary>
	/// SelectedGroups is rebuilt on each call, so calling this again after more changes leaves no
	/// duplicates.
	/// </summary>
	public void CollectSelectedGroupsIfNeeded()
	{
		CollectSelectedGroups();
	}

	public override void LoadView()
	{
		base.LoadView();

		BuildUIGrid();

		// Loading runs off the main thread. LoadGroupsAsync reports its own failures, and this
		// catch shows anything that still escapes it.
		Task.Run(async () =>
		{
			try
			{
				await LoadGroupsAsync();
			}
			catch (Exception ex)
			{
				InvokeOnMainThread(() =>
				{
					UIManager.ShowErrorMessage("Failed to load groups: " + ex.Message);
				});
			}
		});
	}

	private void BuildUIGrid()
	{
		var grid = new UIGrid.UIGrid(nameof(SelectJitGroupsController));
		var box = grid.CreateBox();

		var instructionsCell = new UIMultiLineLabelCell(
			"Select Active Directory or Azure AD groups to authorize for JIT elevation", 660, 25f);
		NSFont? font11 = NSFont.SystemFontOfSize(11);
		if (font11 is not null)
		{
			instructionsCell.NativeLabel.Font = font11;
		}

		box.CreateRow(25f, instructionsCell);

		var searchSelectAllContainer = new NSView(new CGRect(0, 0, 660, 24));

		searchFieldCell = new UISearchFieldCell(UIResources.lblSearch ?? "Search groups...", 560f);
		searchFieldCell.NativeSearchField.Frame = new CGRect(0, 0, 560, 22);
		searchFieldCell.NativeSearchField.Changed += OnSearchChanged;
		searchSelectAllContainer.AddSubview(searchFieldCell.NativeSearchField);

		selectAllButtonCell = new UIButtonCell(UIResources.lblSelectAll ?? "Select All", 90f);
		selectAllButtonCell.NativeButton.Frame = new CGRect(570, 0, 90, 24);
		selectAllButtonCell.NativeButton.Activated += OnSelectAllClicked;
		searchSelectAllContainer.AddSubview(selectAllButtonCell.NativeButton);

		var searchSelectAllCell = new UICustomViewCell(660f, 32f, searchSelectAllContainer);
		box.CreateRow(32f, searchSelectAllCell);

		tableView = new NSTableView
		{
			AllowsMultipleSelection = false,
			UsesAlternatingRowBackgroundColors = true,
			HeaderView = new NSTableHeaderView()
		};

		// The identifiers Check, Name, Type and Description are the strings GroupsTableDelegate
		// compares to decide what each cell shows.
		var checkColumn = new NSTableColumn("Check")
		{
			Title = string.Empty,
			Width = 30,
			MinWidth = 30,
			MaxWidth = 30
		};
		tableView.AddColumn(checkColumn);

		var nameColumn = new NSTableColumn("Name")
		{
			Title = UIResources.lblName ?? "Name",
			Width = 200,
			MinWidth = 150
		};
		tableView.AddColumn(nameColumn);

		var typeColumn = new NSTableColumn("Type")
		{
			Title = UIResources.lblType ?? "Type",
			Width = 120,
			MinWidth = 80
		};
		tableView.AddColumn(typeColumn);

		var descriptionColumn = new NSTableColumn("Description")
		{
			Title = UIResources.lblDescription ?? "Description",
			Width = 300,
			MinWidth = 150
		};
		tableView.AddColumn(descriptionColumn);

		tableView.Delegate = new GroupsTableDelegate(this);
		tableView.DataSource = new GroupsTableDataSource(this);

		var scrollView = new NSScrollView
		{
			Frame = new CGRect(0, 0, 660, 400),
			DocumentView = tableView,
			HasVerticalScroller = true,
			HasHorizontalScroller = true,
			BorderType = NSBorderType.BezelBorder
		};

		var tableCell = new UICustomViewCell(660f, 400f, scrollView);
		box.CreateRow(400f, tableCell);

		grid.EmbedUnder(View);
	}

	private void CollectSelectedGroups()
	{
		// Iterates allGroups, not filteredGroups, so checked groups hidden by the current search
		// are still returned.
		SelectedGroups.Clear();

		foreach (var item in allGroups.Where(g => g.IsChecked))
		{
			var jitGroup = new PamJitGroup
			{
				Name = item.Name,
				DisplayName = item.Name,
				Detail = item.Description ?? string.Empty,
				ExternalId = item.ExternalId
			};
			SelectedGroups.Add(jitGroup);
		}
	}

	private async Task LoadADGroupsAsync()
	{
		var parameters = new Server.ApiWrapper.Models.BrowseOUParameters
		{
			StartingContainer = string.Empty,
			PamProviderId = connection.ID.ToString(),
			OptionalTypesString = "[3]"
		};

		var results = await engine.DataSource.Pam.BrowseOus(parameters, connection);

		foreach (var obj in results)
		{
			// AD items use the SID as ExternalId and the DN as description, so the search also
			// matches on the DN.
			var item = new GroupItem
			{
				Name = obj.DisplayName,
				Type = "Security Group",
				Description = obj.DN,
				ExternalId = obj.Sid,
				IsChecked = currentlySelectedExternalIds.Contains(obj.Sid)
			};
			// Each item is appended on the main thread, so allGroups is never changed from the
			// background task. The table is refreshed only once, after every item has been queued.
			InvokeOnMainThread(() => allGroups.Add(item));
		}
	}

	private async Task LoadAzureADGroupsAsync()
	{
		var azureGroups = await engine.DataSource.Pam.GetAzureAdGroups(connection);

		// A null or empty result leaves the list empty, and the caller still refreshes the table.
		if (azureGroups is null || azureGroups.Length == 0)
		{
			return;
		}

		foreach (var group in azureGroups)
		{
			var item = new GroupItem
			{
				Name = group.Name,
				Type = "Azure AD Group",
				Description = group.ID,
				ExternalId = group.ID,
				IsChecked = currentlySelectedExternalIds.Contains(group.ID)
			};
			InvokeOnMainThread(() => allGroups.Add(item));
		}
	}

	private async Task LoadGroupsAsync()
	{
		// Clears the list on the main thread before the refresh below empties
		// the table.
		InvokeOnMainThread(() =>
		{
			allGroups.Clear();
			filteredGroups = new List<GroupItem>(allGroups);
			tableView?.ReloadData();
		});

		// After the clear, a missing connection simply leaves the table empty, with no error
		// shown.
		if (connection is null)
		{
			return;
		}

		try
		{
			// Only ActiveDirectory and AzureAD load anything. Any other PAM type ends with an
			// empty table.
			var pamType = connection.PAMProvider.PamType;

			if (pamType == PamConnectionType.ActiveDirectory)
			{
				await LoadADGroupsAsync();
			}
			else if (pamType == PamConnectionType.AzureAD)
			{
				await LoadAzureADGroupsAsync();
			}

			InvokeOnMainThread(() =>
			{
				filteredGroups = new List<GroupItem>(allGroups);
				tableView?.ReloadData();
			});
		}
		catch (Exception ex)
		{
			InvokeOnMainThread(() =>
			{
				UIManager.ShowErrorMessage("Failed to load groups: " + ex.Message);
			});
		}
	}

	private void OnSearchChanged(object? sender, EventArgs e)
	{
		// Matching is a case-insensitive substring test on the name or the description. For
		// example, "adm" matches "Domain Admins". Blank or whitespace-only text shows every group.
		var searchText = searchFieldCell?.NativeSearchField?.StringValue?.ToLowerInvariant() ?? string.Empty;

		filteredGroups = string.IsNullOrWhiteSpace(searchText)
			? new List<GroupItem>(allGroups)
			: allGroups.Where(g =>
					g.Name.ToLowerInvariant().Contains(searchText) ||
					(g.Description?.ToLowerInvariant().Contains(searchText) ?? false))
				.ToList();

		tableView?.ReloadData();
	}

	private void OnSelectAllClicked(object? sender, EventArgs e)
	{
		// Only visible rows are toggled. If every visible group is checked, all are cleared;
		// otherwise all are checked, so 2 of 3 checked becomes 3 of 3. With no visible rows, All
		// returns true and the loop changes nothing.
		var allSelected = filteredGroups.All(g => g.IsChecked);

		foreach (var group in filteredGroups)
		{
			group.IsChecked = !allSelected;
		}

		tableView?.ReloadData();
	}

	private class GroupItem
	{
		public bool IsChecked { get; set; }
		public string Name { get; set; } = string.Empty;
		public string Type { get; set; } = string.Empty;
		public string? Description { get; set; }
		public string ExternalId { get; set; } = string.Empty;
	}

	private class GroupsTableDataSource : NSTableViewDataSource
	{
		private readonly SelectJitGroupsController controller;

		public GroupsTableDataSource(SelectJitGroupsController controller)
		{
			this.controller = controller;
		}

		public override nint GetRowCount(NSTableView tableView)
		{
			return controller.filteredGroups.Count;
		}
	}

	private class GroupsTableDelegate : NSTableViewDelegate
	{
		private readonly SelectJitGroupsController controller;

		public GroupsTableDelegate(SelectJitGroupsController controller)
		{
			this.controller = controller;
		}

		public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
		{
			// Rows outside filteredGroups get a blank view instead of causing an index exception.
			if (row < 0 || row >= controller.filteredGroups.Count)
			{
				return new NSView();
			}

			var group = controller.filteredGroups[(int)row];

			if (tableColumn.Identifier == "Check")
			{
				// A new checkbox is created on every call. Its handler captures the GroupItem
				// itself, so a toggle writes straight to the shared item rather than going through
				// the row index.
				var checkbox = new NSButton
				{
					Title = string.Empty,
					State = group.IsChecked ? NSCellStateValue.On : NSCellStateValue.Off,
					Tag = row
				};
				checkbox.SetButtonType(NSButtonType.Switch);
				checkbox.Activated += (_, _) =>
				{
					group.IsChecked = checkbox.State == NSCellStateValue.On;
				};
				return checkbox;
			}

			// Name, Type and Description all use this read-only label. An unrecognized column
			// identifier gets it left empty.
			var textField = new NSTextField
			{
				Editable = false,
				Bordered = false,
				DrawsBackground = false
			};

			if (tableColumn.Identifier == "Name")
			{
				textField.StringValue = group.Name;
				NSFont? boldFont = NSFont.BoldSystemFontOfSize(12);
				if (boldFont is not null)
				{
					textField.Font = boldFont;
				}
			}
			else if (tableColumn.Identifier == "Type")
			{
				textField.StringValue = group.Type;
			}
			else if (tableColumn.Identifier == "Description")
			{
				textField.StringValue = group.Description ?? string.Empty;
				NSFont? font11 = NSFont.SystemFontOfSize(11);
				if (font11 is not null)
				{
					textField.Font = font11;
				}
				textField.TextColor = NSColor.Gray;
			}

			return textField;
		}
	}
}
