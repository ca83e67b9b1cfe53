/*
 * Runs a four-page modal wizard that collects CSV text, shows a parsed preview, and lets the user
 * map CSV fields to import properties. The text is either read from a chosen file or pasted into a
 * text view. OnNext and OnPrevious go through SwitchPage, which records currentPage and calls
 * SetControlState; that method reloads the newly shown page. When the CSV has no header row,
 * LoadMappings reuses the preview's column titles as field names, so the preview must be built
 * first. After an Ok response, CsvImportSettingResults packages the mode, content, delimiter,
 * header flag and mapping rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Client.Controls;
using Client.Helpers;
using Client.Utils;
using Client.Views;
using Client.Views.Controls;
using CsvHelper;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Importers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
#nullable enable

namespace Client.Windows.Import
{
    public class ImportGenericCsvWindow : BaseModalDialog
    {
        [UI] private readonly Box pageIntroduction = null!;
        [UI] private readonly Box pageTemplate = null!;
        [UI] private readonly Box pagePreview = null!;
        [UI] private readonly Box pageMapping = null!;
        [UI] private readonly Box boxMappings = null!;
        [UI] private readonly Button butPrimary = null!;
        [UI] private readonly Button butNext = null!;
        [UI] private readonly Button butPrevious = null!;
        [UI] private readonly Button butBrowseFile = null!;
        [UI] private readonly CheckButton chkGenerateDirectMapping = null!;
        [UI] private readonly CheckButton chkHasHeaders = null!;
        [UI] private readonly ComboBox cbImportType = null!;
        [UI] private readonly ComboBox cbDelimiter = null!;
        [UI] private readonly Entry txtFile = null!;
        [UI] private readonly Entry txtCustomDelimiter = null!;
        [UI] private readonly ListStore storeDelimiter = null!;
        [UI] private readonly ListStore storeImportType = null!;
        [UI] private readonly ListStore storeMappings = null!;
        [UI] private readonly ListStore storeImportProperty = null!;
        [UI] private readonly RadioButton radOpenCsvFile = null!;
        [UI] private readonly RadioButton radPasteCsvText = null!;
        [UI] private readonly Stack pageStack = null!;
        [UI] private readonly TextView txtCsvText = null!;
        [UI] private readonly TreeView tvPreview = null!;

        /// <summary>
        /// SwitchPage builds stack child names such as "page0" from these integer values, and
        /// navigation moves by adding or subtracting one, so the declaration order is the page
        /// order.
        /// </summary>
        private enum Page { Introduction, Template, Preview, Mapping }

        /// <summary>
        /// Holds the highest Page value, which is Mapping. On that page the primary button reads
        /// Finish and OnNext calls Finish.
        /// </summary>
        private readonly Page lastPage;

        public ImportGenericCsvWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Caches the file text so the file is read from disk only after the file name changes.
        /// </summary>
        private string csvContent = string.Empty;
        /// <summary>
        /// Set by the CsvFileName setter so the next CsvContent read reloads the file. It is
        /// cleared only after a successful read.
        /// </summary>
        private bool csvFileChanged;

        private ImportGenericCsvWindow(Builder builder) : base(builder.GetRawOwnedObject("ImportGenericCsvWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            lastPage = Enum.GetValues(typeof(Page)).Cast<Page>().Max();

            // widgets toggle
            WidgetGroup titleWidget = new WidgetGroup(txtFile, butBrowseFile, butPrimary)
            {
                MainToggleWidget = radOpenCsvFile
            };

            WidgetGroup buttonWidget = new WidgetGroup(txtCsvText)
            {
                MainToggleWidget = radPasteCsvText
            };

            // Paste mode enables the primary button only when the content is not blank. Toggling
            // the radio button or editing the buffer re-checks this.
            radPasteCsvText.Toggled += (object sender, EventArgs args) =>
            {
                butPrimary.Sensitive = !string.IsNullOrWhiteSpace(CsvContent);
            };

            txtCsvText.Buffer.Changed += (object sender, EventArgs args) =>
            {
                butPrimary.Sensitive = !string.IsNullOrWhiteSpace(CsvContent);
            };

            // Entering the introduction page fills the import type combo through SetControlState.
            SwitchPage(Page.Introduction);
        }

        /// <summary>
        /// The content goes into CsvPasteValue in both modes, because CsvContent returns the file
        /// text when a file is chosen. The file path fields are therefore left empty.
        /// </summary>
        public CsvImportManager.CsvImportSettings CsvImportSettingResults => new CsvImportManager.CsvImportSettings()
        {
            ConnectionType = ImportMode,
            TemplateId = Guid.Empty,
            IsUsingFilePath = false,
            CsvFilePath = string.Empty,
            CsvPasteValue = CsvContent,
            Delimiter = Delimiter,
            HasHeader = chkHasHeaders.Active,
            ImportMappings = MappingItems
        };

        /// <summary>
        /// Reading this property can read the disk or show an error dialog. After a failed read it
        /// returns empty but leaves csvFileChanged set, so the next access retries the file. In
        /// paste mode it returns the live buffer text and ignores the cache.
        /// </summary>
        private string CsvContent
        {
            get
            {
                if (radOpenCsvFile.Active && csvFileChanged)
                {
                    try
                    {
                        csvContent = File.ReadAllText(CsvFileName);
                    }
                    catch
                    {
                        UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToImportTheFileX, CsvFileName));
                        return string.Empty;
                    }
                    csvFileChanged = false;
                }
                else if (radPasteCsvText.Active)
                {
                    return txtCsvText.Buffer.Text;
                }

                return csvContent;
            }
        }

        private string CsvFileName
        {
            get => txtFile.Text;

            // Only marks the cached content as stale. The file is read the next time CsvContent is
            // accessed.
            set
            {
                txtFile.Text = value;
                csvFileChanged = true;
            }
        }

        /// <summary>
        /// Any option other than Comma or Semicolon uses the custom entry text, which may be empty.
        /// LoadPreview and LoadMappings stop early on an empty delimiter.
        /// </summary>
        private string Delimiter
        {
            get
            {
                switch (DelimiterOption)
                {
                    case CsvDelimiterOption.Comma:
                        return ",";
                    case CsvDelimiterOption.Semicolon:
                        return ";";
                    default:
                        return txtCustomDelimiter.Text;
                }
            }
        }

        private CsvDelimiterOption DelimiterOption => cbDelimiter.GetSelectedValue<CsvDelimiterOption>();

        private GenericCsvImportMode ImportMode => cbImportType.GetSelectedValue<GenericCsvImportMode>();

        /// <summary>
        /// Rows with a blank mapping field are dropped. The list is reversed, so it comes back in
        /// the opposite order to boxMappings.Children.
        /// </summary>
        private CsvImportManager.CsvImportMapping[] MappingItems
        {
            get
            {
                var mappingItems = new List<CsvImportManager.CsvImportMapping>();
                foreach (var widget in boxMappings.Children)
                    if (widget is ImportMappingItem item)
                        if(!string.IsNullOrWhiteSpace(item.MappingField))
                            mappingItems.Add(new CsvImportManager.CsvImportMapping
                            {
                                ImportProperty = item.ImportProperty,
                                MappingField = item.MappingField,
                            });

                mappingItems.Reverse();

                return mappingItems.ToArray();
            }
        }

        /// <summary>
        /// Wraps the field name in dollar signs, so header "Host" becomes "$Host$", matching the
        /// entries GenerateFuzzyMapping puts in storeMappings. A null or empty field leaves the
        /// row's field unset.
        /// </summary>
        private void AddMappingControl(ImportProperty importProperty = ImportProperty.Skip,  string? mappingField = null)
        {
            var mappingItem = new ImportMappingItem(storeImportProperty, storeMappings);
            if (!string.IsNullOrEmpty(mappingField))
            {
                mappingField = $"${mappingField}$";
                mappingItem.MappingField = mappingField;
            }

            mappingItem.ImportProperty = importProperty;

            boxMappings.Add(mappingItem);
            mappingItem.ShowAll();
        }

        private void Finish()
        {
            Respond(ResponseType.Ok);
            Hide();
        }

        /// <summary>
        /// The alternativeProperties list depends on the mode: none for Custom, one for SshKey and
        /// two otherwise. It fills the property store, and generated mappings that target one of
        /// these properties get no row. Without headers, only the first three columns get rows:
        /// Skip, EntryHost and Username. Five columns therefore yield three rows.
        /// </summary>
        private void GenerateFuzzyMapping(string[] myHeaders)
        {
            var alternativeProperties = ImportMode switch
            {
                GenericCsvImportMode.Custom => Array.Empty<ImportProperty>(),
                GenericCsvImportMode.SshKey => new [] {ImportProperty.SecureGatewayConnectionName},
                _ => new [] {ImportProperty.EntryName, ImportProperty.SecureGatewayConnectionName}
            };

            WidgetUtils.PopulateLocalized(storeImportProperty, alternativeProperties);

            myHeaders.ForEach(header =>
            {
                // The offered field names use the same "$name$" form that AddMappingControl
                // writes.
                storeMappings.AppendValues("$" + header + "$");
            });

            if (chkHasHeaders.Active)
            {
                foreach (var mapping in GenericLoginCsvImporter.GenerateMapping(myHeaders, chkGenerateDirectMapping.Active))
                {
                    // A null property counts as Skip. In Custom mode the list is empty, so every
                    // generated mapping gets a row.
                    if (!alternativeProperties.Contains(mapping.ImportProperty ?? ImportProperty.Skip)) // will be alternative property
                    {
                        AddMappingControl(mapping.ImportProperty ?? ImportProperty.Skip, mapping.MappingField);
                    }
                }
            }
            else // Does not have headers
            {
                if (myHeaders.Length > 0)
                    AddMappingControl(ImportProperty.Skip, myHeaders[0]);
                if (myHeaders.Length > 1)
                    AddMappingControl(ImportProperty.EntryHost, myHeaders[1]);
                if (myHeaders.Length > 2)
                    AddMappingControl(ImportProperty.Username, myHeaders[2]);
            }
        }

        /// <summary>
        /// The early return stops revisits of the page from appending duplicate import types.
        /// Custom is preselected, and SecureGateway is left out of the choices.
        /// </summary>
        private void LoadIntroduction()
        {
            if (storeImportType.IterNChildren() > 0)
            {
                return;
            }

            WidgetUtils.PopulateLocalized(cbImportType,
                isDefault: mode => mode == GenericCsvImportMode.Custom,
                excludedValues: new [] { GenericCsvImportMode.SecureGateway });
        }

        /// <summary>
        /// All three collections are cleared first, so each visit rebuilds the rows from the
        /// current content and discards earlier edits.
        /// </summary>
        private void LoadMappings()
        {
            boxMappings.ClearWidgets();
            storeMappings.Clear();
            storeImportProperty.Clear();

            if (string.IsNullOrEmpty(Delimiter)) return;

            using var strReader = new StringReader(CsvContent);
            // Parsing uses the current thread's culture, with only the delimiter overridden.
            using var csv = new CsvReader(strReader, new CsvHelper.Configuration.CsvConfiguration(System.Threading.Thread.CurrentThread.CurrentCulture)
            {
                Delimiter = Delimiter
            }, false);

            // With headers, the first record is consumed as the header row. Without headers, the
            // titles col1..colN come from the preview built on the previous page.
            if (chkHasHeaders.Active)
            {
                csv.Read();
                csv.ReadHeader();

                GenerateFuzzyMapping(csv.HeaderRecord);
            }
            else
            {
                GenerateFuzzyMapping(tvPreview.Columns.Select(col => col.Title).ToArray());
            }
        }

        /// <summary>
        /// The old store is disposed and every column removed, so each visit redraws the preview
        /// from scratch. The delimiter combo is filled once, with Comma as the default.
        /// </summary>
        private void LoadPreview(object? sender = null, EventArgs? args = null)
        {
            (tvPreview.Model as TreeStore)?.Dispose();
            tvPreview.Columns.ForEach(column =>
            {
                tvPreview.RemoveColumn(column);
            });

            if (storeDelimiter.IterNChildren() == 0)
            {
                WidgetUtils.PopulateLocalized<CsvDelimiterOption>(cbDelimiter, delimiter => delimiter == CsvDelimiterOption.Comma);
            }

            if (string.IsNullOrEmpty(Delimiter)) return;

            // The BadDataFound callback sets this during Read. It is reset before skipping, so
            // only the malformed row is dropped.
            bool isBadRow = false;

            var strReader = new StringReader(CsvContent);
            var csv = new CsvReader(strReader, new CsvHelper.Configuration.CsvConfiguration(System.Threading.Thread.CurrentThread.CurrentCulture)
            {
                Delimiter = Delimiter,
                BadDataFound = _ => { isBadRow = true; }
            }, false);

            while (csv.Read())
            {
                if (isBadRow)
                {
                    isBadRow = false;
                    continue;
                }

                string[] row = csv.Context.Parser.Record;

                // The first accepted row fixes the column count and builds a string-typed store
                // with one column per field.
                if (tvPreview.Columns.Length == 0)
                {
                    var columnTypes = new Type[row.Length];
                    Array.Fill(columnTypes, typeof (string));
                    var store = new TreeStore(columnTypes);
                    tvPreview.Model = store;

                    for (int i = 0; i < row.Length; i++)
                    {
                        string columnTitle = string.Empty;

                        if (chkHasHeaders.Active)
                        {
                            columnTitle = row[i];
                        }
                        else
                        {
                            // For example, the third column becomes "col3". LoadMappings later
                            // offers it as "$col3$".
                            columnTitle = $"col{i+1}";
                        }

                        var cell = new CellRendererText();
                        var column = new TreeViewColumn(columnTitle, cell)
                        {
                            FixedWidth = 100,
                            Resizable = true,
                            SortColumnId = i,
                        };
                        // Binds store column i to the renderer's text, so each cell shows field i.
                        column.AddAttribute(cell, "text", i);
                        tvPreview.AppendColumn(column);
                    }

                    // A header row only supplies titles and is not added as data.
                    if (chkHasHeaders.Active)
                    {
                        continue;
                    }
                }
                
                var model = tvPreview.Model as TreeStore;
                // Later rows are cut to the column count, so a four-field row in a three-column
                // preview loses its fourth field.
                model.AppendValues(row.Take(tvPreview.Columns.Length).ToArray());
            }

        }

        private void OnAddMapping(object sender, EventArgs args)
        {
            AddMappingControl(ImportProperty.Skip);
        }

        private void OnBrowseFile(object sender, EventArgs args)
        {
            // Only the first selected file is used. The setter flags it for reloading.
            UIManager.ShowOpenPanel(FilterConsts.CSV_FILTER, false, files =>
            {
                CsvFileName = files[0];
            });
        }

        /// <summary>
        /// The custom delimiter entry is editable only while the Custom option is selected.
        /// </summary>
        private void OnDelimiterTypeChanged(object sender, EventArgs args)
        {
            if (DelimiterOption == CsvDelimiterOption.Custom)
            {
                this.txtCustomDelimiter.Sensitive = true;
            }
            else
            {
                this.txtCustomDelimiter.Sensitive = false;
            }
        }

        /// <summary>
        /// Leaving the introduction page requires non-empty content. Evaluating CsvContent here may
        /// read the file and show an error.
        /// </summary>
        private void OnNext(object sender, EventArgs args)
        {
            if (currentPage == lastPage)
            {
                Finish();
                return;
            }

            if (currentPage == Page.Introduction && string.IsNullOrEmpty(CsvContent))
            {
                return;
            }

            SwitchPage(currentPage + 1);
        }

        private void OnPrevious(object sender, EventArgs args)
        {
            if (currentPage == Page.Introduction)
            {
                return;
            }

            // navigateBack lets SwitchPage step downward past Template, so going back from Preview
            // (2) lands on Introduction (0).
            SwitchPage(currentPage - 1, navigateBack: true);
        }

        private Page currentPage;

        /// <summary>
        /// Runs after every page switch. The loaders rerun each time, so the preview and mappings
        /// always reflect the current delimiter and header settings.
        /// </summary>
        private void SetControlState()
        {
            this.butPrevious.Sensitive = currentPage != Page.Introduction;
            butPrimary.Label = currentPage == lastPage ? UIResources.lblFinish : UIResources.lblNext;


            switch (currentPage)
            {
                // Start 
                case Page.Introduction:
                    LoadIntroduction();
                    break;

                case Page.Template:
                    break;

                case Page.Preview:
                    LoadPreview();
                    break;

                case Page.Mapping:
                    LoadMappings();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SwitchPage(Page page, bool navigateBack = false)
        {
            // The template page is only shown for secure gateway imports.
            if (page == Page.Template && ImportMode != GenericCsvImportMode.SecureGateway)
            {
                // For example, Next from Introduction (0) lands on Preview (2) in non-gateway
                // modes.
                page += navigateBack ? -1 : 1;
            }

            pageStack.SetVisibleChildFull($"page{(int) page}", StackTransitionType.None);

            currentPage = page;

            SetControlState();
        }
    }
}
