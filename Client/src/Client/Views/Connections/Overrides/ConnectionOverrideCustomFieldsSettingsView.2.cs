/*
 * Edits the custom-field part of a connection override: five titled fields, the first three of
 * which can be marked sensitive and masked, plus a list of extra custom fields edited in a
 * separate window. The constructor wraps the first three value entries in password controls, swaps
 * the three type switches for event-raising ones, applies the viewing-rights restriction, loads
 * the override if one is given and then refreshes control states. LoadConnectionInControls and
 * SaveConnectionFromControls map between the widgets and the override, with default titles stored
 * as empty strings. Handlers end by calling SetControlStates, which ties sensitivity to the
 * override checkbox and refreshes the type labels and the extra-field count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Tools;
using Daldevel.RemoteDesktopManager.Tools.Design;
using Gtk;

namespace Client.Views.Connections.Overrides
{
    #nullable enable

    public sealed partial class ConnectionOverrideCustomFieldsSettingsView : BaseConnectionOverrideView
    {
#pragma warning disable CS0169
#pragma warning disable CS0649

        #region Controls

        /// <summary>
        /// When unchecked, SetControlStates disables the field widgets; its own state is what
        /// SaveConnectionFromControls stores as OverrideCustomFields.
        /// </summary>
        [Builder.Object] private readonly CheckButton chkOverrideCustomFields = null!;

        [Builder.Object] private readonly Entry txtCustomTitle1 = null!;
        [Builder.Object] private readonly Entry txtCustomTitle2 = null!;
        [Builder.Object] private readonly Entry txtCustomTitle3 = null!;
        [Builder.Object] private readonly Entry txtCustomTitle4 = null!;
        /// <summary>
        /// Fields 4 and 5 are multi-line text views with no sensitive switch; their value is read
        /// and written through Buffer.Text.
        /// </summary>
        [Builder.Object] private readonly TextView txtCustomValue4 = null!;
        [Builder.Object] private readonly Entry txtCustomTitle5 = null!;
        [Builder.Object] private readonly TextView txtCustomValue5 = null!;

        [Builder.Object] private readonly Button butRevealPassword1 = null!;
        [Builder.Object] private readonly Button butRevealPassword2 = null!;
        [Builder.Object] private readonly Button butRevealPassword3 = null!;

        [Builder.Object] private readonly Label lblCustomFieldType1 = null!;
        [Builder.Object] private readonly Label lblCustomFieldType2 = null!;
        [Builder.Object] private readonly Label lblCustomFieldType3 = null!;

        /// <summary>
        /// These three are replaced in the constructor by SwitchWithEvent instances, so after
        /// construction the fields refer to the new switches whose Toggled event reaches
        /// OnCustomFieldTypeToggle.
        /// </summary>
        [Builder.Object] private readonly Gtk.Switch swCustomFieldType1 = null!;
        [Builder.Object] private readonly Gtk.Switch swCustomFieldType2 = null!;
        [Builder.Object] private readonly Gtk.Switch swCustomFieldType3 = null!;

        [Builder.Object] private readonly LinkButton lnkMoreCustomFields = null!;
        [Builder.Object] private readonly Label lblCustomFieldsCustom = null!;

        /// <summary>
        /// Built by hand in the constructor rather than bound by the builder attribute, because
        /// each one pairs a raw entry with its reveal button.
        /// </summary>
        private readonly Controls.PasswordEntry txtCustomValue1;
        private readonly Controls.PasswordEntry txtCustomValue2;
        private readonly Controls.PasswordEntry txtCustomValue3;

        #endregion

#pragma warning restore CS0649
#pragma warning restore CS0169

        /// <summary>
        /// Set once from the user's role; when false, SetControlStates leaves the sensitivity of
        /// the first three value entries as the constructor set it.
        /// </summary>
        private bool canReveal;
        /// <summary>
        /// Extra fields beyond the five fixed ones; starts empty so the count label reads zero when
        /// no override is loaded, and is replaced as a whole by loading or by the extra-fields
        /// window.
        /// </summary>
        private CustomFieldEntity[] customFieldEntities = [];

        public ConnectionOverrideCustomFieldsSettingsView(Connection connection, BaseConnectionOverride? connectionOverride, ConnectionOverrideMode overrideMode)
            : base(connection, connectionOverride, overrideMode)
        {
            // The raw object names must match the builder file; the literal "txtCustomValue1" is
            // the same string nameof gives for the other two.
            this.txtCustomValue1 = new PasswordEntry(this.Builder.GetRawOwnedObject("txtCustomValue1"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject(nameof(this.butRevealPassword1)))) { IsSensitiveOnly = true };
            this.txtCustomValue2 = new PasswordEntry(this.Builder.GetRawOwnedObject(nameof(this.txtCustomValue2)), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject(nameof(this.butRevealPassword2)))) { IsSensitiveOnly = true };
            this.txtCustomValue3 = new PasswordEntry(this.Builder.GetRawOwnedObject(nameof(this.txtCustomValue3)), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject(nameof(this.butRevealPassword3)))) { IsSensitiveOnly = true };

            // Must run in the constructor: the switch fields are readonly, so they can only be
            // reassigned through ref here.
            this.ChangeSwitchForSwitchWithEvent(ref this.swCustomFieldType1);
            this.ChangeSwitchForSwitchWithEvent(ref this.swCustomFieldType2);
            this.ChangeSwitchForSwitchWithEvent(ref this.swCustomFieldType3);

            // Computed before loading so that SetControlStates, called at the end, already knows
            // whether to manage the first three value entries.
            this.canReveal = EngineCurrencyManager.CurrentUIEngine.Role.CanViewSensitiveInformation(connection);
            if (!this.canReveal)
            {
                this.butRevealPassword3.Sensitive = this.butRevealPassword2.Sensitive = this.butRevealPassword1.Sensitive = false;

                // Without reveal rights an entry stays editable only for a field the override
                // marks as not hidden; with no override the null-conditional comparison yields
                // false, so all three are disabled.
                this.txtCustomValue1.Sensitive = connectionOverride?.CustomField1Hidden == false;
                this.txtCustomValue2.Sensitive = connectionOverride?.CustomField2Hidden == false;
                this.txtCustomValue3.Sensitive = connectionOverride?.CustomField3Hidden == false;
            }

            // With no override the title and value controls keep what the builder file gives them.
            if (connectionOverride != null)
            {
                this.LoadConnectionInControls(connectionOverride);
            }
            this.SetControlStates();
        }

        /// <summary>
        /// Swaps a builder-made switch for a SwitchWithEvent in the same box slot, copying
        /// visibility, sensitivity and alignment. If the switch's parent is not a Box, the original
        /// switch is kept and no toggle handler is attached to it.
        /// </summary>
        private void ChangeSwitchForSwitchWithEvent(ref Switch sw)
        {
            if (sw.Parent is not Box parentBox)
            {
                return;
            }
            // The child position is read before removal so the new switch can be put back in the
            // same place; Add alone would append it at the end.
            var position = (int)parentBox.ChildGetProperty(sw, "position");

            var newSwitch = new Controls.SwitchWithEvent()
            {
                Visible = sw.Visible,
                Sensitive = sw.Sensitive,
                Halign = sw.Halign,
                Valign = sw.Valign
            };

            newSwitch.Toggled += this.OnCustomFieldTypeToggle;

            // The old switch is removed and disposed before the reference is overwritten with the
            // new one.
            parentBox.Remove(sw);
            sw.Dispose();
            sw = null!;

            sw = newSwitch;
            parentBox.Add(sw);
            parentBox.ReorderChild(sw, position);
        }

        /// <summary>
        /// Event-handler overload so signals wired in the builder file can trigger the
        /// parameterless refresh.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        /// <summary>
        /// Checks the five fixed field values against the given mandatory rules and returns false
        /// at the first rule TemplateManager rejects. Rules for other properties are skipped, so an
        /// empty array, or one with no custom-field rules, returns true. Fields 1 to 3 are read
        /// from the password controls, 4 and 5 from the text buffers.
        /// </summary>
        private bool VerifyMandatoryProperties(MandatoryPropertyEntity[] properties)
        {
            foreach (var property in properties)
            {
                string value;
                switch (property.Property)
                {
                    case Daldevel.RemoteDesktopManager.MandatoryProperty.CustomField1:
                        value = this.txtCustomValue1.Password;
                        break;
                    case Daldevel.RemoteDesktopManager.MandatoryProperty.CustomField2:
                        value = this.txtCustomValue2.Password;
                        break;
                    case Daldevel.RemoteDesktopManager.MandatoryProperty.CustomField3:
                        value = this.txtCustomValue3.Password;
                        break;
                    case Daldevel.RemoteDesktopManager.MandatoryProperty.CustomField4:
                        value = this.txtCustomValue4.Buffer.Text;
                        break;
                    case Daldevel.RemoteDesktopManager.MandatoryProperty.CustomField5:
                        value = this.txtCustomValue5.Buffer.Text;
                        break;
                    default:
                        continue;
                }

                if (!TemplateManager.VerifyMandatoryProperty(property, value))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs when a type switch flips: finds the value entry paired with the switch, masks it
        /// when the field becomes sensitive, and passes the current value through
        /// ActionManager.ResolveSensitiveOrPassword before writing it back.
        /// </summary>
        private void OnCustomFieldTypeToggle(object? sender, EventArgs args)
        {
            try
            {
                // The finally block still refreshes control states when the sender is not one of
                // the three switches.
                if (sender is not Switch sw)
                {
                    return;
                }

                Controls.PasswordEntry entry;
                if (sw == this.swCustomFieldType1)
                {
                    entry = this.txtCustomValue1;
                }
                else if (sw == this.swCustomFieldType2)
                {
                    entry = this.txtCustomValue2;
                }
                else if (sw == this.swCustomFieldType3)
                {
                    entry = this.txtCustomValue3;
                }
                else
                {
                    return;
                }

                // Making a field sensitive masks it again even if the user had revealed it;
                // switching to plain text leaves the reveal state alone.
                if (sw.Active)
                {
                    entry.ForceReveal(false);
                }

                entry.Password = ActionManager.ResolveSensitiveOrPassword(entry.Password, true);
            }
            finally
            {
                // Refreshes the sensitive/plain-text label beside the switch that changed.
                this.SetControlStates();
            }
        }

        /// <summary>
        /// Opens the extra-fields window on the current array; on any response other than OK the
        /// array is left as it was. On OK a new array is taken from the window and the count label
        /// is refreshed.
        /// </summary>
        private void OnMoreCustomFields(object? sender, EventArgs args)
        {
            using var window = new Windows.MoreCustomFieldsWindow(this.customFieldEntities, this.Connection, false, true);
            if ((ResponseType)window.Run() != ResponseType.Ok)
            {
                return;
            }

            this.customFieldEntities = window.CustomFieldEntities.ToArray();

            this.SetControlStates();
        }

        /// <summary>
        /// On focus-out, a title left blank or whitespace is reset to the localized text keyed by
        /// the entry's widget name.
        /// </summary>
        private void OnTitleEditDone(object? sender, FocusOutEventArgs args)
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
        /// Titles are first set to the localized defaults so that an early return still shows them.
        /// When there is no connection or the engine context cannot view information, all five
        /// values are cleared and false is returned; switch states and the extra-field array are
        /// then left as they were.
        /// </summary>
        public override bool LoadConnectionInControls(BaseConnectionOverride connectionOverride)
        {
            // Returns the stored title, or the default label when the stored title is empty, null
            // or equal to the default. Example: for field 2 with an empty stored title the entry
            // shows UIResources.lblCustomFieldTitle2.
            string GetCustomFieldTitle(int fieldIndex, string title)
            {
                if (!string.IsNullOrEmpty(title) && title != GetCustomFieldLabel(fieldIndex))
                {
                    return title;
                }

                return GetCustomFieldLabel(fieldIndex);
            }

            // Indexes outside 1 to 5 give an empty string.
            string GetCustomFieldLabel(int fieldIndex) => fieldIndex switch
            {
                1 => UIResources.lblCustomFieldTitle1,
                2 => UIResources.lblCustomFieldTitle2,
                3 => UIResources.lblCustomFieldTitle3,
                4 => UIResources.lblCustomFieldTitle4,
                5 => UIResources.lblCustomFieldTitle5,
                _ => string.Empty
            };

            this.chkOverrideCustomFields.Active = connectionOverride.OverrideCustomFields;

            this.txtCustomTitle1.Text = UIResources.lblCustomFieldTitle1;
            this.txtCustomTitle2.Text = UIResources.lblCustomFieldTitle2;
            this.txtCustomTitle3.Text = UIResources.lblCustomFieldTitle3;
            this.txtCustomTitle4.Text = UIResources.lblCustomFieldTitle4;
            this.txtCustomTitle5.Text = UIResources.lblCustomFieldTitle5;

            if (this.Connection == null || !this.Engine.Context.CanViewInformations)
            {
                this.txtCustomValue1.Password = string.Empty;
                this.txtCustomValue2.Password = string.Empty;
                this.txtCustomValue3.Password = string.Empty;
                this.txtCustomValue4.Buffer.Text = string.Empty;
                this.txtCustomValue5.Buffer.Text = string.Empty;
                return false;
            }

            // Active means the override stores the field as hidden, that is sensitive.
            this.swCustomFieldType1.Active = connectionOverride.CustomField1Hidden;
            this.swCustomFieldType2.Active = connectionOverride.CustomField2Hidden;
            this.swCustomFieldType3.Active = connectionOverride.CustomField3Hidden;

            this.txtCustomTitle1.Text = GetCustomFieldTitle(1, connectionOverride.CustomField1Title!);
            this.txtCustomTitle2.Text = GetCustomFieldTitle(2, connectionOverride.CustomField2Title!);
            this.txtCustomTitle3.Text = GetCustomFieldTitle(3, connectionOverride.CustomField3Title!);
            this.txtCustomTitle4.Text = GetCustomFieldTitle(4, connectionOverride.CustomField4Title!);
            this.txtCustomTitle5.Text = GetCustomFieldTitle(5, connectionOverride.CustomField5Title!);

            // Null values become empty strings so the controls never receive null.
            this.txtCustomValue1.Password = connectionOverride.CustomField1Value ?? string.Empty;
            this.txtCustomValue2.Password = connectionOverride.CustomField2Value ?? string.Empty;
            this.txtCustomValue3.Password = connectionOverride.CustomField3Value ?? string.Empty;
            this.txtCustomValue4.Buffer.Text = connectionOverride.CustomField4Value ?? string.Empty;
            this.txtCustomValue5.Buffer.Text = connectionOverride.CustomField5Value ?? string.Empty;

            // Keeps the override's array itself, not a copy.
            this.customFieldEntities = connectionOverride.CustomFieldEntities;
            return true;
        }

        /// <summary>
        /// Writes every control back regardless of the override checkbox and always returns true.
        /// </summary>
        public override bool SaveConnectionFromControls(BaseConnectionOverride connectionOverride)
        {
            connectionOverride.CustomField1Hidden = this.swCustomFieldType1.Active;
            connectionOverride.CustomField2Hidden = this.swCustomFieldType2.Active;
            connectionOverride.CustomField3Hidden = this.swCustomFieldType3.Active;

            // A title equal to the localized default is stored as empty, the reverse of
            // GetCustomFieldTitle, so an untouched title is shown again as the default label in
            // the current UI language after reload.
            connectionOverride.CustomField1Title = this.txtCustomTitle1.Text == UIResources.lblCustomFieldTitle1 ? string.Empty : this.txtCustomTitle1.Text;
            connectionOverride.CustomField2Title = this.txtCustomTitle2.Text == UIResources.lblCustomFieldTitle2 ? string.Empty : this.txtCustomTitle2.Text;
            connectionOverride.CustomField3Title = this.txtCustomTitle3.Text == UIResources.lblCustomFieldTitle3 ? string.Empty : this.txtCustomTitle3.Text;
            connectionOverride.CustomField4Title = this.txtCustomTitle4.Text == UIResources.lblCustomFieldTitle4 ? string.Empty : this.txtCustomTitle4.Text;
            connectionOverride.CustomField5Title = this.txtCustomTitle5.Text == UIResources.lblCustomFieldTitle5 ? string.Empty : this.txtCustomTitle5.Text;

            connectionOverride.CustomField1Value = this.txtCustomValue1.Password;
            connectionOverride.CustomField2Value = this.txtCustomValue2.Password;
            connectionOverride.CustomField3Value = this.txtCustomValue3.Password;
            connectionOverride.CustomField4Value = this.txtCustomValue4.Buffer.Text;
            connectionOverride.CustomField5Value = this.txtCustomValue5.Buffer.Text;

            connectionOverride.CustomFieldEntities = this.customFieldEntities;
            connectionOverride.OverrideCustomFields = this.chkOverrideCustomFields.Active;
            return true;
        }

        /// <summary>
        /// Enables the field widgets only while the override checkbox is checked, then refreshes
        /// the type labels and the extra-field count. The first three value entries are managed
        /// here only when the user may reveal sensitive data; otherwise their constructor-set
        /// sensitivity stands.
        /// </summary>
        private void SetControlStates()
        {
            foreach (var widget in new Widget[] { this.txtCustomTitle1, this.txtCustomTitle2, this.txtCustomTitle3, this.txtCustomTitle4, this.txtCustomTitle5,
                this.txtCustomValue4, this.txtCustomValue5, this.swCustomFieldType1, this.swCustomFieldType2, this.swCustomFieldType3, this.lnkMoreCustomFields })
            {
                this.EnableWidgetIfOverride(widget);
            }
            if (this.canReveal)
            {
                this.EnableWidgetIfOverride(this.txtCustomValue1);
                this.EnableWidgetIfOverride(this.txtCustomValue2);
                this.EnableWidgetIfOverride(this.txtCustomValue3);
            }

            this.lblCustomFieldType1.Text = this.swCustomFieldType1.Active ? UIResources.lblSensitive : UIResources.lblPlainText;
            this.lblCustomFieldType2.Text = this.swCustomFieldType2.Active ? UIResources.lblSensitive : UIResources.lblPlainText;
            this.lblCustomFieldType3.Text = this.swCustomFieldType3.Active ? UIResources.lblSensitive : UIResources.lblPlainText;
            // The count is formatted into the localized extra-fields text; three extra fields give
            // that text with 3.
            this.lblCustomFieldsCustom.Text = string.Format(UIResources.lblXMoreCustomFields, this.customFieldEntities.Length);
        }

        /// <summary>
        /// Sensitivity follows the override checkbox, except that the checkbox itself would stay
        /// enabled if passed here.
        /// </summary>
        private void EnableWidgetIfOverride(Widget widget)
        {
            widget.Sensitive = this.chkOverrideCustomFields.Active || widget == this.chkOverrideCustomFields;
        }
    }
}
