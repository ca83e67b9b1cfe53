/*
 * Runs a multi-step wizard that gathers settings for importing entries from pasted CSV text or a
 * CSV file. Next and Back move `_tabIndex` through the tab view, skipping index 1 unless the
 * import mode is `UsernameTunnel`. Each move refreshes button state, then rebuilds either the
 * delimiter preview or the mapping rows for the tab just entered. The preview parses up to ten
 * data rows and stores the column names in `_columnNames`; mapping rows built later offer those
 * names as choices, so they only have choices once a preview has parsed something. A caller
 * collects the user's choices through `GetCsvImportSettingResults`.
 */
using Core;
using Core.Graphics;
using CoreGraphics;
using CsvHelper;
using CsvHelper.Configuration;
using Foundation;
using AppKit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Managers.CsvImportManager;
using CsvImportMapping = Daldevel.RemoteDesktopManager.Managers.CsvImportManager.CsvImportMapping;
using CsvImportSettings = Daldevel.RemoteDesktopManager.Managers.CsvImportManager.CsvImportSettings;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ImportGenericCsvViewController")]
    public partial class ImportGenericCsvViewController : BaseViewController
    {
        public ImportGenericCsvViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ImportGenericCsvViewController(NSCoder coder) : base(coder)
        {

        }

        public ImportGenericCsvViewController() : base("ImportGenericCsvViewController", NSBundle.MainBundle)
        {
        }

        #region Properties

        /// <summary>
        /// Builds a new array on every call, but it always wraps the same two button instances that
        /// `AwakeFromNib` configures.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSButton[]{_backButton, _nextButton};

        [Export("csvText")]
        public string CsvText
        {
            get => _csvText;
            set
            {
                // The value change is announced by hand around the field write so that bindings to
                // `csvText` see it; `UpdateControls` then re-checks whether Next may be enabled.
                WillChangeValue("csvText");
                _csvText = value;
                DidChangeValue("csvText");
                UpdateControls();
            }
        }

        [Export("customDelimiter")]
        public string CustomDelimiter
        {
            get => _customDelimiter;
            set
            {
                WillChangeValue("customDelimiter");
                _customDelimiter = value;
                DidChangeValue("customDelimiter");
                // A custom delimiter changes how the CSV splits, so the preview is parsed again on
                // each edit.
                UpdateMappingView();
            }
        }

        [Export("filename")]
        public string Filename
        {
            get => _filename;
            set
            {
                WillChangeValue("filename");
                _filename = value;
                DidChangeValue("filename");
                UpdateControls();
            }
        }

        [Export("availableDelimiterOptions")]
        NSArray AvailableDelimiterOptions => _availableDelimiterOptions ?? (_availableDelimiterOptions = UIHelper.GetEnumValues<CsvDelimiterOption>());
        NSArray _availableDelimiterOptions;

        [Export("availableImportModes")]
        NSArray AvailableImportModes => _availableImportModes ?? (_availableImportModes = UIHelper.GetEnumValues<GenericCsvImportMode>());
        NSArray _availableImportModes;

        [Export("delimiterOption")]
        EnumValueModel DelimiterOption
        {
            // Maps the stored enum back to the matching `EnumValueModel` in the options list; it
            // returns null if no entry has that value.
            get => AvailableDelimiterOptions.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)_delimiterOption);
            set
            {
                WillChangeValue("delimiterOption");
                // A null selection or an integer outside `CsvDelimiterOption` falls back to
                // `Comma` instead of storing an undefined enum value.
                if (value == null || !Enum.IsDefined(typeof(CsvDelimiterOption), value.Value))
                {
                    _delimiterOption = CsvDelimiterOption.Comma;
                }
                else
                {
                    _delimiterOption = (CsvDelimiterOption)value.Value;
                }
                DidChangeValue("delimiterOption");
                // The custom delimiter field is only visible while `Custom` is chosen; switching
                // away hides it but keeps `_customDelimiter`.
                customDelimiterOutlet.Hidden = _delimiterOption != CsvDelimiterOption.Custom;
                UpdateMappingView();
            }
        }

        [Export("hasHeaders")]
        bool HasHeaders
        {
            get => _hasHeaders;
            set
            {
                WillChangeValue("hasHeaders");
                _hasHeaders = value;
                DidChangeValue("hasHeaders");
                UpdateMappingView();
            }
        }

        [Export("importMode")]
        EnumValueModel ImportMode
        {
            get => AvailableImportModes.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)_importMode);
            set
            {
                WillChangeValue("importMode");
                // Same fallback rule as the delimiter option: null or undefined values become
                // `Username`, which is also the field's initial value.
                if (value == null || !Enum.IsDefined(typeof(GenericCsvImportMode), value.Value))
                {
                    _importMode = GenericCsvImportMode.Username;
                }
                else
                {
                    _importMode = (GenericCsvImportMode)value.Value;
                }
                DidChangeValue("importMode");
            }
        }

        [Export("isFile")]
        bool IsFile
        {
            get => _isFile;
            set
            {
                WillChangeValue("isFile");
                _isFile = value;
                DidChangeValue("isFile");
                UpdateControls();
            }
        }

        /// <summary>
        /// Collects the mapping rows in subview order and drops rows whose field is empty or only
        /// whitespace. Every subview of `mappingView` is cast to `ImportGenericCsvMappingsView`, so
        /// only mapping rows may be added to it.
        /// </summary>
        CsvImportMapping[] MappingObjects => mappingView.Subviews.Cast<ImportGenericCsvMappingsView>().Select(x => x.Mapping).Where(x => !string.IsNullOrWhiteSpace(x.MappingField)).ToArray();

        public CsvImportSettings GetCsvImportSettingResults
        {
            get
            {
                // `TemplateId` is `Guid.Empty` when no template was recorded by
                // `SelectConnectionType`. `Guid.Parse` throws if a recorded ID is not in GUID
                // format. `Delimiter` is resolved here, so `Custom` yields the current custom
                // text.
                var result = new CsvImportSettings {ConnectionType =  (GenericCsvImportMode) ImportMode.Value, TemplateId = _templateId != null ? Guid.Parse(_templateId) : Guid.Empty, IsUsingFilePath = IsFile, CsvFilePath = Filename, CsvPasteValue = CsvText, Delimiter = GetDelimiterValue(_delimiterOption), HasHeader = HasHeaders, ImportMappings = MappingObjects};
                return result;
            }
        }

        [Export("model")]
        public DataTableModel Model
        {
            get => _model;
            set
            {
                WillChangeValue("model");
                _model = value;
                DidChangeValue("model");
            }
        }

        [Export("templateTabIndex")]
        public int TemplateTabIndex
        {
            get => _templateTabIndex;
            set
            {
                WillChangeValue("templateTabIndex");
                _templateTabIndex = value;
                DidChangeValue("templateTabIndex");
                UpdateControls();
            }
        }

        /// <summary>
        /// Hides the base `View` with a typed cast; this throws if the loaded view is not an
        /// `ImportGenericCsvView`.
        /// </summary>
        public new ImportGenericCsvView View => (ImportGenericCsvView) base.View;
        #endregion

        //Fields
        readonly List<ImportGenericCsvMappingsView> _mappingControls = new List<ImportGenericCsvMappingsView>();
        /// <summary>
        /// Created in code, not from the nib; `AwakeFromNib` gives them titles, style and click
        /// handlers.
        /// </summary>
        readonly NSButton _nextButton = new NSButton();
        readonly NSButton _backButton = new NSButton();
        private bool _hasHeaders = true;
        private GenericCsvImportMode _importMode = GenericCsvImportMode.Username;
        private bool _isFile = true;
        string _csvText;
        string _customDelimiter;
        string _filename;
        /// <summary>
        /// Backs the preview table; `GenerateColumns` replaces it and `AddRowToDataModel` appends
        /// to it.
        /// </summary>
        DataTable _dataTable;
        CsvDelimiterOption _delimiterOption;
        /// <summary>
        /// Last column names given to `GenerateColumns`, either header names or generated `Column
        /// N` names; `CreateMappings` and `btn_AddMapping` read them.
        /// </summary>
        string[] _columnNames;
        /// <summary>
        /// Mirrors the selected index of `tabView`; only the Next and Back handlers change it.
        /// </summary>
        int _tabIndex;
        DataTableModel _model;
        /// <summary>
        /// Set only when leaving tab index 1 with Next, so it stays null unless the template step
        /// was shown.
        /// </summary>
        string _templateId;
        int _templateTabIndex;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            headerView.Title = UIResources.gbImportGenericCsvWizard;
            headerView.NSImage = ImageResources.DashboardImportLarge.ToNSImage();

            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = UIResources.butFinish;
                // Finish stays disabled until `UpdateControls` sees the mappings tab with a
                // non-empty delimiter.
                DialogHost.OKButton.Enabled = false;
            }

            _backButton.Title = UIResources.butPrevious;
            _backButton.BezelStyle = NSBezelStyle.Rounded;
            _backButton.Bordered = true;
            _backButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            _backButton.SetButtonType(NSButtonType.MomentaryPushIn);
            _backButton.Activated += (sender, args) => BackButtonActivated();

            _nextButton.Title = UIResources.butNext;
            _nextButton.BezelStyle = NSBezelStyle.Rounded;
            _nextButton.Bordered = true;
            _nextButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            _nextButton.SetButtonType(NSButtonType.MomentaryPushIn);
            _nextButton.Activated += (sender, args) => NextButtonActivated();

            // The custom clip view keeps the mapping list pinned at the origin when it fits inside
            // the visible area.
            mappingScrollView.ContentView = new ClipView(mappingScrollView.Frame)
            {
                DrawsBackground = false
            };
            mappingScrollView.DocumentView = mappingView;
            mappingScrollView.TranslatesAutoresizingMaskIntoConstraints = false;
            mappingView.TranslatesAutoresizingMaskIntoConstraints = false;
            // The mapping view is pinned to the left, top and right only. Its height comes from
            // the chain of 35-point rows built by `CreateImportGenericCsvMappingView`, which lets
            // the scroll view scroll when the rows overflow.
            mappingScrollView.ContentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(mappingView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, mappingScrollView.ContentView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(mappingView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, mappingScrollView.ContentView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(mappingView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, mappingScrollView.ContentView, NSLayoutAttribute.Right, 1, 0)
            });

            // Sets initial button state before any template is selected; on the template tab Next
            // is disabled until a row is chosen.
            UpdateControls();

            // Shared and local templates fill two separate array controllers, one for each inner
            // template tab, each sorted by title.
            foreach (var template in TemplateManager.SharedTemplates)
            {
                databaseArrayController.AddObject(new ConnectionModel(template));
            }

            databaseArrayController.SortDescriptors = new[] {new NSSortDescriptor("Title", true)};

            foreach (var template in TemplateManager.LocalTemplates)
            {
                localArrayController.AddObject(new ConnectionModel(template));
            }

            localArrayController.SortDescriptors = new[] {new NSSortDescriptor("Title", true)};

            // Watching selection changes re-enables Next as soon as a template row is picked in
            // either list.
            ObservingHandler.StartObserving(databaseArrayController, "selectionIndexes", NSKeyValueObservingOptions.New, UpdateControls);
            ObservingHandler.StartObserving(localArrayController, "selectionIndexes", NSKeyValueObservingOptions.New, UpdateControls);
        }

        #region Methods

        /// <summary>
        /// Appends one mapping row to a vertical chain inside `mappingView`. Only the last row is
        /// pinned to the container's bottom, so the old last row gives up that constraint before
        /// the new row takes it. With three rows, the container is 3 × 35 = 105 points tall.
        /// </summary>
        ImportGenericCsvMappingsView CreateImportGenericCsvMappingView(CsvImportMapping mapping, string[] columnNames)
        {
            var lastView = _mappingControls.LastOrDefault();
            if (lastView != null)
            {
                mappingView.RemoveConstraint(lastView.BottomConstraint);
                lastView.BottomConstraint = null;
            }

            var importGenericCsvMappingView = new ImportGenericCsvMappingsView(mapping, columnNames);
            importGenericCsvMappingView.OnDelete += ImportGenericCsvMappingView_OnDelete;
            _mappingControls.Add(importGenericCsvMappingView);

            importGenericCsvMappingView.LeftConstraint = NSLayoutConstraint.Create(importGenericCsvMappingView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, mappingView, NSLayoutAttribute.Left, 1, 0);
            // The first row attaches to the container's top; each later row attaches to the bottom
            // of the previous row.
            importGenericCsvMappingView.TopConstraint = NSLayoutConstraint.Create(importGenericCsvMappingView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, lastView ?? (NSObject)mappingView, lastView == null ? NSLayoutAttribute.Top : NSLayoutAttribute.Bottom, 1, 0);
            importGenericCsvMappingView.RightConstraint = NSLayoutConstraint.Create(importGenericCsvMappingView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, mappingView, NSLayoutAttribute.Right, 1, 0);
            importGenericCsvMappingView.BottomConstraint = NSLayoutConstraint.Create(importGenericCsvMappingView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, mappingView, NSLayoutAttribute.Bottom, 1, 0);

            mappingView.AddSubview(importGenericCsvMappingView);
            mappingView.AddConstraints(new[] {importGenericCsvMappingView.LeftConstraint, importGenericCsvMappingView.TopConstraint, importGenericCsvMappingView.RightConstraint, importGenericCsvMappingView.BottomConstraint});
            // The fixed height is what gives the chain, and so the scrollable content, its total
            // height.
            importGenericCsvMappingView.AddConstraint(NSLayoutConstraint.Create(importGenericCsvMappingView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 35));

            // Newly added controls join the Tab-key order.
            View.Window?.RecalculateKeyViewLoop();
            return importGenericCsvMappingView;
        }

        #region Event Callbacks

        private void NextButtonActivated()
        {
            // Leaving index 1 is when the chosen template is recorded, before the index moves on.
            if (_tabIndex == 1)
            {
                SelectConnectionType();
            }

            _tabIndex++;

            // Index 1 is skipped unless the mode is `UsernameTunnel`. For example, with
            // `Username`, Next from 0 goes 0→1→2.
            if (_tabIndex == 1 && _importMode != GenericCsvImportMode.UsernameTunnel)
            {
                _tabIndex++;
            }
            tabView.SelectAt((nint)_tabIndex);
            UpdateControls();
            HandleUpdateMappingViewOnTabSwitch();
        }

        private void BackButtonActivated()
        {
            _tabIndex--;

            // The mirror of the forward skip: with a mode other than `UsernameTunnel`, Back from 2
            // goes 2→1→0.
            if (_tabIndex == 1)
            {
                if (_importMode != GenericCsvImportMode.UsernameTunnel)
                {
                    _tabIndex--;
                }
            }
            tabView.SelectAt((nint)_tabIndex);
            UpdateControls();
            HandleUpdateMappingViewOnTabSwitch();
        }
        #endregion

        /// <summary>
        /// Recomputes all three button states from the current tab and inputs; it is called after
        /// tab moves, source edits and template selection changes.
        /// </summary>
        void UpdateControls()
        {
            if (tabView.Selected == templateTab)
            {
                // On the template tab, Next needs a selection in whichever inner tab (database or
                // local) is showing; any other inner tab leaves it disabled.
                _nextButton.Enabled = templateTabView.Selected == databaseTab ? databaseArrayController.SelectedObjects.Any() :
                    templateTabView.Selected == localTab ? localArrayController.SelectedObjects.Any() :
                    false;
            }
            else if (tabView.Selected != mappingsTab && ((IsFile && !string.IsNullOrEmpty(_filename) && File.Exists(_filename)) || (!IsFile && !string.IsNullOrEmpty(_csvText))))
            {
                _nextButton.Enabled = true;
            }
            else
            {
                _nextButton.Enabled = false;
            }

            // Finish is only possible on the mappings tab, and only when the delimiter resolves to
            // a non-empty string; for example, `Custom` with blank text keeps it disabled.
            DialogHost.OKButton.Enabled = tabView.Selected == mappingsTab && !string.IsNullOrEmpty(GetDelimiterValue(_delimiterOption));
            // Back is disabled only on the source tab.
            _backButton.Enabled = tabView.Selected != sourceTab;
        }

        /// <summary>
        /// Records the template ID from the list on the visible inner tab; any tab other than the
        /// database tab reads the local list.
        /// </summary>
        void SelectConnectionType()
        {
            if (templateTabView.Selected == databaseTab)
            {
                if (databaseArrayController.SelectedObjects.Length > 0)
                {
                    // With several selected objects the loop keeps the ID of the last
                    // `ConnectionModel`. With none selected, `_templateId` keeps its previous
                    // value.
                    foreach (var model in databaseArrayController.SelectedObjects)
                    {
                        if (model is ConnectionModel connectionModel)
                        {
                            _templateId = connectionModel.ID;
                        }
                    }
                }
            }
            else
            {
                if (localArrayController.SelectedObjects.Length > 0)
                {
                    foreach (var model in localArrayController.SelectedObjects)
                    {
                        if (model is ConnectionModel connectionModel)
                        {
                            _templateId = connectionModel.ID;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-reads the CSV source with the current delimiter and header setting and fills the
        /// preview table. A failure at any point leaves the preview as far as it got, without
        /// raising an error.
        /// </summary>
        void UpdateMappingView()
        {
            // Clears old rows and columns before reparsing, so a changed delimiter never mixes
            // columns from two parses.
            if (Model != null)
            {
                Model.RemoveAllObjects();
                foreach (var column in previewTableView.TableColumns())
                {
                    previewTableView.RemoveColumn(column);
                }
            }
            try
            {
                var isRowError = false;
                // Rows that CsvHelper flags as bad data set `isRowError` through this callback
                // instead of throwing, so the loop below can skip them.
                var configuration = new CsvConfiguration(Thread.CurrentThread.CurrentCulture)
                {
                    Delimiter = GetDelimiterValue(_delimiterOption),
                    BadDataFound = x =>
                    {
                        isRowError = true;
                    },
                };
                // Pasted text is read from memory, otherwise the file at `_filename` is opened;
                // both readers are disposed when the preview finishes.
                using (var sr = !IsFile ? new StringReader(_csvText) : (TextReader)new StreamReader(_filename))
                using (var csv = new CsvReader(sr, configuration))
                {
                    if (HasHeaders)
                    {
                        // CsvHelper needs a `Read` before `ReadHeader`, so the first record is
                        // taken as the header row and its names become the preview columns.
                        csv.Read();
                        csv.ReadHeader();
                        GenerateColumns(csv.HeaderRecord);
                    }

                    // At most ten data rows are read. A skipped bad row still uses one of the ten
                    // reads, so a source with bad rows shows fewer than ten.
                    for (var i = 0; i < 10; i++)
                    {
                        if (!csv.Read())
                        {
                            break;
                        }

                        // The flag is reset so that only the row that triggered it is skipped.
                        if (isRowError)
                        {
                            isRowError = false;
                            continue;
                        }

                        // Without headers, columns are created from the first good row's field
                        // count. For example, three fields give `Column 1`, `Column 2` and `Column
                        // 3`.
                        if (previewTableView.ColumnCount == 0)
                        {
                            var columnNames = new string[csv.Parser.Record.Length];
                            for (var j = 0; j < columnNames.Length; j++)
                            {
                                columnNames[j] = string.Format("Column {0}", j + 1);
                            }
                            GenerateColumns(columnNames);
                        }

                        AddRowToDataModel(csv.Parser.Record);
                    }

                    // Replacing the model through the property raises the change notice for
                    // `model` bindings; the table is then reloaded to show the new rows.
                    Model = new DataTableModel(_dataTable);
                    previewTableView.ReloadData();
                }
            }
            catch
            {
                //Don't crash, we'll just not have a preview
            }
        }

        /// <summary>
        /// Rebuilds the data table and binds one preview column for each name. Columns are keyed by
        /// their index, such as "0" and "1", so duplicate or empty header names still get distinct
        /// keys; the real name appears only as header text.
        /// </summary>
        void GenerateColumns(string[] columnNames)
        {
            _columnNames = columnNames;
            _dataTable = new DataTable();
            for (var i = 0; i < columnNames.Length; i++)
            {
                var name = columnNames[i];
                _dataTable.Columns.Add(i.ToString());
                ModelBinder.BindColumn(previewTableView, previewArrayController, new ColumnBinding {HeaderText = name, DataPropertyName = i.ToString(), Width = 120});
            }
        }

        void AddRowToDataModel(string[] row)
        {
            // Each row value lands in the column with the same index; `DataTable.Rows.Add` throws
            // if the row has more values than there are columns.
            _dataTable.Rows.Add(row);
        }

        /// <summary>
        /// Replaces all mapping rows. Re-entering the mappings tab discards rows the user added or
        /// edited earlier.
        /// </summary>
        void CreateMappings(string[] rowValues)
        {
            foreach (var view in mappingView.Subviews)
            {
                // Reuses the delete handler so each row's constraints and event subscription are
                // removed the same way as a user delete.
                ImportGenericCsvMappingView_OnDelete((ImportGenericCsvMappingsView)view);
            }

            if (HasHeaders)
            {
                // Suggested mappings are generated from the given header names; a missing
                // `ImportProperty` becomes the enum's default value.
                foreach (var mapping in GenericLoginCsvImporter.GenerateMapping(rowValues, false).Select(m => new CsvImportMapping { ImportProperty = m.ImportProperty ?? default, MappingField = m.MappingField }))
                {
                    // Token suggestions are kept only for the `Generic` and
                    // `UsernameTunnelAuthentificationCode` modes, and `MultiValue` suggestions
                    // only for `Generic`.
                    if (mapping.ImportProperty == ImportProperty.Token && _importMode != GenericCsvImportMode.Generic && _importMode != GenericCsvImportMode.UsernameTunnelAuthentificationCode)
                        continue;
                    if (mapping.ImportProperty == ImportProperty.MultiValue && _importMode != GenericCsvImportMode.Generic)
                        continue;
                    // Mapping fields and column choices are wrapped in dollar signs, as the import reads
                    // variables, so a header "Host" becomes "$Host$" on both sides and they match.
                    mapping.MappingField = $"${mapping.MappingField}$";
                    CreateImportGenericCsvMappingView(mapping, _columnNames?.Select(name => $"${name}$").ToArray());
                }
                return;
            }
            // Without a header row, three default rows are offered. Their fields have no dollar signs,
            // and _columnNames holds generated names such as "Column 1".
            CreateImportGenericCsvMappingView(new CsvImportMapping()
            {
                ImportProperty = ImportProperty.Title,
                MappingField = "Name",
            }, _columnNames?.Select(name => $"${name}$").ToArray());
            CreateImportGenericCsvMappingView(new CsvImportMapping()
            {
                ImportProperty = ImportProperty.Url,
                MappingField = "Host"
            }, _columnNames?.Select(name => $"${name}$").ToArray());
            CreateImportGenericCsvMappingView(new CsvImportMapping()
            {
                ImportProperty = ImportProperty.Password,
                MappingField = "Password"
            }, _columnNames?.Select(name => $"${name}$").ToArray());
        }

        [Action("BrowseCsvFile:")]
        void btn_BrowseCsvFile(NSObject sender)
        {
            ShowOpenFileDialog();
        }

        void ShowOpenFileDialog()
        {
            Kernel.UIService.ShowOpenPanel(FilterConsts.CSV_FILTER, false, filenames =>
            {
                // A cancelled or empty selection leaves `Filename` unchanged. Otherwise the first
                // path is used, and its setter refreshes the Next button.
                if (filenames != null && filenames.Length > 0)
                {
                    Filename = filenames[0];
                }
            }, false, true);
        }

        [Action("AddMapping:")]
        void btn_AddMapping(NSObject sender)
        {
            var mapping = new CsvImportMapping();
            // Adds an empty mapping row below the others, offering the current column names
            // wrapped in dollar signs, then scrolls so the new row is visible.
            var newMapping = CreateImportGenericCsvMappingView(mapping, _columnNames?.Select(name => $"${name}$").ToArray());
            if (newMapping != null)
            {
                mappingView.ScrollRectToVisible(newMapping.Frame);
            }
        }

        /// <summary>
        /// Removes one row from the chain and re-links its neighbours so the rows stay stacked
        /// without gaps. A sender that is not in `_mappingControls` is ignored.
        /// </summary>
        private void ImportGenericCsvMappingView_OnDelete(ImportGenericCsvMappingsView sender)
        {
            var index = _mappingControls.IndexOf(sender);
            if (index < 0)
            {
                return;
            }

            // A row's bottom constraint is null unless it is the last row, hence the separate
            // check.
            mappingView.RemoveConstraints(new[] {sender.LeftConstraint, sender.TopConstraint, sender.RightConstraint});
            if (sender.BottomConstraint != null)
            {
                mappingView.RemoveConstraint(sender.BottomConstraint);
            }

            // With a single row, nothing needs re-linking; the container simply loses its only row
            // and its height constraint chain.
            if (_mappingControls.Count > 1)
            {
                // Removing the first row re-attaches the second row to the container's top.
                if (index == 0)
                {
                    //first index
                    var nextMapping = _mappingControls[1];
                    mappingView.RemoveConstraint(nextMapping.TopConstraint);
                    nextMapping.TopConstraint = NSLayoutConstraint.Create(nextMapping, NSLayoutAttribute.Top, NSLayoutRelation.Equal, mappingView, NSLayoutAttribute.Top, 1, 0);
                    mappingView.AddConstraint(nextMapping.TopConstraint);
                }
                else if (index == _mappingControls.Count - 1)
                {
                    //last index
                    var previousMapping = _mappingControls[_mappingControls.Count - 2];
                    // Removing the last row makes the previous row the new last row, pinned to the
                    // container's bottom.
                    previousMapping.BottomConstraint = NSLayoutConstraint.Create(previousMapping, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, mappingView, NSLayoutAttribute.Bottom, 1, 0);
                    mappingView.AddConstraint(previousMapping.BottomConstraint);
                }
                else
                {
                    //any middle index
                    var previousMapping = _mappingControls[index - 1];
                    var nextMapping = _mappingControls[index + 1];
                    // For rows A, B, C, removing B re-attaches C's top to A's bottom.
                    mappingView.RemoveConstraint(nextMapping.TopConstraint);
                    nextMapping.TopConstraint = NSLayoutConstraint.Create(nextMapping, NSLayoutAttribute.Top, NSLayoutRelation.Equal, previousMapping, NSLayoutAttribute.Bottom, 1, 0);
                    mappingView.AddConstraint(nextMapping.TopConstraint);
                }
            }

            // The handler is unsubscribed and the list entry is removed only after the neighbours
            // are re-linked, since the code above reads neighbours by their old indices.
            sender.OnDelete -= ImportGenericCsvMappingView_OnDelete;
            sender.RemoveFromSuperview();
            _mappingControls.RemoveAt(index);

            // Forces an immediate layout so the scroll area reflects the shorter list.
            mappingScrollView.ContentView.Layout();
        }

        /// <summary>
        ///     Handles the mapping view CSV analysis and delimiter settings after switching to another tab.
        /// </summary>
        void HandleUpdateMappingViewOnTabSwitch()
        {
            if (tabView.Selected == delimiterTab)
            {
                // Entering the delimiter tab parses the source again, which picks up any change
                // made to the text or file on the earlier tab.
                UpdateMappingView();
            }
            else if (tabView.Selected == mappingsTab)
            {
                // Entering the mappings tab rebuilds the rows from the names stored by the last
                // preview parse.
                CreateMappings(_columnNames);
            }
        }

        /// <summary>
        /// Turns the option into the delimiter string. For example, `Comma` gives ",", `Semicolon`
        /// gives ";", and `Custom` gives whatever is typed in the custom field.
        /// </summary>
        string GetDelimiterValue(CsvDelimiterOption delimiterOption)
        {
            if (delimiterOption == CsvDelimiterOption.Comma)
            {
                return ",";
            }

            if (delimiterOption == CsvDelimiterOption.Semicolon)
            {
                return ";";
            }

            // Any option other than Comma or Semicolon uses the custom text, which may still be
            // null.
            return _customDelimiter;
        }

        #endregion

        /// <summary>
        /// Clip view for the mapping list that keeps content anchored at the origin whenever it
        /// fits inside the visible area.
        /// </summary>
        class ClipView : NSClipView
        {
            public ClipView(CGRect frame) : base(frame)
            {
            }

            /// <summary>
            /// Takes the bounds that `NSClipView` would allow and adjusts only the axes on which
            /// the document fits.
            /// </summary>
            public override CGRect ConstrainBoundsRect(CGRect proposedBounds)
            {
                var bounds = base.ConstrainBoundsRect(proposedBounds);
                if (DocumentView == null)
                {
                    return bounds;
                }

                var documentFrame = DocumentView.Frame;
                // If the visible width is at least the document width, there is nothing to scroll
                // horizontally, so the X origin is reset to 0; the height is handled the same way
                // below.
                if (proposedBounds.Width >= documentFrame.Width)
                {
                    bounds.X = 0;
                }

                if (proposedBounds.Height >= documentFrame.Height)
                {
                    bounds.Y = 0;
                }

                return bounds;
            }
        }
    }
}
