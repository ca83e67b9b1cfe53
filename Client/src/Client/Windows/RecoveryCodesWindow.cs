/*
 * Modal dialog for viewing and editing one-time-password recovery codes. The constructor copies
 * each given item into a ListStore row of status icon, masked text and item. The TreeView reads
 * those rows through a TreeModelSort, so a selection iter must be converted with
 * ConvertIterToChildIter before any write to the store. Adding and editing go through two
 * popovers, while disable, delete and copy act on the selected row. OTPRecoveryCodes returns fresh
 * copies of the rows that remain, so the caller sees the result by reading it after the dialog
 * closes.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using Client.Helpers;
using Client.Views.Controls;
using UI = Gtk.Builder.ObjectAttribute;
using Action = System.Action;

namespace Client.Windows
{
    public class RecoveryCodesWindow : BaseModalDialog
    {
        /// <summary>
        /// Every row shows this mask in the code column, so the real code never appears in the
        /// list.
        /// </summary>
        private const string HIDDEN_CODE = "••••••••";
        private const int MODEL_COLUMN_IMAGE = 0;
        private const int MODEL_COLUMN_CODE = 1;
        private const int MODEL_COLUMN_VALUE = 2;

        // Projection
        [UI]
        private readonly TreeView listRecoveryCodes = null;
        [UI]
        private readonly TreeModelSort sortRecoveryCodes = null;
        [UI]
        private readonly ListStore storeRecoveryCodes = null;
        [UI]
        private readonly SizeGroup sgButtonsSelected = null;

        // Add pop over widgets
        [UI]
        private readonly Popover popAdd = null;
        [UI]
        private readonly CheckButton chkIsValidAdd = null;
        [UI]
        private readonly Button butOkAdd = null;
        private readonly PasswordEntry txtCodeAdd;

        // Edit pop over widgets
        [UI]
        private readonly Popover popEdit = null;
        [UI]
        private readonly CheckButton chkIsValidEdit = null;
        [UI]
        private readonly Button butCloseEdit = null;
        private readonly PasswordEntry txtCodeEdit;

        public RecoveryCodesWindow(RecoveryCodeItem[] otpRecoveryCodes, Connection connection)
            : this(otpRecoveryCodes, connection, BuilderHelper.CreateBuilder())
        {
        }

        private RecoveryCodesWindow(RecoveryCodeItem[] otpRecoveryCodes, Connection connection, Builder builder)
            : base(builder.GetRawOwnedObject("RecoveryCodesWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            BuilderHelper.Translate(this.popAdd);
            BuilderHelper.Translate(this.popEdit);

            this.txtCodeAdd = new PasswordEntry(builder.GetRawOwnedObject("txtCodeAdd"), new PasswordVisibilityButton(
                builder.GetRawOwnedObject("butPasswordVisibilityAdd")));
            this.txtCodeEdit = new PasswordEntry(
                builder.GetRawOwnedObject("txtCodeEdit"),
                new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibilityEdit")))
                {
                    // Only the edit entry receives the connection; the add entry gets none.
                    TouchConnection = connection
                };

            // When sorting on the image column, valid codes come before invalid ones. Example:
            // iter1 valid and iter2 invalid gives false.CompareTo(true) = -1, so iter1 sorts
            // first. A row with no item in iter2 also sorts after iter1.
            this.sortRecoveryCodes.SetSortFunc(MODEL_COLUMN_IMAGE ,(model, iter1, iter2) =>
            {
                var otp1 = model.GetValue(iter1, MODEL_COLUMN_VALUE) as RecoveryCodeItem;
                var otp2 = model.GetValue(iter2, MODEL_COLUMN_VALUE) as RecoveryCodeItem;
                if (otp2 == null)
                {
                    return -1;
                }
                return (otp2.IsValid).CompareTo(otp1?.IsValid ?? false);
            });

            // Fill RecoveryCodes Collection
            // ReSharper disable once ConstantNullCoalescingCondition
            otpRecoveryCodes = otpRecoveryCodes ?? Array.Empty<RecoveryCodeItem>();

            foreach (var recoveryCodeItem in otpRecoveryCodes)
            {
                // Each item is copied, so edits made in the dialog change these new objects and
                // not the caller's array.
                var ri = new RecoveryCodeItem
                {
                    Id = recoveryCodeItem.Id,
                    Code = recoveryCodeItem.Code,
                    IsValid = recoveryCodeItem.IsValid,
                };

                this.storeRecoveryCodes.AppendValues(
                    ri.IsValid
                        ? ImageResources.GetSvgSmallImage(SvgNames.Checked, ImagePaletteType.Color,
                                ImageEffect.None)
                            .ToPixbuf()
                        : ImageResources.GetSvgSmallImage(SvgNames.Error,
                            ImagePaletteType.GuiOther3, ImageEffect.None).ToPixbuf(), HIDDEN_CODE, ri);
            }

            // Preselects the first row of the sorted view so the selection-based actions have a
            // target when the dialog opens.
            if (this.sortRecoveryCodes.GetIterFirst(out var iter))
            {
                this.listRecoveryCodes.Selection.SelectIter(iter);
            }
        }

        public RecoveryCodeItem[] OTPRecoveryCodes
        {
            get
            {
                // Builds a new item from each row's value column and skips rows without a
                // RecoveryCodeItem. Returning false from the callback keeps the walk going over
                // every row.
                var returnRecoveryCodes = new List<RecoveryCodeItem>();
                this.storeRecoveryCodes.Foreach((model, path, iter) =>
                {
                    if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RecoveryCodeItem recoveryCode))
                    {
                        return false;
                    }

                    returnRecoveryCodes.Add(new RecoveryCodeItem {Id = recoveryCode.Id, Code = recoveryCode.Code, IsValid = recoveryCode.IsValid});
                    return false;
                });

                return returnRecoveryCodes.ToArray();
            }
        }

        /// <summary>
        /// Returns true only when a row is selected and its value column holds a RecoveryCodeItem.
        /// The iter it gives back belongs to the sort model, not the store.
        /// </summary>
        private bool GetCurrentValue(out TreeIter iter, out RecoveryCodeItem recoveryCodeItem)
        {
            iter = new TreeIter();
            recoveryCodeItem = null;

            if (!this.listRecoveryCodes.Selection.GetSelected(out iter))
            {
                return false;
            }

            return (recoveryCodeItem = this.sortRecoveryCodes.GetValue(iter, MODEL_COLUMN_VALUE) as RecoveryCodeItem)
                   != null;
        }

        private void OnAdd(object sender, EventArgs args)
        {
            // Resets the add popover on each open: empty code, marked valid, text hidden.
            this.txtCodeAdd.Password = string.Empty;
            this.chkIsValidAdd.Active = true;
            this.txtCodeAdd.Visibility = false;

            this.popAdd.Show();
            this.txtCodeAdd.GrabFocus();
        }

        private void OnCancelAdd(object sender, EventArgs args)
        {
            this.popAdd.Popdown();
        }

        private void OnOkAdd(object sender, EventArgs args)
        {
            // New items get no Id, so it keeps its default value.
            var ri = new RecoveryCodeItem {Code = this.txtCodeAdd.Password, IsValid = this.chkIsValidAdd.Active,};

            var iter = this.storeRecoveryCodes.AppendValues(
                ri.IsValid
                    ? ImageResources.GetSvgSmallImage(SvgNames.Checked, ImagePaletteType.Color,
                            ImageEffect.None)
                    .ToPixbuf()
                    : ImageResources.GetSvgSmallImage(SvgNames.Error,
                        ImagePaletteType.GuiOther3, ImageEffect.None).ToPixbuf(), HIDDEN_CODE, ri);
            this.popAdd.Popdown();
            // AppendValues returns a store iter, so it is converted to a sort-model iter before
            // the new row is selected.
            this.listRecoveryCodes.Selection.SelectIter(this.sortRecoveryCodes.ConvertChildIterToIter(iter));
        }

        private void OnEdit(object sender, EventArgs args)
        {
            if (!this.GetCurrentValue(out var iter, out var recoveryCodeItem))
            {
                return;
            }

            // Loads the selected item into the edit popover with the code hidden.
            this.txtCodeEdit.Password = recoveryCodeItem.Code;
            this.chkIsValidEdit.Active = recoveryCodeItem.IsValid;
            this.txtCodeEdit.Visibility = false;
            this.popEdit.Show();
            this.txtCodeEdit.GrabFocus();
        }

        private void OnButClose(object sender, EventArgs args)
        {
            this.popEdit.Popdown();
        }

        private void OnEditClosed(object sender, EventArgs args)
        {
            // Writes the popover's code and validity into the selected item in place. It then
            // rewrites the row so the icon matches the new validity.
            if (!this.GetCurrentValue(out var iter, out var recoveryCodeItem))
            {
                return;
            }

            recoveryCodeItem.IsValid = this.chkIsValidEdit.Active;
            recoveryCodeItem.Code = this.txtCodeEdit.Password;
            this.storeRecoveryCodes.SetValues(this.sortRecoveryCodes.ConvertIterToChildIter(iter),
                recoveryCodeItem.IsValid
                    ? ImageResources.GetSvgSmallImage(SvgNames.Checked, ImagePaletteType.Color, ImageEffect.None)
                        .ToPixbuf()
                    : ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.GuiOther3,
                        ImageEffect.None).ToPixbuf(), HIDDEN_CODE, recoveryCodeItem);
        }

        private void OnDelete(object sender, EventArgs args)
        {
            if (!this.listRecoveryCodes.Selection.GetSelected(out var iter))
            {
                return;
            }

            // The selection iter comes from the sort model, and removing a row needs the matching
            // store iter.
            iter = this.sortRecoveryCodes.ConvertIterToChildIter(iter);
            this.storeRecoveryCodes.Remove(ref iter);
        }

        private void OnCopy(object sender, EventArgs args)
        {
            // Copies the real code, not the masked text shown in the list.
            if (!this.GetCurrentValue(out var iter, out var recoveryCodeItem))
            {
                return;
            }

            // The tray tooltip is shown only when the copy succeeds.
            if (ClipboardManager.Copy(recoveryCodeItem.Code))
            {
                TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification,
                    MsgResources.RecoveryCodeWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);
            }
        }

        private void OnDisable(object sender, EventArgs args)
        {
            if (!this.GetCurrentValue(out var iter, out var recoveryCodeItem))
            {
                return;
            }

            // Marks the item invalid in place and swaps in the error icon; the code itself is
            // kept.
            recoveryCodeItem.IsValid = false;
            this.storeRecoveryCodes.SetValues(this.sortRecoveryCodes.ConvertIterToChildIter(iter),
                ImageResources.GetSvgSmallImage(SvgNames.Error, ImagePaletteType.GuiOther3, ImageEffect.None)
                    .ToPixbuf(), HIDDEN_CODE,
                recoveryCodeItem);
        }

        private void OnCodeAddChange(object sender, EventArgs args)
        {
            // Any non-empty code, even one made only of spaces, enables OK, because the text is
            // not trimmed.
            this.butOkAdd.Sensitive = !string.IsNullOrEmpty(this.txtCodeAdd.Password);
        }

        private void OnCodeEditChange(object sender, EventArgs args)
        {
            // Disables the edit popover's close button while the code field is empty.
            this.butCloseEdit.Sensitive = !string.IsNullOrEmpty(this.txtCodeEdit.Password);
        }

        /// <summary>
        /// Enables the given widget only while the selected row holds a RecoveryCodeItem. Because
        /// it takes a single widget, it can be applied to each widget of a group.
        /// </summary>
        private void OnRequireSelectionSetSensitive(Widget widget)
        {
            widget.Sensitive = this.listRecoveryCodes.Selection.GetSelected(out var iter) &&
                               this.sortRecoveryCodes.GetValue(iter, MODEL_COLUMN_VALUE) is RecoveryCodeItem;
        }
    }
}
