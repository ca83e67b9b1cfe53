/*
 * Runs a multi-page CSV import wizard: the user picks a file or pastes text, may choose a
 * connection template, sets delimiter and header options, then maps CSV columns to import
 * properties. Next and Previous move through the tab view by _tabIndex, and they skip the template
 * page unless the import mode is Template. Bound property setters raise key-value change
 * notifications, then call UpdateState to re-enable buttons or SetPreviewModelFromText to re-parse
 * the preview. Parsing records the column labels in _csvColumnsOptions, which PopulateMappingsView
 * turns into a vertical stack of mapping rows. GetCsvImportSettingResults collects the final
 * choices.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Foundation;
using AppKit;
using Daldevel.UIGrid;
using Client;
using Client.Scaffolds;
using Core;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Managers;
using CsvHelper;
using Daldevel.RemoteDesktopManager.Managers.CsvImportManager;
using Daldevel.RemoteDesktopManager.Properties;
using CsvHelper.Configuration;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(ImportGenericCsvViewController))]
    public class ImportGenericCsvViewController : BaseViewController
    {
        /// <summary>
        /// Tab index of the template page. OnNextClicked and OnPreviousClicked step over this index
        /// unless the import mode is Template.
        /// </summary>
        private const int TemplatePage = 1;

        /// <summary>
        /// Mapping rows in top-to-bottom order. AppendMappingView and OnDeleteMapping rely on this
        /// order to find each row's neighbours when they rewire the chained layout constraints.
        /// </summary>
        private readonly List<ImportGenericCsvMappingsView> _mappingsViews = new List<ImportGenericCsvMappingsView>();
        private readonly NSButton _nextButton = new NSButton();
        private readonly NSButton _previousButton = new NSButton();

        private NSArray _availableDelimiterOptions;
        private NSArray _availableImportModes;
        /// <summary>
        /// Column labels for the current CSV. They come from the header record, or are "Column 1",
        /// "Column 2", … when there is no header. They feed both the preview columns and the
        /// mapping choices.
        /// </summary>
        private string[] _csvColumnsOptions;
        private string _csvText;
        private string _customDelimiter;
        /// <summary>
        /// Holds the preview rows. UpdatePreview replaces it each time the columns are rebuilt, and
        /// AddCsvLineInModel appends to it.
        /// </summary>
        private Core.DataTable _dataTable;
        private CsvDelimiterOption _delimiter;
        private string _filePath;
        private bool _hasHeaders = true;
        private GenericCsvImportMode _importMode = GenericCsvImportMode.Typical;
        private bool _isFile = true;
        private DataTableModel _model;
        /// <summary>
        /// Index of the selected wizard tab. Only the Next and Previous handlers change it, and
        /// they pass it to tabView.SelectAt.
        /// </summary>
        private int _tabIndex;
        private string _templateID;
        private int _templateTabIndex;

        public ImportGenericCsvViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ImportGenericCsvViewController(NSCoder coder) : base(coder)
        {
        }

        public ImportGenericCsvViewController() : base(nameof(ImportGenericCsvViewController), NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// The dialog host shows these two buttons next to its own OK button; they are what move
        /// the user between wizard pages.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new NSButton[]
        {
            _previousButton,
            _nextButton
        };

        #region Variables

        [Export("csvText")]
        public string CsvText
        {
            get => _csvText;
            set
            {
                WillChangeValue(nameof(CsvText));
                
                _csvText = value;
                
                DidChangeValue(nameof(CsvText));

                // Pasted text can switch the Next button between enabled and disabled, so the
                // button state is recomputed after each edit.
                UpdateState();
            }
        }

        [Export("customDelimiter")]
        public string CustomDelimiter
        {
            get => _customDelimiter;
            set
            {
                WillChangeValue(nameof(CustomDelimiter));

                _customDelimiter = value;

                DidChangeValue(nameof(CustomDelimiter));

                // A custom delimiter changes how the text splits into columns, so the preview is
                // parsed again.
                SetPreviewModelFromText();
            }
        }

        [Export("filename")]
        public string Filename
        {
            get => _filePath;
            set
            {
                WillChangeValue(nameof(Filename));

                _filePath = value;

                DidChangeValue(nameof(Filename));

                // Setting the path from the open panel or the text field re-checks whether the
                // file exists, and that check drives the Next button.
                UpdateState();
            }
        }

        /// <summary>
        /// Builds a new settings object on each read. TemplateId is Guid.Empty when no template was
        /// applied, Delimiter goes through the same mapping as the preview parser, and only
        /// mappings with a non-blank field are included.
        /// </summary>
        public CsvImportSettings GetCsvImportSettingResults => new CsvImportSettings
        {
            ConnectionType = _importMode,
            TemplateId = _templateID != null ? Guid.Parse(_templateID) : Guid.Empty,
            IsUsingFilePath = _isFile,
            CsvFilePath = Filename,
            CsvPasteValue = CsvText,
            Delimiter = GetDelimiterChar(_delimiter),
            HasHeader = _hasHeaders,
            ImportMappings = Mappings
        };

        [Export("model")]
        public DataTableModel Model
        {
            get => _model;
            set
            {
                WillChangeValue(nameof(Model));

                _model = value;

                DidChangeValue(nameof(Model));
            }
        }

        [Export("templateTabIndex")]
        public int TemplateTabIndex
        {
            get => _templateTabIndex;
            set
            {
                WillChangeValue(nameof(TemplateTabIndex));

                _templateTabIndex = value;

                DidChangeValue(nameof(TemplateTabIndex));

                // Each write triggers an UpdateState pass.
                UpdateState();
            }
        }

        /// <summary>
        /// Hides the base View with the concrete view type the nib loads; the cast assumes the
        /// nib's root view is an ImportGenericCsvView.
        /// </summary>
        public new ImportGenericCsvView View => (ImportGenericCsvView)base.View;

        #endregion

        #region Collections

        [Export("availableDelimiterOptions")]
        private NSArray AvailableDelimiterOptions
        {
            get
            {
                // Built once on first access and cached, so the bound popup sees the same array
                // instance on each read.
                if (_availableDelimiterOptions == null)
                {
                    _availableDelimiterOptions = UIHelper.GetEnumValues<CsvDelimiterOption>();
                }

                return _availableDelimiterOptions;
            }
        }

        [Export("availableImportModes")]
        private NSArray AvailableImportModes
        {
            get
            {
                // Cached the same way as the delimiter list.
                if (_availableImportModes == null)
                {
                    _availableImportModes = UIHelper.GetEnumValues<GenericCsvImportMode>();
                }

                return _availableImportModes;
            }
        }

        #endregion

        #region Bindings

        [Export("delimiterOption")]
        private EnumValueModel DelimiterOption
        {
            set
            {
                WillChangeValue(nameof(DelimiterOption));
                // A null selection or a number outside the enum falls back to Tab. The stored
                // delimiter therefore always names a defined option.
                if (value == null || !Enum.IsDefined(typeof(CsvDelimiterOption), value.Value))
                {
                    _delimiter = CsvDelimiterOption.Tab;
                }
                else
                {
                    _delimiter = (CsvDelimiterOption)value.Value;
                }
                DidChangeValue(nameof(DelimiterOption));

                // The custom text field is shown only for the Custom option, and the preview is
                // then rebuilt with the new separator.
                customDelimiterOutlet.Hidden = _delimiter != CsvDelimiterOption.Custom;
                SetPreviewModelFromText();
            }
        }

        [Export("hasHeaders")]
        private bool HasHeaders
        {
            get => _hasHeaders;
            set
            {
                WillChangeValue(nameof(HasHeaders));

                _hasHeaders = value;

                DidChangeValue(nameof(HasHeaders));

                // The header flag decides whether the first record becomes column labels or a data
                // row, so the preview is rebuilt.
                SetPreviewModelFromText();
            }
        }

        [Export("importMode")]
        private EnumValueModel ImportMode
        {
            set
            {
                WillChangeValue(nameof(ImportMode));

                // A null or undefined selection falls back to Typical. The mode is only read
                // later: by the Next/Previous handlers to decide whether to show the template
                // page, and by PopulateMappingsView to filter generated mappings. That is why no
                // refresh happens here.
                if (value == null || !Enum.IsDefined(typeof(GenericCsvImportMode), value.Value))
                {
                    _importMode = GenericCsvImportMode.Typical;
                }
                else
                {
                    _importMode = (GenericCsvImportMode)value.Value;
                }

                DidChangeValue(nameof(ImportMode));
            }
        }

        [Export("isFile")]
        private bool IsFile
        {
            get => _isFile;
            set
            {
                WillChangeValue(nameof(IsFile));

                _isFile = value;

                DidChangeValue(nameof(IsFile));

                // Switching between file and pasted text changes which input UpdateState
                // validates.
                UpdateState();
            }
        }

        #endregion


        /// <summary>
        /// Reads the mapping rows back from the container's subviews rather than from
        /// _mappingsViews. Every subview is cast to ImportGenericCsvMappingsView, and rows whose
        /// field is empty or whitespace are dropped.
        /// </summary>
        private CsvImportMapping[] Mappings => mappingView.Subviews.Cast<ImportGenericCsvMappingsView>().Select(c => c.Mapping).Where(c => !string.IsNullOrWhiteSpace(c.MappingField)).ToArray();

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.gbImportGenericCsvWizard;
            headerView.Image = ImageResources.DashboardImportLarge;

            // The OK button is retitled Finish and stays disabled until UpdateState sees the
            // mappings tab with a usable delimiter.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = UIResources.butFinish;
                DialogHost.OKButton.Enabled = false;
            }

            _previousButton.Title = UIResources.butPrevious;
            _previousButton.BezelStyle = NSBezelStyle.Rounded;
            _previousButton.Bordered = true;
            _previousButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            _previousButton.SetButtonType(NSButtonType.MomentaryPushIn);
            _previousButton.Activated += OnPreviousClicked;

            _nextButton.Title = UIResources.butNext;
            _nextButton.BezelStyle = NSBezelStyle.Rounded;
            _nextButton.Bordered = true;
            _nextButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            _nextButton.SetButtonType(NSButtonType.MomentaryPushIn);
            _nextButton.Activated += OnNextClicked;

            // The custom clip view keeps the mapping list pinned to the origin when it is smaller
            // than the visible area. Auto Layout is then turned on for both views so the
            // constraints below size the list.
            mappingScrollView.ContentView = new HreizontalCenteredClipView(mappingScrollView.Frame);
            mappingScrollView.ContentView.DrawsBackground = false;
            mappingScrollView.DocumentView = mappingView;
            mappingScrollView.TranslatesAutoresizingMaskIntoConstraints = false;
            mappingView.TranslatesAutoresizingMaskIntoConstraints = false;

            // The list is pinned to the left, top and right of the clip view. No bottom constraint
            // is added, so its height comes from the stacked rows and can grow past the visible
            // area and scroll.
            mappingScrollView.ContentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(mappingView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, mappingScrollView.ContentView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(mappingView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, mappingScrollView.ContentView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(mappingView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, mappingScrollView.ContentView, NSLayoutAttribute.Right, 1, 0)
            });

            // Sets the initial enabled state of the buttons before any input.
            UpdateState();

            // Shared and local templates go into separate array controllers, each sorted by Name
            // ascending, for the two inner tabs of the template page.
            foreach (var connection in TemplateManager.SharedTemplates)
            {
                databaseArrayController.AddObject(new ConnectionModel(connection));
            }

            databaseArrayController.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor(nameof(ConnectionModel.Name), true) };

            foreach (var connection in TemplateManager.LocalTemplates)
            {
                localArrayController.AddObject(new ConnectionModel(connection));
            }

            localArrayController.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor(nameof(ConnectionModel.Name), true) };

            // A change of row selection in either template list re-runs UpdateState, which enables
            // Next on the template page once a row is selected.
            ObservingHandler.StartObserving(databaseArrayController, nameof(NSArrayController.SelectionIndex), NSKeyValueObservingOptions.New, UpdateState);
            ObservingHandler.StartObserving(localArrayController, nameof(NSArrayController.SelectionIndex), NSKeyValueObservingOptions.New, UpdateState);
        }

        /// <summary>
        /// Appends a row below the current last one. Only the last row is pinned to the container's
        /// bottom, so that constraint moves from the previous last row to the new one. Example with
        /// rows A, B and then C added: A.top = container.top, B.top = A.bottom, C.top = B.bottom,
        /// C.bottom = container.bottom, and B's bottom constraint is removed.
        /// </summary>
        private ImportGenericCsvMappingsView AppendMappingView(CsvImportMapping mapping, string[] csvColumnsOptions)
        {
            var last = _mappingsViews.LastOrDefault();
            if (last != null)
            {
                mappingView.RemoveConstraint(last.BottomConstraint!);
                last.BottomConstraint = null;
            }

            var view = new ImportGenericCsvMappingsView(mapping, csvColumnsOptions);
            view.OnDelete += OnDeleteMapping;
            _mappingsViews.Add(view);

            view.LeftConstraint = NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, mappingView, NSLayoutAttribute.Left, 1, 0);
            // The first row hangs from the container's top edge; each later row hangs from the
            // bottom of the row before it.
            view.TopConstraint = NSLayoutConstraint.Create(view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, (NSObject)last ?? mappingView, last is not null ? NSLayoutAttribute.Bottom : NSLayoutAttribute.Top, 1, 0);
            view.RightConstraint = NSLayoutConstraint.Create(view, NSLayoutAttribute.Right, NSLayoutRelation.Equal, mappingView, NSLayoutAttribute.Right, 1, 0);
            view.BottomConstraint = NSLayoutConstraint.Create(view, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, mappingView, NSLayoutAttribute.Bottom, 1, 0);

            mappingView.AddSubview(view);
            mappingView.AddConstraints(new[]
            {
                    view.LeftConstraint,
                    view.TopConstraint,
                    view.RightConstraint,
                    view.BottomConstraint
                });

            // Each row has a fixed height of 35 points, so the container's height is 35 times the
            // row count.
            view.AddConstraint(NSLayoutConstraint.Create(view, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 35));

            if (View.Window != null)
            {
                // New rows contain new controls, so the window's Tab key order is rebuilt to
                // include them.
                View.Window.RecalculateKeyViewLoop();
            }

            return view;
        }

        [Action("AddMapping:")]
        private void AddMapping(NSObject sender)
        {
            // Adds an empty mapping whose choices are the column labels wrapped in braces, e.g.
            // "Host" becomes "{Host}". If no CSV has been parsed yet, null is passed as the
            // choices.
            var view = AppendMappingView(new CsvImportMapping(), _csvColumnsOptions?.Select(c => $"{{{c}}}").ToArray());
            if (view is not null)
            {
                mappingView.ScrollRectToVisible(view.Frame);
            }
        }

        [Action("BrowseCsvFile:")]
        private void BrowseCsvFile(NSObject sender)
        {
            OpenFileDialog();
        }

        private void OpenFileDialog()
        {
            // Only the first selected file is used; setting Filename then triggers validation. A
            // cancelled panel, or one that returns no files, leaves the path unchanged.
            Kernel.UIService.ShowOpenPanel(FilterConsts.CSV_FILTER, false, files => { if (files != null && files.Length > 0) Filename = files[0]; }, false, true);
        }

        /// <summary>
        /// Starts a new table with one column per label. Column names are positions ("0", "1", …)
        /// while the header text is the label, so rows can be added as plain string arrays in
        /// column order. The columns are added to previewTableView, which SetPreviewModelFromText
        /// clears first.
        /// </summary>
        private void UpdatePreview()
        {
            _dataTable = new Core.DataTable();
            for (int i = 0; i < _csvColumnsOptions.Length; i++)
            {
                var label = _csvColumnsOptions[i];

                _dataTable.Columns.Add($"{i}");
                
                this.previewTableView.BindColumn(previewArrayController, new ColumnBinding
                {
                    HeaderText = label,
                    DataPropertyName = $"{i}",
                    Width = 120
                });
            }
        }

        /// <summary>
        /// Unhooks a row from the constraint chain and reconnects its neighbours so the stack stays
        /// contiguous. A sender not in the list is ignored.
        /// </summary>
        private void OnDeleteMapping(ImportGenericCsvMappingsView sender)
        {
            var index = _mappingsViews.IndexOf(sender);
            if (index < 0)
            {
                return;
            }

            mappingView.RemoveConstraints(new NSLayoutConstraint[]
                {
                    sender.LeftConstraint!,
                    sender.TopConstraint!,
                    sender.RightConstraint!
                });

            // Only the last row has a bottom constraint, so it is removed only when present.
            if (sender.BottomConstraint is not null)
            {
                mappingView.RemoveConstraint(sender.BottomConstraint!);
            }

            // With one row left there are no neighbours to reconnect. The container then has no
            // rows and collapses.
            if (_mappingsViews.Count > 1)
            {
                // Removing the first row: the second row now hangs from the container's top.
                if (index == 0)
                {
                    var next = _mappingsViews[1];
                    mappingView.RemoveConstraint(next.TopConstraint!);
                    next.TopConstraint = NSLayoutConstraint.Create(next, NSLayoutAttribute.Top, NSLayoutRelation.Equal, mappingView, NSLayoutAttribute.Top, 1, 0);
                    mappingView.AddConstraint(next.TopConstraint);
                }
                else if (index == _mappingsViews.Count - 1)
                {
                    var prev = _mappingsViews[_mappingsViews.Count - 2];
                    prev.BottomConstraint = NSLayoutConstraint.Create(prev, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, mappingView, NSLayoutAttribute.Bottom, 1, 0);
                    mappingView.AddConstraint(prev.BottomConstraint);
                }
                else
                {
                    var prev = _mappingsViews[index - 1];
                    var next = _mappingsViews[index + 1];
                    mappingView.RemoveConstraint(next.TopConstraint!);
                    next.TopConstraint = NSLayoutConstraint.Create(next, NSLayoutAttribute.Top, NSLayoutRelation.Equal, prev, NSLayoutAttribute.Bottom, 1, 0);
                    mappingView.AddConstraint(next.TopConstraint);
                }
            }

            // The handler is detached before the view is removed, and the list entry goes last
            // because the index lookups above use the old positions.
            sender.OnDelete -= OnDeleteMapping;
            sender.RemoveFromSuperview();
            _mappingsViews.RemoveAt(index);

            mappingScrollView.ContentView.Layout();
        }

        private string GetDelimiterChar(CsvDelimiterOption option)
        {
            if (option == CsvDelimiterOption.Tab)
            {
                // Returns a tab character. The same string is passed to CsvHelper and stored in
                // the import settings.
                return "\t";
            }
            else if (option == CsvDelimiterOption.Semicolon)
            {
                return ";";
            }
            else
            {
                // Every option other than Tab and Semicolon falls through to the custom text, which
                // may still be null.
                return _customDelimiter;
            }
        }

        private void AddCsvLineInModel(string[] row)
        {
            _dataTable.Rows.Add(row);
        }

        /// <summary>
        /// Replaces all mapping rows. With headers, suggestions come from the header labels.
        /// Without headers, three fixed mappings to the first three default columns are used.
        /// </summary>
        private void PopulateMappingsView(string[] row)
        {
            foreach (ImportGenericCsvMappingsView subView in this.mappingView.Subviews)
            {
                OnDeleteMapping(subView);
            }

            if (_hasHeaders)
            {
                // Generated mappings are filtered by import mode: Password is kept only for
                // Credential and Website, UserName only for Credential. Each kept field is wrapped
                // in braces to match the choice strings, e.g. "Name" becomes "{Name}".
                foreach (var map in GenericLoginCsvImporter.GenerateMapping(row))
                {
                    if (map.ImportProperty == ImportProperty.Password && _importMode != GenericCsvImportMode.Credential && _importMode != GenericCsvImportMode.Website)
                    {
                        continue;
                    }

                    if (map.ImportProperty == ImportProperty.UserName && _importMode != GenericCsvImportMode.Credential)
                    {
                        continue;
                    }

                    map.MappingField = $"{{{map.MappingField}}}";
                    var mapView = AppendMappingView(map, _csvColumnsOptions?.Select(c => $"{{{c}}}").ToArray());
                }
            }
            else
            {
                //enable more generic mapping when headers are not specified

                var mapping = new CsvImportMapping { ImportProperty = ImportProperty.None, MappingField = $"{{Column {1}}}" };
                var viewNone = AppendMappingView(mapping, _csvColumnsOptions?.Select(c => $"{{{c}}}").ToArray());

                mapping = new CsvImportMapping { ImportProperty = ImportProperty.Name, MappingField = $"{{Column {2}}}" };
                AppendMappingView(mapping, _csvColumnsOptions?.Select(c => $"{{{c}}}").ToArray());

                mapping = new CsvImportMapping { ImportProperty = ImportProperty.Host, MappingField = $"{{Column {3}}}" };
                AppendMappingView(mapping, _csvColumnsOptions?.Select(c => $"{{{c}}}").ToArray());
            }
        }

        /// <summary>
        /// Stores the column labels and rebuilds the preview columns from them; no mapping rows are
        /// created here.
        /// </summary>
        private void CreeateMappingViews(string[] row)
        {
            _csvColumnsOptions = row;
            UpdatePreview();
        }
        /// <summary>
        /// Runs after a tab change: entering the delimiter page re-parses the preview, and entering
        /// the mappings page regenerates the mapping rows from the current labels, so rows edited
        /// on an earlier visit are replaced.
        /// </summary>
        private void SetViewLogic()
        {
            if (tabView.Selected == delimiterTab)
            {
                SetPreviewModelFromText();
            }
            else if (tabView.Selected == mappingsTab)
            {
                PopulateMappingsView(_csvColumnsOptions);
            }
        }

        private void OnNextClicked(object sender, EventArgs e)
        {
            // Leaving the template page records the selected template before the index moves on.
            if (_tabIndex == TemplatePage)
            {
                ApplyCredentialsTemplate();
            }

            _tabIndex++;

            // Example outside Template mode: from index 0 the index becomes 1, equals
            // TemplatePage, and is bumped to 2, so the template page is never shown.
            if (_tabIndex == TemplatePage && _importMode != GenericCsvImportMode.Template)
            {
                _tabIndex++;
            }

            tabView.SelectAt(_tabIndex);
            UpdateState(); 
            SetViewLogic();
        }

        private void OnPreviousClicked(object sender, EventArgs e)
        {
            _tabIndex--;

            // The same skip backwards: from index 2 outside Template mode the index goes to 1 and
            // then to 0.
            if (_tabIndex == TemplatePage && _importMode != GenericCsvImportMode.Template)
            {
                _tabIndex--;
            }

            tabView.SelectAt(_tabIndex);
            UpdateState();
            SetViewLogic();
        }

        /// <summary>
        /// Recomputes all three buttons from the selected tab. On the template page, Next needs a
        /// selected row in the visible inner list. On other pages except mappings, Next needs an
        /// existing file in file mode or non-empty text in paste mode. On the mappings page, Next
        /// is off because it is the final page.
        /// </summary>
        private void UpdateState()
        {
            if (tabView.Selected == templateTab)
            {
                _nextButton.Enabled = (templateTabView.Selected == databaseTab && databaseArrayController.SelectedObjects.Any()) || 
                                      (templateTabView.Selected == localTab && localArrayController.SelectedObjects.Any());
            }
            else if (tabView.Selected != mappingsTab && ((IsFile && !string.IsNullOrEmpty(_filePath) && System.IO.File.Exists(_filePath)) || (!IsFile && !string.IsNullOrEmpty(_csvText))))
            {
                _nextButton.Enabled = true;
            }
            else
            {
                _nextButton.Enabled = false;
            }

            // Finish is available only on the mappings page, and only when the delimiter resolves
            // to a non-empty string, e.g. Custom with an empty text field keeps it disabled.
            DialogHost.OKButton.Enabled = tabView.Selected == mappingsTab && !string.IsNullOrEmpty(GetDelimiterChar(_delimiter));
            _previousButton.Enabled = tabView.Selected != sourceTab;
        }

        /// <summary>
        /// Predicates that match an enum list entry to the current delimiter or import mode by
        /// comparing its integer value.
        /// </summary>
        private bool CsvDelimiterValueFilter(EnumValueModel model)
        {
            return model.Value == (int)_delimiter;
        }

        private bool CsvImportModeValueFilter(EnumValueModel model)
        {
            return model.Value == (int)_importMode;
        }

        /// <summary>
        /// Takes the template ID from the visible inner tab's selection; with several selected rows
        /// the last one wins. With no selection, _templateID keeps its earlier value.
        /// </summary>
        private void ApplyCredentialsTemplate()
        {
            if (templateTabView.Selected == databaseTab)
            {
                if (databaseArrayController.SelectedObjects.Length != 0)
                {
                    foreach (NSObject selectedObject in databaseArrayController.SelectedObjects)
                    {
                        if (selectedObject is ConnectionModel connection)
                        {
                            _templateID = connection.ID;
                        }
                    }
                }
            }
            else if (localArrayController.SelectedObjects.Length != 0)
            {
                foreach (NSObject selectedObject in localArrayController.SelectedObjects)
                {
                    if (selectedObject is ConnectionModel connection)
                    {
                        _templateID = connection.ID;
                    }
                }
            }
        }

        /// <summary>
        /// Re-parses the CSV into the preview: clears the old rows and columns, reads the header if
        /// set, then loads data rows. The rows are read from the pasted text or from the file on
        /// disk.
        /// </summary>
        private void SetPreviewModelFromText()
        {
            if (Model != null)
            {
                Model.RemoveAllObjects();
                foreach (var column in previewTableView.TableColumns())
                {
                    previewTableView.RemoveColumn(column);
                }
            }

            // Without a usable delimiter nothing is parsed, so the preview stays empty.
            if (string.IsNullOrEmpty(GetDelimiterChar(_delimiter)))
            {
                return;
            }

            bool firstLineIsProblematic = false;
            TextReader textReader;

            if (_isFile == false)
            {
                textReader = new StringReader(_csvText);
            }
            else
            {
                textReader = new StreamReader(_filePath);
            }

            // Parsing uses the current thread's culture; the explicit delimiter below replaces the
            // culture's list separator.
            using var csv = new CsvReader(textReader, Thread.CurrentThread.CurrentCulture);
            
            csv.Configuration.Delimiter = GetDelimiterChar(_delimiter);
            // CsvHelper calls this for a malformed field while reading a record. The flag makes
            // the loop drop that record.
            csv.Configuration.BadDataFound = context => firstLineIsProblematic = true;
                
            // With headers, the first record becomes the column labels and the preview columns are
            // built from it before any data row is read.
            if (_hasHeaders)
            {
                csv.Read();
                csv.ReadHeader();
                CreeateMappingViews(csv.Context.HeaderRecord);
            }

            // Reads at most ten records (i from 0 to 9). Skipped bad records still use up an
            // iteration, so fewer than ten rows may be shown.
            for (int i = 0; i <= 9 && csv.Read(); i++)
            {
                if (firstLineIsProblematic)
                {
                    firstLineIsProblematic = false;
                    continue;
                }

                // Without a header the columns are built from the first good record: a 3-field
                // record gives "Column 1", "Column 2" and "Column 3".
                if (previewTableView.ColumnCount == 0)
                {
                    var def = new string[csv.Context.Record.Length];
                    for (int j = 0; j < def.Length; j++)
                    {
                        def[j] = $"Column {j + 1}";
                    }
                    CreeateMappingViews(def);
                }

                AddCsvLineInModel(csv.Context.Record);
            }

            // A new model wraps the filled table so the bound preview sees a changed value, then
            // the table view reloads.
            Model = new DataTableModel(_dataTable);
            previewTableView.ReloadData();
        }

        #region outlets
        /// <summary>
        /// Outlets connected from the nib; they are null until the nib loads.
        /// </summary>
        [Outlet]
        NSTextField customDelimiterOutlet { get; set; }

        [Outlet]
        NSArrayController databaseArrayController { get; set; }

        [Outlet]
        NSTabViewItem databaseTab { get; set; }

        [Outlet]
        NSTableView databaseTableView { get; set; }

        [Outlet]
        NSTabViewItem delimiterTab { get; set; }

        [Outlet]
        HeaderView headerView { get; set; }

        [Outlet]
        NSArrayController localArrayController { get; set; }

        [Outlet]
        NSTabViewItem localTab { get; set; }

        [Outlet]
        NSTableView localTableVIew { get; set; }

        [Outlet]
        NSScrollView mappingScrollView { get; set; }

        [Outlet]
        NSTabViewItem mappingsTab { get; set; }

        [Outlet]
        NSView mappingView { get; set; }

        [Outlet]
        NSArrayController previewArrayController { get; set; }

        [Outlet]
        NSTableView previewTableView { get; set; }

        [Outlet]
        NSTabViewItem sourceTab { get; set; }

        [Outlet]
        NSTabView tabView { get; set; }

        [Outlet]
        NSTabViewItem templateTab { get; set; }

        [Outlet]
        NSTabView templateTabView { get; set; }

        /// <summary>
        /// Disposes each nib outlet and clears its reference, so a second call finds nothing left
        /// to release.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (customDelimiterOutlet != null)
            {
                customDelimiterOutlet.Dispose();
                customDelimiterOutlet = null;
            }

            if (databaseArrayController != null)
            {
                databaseArrayController.Dispose();
                databaseArrayController = null;
            }

            if (databaseTab != null)
            {
                databaseTab.Dispose();
                databaseTab = null;
            }

            if (databaseTableView != null)
            {
                databaseTableView.Dispose();
                databaseTableView = null;
            }

            if (delimiterTab != null)
            {
                delimiterTab.Dispose();
                delimiterTab = null;
            }

            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (localArrayController != null)
            {
                localArrayController.Dispose();
                localArrayController = null;
            }

            if (localTab != null)
            {
                localTab.Dispose();
                localTab = null;
            }

            if (localTableVIew != null)
            {
                localTableVIew.Dispose();
                localTableVIew = null;
            }

            if (mappingScrollView != null)
            {
                mappingScrollView.Dispose();
                mappingScrollView = null;
            }

            if (mappingsTab != null)
            {
                mappingsTab.Dispose();
                mappingsTab = null;
            }

            if (mappingView != null)
            {
                mappingView.Dispose();
                mappingView = null;
            }

            if (previewArrayController != null)
            {
                previewArrayController.Dispose();
                previewArrayController = null;
            }

            if (previewTableView != null)
            {
                previewTableView.Dispose();
                previewTableView = null;
            }

            if (sourceTab != null)
            {
                sourceTab.Dispose();
                sourceTab = null;
            }

            if (tabView != null)
            {
                tabView.Dispose();
                tabView = null;
            }

            if (templateTab != null)
            {
                templateTab.Dispose();
                templateTab = null;
            }

            if (templateTabView != null)
            {
                templateTabView.Dispose();
                templateTabView = null;
            }
        }
        #endregion

        /// <summary>
        /// Clip view for the mapping list that holds the scroll origin at zero along any axis where
        /// the visible area is at least as large as the document.
        /// </summary>
        private class HreizontalCenteredClipView : NSClipView
        {
            public HreizontalCenteredClipView(CGRect frameRect) : base(frameRect)
            {
            }

            /// <summary>
            /// Example: a visible width of 500 and a list width of 400 force X to 0, so the list
            /// cannot drift sideways; a taller list still scrolls vertically because Y is left as
            /// computed.
            /// </summary>
            public override CGRect ConstrainBoundsRect(CGRect proposedBounds)
            {
                var rect = base.ConstrainBoundsRect(proposedBounds);

                if (DocumentView is null)
                {
                    return rect;
                }

                var frame = DocumentView.Frame;

                if (proposedBounds.Width >= frame.Width)
                {
                    rect.X = 0;
                }

                if (proposedBounds.Height >= frame.Height)
                {
                    rect.Y = 0;
                }

                return rect;
            }
        }
    }
}
