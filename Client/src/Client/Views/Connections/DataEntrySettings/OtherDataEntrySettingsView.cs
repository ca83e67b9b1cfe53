/*
 * Edits the list of free-form name/value entries on a connection's data entry, shown in a
 * three-column GTK list store that holds the name, the displayed value and the DataEntryOtherValue
 * object itself. An ObservableCollection mirrors the store and drives ordering and duplicate-name
 * checks, so add, remove and move update both; moves rebuild the store from it through Reload.
 * Adding and editing go through two popovers whose password entries and mask checkboxes follow the
 * data source's forced-secure setting and the user's role. SetControlStates recomputes button
 * sensitivity after each change, and SaveInConnection reads the store back in row order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.DataEntrySettings
{
    [EditorForTypeDescriptor(typeof(DataEntryOtherConnectionTypeDescriptor))]
    public class OtherDataEntrySettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Column indices into storeValues; every AppendValues and SetValues call passes the name,
        /// the displayed value and the object in this order.
        /// </summary>
        private const int MODEL_NAME_COLUMN_ID = 0;
        private const int MODEL_VALUE_COLUMN_ID = 1;
        private const int MODEL_OBJECT_COLUMN_ID = 2;

        /// <summary>
        /// Shown in the value column in place of the real value for protected entries; the real
        /// value stays on the object in the object column.
        /// </summary>
        private const string HIDDEN_VALUE = "••••••";

        /// <summary>
        /// Holds the same objects as the store rows, in display order; it bounds the move buttons
        /// and backs the case-insensitive duplicate-name checks.
        /// </summary>
        private readonly ObservableCollection<DataEntryOtherValue> orderList = new ObservableCollection<DataEntryOtherValue>();
        /// <summary>
        /// Read once in LoadSettings from the current role; it gates Copy in edit mode and the mask
        /// toggle in the edit popover.
        /// </summary>
        private bool canViewSensitive;

        #pragma warning disable 0649

        [Builder.Object] private readonly TreeView tvValues;
        [Builder.Object] private readonly ListStore storeValues;
        [Builder.Object] private readonly Button butAdd;
        [Builder.Object] private readonly Button butEdit;
        [Builder.Object] private readonly Button butCopy;
        [Builder.Object] private readonly Button butDelete;
        [Builder.Object] private readonly Button butMoveUp;
        [Builder.Object] private readonly Button butMoveDown;
        [Builder.Object] private readonly Button butView;
        [Builder.Object] private readonly Button butRevealPasswordAdd;
        [Builder.Object] private readonly Button butRevealPasswordEdit;
        [Builder.Object] private readonly Popover popAdd;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly CheckButton chkMaskInformation;
        /// <summary>
        /// Constructed from the builder's raw widget in the constructor, which is why it has no
        /// Builder.Object attribute.
        /// </summary>
        private readonly PasswordEntry txtValue;
        [Builder.Object] private readonly Popover popEdit;
        [Builder.Object] private readonly Entry txtNameEdit;
        [Builder.Object] private readonly CheckButton chkMaskInformationEdit;
        private readonly PasswordEntry txtValueEdit;

        #pragma warning restore 0649

        public OtherDataEntrySettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            BuilderHelper.Translate(this.popAdd);
            BuilderHelper.Translate(this.popEdit);

            // The PasswordVisibilityButton object is not kept; only the PasswordEntry below holds
            // a reference to the reveal button widget.
            _ = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPasswordAdd"));

            // The add entry sets CheckPermissions to false, while the edit entry below leaves that
            // property at its default.
            this.txtValue = new PasswordEntry(Builder.GetRawOwnedObject("txtValue"), Builder.GetObject("butRevealPasswordAdd") as Button)
            {
                TouchConnection = this.Connection,
                IsSensitiveOnly = true,
                CheckPermissions = false,
            };

            _ = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPasswordEdit"));

            this.txtValueEdit = new PasswordEntry(Builder.GetRawOwnedObject("txtValueEdit"), Builder.GetObject("butRevealPasswordEdit") as Button)
            {
                TouchConnection = this.Connection,
                IsSensitiveOnly = true,
            };

            // LoadSettings must run first because it fills orderList and canViewSensitive, which
            // SetControlStates reads; selecting the first row before SetControlStates lets Edit,
            // Delete and the move buttons start enabled whenever any value exists.
            this.LoadSettings();
            this.SelectFirstValue();
            this.SetControlStates();
        }

        /// <summary>
        /// When the data entry has no type info of kind Other, it returns true without touching
        /// Others. Otherwise Others is replaced by the objects from the object column in store row
        /// order, which matches orderList because moves rebuild the store; an empty store writes an
        /// empty array.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (connectionToSave.DataEntry.ConnectionTypeInfos.FirstOrDefault(typeInfo => typeInfo.DataEntryConnectionType == DataEntryConnectionType.Other) == null)
            {
                return true;
            }

            var valueList = new List<DataEntryOtherValue>();
            this.storeValues.Foreach((model, _, treeIter) =>
            {
                valueList.Add((DataEntryOtherValue)model.GetValue(treeIter, MODEL_OBJECT_COLUMN_ID));
                return false;
            });

            connectionToSave.DataEntry.Others = valueList.ToArray();

            return true;
        }

        public override void SetViewOnly()
        {
            base.SetViewOnly();

            // Points the edit popover at the View button, so in view-only mode the same popover
            // shows the selected value read-only.
            this.popEdit.RelativeTo = this.butView;

            this.txtNameEdit.IsEditable = false;
            this.txtValueEdit.IsEditable = false;

            this.butView.Visible = true;
            this.butView.Sensitive = true;
            // The list is made sensitive again after base.SetViewOnly so rows can still be
            // selected for viewing and copying.
            this.tvValues.Sensitive = true;

            this.SetControlStates();
        }

        private void LoadSettings()
        {
            // Uses the stored Others array, or GetDataEntryOtherValues() when it is null;
            // protected values get the mask text in the displayed column.
            foreach (DataEntryOtherValue value in this.Connection.DataEntry.Others ?? this.Connection.DataEntry.GetDataEntryOtherValues())
            {
                this.storeValues.AppendValues(value.Name, value.IsProtected ? HIDDEN_VALUE : value.Value, value);
                this.orderList.Add(value);
            }

            this.canViewSensitive = EngineCurrencyManager.CurrentUIEngine.Role.CanViewSensitiveInformation(this.Connection);
        }

        /// <summary>
        /// Clearing the store drops the current selection, so callers reselect by name afterwards.
        /// </summary>
        private void Reload()
        {
            this.storeValues.Clear();

            foreach (DataEntryOtherValue value in this.orderList)
            {
                this.storeValues.AppendValues(value.Name, value.IsProtected ? HIDDEN_VALUE : value.Value, value);
            }
        }

        private void SelectFirstValue()
        {
            if (this.tvValues.Model.GetIterFirst(out TreeIter firstIter))
            {
                this.tvValues.Selection.SelectIter(firstIter);
            }
        }

        /// <summary>
        /// Scans rows from the top and selects the first one whose name matches exactly
        /// (case-sensitive), scrolling it into view; a null name or no match leaves the selection
        /// unchanged.
        /// </summary>
        private void SelectValue(string name)
        {
            if (name == null)
            {
                return;
            }

            if (this.tvValues.Model.GetIterFirst(out TreeIter iter))
            {
                do
                {
                    if ((string)this.tvValues.Model.GetValue(iter, MODEL_NAME_COLUMN_ID) == name)
                    {
                        this.tvValues.Selection.SelectIter(iter);
                        this.tvValues.ScrollToCell(this.tvValues.Model.GetPath(iter), null, true, 0, 0);
                        break;
                    }
                }
                while (this.tvValues.Model.IterNext(ref iter));
            }
        }

        /// <summary>
        /// Returns the selected row's object and its iterator, or null with TreeIter.Zero when
        /// nothing is selected.
        /// </summary>
        private DataEntryOtherValue GetSelectedValue(out TreeIter selectedIter)
        {
            selectedIter = TreeIter.Zero;
            if (this.tvValues.Selection.GetSelected(out ITreeModel iterModel, out TreeIter iter))
            {
                selectedIter = iter;
                return (DataEntryOtherValue)iterModel.GetValue(iter, MODEL_OBJECT_COLUMN_ID);
            }

            return null;
        }

        private bool HasSelectedValue()
        {
            return this.GetSelectedValue(out TreeIter _) != null;
        }

        private void SetControlStates()
        {
            // Forced-secure mode hides both mask checkboxes and keeps them checked before anything
            // below runs, so the add reveal button reflects the forced state.
            if (DataSourceManager.CurrentUIDataSource.ForceSecureFieldsWhenAvailable)
            {
                this.txtValue.ForceRevealWithoutSecurityCheck(false);
                this.txtValueEdit.ForceRevealWithoutSecurityCheck(false);

                this.chkMaskInformationEdit.Visible
                    = this.chkMaskInformation.Visible
                    = false;

                this.chkMaskInformationEdit.Active
                    = this.chkMaskInformation.Active = true;
            }

            // Without permission to view sensitive data, the edit popover offers no mask toggle.
            if (!EngineCurrencyManager.CurrentUIEngine.Role.CanViewSensitiveInformation(this.Connection))
            {
                this.chkMaskInformationEdit.Visible = false;
            }

            // The add popover's reveal button only appears while masking is on.
            this.butRevealPasswordAdd.Visible = this.chkMaskInformation.Active;
            this.butAdd.Sensitive = !this.IsViewMode;

            if (!this.IsViewMode)
            {
                if (this.HasSelectedValue())
                {
                    DataEntryOtherValue value = this.GetSelectedValue(out TreeIter _);

                    // Example: with three values and the last one selected, IndexOf gives 2, so
                    // Move up is enabled and Move down (2 < 2) is not. These bounds keep OnMoveUp
                    // and OnMoveDown inside the collection.
                    this.butMoveUp.Sensitive = this.orderList.IndexOf(value) > 0;
                    this.butMoveDown.Sensitive = this.orderList.IndexOf(value) < (this.orderList.Count - 1);

                    this.butEdit.Sensitive
                        = this.butDelete.Sensitive
                        = true;

                    // In edit mode copying also needs the cached canViewSensitive permission.
                    this.butCopy.Sensitive = this.canViewSensitive;
                }
                else
                {
                    this.butEdit.Sensitive
                        = this.butDelete.Sensitive
                        = this.butCopy.Sensitive
                        = this.butMoveUp.Sensitive
                        = this.butMoveDown.Sensitive
                        = false;
                }

                return;
            }

            // In view mode only View and Copy stay usable, and only while a row is selected.
            this.butEdit.Sensitive
                = this.butDelete.Sensitive
                = this.butMoveUp.Sensitive
                = this.butMoveDown.Sensitive
                = false;

            this.butView.Sensitive = this.HasSelectedValue();
            this.butCopy.Sensitive = this.HasSelectedValue();
        }

        private void OnAdd(object sender, EventArgs args)
        {
            this.txtName.Text = string.Empty;
            this.txtValue.Password = string.Empty;
            // The typed text is shown plainly when the mask checkbox is off.
            this.txtValue.Visibility = !this.chkMaskInformation.Active;

            this.SetControlStates();

            this.popAdd.Show();
        }

        private void OnRemove(object sender, EventArgs args)
        {
            DataEntryOtherValue value = this.GetSelectedValue(out TreeIter iter);
            if (value == null)
            {
                return;
            }

            // Row and collection entry are removed together to keep them aligned.
            _ = this.storeValues.Remove(ref iter);

            _ = this.orderList.Remove(value);

            this.SelectFirstValue();
            this.SetControlStates();
        }

        private void OnEdit(object sender, EventArgs args)
        {
            DataEntryOtherValue value = this.GetSelectedValue(out TreeIter _);
            if (value == null)
            {
                return;
            }

            this.txtNameEdit.Text = value.Name;
            this.txtValueEdit.Password = value.Value;
            // Unprotected values are revealed without the security check; protected ones are
            // forced hidden.
            this.txtValueEdit.ForceRevealWithoutSecurityCheck(!value.IsProtected);
            this.chkMaskInformationEdit.Active = value.IsProtected;

            this.popEdit.Show();
        }

        private void OnCopy(object sender, EventArgs args)
        {
            DataEntryOtherValue value = this.GetSelectedValue(out TreeIter _);
            if (value == null)
            {
                return;
            }

            // A protected value needs reveal permission from the connection's engine security;
            // otherwise an error is shown and nothing is copied.
            if (value.IsProtected && !EngineCurrencyManager.EngineOrDefault(this.Connection).Security.AllowRevealPassword(this.Connection, false))
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToCopyToTheClipboardTheValueIsProtected);
                return;
            }

            string cliboardValue = value.Value;
            // When the data source requires it, the value goes through
            // ActionManager.ResolveSensitive before being copied.
            if (DataSourceManager.CurrentUIDataSource.MustResolveSensitiveProperties)
            {
                cliboardValue = ActionManager.ResolveSensitive(cliboardValue);
            }

            ClipboardManager.Copy(cliboardValue, false, false);
        }

        private void OnMoveUp(object sender, EventArgs args)
        {
            DataEntryOtherValue value = this.GetSelectedValue(out TreeIter _);
            if (value == null)
            {
                return;
            }

            // index is at least 1 here because Move up is only sensitive when IndexOf is above 0.
            int index = this.orderList.IndexOf(value);

            this.orderList.Move(index, index - 1);

            // Rebuilds the store in the new order, then reselects the moved value by name because
            // Reload clears the selection.
            this.Reload();
            this.SelectValue(value.Name);
            this.SetControlStates();
        }

        private void OnMoveDown(object sender, EventArgs args)
        {
            DataEntryOtherValue value = this.GetSelectedValue(out TreeIter _);
            if (value == null)
            {
                return;
            }

            // index is below Count - 1 here, as Move down is only sensitive in that case.
            int index = this.orderList.IndexOf(value);

            this.orderList.Move(index, index + 1);

            this.Reload();
            this.SelectValue(value.Name);
            this.SetControlStates();
        }

        /// <summary>
        /// Only the add popover is cancelled here.
        /// </summary>
        private void OnCancel(object sender, EventArgs args)
        {
            this.popAdd.Hide();
        }

        private void OnCreate(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(this.txtName.Text) || string.IsNullOrEmpty(this.txtValue.Password))
            {
                UIManager.ShowValidationMessage(MsgResources.PleaseEnterTheNameAndValue);
                return;
            }

            // The duplicate check ignores case: with an existing "Pin", a new "PIN" is rejected.
            if (this.orderList.Any(existingValue => this.txtName.Text.Equals(existingValue.Name, StringComparison.OrdinalIgnoreCase)))
            {
                UIManager.ShowValidationMessage(MsgResources.ThisNameAlreadyExists);
                return;
            }

            // Forced-secure data sources protect every new value whatever the checkbox says.
            var newValue = new DataEntryOtherValue()
            {
                Name = this.txtName.Text,
                Value = this.txtValue.Password,
                IsProtected = DataSourceManager.CurrentUIDataSource.ForceSecureFieldsWhenAvailable
                              || this.chkMaskInformation.Active,
            };

            this.txtValue.RevealPassword();

            // Appended to the end of both the store and orderList, so row order and collection
            // order stay equal.
            this.storeValues.AppendValues(newValue.Name, newValue.IsProtected ? HIDDEN_VALUE : newValue.Value, newValue);
            this.orderList.Add(newValue);

            this.SelectValue(newValue.Name);

            this.popAdd.Hide();
            this.SetControlStates();
        }

        private void OnClose(object sender, EventArgs args)
        {
            // In view mode Close only dismisses the popover; nothing is validated or written.
            if (this.IsViewMode)
            {
                this.popEdit.Hide();
                return;
            }

            if (string.IsNullOrEmpty(this.txtNameEdit.Text) || string.IsNullOrEmpty(this.txtValueEdit.Password))
            {
                UIManager.ShowValidationMessage(MsgResources.PleaseEnterTheNameAndValue);
                return;
            }

            DataEntryOtherValue value = this.GetSelectedValue(out TreeIter iter);
            if (value == null)
            {
                return;
            }

            // The edited value itself is skipped, so changing only the case of its own name, such
            // as "pin" to "PIN", is allowed.
            if (this.orderList.Any(existingValue => value != existingValue && this.txtNameEdit.Text.Equals(existingValue.Name, StringComparison.OrdinalIgnoreCase)))
            {
                UIManager.ShowValidationMessage(MsgResources.ThisNameAlreadyExists);
                return;
            }

            // The object is changed in place; orderList holds the same reference, so only the
            // store row needs SetValues.
            value.Name = this.txtNameEdit.Text;
            value.Value = this.txtValueEdit.Password;
            value.IsProtected = DataSourceManager.CurrentUIDataSource.ForceSecureFieldsWhenAvailable
                                || this.chkMaskInformationEdit.Active;

            this.storeValues.SetValues(iter, value.Name, value.IsProtected ? HIDDEN_VALUE : value.Value, value);
            this.SelectValue(value.Name);

            this.popEdit.Hide();
            this.SetControlStates();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnIsHiddenChecked(object sender, EventArgs args)
        {
            if (DataSourceManager.CurrentUIDataSource.ForceSecureFieldsWhenAvailable)
            {
                // Forced-secure mode turns the checkbox back on if the user clears it.
                this.chkMaskInformation.Active = true;
            }

            this.butRevealPasswordAdd.Visible = this.chkMaskInformation.Active;
            // The result of ForceReveal is ignored here, unlike in the edit handler.
            _ = this.txtValue.ForceReveal(!this.chkMaskInformation.Active);
        }

        private void OnIsHiddenEditChecked(object sender, EventArgs args)
        {
            // Under forced-secure mode an attempt to clear masking is undone and the value is
            // hidden again.
            if (DataSourceManager.CurrentUIDataSource.ForceSecureFieldsWhenAvailable
                && !this.chkMaskInformationEdit.Active)
            {
                this.txtValueEdit.ForceRevealWithoutSecurityCheck(false);
                this.chkMaskInformationEdit.Active = true;
            }
            else if (this.canViewSensitive)
            {
                // Users allowed to view sensitive data get the reveal button while masked, and
                // clearing the mask reveals the value.
                this.butRevealPasswordEdit.Visible = this.chkMaskInformationEdit.Active;
                // ForceReveal returning false means the reveal was refused; the checkbox is then
                // flipped back so it matches what is shown.
                if (!this.txtValueEdit.ForceReveal(!this.chkMaskInformationEdit.Active))
                {
                    this.chkMaskInformationEdit.Active = !this.chkMaskInformationEdit.Active;
                }
            }
        }
    }
}
