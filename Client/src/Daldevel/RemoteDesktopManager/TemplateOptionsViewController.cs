/*
 * Controller for a dialog that lists connection templates and lets the user add, delete, edit,
 * clone, import and export them. AwakeFromNib builds the action bar and binds each button's
 * Enabled and Hidden state to the exported properties canAddTemplate, templates.hasSelection,
 * isGroupTemplate and canEditSharedTemplate. Those property setters raise change notifications so
 * the bound buttons update. Every action reads the selected template through CurrentTemplate, runs
 * a prompt or the connection editor, and writes through the template service or TemplateManager.
 * Each action except export then calls RefreshTemplates, which replaces the table model outright.
 * An observer on the selection reruns UpdateGroupPermission so the flags follow the selected row.
 */
using System;

using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using System.Linq;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TemplateOptionsViewController")]
	public class TemplateOptionsViewController : BaseViewController
	{
		#region Variables

        /// <summary>
        /// Backing field for canEditSharedTemplate, set only by UpdateGroupPermission; it is false
        /// only while offline with no selection or with a shared template selected.
        /// </summary>
        private bool _canEditSharedTemplate;
        private bool _isGroupTemplate;
        /// <summary>
        /// Table model behind tvTemplates; RefreshTemplates swaps in a new instance each time, so a
        /// reference kept to an older model goes stale.
        /// </summary>
        private DataTableModel _templates;
		#endregion

		#region Constructors

		// Called when created from unmanaged code
		public TemplateOptionsViewController(IntPtr handle) : base(handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public TemplateOptionsViewController(NSCoder coder) : base(coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public TemplateOptionsViewController() : base("TemplateOptionsView", NSBundle.MainBundle)
		{
		}

        #endregion

        /// <summary>
        /// Maps the selected row back to a template by parsing its ID column as a Guid and looking
        /// that ID up in the service's list. It returns null when there is no model, no selected
        /// row, an ID that does not parse, or no template with that ID.
        /// </summary>
        public Connection CurrentTemplate
        {
            get
            {
                if (_templates == null) { return null; }
                var row = _templates.CurrentRow;
                if (row == null) { return null; }
                Guid templateId;
                if (!Guid.TryParse((string)row[UIConstants.DATA_TABLE_ID_COLUMN], out templateId)) { return null; }
                return Kernel.TemplateService.Templates.FirstOrDefault(t => t.ID == templateId);
            }
        }

        [Export("isGroupTemplate")]
        public bool IsGroupTemplate
        {
            get
            {
                return _isGroupTemplate;
            }
            set
            {
                // The backing field is a plain C# field, so this notification pair is what lets
                // the button bindings see the new value.
                WillChangeValue("isGroupTemplate");
                _isGroupTemplate = value;
                DidChangeValue("isGroupTemplate");
            }
        }

        [Export("templates")]
        public DataTableModel Templates
        {
            get
            {
                return _templates;
            }
            set
            {
                // Because this setter notifies, the observer on templates.hasSelection also fires
                // when a whole new model is assigned, so the permission flags are recomputed after
                // every refresh.
                WillChangeValue("templates");
                _templates = value;
                DidChangeValue("templates");
            }
        }

        public new TemplateOptionsView View
        {
            get
            {
                // The cast throws InvalidCastException if the loaded view is not a
                // TemplateOptionsView.
                return (TemplateOptionsView)base.View;
            }
        }

        [Export("canAddTemplate")]
        private bool CanAddTemplate
        {
            get
            {
                // Both Add and Import bind to this. It is true when either kind of template can be
                // stored; a shared template counts only while online.
                return TemplateManager.IsLocalTemplateSupported || (TemplateManager.IsSharedTemplateSupported && !OfflineManager.IsOffline);
            }
        }

        [Export("canEditSharedTemplate")]
        private bool CanEditSharedTemplate
        {
            get
            {
                return _canEditSharedTemplate;
            }
            // Bound through a negate transformer to the Hidden key of Delete, Edit and Clone, so
            // a false value hides those buttons.
            set
            {
                WillChangeValue("canEditSharedTemplate");
                _canEditSharedTemplate = value;
                DidChangeValue("canEditSharedTemplate");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

			hvHeaderView.Image = ImageResources.RibbonTemplateLarge;
			hvHeaderView.Title = UIResources.FreTemplateOptions_WizardTitle;

			// DialogHost is null when the controller is not hosted in a dialog. When it is hosted,
			// changes are saved as each action runs, so the dialog offers only a Close button.
			if (DialogHost != null)
            {
				DialogHost.OKButton.Title = UIResources.butClose;
                DialogHost.CancelButton.Hidden = true;
            }

            // A double-click takes the same path as the Edit button but is not gated by the button
            // bindings, so EditTemplate makes its own selection and offline checks.
            tvTemplates.DoubleClick += (sender, e) =>
            {
                EditTemplate(sender, e);
            };

            // AddActionButton returns the created button so that it can be bound below.
            var btnAdd = abActions.AddActionButton(AddTemplate, NSImage.ImageNamed("plus"), UIResources.lblAddTemplate);
            var btnDelete = abActions.AddActionButton(DeleteTemplate, NSImage.ImageNamed("delete"), UIResources.lblDeleteTemplate);
            var btnEdit = abActions.AddActionButton(EditTemplate, NSImage.ImageNamed("edit"), UIResources.lblEditTemplate);
            var btnClone = abActions.AddActionButton(CloneTemplate, Daldevel.RemoteDesktopManager.Properties.Resources.CloneTemplate, UIResources.lblDuplicateTemplate);
            var btnImport = abActions.AddActionButton(ImportTemplate, Daldevel.RemoteDesktopManager.Properties.Resources.ImportDBTemplate, UIResources.lblImportTemplate);
            var btnExport = abActions.AddActionButton(ExportTemplate, Daldevel.RemoteDesktopManager.Properties.Resources.ExportDBTemplate, UIResources.lblExportTemplate);

            btnAdd.Bind(NSObjectExtensions.ENABLED_KEY, this, "canAddTemplate", null);
            // Delete, Edit, Clone and Export all take their Enabled state from the selection, each
            // through the same named value transformer.
            btnDelete.Bind(new NSString(NSObjectExtensions.ENABLED_KEY), this, "templates.hasSelection", new NSDictionary(AppkitConstants.NSValueTransformerNameBindingOption, new NSString("AllowFileToURLTransformer")));
            btnDelete.Bind(NSObjectExtensions.HIDDEN_KEY, this, "canEditSharedTemplate", new NSDictionary(AppkitConstants.NSValueTransformerNameBindingOption, AppkitConstants.NSNegateBooleanTransformerName));

            btnEdit.Bind(new NSString(NSObjectExtensions.ENABLED_KEY), this, "templates.hasSelection", new NSDictionary(AppkitConstants.NSValueTransformerNameBindingOption, new NSString("AllowFileToURLTransformer")));
            btnEdit.Bind(new NSString(NSObjectExtensions.HIDDEN_KEY), this, "isGroupTemplate", new NSDictionary(AppkitConstants.NSValueTransformerNameBindingOption, AppkitConstants.NSNegateBooleanTransformerName));
            btnEdit.Bind(NSObjectExtensions.HIDDEN_KEY, this, "canEditSharedTemplate", new NSDictionary(AppkitConstants.NSValueTransformerNameBindingOption, AppkitConstants.NSNegateBooleanTransformerName));

            btnClone.Bind(new NSString(NSObjectExtensions.ENABLED_KEY), this, "templates.hasSelection", new NSDictionary(AppkitConstants.NSValueTransformerNameBindingOption, new NSString("AllowFileToURLTransformer")));
            btnClone.Bind(NSObjectExtensions.HIDDEN_KEY, this, "canEditSharedTemplate", new NSDictionary(AppkitConstants.NSValueTransformerNameBindingOption, AppkitConstants.NSNegateBooleanTransformerName));

            btnImport.Bind(NSObjectExtensions.ENABLED_KEY, this, "canAddTemplate", null);
            btnExport.Bind(new NSString(NSObjectExtensions.ENABLED_KEY), this, "templates.hasSelection", new NSDictionary(AppkitConstants.NSValueTransformerNameBindingOption, new NSString("AllowFileToURLTransformer")));

            // Sets the flags once before the observer is attached, so the buttons start in a
            // consistent state.
            UpdateGroupPermission();
            ObservingHandler.StartObserving(this, "templates.hasSelection", NSKeyValueObservingOptions.New, (sender, keyPath, dict) =>
            {
                UpdateGroupPermission();
            });

            // The model is loaded last, after every binding and the observer are in place, so
            // assigning it updates all of them.
            RefreshTemplates();
        }

        private void AddTemplate(object sender, EventArgs args)
        {
            bool isLocal = TemplateManager.IsLocalTemplateSupported;
            // A shared template can be added only while online.
            bool isShared = TemplateManager.IsSharedTemplateSupported && !OfflineManager.IsOffline;

            // Stays false when only shared storage is available, or when neither kind is.
            bool local = false;

            if (isLocal && isShared)
            {
                // The user is asked only when both kinds of storage are available; an OK result
                // selects local.
                local = DialogHelper.RunAlertForWindow(View.Window, NSAlertStyle.Informational, Daldevel.RemoteDesktopManager.Properties.MsgResources.DoYouWantToCreateASharedOrLocalTemplate,
                UIResources.lblLocal, UIResources.lblShared, MsgResources.DoYouWantToCreateASharedOrLocalTemplate_Info) == DialogResult.OK;
            }
            else if (isLocal)
            {
                local = true;
            }

            // Limits the type picker to types that can become a template; existing templates and
            // import types are left out, and session, script and VPN types are offered only in
            // RemoteDesktopManager.
            var controller = new AddConnectionViewController(new ConnectionItemListViewModel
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

            var result = DialogHelper.RunSheetForController(controller);
            if (result != DialogResult.OK)
            {
                return;
            }

            var items = controller.GetList();

            if (ArrayUtils.IsNullOrEmpty(items))
            {
                return;
            }

            // Only the first selected item is used.
            Connection connection = items[0];
                  
            if (!ActionManager.CheckTypeSupported(connection.ConnectionType)) { return; }

            // Works on a clone, so the item returned by the picker is never modified.
            connection = connection.Clone(false, true);

            var dialogResult = ActionManager.ShowConnectionEditor(new ConnectionEditorParameters
            {
                Connection = connection,
                IsNew = true,
                ShowSidebar = true,
                ConnectionEditMode = ConnectionEditMode.Template
            });

            if (dialogResult != DialogResult.OK) { return; }

            // Saves only when the chosen kind is actually available. For example, offline with
            // only shared support gives isLocal false and isShared false, so nothing is saved even
            // after the editor returns OK.
            if (local && isLocal || !local && isShared)
            {
                connection.SharedTemplate = !local;
                connection.LocalTemplate = local;
                Kernel.TemplateService.AddTemplate(connection, true);
            }
            else
            {
                return;
            }

            RefreshTemplates();
        }

        private void DeleteTemplate(object sender, EventArgs args)
        {
            var connection = CurrentTemplate;
            if (connection == null) { return; }

            if (Kernel.UIService.ShowYesNoQuestionMessage(string.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.DoYouReallyWantToDeleteTheTemplateX, connection.TemplateName)) == DialogResult.No)
            {
                return;
            }

            // Storage is chosen by the SharedTemplate flag; any template not marked shared is
            // removed from local storage.
            if (connection.SharedTemplate)
            {
                Kernel.TemplateService.RemoveSharedTemplate(connection);
            }
            else
            {
                Kernel.TemplateService.RemoveLocalTemplate(connection);
            }

            RefreshTemplates();
        }

        private void CloneTemplate(object sender, EventArgs args)
        {
            var template = CurrentTemplate;
            if (template == null) { return; }

            var clone = template.Clone(false, true);
            // Appends the localized copy label to the resolved name, giving a name such as "Name
            // (Copy)".
            clone.TemplateName = string.Format("{0} ({1})", Kernel.TemplateService.GetTemplateName(clone), UIResources.butCopy);

            // Group templates get only a name prompt; every other type opens the full template
            // editor on the clone.
            if (clone.ConnectionType == ConnectionType.Group)
            {
                NewNameViewController controller = new NewNameViewController("TemplateName", null, null);
                controller.TextValue = clone.TemplateName;

                if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
                {
                    return;
                }

                clone.TemplateName = controller.TextValue;
            }
            else
            {
                if (ActionManager.ShowConnectionEditor(new ConnectionEditorParameters
                {
                    Connection = clone,
                    IsNew = false,
                    ShowSidebar = true,
                    ConnectionEditMode = ConnectionEditMode.Template
                }) != DialogResult.OK)
                {
                    return;
                }
            }

            // The clone is saved only after the user confirms, so cancelling at either prompt
            // leaves nothing added.
            TemplateManager.AddTemplate(clone, true);

            RefreshTemplates();
        }

        private void EditTemplate(object sender, EventArgs args)
        {
            var template = CurrentTemplate;
            if (template == null) { return; }

            // A shared template cannot be edited while offline; the method returns without any
            // message.
            if (OfflineManager.IsOffline && template.SharedTemplate)
            {
                return;
            }

			// The editor works on a clone, so cancelling leaves the stored template untouched.
			Connection clone = template.Clone(true, true);

            var result = ActionManager.ShowConnectionEditor(new ConnectionEditorParameters
            {
                Connection = clone,
                IsNew = false,
                ShowSidebar = true,
                ConnectionEditMode = ConnectionEditMode.Template
            });

            if (result != DialogResult.OK)
            {
                return;
            }

            // Saving replaces the template: the original is removed from its own storage, and then
            // the edited clone is added.
            if (template.SharedTemplate)
            {
                TemplateManager.RemoveSharedTemplate(template);
            }
            else
            {
                TemplateManager.RemoveLocalTemplate(template);
            }

            TemplateManager.AddTemplate(clone, true);

            RefreshTemplates();
        }

        private void ExportTemplate(object sender, EventArgs args)
        {
            if (CurrentTemplate == null) { return; }

            // The callback reads CurrentTemplate again once a file has been chosen, and writes
            // that single template to the file.
            DialogHelper.ShowSavePanel(ApplicationManager.Descriptor.DefaultFilter, string.Empty, false, false, (fileName) =>
            {
                Kernel.ImportExportService.ExportToRDMFile(fileName, new Connection[] { CurrentTemplate }, true, true, false, null, false, false, false);
            }, true, null);
        }

        private void ImportTemplate(object sender, EventArgs args)
        {
            string[] filenames = new string[0];
            // The callback is the only place filenames is filled, so the check below sees the
            // chosen files only if the callback has already run by the time ShowOpenPanel returns.
            DialogHelper.ShowOpenPanel(ApplicationManager.Descriptor.DefaultFilter, true, (files) => filenames = files, false, true);

            if (ArrayUtils.IsNullOrEmpty(filenames)) { return; }

            // The yes/no answer decides whether the imported templates are stored as shared or local.
            bool? importAsShared = null;
            // When shared templates are unavailable or the app is offline, importAsShared stays
            // null and each clone keeps the shared and local flags it was read with.
            if ((TemplateManager.IsSharedTemplateSupported && !OfflineManager.IsOffline))
            {
                importAsShared = UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouWantToImportTemplateAsSharedTemplates, false) == DialogResult.Yes;
            }

            Connection lastTemplate = null;

            foreach (var file in filenames)
            {
                if (System.IO.File.Exists(file))
                {
                    Connection[] templates = Kernel.ImportExportService.ReadConnectionsFromRDMFile(file);

                    if (!ArrayUtils.IsNullOrEmpty(templates))
                    {
                        foreach (var template in templates)
                        {
                            // Name is cleared before cloning, so the stored template carries an
                            // empty Name.
                            template.Name = string.Empty;

                            Connection clone = template.Clone(false, true);

                            if (importAsShared.HasValue)
                            {
                                clone.SharedTemplate = importAsShared.Value;
                                clone.LocalTemplate = !importAsShared.Value;
                            }

                            if (clone.ConnectionType == ConnectionType.Group)
                            {
                                NewNameViewController controller = new NewNameViewController("TemplateName", null, null);
                                controller.TextValue = clone.TemplateName;

                                // Cancelling any prompt returns from the whole import. Templates
                                // already added stay saved, and the list is not refreshed for the
                                // file being processed.
                                if (DialogHelper.RunSheetForController(controller) != DialogResult.OK)
                                {
                                    return;
                                }

                                clone.TemplateName = controller.TextValue;
                            }
                            else
                            {
                                var result = ActionManager.ShowConnectionEditor(new ConnectionEditorParameters
                                {
                                    Connection = clone,
                                    IsNew = false,
                                    ShowSidebar = true,
                                    ConnectionEditMode = ConnectionEditMode.Template
                                });

                                if (result != DialogResult.OK)
                                {
                                    return;
                                }
                            }

                            TemplateManager.AddTemplate(clone, true);

                            lastTemplate = clone;
                        }

                        // The list is refreshed once per file. The last template added so far,
                        // from this file or an earlier one, is then selected.
                        RefreshTemplates();

                        SelectRow(lastTemplate);
                    }
                }
            }
        }

        private void UpdateGroupPermission()
        {
            // Example: offline with a local template selected gives true; offline with a shared
            // template or no selection gives false; online always gives true.
            IsGroupTemplate = (CurrentTemplate != null && CurrentTemplate.ConnectionType == ConnectionType.Group);
            CanEditSharedTemplate = !OfflineManager.IsOffline || (CurrentTemplate != null && !CurrentTemplate.SharedTemplate);
        }

        private void RefreshTemplates()
        {
            // Only templates the user may view are listed. A new model is built each time, which
            // drops the current selection.
            var dataTable = UIHelper.GetTemplatesDataTable(TemplateManager.GetTemplatesWithPermission(SecurityRoleRight.View, true).ToArray());
            Templates = new DataTableModel(dataTable);
        }

        private void SelectRow(Connection connection)
        {
            // The index counts only rows whose ID parses as a Guid, so rows whose ID does not
            // parse are not counted. The loop keeps going after a match.
            uint index = 0;
            foreach (var row in _templates.RowsReadOnly)
            {
                Guid id;
                if (Guid.TryParse(row[UIConstants.DATA_TABLE_ID_COLUMN].ToString(), out id))
                {
                    if (id == connection.ID)
                        _templates.SelectRow(index);

                    index++;
                }
            }
        }

        /// <summary>
        /// Outlets are connected when the nib loads and are null until then.
        /// </summary>
        [Outlet]
        private ActionBar abActions { get; set; }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private NSTableView tvTemplates { get; set; }

        /// <summary>
        /// Disposes each native outlet wrapper and then sets it to null, so any later access finds
        /// null instead of a released object.
        /// </summary>
        private void ReleaseDesignerOutlets()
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
    }
}
