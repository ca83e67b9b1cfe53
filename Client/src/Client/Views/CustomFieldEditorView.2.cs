/*
 * Edits one custom field in a Gtk container built from a Builder definition: a title entry, a
 * value box that can hide its text, and a switch between plain and sensitive. The constructor
 * wraps the given values in a CustomFieldEntity, swaps the designer's switch for one that calls
 * the toggle handler, copies the entity into the controls and then sets which controls are
 * editable or visible. Toggling, title edits and SaveDataFromControls write back into that same
 * entity, and SetControlStates runs again whenever the switch or the field count changes. The
 * owner supplies RemoveCustomField, which the delete link calls with this view.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Button = Gtk.Button;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Views
{
    public class CustomFieldEditorView : Container
    {
        [Builder.Object] private readonly Button butRevealPassword;
        [Builder.Object] private readonly Entry txtCustomFieldTitle;
        [Builder.Object] private readonly Label lblCustomFieldType;
        [Builder.Object] private readonly LinkButton butDelete;
        [Builder.Object] private readonly Switch swCustomFieldType;
        private readonly PasswordTextView txtCustomFieldValueText;
        /// <summary>
        /// Set from isViewMode; when true, SetControlStates makes every input insensitive and
        /// OnDelete does nothing.
        /// </summary>
        private readonly bool readOnly;
        private readonly bool isOverride;
        /// <summary>
        /// Number shown in the placeholder title while the entity's title is empty;
        /// UpdateTitleNumber replaces it.
        /// </summary>
        private int customFieldsCount;
        private readonly Connection loadedConnection;

        public CustomFieldEditorView(CustomFieldType customFieldType, bool isHidden, string customFieldTitle, string customFieldValue, int customFieldsCount, string customFieldValueSensitive, bool isViewMode, bool isOverride, Connection connection) : this(customFieldType, isHidden, customFieldTitle, customFieldValue, customFieldsCount, customFieldValueSensitive, isViewMode, isOverride, connection, BuilderHelper.CreateBuilder())
        {
        }

        CustomFieldEditorView(CustomFieldType customFieldType, bool isHidden, string customFieldTitle, string customFieldValue, int customFieldsCount, string customFieldValueSensitive, bool isViewMode, bool isOverride, Connection connection, Builder builder) : base(builder.GetRawOwnedObject("CustomFieldEditorView"))
        {
            builder.Autoconnect(this);
            this.Translate();

            readOnly = isViewMode;
            this.isOverride = isOverride;
            loadedConnection = connection;
            this.customFieldsCount = customFieldsCount;

            CustomFieldEntity = new CustomFieldEntity(isHidden, customFieldTitle, customFieldValue, customFieldType, customFieldValueSensitive);
            txtCustomFieldValueText = new PasswordTextView(builder.GetRawOwnedObject("txtCustomFieldValueText"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealPassword"))) { IsSensitiveOnly = true, TouchConnection = this.isOverride ? null : connection };

            // Must run before LoadDataInControls and SetControlStates, because they read and set
            // swCustomFieldType, which after this call refers to the replacement switch.
            ChangeSwitchForSwitchWithEvent(ref swCustomFieldType);
            LoadDataInControls();
            SetControlStates();
        }

        /// <summary>
        /// OnDelete calls this directly with this view, so it has to be set before the delete link
        /// is used in edit mode.
        /// </summary>
        public Action<CustomFieldEditorView> RemoveCustomField { get; set; }
        
        public CustomFieldEntity CustomFieldEntity { get; }

        /// <summary>
        /// The value goes to only one of the two value properties, so the other keeps what it held:
        /// with the switch on, the type becomes Sensitive, CustomFieldHidden becomes true and the
        /// text lands in CustomFieldValueSensitive, while CustomFieldValue is left untouched.
        /// </summary>
        public void SaveDataFromControls()
        {
            CustomFieldEntity.CustomFieldType = swCustomFieldType.Active ? CustomFieldType.Sensitive : CustomFieldType.Plain;
            CustomFieldEntity.CustomFieldHidden = CustomFieldEntity.CustomFieldType == CustomFieldType.Sensitive;
            if (CustomFieldEntity.CustomFieldHidden)
            {
                CustomFieldEntity.CustomFieldValueSensitive = txtCustomFieldValueText.Password;
            }
            else
            {
                CustomFieldEntity.CustomFieldValue = txtCustomFieldValueText.Password;
            }
        }

        /// <summary>
        /// SetControlStates rewrites the placeholder title with the new number when no title was
        /// set; the return value tells the caller whether the title is still empty, that is,
        /// whether the shown number is only a placeholder.
        /// </summary>
        public bool UpdateTitleNumber(int customFieldCount)
        {
            customFieldsCount = customFieldCount;
            SetControlStates();

            return string.IsNullOrEmpty(CustomFieldEntity.CustomFieldTitle);
        }

        /// <summary>
        /// If the switch is not inside a Box, it is left as it is and no toggle handler is
        /// attached. Otherwise the old switch is disposed and the ref argument is pointed at the
        /// new one.
        /// </summary>
        private void ChangeSwitchForSwitchWithEvent(ref Switch sw)
        {
            if (sw.Parent is not Box parent)
            {
                return;
            }

            var index = (int)parent.ChildGetProperty(sw, "position");

            var newSwitch = new SwitchWithEvent
            {
                Visible = sw.Visible,
                Sensitive = sw.Sensitive,
                Halign = sw.Halign,
                Valign = sw.Valign
            };

            newSwitch.Toggled += OnCustomFieldTypeToggle;

            parent.Remove(sw);
            sw.Dispose();
            sw = null;
            sw = newSwitch;
            // Add appends at the end, so ReorderChild moves it back: a switch that was at position
            // 1 of three children is added at 2 and then returned to 1.
            parent.Add(sw);
            parent.ReorderChild(sw, index);
        }

        private void LoadDataInControls()
        {
            txtCustomFieldTitle.Text = CustomFieldEntity.CustomFieldTitle;
            if (CustomFieldEntity.CustomFieldType == CustomFieldType.Sensitive)
            {
                txtCustomFieldValueText.Password = CustomFieldEntity.CustomFieldValueSensitive;
            }
            else
            {
                txtCustomFieldValueText.Password = CustomFieldEntity.CustomFieldValue;
            }

            swCustomFieldType.Active = CustomFieldEntity.CustomFieldType == CustomFieldType.Sensitive;
        }

        private void SetControlStates()
        {
            // Only the displayed text is replaced; the entity's title stays empty, so the numbered
            // text is a placeholder.
            if (string.IsNullOrEmpty(CustomFieldEntity.CustomFieldTitle))
            {
                txtCustomFieldTitle.Text = string.Format(Daldevel.RemoteDesktopManager.Properties.UIResources.lblCustomFieldTitleX, customFieldsCount);
            }

            txtCustomFieldTitle.IsEditable = !readOnly;

            // A sensitive value cannot be typed into here, and the reveal button is shown only for
            // sensitive values.
            txtCustomFieldValueText.Editable = !readOnly && !swCustomFieldType.Active;
            butRevealPassword.Visible = swCustomFieldType.Active;

            if (!swCustomFieldType.Active)
            {
                txtCustomFieldValueText.ForceReveal(true);
            }

            lblCustomFieldType.Text = swCustomFieldType.Active ? Daldevel.RemoteDesktopManager.Properties.UIResources.lblSensitive : Daldevel.RemoteDesktopManager.Properties.UIResources.lblPlainText;

            txtCustomFieldValueText.Sensitive = !readOnly;
            swCustomFieldType.Sensitive = !readOnly;
            butDelete.Sensitive = butDelete.Visible = !readOnly;
            butRevealPassword.Sensitive = butRevealPassword.Visible;
            lblCustomFieldType.Sensitive = !readOnly;
        }

        /// <summary>
        /// Records the new type, hides the value when switching to sensitive, and writes back the
        /// value as returned by ActionManager.ResolveSensitiveOrPassword. The finally block runs
        /// SetControlStates on every exit, including the early returns and a throwing call, so
        /// editability and labels follow the switch.
        /// </summary>
        private void OnCustomFieldTypeToggle(object sender, EventArgs args)
        {
            try
            {
                if (!(sender is Switch switchButton))
                {
                    return;
                }

                PasswordTextView inputField;
                // Only the swapped-in switch is handled; any other Switch sender leaves the entity
                // unchanged.
                if (switchButton == swCustomFieldType)
                {
                    inputField = txtCustomFieldValueText;
                    CustomFieldEntity.CustomFieldType = switchButton.Active ? CustomFieldType.Sensitive : CustomFieldType.Plain;
                }
                else
                    return;

                if (switchButton.Active) // Sensitive
                {
                    inputField.ForceReveal(false);
                }

                inputField.Password = ActionManager.ResolveSensitiveOrPassword(inputField.Password, true);
            }
            finally
            {
                SetControlStates();
            }
        }

        /// <summary>
        /// A blank or whitespace title is stored as empty and the entry shows the numbered
        /// placeholder again, for example the text for field 3 when customFieldsCount is 3; any
        /// other text is stored as typed, including surrounding spaces.
        /// </summary>
        private void OnTitleEditDone(object sender, FocusOutEventArgs args)
        {
            if (string.IsNullOrWhiteSpace(txtCustomFieldTitle.Text))
            {
                CustomFieldEntity.CustomFieldTitle = string.Empty;
                txtCustomFieldTitle.Text = string.Format(Daldevel.RemoteDesktopManager.Properties.UIResources.lblCustomFieldTitleX, customFieldsCount);
            }
            else
            {
                CustomFieldEntity.CustomFieldTitle = txtCustomFieldTitle.Text;
            }
        }

        private void OnDelete(object sender, EventArgs args)
        {
            if (readOnly)
            {
                return;
            }

            RemoveCustomField(this);
        }
    }
}
