/*
 * Edits a connection's extra custom fields, with one CustomFieldEditorView per field stacked in a
 * box and numbered after the regular fields. Editors can be added empty or removed, and removing
 * one renumbers the rest; in view mode, adding and saving are blocked. OK asks each editor to save
 * its controls and collects the resulting entities into CustomFieldEntities in box order, which a
 * caller can read after an Ok response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Client.Helpers;
using Client.Views;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows
{
    public class MoreCustomFieldsWindow : BaseModalDialog
    {
        #region Variables
        /// <summary>
        /// The number of regular custom fields that come before these; extra editors are numbered
        /// from this value plus one.
        /// </summary>
        private const int REGULAR_CUSTOM_FIELDS = 5;

        [UI] private readonly Button butAdd = null;
        [UI] private readonly Button btnCancel = null;
        [UI] private readonly Button btnOk = null;
        [UI] private readonly Box boxCustomFields = null;

        private readonly bool readOnly;
        private readonly bool isOverride;
        private readonly Connection loadedConnection;
        #endregion

        #region Constructor

        public MoreCustomFieldsWindow(CustomFieldEntity[] customFieldEntities, Connection connection, bool isViewMode, bool isOverride = false) : this(customFieldEntities, connection, isViewMode, isOverride, BuilderHelper.CreateBuilder())
        {
            
        }

        private MoreCustomFieldsWindow(CustomFieldEntity[] customFieldEntities, Connection connection, bool isViewMode, bool isOverride, Builder builder) : base(builder.GetRawOwnedObject(nameof(MoreCustomFieldsWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            readOnly = isViewMode;
            this.isOverride = isOverride;
            loadedConnection = connection;

            // Starts empty and is filled only by OnOk, so it stays empty when the dialog is
            // cancelled.
            CustomFieldEntities = new List<CustomFieldEntity>();

            // With a null array, no editors are loaded and SetControlStates is skipped,
            // so the buttons keep their designer states.
            if (customFieldEntities == null)
            {
                return;
            }

            foreach (CustomFieldEntity customFieldEntity in customFieldEntities)
            {
                AddCustomFieldEditor(customFieldEntity.CustomFieldType, customFieldEntity.CustomFieldHidden,
                    customFieldEntity.CustomFieldTitle, customFieldEntity.CustomFieldValue,
                    customFieldEntity.CustomFieldValueSensitive);
            }

            SetControlStates();
        }
        #endregion

        #region Properties
        public List<CustomFieldEntity> CustomFieldEntities { get; private set; }
        #endregion

        #region Methods

        private void AddCustomFieldEditor(CustomFieldType customFieldType, bool isHidden, string customFieldTitle,
            string customFieldValue, string customFieldValueSensitive)
        {
            // Each new editor takes the next number after the regular fields: with two editors
            // already present, the new one gets 5 + 2 + 1 = 8. The GUID suffix keeps each widget
            // name distinct.
            CustomFieldEditorView customFieldEditor = new CustomFieldEditorView(customFieldType, isHidden,
                customFieldTitle, customFieldValue,
                REGULAR_CUSTOM_FIELDS + boxCustomFields.Children.Count(w => w is CustomFieldEditorView) + 1,
                customFieldValueSensitive, readOnly, isOverride, loadedConnection) { Name = "customFieldEditorView" + Guid.NewGuid() };
            customFieldEditor.RemoveCustomField += RemoveCustomFieldEditor;
            boxCustomFields.Add(customFieldEditor);
        }

        private void RemoveCustomFieldEditor(CustomFieldEditorView customFieldEditorView)
        {
            boxCustomFields.Remove(customFieldEditorView);
            // Unsubscribing before Dispose removes the window's handler from the editor being
            // discarded.
            customFieldEditorView.RemoveCustomField -= RemoveCustomFieldEditor;
            customFieldEditorView.Dispose();
            // Renumbers the remaining editors in box order, so removing the editor numbered 7 from
            // 6, 7, 8 leaves 6 and 7.
            List<Widget> children = boxCustomFields.Children.Where(w => w is CustomFieldEditorView).ToList();
            for (int i = 0; i < children.Count; i++)
            {
                var customFieldView = (CustomFieldEditorView)children[i];
                customFieldView.UpdateTitleNumber(i + REGULAR_CUSTOM_FIELDS + 1);
            }
        }

        private void SetControlStates()
        {
            // In view mode OK is both disabled and hidden, and Cancel is relabelled Close because
            // there are no edits to discard.
            butAdd.Sensitive = !readOnly;
            btnOk.Sensitive = btnOk.Visible = !readOnly;
            if (readOnly)
            {
                btnCancel.Label = UIResources.lblClose;
            }
        }
        #endregion

        #region Event

        private void OnAdd(object sender, EventArgs args)
        {
            if (readOnly)
            {
                return;
            }

            AddCustomFieldEditor(CustomFieldType.Text, false, string.Empty, string.Empty, string.Empty);
        }


        #region Event
        
        private void OnOk(object sender, EventArgs args)
        {
            if (readOnly)
            {
                return;
            }

            // Non-editor children of the box are skipped. SaveDataFromControls runs before
            // CustomFieldEntity is read, so the collected entity holds the edited values.
            foreach (Widget widget in boxCustomFields.Children)
            {
                if (widget is CustomFieldEditorView customFieldEditor)
                {
                    customFieldEditor.SaveDataFromControls();
                    CustomFieldEntities.Add(customFieldEditor.CustomFieldEntity);
                }
            }

            Respond(ResponseType.Ok);
            Hide();
        }
        #endregion

        #endregion
    }
}
