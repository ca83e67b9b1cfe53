/*
 * Edits a PasswordListItem in a modal GTK dialog. The public constructor copies the item's fields,
 * OTP settings, custom values and roles into widgets and private fields. The handlers change that
 * copy, and OnOk writes it back to the same item before responding Ok. Custom values are kept as
 * rows of name, displayed text and the PasswordListCustomValue object itself. One popover serves
 * add, edit and view, and editingCustomValue tells OnAddCustomValueToList whether to replace the
 * selected row or append a new one. TouchConnection feeds the permission checks that decide what
 * may be revealed or copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using GUI = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Notebook = Gtk.Notebook;
using Button = Gtk.Button;

namespace Client.Windows
{
    public class PasswordListItemWindow : BaseModalDialog
    {
        /// <summary>
        /// Read once when the window is created and used by OnCustomFieldChange and
        /// OnButRolesOrUsers; other handlers read EngineCurrencyManager.CurrentUIEngine again at
        /// call time.
        /// </summary>
        private readonly ConnectionEngine engine = EngineCurrencyManager.CurrentUIEngine;

        /// <summary>
        /// Column indexes of storeRoles: column 0 holds the name shown to the user, column 1 the
        /// role string that the Roles getter returns.
        /// </summary>
        private const int MODEL_ROLES_NAME = 0;
        private const int MODEL_ROLES_ROLE = 1;
        /// <summary>
        /// Column indexes of storeCustomValues: columns 0 and 1 are the text shown in
        /// tvCustomValue, and column 2 holds the PasswordListCustomValue object that CustomValues
        /// and the handlers read.
        /// </summary>
        private const int MODEL_CUSTOM_VALUE_NAME_COLUMN_ID = 0;
        private const int MODEL_CUSTOM_VALUE_VALUE_COLUMN_ID = 1;
        private const int MODEL_CUSTOM_VALUE_PASSWORDLISTITEM_COLUMN_ID = 2; 
        /// <summary>
        /// Page index of the roles tab in nbEditMenu, which the private constructor hides when the
        /// data source lacks role support.
        /// </summary>
        private const int NOTEBOOK_PAGE_ROLES = 3;
        
        /// <summary>
        /// Fields marked [UI] are filled by builder.Autoconnect in the private constructor; the
        /// null initializer only holds until then.
        /// </summary>
        [UI] private readonly Button butOk = null;
        [UI] private readonly Notebook nbEditMenu = null;
        
        [UI] private readonly Entry txtCustomValueName = null;

        [UI] private readonly CheckButton chkMaskInformation = null;

        [UI] private readonly Entry txtPopName = null;
        [UI] private readonly Entry txtPopHost = null;
        [UI] private readonly Entry txtPopUsername = null;
        [UI] private readonly Entry txtPopDomain = null;
        
        [UI] private readonly CheckButton chkPopExpire = null;
        [UI] private readonly Button butOkCustomValue = null;

        [UI] private readonly SpinButton sbPopSortPriority = null;

        [UI] private readonly TreeView tvCustomValue = null;
        [UI] private readonly Calendar calPopExpireDate = null;
        [UI] private readonly TextView txtPopDescription = null;
        
        [UI] private readonly Button butAdd = null;
        [UI] private readonly Button butEdit = null;
        [UI] private readonly Button butDelete = null;
        [UI] private readonly Button butView = null;
        [UI] private readonly Button butCopyToClipboard = null;
        
        [UI] private readonly TreeView tvRoles = null;
        [UI] private readonly ListStore storeRoles = null;
        [UI] private readonly ListStore storeCustomValues = null;
        
        [UI] private readonly Popover popCustomValue = null;

        /// <summary>
        /// These PasswordEntry wrappers are not autoconnected; the private constructor builds them
        /// from builder objects paired with reveal buttons. butCustomValueSensitivity is also kept
        /// on its own so SetPopOverCustomValueControls can show or hide it.
        /// </summary>
        private readonly PasswordEntry txtCustomValueValue;
        private readonly PasswordVisibilityButton butCustomValueSensitivity;
        
        private readonly PasswordEntry txtPopPassword = null;
       
        private readonly PasswordEntry txtKey;
        [UI] private readonly Entry txtQRCodeAccount = null;
        [UI] private readonly Entry txtQRCodeApplication = null;

        /// <summary>
        /// OTP settings changed by the advanced and recovery-code dialogs are held here and reach
        /// the item only in OnOk, so closing without OK leaves the item's OTP settings as they
        /// were.
        /// </summary>
        private int otpTimeStep;
        private OTPCodeSize otpCodeSize;
        private OTPHashAlgorithm otpHashAlgorithm;

        private RecoveryCodeItem[] otpRecoveryCodes;

        /// <summary>
        /// Set to false by OnAddCustomValue and to true by OnEditCustomValue, read by
        /// OnAddCustomValueToList, and reset in its finally block.
        /// </summary>
        private bool editingCustomValue;
        private bool readOnly;

        /// <summary>
        /// Chains to the private constructor, which loads and wires the widgets, then fills them. A
        /// null item becomes a new PasswordListItem so OnOk always has a target, and null string
        /// properties are shown as empty text.
        /// </summary>
        public PasswordListItemWindow(Connection connection, PasswordListItem item = null): this(connection, BuilderHelper.CreateBuilder())
        {
            PasswordListItem = item ?? new PasswordListItem();
            txtPopName.Text = PasswordListItem.Name ?? string.Empty;
            txtPopHost.Text = PasswordListItem.Host ?? string.Empty;
            txtPopUsername.Text = PasswordListItem.User ?? string.Empty; 
            txtPopDomain.Text = PasswordListItem.Domain ?? string.Empty;
            txtPopPassword.Password = PasswordListItem.Password ?? string.Empty;
            
            txtPopDescription.Buffer.Text = PasswordListItem.Description ?? string.Empty;
            chkPopExpire.Active = PasswordListItem.Expire;
            // With no stored expiration the calendar shows today; OnOk stores DateTime.MinValue
            // whenever expiry is unchecked.
            calPopExpireDate.Date = PasswordListItem.ExpirationDateTime ?? DateTime.Today;
            sbPopSortPriority.Value = PasswordListItem.SortPriority;
            // OK starts enabled only when a username is present; OnToggleOkButton keeps applying
            // the same rule while the user types.
            butOk.Sensitive = !string.IsNullOrEmpty(txtPopUsername?.Text);

            txtKey.Password = PasswordListItem.OTPKey ?? string.Empty;
            txtQRCodeAccount.Text = PasswordListItem.OTPQRCodeAccountName ?? string.Empty;
            txtQRCodeApplication.Text = PasswordListItem.OTPQRCodeApplicationName ?? string.Empty;
            otpTimeStep = PasswordListItem.OTPTimeStep;
            otpCodeSize = PasswordListItem.OTPCodeSize;
            otpHashAlgorithm = PasswordListItem.OTPHashAlgorithm;
            otpRecoveryCodes = PasswordListItem.OTPRecoveryCodes;

            // Each custom property becomes one row; a protected value shows eight asterisks in the
            // visible column while the real object stays in column 2.
            if (PasswordListItem.CustomProperties != null)
            {
                // ReSharper disable once AccessToStaticMemberViaDerivedType
                foreach (var value in PasswordListItem.CustomProperties)
                {
                    // ReSharper disable once AccessToStaticMemberViaDerivedType
                    storeCustomValues.AppendValues(value.Name, value.IsProtected ? "********" : value.Value, value);
                }
            }

            // The Roles setter clears storeRoles and converts each role into a display and storage
            // pair.
            Roles = PasswordListItem.Roles;

            // Handlers do not fire until the user acts, so they are called here with a null sender
            // to set the starting state: nothing is selected yet, so the edit, delete, view and
            // copy buttons start insensitive, and the calendar follows the expiry checkbox.
            OnCustomFieldChange(null, EventArgs.Empty);
            OnExpireToggle(null, EventArgs.Empty);
        }
        
        public PasswordListItem PasswordListItem { get; set; } 
        public Connection TouchConnection { get; set; } 

        /// <summary>
        /// Loads the dialog from the builder, connects the [UI] fields and signal handlers, and
        /// translates the window texts; the popover gets its own Translate call.
        /// </summary>
        private PasswordListItemWindow(Connection connection, Builder builder) :
            base(builder.GetRawOwnedObject("PasswordListItemWindow"))
        {
            builder.Autoconnect(this);

            this.Translate();
            
            popCustomValue.Translate();
            
            TouchConnection = connection;
  
            // txtPopPassword and txtKey receive the connection. txtCustomValueValue does not, and
            // its reveal permission is set each time in SetPopOverCustomValueControls instead.
            txtPopPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPopPassword"),
                new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealPassword"))) { TouchConnection = connection };
            txtKey = new PasswordEntry(builder.GetRawOwnedObject("txtKey"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butKeyReveal"))) { TouchConnection = connection };
            txtCustomValueValue = new PasswordEntry(builder.GetRawOwnedObject("txtCustomValueValue"), butCustomValueSensitivity = new PasswordVisibilityButton(builder.GetRawOwnedObject("butCustomValueSensitivity")));

            // The roles tab is visible only when the data source supports both roles and password
            // list roles.
            nbEditMenu.GetNthPage(NOTEBOOK_PAGE_ROLES).Visible = ConnectionManager.DataSource.Security.IsRoleSupported && ConnectionManager.DataSource.Security.IsPasswordListRoleSupported;
        }

        /// <summary>
        /// The setter applies the lock to the main tab at once through UpdateReadOnly; the
        /// custom-value buttons follow only the next time OnCustomFieldChange runs.
        /// </summary>
        public bool ReadOnly
        {
            get => this.readOnly;
            set
            {
                this.readOnly = value;
                this.UpdateReadOnly();
            }
        }

        /// <summary>
        /// Object in column 2 of the selected row, or null when no row is selected or the cell
        /// holds something else.
        /// </summary>
        private PasswordListCustomValue CurrentCustomValue
        {
            get
            {
                if (!this.tvCustomValue.Selection.GetSelected(out var iter)) {
                    return null;
                }

                return this.storeCustomValues.GetValue(iter, MODEL_CUSTOM_VALUE_PASSWORDLISTITEM_COLUMN_ID) as PasswordListCustomValue;
            }
        }

        /// <summary>
        /// Collects the storage strings from column 1 in row order and skips empty ones; returning
        /// false from the Foreach callback keeps the walk going.
        /// </summary>
        private string[] Roles
        {
            get
            {
                var roles = new List<string>();

                this.storeRoles.Foreach((model, path, iter) =>
                {
                    var role = model.GetValue(iter, MODEL_ROLES_ROLE) as string;

                    if (!string.IsNullOrEmpty(role))
                    {
                        roles.Add(role);
                    }
                    return false;
                });

                return roles.ToArray();
            }

            // Converts each role on its own with FormatRolesForUI. If that yields nothing, the
            // role is shown as it stands and column 1 gets the first FormatRolesForStorage result;
            // otherwise the first display name is shown and the original string is kept for
            // storage.
            set
            {
                this.storeRoles.Clear();

                foreach (var role in value)
                {
                    var uiRoles = ConnectionManager.DataSource.Context.Role.FormatRolesForUI(new[] { role });
                    if (uiRoles.Length == 0)
                    {
                        this.storeRoles.AppendValues(role, ConnectionManager.DataSource.Context.Role.FormatRolesForStorage(new [] { role })[0]);
                    }
                    else
                    {
                        this.storeRoles.AppendValues(uiRoles[0], role);
                    }
                }
            }
        }
        
        /// <summary>
        /// Objects from column 2 in store order. OnOk assigns this array to the item, so deleted
        /// rows disappear and edited rows carry their replacement objects.
        /// </summary>
        private PasswordListCustomValue[] CustomValues
        {
            get
            {
                var values = new List<PasswordListCustomValue>();

                storeCustomValues.Foreach((model, path, treeIter) =>
                {
                    var item = model.GetValue(treeIter, MODEL_CUSTOM_VALUE_PASSWORDLISTITEM_COLUMN_ID) as PasswordListCustomValue;

                    if (item != null)
                    {
                        values.Add(item);
                    }

                    return false;
                });
                
                return values.ToArray();
            }
        }
        
        /// <summary>
        /// Locks or unlocks the main-tab editors; the calendar stays insensitive while expiry is
        /// unchecked, whatever ReadOnly says.
        /// </summary>
        private void UpdateReadOnly() {
            this.txtPopName.IsEditable = !readOnly;
            this.txtPopHost.IsEditable = !readOnly;
            this.txtPopUsername.IsEditable = !this.ReadOnly;
            this.txtPopDomain.IsEditable = !this.ReadOnly;
            this.txtPopDescription.Editable = !this.ReadOnly;
            this.txtPopPassword.IsEditable = !this.ReadOnly;
            this.txtKey.IsEditable = !this.ReadOnly;
            this.chkPopExpire.Sensitive = !this.ReadOnly;
            this.calPopExpireDate.Sensitive = this.chkPopExpire.Active && !this.ReadOnly;
            this.sbPopSortPriority.Sensitive = !this.ReadOnly;
        }

        /// <summary>
        /// Recomputes the custom-value buttons from the current selection and ReadOnly. View is
        /// shown only in read-only mode, and copy is shown for a protected value only when the role
        /// may view sensitive information. The OTP key may be revealed only with a connection and
        /// the CanViewPassword right.
        /// </summary>
        private void OnCustomFieldChange(object sender, EventArgs args)
        {
            var customValue = this.CurrentCustomValue;

            this.butAdd.Sensitive = !this.ReadOnly;
            this.butDelete.Sensitive = (customValue != null) && !this.ReadOnly;
            this.butEdit.Sensitive = (customValue != null) && !this.ReadOnly;
            this.butView.Sensitive = (customValue != null);
            this.butView.Visible = this.ReadOnly;
            this.butCopyToClipboard.Sensitive = (customValue != null);
            this.butCopyToClipboard.Visible = (customValue != null) && (!customValue.IsProtected || engine.Role.CanViewSensitiveInformation(this.TouchConnection));

            this.txtKey.CanRevealPassword = this.TouchConnection != null && engine.Security.CanViewPassword(this.TouchConnection);
        }

        /// <summary>
        /// Removes the selected row only when column 2 holds a PasswordListCustomValue; the item
        /// itself changes only when OnOk copies CustomValues.
        /// </summary>
        private void OnDeleteCustomValue(object sender, EventArgs args)
        {
            if (!this.tvCustomValue.Selection.GetSelected(out var iter))
            {
                return;
            }

            if (!(this.storeCustomValues.GetValue(iter, MODEL_CUSTOM_VALUE_PASSWORDLISTITEM_COLUMN_ID) is PasswordListCustomValue))
            {
                return;
            }

            this.storeCustomValues.Remove(ref iter);
        }

        /// <summary>
        /// Opens an empty popover anchored at the clicked widget; editingCustomValue false makes
        /// OnAddCustomValueToList append a row.
        /// </summary>
        private void OnAddCustomValue(object sender, EventArgs args)
        {
            if (this.ReadOnly)
            {
                return;
            }

            this.popCustomValue.RelativeTo = sender as Widget;
            this.editingCustomValue = false;
            this.SetPopOverCustomValueControls();
            this.popCustomValue.Popup();
        }

        // envoi value a la popup
        private void OnEditCustomValue(object sender, EventArgs args)
        {
            if (this.ReadOnly)
            {
                return;
            }

            if (!this.tvCustomValue.Selection.GetSelected(out var iter))
            {
                return;
            }

            this.popCustomValue.RelativeTo = sender as Widget;
            // Makes OnAddCustomValueToList overwrite the selected row instead of appending.
            this.editingCustomValue = true;

            var customValue = (PasswordListCustomValue)this.storeCustomValues.GetValue(iter, MODEL_CUSTOM_VALUE_PASSWORDLISTITEM_COLUMN_ID);

            this.SetPopOverCustomValueControls(customValue);
            this.popCustomValue.Popup();
        }

        /// <summary>
        /// Validates the popover input, builds a new value and replaces or appends a row. The
        /// finally block hides the popover and clears editingCustomValue on every exit, validation
        /// failures included, so the user must reopen the popover after an error message.
        /// </summary>
        private void OnAddCustomValueToList(object sender, EventArgs args)
        {
            try
            {
                if (this.ReadOnly)
                {
                    return;
                }

                // Duplicates are checked against the values currently in the store, including those
                // added or removed in this session.
                var customPropertyList = this.CustomValues.ToList();
                // A fresh object even when editing; the selected row's old object is replaced in
                // the store, not changed in place.
                var customValue = new PasswordListCustomValue();

                if (this.editingCustomValue)
                {
                    // When editing, a new value replaces the selected row's value; a name already
                    // used by another value is rejected.
                    var currentCustomValue = this.CurrentCustomValue;
                    // The selected object is skipped by reference, so renaming "Pin" to "PIN" is
                    // accepted while taking another row's name is refused.
                    if (customPropertyList.Exists(value => !ReferenceEquals(value, currentCustomValue) && this.txtCustomValueName.Text.Equals(value.Name, StringComparison.OrdinalIgnoreCase)))
                    {
                        GUI.ShowValidationMessage(MsgResources.ThisNameAlreadyExists);
                        return;
                    }
                }
                else
                {
                    // When adding, any case-insensitive match is refused; with "API" in the list,
                    // "api" gets the message.
                    foreach (var passwordListValue in customPropertyList)
                    {
                        if (this.txtCustomValueName.Text.Equals(passwordListValue.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            GUI.ShowValidationMessage(MsgResources.ThisNameAlreadyExists);
                            return;
                        }
                    }
                }

                // Both name and value are required, the same rule OnToggleOkCustomValueButton uses
                // to enable the popover's OK button.
                if (string.IsNullOrEmpty(this.txtCustomValueName.Text) || string.IsNullOrEmpty(this.txtCustomValueValue.Password))
                {
                    GUI.ShowValidationMessage(MsgResources.PleaseEnterTheNameAndValue);
                    return;
                }

                customValue.Name = this.txtCustomValueName.Text;
                customValue.Value = this.txtCustomValueValue.Password;
                customValue.IsProtected = this.chkMaskInformation.Active;

                if (this.editingCustomValue)
                {
                    // If the selection was lost while the popover was open, nothing is saved and
                    // the finally block still closes the popover.
                    if (!this.tvCustomValue.Selection.GetSelected(out var iter))
                    {
                        return;
                    }

                    this.storeCustomValues.SetValue(iter, MODEL_CUSTOM_VALUE_NAME_COLUMN_ID, customValue.Name);
                    // The display column is masked for protected values; the real value stays only
                    // in the object in column 2.
                    this.storeCustomValues.SetValue(iter, MODEL_CUSTOM_VALUE_VALUE_COLUMN_ID, customValue.IsProtected ? "********" : customValue.Value);
                    this.storeCustomValues.SetValue(iter, MODEL_CUSTOM_VALUE_PASSWORDLISTITEM_COLUMN_ID, customValue);
                }
                else
                {
                    // ReSharper disable once AccessToStaticMemberViaDerivedType
                    this.storeCustomValues.AppendValues(customValue.Name, customValue.IsProtected ? "********" : customValue.Value, customValue);
                }
            }
            finally
            {
                this.editingCustomValue = false;
                this.popCustomValue.Hide();
            }
        }

        /// <summary>
        /// Enables the calendar only while expiry is checked; unlike UpdateReadOnly it does not
        /// look at ReadOnly.
        /// </summary>
        private void OnExpireToggle(object sender, EventArgs args)
        {
            this.calPopExpireDate.Sensitive = this.chkPopExpire.Active;
        }

        private void OnCancelCustomValue(object sender, EventArgs args)
        {
            this.popCustomValue.Hide();
        }

        /// <summary>
        /// Clears the popover fields each time it hides. The handler is detached around the Active
        /// change so resetting the checkbox does not run OnMaskCustomInformation, and the value is
        /// masked again for the next use.
        /// </summary>
        private void OnPopCustomHide(object sender, EventArgs args)
        {
                this.txtCustomValueName.Text = string.Empty;
                
                this.chkMaskInformation.Activated -= this.OnMaskCustomInformation;
                this.chkMaskInformation.Active = false;
                this.chkMaskInformation.Activated += this.OnMaskCustomInformation;

                this.txtCustomValueValue.Password = string.Empty;
                this.txtCustomValueValue.ForceReveal(false);
        }

        /// <summary>
        /// Shows the value in clear when the mask is unchecked and hides it when checked; does
        /// nothing in read-only mode, when reveal is not allowed, or when the role cannot view
        /// sensitive information.
        /// </summary>
        private void OnMaskCustomInformation(object sender, EventArgs args)
        {
            if (this.ReadOnly || !this.txtCustomValueValue.CanRevealPassword || !EngineCurrencyManager.CurrentUIEngine.Role.CanViewSensitiveInformation(this.TouchConnection))
            {
                return;
            }

            this.txtCustomValueValue.ForceReveal(!this.chkMaskInformation.Active);
        }

        /// <summary>
        /// Fills the popover from the given value or a blank one. Hub data sources force the mask
        /// on and make the checkbox insensitive so it cannot be cleared. The checkbox is hidden in
        /// read-only mode or without the sensitive-information right, and the value starts in clear
        /// unless it is protected.
        /// </summary>
        private void SetPopOverCustomValueControls(PasswordListCustomValue passwordListItem = null)
        {
            passwordListItem ??= new PasswordListCustomValue();
            var canViewSensitiveInformation = EngineCurrencyManager.CurrentUIEngine.Role.CanViewSensitiveInformation(this.TouchConnection);

            this.txtCustomValueName.Text = passwordListItem.Name;
            this.txtCustomValueName.IsEditable = !this.ReadOnly;

            // Detached so that setting Active here does not run OnMaskCustomInformation before the
            // reveal state below is set.
            this.chkMaskInformation.Activated -= this.OnMaskCustomInformation;
            this.chkMaskInformation.Active = passwordListItem.IsProtected || DataSourceManager.IsHub || DataSourceManager.IsHubPersonal;
            this.chkMaskInformation.Activated += this.OnMaskCustomInformation;
            this.chkMaskInformation.Visible = !this.ReadOnly & canViewSensitiveInformation;
            this.chkMaskInformation.Sensitive = !(DataSourceManager.IsHub || DataSourceManager.IsHubPersonal);

            this.txtCustomValueValue.Password = passwordListItem.Value;
            this.txtCustomValueValue.IsEditable = !this.ReadOnly;

            this.txtCustomValueValue.CanRevealPassword = canViewSensitiveInformation;
            this.txtCustomValueValue.ForceReveal(!passwordListItem.IsProtected);

            // The reveal button appears only for a protected value the role may view.
            this.butCustomValueSensitivity.Visible = passwordListItem.IsProtected & canViewSensitiveInformation;

            this.butOkCustomValue.Visible = !this.ReadOnly;
            // Starts the popover's OK button with the same name-and-value rule that
            // OnToggleOkCustomValueButton applies while typing.
            this.butOkCustomValue.Sensitive = !string.IsNullOrEmpty(this.txtCustomValueName.Text) && !string.IsNullOrEmpty(this.txtCustomValueValue.Password);
        }

        /// <summary>
        /// Replaces the main password only when the generator returns a non-empty string.
        /// </summary>
        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            var password = GUI.ShowPasswordGenerator(true);
            if (!string.IsNullOrEmpty(password))
            {
                this.txtPopPassword.Password = password;
            }
        }

        /// <summary>
        /// Opens the role browser with the current roles preselected; the using declaration
        /// disposes the dialog on both return paths.
        /// </summary>
        private void OnButRolesOrUsers(object sender, EventArgs e)
        {
            using var dlg = new SecurityRoleBrowserWindow(this.engine);
            dlg.LoadUserRolesToSelection(this.Roles);
                
            // only update on OK
            if (dlg.Run() != (int) ResponseType.Ok)
            {
                return;
            }

            // Goes through the Roles setter, so storeRoles is rebuilt from the browser's
            // selection.
            this.Roles = dlg.Roles;
        }

        /// <summary>
        /// Copies the real value from the object, not the masked text; a protected value needs the
        /// same sensitive-information right that controls the copy button's visibility.
        /// </summary>
        private void OnCopyToClipboard(object sender, EventArgs args)
        {
            if (!this.tvCustomValue.Selection.GetSelected(out var iter))
            {
                return;
            }

            if (!(this.storeCustomValues.GetValue(iter, MODEL_CUSTOM_VALUE_PASSWORDLISTITEM_COLUMN_ID) is PasswordListCustomValue customValue))
            {
                return;
            }

            if (customValue.IsProtected && !EngineCurrencyManager.CurrentUIEngine.Role.CanViewSensitiveInformation(this.TouchConnection))
            {
                return;
            }

            ClipboardManager.Copy(customValue.Value);
        }

        /// <summary>
        /// Only in read-only mode: opens the popover for the selected value, where
        /// SetPopOverCustomValueControls hides the OK button and makes the fields non-editable.
        /// </summary>
        private void OnView(object sender, EventArgs args)
        {
            if (!this.ReadOnly)
            {
                return;
            }

            if (!this.tvCustomValue.Selection.GetSelected(out var iter))
            {
                return;
            }

            if (!(this.storeCustomValues.GetValue(iter, MODEL_CUSTOM_VALUE_PASSWORDLISTITEM_COLUMN_ID) is PasswordListCustomValue customValue))
            {
                return;
            }

            this.popCustomValue.RelativeTo = sender as Widget;
            this.SetPopOverCustomValueControls(customValue);
            this.popCustomValue.Popup();
        }

        private void OnKeyGenerator(object sender, EventArgs args)
        {
            var password = GUI.ShowPasswordGenerator(true);

            // A cancelled or empty generator result keeps the current key. ShowPasswordGenerator
            // uses the same guard.
            if (!string.IsNullOrEmpty(password))
            {
                this.txtKey.Password = password;
            }
        }

        /// <summary>
        /// Seeds the advanced OTP dialog with the current fields and copies its values back only
        /// when it returns Ok.
        /// </summary>
        private void OnOTPAdvanced(object sender, EventArgs args)
        {
            using var dlg = new DataEntries.AdvancedOTPSettingsWindow
            {
                OTPTimeStep = this.otpTimeStep,
                OTPCodeSize = this.otpCodeSize,
                OTPHashAlgorithm = this.otpHashAlgorithm,
            };

            if (dlg.Run() != (int)ResponseType.Ok)
            {
                return;
            }
            this.otpTimeStep = dlg.OTPTimeStep;
            this.otpCodeSize = dlg.OTPCodeSize;
            this.otpHashAlgorithm = dlg.OTPHashAlgorithm;
        }

        /// <summary>
        /// Passes the current recovery codes and connection; the codes are replaced only when the
        /// dialog returns Ok.
        /// </summary>
        private void OnRecoveryCodes(object sender, EventArgs args)
        {
            using var dlg = new RecoveryCodesWindow(this.otpRecoveryCodes, this.TouchConnection);
            
            if (dlg.Run() != (int)ResponseType.Ok)
            {
                return;
            }
            this.otpRecoveryCodes = dlg.OTPRecoveryCodes;
        }

        /// <summary>
        /// Keeps the popover's OK button enabled only while both name and value are filled.
        /// </summary>
        private void OnToggleOkCustomValueButton(object sender, EventArgs args)
        {
            this.butOkCustomValue.Sensitive = !string.IsNullOrEmpty(this.txtCustomValueName.Text) && !string.IsNullOrEmpty(this.txtCustomValueValue.Password);
        }

        /// <summary>
        /// Keeps the main OK button enabled only while a username is entered.
        /// </summary>
        private void OnToggleOkButton(object sender, EventArgs args)
        {
            this.butOk.Sensitive = !string.IsNullOrEmpty(this.txtPopUsername.Text);
        }

        /// <summary>
        /// Writes every edited widget and field back into PasswordListItem, the object passed to or
        /// created by the constructor, then responds Ok and hides the dialog; the caller reads the
        /// result through that object.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            PasswordListItem.Name = this.txtPopName.Text;
            PasswordListItem.Host = this.txtPopHost.Text;
            PasswordListItem.User = this.txtPopUsername.Text;
            PasswordListItem.Domain = this.txtPopDomain.Text;
            PasswordListItem.Password = this.txtPopPassword.Password;
            PasswordListItem.Description = this.txtPopDescription.Buffer.Text;
            PasswordListItem.Expire = this.chkPopExpire.Active;
            // DateTime.MinValue when expiry is off, so a date left in the calendar is not stored.
            PasswordListItem.ExpirationDateTime = this.chkPopExpire.Active ? this.calPopExpireDate.Date : DateTime.MinValue;
            PasswordListItem.SortPriority = this.sbPopSortPriority.ValueAsInt;

            PasswordListItem.OTPKey = this.txtKey.Password;
            PasswordListItem.OTPQRCodeAccountName = this.txtQRCodeAccount.Text;
            PasswordListItem.OTPQRCodeApplicationName = this.txtQRCodeApplication.Text;
            PasswordListItem.OTPTimeStep = this.otpTimeStep;
            PasswordListItem.OTPCodeSize = this.otpCodeSize;
            PasswordListItem.OTPHashAlgorithm = this.otpHashAlgorithm;
            PasswordListItem.OTPRecoveryCodes = this.otpRecoveryCodes;

            // Roles and custom values are read from their stores in current row order and replace
            // the item's arrays.
            PasswordListItem.Roles = this.Roles;
            PasswordListItem.CustomProperties = this.CustomValues;

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
    }
}
