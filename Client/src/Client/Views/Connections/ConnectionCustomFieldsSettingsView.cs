/*
 * Edits five fixed custom fields of a connection, plus a count of extra custom fields that are
 * edited in a separate dialog. Each fixed field has a title, a value and a switch that marks the
 * value sensitive. The constructor wraps the value widgets and swaps each switch for one that
 * raises Toggled. It then reads whether the current role may view sensitive data, loads the
 * connection's values and sets control states. Toggling a switch re-resolves that field's value
 * and calls SetControlStates, which keeps reveal buttons, switch sensitivity and type labels in
 * step with the switches. SaveInConnection writes titles, flags, values and the extra-field array
 * back to a connection.
 */
using System;
using System.Linq;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;

namespace Client.Views.Connections
{
    public class ConnectionCustomFieldsSettingsView : BaseConnectionSettingsView
    {
        #region Builder Widgets

        /// <summary>
        /// Filled by the Gtk builder from widgets of the same name. The value widgets are not here
        /// because the constructor wraps their raw builder objects instead.
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.Entry txtCustomTitle1;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtCustomTitle2;

        [Gtk.Builder.Object] private readonly Gtk.Entry txtCustomTitle3;

        [Gtk.Builder.Object] private readonly Gtk.Entry txtCustomTitle4;

        [Gtk.Builder.Object] private readonly Gtk.Entry txtCustomTitle5;

        [Gtk.Builder.Object] private readonly Gtk.Button butRevealPassword1;
        [Gtk.Builder.Object] private readonly Gtk.Button butRevealPassword2;
        [Gtk.Builder.Object] private readonly Gtk.Button butRevealPassword3;

        [Gtk.Builder.Object] private readonly Gtk.Button butRevealPassword4;

        [Gtk.Builder.Object] private readonly Gtk.Button butRevealPassword5;

        [Gtk.Builder.Object] private readonly Gtk.Label lblCustomFieldType1;

        [Gtk.Builder.Object] private readonly Gtk.Label lblCustomFieldType2;

        [Gtk.Builder.Object] private readonly Gtk.Label lblCustomFieldType3;

        [Gtk.Builder.Object] private readonly Gtk.Label lblCustomFieldType4;

        [Gtk.Builder.Object] private readonly Gtk.Label lblCustomFieldType5;

        [Gtk.Builder.Object] private readonly Gtk.Switch swCustomFieldType1;

        [Gtk.Builder.Object] private readonly Gtk.Switch swCustomFieldType2;

        [Gtk.Builder.Object] private readonly Gtk.Switch swCustomFieldType3;

        [Gtk.Builder.Object] private readonly Gtk.Switch swCustomFieldType4;

        [Gtk.Builder.Object] private readonly Gtk.Switch swCustomFieldType5;
        [Gtk.Builder.Object] private readonly Gtk.LinkButton lnkMoreCustomFields;
        [Gtk.Builder.Object] private readonly Gtk.Label lblCustomFieldsCustom;

        #endregion

        /// <summary>
        /// Value widgets built in the constructor, each paired with its reveal button. Fields 4 and
        /// 5 are text views, so code touching them uses Editable and Buffer where the entries use
        /// IsEditable and Password.
        /// </summary>
        private readonly PasswordEntry txtCustomValue1;

        private readonly PasswordEntry txtCustomValue2;

        private readonly PasswordEntry txtCustomValue3;

        private readonly PasswordTextView txtCustomValue4;
        private readonly PasswordTextView txtCustomValue5;
        /// <summary>
        /// Set once in the constructor from the current UI engine's role. SetControlStates copies
        /// it into every switch's Sensitive, so without the right the sensitive/plain-text choice
        /// cannot be changed.
        /// </summary>
        private bool canReveal;

        /// <summary>
        /// Starts as an empty array so SetControlStates can read Length when LoadSettings returns
        /// before loading. It is replaced by the stored array on load and by the dialog's result in
        /// OnMoreCustomFields.
        /// </summary>
        private CustomFieldEntity[] customFieldEntities = Array.Empty<CustomFieldEntity>();

        public ConnectionCustomFieldsSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode editMode = ConnectionEditMode.ConnectionWindow)
            : base(engine, connection, editMode)
        {
            txtCustomValue1 = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtCustomValue1)), new PasswordVisibilityButton(Builder.GetRawOwnedObject(nameof(butRevealPassword1)))) { IsSensitiveOnly = true };
            txtCustomValue2 = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtCustomValue2)), new PasswordVisibilityButton(Builder.GetRawOwnedObject(nameof(butRevealPassword2)))) { IsSensitiveOnly = true };
            txtCustomValue3 = new PasswordEntry(Builder.GetRawOwnedObject(nameof(txtCustomValue3)), new PasswordVisibilityButton(Builder.GetRawOwnedObject(nameof(butRevealPassword3)))) { IsSensitiveOnly = true };
            txtCustomValue4 = new PasswordTextView(Builder.GetRawOwnedObject(nameof(txtCustomValue4)), new PasswordVisibilityButton(Builder.GetRawOwnedObject(nameof(butRevealPassword4)))) { IsSensitiveOnly = true };
            txtCustomValue5 = new PasswordTextView(Builder.GetRawOwnedObject(nameof(txtCustomValue5)), new PasswordVisibilityButton(Builder.GetRawOwnedObject(nameof(butRevealPassword5)))) { IsSensitiveOnly = true };

            // The swaps must happen before LoadSettings and SetControlStates, which set and read
            // these fields. Readonly fields can be passed by ref only inside a constructor, so
            // these calls must stay here.
            ChangeSwitchForSwitchWithEvent(ref swCustomFieldType1);
            ChangeSwitchForSwitchWithEvent(ref swCustomFieldType2);
            ChangeSwitchForSwitchWithEvent(ref swCustomFieldType3);
            ChangeSwitchForSwitchWithEvent(ref swCustomFieldType4);
            ChangeSwitchForSwitchWithEvent(ref swCustomFieldType5);

            canReveal = EngineCurrencyManager.CurrentUIEngine.Role.CanViewSensitiveInformation(connection);
            // Without the right to view, reveal buttons are disabled. A value widget stays usable
            // only when its field is stored as not sensitive. A null MetaInformation makes each
            // comparison false, so all five are disabled.
            if (!canReveal)
            {
                butRevealPassword1.Sensitive = butRevealPassword2.Sensitive = butRevealPassword3.Sensitive = butRevealPassword4.Sensitive = butRevealPassword5.Sensitive = false;
                txtCustomValue1.Sensitive = connection.MetaInformation?.CustomField1Hidden == false;
                txtCustomValue2.Sensitive = connection.MetaInformation?.CustomField2Hidden == false;
                txtCustomValue3.Sensitive = connection.MetaInformation?.CustomField3Hidden == false;
                txtCustomValue4.Sensitive = connection.MetaInformation?.CustomField4Hidden == false;
                txtCustomValue5.Sensitive = connection.MetaInformation?.CustomField5Hidden == false;
            }

            // LoadSettings runs first because SetControlStates reads the switch states and the
            // extra-field array that it sets.
            LoadSettings();
            SetControlStates();
        }

        /// <summary>
        /// Changes a switch for a SwitchWithEvent since Gtk.Switch does not have a Toggled event
        /// </summary>
        private void ChangeSwitchForSwitchWithEvent(ref Gtk.Switch sw)
        {
            // A switch whose parent is not a Gtk.Box is left in place, with no Toggled handler
            // attached.
            if (!(sw.Parent is Gtk.Box grid))
                return;

            // The position is read before removal so the new switch can return to the same slot.
            // Add appends at the end, so for a switch at position 1 of three children,
            // ReorderChild moves the replacement from 2 back to 1.
            int position = (int)grid.ChildGetProperty(sw, "position");

            // Only visibility, sensitivity and alignment are copied, not Active; LoadSettings sets
            // Active afterwards.
            var swNew = new SwitchWithEvent
            {
                Visible = sw.Visible,
                Sensitive = sw.Sensitive,
                Halign = sw.Halign,
                Valign = sw.Valign
            };
            swNew.Toggled += OnCustomFieldTypeToggle;

            // The old switch is removed and disposed. The ref parameter then updates the caller's
            // field, so later code addresses the new widget.
            grid.Remove(sw);
            sw.Dispose();
            sw = null;
            sw = swNew;
            grid.Add(sw);

            grid.ReorderChild(sw, position);
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Without the right to view information nothing was loaded, so the stored values are
            // kept as they are.
            if (Connection != null && !Engine.Context.CanViewInformations)
                return true;
            // Required-field checks are skipped in the port tester, SELROVIA and favorite modes. On
            // failure nothing has been written to the connection yet.
            if (
                ConnectionEditMode != ConnectionEditMode.PortTester
                && ConnectionEditMode != ConnectionEditMode.SELROVIA
                && ConnectionEditMode != ConnectionEditMode.Favorite
                && !VerifyMandatoryProperties(connectionToSave.Template.MandatoryProperties)
            )
                return false;

            // A title still equal to its default label is stored as empty. LoadSettings shows the
            // default again for an empty stored title, so the default text never gets saved as a
            // real title.
            connectionToSave.MetaInformation.CustomField1Title = txtCustomTitle1.Text != UIResources.lblCustomFieldTitle1 ? txtCustomTitle1.Text : string.Empty;
            connectionToSave.MetaInformation.CustomField2Title = txtCustomTitle2.Text != UIResources.lblCustomFieldTitle2 ? txtCustomTitle2.Text : string.Empty;
            connectionToSave.MetaInformation.CustomField3Title = txtCustomTitle3.Text != UIResources.lblCustomFieldTitle3 ? txtCustomTitle3.Text : string.Empty;
            connectionToSave.MetaInformation.CustomField4Title = txtCustomTitle4.Text != UIResources.lblCustomFieldTitle4 ? txtCustomTitle4.Text : string.Empty;
            connectionToSave.MetaInformation.CustomField5Title = txtCustomTitle5.Text != UIResources.lblCustomFieldTitle5 ? txtCustomTitle5.Text : string.Empty;

            // Hidden flags follow the switches: an active switch marks the field sensitive.
            connectionToSave.MetaInformation.CustomField1Hidden = swCustomFieldType1.Active;
            connectionToSave.MetaInformation.CustomField2Hidden = swCustomFieldType2.Active;
            connectionToSave.MetaInformation.CustomField3Hidden = swCustomFieldType3.Active;
            connectionToSave.MetaInformation.CustomField4Hidden = swCustomFieldType4.Active;
            connectionToSave.MetaInformation.CustomField5Hidden = swCustomFieldType5.Active;

            
            // Each value is read from the widget's Password property whether or not the field is
            // marked sensitive.
            connectionToSave.MetaInformation.SetCustomField1ValueOrSensitive(txtCustomValue1.Password);
            connectionToSave.MetaInformation.SetCustomField2ValueOrSensitive(txtCustomValue2.Password);
            connectionToSave.MetaInformation.SetCustomField3ValueOrSensitive(txtCustomValue3.Password);
            connectionToSave.MetaInformation.SetCustomField4ValueOrSensitive(txtCustomValue4.Password);
            connectionToSave.MetaInformation.SetCustomField5ValueOrSensitive(txtCustomValue5.Password);

            // The view's array is assigned as is. It is the array loaded by LoadSettings unless
            // the extra-fields dialog has since returned Ok.
            connectionToSave.MetaInformation.CustomFieldEntities = customFieldEntities;

            return true;
        }

        public override void SetViewOnly()
        {
            base.SetViewOnly();

            // SetControlStates runs before the switches are disabled below, because it sets their
            // Sensitive from canReveal and would otherwise re-enable them.
            SetControlStates();

            txtCustomValue1.Sensitive = txtCustomValue1.IsEditable = false;
            txtCustomValue2.Sensitive = txtCustomValue2.IsEditable = false;
            txtCustomValue3.Sensitive = txtCustomValue3.IsEditable = false;
            txtCustomValue4.Sensitive = txtCustomValue4.Editable = false;
            txtCustomValue5.Sensitive = txtCustomValue5.Editable = false;

            swCustomFieldType1.Sensitive = false;
            swCustomFieldType2.Sensitive = false;
            swCustomFieldType3.Sensitive = false;
            swCustomFieldType4.Sensitive = false;
            swCustomFieldType5.Sensitive = false;

            // The extra-fields link stays enabled so the dialog can still be opened here;
            // OnMoreCustomFields passes IsViewMode to it.
            lnkMoreCustomFields.Sensitive = true;
        }

        private void LoadSettings()
        {
            // Defaults are set first so titles show them when there is no connection, no right to
            // view, or an empty stored title.
            txtCustomTitle1.Text = UIResources.lblCustomFieldTitle1;
            txtCustomTitle2.Text = UIResources.lblCustomFieldTitle2;
            txtCustomTitle3.Text = UIResources.lblCustomFieldTitle3;
            txtCustomTitle4.Text = UIResources.lblCustomFieldTitle4;
            txtCustomTitle5.Text = UIResources.lblCustomFieldTitle5;

            // On this early return the switches keep their builder state and customFieldEntities
            // keeps its current value, an empty array on first load.
            if (Connection == null || !Engine.Context.CanViewInformations)
            {
                txtCustomValue1.Password = string.Empty;
                txtCustomValue2.Password = string.Empty;
                txtCustomValue3.Password = string.Empty;
                txtCustomValue4.Buffer.Text = string.Empty;
                txtCustomValue5.Buffer.Text = string.Empty;
                return;
            }

            swCustomFieldType1.Active = Connection.MetaInformation.CustomField1Hidden;
            swCustomFieldType2.Active = Connection.MetaInformation.CustomField2Hidden;
            swCustomFieldType3.Active = Connection.MetaInformation.CustomField3Hidden;
            swCustomFieldType4.Active = Connection.MetaInformation.CustomField4Hidden;
            swCustomFieldType5.Active = Connection.MetaInformation.CustomField5Hidden;

            if (!string.IsNullOrEmpty(Connection.MetaInformation.CustomField1Title))
                txtCustomTitle1.Text = Connection.MetaInformation.CustomField1Title;
            if (!string.IsNullOrEmpty(Connection.MetaInformation.CustomField2Title))
                txtCustomTitle2.Text = Connection.MetaInformation.CustomField2Title;
            if (!string.IsNullOrEmpty(Connection.MetaInformation.CustomField3Title))
                txtCustomTitle3.Text = Connection.MetaInformation.CustomField3Title;
            if (!string.IsNullOrEmpty(Connection.MetaInformation.CustomField4Title))
                txtCustomTitle4.Text = Connection.MetaInformation.CustomField4Title;
            if (!string.IsNullOrEmpty(Connection.MetaInformation.CustomField5Title))
                txtCustomTitle5.Text = Connection.MetaInformation.CustomField5Title;
            
            // A null stored value becomes an empty string.
            txtCustomValue1.Password = Connection.MetaInformation.GetCustomField1ValueOrSensitive() ?? string.Empty;
            txtCustomValue2.Password = Connection.MetaInformation.GetCustomField2ValueOrSensitive() ?? string.Empty;
            txtCustomValue3.Password = Connection.MetaInformation.GetCustomField3ValueOrSensitive() ?? string.Empty;
            txtCustomValue4.Password = Connection.MetaInformation.GetCustomField4ValueOrSensitive() ?? string.Empty;
            txtCustomValue5.Password = Connection.MetaInformation.GetCustomField5ValueOrSensitive() ?? string.Empty;

            customFieldEntities = Connection.MetaInformation.CustomFieldEntities;
        }

        private void SetControlStates()
        {
            // Reveal buttons show only for sensitive fields and only outside view mode.
            butRevealPassword1.Visible = swCustomFieldType1.Active && !IsViewMode;
            butRevealPassword2.Visible = swCustomFieldType2.Active && !IsViewMode;
            butRevealPassword3.Visible = swCustomFieldType3.Active && !IsViewMode;
            butRevealPassword4.Visible = swCustomFieldType4.Active && !IsViewMode;
            butRevealPassword5.Visible = swCustomFieldType5.Active && !IsViewMode;

            swCustomFieldType1.Sensitive = canReveal;
            swCustomFieldType2.Sensitive = canReveal;
            swCustomFieldType3.Sensitive = canReveal;
            swCustomFieldType4.Sensitive = canReveal;
            swCustomFieldType5.Sensitive = canReveal;

            // Plain-text fields are forced visible. Leaving the forced reveal when a field becomes
            // sensitive is done by the toggle handler, not here.
            if (!swCustomFieldType1.Active)
                txtCustomValue1.ForceReveal(true);
            if (!swCustomFieldType2.Active)
                txtCustomValue2.ForceReveal(true);
            if (!swCustomFieldType3.Active)
                txtCustomValue3.ForceReveal(true);
            if (!swCustomFieldType4.Active)
                txtCustomValue4.ForceReveal(true);
            if (!swCustomFieldType5.Active)
                txtCustomValue5.ForceReveal(true);

            lblCustomFieldType1.Text = swCustomFieldType1.Active ? UIResources.lblSensitive : UIResources.lblPlainText;
            lblCustomFieldType2.Text = swCustomFieldType2.Active ? UIResources.lblSensitive : UIResources.lblPlainText;
            lblCustomFieldType3.Text = swCustomFieldType3.Active ? UIResources.lblSensitive : UIResources.lblPlainText;
            lblCustomFieldType4.Text = swCustomFieldType4.Active ? UIResources.lblSensitive : UIResources.lblPlainText;
            lblCustomFieldType5.Text = swCustomFieldType5.Active ? UIResources.lblSensitive : UIResources.lblPlainText;

            // The count comes from the view's current array, so it is refreshed whenever the
            // dialog returns Ok.
            lblCustomFieldsCustom.Text = string.Format(UIResources.lblXMoreCustomFields, customFieldEntities.Length);
        }

        /// <summary>
        /// Only properties for the five fixed fields are checked against the current widget values;
        /// any other property is skipped. Checking stops at the first failure, and an empty array
        /// passes.
        /// </summary>
        private bool VerifyMandatoryProperties(MandatoryPropertyEntity[] properties)
        {
            foreach (var property in properties)
            {
                string value;
                switch (property.Property)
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
                        value = txtCustomValue4.Password;
                        break;
                    case MandatoryProperty.CustomField5:
                        value = txtCustomValue5.Password;
                        break;
                    default:
                        continue;
                }
                
                if (!TemplateManager.VerifyMandatoryProperty(property, value))
                    return false;
            }
            
            return true;
        }

        #region Events

        private void OnMoreCustomFields(object sender, EventArgs args)
        {
            // The dialog gets the view's current array rather than the connection's, so edits from
            // an earlier Ok carry over before saving.
            var moreCustomFieldsWindow = new MoreCustomFieldsWindow(customFieldEntities, Connection, IsViewMode, false);
            try
            {
                // Only an Ok response replaces the array, with a copy made by ToArray; any other
                // response leaves it unchanged. The dialog is disposed in every case.
                if (moreCustomFieldsWindow.Run() == (int)Gtk.ResponseType.Ok)
                {
                    customFieldEntities = moreCustomFieldsWindow.CustomFieldEntities.ToArray();
                    SetControlStates();
                }
            }
            finally
            {
                moreCustomFieldsWindow.Dispose();
            }
        }

        private void OnTitleEditDone(object sender, Gtk.FocusOutEventArgs args)
        {
            // Runs when a title entry loses focus. A blank or whitespace title is replaced by the
            // translation looked up under the entry's widget name; non-blank titles are left
            // alone.
            if (!(sender is Gtk.Entry entry))
                return;

            if (!string.IsNullOrWhiteSpace(entry.Text))
                return;

            entry.Text = LocalizationManager.Source.GetTranslationWithNull(entry.Name, LocalizationManager.UICulture);
        }

        private void OnCustomFieldTypeToggle(object sender, EventArgs args)
        {
            try
            {
                if (!(sender is Gtk.Switch switchWidget))
                    return;

                PasswordEntry customValueEntry;
                // Fields 1 to 3 are entries and fields 4 and 5 are text views, so the matching
                // widget is found in two branches with their own types.
                if (switchWidget == swCustomFieldType1)
                    customValueEntry = txtCustomValue1;
                else if (switchWidget == swCustomFieldType2)
                    customValueEntry = txtCustomValue2;
                else if (switchWidget == swCustomFieldType3)
                    customValueEntry = txtCustomValue3;
                else
                {
                    PasswordTextView customValueTextView;
                    if (switchWidget == swCustomFieldType4)
                        customValueTextView = txtCustomValue4;
                    else if (switchWidget == swCustomFieldType5)
                        customValueTextView = txtCustomValue5;
                    else
                        return;
                    
                    // Marking a field sensitive drops its forced reveal. In both directions the
                    // current value is passed through ResolveSensitiveOrPassword with the engine
                    // and written back.
                    if (switchWidget.Active)
                        customValueTextView.ForceReveal(false);
                    customValueTextView.Password = ActionManager.ResolveSensitiveOrPassword(Engine, customValueTextView.Password, true);
                    return;
                }

                if (switchWidget.Active)
                    customValueEntry.ForceReveal(false);
                customValueEntry.Password = ActionManager.ResolveSensitiveOrPassword(Engine, customValueEntry.Password, true);
            }
            finally
            {
                // SetControlStates runs in finally so labels, reveal buttons and forced reveals
                // are updated even on an early return or an exception.
                SetControlStates();
            }
        }

        #endregion
    }
}
