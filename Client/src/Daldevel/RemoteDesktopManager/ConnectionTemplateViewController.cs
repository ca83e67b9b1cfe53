/*
 * Edits a connection template: the folder it is filed under, its list of mandatory properties and
 * its permissions. AwakeFromNib adds the add, remove and edit buttons, fills the array controller
 * with wrapper models built from the template's mandatory properties, and hands the connection to
 * the permission editor. Adding and removing change only the array controller's contents.
 * OnBeforeOKClick later copies those contents into the template and saves the permissions from the
 * editor. IsEditable drives the buttons' and the permission editor's enabled state, and each
 * action also checks it.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under this name so the Objective-C runtime and nib loading can map the class to
    /// this managed type.
    /// </summary>
    [Foundation.Register("ConnectionTemplateViewController")]
    public class ConnectionTemplateViewController : ConnectionModelViewController, INSMenuDelegate
    {
        public ConnectionTemplateViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionTemplateViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Constructor for use from code: loads the nib named after the class and records whether
        /// edits are allowed. The other constructors leave IsEditable at false.
        /// </summary>
        public ConnectionTemplateViewController(bool isEditable) : base("ConnectionTemplateViewController")
        {
            this.IsEditable = isEditable;
        }

        /// <summary>
        /// Exported so the action buttons and the permission editor can bind their enabled state to
        /// it by the key "IsEditable".
        /// </summary>
        [Export("isEditable")]
        public bool IsEditable { get; set; }

        string[] _availableTemplateFolders;
        [Export("availableTemplateFolders")]
        public string[] AvailableTemplateFolders
        {
            get
            {
                // The folder list is read from TemplateManager on first access and cached. Later
                // changes to TemplateManager.TemplateFolders are not seen, and a null result is
                // fetched again on the next access.
                if (this._availableTemplateFolders == null)
                {
                    this._availableTemplateFolders = TemplateManager.TemplateFolders;
                }

                return this._availableTemplateFolders;
            }
        }

        [Export("selectedTemplateFolder")]
        public string SelectedTemplateFolder
        {
            get
            {
                // Reads and writes the template connection's folder directly, with no copy kept
                // here.
                return this.ConnectionModel.TemplateConnection.Folder;
            }
            set
            {
                // The will-change and did-change calls bracket the write so that observers bound
                // to selectedTemplateFolder are notified. A null selection is stored as
                // String.Empty.
                this.WillChangeValue("selectedTemplateFolder");
                if(value == null)
                {
                    this.ConnectionModel.TemplateConnection.Folder = String.Empty;
                }
                else
                {
                    this.ConnectionModel.TemplateConnection.Folder = value.ToString();
                }
                this.DidChangeValue("selectedTemplateFolder");
            }
        }

        public new ConnectionTemplateView View
        {
            // Hides the base View with a typed view. The explicit cast throws if the loaded view
            // is not a ConnectionTemplateView.
            get { return (ConnectionTemplateView)base.View; }
        }

        #region Member Variables

        [Outlet]
        Client.Controls.ActionBar actionBar { get; set; }

        [Outlet]
        NSArrayController mandatoryPropertiesArrayController { get; set; }

        [Outlet]
        NSTableView mandatoryPropertiesTableView { get; set; }

        [Outlet]
        PermissionEditorView peView { get; set; }

        #endregion

        #region NSViewController

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Add buttons
            this.actionBar.AddActionButton(this, new ObjCRuntime.Selector("AddMandatoryProperty:"), NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAdd).Bind("enabled", (Foundation.NSObject)this, "IsEditable", (NSObjectExtensions.BindingOptions)null);
            // A single transformer instance is shared by the remove and edit buttons. Both feed it
            // the array controller's selection indexes.
            var hasSelectionTransformer = new HasSelectionTransformer();
            var btnRemove = this.actionBar.AddActionButton(this, new ObjCRuntime.Selector("RemoveMandatoryProperty:"), NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butRemove);
            btnRemove.Bind("enabled", (Foundation.NSObject)this, "IsEditable", (NSObjectExtensions.BindingOptions)null);
            // Cocoa combines "enabled" and "enabled2" with a logical AND. Remove is therefore on
            // only while IsEditable is true and the transformed selection value is true. The same
            // pairing is used for Edit below.
            btnRemove.Bind("enabled2", (Foundation.NSObject)this.mandatoryPropertiesArrayController, "selectionIndexes", new NSObjectExtensions.BindingOptions() { ValueTransformer = hasSelectionTransformer });
            var btnEdit = this.actionBar.AddActionButton(this, new ObjCRuntime.Selector("EditMandatoryProperty:"), NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit);
            btnEdit.Bind("enabled", (Foundation.NSObject)this, "IsEditable", (NSObjectExtensions.BindingOptions)null);
            btnEdit.Bind("enabled2", (Foundation.NSObject)this.mandatoryPropertiesArrayController, "selectionIndexes", new NSObjectExtensions.BindingOptions() { ValueTransformer = hasSelectionTransformer });

            // Populate with data
            mandatoryPropertiesArrayController.AddObjects(NSArray.FromNSObjects(ConnectionModel.Connection.Template.MandatoryProperties.Select(c => new Client.Scaffolds.MandatoryPropertyEntityModel(c)).ToArray()));
            // An array controller can select objects as it inserts them, so the selection is reset
            // to empty. The list then opens with no row chosen.
            mandatoryPropertiesArrayController.SelectionIndexes = new NSIndexSet();

            this.peView.RoleRight = SecurityRoleRight.None;
            this.peView.LoadTemplatePermission(this.ConnectionModel.Connection);
            // The editor is enabled or disabled with IsEditable. The empty dictionary means no
            // binding options.
            this.peView.Bind(new Foundation.NSString("enabled"), (Foundation.NSObject)this, "IsEditable", ObjectHelper.NSDictionaryEmpty);
        }
        #endregion
        
        #region Properties

        /// <summary>
        /// Returns the entities behind the array controller's arranged objects, unwrapped from
        /// their models, or an empty array when there are none. It is never null. It is read when
        /// OK is clicked, and when opening the settings dialog to pass in the properties already
        /// listed.
        /// </summary>
        private MandatoryPropertyEntity[] MandatoryProperties
        {
            get
            {
                var items = this.mandatoryPropertiesArrayController.ArrangedObjects();
                if (items != null && items.Length > 0)
                {
                    return items.Cast<Client.Scaffolds.MandatoryPropertyEntityModel>().Select(c => c.MandatoryPropertyEntity).ToArray();
                }

                return new MandatoryPropertyEntity[] { };
            }
        }

        /// <summary>
        /// The first selected model, or null with no selection. Edit and remove act on this single
        /// item even if more rows are selected.
        /// </summary>
        private Client.Scaffolds.MandatoryPropertyEntityModel SelectedMandatoryProperty
        {
            get
            {
                var items = this.mandatoryPropertiesArrayController.SelectedObjects;
                if (items != null && items.Length > 0)
                {
                    return items.Cast<Client.Scaffolds.MandatoryPropertyEntityModel>().FirstOrDefault();
                }

                return null;
            }
        }

        #endregion

        #region NSMenuDelegate

        [Export("menu:willHighlightItem:")]
        public void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
        {
        }

        [Export("menuWillOpen:")]
        public void MenuWillOpen(NSMenu menu)
        {
            // ClickedRow is -1 when the menu is opened outside any row. In that case the current
            // selection is kept. Otherwise the clicked row becomes the selection, so menu items
            // act on that row.
            nint row = this.mandatoryPropertiesTableView.ClickedRow;
            if (row >= 0)
            {
                this.mandatoryPropertiesArrayController.SelectionIndexes = new NSIndexSet(row);
            }
        }

        #endregion

        #region Actions

        #region Override BaseWindowController

        /// <summary>
        /// Base validation runs first. The array controller's list is written into the template
        /// before the permission check. A false result from CanSaveFromControls therefore returns
        /// with the template's list already replaced but the permissions not saved.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            this.ConnectionModel.Connection.Template.MandatoryProperties = this.MandatoryProperties;

            if (!this.peView.CanSaveFromControls())
                return false;

            this.peView.SaveTemplatePermission(this.ConnectionModel.Connection);

            return true;
        }

        #endregion

        #region Mandatory Properties

        [Action("AddMandatoryProperty:")]
        void AddMandatoryProperty (NSObject sender)
        {
            // The action can be sent by senders other than the bound button, so the edit flag is
            // checked here as well.
            if (!this.IsEditable)
            {
                return;
            }

            // The dialog receives the Property of every listed entry and null, meaning no entry is
            // being edited.
            var dialog = new MandatoryPropertySettingsViewController(this.MandatoryProperties.Select(c => c.Property).ToArray(), null);
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.mandatoryPropertiesArrayController.AddObject(dialog.MandatoryProperty);
                // The new entry is selected so the edit and remove buttons apply to it right away.
                this.mandatoryPropertiesArrayController.SelectedObjects = new NSObject[] { dialog.MandatoryProperty };
            }
        }

        [Action("EditMandatoryProperty:")]
        void EditMandatoryProperty(NSObject sender)
        {
            // When the table sends this action, a click outside any row (ClickedRow below zero) is
            // ignored. Other senders fall through to the selection check.
            if (sender is NSTableView)
            {
                if (this.mandatoryPropertiesTableView.ClickedRow < 0)
                {
                    return;
                }
            }

            // Null when nothing is selected, which ends the action below.
            var v = SelectedMandatoryProperty?.MandatoryPropertyEntity;
            if (!this.IsEditable || v == null)
            {
                return;
            }

            // The list passed in still contains the edited entry's own Property.
            MandatoryPropertySettingsViewController dialog = new MandatoryPropertySettingsViewController(this.MandatoryProperties.Select(c => c.Property).ToArray(), v);
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The dialog's values are copied onto the existing entity in place. The same model
                // stays in the array controller and keeps its position.
                v.Property = dialog.MandatoryProperty.MandatoryPropertyEntity.Property;
                v.MinimumLength = dialog.MandatoryProperty.MandatoryPropertyEntity.MinimumLength;
                v.MaximumLength = dialog.MandatoryProperty.MandatoryPropertyEntity.MaximumLength;
                // The fields were set on the entity rather than through the array controller, so
                // the table is reloaded to show them.
                this.mandatoryPropertiesTableView.ReloadData();
            }
        }

        [Action("RemoveMandatoryProperty:")]
        void RemoveMandatoryProperty(NSObject sender)
        {
            var v = SelectedMandatoryProperty;
            if (!this.IsEditable || v == null)
            {
                return;
            }

            // The localized text of the property's enum value is inserted into the confirmation
            // message. Only a Yes answer removes the model.
            var propertyDisplayText = LocalizationManager.GetEnumText(v.MandatoryPropertyEntity.Property);
            if (Kernel.UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.AreYouSureYouWantToRemoveThePropertyX, propertyDisplayText)) == System.Windows.Forms.DialogResult.Yes)
            {
                this.mandatoryPropertiesArrayController.RemoveObject(v);
            }
        }

        #endregion

        #endregion

        #region Outlets

        /// <summary>
        /// Disposes each outlet and sets it to null. The null checks make a second call do nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (this.actionBar != null)
            {
                this.actionBar.Dispose();
                this.actionBar = null;
            }
            if (this.mandatoryPropertiesArrayController != null)
            {
                this.mandatoryPropertiesArrayController.Dispose();
                this.mandatoryPropertiesArrayController = null;
            }
            if (this.mandatoryPropertiesTableView != null)
            {
                this.mandatoryPropertiesTableView.Dispose();
                this.mandatoryPropertiesTableView = null;
            }
            if (this.peView != null)
            {
                this.peView.Dispose();
                this.peView = null;
            }
        }
        
        #endregion
    }
}
