/*
 * Runs a macOS dialog in which the user browses variables by category and picks one, either
 * returning it through OK or copying it to the clipboard. The Categories property lazily builds a
 * two-level map from group title to item title to ExampleModel, using the include flags of the
 * SelectVariableParameter. LoadCategories turns that map into source-list entries whose Tag counts
 * up in the same order that Examples flattens the map, so a Tag is an index into Examples.
 * Choosing an entry calls ChangeModel, which swaps the key-value observed CurrentVariables and
 * column titles. Each ExampleModel lazily fills and sorts a four-column table, and the nested
 * delegate draws header rows and keeps them unselectable.
 */
using System;
using Foundation;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client;
using static Client.SourceListView;
using Core;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectVariablesViewController")]
    public class SelectVariablesViewController : BaseViewController
    {
        /// <summary>
        /// Backing field for the acVariables outlet, assigned when the nib is loaded.
        /// </summary>
        private NSArrayController
            _variables;

        private HeaderView
            _header;

        #pragma warning disable CS0108
        /// <summary>
        /// Backing field for the slCategories outlet; the category source list whose selection
        /// drives ChangeModel.
        /// </summary>
        private SourceListView _tabs;
        #pragma warning restore CS0108

        private NSTableView
            _variablesTable;
            
        /// <summary>
        /// Created in code rather than in the nib and handed to the dialog host through
        /// AdditionalDialogControls.
        /// </summary>
        private readonly NSButton
            _buttonCopy = new NSButton();

        /// <summary>
        /// Set only in OnBeforeOKClick; stays null until OK is accepted with a row selected.
        /// </summary>
        private string
            _selectedVariable;

        /// <summary>
        /// Default parameter used by the handle and coder constructors; the parameter constructor
        /// replaces it.
        /// </summary>
        private readonly SelectVariableParameter
            _parameter = new SelectVariableParameter(true);

        /// <summary>
        /// Stays null until the Categories getter first calls BuildCategory; afterwards the same
        /// instances are reused, so each ExampleModel keeps its cached table.
        /// </summary>
        private Dictionary<string, Dictionary<string, ExampleModel>> _categories;

        private DataTableModel _currentVariables = new DataTableModel();

        private string _descriptionColumnHeader = string.Empty;

        private string _nameColumnHeader = string.Empty;

        #region Constructors

        // Called when created from unmanaged code
        public SelectVariablesViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public SelectVariablesViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named after this class from the main bundle and uses the caller's flags
        /// instead of the default parameter.
        /// </summary>
        public SelectVariablesViewController(SelectVariableParameter parameter) : base("SelectVariablesViewController", NSBundle.MainBundle)
        {
            _parameter = parameter;
        }

        [Outlet]
        private NSArrayController acVariables
        {
            get { return this._variables; }
            set { this._variables = value; }
        }

        [Outlet]
        private HeaderView hvHeaderView
        {
            get { return this._header; }
            set { this._header = value; }
        }

        [Outlet]
        private SourceListView slCategories
        {
            get { return this._tabs; }
            set { this._tabs = value; }
        }

        [Outlet]
        private NSTableView tvVariables
        {
            get { return this._variablesTable; }
            set { this._variablesTable = value; }
        }

        /// <summary>
        /// Disposes each outlet that is set and nulls it through its property, so running it twice
        /// does no harm.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acVariables != null)
            {
                acVariables.Dispose();
                acVariables = null;
            }

            if (slCategories != null)
            {
                slCategories.Dispose();
                slCategories = null;
            }

            if (tvVariables != null)
            {
                tvVariables.Dispose();
                tvVariables = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }

        #endregion

        /// <summary>
        /// Wires the copy button, header, table delegate and double click, then fills the source
        /// list and shows the first example. ChangeModel(0) reads Examples[0], so at least one
        /// include flag must add an entry; otherwise the index is out of range.
        /// </summary>
        public override void AwakeFromNib()
        {    
            _buttonCopy.Title = UIResources.butCopyToClipboard;
            _buttonCopy.BezelStyle = NSBezelStyle.Rounded;
            _buttonCopy.Bordered = true;
            _buttonCopy.Font = NSFont.SystemFontOfSize(13);
            _buttonCopy.SetButtonType(NSButtonType.MomentaryPushIn);
            _buttonCopy.Activated += (sender, args) =>
            {
                // CurrentRow is the selected row of the current model; header rows cannot be
                // selected, so it is a variable row or null.
                var selectedRecord = CurrentVariables.CurrentRow;
                if (selectedRecord != null && DialogHost != null)
                {
                    // Copies the text of the "variable" column and closes the dialog without going
                    // through OnBeforeOKClick, so SelectedVariable is not set on this path.
                    ClipboardService.SetText(selectedRecord["variable"].ToString());
                    DialogHost.Close();
                }
            };

            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.RibbonVariableLarge;
            hvHeaderView.Title = UIResources.FrmSelectVariable_WizardTitle;

            // The delegate reads rows of CurrentVariables by table index, so the table's row order
            // must match the backing table.
            tvVariables.Delegate = new FormatVariableDelegate(this);
            tvVariables.DoubleClick += (sender, args) =>
            {
                // ClickedRow is -1 when the double click lands outside any row. Header rows are
                // ignored, and any other row acts like pressing OK, which then runs
                // OnBeforeOKClick.
                if (DialogHost != null && tvVariables.ClickedRow != -1 &&
                    !(bool) CurrentVariables.BackingTable.Rows[(int)tvVariables.ClickedRow]["IsHeader"])
                    DialogHost.OKButton.PerformClick(this);
            };

            LoadCategories();

            // Subscribed after LoadCategories so that filling the list does not trigger model
            // changes; Release removes this handler.
            slCategories.OnSelectionChanged += SourceListSelectionChanged;

            ChangeModel(0);
            slCategories.SelectRow(1, false);
        }
        
        /// <summary>
        /// Each inner key becomes a StandardListItem whose Tag is a running counter across all
        /// groups. For example, with General holding Session and Parent and Folder holding Site,
        /// the Tags are 0, 1 and 2. These match Examples[0..2] because both walk the same
        /// dictionaries in the same order. BuildCategory never stores empty groups, so skipping
        /// them here does not shift the counter.
        /// </summary>
        private void LoadCategories()
        {
            var generation = 0;
            var items = new List<HeaderListItem>();
            foreach (var pair in Categories)
            {
                var standardListItems = new List<StandardListItem>();
                foreach (var categoryName in pair.Value.Keys)
                    standardListItems.Add(new StandardListItem(categoryName, null, null)
                    {
                        Tag = generation++
                    });
                
                if(standardListItems.Count > 0)
                    items.Add(new HeaderListItem(pair.Key, standardListItems.ToArray()));
            }

            if (items.Count > 0)
                slCategories.LoadItems(items.ToArray());
        }

        /// <summary>
        /// The three groups are added in the order General, Environment, Folder, and each one only
        /// if some flag put an item into it. Global and Custom always get includeSession false,
        /// while Parent and every folder mode pass on IncludeSession.
        /// </summary>
        private void BuildCategory()
        {
            _categories = new Dictionary<string, Dictionary<string, ExampleModel>>();

            //General
            var generalDictionary = new Dictionary<string, ExampleModel>();

            if (_parameter.IncludeSession)
                generalDictionary.Add(UIResources.gbSessionVariables, new ExampleModel(VariableMode.Session, _parameter.IncludeSession, UIResources.gbVariables, UIResources.gbDescription));

            if (_parameter.IncludeParent)
                generalDictionary.Add(UIResources.gbParentVariables, new ExampleModel(VariableMode.Parent, _parameter.IncludeSession, UIResources.gbVariables, UIResources.gbDescription));

            if (_parameter.IncludeGlobal)
                generalDictionary.Add(UIResources.gbGlobalVariables, new ExampleModel(VariableMode.Global, false, UIResources.gbVariables, UIResources.gbDescription));

            if (_parameter.IncludeCustom)
                generalDictionary.Add(UIResources.gbCustomVariables, new ExampleModel(VariableMode.Custom, false, UIResources.gbVariables, UIResources.gbDescription));
            
            if(generalDictionary.Count > 0)
                _categories.Add(UIResources.gbGeneral, generalDictionary);


            //Environment
            var envDictionary = new Dictionary<string, ExampleModel>();

            // Both environment entries depend on the single IncludeEnvironment flag; they are
            // subclasses that fill their own tables.
            if (_parameter.IncludeEnvironment)
            {
                envDictionary.Add(UIResources.gbWindows, new WindowsVariableModel());
                envDictionary.Add(UIResources.gbUnix, new UnixVariableModel());
            }

            if(envDictionary.Count > 0)
                _categories.Add(UIResources.lblEnvironmentVariables, envDictionary);

            //Folder
            var folderDictionary = new Dictionary<string, ExampleModel>();

            if (_parameter.IncludeDatabase)
                folderDictionary.Add(UIResources.gbDatabaseVariables, new ExampleModel(VariableMode.Database,  _parameter.IncludeSession, UIResources.gbVariables, UIResources.gbDescription));

            if (_parameter.IncludeDomain)
                folderDictionary.Add(UIResources.gbDomainVariables, new ExampleModel(VariableMode.Domain, _parameter.IncludeSession, UIResources.gbVariables, UIResources.gbDescription));

            if (_parameter.IncludeSoftware)
                folderDictionary.Add(UIResources.gbSoftwareVariables, new ExampleModel(VariableMode.Software, _parameter.IncludeSession, UIResources.gbVariables, UIResources.gbDescription));

            if (_parameter.IncludeCompany)
                folderDictionary.Add(UIResources.gbCompanyVariables, new ExampleModel(VariableMode.Company, _parameter.IncludeSession, UIResources.gbVariables, UIResources.gbDescription));

            if (_parameter.IncludeSite)
                folderDictionary.Add(UIResources.gbSiteVariables, new ExampleModel(VariableMode.Site, _parameter.IncludeSession, UIResources.gbVariables, UIResources.gbDescription));

            if (_parameter.IncludeComputer)
                folderDictionary.Add(UIResources.gbComputerVariables, new ExampleModel(VariableMode.Computer, _parameter.IncludeSession, UIResources.gbVariables, UIResources.gbDescription));

            if (_parameter.IncludeIdentity)
                folderDictionary.Add(UIResources.gbIdentityVariables, new ExampleModel(VariableMode.Identity, _parameter.IncludeSession, UIResources.gbVariables, UIResources.gbDescription));

            if (_parameter.IncludeCustomer)
                folderDictionary.Add(UIResources.gbCustomerVariables, new ExampleModel(VariableMode.Customer, _parameter.IncludeSession, UIResources.gbVariables, UIResources.gbDescription));

            if(folderDictionary.Count > 0)
                _categories.Add(UIResources.gbFolder, folderDictionary);
        }

        /// <summary>
        /// row is a Tag value, that is, an index into the flattened Examples array. The model's
        /// table is built on first access and then reused.
        /// </summary>
        private void ChangeModel(int row)
        {
            var model = Examples[row];
            
            CurrentVariables = model.Model;
            // Clears the selection so that no index from the previously shown table carries over
            // to the new one.
            CurrentVariables.SelectionIndexes = new NSIndexSet();

            NameColumnHeader = model.NameColumnHeader;
            DescriptionColumnHeader = model.DescriptionColumnHeader;
        }

        /// <summary>
        /// Extra controls for the dialog host to show next to its own buttons; here only the copy
        /// button.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[]
        {
            _buttonCopy
        };

        /// <summary>
        /// If the base check fails, nothing is recorded and OK is refused. Otherwise OK is always
        /// allowed; with no selected row, SelectedVariable keeps its earlier value.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            var row = CurrentVariables.CurrentRow;

            if (row != null)
            {
                SelectedVariable = row["variable"].ToString();
            }

            return true;
        }

        /// <summary>
        /// A null sender, meaning no item is selected, leaves the current table as it is.
        /// </summary>
        private void SourceListSelectionChanged(StandardListItem sender)
        {
            if (sender != null)
                ChangeModel((int)sender.Tag);
        }
        
        #region NSTableViewDelegate

        /// <summary>
        /// Subclassed to change the font of the variable
        /// </summary>
        private class FormatVariableDelegate : NSTableViewDelegate
        {
            /// <summary>
            /// Gives the delegate access to CurrentVariables, which can change after the delegate
            /// is created, so each call reads the current table.
            /// </summary>
            private readonly SelectVariablesViewController _owner;

            public FormatVariableDelegate(SelectVariablesViewController owner)
            {
                this._owner = owner;
            }

            /// <summary>
            /// For a header row this adds a one-unit line across the row, inset 8 on each side at y
            /// 10, and then a label at (8, 1). The label is added after the line and draws its
            /// background, so it covers the line behind the text. Other rows get nothing extra.
            /// </summary>
            public override void DidAddRowView(NSTableView tableView, NSTableRowView rowView, nint row)
            {
                var dataRow = _owner.CurrentVariables.BackingTable.Rows[(int)row];

                if ((bool)dataRow["IsHeader"])
                {
                    var line = new NSBox(new CGRect(8, 10, rowView.Frame.Width - 16, 1)) {BoxType = NSBoxType.NSBoxCustom, TitlePosition= NSTitlePosition.NoTitle, BorderColor= NSColor.DisabledControlText};
                    var textField = new NSTextField {Editable = false, Selectable = false, BackgroundColor= NSColor.ControlBackground, DrawsBackground = true, StringValue = (string)dataRow["variable"], Bordered = false, Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize), TextColor = NSColor.DisabledControlText};
                    textField.SizeToFit ();
                    textField.SetFrameOrigin (new CGPoint (8.0f, 1f));
                    rowView.AddSubview(line);
                    rowView.AddSubview(textField);
                }
            }

            /// <summary>
            /// Removes every subview the row view holds when it leaves the table, so the header
            /// line and label added above do not stay on a reused row view.
            /// </summary>
            public override void DidRemoveRowView(NSTableView tableView, NSTableRowView rowView, nint row)
            {
                foreach (var item in rowView.Subviews)
                {
                    item.RemoveFromSuperview();
                }
            }

            /// <summary>
            /// Header rows are 19 high and variable rows 17.
            /// </summary>
            public override nfloat GetRowHeight(NSTableView tableView, nint row)
            {
                var dataRow = _owner.CurrentVariables.BackingTable.Rows[(int)row];

                if ((bool)dataRow["IsHeader"])
                    return 19f;
                return 17f;
            }

            /// <summary>
            /// Header rows get no cell view, so only the decoration from DidAddRowView shows. For
            /// other rows the column is identified by comparing its header title with the variables
            /// title; any other column shows the description.
            /// </summary>
            public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
            {
                var dataRow = _owner.CurrentVariables.BackingTable.Rows[(int)row];
                NSTableCellView cellView = null;

                if (!(bool) dataRow["IsHeader"])
                {
                    cellView = tableView.MakeView("combo", this) as NSTableCellView;
                    if(tableColumn.HeaderCell.Title == UIResources.gbVariables)
                        cellView.TextField.StringValue = StringUtils.NullToEmpty((string)dataRow["variable"]);
                    else
                        cellView.TextField.StringValue = StringUtils.NullToEmpty((string)dataRow["description"]);
                }
                
                return cellView;
            }

            /// <summary>
            /// Keeps header rows from being selected, which is what lets the copy, double-click and
            /// OK paths treat the current row as a variable.
            /// </summary>
            public override bool ShouldSelectRow(NSTableView tableView, nint row)
            {
                var dataRow = _owner.CurrentVariables.BackingTable.Rows[(int)row];
                return !(bool) dataRow["IsHeader"];
            }
        }
        #endregion

        /// <summary>
        /// The setter wraps the assignment in WillChangeValue/DidChangeValue for the
        /// "currentVariables" key, so key-value observers bound to it see every model swap.
        /// </summary>
        [Export("currentVariables")]
        public DataTableModel CurrentVariables
        {
            get { return _currentVariables; }
            set
            {
                WillChangeValue("currentVariables");
                _currentVariables = value;
                DidChangeValue("currentVariables");
            }
        }

        public string SelectedVariable
        {
            get { return _selectedVariable; }
            private set { _selectedVariable = value; }
        }

        /// <summary>
        /// Hides the base View with a cast, so it throws if the loaded view is not a
        /// SelectVariablesView.
        /// </summary>
        public new SelectVariablesView View => (SelectVariablesView) base.View;

        /// <summary>
        /// Exported with change notifications like CurrentVariables, so a binding on
        /// "descriptionColumnHeader" follows the selected model.
        /// </summary>
        [Export("descriptionColumnHeader")]
        public string DescriptionColumnHeader
        {
            get { return _descriptionColumnHeader; }
            set
            {
                WillChangeValue("descriptionColumnHeader");
                _descriptionColumnHeader = value;
                DidChangeValue("descriptionColumnHeader");
            }
        }

        /// <summary>
        /// Same notification pattern for the variable column's title under the "nameColumnHeader"
        /// key.
        /// </summary>
        [Export("nameColumnHeader")]
        public string NameColumnHeader
        {
            get { return _nameColumnHeader; }
            set
            {
                WillChangeValue("nameColumnHeader");
                _nameColumnHeader = value;
                DidChangeValue("nameColumnHeader");
            }
        }
        
        /// <summary>
        /// Removes the selection handler only when the base release succeeds; otherwise it returns
        /// false and leaves everything attached.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            slCategories.OnSelectionChanged -= SourceListSelectionChanged;

            return true;
        }

        /// <summary>
        /// Builds a new array on each read, group by group and item by item, in the order
        /// LoadCategories numbered the Tags. The elements are the cached ExampleModel instances.
        /// </summary>
        private ExampleModel[] Examples
        {
            get
            {
                var examples = new List<ExampleModel>();

                foreach (var item in Categories.Values)
                {
                    examples.AddRange(item.Values);
                }

                return examples.ToArray();
            }
        }

        /// <summary>
        /// Builds the category map on first read and reuses it afterwards.
        /// </summary>
        private Dictionary<string, Dictionary<string, ExampleModel>> Categories
        {
            get
            {
                if (_categories == null)
                    BuildCategory();
                return _categories;
            }
        }

        #region ExampleModel
        /// <summary>
        /// One selectable example: a mode, a session flag and two column titles, plus a table that
        /// is built on the first read of Model and then cached. Subclasses replace
        /// BuildExampleModel to fill the table from other sources.
        /// </summary>
        private class ExampleModel
        {
            public const string KEY_COL_NAME = "colName";

            /// <summary>
            /// When false, variables whose GroupName is "Session" are left out, and Session mode
            /// skips the default variables.
            /// </summary>
            private readonly bool _includeSession;

            private readonly VariableMode _mode;

            private string _descriptionColumnHeader;

            private DataTableModel _model;

            private string _nameColumnHeader;

            public ExampleModel(VariableMode mode, bool includeSession, string nameColumnHeader, string descriptionColumnHeader)
            {
                this._mode = mode;
                this._includeSession = includeSession;

                this.NameColumnHeader = nameColumnHeader;
                this.DescriptionColumnHeader = descriptionColumnHeader;
            }

            public string DescriptionColumnHeader
            {
                get => _descriptionColumnHeader;
                set => _descriptionColumnHeader = value;
            }

            public DataTableModel Model
            {
                get
                {
                    if (_model == null)
                        BuildModel();
                    return _model;
                }
            }

            public string NameColumnHeader
            {
                get => _nameColumnHeader;
                set => _nameColumnHeader = value;
            }

            /// <summary>
            /// Rows hold variable, description, depth and IsHeader. A header for the mode comes
            /// first, then every managed variable that supports the mode. Session mode also adds
            /// the default variables (only with session included) and the option variables. Parent
            /// mode adds the parent variables.
            /// </summary>
            protected virtual void BuildExampleModel(DataTable table)
            {
                table.Rows.Add(GetHeaderString(_mode), string.Empty, 0, true);
                
                foreach (var variable in VariableManager.Variables)
                {
                    if (variable.IsSupportedMode(_mode))
                    {
                        // Without session variables, variables in the "Session" group are
                        // skipped for this mode; all others are kept.
                        if (!_includeSession && variable.GroupName == "Session")
                            continue;

                        table.Rows.Add(variable.GetFormatedName(_mode), variable.Description, 0, false);
                    }
                }

                if (_mode == VariableMode.Session)
                {
                    if (_includeSession)
                    {
                        foreach (var v in VariableManager.GetDefaultVariables())
                        {
                            table.Rows.Add(v.Key, v.Value, 0, false);
                        }
                    }

                    foreach (var variable in OptionManager.Options.VariablesArray)
                    {
                        table.Rows.Add(variable.Name, variable.Value, 0, false);
                    }
                   
                }

                if (_mode == VariableMode.Parent)
                {
                    foreach (var parent in VariableManager.GetParentVariables())
                    {
                        table.Rows.Add(parent.Key, parent.Value, 0, false);
                    }
                }
                
                // Custom mode drops the generic header added first, so its only headers are Data
                // Source at depth 0 and Options at depth 1. Because the sort orders by depth,
                // every option row lands after every data-source row. A header is added only when
                // its list is not empty.
                if (_mode == VariableMode.Custom)
                {
                    table.Rows.RemoveAt(0);

                    if (ConnectionManager.DataSourceSettings.DataSourceVariables.Length > 0)
                        table.Rows.Add(UIResources.gbDataSource, string.Empty, 0, true);

                    foreach (var variable in ConnectionManager.DataSourceSettings.DataSourceVariables)
                    {
                        table.Rows.Add(variable.Name, variable.Description, 0, false);
                    }

                    if (OptionManager.Options.VariablesArray.Length > 0)
                        table.Rows.Add(UIResources.gbOptions, string.Empty, 1, true);

                    foreach (var variable in OptionManager.Options.VariablesArray)
                    {
                        table.Rows.Add(variable.Name, variable.Value, 1, false);
                    }
                }
            }

            private static void AddHeader(DataTable table, string variable, string description)
            {
                table.Rows.Add(variable, description, 0, false);
            }

            /// <summary>
            /// Group shares the parent label. Every mode not listed, including Session and Custom,
            /// falls back to the entry label.
            /// </summary>
            private string GetHeaderString(VariableMode mode)
            {
                switch (mode)
                {
                    case VariableMode.Parent:
                        return UIResources.lblParentVariables;
                    case VariableMode.Computer:
                        return UIResources.lblComputerHardwareVariables;
                    case VariableMode.Site:
                        return UIResources.lblSiteVariables;
                    case VariableMode.Identity:
                        return UIResources.lblIdentityVariables;
                    case VariableMode.Company:
                        return UIResources.lblCompanyVariables;
                    case VariableMode.Domain:
                        return UIResources.lblDomainVariables;
                    case VariableMode.Customer:
                        return UIResources.lblCustomerVariables;
                    case VariableMode.Database:
                        return UIResources.lblDatabaseVariables;
                    case VariableMode.Global:
                        return UIResources.lblGlobalVariables;
                    case VariableMode.Software:
                        return UIResources.lblSoftwareVariables;
                    case VariableMode.Group:
                        return UIResources.lblParentVariables;
                    default:
                        return UIResources.lblEntryVariables;

                }
            }

            /// <summary>
            /// Column order must match the argument order used by every Rows.Add call: variable,
            /// description, depth, IsHeader.
            /// </summary>
            private void BuildModel()
            {
                var table = new DataTable();
                // ReSharper disable StringLiteralTypo
                table.Columns.Add(new DataColumn("variable", typeof(string)));
                table.Columns.Add(new DataColumn("description", typeof(string)));
                table.Columns.Add(new DataColumn("depth", typeof(int)));
                table.Columns.Add(new DataColumn("IsHeader", typeof(bool)));
                // ReSharper restore StringLiteralTypo

                BuildExampleModel(table);

                // Sorts by depth first, then headers before non-headers, then by ordinal name, so
                // uppercase names come before lowercase ones. For example, [Options(1, header),
                // b(1), DataSource(0, header), a(0)] becomes DataSource, a, Options, b.
                table.Rows.Sort((first, second) =>
                {
                    int result = (int)first["depth"] - (int)second["depth"];

                    // Subtracts the first row's flag from the second's. A header first against a
                    // non-header second gives 0 - 1 = -1, so the header sorts first; two headers
                    // or two plain rows give 0 and fall through to the name.
                    result = result == 0 ? Convert.ToByte((bool)second["IsHeader"]) - Convert.ToByte((bool)first["IsHeader"]) : result;

                    if(result == 0)
                        return string.CompareOrdinal((string)first["variable"], (string)second["variable"]);

                    return result;

                });

                _model = new DataTableModel(table);
            }
        }

        /// <summary>
        /// Windows environment example: the second column holds each variable's Example text under
        /// an example column title. The base constructor's mode and session flag are not used by
        /// this override.
        /// </summary>
        private class WindowsVariableModel : ExampleModel
        {
            public WindowsVariableModel() : base(VariableMode.Environment, false, UIResources.gbVariables, UIResources.gbExample)
            {
            }

            /// <summary>
            /// Adds one header and then one row per Windows environment variable; BuildModel still
            /// sorts them by name after the header.
            /// </summary>
            protected override void BuildExampleModel(DataTable table)
            {
                //Header
                table.Rows.Add(UIResources.gbWindows, string.Empty, 0, true);

                foreach (var variable in VariableManager.EnvironmentVariables)
                {
                    table.Rows.Add(variable.Name, variable.Example, 0, false);
                }
            }
        }

        /// <summary>
        /// Unix counterpart of the Windows model: the second column holds each variable's Value
        /// under a value column title.
        /// </summary>
        private class UnixVariableModel : ExampleModel
        {
            public UnixVariableModel() : base(VariableMode.Environment, false, UIResources.gbVariables, UIResources.gbValue)
            {
            }

            /// <summary>
            /// Adds one header and then every Unix environment variable with its value, all at
            /// depth 0, so the sort keeps the header on top.
            /// </summary>
            protected override void BuildExampleModel(DataTable table)
            {
                //Header
                table.Rows.Add(UIResources.gbUnix, string.Empty, 0, true);

                foreach (var variable in VariableManager.UnixEnvironmentVariables)
                {
                    table.Rows.Add(variable.Name, variable.Value, 0, false);
                }
            }
        }
        #endregion
    }
}
