/*
 * Runs a modal wizard that takes CSV text from a chosen file or from pasted text, previews its
 * rows and builds mappings from CSV columns to import properties, then exposes the choices as a
 * CsvImportSettings value. Pages follow the Page enum: OnNext and OnPrevious call SwitchPage,
 * which skips the Template page unless the import mode is Template, and SetControlState then
 * reloads the content of the page being shown. CsvContent is read when leaving the introduction
 * page and again while building the preview and the mappings; file text is cached and read again
 * only after CsvFileName is set. When there is no header row, LoadMappings takes the column titles
 * that LoadPreview created. After the dialog responds Ok, the caller reads
 * CsvImportSettingResults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Client.Controls;
using Client.Helpers;
using Client.Utils;
using CsvHelper;
using CsvHelper.Configuration;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using Client.Views.Controls;
using Gtk;
using RemoteDesktopManager;
using RemoteDesktopManager.Business;
using CsvImportSettings = Daldevel.RemoteDesktopManager.Managers.CsvImportManager.CsvImportSettings;

namespace Client.Windows.Import
{
    public class ImportGenericCsvWindow : BaseModalDialog
    {
        private enum Page
        {
            Introduction,
            Template,
            Preview,
            Mapping
        }

        /// <summary>
        /// Highest Page value, which is Mapping with the current members; on this page the primary
        /// button reads Finish and OnNext closes the dialog.
        /// </summary>
        private readonly Page lastPage;

        /// <summary>
        /// The [UI] fields are assigned by builder.Autoconnect in the constructor, so they can be
        /// used only after it has run.
        /// </summary>
        [UI] private readonly Box pageIntroduction = null;
        [UI] private readonly Box pageTemplate = null;
        [UI] private readonly Box pagePreview = null;
        [UI] private readonly Box pageMapping = null;
        [UI] private readonly Box boxMappings = null;
        [UI] private readonly Button butPrimary = null;
        [UI] private readonly Button butNext = null;
        [UI] private readonly Button butPrevious = null;
        [UI] private readonly Button butBrowseFile = null;
        [UI] private readonly CheckButton chkGenerateDirectMapping = null;
        [UI] private readonly CheckButton chkHasHeaders = null;
        [UI] private readonly ComboBox cbImportType = null;
        [UI] private readonly ComboBox cbDelimiter = null;
        [UI] private readonly Entry txtFile = null;
        [UI] private readonly Entry txtCustomDelimiter = null;
        [UI] private readonly ListStore storeDelimiter = null;
        [UI] private readonly ListStore storeImportType = null;
        [UI] private readonly ListStore storeMappings = null;
        [UI] private readonly ListStore storeImportProperty = null;
        [UI] private readonly RadioButton radOpenCsvFile = null;
        [UI] private readonly RadioButton radPasteCsvText = null;
        [UI] private readonly Stack pageStack = null;
        [UI] private readonly TextView txtCsvText = null;
        [UI] private readonly TreeView tvPreview = null;

        /// <summary>
        /// Set by the CsvFileName setter and cleared only after a successful read, so a failed read
        /// is tried again on the next access to CsvContent.
        /// </summary>
        private bool csvFileChanged;
        private Page currentPage;

        public ImportGenericCsvWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Text of the last file read successfully; returned while the file option is active and
        /// the path has not changed since.
        /// </summary>
        private string csvContent = string.Empty;

        private ImportGenericCsvWindow(Builder builder) : base(builder.GetRawOwnedObject("ImportGenericCsvWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Takes the largest enum value, so adding a page after Mapping moves the finish point
            // with no other change.
            lastPage = ((Page[]) Enum.GetValues(typeof(Page))).Cast<Page>().Max();

            // Links the file path widgets to the file radio button and the text view to the paste
            // radio button.
            new WidgetGroup(txtFile, butBrowseFile, butPrimary) {MainToggleWidget = radOpenCsvFile};
            new WidgetGroup(txtCsvText) {MainToggleWidget = radPasteCsvText};

            // Toggled fires both when the paste option is selected and when it is deselected; on
            // deselection CsvContent takes the file branch and may read the file.
            radPasteCsvText.Toggled += (sender, args) => { butPrimary.Sensitive = !string.IsNullOrWhiteSpace(CsvContent); };

            txtCsvText.Buffer.Changed += (sender, args) => { butPrimary.Sensitive = !string.IsNullOrWhiteSpace(CsvContent); };

            // Showing the first page also runs LoadIntroduction through SetControlState, which
            // fills the import type list.
            SwitchPage(Page.Introduction);
        }

        /// <summary>
        /// A new object is built on each read. File content is passed as CsvPasteValue with
        /// IsUsingFilePath false, so the settings hold the text and not a path.
        /// </summary>
        public CsvImportSettings CsvImportSettingResults => new CsvImportSettings()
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
        /// Reading this property has side effects. A changed file path is read again only once, and
        /// pasted text is returned directly on every access. A read failure shows an error and returns
        /// empty text, which keeps the wizard on the introduction page.
        /// </summary>
        private string CsvContent
        {
            get
            {
                // When the file option is active but the path has not changed, this branch is
                // skipped and the cached text is returned, even if the file on disk has changed
                // since it was read.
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
            get { return txtFile.Text; }
            set
            {
                txtFile.Text = value;
                csvFileChanged = true;
            }
        }

        /// <summary>
        /// For the Custom option this returns the text box value as typed, which can be empty;
        /// LoadPreview and LoadMappings stop early on an empty delimiter.
        /// </summary>
        private string Delimiter
        {
            get
            {
                switch (DelimiterOption)
                {
                    case CsvDelimiterOption.CommaSeparated:
                        return ",";
                    case CsvDelimiterOption.SemicolonSeparated:
                        return ";";
                    default:
                        return txtCustomDelimiter.Text;
                }
            }
        }

        private CsvDelimiterOption DelimiterOption => cbDelimiter.GetSelectedValue<CsvDelimiterOption>(-1);
        private GenericCsvImportMode ImportMode => cbImportType.GetSelectedValue<GenericCsvImportMode>(-1);

        /// <summary>
        /// Rows with a blank mapping field are dropped. The rest are returned in the reverse of the
        /// order in which boxMappings.Children yields them.
        /// </summary>
        private CsvImportManager.CsvImportMapping[] MappingItems
        {
            get
            {
                List<CsvImportManager.CsvImportMapping> mappings = new List<CsvImportManager.CsvImportMapping>();

                foreach (Widget widget in boxMappings.Children)
                {
                    if (widget is ImportMappingItem item && !string.IsNullOrWhiteSpace(item.MappingField))
                    {
                        mappings.Add(new CsvImportManager.CsvImportMapping() {ImportProperty = item.ImportProperty, MappingField = item.MappingField});
                    }
                }

                mappings.Reverse();
                return mappings.ToArray();
            }
        }

        /// <summary>
        /// With no arguments this adds a Host row with no field, which MappingItems ignores until
        /// the user picks a field. A given field such as "Host" is stored as "$Host$" so that it
        /// matches the tokens GenerateFuzzyMapping puts in storeMappings.
        /// </summary>
        private void AddMappingControl(ImportProperty importProperty = ImportProperty.Host, string mappingField = null)
        {
            ImportMappingItem item = new ImportMappingItem(storeImportProperty, storeMappings);

            if (!string.IsNullOrEmpty(mappingField))
            {
                mappingField = "$" + mappingField + "$";
                item.MappingField = mappingField;
            }

            item.ImportProperty = importProperty;

            boxMappings.Add(item);
            item.ShowAll();
        }

        /// <summary>
        /// Respond comes before Hide so that the Ok response is already recorded when the dialog is
        /// hidden.
        /// </summary>
        private void Finish()
        {
            Respond(ResponseType.Ok);
            Hide();
        }

        /// <summary>
        /// Fills both choice lists and adds initial mapping rows. The import mode decides which
        /// properties are hidden: GenericLogin hides none, GenericFull hides CredentialType, and
        /// every other mode also hides ConnectionType.
        /// </summary>
        private void GenerateFuzzyMapping(string[] myHeaders)
        {
            ImportProperty[] omitProperties;
            switch (ImportMode)
            {
                case GenericCsvImportMode.GenericLogin:
                    omitProperties = new ImportProperty[] { };
                    break;
                case GenericCsvImportMode.GenericFull:
                    omitProperties = new ImportProperty[] { ImportProperty.CredentialType };
                    break;
                default:
                    omitProperties = new ImportProperty[] { ImportProperty.ConnectionType, ImportProperty.CredentialType };
                    break;
            }

            WidgetUtils.PopulateLocalized(storeImportProperty, omitProperties);

            // Every column becomes a selectable token; a header "Server" is offered as "$Server$".
            myHeaders.ForEach(header => { storeMappings.AppendValues("$" + header + "$"); });

            if (chkHasHeaders.Active)
            {
                // Suggested mappings for properties hidden in this mode are skipped, so no row
                // refers to a property missing from storeImportProperty.
                var fuzzyMappings = GenericLoginCsvImporter.GenerateMapping(myHeaders, chkGenerateDirectMapping.Active);
                foreach (var item in fuzzyMappings)
                {
                    if (!omitProperties.Contains(item.ImportProperty))
                    {
                        AddMappingControl(item.ImportProperty, item.MappingField);
                    }
                }
            }
            else
            {
                // Without headers, the first three columns map to Host, Name and Login in that
                // order. The names here are preview titles such as "col1", which AddMappingControl
                // turns into "$col1$".
                if (myHeaders.Length > 0)
                    AddMappingControl(ImportProperty.Host, myHeaders[0]);
                if (myHeaders.Length > 1)
                    AddMappingControl(ImportProperty.Name, myHeaders[1]);
                if (myHeaders.Length > 2)
                    AddMappingControl(ImportProperty.Login, myHeaders[2]);
            }
        }

        private void LoadIntroduction()
        {
            // The store is filled only once, so returning to the introduction page does not add
            // duplicate import types.
            if (storeImportType.IterNChildren() > 0) return;
            WidgetUtils.PopulateLocalized(cbImportType, mode => mode == GenericCsvImportMode.GenericLogin, new GenericCsvImportMode[] { GenericCsvImportMode.Template });
        }

        private void LoadMappings()
        {
            // All rows and both lists are cleared first, so each visit to the Mapping page
            // rebuilds the mappings and drops earlier edits.
            boxMappings.ClearWidgets();
            storeMappings.Clear();
            storeImportProperty.Clear();

            if (string.IsNullOrEmpty(Delimiter)) return;

            using (TextReader reader = new StringReader(CsvContent))
            {
                var config = new CsvConfiguration(Thread.CurrentThread.CurrentCulture);
                config.Delimiter = this.Delimiter;
                using (var csv = new CsvReader(reader, config, false))
                {
                    // With a header row, CsvHelper needs Read before ReadHeader; HeaderRecord then
                    // holds the first row's fields.
                    if (chkHasHeaders.Active)
                    {
                        csv.Read();
                        csv.ReadHeader();
                        GenerateFuzzyMapping(csv.HeaderRecord);
                    }
                    else
                    {
                        // Without headers, the column names come from tvPreview. This depends on
                        // LoadPreview having built the columns on the Preview page, which always
                        // comes before Mapping.
                        this.GenerateFuzzyMapping(tvPreview.Columns.Select(col => col.Title).ToArray());
                    }
                }
            }
        }

        private void LoadPreview(object sender = null, EventArgs args = null)
        {
            // The old model is disposed and every column removed so that each visit rebuilds the
            // preview from the current text, delimiter and header setting.
            if (tvPreview.Model != null)
            {
                (tvPreview.Model as TreeStore)?.Dispose();
            }

            tvPreview.Columns.ForEach(column => tvPreview.RemoveColumn(column));

            // Fills the delimiter choices once, with comma as the default selection.
            if (storeDelimiter.IterNChildren() == 0)
            {
                WidgetUtils.PopulateLocalized(cbDelimiter, delimiter => delimiter == CsvDelimiterOption.CommaSeparated);
            }

            if (string.IsNullOrEmpty(Delimiter)) return;

            bool isBadRow = false;
            TextReader reader = new StringReader(CsvContent);
            var config = new CsvConfiguration(Thread.CurrentThread.CurrentCulture);
            config.Delimiter = this.Delimiter;
            // CsvHelper calls this for malformed data; the flag makes the loop skip that row and
            // then reset the flag for the next one.
            config.BadDataFound = _ =>
            {
                isBadRow = true;
            };

            var csv = new CsvReader(reader, config, false);
            while (csv.Read())
            {
                if (isBadRow)
                {
                    isBadRow = false;
                    continue;
                }

                string[] currentRecord = csv.Context.Parser.Record;

                // The first good row sets the column count and the titles, with one string column
                // per field. With headers that row supplies the titles and is not added as data.
                if (tvPreview.Columns.Length == 0)
                {
                    Type[] types = new Type[currentRecord.Length];
                    Array.Fill(types, typeof(string));
                    TreeStore previewTreeStore = new TreeStore(types);
                    tvPreview.Model = previewTreeStore;

                    for (int i = 0; i < currentRecord.Length; i++)
                    {
                        string colTitle = string.Empty;
                        if (chkHasHeaders.Active)
                        {
                            colTitle = currentRecord[i];
                        }
                        else
                        {
                            // Titles are numbered from one: a three-field row gives col1, col2 and
                            // col3.
                            colTitle = $"col{i+1}";
                        }
                        var cell = new CellRendererText();
                        var col = new TreeViewColumn(colTitle, cell) { FixedWidth = 100, Resizable = true, SortColumnId = i };
                        col.AddAttribute(cell, "text", i);
                        tvPreview.AppendColumn(col);
                    }

                    if (chkHasHeaders.Active)
                    {
                        continue;
                    }
                }

                ((TreeStore) tvPreview.Model).AppendValues(currentRecord.Take(tvPreview.Columns.Length).ToArray());
            }
        }

        private void OnAddMapping(object sender, EventArgs args)
        {
            AddMappingControl();
        }

        /// <summary>
        /// Only the first chosen file is used; setting CsvFileName marks the content for rereading.
        /// </summary>
        private void OnBrowseFile(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.CSV_FILTER, false, files => { CsvFileName = files[0]; });
        }

        private void OnDelimiterTypeChanged(object sender, EventArgs args)
        {
            if (DelimiterOption == CsvDelimiterOption.Custom)
            {
                txtCustomDelimiter.Sensitive = true;
            }
            else
            {
                txtCustomDelimiter.Sensitive = false;
            }
        }

        /// <summary>
        /// On the last page this finishes. From the introduction page it moves on only when
        /// CsvContent is non-empty; reading it may load the file or show an error.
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

        /// <summary>
        /// navigateBack makes SwitchPage skip the Template page downward, to Introduction.
        /// </summary>
        private void OnPrevious(object sender, EventArgs args)
        {
            if (currentPage == Page.Introduction)
            {
                return;
            }

            SwitchPage(currentPage - 1, true);
        }

        /// <summary>
        /// Runs after every page change, so the preview and the mappings are rebuilt each time
        /// their page is entered.
        /// </summary>
        private void SetControlState()
        {
            butPrevious.Sensitive = currentPage != Page.Introduction;
            butPrimary.Label = currentPage == lastPage ? UIResources.lblFinish : UIResources.lblNext;

            switch (currentPage)
            {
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

        /// <summary>
        /// A skipped Template page moves on to Preview when going forward or back to Introduction
        /// when going back. Stack children are named after the enum number: Preview (2) shows
        /// "page2".
        /// </summary>
        private void SwitchPage(Page page, bool navigateBack = false)
        {
            if (page == Page.Template && ImportMode != GenericCsvImportMode.Template)
            {
                page += navigateBack ? -1 : 1;
            }

            pageStack.SetVisibleChildFull($@"page{(int) page}", StackTransitionType.None);
            currentPage = page;

            SetControlState();
        }
    }
}
