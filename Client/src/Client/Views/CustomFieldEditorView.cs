/*
 * Edits one custom field of a connection: a title, a value, and a switch that chooses plain text
 * or sensitive storage. The constructor binds the builder's widgets and replaces the builder's
 * switch with a SwitchWithEvent wired to the toggle handler. It then copies its arguments into
 * CustomFieldEntity, fills the controls from it and sets widget states. Toggling updates only the
 * entity's type and the title is stored on focus-out; the value reaches the entity only when
 * SaveDataFromControls runs. The owner renumbers placeholder titles through UpdateTitleNumber and
 * removes the view through the RemoveCustomField callback.
 */
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;

namespace Client.Views;

public class CustomFieldEditorView : BaseView
{
    [Builder.Object] private readonly LinkButton butDelete;
    [Builder.Object] private readonly Button butRevealPassword;
    [Builder.Object] private readonly Label lblCustomFieldType;
    [Builder.Object] private readonly Entry txtCustomFieldTitle;
    [Builder.Object] private readonly Switch swCustomFieldType;
    /// <summary>
    /// Wraps the builder's value text view together with the reveal button; it is built by hand in
    /// the constructor rather than filled by Autoconnect.
    /// </summary>
    private readonly PasswordTextView txtCustomFieldValueText;
    private readonly bool readOnly;
    private readonly bool isOverride;
    /// <summary>
    /// Number shown in the placeholder title while the entity's title is empty; UpdateTitleNumber
    /// keeps it current.
    /// </summary>
    private int customFieldsCount;
    private readonly Connection loadedConnection;

    public CustomFieldEditorView(CustomFieldType customFieldType, bool isHidden, string customFieldTitle, string customFieldValue, int customFieldsCount, string customFieldValueSensitive, bool isViewMode, bool isOverride, Connection connection) : this(customFieldType, isHidden, customFieldTitle, customFieldValue, customFieldsCount, customFieldValueSensitive, isViewMode, isOverride, connection, BuilderHelper.CreateBuilder())
    {
    }

    private CustomFieldEditorView(CustomFieldType customFieldType, bool isHidden, string customFieldTitle, string customFieldValue, int customFieldsCount, string customFieldValueSensitive, bool isViewMode, bool isOverride, Connection connection, Builder builder) : base(builder.GetRawOwnedObject(nameof(CustomFieldEditorView)))
    {
        // Autoconnect fills the [Builder.Object] fields, so it has to come before every use of
        // them below.
        builder.Autoconnect(this);
        this.Translate();

        this.readOnly = isViewMode;
        this.isOverride = isOverride;
        this.loadedConnection = connection;
        this.customFieldsCount = customFieldsCount;
        CustomFieldEntity = new CustomFieldEntity(isHidden, customFieldTitle, customFieldValue, customFieldType, customFieldValueSensitive);

        txtCustomFieldValueText = new PasswordTextView(builder.GetRawOwnedObject("txtCustomFieldValueText"), new Controls.PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealPassword")))
        {
            IsSensitiveOnly = true,
            TouchConnection = this.isOverride ? null : connection
        };

        // Runs before LoadDataInControls so the replacement switch, not the builder's, receives
        // the initial Active value; passing by ref lets the readonly field be reassigned here
        // inside the constructor.
        ChangeSwitchForSwitchWithEvent(ref swCustomFieldType);

        LoadDataInControls();
        SetControlStates();
    }

    public CustomFieldEntity CustomFieldEntity { get; }

    public Action<CustomFieldEditorView> RemoveCustomField { get; set; }

    public void SaveDataFromControls()
    {
        // Hidden always follows the type: a sensitive field is hidden and a plain one is not.
        CustomFieldEntity.CustomFieldType = swCustomFieldType.Active ? CustomFieldType.Sensitive : CustomFieldType.PlainText;
        CustomFieldEntity.CustomFieldHidden = CustomFieldEntity.CustomFieldType == CustomFieldType.Sensitive;

        // Only one of the two value slots is written; the other keeps whatever it already held.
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
    /// Returns true when the field has no title of its own, so its box shows the numbered
    /// placeholder; for example, a count of 3 formats lblCustomFieldTitleX with 3.
    /// </summary>
    public bool UpdateTitleNumber(int customFieldCount)
    {
        customFieldsCount = customFieldCount;
        SetControlStates();

        return string.IsNullOrEmpty(CustomFieldEntity.CustomFieldTitle);
    }

    /// <summary>
    /// Puts a SwitchWithEvent into the parent Box at the old switch's child position, copying
    /// visibility, sensitivity and alignment, and attaches the toggle handler. If the parent is not
    /// a Box, the original switch stays and no toggle handler is attached.
    /// </summary>
    private void ChangeSwitchForSwitchWithEvent(ref Switch sw)
    {
        if (sw.Parent is not Box vbox)
        {
            return;
        }

        int position = (int)vbox.ChildGetProperty(sw, "position");
        var customFieldSwitchWithEvent = new SwitchWithEvent
        {
            Visible = sw.Visible,
            Sensitive = sw.Sensitive,
            Halign = sw.Halign,
            Valign = sw.Valign
        };
        customFieldSwitchWithEvent.Toggled += OnCustomFieldTypeToggle;

        vbox.Remove(sw);
        sw.Dispose();
        sw = null;
        sw = customFieldSwitchWithEvent;

        vbox.Add(sw);
        vbox.ReorderChild(sw, position);
    }

    private void LoadDataInControls()
    {
        txtCustomFieldTitle.Text = CustomFieldEntity.CustomFieldTitle;
        // The value box shows the sensitive slot for a sensitive field and the plain slot
        // otherwise.
        txtCustomFieldValueText.Password = CustomFieldEntity.CustomFieldType == CustomFieldType.Sensitive ? CustomFieldEntity.CustomFieldValueSensitive : CustomFieldEntity.CustomFieldValue;
        swCustomFieldType.Active = CustomFieldEntity.CustomFieldType == CustomFieldType.Sensitive;
    }

    private void SetControlStates()
    {
        // An empty stored title is displayed as the numbered placeholder, while the entity's title
        // itself stays empty.
        if (string.IsNullOrEmpty(CustomFieldEntity.CustomFieldTitle))
        {
            txtCustomFieldTitle.Text = string.Format(UIResources.lblCustomFieldTitleX, customFieldsCount);
        }

        txtCustomFieldTitle.IsEditable = !readOnly;
        // The value is editable only outside view mode and while the switch is off, that is, in
        // plain text mode.
        txtCustomFieldValueText.Editable = !readOnly && !swCustomFieldType.Active;
        butRevealPassword.Visible = swCustomFieldType.Active;

        // Plain text values are always shown in clear.
        if (!swCustomFieldType.Active)
        {
            txtCustomFieldValueText.ForceReveal(true);
        }

        lblCustomFieldType.Text = swCustomFieldType.Active ? UIResources.lblSensitive : UIResources.lblPlainText;
        txtCustomFieldValueText.Sensitive = !readOnly;
        swCustomFieldType.Sensitive = !readOnly;
        butDelete.Sensitive = butDelete.Visible = !readOnly;
        // The reveal button is enabled exactly when it is visible, which is in sensitive mode.
        butRevealPassword.Sensitive = butRevealPassword.Visible;
        lblCustomFieldType.Sensitive = !readOnly;
    }

    private void OnCustomFieldTypeToggle(object sender, EventArgs args)
    {
        try
        {
            // Only the type switch is handled; any other sender returns early, though the finally
            // block still refreshes states.
            if (sender is not Switch sw)
            {
                return;
            }

            PasswordTextView causesValidationTextView;
            if (sw == swCustomFieldType)
            {
                causesValidationTextView = txtCustomFieldValueText;
                CustomFieldEntity.CustomFieldType = sw.Active ? CustomFieldType.Sensitive : CustomFieldType.PlainText;
            }
            else
            {
                return;
            }

            if (sw.Active)
            {
                // Switching to sensitive drops the forced reveal set for plain text, so the value
                // can be masked again.
                causesValidationTextView.ForceReveal(false);
            }

            // In either direction of the toggle, the current value goes through
            // ActionManager.ResolveSensitiveOrPassword with the view's Engine and is written back.
            causesValidationTextView.Password = ActionManager.ResolveSensitiveOrPassword(Engine, causesValidationTextView.Password, true);
        }
        finally
        {
            // Runs even after an early return or an exception, so the label, editability and
            // reveal button follow the switch.
            SetControlStates();
        }
    }

    private void OnTitleEditDone(object sender, FocusOutEventArgs args)
    {
        // A blank or whitespace-only title is stored as empty and the placeholder is shown, so
        // UpdateTitleNumber keeps renumbering it.
        if (string.IsNullOrWhiteSpace(txtCustomFieldTitle.Text))
        {
            CustomFieldEntity.CustomFieldTitle = string.Empty;
            txtCustomFieldTitle.Text = string.Format(UIResources.lblCustomFieldTitleX, customFieldsCount);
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

        // The owner must set RemoveCustomField before a delete can happen; an unset callback
        // throws here.
        RemoveCustomField(this);
    }
}
