/*
 * Edits the custom-field part of a connection override. There are three password-style values,
 * each with a hidden switch and a reveal button, two multi-line values, five titles, and an
 * open-ended list of extra entities edited in a separate window. The constructor wraps raw builder
 * widgets into PasswordEntry objects and swaps the three builder switches for SwitchWithEvent
 * instances wired to OnCustomFieldTypeToggle. It then checks whether the user may view sensitive
 * data, and only after that loads values and refreshes control states. Titles equal to the
 * localized default are stored as empty and restored to the default on load. The
 * customFieldEntities field carries extra fields from load, through the window, to save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Localization;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.Overrides
{
    public sealed partial class ConnectionOverrideCustomFieldsSettingsView : BaseConnectionOverrideView
    {
        // Custom fields
        [Builder.Object("chkOverrideCustomFields")] private readonly CheckButton chkOverrideCustomFields = default;
        [Builder.Object("txtCustomTitle1")] private readonly Entry txtCustomTitle1 = default;
        [Builder.Object("txtCustomTitle2")] private readonly Entry txtCustomTitle2 = default;
        [Builder.Object("txtCustomTitle3")] private readonly Entry txtCustomTitle3 = default;
        [Builder.Object("txtCustomTitle4")] private readonly Entry txtCustomTitle4 = default;
        [Builder.Object] private readonly TextView txtCustomValue4 = default;
        [Builder.Object("txtCustomTitle5")] private readonly Entry txtCustomTitle5 = default;
        [Builder.Object] private readonly TextView txtCustomValue5 = default;
        [Builder.Object] private readonly Button butRevealPassword1 = default;
        [Builder.Object] private readonly Button butRevealPassword2 = default;
        [Builder.Object] private readonly Button butRevealPassword3 = default;
        [Builder.Object("lblCustomFieldType1")] private readonly Label lblCustomFieldType1 = default;
        [Builder.Object("lblCustomFieldType2")] private readonly Label lblCustomFieldType2 = default;
        [Builder.Object("lblCustomFieldType3")] private readonly Label lblCustomFieldType3 = default;
        [Builder.Object] private readonly Switch swCustomFieldType1 = default;
        [Builder.Object] private readonly Switch swCustomFieldType2 = default;
        [Builder.Object] private readonly Switch swCustomFieldType3 = default;
        [Builder.Object] private readonly LinkButton lnkMoreCustomFields = default;
        [Builder.Object] private readonly Label lblCustomFieldsCustom = default;

        /// <summary>
        /// Built in the constructor from raw builder objects rather than through Builder.Object
        /// binding, so these are assigned before any load runs.
        /// </summary>
        private readonly PasswordEntry txtCustomValue1;
        private readonly PasswordEntry txtCustomValue2;
        private readonly PasswordEntry txtCustomValue3;
        private bool canReveal;
        /// <summary>
        /// Starts as an empty array, so the extra-fields window still gets a non-null list if
        /// LoadConnectionInControls returns early.
        /// </summary>
        private CustomFieldEntity[] customFieldEntities = [];

        public ConnectionOverrideCustomFieldsSettingsView(ConnectionEngine engine, Connection connection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode overrideMode)
            : base(engine, connection, connectionOverride, overrideMode)
        {			
	        // Each value entry is paired with its own reveal button. Using nameof keeps the
	        // builder lookup keys equal to the field names.
	        txtCustomValue1 = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtCustomValue1)), new PasswordVisibilityButton(Builder.GetRawOwnedObject(nameof(butRevealPassword1)))){ IsSensitiveOnly = true };
            txtCustomValue2 = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtCustomValue2)), new PasswordVisibilityButton(Builder.GetRawOwnedObject(nameof(butRevealPassword2)))){ IsSensitiveOnly = true };
            txtCustomValue3 = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtCustomValue3)), new PasswordVisibilityButton(Builder.GetRawOwnedObject(nameof(butRevealPassword3)))){ IsSensitiveOnly = true };

            // The switches must be swapped before LoadConnectionInControls sets Active on them.
            // The replacement copies only Visible, Sensitive, Halign and Valign, so swapping after
            // loading would lose the loaded state. Passing by ref makes the field itself point to
            // the new widget.
            ChangeSwitchForSwitchWithEvent(ref swCustomFieldType1);
            ChangeSwitchForSwitchWithEvent(ref swCustomFieldType2);
            ChangeSwitchForSwitchWithEvent(ref swCustomFieldType3);
            
            // Without permission, all reveal buttons are disabled, and a value entry stays
            // editable only when the override exists and that field is not hidden. A null override
            // gives null == false, which is false, so the entry is disabled.
            canReveal = EngineCurrencyManager.CurrentUIEngine.Role.CanViewSensitiveInformation(connection);
            if (!canReveal)
            {
	            butRevealPassword1.Sensitive = butRevealPassword2.Sensitive = butRevealPassword3.Sensitive = false;
	            txtCustomValue1.Sensitive = connectionOverride?.CustomField1Hidden == false;
	            txtCustomValue2.Sensitive = connectionOverride?.CustomField2Hidden == false;
	            txtCustomValue3.Sensitive = connectionOverride?.CustomField3Hidden == false;
            }

            LoadConnectionInControls(connectionOverride);
            SetControlStates();
        }

        /// <summary>
        /// Replaces a builder Switch in place with a SwitchWithEvent at the same slot of its parent
        /// Box. If the parent is not a Box, the original switch stays and has no toggle handler
        /// attached.
        /// </summary>
        private void ChangeSwitchForSwitchWithEvent(ref Switch sw)
        {
	        if (sw.Parent is not Box box)
	        {
		        return;
	        }

	        // The position is read before removal because removing the child shifts the positions
	        // of later siblings.
	        var position = (int)box.ChildGetProperty(sw, "position");

	        var swe = new SwitchWithEvent
	        {
		        Visible = sw.Visible,
		        Sensitive = sw.Sensitive,
		        Halign = sw.Halign,
		        Valign = sw.Valign,
	        };
	        swe.Toggled += OnCustomFieldTypeToggle;
	        
	        box.Remove(sw);
	        sw.Dispose();
	        sw = null;
	        sw = swe;
	        box.Add(sw);
	        
	        // Add appends at the end, so the new switch is moved back. For example, a switch at
	        // position 1 in a box of three children lands at position 2 after remove and add, and
	        // is then reordered back to 1.
	        box.ReorderChild(sw, position);
        }
        
        private void SetControlStates(object sender, EventArgs args)
        {
	        SetControlStates();
        }

        /// <summary>
        /// Returns false at the first property that fails TemplateManager.VerifyMandatoryProperty.
        /// Properties other than the five custom fields are skipped, and an empty array yields
        /// true. Fields 1–3 are read from PasswordEntry.Password and fields 4–5 from the text
        /// buffer.
        /// </summary>
        private bool VerifyMandatoryProperties(MandatoryPropertyEntity[] properties)
        {
	        foreach (var mp in properties)
	        {
		        string value;
		        switch (mp.Property)
		        {
			        case MandatoryProperty.CustomField1:
				        value = txtCustomValue1.Password;
				        break;
			        case MandatoryProperty.CustomField2:
				        value = txtCustomValue2.Password;
				        break;
			        case MandatoryProperty.CustomField3:
				        value = txtCustomValue3.Password;
				        break;
			        case MandatoryProperty.CustomField4:
				        value = txtCustomValue4.Buffer.Text;
				        break;
			        case MandatoryProperty.CustomField5:
				        value = txtCustomValue5.Buffer.Text;
				        break;
			        default:
				        continue;
		        }

		        if (!TemplateManager.VerifyMandatoryProperty(mp, value))
		        {
			        return false;
		        }
	        }
	        
	        return true;
        }

        /// <summary>
        /// The window is modal. Only OK replaces the list, with a fresh array copied from the
        /// window, and Cancel keeps the previous entities.
        /// </summary>
        private void OnMoreCustomFields(object sender, EventArgs args)
        {
	        using var window = new MoreCustomFieldsWindow(customFieldEntities, Connection);

	        if (window.Run() != (int)ResponseType.Ok)
	        {
		        return;
	        }

	        customFieldEntities = window.CustomFieldEntities.ToArray();
	        
	        SetControlStates();
        }

        /// <summary>
        /// Runs on focus-out. A blank or whitespace-only title is replaced by the localized text
        /// looked up with the widget's Name as the key, while any non-blank title is left as typed.
        /// </summary>
        private void OnTitleEditDone(object sender, FocusOutEventArgs args)
        {
	        if (sender is not Entry entry)
	        {
		        return;
	        }
	        
	        if (!string.IsNullOrWhiteSpace(entry.Text))
	        {
		        return;
	        }
	        
	        entry.Text = LocalizationManager.Source.GetTranslationWithNull(entry.Name, LocalizationManager.UICulture);
        }

        /// <summary>
        /// Finds the value entry that belongs to the toggled switch. Turning the switch on calls
        /// ForceReveal(force: false), and in every case the current value is passed again through
        /// ActionManager.ResolveSensitiveOrPassword.
        /// </summary>
        private void OnCustomFieldTypeToggle(object sender, EventArgs args)
        {
	        try
	        {
		        if (sender is not Switch sw) return;
		        
		        PasswordEntry te;
		        if (sw == swCustomFieldType1) te = txtCustomValue1;
		        else if (sw == swCustomFieldType2) te = txtCustomValue2;
		        else if (sw == swCustomFieldType3) te = txtCustomValue3;
		        else return;

		        if (sw.Active) te.ForceReveal(force: false);
		        te.Password = ActionManager.ResolveSensitiveOrPassword(Engine, te.Password, true);
	        }
	        finally
	        {
		        // The finally block refreshes control states even when the sender is not one of
		        // the three switches or resolving throws.
		        SetControlStates();
	        }
        }

        /// <summary>
        /// Every title is first set to its localized default, so the defaults still show when the
        /// method returns early. GetCustomFieldTitle maps an empty stored title, or one equal to
        /// the default, to the default. For example, an empty CustomField2Title shows
        /// lblCustomFieldTitle2, and an index outside 1–5 gives an empty string.
        /// </summary>
        public override bool LoadConnectionInControls(BaseConnectionOverride connectionOverride)
        {
            string GetCustomFieldTitle(int fieldIndex, string title)
            {
                if (string.IsNullOrEmpty(title) || title == GetCustomFieldLabel(fieldIndex))
                {
                    return GetCustomFieldLabel(fieldIndex);
                }
                return title;
            }

            string GetCustomFieldLabel(int fieldIndex) => fieldIndex switch
            {
                1 => UIResources.lblCustomFieldTitle1,
                2 => UIResources.lblCustomFieldTitle2,
                3 => UIResources.lblCustomFieldTitle3,
                4 => UIResources.lblCustomFieldTitle4,
                5 => UIResources.lblCustomFieldTitle5,
                _ => string.Empty
            };

            chkOverrideCustomFields.Active = connectionOverride.OverrideCustomFields;
            txtCustomTitle1.Text = UIResources.lblCustomFieldTitle1;
            txtCustomTitle2.Text = UIResources.lblCustomFieldTitle2;
            txtCustomTitle3.Text = UIResources.lblCustomFieldTitle3;
            txtCustomTitle4.Text = UIResources.lblCustomFieldTitle4;
            txtCustomTitle5.Text = UIResources.lblCustomFieldTitle5;

            // With no connection, or when the context cannot view information, all values are
            // blanked and false is returned. In that case the switches, stored titles and extra
            // entities are not loaded.
            if (Connection is null || !Engine.Context.CanViewInformations)
            {
                txtCustomValue1.Password = string.Empty;
                txtCustomValue2.Password = string.Empty;
                txtCustomValue3.Password = string.Empty;
                txtCustomValue4.Buffer.Text = string.Empty;
                txtCustomValue5.Buffer.Text = string.Empty;
                return false;
            }

            swCustomFieldType1.Active = connectionOverride.CustomField1Hidden;
            swCustomFieldType2.Active = connectionOverride.CustomField2Hidden;
            swCustomFieldType3.Active = connectionOverride.CustomField3Hidden;

            txtCustomTitle1.Text = GetCustomFieldTitle(1, connectionOverride.CustomField1Title);
            txtCustomTitle2.Text = GetCustomFieldTitle(2, connectionOverride.CustomField2Title);
            txtCustomTitle3.Text = GetCustomFieldTitle(3, connectionOverride.CustomField3Title);
            txtCustomTitle4.Text = GetCustomFieldTitle(4, connectionOverride.CustomField4Title);
            txtCustomTitle5.Text = GetCustomFieldTitle(5, connectionOverride.CustomField5Title);
            // The getters may yield null, and coalescing keeps null out of the entries and
            // buffers.
            txtCustomValue1.Password = connectionOverride.GetCustomField1ValueOrSensitive() ?? string.Empty;
            txtCustomValue2.Password = connectionOverride.GetCustomField2ValueOrSensitive() ?? string.Empty;
            txtCustomValue3.Password = connectionOverride.GetCustomField3ValueOrSensitive() ?? string.Empty;
            txtCustomValue4.Buffer.Text = connectionOverride.GetCustomField4ValueOrSensitive() ?? string.Empty;
            txtCustomValue5.Buffer.Text = connectionOverride.GetCustomField5ValueOrSensitive() ?? string.Empty;
            // This stores the same array reference that the override holds. OnMoreCustomFields
            // replaces the field instead of changing the array.
            customFieldEntities = connectionOverride.CustomFieldEntities;
            
            return true;
        }

        /// <summary>
        /// Mirrors the load step: a title still equal to its localized default is saved as empty.
        /// Load then shows whatever the current default is. Values and switches are written
        /// whatever state the override box is in, and OverrideCustomFields is set last.
        /// </summary>
        public override bool SaveConnectionFromControls(BaseConnectionOverride connectionOverride)
        {
            connectionOverride.CustomField1Hidden = swCustomFieldType1.Active;
            connectionOverride.CustomField2Hidden = swCustomFieldType2.Active;
            connectionOverride.CustomField3Hidden = swCustomFieldType3.Active;
            connectionOverride.CustomField1Title = (txtCustomTitle1.Text == UIResources.lblCustomFieldTitle1) ? string.Empty : txtCustomTitle1.Text;
            connectionOverride.CustomField2Title = (txtCustomTitle2.Text == UIResources.lblCustomFieldTitle2) ? string.Empty : txtCustomTitle2.Text;
            connectionOverride.CustomField3Title = (txtCustomTitle3.Text == UIResources.lblCustomFieldTitle3) ? string.Empty : txtCustomTitle3.Text;
            connectionOverride.CustomField4Title = (txtCustomTitle4.Text == UIResources.lblCustomFieldTitle4) ? string.Empty : txtCustomTitle4.Text;
            connectionOverride.CustomField5Title = (txtCustomTitle5.Text == UIResources.lblCustomFieldTitle5) ? string.Empty : txtCustomTitle5.Text;
            connectionOverride.SetCustomField1ValueOrSensitive(txtCustomValue1.Password);
            connectionOverride.SetCustomField2ValueOrSensitive(txtCustomValue2.Password);
            connectionOverride.SetCustomField3ValueOrSensitive(txtCustomValue3.Password);
            connectionOverride.SetCustomField4ValueOrSensitive(txtCustomValue4.Buffer.Text);
            connectionOverride.SetCustomField5ValueOrSensitive(txtCustomValue5.Buffer.Text);
            connectionOverride.CustomFieldEntities = customFieldEntities;
            connectionOverride.OverrideCustomFields = chkOverrideCustomFields.Active;

            return true;
        }
        
        private void UpdateWidgetSensitivity(Widget widget) => widget.Sensitive = chkOverrideCustomFields.Active || widget == chkOverrideCustomFields;
    }
}
