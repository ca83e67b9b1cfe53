/*
 * Shows connection templates in a table and lets the user add, delete, edit, duplicate, import and
 * export them from an action bar. LoadTemplateData rebuilds the Templates model from
 * Kernel.TemplateService.Templates, and CurrentTemplate maps the selected row back to a Connection
 * by its ID. Button states come from Cocoa bindings to exported key paths, and an observer on
 * templates.CurrentRow reruns SelectTemplate() to recompute IsGroupTemplate and
 * CanEditSharedTemplate. AwakeFromNib wires the bindings and the observer before the first load.
 * Each action that completes a change to the store ends by reloading the table.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using AppKit;
using Foundation;
using Core;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Controls;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under an Objective-C name so the nib can create it; it adds no behaviour of its
    /// own, and the controller's View property casts to this type.
    /// </summary>
    [Register("TemplateOptionsView")]
    public class TemplateOptionsView : BaseView
    {
        /// <summary>
        /// Used by the runtime when it wraps an existing native instance.
        /// </summary>
        public TemplateOptionsView(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Called when the view is unarchived from the nib.
        /// </summary>
        [Export("initWithCoder:")]
        public TemplateOptionsView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("TemplateOptionsViewController")]
    public class TemplateOptionsViewController : BaseViewController
    {
        #region Variables

        private ActionBar _actionBar;
        private HeaderView _headerView;
        private NSTableView _tableView;

        #region Binding

        /// <summary>
        /// Backs IsGroupTemplate, which is true while the selected template is a folder template
        /// (TemplateGroup).
        /// </summary>
        private bool _isGroupTemplate;
        /// <summary>
        /// Backs CanEditSharedTemplate, which drives the delete, duplicate and edit buttons.
        /// </summary>
        private bool _canEditSharedTemplate;
        /// <summary>
        /// Backs Templates, the table model rebuilt by LoadTemplateData.
        /// </summary>
        private DataTableModel _templates;

        #endregion

        #region OutLets

        /// <summary>
        /// Outlets are connected by the nib and wrap the private fields so ReleaseDesignerOutlets
        /// can dispose them and null them.
        /// </summary>
        [Outlet]
        ActionBar abActions { get => _actionBar; set => _actionBar = value; }

        [Outlet]
        HeaderView hvHeaderView { get => _headerView; set => _headerView = value; }

        [Outlet]
        NSTableView tvTemplates { get => _tableView; set => _tableView = value; }

        #endregion

        #endregion

        #region Properties

        #region Binding

        /// <summary>
        /// KVO-compliant: the WillChangeValue and DidChangeValue calls around the write are what
        /// make the bound edit button refresh when the selection changes.
        /// </summary>
        [Export("isGroupTemplate")]
        public bool IsGroupTemplate
        {
            get => _isGroupTemplate;
            set
            {
                WillChangeValue("isGroupTemplate");
                _isGroupTemplate = value;
                DidChangeValue("isGroupTemplate");

            }
        }

        /// <summary>
        /// Replacing the whole model with notifications also changes the templates.CurrentRow key
        /// path, so bindings and the selection observer re-evaluate after every reload.
        /// </summary>
        [Export("templates")]
        public DataTableModel Templates
        {
            get => _templates;
            set
            {
                WillChangeValue("templates");
                _templates = value;
                DidChangeValue("templates");
            }
        }

        /// <summary>
        /// Computed with no change notification, so bound buttons read it when the binding is made.
        /// Example: local templates unsupported, shared supported but offline gives false.
        /// </summary>
        [Export("canAddTemplate")]
        bool CanAddTemplate => TemplateManager.IsLocalTemplateSupported || (TemplateManager.IsSharedTemplateSupported && !OfflineManager.IsOffline);

        /// <summary>
        /// KVO-compliant like IsGroupTemplate; its value is set only by SelectTemplate().
        /// </summary>
        [Export("canEditSharedTemplate")]
        bool CanEditSharedTemplate
        {
            get => _canEditSharedTemplate;
            set
            {
                this.WillChangeValue("canEditSharedTemplate");
                _canEditSharedTemplate = value;
                this.DidChangeValue("canEditSharedTemplate");
            }
        }

        #endregion

        public TemplateOptionsView View => (TemplateOptionsView)base.View;

        /// <summary>
        /// Returns null when there is no model, no selected row, or an ID that is not a GUID.
        /// Otherwise it returns the matching entry from TemplateService.Templates rather than the
        /// table row, and that can still be null if the service no longer holds that ID.
        /// </summary>
        public Connection CurrentTemplate
        {
            get
            {
                if (Templates == null)
                    return null;
                DataRow row = Templates.CurrentRow;
                if (row == null)
                    return null;

                // The ID cell is cast to string, so that column is expected to hold text.
                if (!Guid.TryParse((string)row[Core.Data.SqlTable.Connections.ID], out Guid id))
                    return null;

                return Kernel.TemplateService.Templates.FirstOrDefault(t => t.ID == id);
            }
        }
        #endregion

        #region Constructor

        public TemplateOptionsViewController(IntPtr handle) : base(handle)
        {            
        }

        [Export("initWithCoder:")]
        public TemplateOptionsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named TemplateOptions from the main bundle.
        /// </summary>
        public TemplateOptionsViewController() : base("TemplateOptions", NSBundle.MainBundle)
        {
        }

        #endregion

        #region Memory Management

        /// <summary>
        /// Disposes each connected outlet and clears the reference, skipping those that are already
        /// null.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (tvTemplates != null)
            {
                tvTemplates.Dispose();
                tvTemplates = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (abActions != null)
            {
                abActions.Dispose();
                abActions = null;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Order matters: header and dialog buttons first, then action buttons and bindings, then
        /// the initial state, the selection observer and, last, the data load.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.RibbonTemplateLarge;
            hvHeaderView.Title = RemoteDesktopManager.Properties.UIResources.FreTemplateOptions_WizardTitle;

            // When hosted in a dialog, it shows a single Close button in place of OK and Cancel.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = RemoteDesktopManager.Properties.UIResources.butClose;
                DialogHost.CancelButton.Hidden = true;
            }

            // Double-click runs the same handler as the edit button.
            tvTemplates.DoubleClick += ActionOpenTemplateSettings;

            #region Action Bar

            // Buttons appear in the order they are added: add, delete, edit, duplicate, import,
            // export.
            var addTemplateBtn = abActions.AddActionButton(this.ActionAddTemplate, NSImage.ImageNamed(Client.Images.ImageResourcesStd.iAdd), RemoteDesktopManager.Properties.UIResources.lblAddTemplate);
            var deleteTemplateBtn = abActions.AddActionButton(this.ActionRemoveTemplate, NSImage.ImageNamed(Client.Images.ImageResourcesStd.iRemove), RemoteDesktopManager.Properties.UIResources.lblDeleteTemplate);
            var editTemplateBtn = abActions.AddActionButton(this.ActionOpenTemplateSettings, NSImage.ImageNamed(Client.Images.ImageResourcesStd.iSettings), RemoteDesktopManager.Properties.UIResources.lblEditTemplate);
            var duplicateTemplateBtn = abActions.AddActionButton(this.ActionDuplicateTemplate, RemoteDesktopManager.Properties.Resources.CloneTemplate, RemoteDesktopManager.Properties.UIResources.lblDuplicateTemplate);
            var importTemplateBtn = abActions.AddActionButton(this.ActionImport, RemoteDesktopManager.Properties.Resources.ImportDBTemplate, RemoteDesktopManager.Properties.UIResources.lblImportTemplate);
            var exportTemplateBtn = abActions.AddActionButton(this.ActionExport, RemoteDesktopManager.Properties.Resources.ExportDBTemplate, RemoteDesktopManager.Properties.UIResources.lblExportTemplate);

            addTemplateBtn.Bind("Enabled", this, "canAddTemplate", null);
            // The NSIsNotNil transformer turns the selected row into a boolean, so this binding is
            // true only while a row is selected.
            deleteTemplateBtn.Bind(new NSString("Enabled"), this, "templates.CurrentRow", NSDictionary.FromObjectAndKey(new NSString("NSIsNotNil"), AppkitConstants.NSValueTransformerNameBindingOption));
            deleteTemplateBtn.Bind("Enabled", this, "canEditSharedTemplate", null);
            editTemplateBtn.Bind(new NSString("Enabled"), this, "templates.CurrentRow", NSDictionary.FromObjectAndKey(new NSString("NSIsNotNil"), AppkitConstants.NSValueTransformerNameBindingOption));
            // The negate transformer makes folder templates count as not editable here; duplicate
            // and import handle them with a rename dialog instead.
            editTemplateBtn.Bind(new NSString("Enabled"), this, "isGroupTemplate", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            // The edit button is hidden while canEditSharedTemplate is false. A maintainer changing
            // this should check it against the Enabled bindings above.
            editTemplateBtn.Bind("Hidden", this, "canEditSharedTemplate", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            // Duplicate depends on a selection and on canEditSharedTemplate, like delete.
            duplicateTemplateBtn.Bind(new NSString("Enabled"), this, "templates.CurrentRow", NSDictionary.FromObjectAndKey(new NSString("NSIsNotNil"), AppkitConstants.NSValueTransformerNameBindingOption));
            duplicateTemplateBtn.Bind("Enabled", this, "canEditSharedTemplate", null);
            // Import uses the same availability rule as add.
            importTemplateBtn.Bind("Enabled", this, "canAddTemplate", null);
            // Export needs only a selection and has no offline condition.
            exportTemplateBtn.Bind(new NSString("Enabled"), this, "templates.CurrentRow", NSDictionary.FromObjectAndKey(new NSString("NSIsNotNil"), AppkitConstants.NSValueTransformerNameBindingOption));
            #endregion

            // Templates is still null here, so CurrentTemplate is null: IsGroupTemplate becomes
            // false and CanEditSharedTemplate becomes true only when online.
            SelectTemplate();

            // The observer reruns SelectTemplate() on each selection change, including the change
            // caused by replacing the model in LoadTemplateData.
            ObservingHandler.StartObserving(this, "templates.CurrentRow", NSKeyValueObservingOptions.New, ObserveValueForTemplateListSelectionChange);

            LoadTemplateData();
        }

        #endregion

        #region Events

        /// <summary>
        /// Decides local versus shared, lets the user pick an entry type, opens the editor on a
        /// clone, then stores it with flags matching the choice.
        /// </summary>
        private void ActionAddTemplate(object sender, EventArgs e)
        {
            bool isLocal = TemplateManager.IsLocalTemplateSupported;
            // The non-short-circuit & evaluates both operands but gives the same result as &&.
            bool isShared = TemplateManager.IsSharedTemplateSupported & !OfflineManager.IsOffline;

            // Defaults to shared. The prompt appears only when both kinds are available, and an OK
            // result, from the first button labelled Local, selects local.
            bool isTemplateLocal = false;
            if (isLocal && isShared)
            {
                // Prompt
                isTemplateLocal = DialogHelper.RunAlertForWindow(View.Window, NSAlertStyle.Informational, RemoteDesktopManager.Properties.MsgResources.DoYouWantToCreateASharedOrLocalTemplate,
                                                                  RemoteDesktopManager.Properties.UIResources.lblLocal, RemoteDesktopManager.Properties.UIResources.lblShared,
                                                                  RemoteDesktopManager.Properties.MsgResources.DoYouWantToCreateASharedOrLocalTemplate_Info) == DialogResult.OK;
            }
            else if (isLocal)
            {
                // Only local templates are possible, so no prompt is needed.
                isTemplateLocal = true;
            }

            // The picker offers no templates or import types, and session, script tool and VPN
            // types only in the Remote Desktop Manager application. AddOnly is set.
            var addConnectionCtrl = new AddConnectionViewController(new ConnectionItemListViewModel()
            {
                CanLoadCredentialTypes = true,
                CanLoadDataEntryTemplates = false,
                CanLoadDataEntryTypes = true,
                CanLoadGroupTypes = true,
                CanLoadImportTypes = false,
                CanLoadSessionScriptToolTypes = ApplicationManager.IsRemoteDesktopManager,
                CanLoadSessionTypes = ApplicationManager.IsRemoteDesktopManager,
                CanLoadSyncTypes = true,
                CanLoadTemplates = false,
                CanLoadDocumentTypes = true,
                CanLoadVPNTypes = ApplicationManager.IsRemoteDesktopManager,

                AddOnly = true
            });

            if (DialogHelper.RunSheetForController(addConnectionCtrl) != DialogResult.OK)
                return;

            Connection[] connection = addConnectionCtrl.GetList();

            // Only the first returned entry is used, and an empty result stops here.
            if (connection.IsNullOrEmpty())
                return;

            var template = connection[0];

            // Check protocol is supported
            if (!ActionManager.CheckTypeSupported(template.ConnectionType))
                return;

            // The editor and the store get the object returned by Clone, not the picked entry.
            template = template.Clone(false, true);

            var result = ActionManager.ShowConnectionEditor(new ConnectionEditorParameters
            {
                Connection = template,
                IsNew = true,
                ShowSidebar = true,
                ConnectionEditMode = ConnectionEditMode.AddNew
            });

            if (result != DialogResult.OK)
                return;

            // Adds only when the chosen kind is available. Example: neither kind supported leaves
            // isTemplateLocal and isShared false, so the method returns after the editor without
            // adding.
            if (isTemplateLocal && isLocal || !isTemplateLocal && isShared)
            {
                // The two flags are always set opposite to each other.
                template.SharedTemplate = !isTemplateLocal;
                template.LocalTemplate = isTemplateLocal;
                Kernel.TemplateService.AddTemplate(template, true);
            }
            else
            {
                return;
            }

            LoadTemplateData();
        }

        /// <summary>
        /// After confirmation it removes the template through the shared or local path according to
        /// its SharedTemplate flag.
        /// </summary>
        private void ActionRemoveTemplate(object sender, EventArgs e)
        {
            Connection currentTemplate = CurrentTemplate;

            if (currentTemplate == null)
                return;

            if (Kernel.UIService.ShowYesNoQuestionMessage(string.Format(RemoteDesktopManager.Properties.MsgResources.DoYouReallyWantToDeleteTheTemplateX, currentTemplate.TemplateName)) == DialogResult.No)
                return;

            if (currentTemplate.SharedTemplate)
            {
                Kernel.TemplateService.RemoveSharedTemplate(currentTemplate);
            }
            else
            {
                Kernel.TemplateService.RemoveLocalTemplate(currentTemplate);
            }

            LoadTemplateData();
        }

        /// <summary>
        /// The copy is named from the original's template name plus the copy label. Example: if
        /// GetTemplateName returns "Base", the copy becomes "Base - " followed by the localized
        /// copy text.
        /// </summary>
        private void ActionDuplicateTemplate(object sender, EventArgs e)
        {
            Connection currentTemplate = CurrentTemplate;

            if (currentTemplate == null)
                return;

            Connection clone = currentTemplate.Clone(false, true);
            clone.TemplateName = string.Format("{0} - {1}", Kernel.TemplateService.GetTemplateName(clone), RemoteDesktopManager.Properties.UIResources.butCopy);

            // Folder templates only get a name prompt; other types open the full editor on the
            // clone.
            if (clone.ConnectionType == ConnectionType.TemplateGroup)
            {
                var editorCtrl = new NewNameViewController("Folder template name", null)
                {
                    TextValue = clone.TemplateName,
                };

                if (DialogHelper.RunSheetForController(editorCtrl) != DialogResult.OK)
                    return;

                clone.TemplateName = editorCtrl.TextValue;
            }
            else
            {
                var result = ActionManager.ShowConnectionEditor(new ConnectionEditorParameters
                {
                    Connection = clone,
                    IsNew = false,
                    ShowSidebar = true,
                    ConnectionEditMode = ConnectionEditMode.AddNew
                });

                if (result != DialogResult.OK)
                {
                    return;
                }
            }

            TemplateManager.AddTemplate(clone, true);
            LoadTemplateData();
        }

        /// <summary>
        /// Offline, shared templates are left alone with no message. Otherwise the edited clone
        /// replaces the original.
        /// </summary>
        private void ActionOpenTemplateSettings(object sender, EventArgs e)
        {
            Connection connection = CurrentTemplate;

            if (connection == null)
                return;

            if (OfflineManager.IsOffline && connection.SharedTemplate)
            {
                return;
            }

            // This is the only Clone call in the file with true as its first argument.
            var connectionClone = connection.Clone(true, true);

            var result = ActionManager.ShowConnectionEditor(new ConnectionEditorParameters
            {
                Connection = connectionClone,
                IsNew = false,
                ShowSidebar = true,
                ConnectionEditMode = ConnectionEditMode.AddNew
            });

            if (result != DialogResult.OK)
            {
                return;
            }

            // The original is removed only after the editor returns OK, so cancelling leaves it
            // untouched. Its own flag picks the removal path before the clone is added.
            if (connection.SharedTemplate)
            {
                TemplateManager.RemoveSharedTemplate(connection);
            }
            else
            {
                TemplateManager.RemoveLocalTemplate(connection);
            }

            TemplateManager.AddTemplate(connectionClone, true);

            LoadTemplateData();
        }

        private void ActionExport(object sender, EventArgs e)
        {
            if (CurrentTemplate == null)
                return;

            // CurrentTemplate is read again inside the callback, so the export uses whatever is
            // selected when the path is chosen. Credentials and attachments are included.
            DialogHelper.ShowSavePanel(ApplicationManager.Descriptor.DefaultFilter, string.Empty, false, false, (path) =>
            {
                Kernel.ImportExportService.ExportToRDMFile(path, new[] { CurrentTemplate }, new ConnectionExportSettings { IncludeCredentials = true, IncludeAttachments = true });
            }, true);
        }

        private void ActionImport(object sender, EventArgs e)
        {
            // The code reads urls right after ShowOpenPanel returns, so it relies on the callback
            // having run by then; otherwise the list stays empty and nothing is imported.
            string[] urls = new string[] { };

            DialogHelper.ShowOpenPanel(ApplicationManager.Descriptor.DefaultFilter, true, (filenames) =>
            {
                urls = filenames;
            });

            if (urls.IsNullOrEmpty())
                return;

            // Online, when sharing is supported, the user is asked whether to import as shared
            // templates; the answer decides whether the imported templates are shared or local.
            bool? importAsShared = null;
            // Without sharing support, or offline, importAsShared stays null and each clone keeps
            // the flags read from the file.
            if (TemplateManager.IsSharedTemplateSupported)
            {
                if (!OfflineManager.IsOffline)
                    importAsShared = Kernel.UIService.ShowYesNoQuestionMessage(RemoteDesktopManager.Properties.MsgResources.DoYouWantToImportTemplateAsSharedTemplates, false) == DialogResult.Yes;
            }

            Connection importResult = null;
            foreach (var url in urls)
            {
                // Paths that no longer exist are skipped silently.
                if (File.Exists(url))
                {

                    Connection[] connections = Kernel.ImportExportService.ReadConnectionsFromRDMFile(url);

                    if (!connections.IsNullOrEmpty())
                    {
                        foreach (Connection connection in connections)
                        {
                            // The entry name is cleared before cloning; folder templates are
                            // identified by TemplateName, which the rename prompt edits.
                            connection.Name = string.Empty;

                            Connection clone = connection.Clone(false, true);

                            if (importAsShared.HasValue)
                            {
                                clone.SharedTemplate = importAsShared.Value;
                                clone.LocalTemplate = !importAsShared.Value;
                            }

                            if (clone.ConnectionType == ConnectionType.TemplateGroup)
                            {
                                var editorCtrl = new NewNameViewController("Folder template name", null)
                                {
                                    TextValue = clone.TemplateName,
                                };

                                // Cancelling any item's dialog leaves the whole import at once.
                                // Templates already added in this loop stay added, and the reload
                                // below is skipped.
                                if (DialogHelper.RunSheetForController(editorCtrl) != DialogResult.OK)
                                    return;

                                clone.TemplateName = editorCtrl.TextValue;
                            }
                            else
                            {
                                var result = ActionManager.ShowConnectionEditor(new ConnectionEditorParameters
                                {
                                    Connection = clone,
                                    IsNew = false,
                                    ShowSidebar = true,
                                    ConnectionEditMode = ConnectionEditMode.AddNew
                                });

                                if (result != DialogResult.OK)
                                {
                                    return;
                                }
                            }

                            TemplateManager.AddTemplate(clone, true);
                            // Remembers the last template added so it can be selected after the
                            // reload.
                            importResult = clone;
                        }
                        LoadTemplateData();

                        SelectTemplate(importResult);
                    }
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The arguments are ignored; any change of templates.CurrentRow simply recomputes the
        /// derived flags.
        /// </summary>
        private void ObserveValueForTemplateListSelectionChange(string keyPath, NSObject ofObject, NSDictionary change)
        {
            SelectTemplate();
        }

        /// <summary>
        /// Builds a fresh DataTable from every template in the service. Assigning it through
        /// Templates fires KVO, so bindings and the selection observer update.
        /// </summary>
        private void LoadTemplateData()
        {
            DataTable table = UIHelper.GetTemplatesDataTable(Kernel.TemplateService.Templates.ToArray());
            Templates = new DataTableModel(table);
        }

        /// <summary>
        /// The counter advances only for rows whose ID parses, so the index passed to SelectRow
        /// equals the table row only when every earlier row parses. Example: with valid IDs in rows
        /// 0 to 2, a match in row 2 selects 2. It does not stop after a match, and template must
        /// not be null because its ID is read on every row.
        /// </summary>
        private void SelectTemplate(Connection template)
        {
            uint counter = 0;

            foreach (DataRow row in Templates.RowsReadOnly)
            {
                if (Guid.TryParse(row[Core.Data.SqlTable.Connections.ID].ToString(), out Guid connID))
                {
                    if (connID == template.ID)
                    {
                        Templates.SelectRow(counter);
                    }

                    counter++;
                }
            }
        }

        /// <summary>
        /// Recomputes the two bound flags from the current selection.
        /// </summary>
        private void SelectTemplate()
        {

            IsGroupTemplate = CurrentTemplate != null && CurrentTemplate.ConnectionType == ConnectionType.TemplateGroup;
            // && binds tighter than ||. Online, the result is always true. Offline, it is true
            // only for a selected non-shared template. Example: offline with a shared template
            // selected gives false, which hides the edit button.
            CanEditSharedTemplate = !OfflineManager.IsOffline || CurrentTemplate != null && !CurrentTemplate.SharedTemplate;
        }
        #endregion
    }
}
