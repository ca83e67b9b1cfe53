/*
 * Runs an advanced connection search and shows the results in a bound table. Four
 * SearchFieldViewController slots each give one search criterion. GetSearchItemParameters combines
 * these with the chosen sub-connection mode and export type. Search passes the result to
 * Kernel.AdvancedSearchService and stores the returned connections in m_connections.
 * LoadConnectionList then copies those connections into the KVO-exposed ConnectionListModel that
 * the array controller and table display. Saved searches are loaded, saved and saved-as through
 * sheets, and m_currentSearchItemParameters and m_isSearchItemParametersModified track them.
 * AwakeFromNib hands m_sessionMenu to the context-menu delegate, so Initialize must have created
 * it by then.
 */
namespace Daldevel.RemoteDesktopManager
{
	using Client;
	using Client.Scaffolds;
	using Cocoa;
	using AppKit;
	using Foundation;
	using Core.Graphics;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Forms;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.Utils;
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using Utils.Enums;
	using System.Linq;
	using Daldevel.RemoteDesktopManager.Properties;
	using System.Globalization;
	
	/// <summary>
	/// Exposes the class to the Objective-C runtime under this name so the nib can instantiate and
	/// connect it.
	/// </summary>
	[Register("AdvancedSearchViewController")]
	public class AdvancedSearchViewController : BaseViewController, IConnectionSourceMac, IConnectionSource, IAdvancedSearch
	{
		public event EventHandler OnAfterLoadConnections;
		private readonly IAdvancedSearchForm m_parentForm = null;
		private NSArray m_connectionExportTypes = null;
		/// <summary>
		/// Backing array for the table. The array controller reads it through the
		/// "connectionListModel" key, so it is only replaced as a whole through the property, never
		/// edited in place.
		/// </summary>
		private ConnectionModel[] m_connectionListModel;
		private NSIndexSet m_connectionSelectedIndexes;
		/// <summary>
		/// The saved search currently loaded or saved, or null when none is. SaveSearchClick
		/// matches it by reference against the saved list.
		/// </summary>
		private SearchItemParameters m_currentSearchItemParameters = null;
		private bool m_displayLoadedSearch = false;
		private bool m_enableExport = false;
		private bool m_isLoading = false;
		/// <summary>
		/// Set once by SaveSearchItemParametersModified and cleared by SaveSearchItemParameter.
		/// While it is true, loading or resetting first offers to save.
		/// </summary>
		private bool m_isSearchItemParametersModified = false;
		private bool m_searchExecuted = false;
		/// <summary>
		/// Built in AwakeFromNib with exactly four entries. The loops in GetSearchItemParameters,
		/// ResetSearchClick and SetAdvanceSearchFieldItems assume that count.
		/// </summary>
		private SearchFieldViewController[] m_searchFields = null;
		private NSArray m_searchItemSubConnectionModes = null;
		private SessionMenuManager m_sessionMenu = null;
		/// <summary>
		/// Results of the last search. CountText and the export rule are derived from it.
		/// </summary>
		private List<Connection> m_connections = new List<Connection>();
		private string m_currentSearchItemParametersName = string.Empty;
		private ConnectionExportType m_exportType = ConnectionExportType.Rdm;
		private SearchItemSubConnectionMode m_subConnection = SearchItemSubConnectionMode.ConnectionOnly;
		
		
		/// <summary>
		/// Used by the runtime when wrapping an existing native instance.
		/// </summary>
		public AdvancedSearchViewController(nint handle) : base(handle)
		{
			
		}
		
		/// <summary>
		/// Used when the controller is unarchived from a nib.
		/// </summary>
		[Export("initWithCoder:")]
		public AdvancedSearchViewController(NSCoder coder) : base(coder)
		{
			
		}
		
		/// <summary>
		/// Loads the nib of the same name from the main bundle and keeps the owning form.
		/// </summary>
		public AdvancedSearchViewController(IAdvancedSearchForm parentForm) : base("AdvancedSearchViewController", NSBundle.MainBundle)
		{
			m_parentForm = parentForm;
		}
		
		#region Outlets
		[Outlet]
		private AppKit.NSArrayController acConnections {get;set;}
		
		[Outlet]
		private AppKit.NSMenu connectionContextMenu {get;set;}

		[Outlet]
		private HeaderView hvHeaderView { get; set; }

		[Outlet]
		private AppKit.NSView searchFieldView0 {get;set;}
		
		[Outlet]
		private AppKit.NSView searchFieldView1 {get;set;}
		
		[Outlet]
		private AppKit.NSView searchFieldView2 {get;set;}
		
		[Outlet]
		private AppKit.NSView searchFieldView3 {get;set;}
		
		[Outlet]
		private AppKit.NSTableView tvConnections {get;set;}
		#endregion Outlets
		[Action("butExport_Click:")]
		private void butExport_Click (Foundation.NSObject sender)
		{
			// Exports only the selected or clicked rows, not every result, in the format held by
			// m_exportType.
			ActionManager.ExportDataEntry(m_exportType, CurrentConnections, View.Window, true);
		}
		
		[Action("butLoad_Click:")]
		private void butLoad_Click (Foundation.NSObject sender)
		{
    		LoadSearchClick();
		}
		
		[Action("butReset_Click:")]
		private void butReset_Click (Foundation.NSObject sender)
		{
    		ResetSearchClick();
		}
		
		[Action("butSave_Click:")]
		private void butSave_Click (Foundation.NSObject sender)
		{
    		// SaveSearchClick may edit the loaded search in place or open the Save As sheet. The
    		// next call then clears the asterisk for an in-place edit, and it does nothing while
    		// no search is loaded.
    		SaveSearchClick();
			SaveSearchItemParameter();
		}
		
		[Action("butSaveAs_Click:")]
		private void butSaveAs_Click (Foundation.NSObject sender)
		{
    		SaveSearchAsClick();
		}
		
		[Action("butSearch_Click:")]
		private void butSearch_Click (Foundation.NSObject sender)
		{
			Search();
		}
		
		[Action("butSelectInNavigationPane_Click:")]
		private void butSelectInNavigationPane_Click (Foundation.NSObject sender)
		{
    		// Hands the rows chosen here to the main window's connection source. An empty
    		// selection is ignored there.
    		Connection[] connections = GetSelectedConnections();
			SelectConnectionInternal(connections);
		}

		/// <summary>
		///  Manually Dispose all our outlets instead of relying on the GC.
		/// </summary>
		void DisposeLayout()
		{
			// Each outlet is set to null after disposal, so a second call skips it instead of
			// disposing twice.
			if (acConnections != null)
			{
				acConnections.Dispose();
				acConnections = null;
			}

			if (connectionContextMenu != null)
			{
				connectionContextMenu.Dispose();
				connectionContextMenu = null;
			}
			
			if (searchFieldView0 != null)
			{
				searchFieldView0.Dispose();
				searchFieldView0 = null;
			}
			
			if (searchFieldView1 != null)
			{
				searchFieldView1.Dispose();
				searchFieldView1 = null;
			}
			
			if (searchFieldView2 != null)
			{
				searchFieldView2.Dispose();
				searchFieldView2 = null;
			}
			
			if (searchFieldView3 != null)
			{
				searchFieldView3.Dispose();
				searchFieldView3 = null;
			}
			
			if (tvConnections != null)
			{
				tvConnections.Dispose();
				tvConnections = null;
			}

			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
		}

		[Export("connectionExportTypes")]
		public NSArray ConnectionExportTypes
		{
			get
			{
				// Built once and cached, so bindings keep reading the same NSArray instance.
				if (m_connectionExportTypes == null)
				{
					m_connectionExportTypes = UIHelper.GetEnumValues<ConnectionExportType>();
				}
				return m_connectionExportTypes;
			}
		}

		[Export("connectionListModel")]
		public ConnectionModel[] ConnectionListModel
		{
			get
			{
				return m_connectionListModel;
			}
			set
			{
				// The Will/DidChangeValue pair sends manual KVO notifications so bound controls
				// reread the value. The other exported setters use the same pattern.
				WillChangeValue("connectionListModel");
				m_connectionListModel = value;
				DidChangeValue("connectionListModel");
			}
		}

		[Export("connectionSelectedIndexes")]
		public NSIndexSet ConnectionSelectedIndexes
		{
			get
			{
				return m_connectionSelectedIndexes;
			}
			set
			{
				WillChangeValue("connectionSelectedIndexes");
				m_connectionSelectedIndexes = value;
				DidChangeValue("connectionSelectedIndexes");
			}
		}

		[Export("countText")]
		public string CountText
		{
			get
			{
				// Example: 0 results gives "0 " plus lblItems, 1 gives the singular lblItem, and 2
				// gives lblItems. The getter has no setter, so bound labels refresh through the
				// searchExecuted dependency declared in KeyPathsForValuesAffectingValueForKey.
				var count = m_connections.Count;
				return count.ToString(CultureInfo.InvariantCulture) 
					+ " " 
					+ (count > 1 ? UIResources.lblItems : UIResources.lblItem);
			}
		}

		public Connection CurrentConnection
		{
			get
			{
				// Takes the first entry of GetSelectedConnections, which is the clicked row when
				// only that row counts.
				Connection[] selectedConnectionModel = GetSelectedConnections();

				if (ArrayUtils.IsNullOrEmpty(selectedConnectionModel))
					return null;

				return selectedConnectionModel[0];
			}
		}

		public ConnectionModel CurrentConnectionModel
		{
			get
			{
				var connection = CurrentConnection;
				if (connection == null)
					return null;
				// Wraps the connection in a new ConnectionModel on every read, not the instance
				// shown in the table.
				return new ConnectionModel(connection);
			}
		}

		public Connection[] CurrentConnections
		{
			get
			{
				return GetSelectedConnections();
			}
		}
	
		/// <summary>
		/// Reads the same selection as CurrentConnections, so group rows appear exactly as they do
		/// in the results.
		/// </summary>
		public Connection[] CurrentConnectionsWithGroups
		{
			get
			{
				return GetSelectedConnections();
			}
		}

		public Connection CurrentConnectionWithGroup
		{
			get
			{
				if (this.CurrentConnectionsWithGroups.Length == 0)
					return null;

				return this.CurrentConnectionsWithGroups[0];
			}
		}

		public Connection CurrentFocusedConnection
		{
			get
			{
				if (ArrayUtils.IsNullOrEmpty(this.CurrentConnectionsWithGroups))
					return null;

				// Returns a group row when one comes first. Otherwise it returns
				// CurrentConnection, which reads the same first entry.
				if (Kernel.ConnectionService.IsConnectionGroup(this.CurrentConnectionsWithGroups[0]))
					return this.CurrentConnectionsWithGroups[0];
				else
					return this.CurrentConnection;
			}
		}

		public string CurrentGroup
		{
			get
			{
				// Because IsGroupSelected returns false in this class, this getter returns null.
				if (this.IsGroupSelected)
				{
					return this.GetSelectedConnections()[0].Group;
				}

				return null;
			}
		}

		public Connection CurrentGroupConnection
		{
			get
			{
				if (this.IsGroupSelected)
				{
					return this.GetSelectedConnections()[0];
				}
				return null;
			}
		}

		[Export("currentSearchItemParametersName")]
		public string CurrentSearchItemParametersName
		{
			get
			{
				return m_currentSearchItemParametersName;
			}
			set
			{
				WillChangeValue("currentSearchItemParametersName");
				m_currentSearchItemParametersName = value;
				DidChangeValue("currentSearchItemParametersName");
			}
		}

		public ITreeListNode[] CurrentSelectedNodes
		{
			get
			{
				return null;
			}
		}

		[Export("displayLoadedSearch")]
		public bool DisplayLoadedSearch
		{
			get
			{
				return m_displayLoadedSearch;
			}
			set
			{
				WillChangeValue("displayLoadedSearch");
				m_displayLoadedSearch = value;
				DidChangeValue("displayLoadedSearch");
			}
		}

		[Export("enableExport")]
		public bool EnableExport
		{
			get
			{
				return m_enableExport;
			}
			set
			{
				WillChangeValue("enableExport");
				m_enableExport = value;
				DidChangeValue("enableExport");
			}
		}

		[Export("exportTypeOption")]
		public EnumValueModel ExportTypeOption
		{
			get
			{
				// Maps m_exportType to its entry in the cached enum list. It returns null if the
				// list has no entry with that value.
				return this.ConnectionExportTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(p => p.Value == (int)m_exportType);
			}
			set
			{
				WillChangeValue("exportTypeOption");
				// A null value or an integer that is not a defined ConnectionExportType falls back
				// to Rdm.
				if (value == null || !Enum.IsDefined(typeof(ConnectionExportType), value.Value))
				{
					m_exportType = ConnectionExportType.Rdm;
				}
				else
				{
					m_exportType = (ConnectionExportType)value.Value;
				}
				DidChangeValue("exportTypeOption");
			}
		}

		public bool IsConnectionRootSelected
		{
			get
			{
				return false;
			}
		}

		public bool IsGroupSelected
		{
			get
			{
				return false;
			}
		}

		public bool Loading
		{
			get
			{
				return m_isLoading;
			}
			private set
			{
				m_isLoading = value;
			}
		}

		public ConnectionRootType RootType
		{
			get
			{
				return default(ConnectionRootType);
			}
		}

		[Export("searchExecuted")]
		public bool SearchExecuted
		{
			get
			{
				return m_searchExecuted;
			}
			set
			{
				WillChangeValue("searchExecuted");
				m_searchExecuted = value;
				DidChangeValue("searchExecuted");
			}
		}

		[Export("searchItemSubConnectionModes")]
		public NSArray SearchItemSubConnectionModes
		{
			get
			{
				if (m_searchItemSubConnectionModes == null)
				{
					m_searchItemSubConnectionModes = UIHelper.GetEnumValues<SearchItemSubConnectionMode>();
				}
				return m_searchItemSubConnectionModes;
			}
		}

		public TreeListNode SelectedNode
		{
			get
			{
				return null;
			}
		}

		public string SelectedNodeKey
		{
			get
			{
				return "{ECA03C12-1E3B-4142-B082-5EC7A0333989}";
			}
		}

		[Export("subConnectionsOption")]
		public EnumValueModel SubConnectionsOption
		{
			get
			{
				return this.SearchItemSubConnectionModes.ToManagedArray<EnumValueModel>().FirstOrDefault(p => p.Value == (int)m_subConnection);
			}
			set
			{
				WillChangeValue("subConnectionsOption");
				if (value == null || !Enum.IsDefined(typeof(SearchItemSubConnectionMode), value.Value))
				{
					// A null or undefined value falls back to the enum's default (zero) member.
					m_subConnection = default(SearchItemSubConnectionMode);
				}
				else
				{
					m_subConnection = (SearchItemSubConnectionMode)value.Value;
				}
				DidChangeValue("subConnectionsOption");
			}
		}

		
		public new AdvancedSearchView View
		{
			get
			{
				// Casts the base view. This throws if the nib's root view is not an
				// AdvancedSearchView.
				return (AdvancedSearchView)base.View;
			}
		}

		private bool HasSelection
		{
			get
			{
				// A clicked row (ClickedRow ≥ 0, for example a right-click) counts as a selection
				// on its own. Otherwise the array controller must hold at least one selected
				// object.
				if (!(tvConnections.ClickedRow > -1))
				{
					return acConnections.SelectedObjects.Any();
				}
				return true;
			}
		}

		[Export("keyPathsForValuesAffectingValueForKey:")]
		public static NSSet KeyPathsForValuesAffectingValueForKey(NSString key)
		{
			var keyPaths = new NSMutableSet(NSObject.GetKeyPathsForValuesAffecting(key));

			if (key == (NSString)"countText")
			{
				keyPaths.AddObjects((NSString)"searchExecuted");
			}
			
			return keyPaths;
		}
		
		// Control overrides
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
			this.hvHeaderView.Image = ImageResources.RibbonAdvancedSearchLarge;
			this.hvHeaderView.Title = UIResources.FrmAdvancedSearch_WizardTitle;

			
			// Search field controllers;
			m_searchFields = new SearchFieldViewController[4];
			m_searchFields[0] = new SearchFieldViewController(this, SearchItemType.Connection);
			m_searchFields[1] = new SearchFieldViewController(this, SearchItemType.None);
			m_searchFields[2] = new SearchFieldViewController(this, SearchItemType.None);
			m_searchFields[3] = new SearchFieldViewController(this, SearchItemType.None);
			
			// Embeds each field controller's view in its placeholder outlet and pins it to fill
			// the placeholder.
			SetupFieldView(this.searchFieldView0, m_searchFields[0].View);
			SetupFieldView(this.searchFieldView1, m_searchFields[1].View);
			SetupFieldView(this.searchFieldView2, m_searchFields[2].View);
			SetupFieldView(this.searchFieldView3, m_searchFields[3].View);

			// Setup the bindings
			var imageConverter = new ImageListIndexToImageTransformer(Kernel.ImageService.SmallImageList);
			// Binds the first column's cell image to each row's ImageIndex. The transformer turns
			// that index into an image from the small image list.
			var nameCell = tvConnections.TableColumns()[0];
			nameCell.Bind(NSCell.ImageBinding.ToNSString(), acConnections, "arrangedObjects.ImageIndex", NSDictionary.FromObjectAndKey(imageConverter, AppkitConstants.NSValueTransformerBindingOption));
			
			// General form stuff
			bool enableExport = Kernel.ConnectionService.IsReady && SecurityManager.CustomSecurity != null && SecurityManager.CustomSecurity.CanExport && m_connections != null && m_connections.Any();
			this.EnableExport = enableExport;

			tvConnections.DoubleClick += TvConnections_DoubleClick;

			// The delegate rebuilds the context menu from m_sessionMenu whenever the menu opens.
			this.connectionContextMenu.Delegate = new SessionMenuMenuDelegate(this.m_sessionMenu);
		}

		public void BeginRefreshView(bool checkOnline)
		{
			// Not implemented
		}
		
		public void BeginRename()
		{
			// Not implemented
		}
		
		public void EndRefreshView(bool checkOnline)
		{
			// Not implemented
		}

		public void ExpandGroup(string groupName, ConnectionRootType connectionRootType)
		{
			// Not implemented
		}
		
		public void LoadConnectionList()
		{
			// Rebuilds the model array from m_connections and assigns it as a whole, which fires
			// one KVO change for the table.
			var models = new List<ConnectionModel>();
			foreach (var connection in m_connections)
			{
				models.Add(new ConnectionModel(connection));
			}
			ConnectionListModel = models.ToArray();
		}

		public void NotifyCurrentConnectionListChanged()
		{
			// Not implemented
		}
		
		public void OpenConnections(Connection[] currentSelection, OpenConnectionMode openConnectionMode)
		{
			var result = ActionManager.OpenConnections(currentSelection, openConnectionMode, this, false);
		}

		public void RefreshSearchFields()
		{
			// m_searchFields stays null until AwakeFromNib, so a refresh before then does nothing.
			if (m_searchFields != null && m_searchFields.Length > 0)
			{
				m_searchFields.ForEach((SearchFieldViewController view) => view.RefreshSearchField());
			}
		}

		public void RefreshView(bool checkOnline)
		{
			// Reruns the search with the current field values. checkOnline is not used.
			Search();
		}
		
		public void RefreshViewChangeRepository(bool checkOnline)
		{
			Search();
		}

		public void SaveSearchItemParametersModified()
		{
			// Only applies while a saved search is loaded. The flag makes the marking happen once,
			// so "Servers" becomes "Servers*" and never "Servers**".
			if (m_currentSearchItemParameters == null)
			{
				return;
			}
			if (!m_isSearchItemParametersModified)
			{
				m_isSearchItemParametersModified = true;
				CurrentSearchItemParametersName = m_currentSearchItemParameters.Name + "*";
			}
		}

        public void Search()
		{
			
			// Builds the criteria from the fields and replaces the whole result list with what the
			// service returns.
			SearchItemParameters item = GetSearchItemParameters();
			Connection[] connections = Kernel.AdvancedSearchService.Search(item);
			m_connections = connections.ToList();
			
			LoadConnectionList();
			bool enableExport = Kernel.ConnectionService.IsReady && SecurityManager.CustomSecurity != null && SecurityManager.CustomSecurity.CanExport && m_connections != null && m_connections.Any();
			this.EnableExport = enableExport;
			// Setting this also refreshes countText through the declared dependency, even when the
			// value is already true.
			this.SearchExecuted = true;
		}

		public void SelectClickedRow()
		{
			// Replaces the selection with the clicked row. The false argument means it does not
			// extend the selection, and -1 means no row was clicked.
			var clickedRow = tvConnections.ClickedRow;
			if (clickedRow != -1)
			{
				tvConnections.SelectRow(clickedRow, false);
			}
		}

		public void SelectConnection(Connection connection, bool extendSelection)
		{
			LogManager.LogSilentError("Search Engine Not available", true);
		}

		public void SelectConnection(Connection connection)
		{
			SelectConnection(connection, false);
		}

		public void SelectConnections(Connection[] connections) => SelectConnections(connections, false);

		public void SelectConnections(Connection[] connections, bool includeGroups = false)
		{
			LogManager.LogSilentError("Search Engine Not available", true);
		}

		public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
		{
			// Scans the models in array order and selects the first group row whose Group equals
			// groupName. When nothing matches, the selection is left unchanged.
			if (m_connectionListModel == null)
			{
				return;
			}
			for (int i = 0; i < m_connectionListModel.Length; i++)
			{
				Connection connection = m_connectionListModel[i].Connection;
				if (connection.ConnectionType == ConnectionType.Group)
				{
					if (connection.Group == groupName)
					{
						this.tvConnections.SelectRow((nint)i, false);
						break;
					}
				}
			}
		}
		
		protected override void Initialize()
		{
			// Creates the session menu with this controller as its source before base
			// initialization. AwakeFromNib later passes it to the context-menu delegate.
			this.m_sessionMenu = new SessionMenuManager(SessionMenuMode.Full);
			m_sessionMenu.Source = this;

			base.Initialize();
		}

		private void SetupFieldView(NSView parent, NSView child)
		{
			// Autoresizing constraints are switched off so the four edge constraints (multiplier
			// 1, constant 0) alone size the child to exactly match the parent.
			child.TranslatesAutoresizingMaskIntoConstraints = false;
			parent.AddSubview(child);

			parent.AddConstraints(new[] {
				NSLayoutConstraint.Create(child, NSLayoutAttribute.Left, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(child, NSLayoutAttribute.Top, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(child, NSLayoutAttribute.Right, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(child, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Bottom, 1, 0)});
		}

		private void ClearResultList()
		{
			// Empties the results, pushes an empty model to the table, resets SearchExecuted
			// (which refreshes the count label) and disables export.
			if (m_connections == null)
			{
				return;
			}
			m_connections.Clear();
			LoadConnectionList();
			this.SearchExecuted = false;
			this.EnableExport = false;
		}

		private Connection[] GetSelectedConnections()
		{
			if (this.HasSelection)
			{
				if (this.tvConnections != null)
				{
					if (this.acConnections != null)
					{
						// Worked cases: with one row or none selected, a right-click on row 5
						// yields only row 5. With rows 1 and 3 selected, the same click yields
						// rows 1 and 3. With no click and no selection, the result is an empty
						// array.
						if (this.tvConnections.ClickedRow > (-1))
						{
							if (acConnections.SelectedObjects.Length < 2)
							{
								// ClickedRow indexes the displayed, arranged order, so the lookup
								// goes through ArrangedObjects rather than the model array.
								return new[] {this.acConnections.ArrangedObjects().Cast<ConnectionModel>().ToArray()[(int)this.tvConnections.ClickedRow].Connection};
							}
						}
						return this.acConnections.SelectedObjects.Cast<ConnectionModel>().ToArray().Select(p => p.Connection).ToArray();
					}
				}
			}
			return new Connection[0];
		}

		private void InitializeSearchItemParameter()
		{
			// Hides the loaded-search indicator and clears its displayed name.
			DisplayLoadedSearch = false;
			CurrentSearchItemParametersName = string.Empty;
		}
		

		private void LoadSearchClick()
		{
    		AdvancedSearchManagerViewController controller =
				new AdvancedSearchManagerViewController();

			// Opens the saved-search manager as a sheet. All work happens in the callback, and
			// only on OK.
			DialogHelper.RunNonModalSheetForController(controller, View.Window, result =>
			{
				if (result == System.Windows.Forms.DialogResult.OK)
				{
					if (this.m_isSearchItemParametersModified)
					{
						if (DialogHelper.ShowConfirmationMessage(View.Window, MsgResources.DoYouWantToSaveYourChanges, false) == System.Windows.Forms.DialogResult.OK)
						{
							// This saves into the previously loaded search, because
							// m_currentSearchItemParameters has not been replaced yet. It must
							// stay before the assignment below.
							this.SaveSearchClick();
						}
					}
					m_currentSearchItemParameters = controller.SelectedSearchItemParameters;
					this.SetAdvanceSearchFieldItems();
					this.SaveSearchItemParameter();
					// The old results belong to the previous criteria, so they are cleared rather
					// than rerun.
					this.ClearResultList();
				}
			});
		}
		
		private void ResetSearchClick()
		{
			// Runs immediately. The optional save must come before m_currentSearchItemParameters
			// is cleared, or SaveSearchClick would find nothing and open Save As.
			Action a = delegate
			{
				if (m_isSearchItemParametersModified)
				{
					if (DialogHelper.ShowConfirmationMessage(View.Window, MsgResources.DoYouWantToSaveYourChanges, false) == System.Windows.Forms.DialogResult.OK)
					{
						this.SaveSearchClick();
					}
				}
				this.InitializeSearchItemParameter();
				m_currentSearchItemParameters = null;
				for (int i = 0; i < 4; i++)
				{
					if (i == 0)
					{
						this.m_searchFields[i].SelectSearchItem(SearchItemType.Connection);
					}
					else
					{
						this.m_searchFields[i].SelectSearchItem(SearchItemType.None);
					}
				}
				var exportTypes = this.ConnectionExportTypes.ToManagedArray<EnumValueModel>();
				// The options are set through the properties so bound popups update. Export resets
				// to Rdm and sub-connections to ConnectionOnly.
				this.ExportTypeOption = exportTypes.FirstOrDefault(p => p.Value == (int)ConnectionExportType.Rdm);
				var subConnectionTypes = this.SearchItemSubConnectionModes.ToManagedArray<EnumValueModel>();
				this.SubConnectionsOption = subConnectionTypes.FirstOrDefault(p => p.Value == (int)SearchItemSubConnectionMode.ConnectionOnly);
				this.ClearResultList();
			};
			a();
		}

		private void SaveSearchClick()
		{
			// The search is edited in place only when the current object is the same instance as
			// an entry of the saved list. Example: after a reset it is null, matches nothing, and
			// opens Save As.
			if (OptionManager.Options.SavedSearchItemParametersList.FindIndex(p => p != null && (object)p == m_currentSearchItemParameters) == -1)
			{
				SaveSearchAsClick();
				return;
			}
			// Keeps the existing name and description, replaces the criteria with the current
			// field values, and adopts the returned instance.
			m_currentSearchItemParameters = Daldevel.RemoteDesktopManager.Managers.AdvancedSearchManager.EditSavedSearch(m_currentSearchItemParameters, GetSearchItemParameters(), m_currentSearchItemParameters.Name, m_currentSearchItemParameters.Description);
		}

		private void SaveSearchAsClick()
		{
			// Seeds the editor with the current field values.
			AdvancedSearchEditorViewController controller = new AdvancedSearchEditorViewController(GetSearchItemParameters(), false);

			DialogHelper.RunNonModalSheetForController(controller, View.Window, result =>
			{
				if (result == System.Windows.Forms.DialogResult.OK)
				{
					// On OK, adopts the newly saved item and clears the modified marker.
					m_currentSearchItemParameters = controller.SavedSearchItemParameters;
					this.SaveSearchItemParameter();
				}
			});
		}

		private SearchItemParameters GetSearchItemParameters()
		{
			var parameters = new SearchItemParameters();
			var searchItemDataList = new List<SearchItemData>();
			// Fields whose GetFieldData returns null are skipped, so Data is compacted. Example:
			// with only slots 0 and 2 set, Data has 2 entries, and slot 2's criterion lands at
			// index 1.
			for (int i = 0; i < 4; i++)
			{
				if (this.m_searchFields[i] != null)
				{
					SearchItemData data = this.m_searchFields[i].GetFieldData();
					if (data != null)
					{
						searchItemDataList.Add(data);
					}
				}
			}
			parameters.Data = searchItemDataList.ToArray();
			// Both options come from the fields behind the bound popups.
			parameters.SubConnectionMode = this.m_subConnection;
			parameters.ExportType = this.m_exportType;
			return parameters;
		}

		private void SelectConnectionInternal(Connection[] connections)
		{
			if (connections == null || !connections.Any())
			{
				return;
			}
			// Selection is delegated to the main window through its IConnectionSource interface.
			// Nothing happens when no main window exists.
			if (Kernel.UIService.FrmMain != null)
			{
				(Kernel.UIService.FrmMain as IConnectionSource).SelectConnections(connections, false);
			}
		}

		private void SaveSearchItemParameter()
		{
			if (m_currentSearchItemParameters == null)
			{
				return;
			}
			// Marks the current search as clean: no asterisk, and the loaded-search indicator is
			// shown.
			m_isSearchItemParametersModified = false;
			CurrentSearchItemParametersName = m_currentSearchItemParameters.Name;
			DisplayLoadedSearch = true;
		}

		private void SetAdvanceSearchFieldItems()
		{
			if (m_currentSearchItemParameters == null)
			{
				return;
			}
			
			var datas = m_currentSearchItemParameters.Data;
			var dataCount = datas.Length;
			
			// A Data array with zero or more than four entries leaves every field unchanged.
			if (dataCount > 4 || dataCount == 0)
			{
				return;
			}
			
			// Example: with 2 entries, slots 0 and 1 take them and slots 2 and 3 reset to None.
			// Null entries also reset their slot.
			for (int i = 0; i < 4; i++)
			{
				SearchItemData data = null;
				if (i < dataCount)
				{
					data = datas[i];
				}
				
				if (data != null)
				{
					this.m_searchFields[i].SelectSearchItem(data);
				}
				else
				{
					this.m_searchFields[i].SelectSearchItem(SearchItemType.None);
				}
			}
		}

		private void TvConnections_DoubleClick(object sender, EventArgs eventArgs)
		{
			// -1 means the double-click landed outside any row.
			var row = tvConnections.ClickedRow;
			if (row == -1)
			{
				return;
			}
			// ClickedRow indexes the arranged (sorted/filtered) objects, so the lookup goes through
			// ArrangedObjects to get the row the user actually clicked.
			var model = acConnections.ArrangedObjects().Cast<ConnectionModel>().ToArray()[(int)row];
			if (model != null)
			{
				// Opens with the user's default open mode from the options.
				var result = ActionManager.OpenConnection(model.Connection, OptionManager.Options.NavBarDefaultOpenConnectionMode);
			}
		}

		/// <summary>
		/// Feeds the table's context menu from a SessionMenuManager, rebuilding its items each time
		/// AppKit asks.
		/// </summary>
		private class SessionMenuMenuDelegate : NSMenuDelegate
		{
			private readonly SessionMenuManager m_manager;

			public SessionMenuMenuDelegate(SessionMenuManager manager)
			{
				m_manager = manager;
			}

			public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
			{
				
			}

			public override void NeedsUpdate(NSMenu menu)
			{
				// Removes the old items first so repeated openings do not duplicate them.
				// SetControlStates then runs before the items are added, so their states reflect
				// the current selection. Each manager menu entry is cast to
				// Client.ToolStripMenuItem when added.
				menu.RemoveAllItems();
				m_manager.SetControlStates();
				m_manager.Menus.ForEach(i =>
				{
					menu.AddItem(((Client.ToolStripMenuItem)i));
				});
			}
		}
	}
}
