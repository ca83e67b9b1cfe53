/*
 * Runs the advanced connection search dialog. Each search row pairs a field-type combo box with a
 * box to its right, and that box holds the editor view for the chosen field. Picking a type in a
 * combo rebuilds that row's view through OnSearchFieldChange and ShowSearchFields. Search reads
 * every row and option into a SearchItemParameters, runs AdvancedSearchManager.Search, can add
 * children and parents, and fills the list view. Saved searches are kept in
 * currentSearchItemParameters, and the modified flag adds a "*" to the shown name. The window
 * registers with OptionChangeManager and takes "ItemChanged" and "EnterPressed" signals through
 * DispatchSignal.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.Controls.SearchItemTypes;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using GLib;
using Gtk;
using Object = GLib.Object;
using ConnectionListView = Client.Views.Controls.ConnectionListView;
using SearchItemBoolView = Client.Views.Controls.SearchItemTypes.SearchItemBoolView;
using SearchItemDateTimeView = Client.Views.Controls.SearchItemTypes.SearchItemDateTimeView;
using SearchItemKeywordView = Client.Views.Controls.SearchItemTypes.SearchItemKeywordView;
using SearchItemTextView = Client.Views.Controls.SearchItemTypes.SearchItemTextView;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Search
{
	public class AdvancedSearchWindow : Dialog, IOptionChangeDispatcher
	{
		#region Constants

		/// <summary>
		/// Column layout shared by every combo store: column 0 holds the display text and column 1
		/// holds the enum value, which the Current* getters read.
		/// </summary>
		private const int COMBOBOX_COLUMN_NAME = 0;
		private const int COMBOBOX_COLUMN_VALUE = 1;

		private const string PREFIX_CBSEARCHFIELD = "cbSearchField";
		/// <summary>
		/// Name given to boxes built by AddSearchBox; for example, with itemCount 4 the new box is
		/// "boxSearchField4", following the builder's boxSearchField0..3.
		/// </summary>
		private const string PREFIX_BOXSEARCHFIELD = "boxSearchField";

		#endregion

		#region Variables

		/// <summary>
		/// Highest row index, not the row count: the builder supplies rows 0..3, so it starts at 3.
		/// The rule combos.Count == itemCount + 1 holds because AddSearchBox raises both together,
		/// and SaveSearchItemParametersFromControls loops i &lt;= itemCount.
		/// </summary>
		private int itemCount = 3;

		/// <summary>
		/// Maps each search-field combo to the box that hosts its view. Row positions come from the
		/// dictionary's enumeration order through ElementAt, ElementAtOrDefault and Keys.IndexOf.
		/// </summary>
		private readonly Dictionary<ComboBox, Box> combos;

		/// <summary>
		/// Search that was last loaded, saved or snapshotted on close; null means no named search,
		/// which hides the loaded-search label.
		/// </summary>
		private SearchItemParameters currentSearchItemParameters;

		/// <summary>
		/// True once a loaded search has been changed since it was last named or saved; it adds the
		/// "*" after the name.
		/// </summary>
		private bool modified;
		private int resultCount;
		private bool searchExecuted;

#pragma warning disable 649
		[Builder.Object]
		private readonly Grid gridSearch;
		[Builder.Object]
		private readonly Grid gridSettings;
		[Builder.Object]
		private readonly Box boxSearchField0;
		[Builder.Object]
		private readonly Box boxSearchField1;
		[Builder.Object]
		private readonly Box boxSearchField2;
		[Builder.Object]
		private readonly Box boxSearchField3;
		[Builder.Object]
		private readonly Box boxSearchLabel;
		[Builder.Object]
		private readonly Label lblLoadedSearch;
		[Builder.Object]
		private readonly Label lblLoadedSearchName;
		[Builder.Object]
		private readonly Label lblCount;
		[Builder.Object]
		private readonly CheckButton chkHideDuplicates;
		[Builder.Object]
		private readonly CheckButton chkShowSubConnections;
		[Builder.Object]
		private readonly CheckButton chkShowParentConnection;
		[Builder.Object]
		private readonly Button butLoad;
		[Builder.Object]
		private readonly Button butSave;
		[Builder.Object]
		private readonly Button butSaveAs;
		[Builder.Object]
		private readonly Button butExport;
		[Builder.Object]
		private readonly Button butSearch;
		[Builder.Object]
		private readonly Button butSelectInNavigationPane;
		[Builder.Object]
		private readonly ComboBox cbSearchField0;
		[Builder.Object]
		private readonly ComboBox cbSearchField1;
		[Builder.Object]
		private readonly ComboBox cbSearchField2;
		[Builder.Object]
		private readonly ComboBox cbSearchField3;
		[Builder.Object]
		private readonly ComboBox cbSubConnectionsOption;
		[Builder.Object]
		private readonly ComboBox cbConnectionExportType;
		[Builder.Object]
		private readonly ComboBox cbLogicalOperator;
		[Builder.Object]
		private readonly ListStore storeSearchField0;
		[Builder.Object]
		private readonly ListStore storeSearchField1;
		[Builder.Object]
		private readonly ListStore storeSearchField2;
		[Builder.Object]
		private readonly ListStore storeSearchField3;
		[Builder.Object]
		private readonly ListStore storeSubConnectionsOption;
		[Builder.Object]
		private readonly ListStore storeConnectionExportType;
		[Builder.Object]
		private readonly ListStore storeLogicalOperator;
#pragma warning restore 649


		#endregion

		#region Properties

		public ConnectionListView ConnectionListView { get; }

		/// <summary>
		/// Engine used for searching, building search views and the admin check; Search reloads it
		/// from EngineCurrencyManager when null.
		/// </summary>
		public ConnectionEngine Engine { get; set; }

		public bool IsReady { get; set; }

		#region Data

		/// <summary>
		/// Expanded results of the last Search, used by OnExport; null until a search runs.
		/// </summary>
		protected Connection[] CurrentConnections { get; private set; }

		#endregion

		#region Grid content

		/// <summary>
		/// The getter reads the value column of the active row and falls back to the enum default
		/// when no row is active. The setter walks the store and activates the first row whose
		/// value matches; returning true stops the walk, and when nothing matches the selection is
		/// left as it was.
		/// </summary>
		private ConnectionExportType CurrentConnectionExportType
		{
			get
			{
				if (this.cbConnectionExportType.GetActiveIter(out var iter))
				{
					return (ConnectionExportType)this.storeConnectionExportType.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return default;
			}
			set
			{
				this.storeConnectionExportType.Foreach((model, path, iter) =>
				{
					if (!(model.GetValue(iter, 1) is ConnectionExportType currentValue))
					{
						return false;
					}

					if (currentValue != value)
					{
						return false;
					}

					this.cbConnectionExportType.SetActiveIter(iter);
					return true;
				});
			}
		}

		/// <summary>
		/// Same read and select pattern as CurrentConnectionExportType, applied to the
		/// sub-connection mode combo.
		/// </summary>
		private SearchItemSubConnectionMode CurrentSubConnectionsOption
		{
			get
			{
				if (this.cbSubConnectionsOption.GetActiveIter(out var iter))
				{
					return (SearchItemSubConnectionMode)this.storeSubConnectionsOption.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return default;
			}
			set
			{
				this.storeSubConnectionsOption.Foreach((model, path, iter) =>
				{
					if (!(model.GetValue(iter, 1) is SearchItemSubConnectionMode currentValue))
					{
						return false;
					}

					if (currentValue != value)
					{
						return false;
					}

					this.cbSubConnectionsOption.SetActiveIter(iter);
					return true;
				});
			}
		}

		/// <summary>
		/// Same read and select pattern, applied to the logical-operator combo, which LoadComboBox
		/// fills without the None value.
		/// </summary>
		private SearchItemLogicalOperator CurrentLogicalOperator
		{
			get
			{
				if (this.cbLogicalOperator.GetActiveIter(out var iter))
				{
					return (SearchItemLogicalOperator)this.storeLogicalOperator.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return default;
			}
			set
			{
				this.storeLogicalOperator.Foreach((model, path, iter) =>
				{
					if (!(model.GetValue(iter, 1) is SearchItemLogicalOperator currentValue))
					{
						return false;
					}

					if (currentValue != value)
					{
						return false;
					}

					this.cbLogicalOperator.SetActiveIter(iter);
					return true;
				});
			}
		}

		#endregion

		#endregion

		#region Constructors

		/// <summary>
		/// The ready signal is sent only after the private constructor has registered the
		/// dispatcher and set up every control.
		/// </summary>
		public AdvancedSearchWindow() : this(BuilderHelper.CreateBuilder())
		{
			OptionChangeManager.SignalDispatcherReady(this);
		}

		/// <summary>
		/// The dialog widget is the builder object named "AdvancedSearchWindow". Autoconnect has to
		/// run first so that the Builder.Object fields are set before anything below uses them.
		/// </summary>
		private AdvancedSearchWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(AdvancedSearchWindow)))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			OptionChangeManager.RegisterDispatcher(this);

			// Set before LoadOptions, because LoadComboBox reads Engine.IsAdminOrVaultOwner.
			this.Engine = EngineCurrencyManager.CurrentUIEngine;

			// Undoes the registration above so that a destroyed window gets no more option
			// signals.
			this.Destroyed += (sender, args) =>
			{
				OptionChangeManager.UnregisterDispatcher(this);
			};

			this.ConnectionListView = new ConnectionListView(builder.GetRawOwnedObject("tvConnectionGrid"));
			this.ConnectionListView.OnDoubleClick += this.OnDoubleClick;
			this.ConnectionListView.OnRightClick += this.OnRightClick;
			this.ConnectionListView.UseOptionFilter = false;
			this.ConnectionListView.ConnectionSourceContext = ConnectionSourceContext.Search;
			// The list shows search results without the navigation option filter or sub-connection
			// expansion; Search adds children itself when asked to.
			this.ConnectionListView.IgnoreSubConnection = true;


			// Built after Autoconnect so the fields are non-null; the insertion order fixes rows 0
			// to 3.
			this.combos = new Dictionary<ComboBox, Box>()
			{
				{this.cbSearchField0, this.boxSearchField0},
				{this.cbSearchField1, this.boxSearchField1},
				{this.cbSearchField2, this.boxSearchField2},
				{this.cbSearchField3, this.boxSearchField3},
			};

			// At construction currentSearchItemParameters is null, so this only fills the combo
			// lists.
			this.LoadOptions();

			// Configure controls state
			this.SetControlStates();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Reruns the search so the results follow the new view mode.
		/// </summary>
		public void ChangedViewMode()
		{
			this.Search();
		}

		/// <summary>
		/// Does nothing without a loaded search or when already marked, so the "*" is added only
		/// once.
		/// </summary>
		public void SaveSearchItemParametersModified()
		{
			if (this.currentSearchItemParameters == null)
			{
				return;
			}

			if (this.modified)
			{
				return;
			}

			this.modified = true;

			this.lblLoadedSearchName.Text = this.currentSearchItemParameters.Name + "*";
		}

		public void Search()
		{
			// The search always uses what the controls show right now, not the saved copy.
			var searchItemParameters = this.SaveSearchItemParametersFromControls();

			if (this.Engine == null)
			{
				this.Engine = EngineCurrencyManager.CurrentUIEngine;
			}

			UIManager.ShowWaitProgress(MsgResources.Searching);

			var searchResults =
				AdvancedSearchManager.Search(searchItemParameters, null, this.Engine)
					.ToList();

			// The loop walks a snapshot of the results, so children and parents added here are not
			// expanded again. A parent is added only when it is not already listed.
			foreach (var connection in searchResults.ToArray())
			{
				// For example, a result with two children grows the list by two. Because Contains
				// checks the growing list, a parent shared by several results is added only once.
				if (searchItemParameters.ShowSubConnections
				    && connection.HasChildrenLegacy)
				{
					searchResults.AddRange(connection.GetChildrenSorted());
				}

				if (searchItemParameters.ShowParentConnection
				    && connection.ParentLegacy != null
				    && !searchResults.Contains(connection.ParentLegacy))
				{
					searchResults.Add(connection.ParentLegacy);
				}
			}

			UIManager.HideWaitProgress();

			// Keeps the expanded list, parents and children included, for export; LoadResults is
			// given its own array.
			this.CurrentConnections = searchResults.ToArray();

			this.LoadResults(searchResults.ToArray());
		}
		
		/// <summary>
		/// A null engine keeps the current one; either way the search reruns.
		/// </summary>
		public void RefreshData(ConnectionEngine engine = null)
		{
			if (engine != null)
			{
				this.Engine = engine;
			}

			Search();
		}

		/// <summary>
		/// The first row in dictionary order gets complete-token search and the others get none.
		/// OnSearchFieldChange is called for each row so its view is rebuilt at once. The value 0
		/// selects the row whose value is the enum's zero value, if that value is listed.
		/// </summary>
		public void ResetCombobox()
		{
			bool first = true;
			foreach(var kvp in this.combos)
			{
				ComboBox comboBox = kvp.Key;
				comboBox.SetValue(first ? SearchItemType.CompleteTokenSearch : SearchItemType.NoSearchItem);
				this.OnSearchFieldChange(comboBox, EventArgs.Empty);
				first = false;
			}

			this.CurrentSubConnectionsOption = 0;
			this.CurrentConnectionExportType = ConnectionExportType.CsvStructured;
			this.CurrentLogicalOperator = 0;
		}

		#endregion

		#region Private Method

		/// <summary>
		/// Only the two names below are handled, and only when option is a bool; its value is
		/// ignored and other names are dropped.
		/// </summary>
		private void OptionChanged(string optionName, object option)
		{
			switch (optionName)
			{
				case "ItemChanged":
					if (option is bool)
					{
						this.SaveSearchItemParametersModified();
					}

					break;
				case "EnterPressed":
					if (option is bool)
					{
						this.Search();
					}

					break;
			}
		}

		/// <summary>
		/// Adds one row after the existing ones: itemCount is raised, the new box is named from it,
		/// and the combo is recorded in combos. For a user who is not admin or vault owner, a
		/// PasswordStrength request returns before anything is attached to the grid or listed, but
		/// the combos entry and the raised itemCount stay.
		/// </summary>
		private void AddSearchBox(SearchItemType searchItemType = SearchItemType.NoSearchItem)
		{
			this.itemCount += 1;

			var box = new Box(Orientation.Horizontal, 5)
			{
				Name = PREFIX_BOXSEARCHFIELD + this.itemCount,
				Visible = true
			};

			ComboBox comboBox = this.CreateSearchComboBox();
			this.combos.Add(comboBox, box);

			var except = new List<SearchItemType>();

			if (!this.Engine.IsAdminOrVaultOwner)
			{
				except.Add(SearchItemType.PasswordStrength);
				if (searchItemType == SearchItemType.PasswordStrength)
				{
					return;
				}
			}

			this.gridSearch.Add(comboBox);
			// The box sits one cell to the right of its combo, matching the builder rows.
			this.gridSearch.AttachNextTo(box, comboBox, PositionType.Right, 1, 1);

			// Fills the combo with the requested type preselected and any excluded types left out.
			comboBox.PopulateLocalized(t => t == searchItemType, except.ToArray());

			this.SetControlStates();
		}

		/// <summary>
		/// LoadResults with an empty array marks the search as run and sets the count to 0; the
		/// label text is then blanked.
		/// </summary>
		private void ClearResults()
		{
			this.LoadResults(Array.Empty<Connection>());
			this.lblCount.Text = string.Empty;
		}
		
		/// <summary>
		/// Builds a combo with the same two-column store layout as the builder rows. Its Changed
		/// event goes to OnSearchFieldChange, so picking a type rebuilds the row's view.
		/// </summary>
		private ComboBox CreateSearchComboBox()
		{
			var store = new ListStore(typeof(string), typeof(SearchItemType));

			var cbox = new ComboBox(store);

			var cell = new CellRendererText();

			cbox.Visible = true;
			cbox.Valign = Align.Start;

			cbox.PackStart(cell, true);
			cbox.AddAttribute(cell, "text", COMBOBOX_COLUMN_NAME);
			cbox.Changed += this.OnSearchFieldChange;

			return cbox;
		}

		
		/// <summary>
		/// The row's view is the first child of its box. The result is null when the box is empty
		/// or that child is not a BaseSearchItemView; a combo missing from combos makes the indexer
		/// throw.
		/// </summary>
		private BaseSearchItemView GetSearchFrame(ComboBox comboBox)
		{
			var box = this.combos[comboBox];
			if (box == null || box.Children.Length == 0)
			{
				return null;
			}

			return box.Children[0] as BaseSearchItemView;
		}

		private void SetSearchItemType(ComboBox comboBox, SearchItemType newSearchItemType)
		{
			comboBox.Model?.Foreach((model, path, iter) =>
			{
				if (!(model.GetValue(iter, 1) is SearchItemType currentValue))
				{
					return false;
				}

				if (currentValue != newSearchItemType)
				{
					return false;
				}

				comboBox.SetActiveIter(iter);
				return true;
			});
		}

		/// <summary>
		/// The stores are cleared first, so a second run from OnLoad does not duplicate rows.
		/// </summary>
		private void LoadComboBox()
		{
			this.storeSearchField0.Clear();
			this.storeSearchField1.Clear();
			this.storeSearchField2.Clear();
			this.storeSearchField3.Clear();
			storeSubConnectionsOption.Clear();
			this.storeConnectionExportType.Clear();
			this.storeLogicalOperator.Clear();

			this.cbSubConnectionsOption.PopulateLocalized<SearchItemSubConnectionMode>((value) => value == default);

			// JSON, the legacy SQLite format and no-export are left out of the list, and
			// structured CSV is selected first. ResetCombobox later selects structured CSV
			// again.
			this.cbConnectionExportType.PopulateLocalized(
				t => t == ConnectionExportType.CsvStructured,
				new[] {ConnectionExportType.NoExport, ConnectionExportType.Json,
					ConnectionExportType.RdmSqliteLegacy
				});

			// None is left out, and the row with value 0 starts selected.
			this.cbLogicalOperator.PopulateLocalized(t => t == 0,
				new[]
				{
					SearchItemLogicalOperator.None
				});

			var except = new List<SearchItemType>();

			// PasswordStrength is offered only to admins and vault owners.
			if (!this.Engine.IsAdminOrVaultOwner)
			{
				except.Add(SearchItemType.PasswordStrength);
			}

			// Row 0 starts on complete-token search and the other builder rows on no search item.
			this.cbSearchField0.PopulateLocalized(t => t == SearchItemType.CompleteTokenSearch, except.ToArray());
			this.cbSearchField1.PopulateLocalized(t => t == SearchItemType.NoSearchItem, except.ToArray());
			this.cbSearchField2.PopulateLocalized(t => t == SearchItemType.NoSearchItem, except.ToArray());
			this.cbSearchField3.PopulateLocalized(t => t == SearchItemType.NoSearchItem, except.ToArray());
		}

		/// <summary>
		/// The lists must be filled before the saved parameters are applied, because the Current*
		/// setters can only select rows that exist.
		/// </summary>
		private void LoadOptions()
		{
			this.LoadComboBox();
			this.LoadSearchItemParametersInControls();
		}

		/// <summary>
		/// The count can go beyond the array length. For example, 3 connections with 2, 0 and 1
		/// children under IncludeSubConnections give 3 + 3 = 6. This is decided by the
		/// sub-connection combo, not by the ShowSubConnections check box.
		/// </summary>
		private void LoadResults(Connection[] connections)
		{
			this.searchExecuted = true;
			this.ConnectionListView.LoadConnectionList(connections, ConnectionViewMode.Tree);

			this.resultCount = connections.Length;

			if (this.CurrentSubConnectionsOption == SearchItemSubConnectionMode.IncludeSubConnections)
			{
				foreach (var c in connections)
				{
					resultCount += c.ChildrenCount;
				}
			}

			this.SetControlStates();
		}

		/// <summary>
		/// Saved item i goes into row i. Past the last row, ElementAtOrDefault gives a pair with a
		/// null key, so a new row is added; since rows are added in order, it lands at index i. For
		/// example, 6 saved items reuse rows 0 to 3 and add rows 4 and 5. Rows past the saved count
		/// keep their selection.
		/// </summary>
		private void LoadSearchItemParametersInControls()
		{
			if (this.currentSearchItemParameters == null)
			{
				return;
			}

			for (var i = 0; i < this.currentSearchItemParameters.Data.Length; i++)
			{
				var (cb, box) = this.combos.ElementAtOrDefault(i);
				var searchItemType = this.currentSearchItemParameters.Data[i].SearchItemType;

				if (cb == null)
				{
					this.AddSearchBox(searchItemType);
				}
				else
				{
					cb.SetValue(searchItemType);
				}

				this.ShowSearchFields(searchItemType, i, this.currentSearchItemParameters.Data[i]);
			}

			// Applied after the rows, through setters that select only values present in each
			// list.
			this.CurrentSubConnectionsOption = this.currentSearchItemParameters.SubConnectionMode;
			this.CurrentConnectionExportType = this.currentSearchItemParameters.ExportType;
			this.CurrentLogicalOperator = this.currentSearchItemParameters.ExpressionLogicalOperator;
			this.chkHideDuplicates.Active = this.currentSearchItemParameters.HideDuplicates;
			this.chkShowSubConnections.Active = this.currentSearchItemParameters.ShowSubConnections;
			this.chkShowParentConnection.Active = this.currentSearchItemParameters.ShowParentConnection;

			this.ShowCurrentSearchName();
		}

		/// <summary>
		/// Puts the view in the row's box and moves focus to its input.
		/// </summary>
		private void InitializeFrame(int index, BaseSearchItemView searchItemView)
		{
			this.combos.ElementAt(index).Value.Add(searchItemView);
			searchItemView.FocusSearch();
		}

		/// <summary>
		/// When the current search is not in the saved list (null never matches, because of the
		/// null check), Save falls back to SaveAs. Otherwise the saved entry is replaced with the
		/// control values under the same name and description, and the returned object becomes
		/// current.
		/// </summary>
		private void Save()
		{
			if (OptionManager.Options.SavedSearchItemParametersList.FindIndex(searchItemParameters =>
				searchItemParameters != null && searchItemParameters == this.currentSearchItemParameters) == -1)
			{
				this.SaveAs();
				return;
			}

			this.currentSearchItemParameters = AdvancedSearchManager.EditSavedSearch(this.currentSearchItemParameters,
				this.SaveSearchItemParametersFromControls(),
				this.currentSearchItemParameters.Name, this.currentSearchItemParameters.Description);
		}

		/// <summary>
		/// The editor gets a snapshot of the controls. -5 is GTK's Ok response, and only then is
		/// the saved search adopted and its name shown.
		/// </summary>
		private void SaveAs()
		{
			using (var searchEditorWindow = new AdvancedSearchEditorWindow(this.SaveSearchItemParametersFromControls(), false))
			{
				var reponse = searchEditorWindow.Run();
				if ((int)reponse == -5)
				{
					this.currentSearchItemParameters = searchEditorWindow.SavedSearchItemParameters;
					this.ShowCurrentSearchName();
				}
			}
		}

		/// <summary>
		/// Snapshot taken on close, so the next time the window loads it can restore these
		/// controls.
		/// </summary>
		private void SaveOptions()
		{
			this.currentSearchItemParameters = this.SaveSearchItemParametersFromControls();
		}

		/// <summary>
		/// Walks rows 0..itemCount and skips rows with no view, so Data positions can differ from
		/// row positions. For example, with only rows 0 and 2 filled, Data has 2 items, and
		/// reloading puts them in rows 0 and 1.
		/// </summary>
		private SearchItemParameters SaveSearchItemParametersFromControls()
		{
			var searchItemParameters = new SearchItemParameters();

			var searchItemDatas = new List<SearchItemData>();

			for (var i = 0; i <= this.itemCount; i++)
			{
				var comboBox = this.combos.ElementAt(i).Key;
				var searchItemView = this.GetSearchFrame(comboBox);

				if (searchItemView != null)
				{
					var searchItemData = searchItemView.SaveDataFromControls();
					// The item type is taken from the row's combo, not from the view.
					searchItemData.SearchItemType = comboBox.GetSelectedValue<SearchItemType>();

					searchItemDatas.Add((SearchItemData)searchItemData);
				}
			}

			searchItemParameters.Data = searchItemDatas.ToArray();
			searchItemParameters.SubConnectionMode = this.CurrentSubConnectionsOption;
			searchItemParameters.ExportType = this.CurrentConnectionExportType;

			searchItemParameters.HideDuplicates = this.chkHideDuplicates.Active;
			searchItemParameters.ExpressionLogicalOperator = this.CurrentLogicalOperator;
			searchItemParameters.ShowSubConnections = this.chkShowSubConnections.Active;
			searchItemParameters.ShowParentConnection = this.chkShowParentConnection.Active;

			return searchItemParameters;
		}

		/// <summary>
		/// A null or empty selection does nothing; otherwise the main window selects the
		/// connections.
		/// </summary>
		private static void SelectConnections(Connection[] selectedConnections)
		{
			if (selectedConnections == null || !selectedConnections.Any())
			{
				return;
			}

			UIManager.FrmMain.SelectConnections(selectedConnections, true);
		}
		
		/// <summary>
		/// Count text example: 0 or 1 uses the singular label and 2 or more the plural, with digits
		/// in invariant culture. The select button's state is worked out only when this runs.
		/// </summary>
		private void SetControlStates()
		{
			this.lblCount.Visible = this.searchExecuted;
			this.lblLoadedSearch.Visible = (this.currentSearchItemParameters != null);

			this.lblCount.Text = this.resultCount.ToString(CultureInfo.InvariantCulture) + " " + (resultCount > 1 ? UIResources.lblItems : UIResources.lblItem);
			this.butSelectInNavigationPane.Sensitive = this.ConnectionListView.CurrentSelection != null;
			this.lblLoadedSearchName.Text = this.currentSearchItemParameters != null ? this.currentSearchItemParameters.Name + (this.modified ? "*" : string.Empty) : string.Empty;
		}

		/// <summary>
		/// Naming or saving a search clears the modified mark, so the name is shown without "*".
		/// </summary>
		private void ShowCurrentSearchName()
		{
			if (this.currentSearchItemParameters == null)
			{
				return;
			}

			this.modified = false;
			this.lblLoadedSearchName.Text = this.currentSearchItemParameters.Name;
			this.lblLoadedSearch.Visible = true;
		}

		/// <summary>
		/// index -1 comes from IndexOf when the combo is not a known row. A type with no descriptor
		/// only removes the old view. When the type is unchanged and data is given, the old view is
		/// reloaded in place. Otherwise the old view is removed and a new one is built for the
		/// type; for example, switching from HostTokenSearch to CreatedDateTime swaps a text view
		/// for a date-time view.
		/// </summary>
		private void ShowSearchFields(SearchItemType searchType, int index,
			SearchItemData searchItemData = null)
		{
			if (index == -1)
			{
				return;
			}

			var (cb, box) = this.combos.ElementAt(index);
			var searchInterface = this.GetSearchFrame(cb);
			var descriptor = AdvancedSearchManager.GetDescriptor(searchType);

			if (descriptor == null)
			{
				if (searchInterface != null)
				{
					box?.Remove(searchInterface);
				}

				return;
			}

			if (searchInterface != null)
			{
				if (descriptor.SearchItemType == searchInterface.SearchItemType && searchItemData != null)
				{
					searchInterface.LoadDataInControls(searchItemData);
					return;
				}

				box?.Remove(searchInterface);
			}

			BaseSearchItemView baseSearchItemView = null;

			switch (searchType)
			{
				case SearchItemType.NoSearchItem:
					break;
				case SearchItemType.HostTokenSearch:
				case SearchItemType.DescriptionTokenSearch:
				case SearchItemType.OSArchitecture:
				case SearchItemType.RDGatewayHostToken:
				case SearchItemType.UserNameTokenSearch:
				case SearchItemType.GenericUserTokenSearch:
				case SearchItemType.ObsWebSocketUsername:
				case SearchItemType.LinkGroupUserName:
				case SearchItemType.SharedGroupUserName:
				case SearchItemType.CompleteTokenSearch:
					baseSearchItemView = new SearchItemTextView(this.Engine);
					break;
				case SearchItemType.CreatedDateTime:
				case SearchItemType.UpdatedDateTime:
					baseSearchItemView = new SearchItemDateTimeView(this.Engine);
					break;
				case SearchItemType.ConnectionTypeDescriptor:
					baseSearchItemView = new SearchItemComboBoxTextView(this.Engine, SearchConnectionTypeDescriptor.GetComboBoxContent());
					break;
				case SearchItemType.ContactReferenceDescriptor:
					baseSearchItemView = new SearchItemComboBoxTextView(this.Engine, SearchContactReferenceDescriptor.GetComboBoxContent(), false);
					break;
				case SearchItemType.CustomFieldKeyValue:
					baseSearchItemView = new SearchItemCustomFieldView(this.Engine);
					break;
				case SearchItemType.DomainDescriptor:
					baseSearchItemView =
						new SearchItemComboBoxTextView(this.Engine, SearchDomainDescriptor.GetComboBoxContent(), false);
					break;
				case SearchItemType.HostDescriptor:
					baseSearchItemView =
						new SearchItemComboBoxTextView(this.Engine, SearchHostDescriptor.GetComboBoxContent(), false);
					break;
				case SearchItemType.IndicateEncryptedCredentials:
					baseSearchItemView = new SearchItemBoolView(this.Engine);
					break;
				case SearchItemType.KeywordDescriptor:
					baseSearchItemView = new SearchItemKeywordView(this.Engine);
					break;
				case SearchItemType.OS:
					baseSearchItemView =
						new SearchItemComboBoxTextView(this.Engine, SearchOSDescriptor.GetComboBoxContent(), false);
					break;
				case SearchItemType.PasswordStrength:
					baseSearchItemView = new SearchItemComboBoxTextView(this.Engine, SearchPasswordStrengthDescriptor.GetPasswordStrengthItems(), true);
					break;
				case SearchItemType.ServerRole:
					baseSearchItemView =
						new SearchItemComboBoxTextView(this.Engine, SearchServerRoleDescriptor.GetComboBoxContent(), true, true, SearchItemText.Default);
					break;
				case SearchItemType.TCPStatus:
					// The choices are the names of the ConnectionStatusBehavior enum values.
					baseSearchItemView = new SearchItemComboBoxTextView(this.Engine, EnumHelper.GetEnumStringArray<ConnectionStatusBehavior>());
					break;
				case SearchItemType.UrlStringDescriptor:
					baseSearchItemView = new SearchItemComboBoxTextView(this.Engine, SearchUrlDescriptor.GetComboBoxContent(), false);
					break;
				default:
					// A type with a descriptor but no view here throws.
					throw new ArgumentOutOfRangeException(nameof(searchType), searchType, null);
			}

			if (searchItemData != null)
			{
				baseSearchItemView?.LoadDataInControls(searchItemData);
			}

			this.InitializeFrame(index, baseSearchItemView);
		}
		#endregion
		#region EventsHandlers

		/// <summary>
		/// IOptionChangeDispatcher entry point; the sender is ignored.
		/// </summary>
		public void DispatchSignal(object sender, string optionName, object option)
		{
			this.OptionChanged(optionName, option);
		}

		/// <summary>
		/// A connection that is already open is left alone; otherwise it opens in the navigation
		/// bar's default open mode.
		/// </summary>
		private void OnDoubleClick(IConnectionSource source)
		{
			var connection = source.CurrentConnection;
			if (connection == null)
			{
				return;
			}

			if (!OpenedConnectionManager.IsOpened(connection))
			{
				ActionManager.OpenConnection(connection, new OpenConnectionParameter(OptionManager.Options.NavBarDefaultOpenConnectionMode));
			}
		}

		/// <summary>
		/// -4 is GTK's delete-event response; other responses are ignored. The controls are
		/// snapshotted, UIManager's reference is cleared only if it points to this window, and the
		/// window is disposed.
		/// </summary>
		private void OnClose(object sender, ResponseArgs args)
		{
			if ((int)args.ResponseId == -4)
			{
				this.SaveOptions();

				if (UIManager.AdvancedSearchWindow == this)
				{
					UIManager.AdvancedSearchWindow = null;
				}

				this.Dispose();
			}
		}
		
		/// <summary>
		/// Nothing changes unless the manager dialog returns Ok.
		/// </summary>
		private void OnLoad(object sender, EventArgs args)
		{
			using (var searchManagerWindow = new AdvancedSearchManagerWindow())
			{
				var reponse = (ResponseType)searchManagerWindow.Run();
				if (reponse != ResponseType.Ok)
				{
					return;
				}

				// The offer to save runs before the new search is assigned, because Save works on
				// the current search.
				if (this.modified && UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToSaveYourChanges))
				{
					this.Save();
				}

				this.currentSearchItemParameters = searchManagerWindow.SelectedSearchItemParameters;
				this.LoadOptions();
				this.ClearResults();
			}
		}
		
		/// <summary>
		/// When Save falls back to SaveAs and that is cancelled, the search may stay null, and
		/// ShowCurrentSearchName then does nothing.
		/// </summary>
		private void OnSave(object sender, EventArgs args)
		{
			this.Save();
			this.ShowCurrentSearchName();
		}
		
		private void OnSaveAs(object sender, EventArgs args)
		{
			SaveAs();
		}

		/// <summary>
		/// Exports the expanded results of the last Search in the chosen format.
		/// </summary>
		private void OnExport(object sender, EventArgs args)
		{
			ActionManager.ExportDataEntry(this.CurrentConnectionExportType, this.CurrentConnections, this.Engine);
		}

		private void OnSearch(object sender, EventArgs args)
		{
			this.Search();
		}
		
		private void OnSelectInNavigationPane(object sender, EventArgs args)
		{
			SelectConnections(this.ConnectionListView.CurrentSelection);
		}
		
		/// <summary>
		/// The offer to save comes first, while the old search is still current. Clearing the
		/// search before ResetCombobox makes its modified calls do nothing, and modified is reset
		/// at the end.
		/// </summary>
		private void OnReset(object sender, EventArgs args)
		{
			if (this.modified && UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToSaveYourChanges))
			{
				this.Save();
			}

			this.currentSearchItemParameters = null;
			this.SetControlStates();
			this.ResetCombobox();
			this.ClearResults();
			this.modified = false;
		}

		private void OnSearchFieldChange(object sender, EventArgs args)
		{
			var comboBox = sender as ComboBox;

			if (comboBox == null)
			{
				return;
			}

			// The row index comes from the key order; an unknown combo gives -1, which
			// ShowSearchFields ignores.
			this.ShowSearchFields(comboBox.GetSelectedValue<SearchItemType>(),
				this.combos.Keys.ToList().IndexOf(comboBox));

			this.SaveSearchItemParametersModified();
		}

		/// <summary>
		/// Opens the session menu for the clicked source with this window's engine.
		/// </summary>
		private void OnRightClick(IConnectionSource source)
		{
			UIManager.SessionMenuManager.GetSessionMenu(this.Engine, source).Popup();
		}
		
		#endregion
	}
}
