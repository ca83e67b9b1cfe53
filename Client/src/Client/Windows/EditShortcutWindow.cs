/*
 * Captures a new key combination and mapping mode for one shortcut in a modal dialog. Keys typed
 * into txtShortcut are collected in a working list. Save compares that list with the shortcut and
 * writes it back only when it differs, after asking before taking the keys away from another
 * shortcut that already uses them. Reset Default loads the stored default into the list and the
 * combo box without saving it. IsModified tells the caller whether the keys or the mode changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gdk;
using Gtk;
using Client.Managers;
using Client.Objects;
using Client.Helpers;
using Client.Utils;
using Object = Gtk.Builder.ObjectAttribute;
using Key = Gdk.Key;

namespace Client.Windows
{
    public class EditShortcutWindow : BaseModalDialog
    {
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [Object] private readonly Label lblTitle             = null;
        [Object] private readonly Entry txtShortcut          = null;
        [Object] private readonly ComboBox cbShortcutMode    = null;
        [Object] private readonly ListStore storeShorcutMode = null;
        
        private readonly Shortcut shortcut;

        public EditShortcutWindow(Shortcut shortcut) : this(shortcut, BuilderHelper.CreateBuilder())
        {

        }

        /// <summary>
        /// Working copy of the keys. The shortcut itself changes only in OnSaveClicked, so closing
        /// without saving leaves it untouched.
        /// </summary>
        private List<Key> keys = new List<Key>();

        private EditShortcutWindow(Shortcut shortcut, Builder builder) : base(builder.GetRawOwnedObject("EditShortcutWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.shortcut = shortcut;

            keys = new List<Key>(shortcut.Keys);

            lblTitle.Text = shortcut.Text;
            LoadDataInControls(true);
        }

        public bool IsModified { get; private set; }

        private ShortcutMappingMode SelectedMode
        {
            get
            {
                // Reads the mode stored in column 1 of the active row, and falls back to the
                // shortcut's own mode when no row is selected.
                if (cbShortcutMode.GetActiveIter(out var iter))
                {
                    return (ShortcutMappingMode) storeShorcutMode.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return shortcut.Mode;
            }

            set
            {
                // Walks the rows and skips any row without a mode value. Returning true stops the
                // walk at the first row that matches. If no row matches, the selection stays as it
                // was.
                cbShortcutMode.Model.Foreach((model, path, iter) =>
                {
                    ShortcutMappingMode mode;

                    var comboValue = model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                    if (comboValue is ShortcutMappingMode shortcutMappingMode)
                    {
                        mode = shortcutMappingMode;
                    }
                    else
                    {
                        return false;
                    }

                    if (mode != value)
                    {
                        return false;
                    }

                    cbShortcutMode.SetActiveIter(iter);
                    return true;
                });
            }
        }

        private void LoadDataInControls(bool updateText = true)
        {
            storeShorcutMode.Clear();
            cbShortcutMode.PopulateLocalized<ShortcutMappingMode>(mode => mode == shortcut.Mode, new[] { ShortcutMappingMode.All }, null);

            if (updateText)
            {
                txtShortcut.Text = shortcut.GetKeysString().Replace("Control", "Ctrl").Replace("_L", string.Empty);
            }
        }

        private void ClearShortcut()
        {
            keys.Clear();
            txtShortcut.Text = string.Empty;
        }

        private void OnClearClicked(object sender, EventArgs args)
        {
            ClearShortcut();
        }

        private void OnSaveClicked(object sender, EventArgs args)
        {
            var newShortcut = ShortcutManager.FindShortcutByKeys(keys);

            // If the same keys already belong to a shortcut with a different name, the user is
            // asked first. Declining aborts the save; accepting empties that other shortcut's
            // keys.
            if (newShortcut != null && !newShortcut.Keys.IsEmpty() && newShortcut.Name != shortcut.Name)
            {
                if (!Kernel.UIService.ShowConfirmationMessage(string.Format(MsgResources.ThisShortcutIsAlreadyUsedForXDoYouWantToOverrideThisShortcut, newShortcut.Text)))
                {
                    return;
                }
                else
                {
                    newShortcut.Keys.Clear();
                }
            }

            // Order does not matter here: [Control_L, C] against a stored [C, Control_L] counts as
            // unchanged, so Keys is not replaced.
            var modified = (keys.Count != shortcut.Keys.Count || !shortcut.Keys.All(keys.Contains));
            IsModified = modified || !(shortcut.Mode == SelectedMode);

            if (modified)
            {
                shortcut.Keys = new List<Key>(keys);
            }

            shortcut.Mode = SelectedMode;

            this.Respond(Gtk.ResponseType.Ok);
            this.Hide();
        }

        private void OnTxtShortcutFocusIn(object sender, FocusInEventArgs args)
        {
            ClearShortcut();
        }

        [GLib.ConnectBefore]
        private void OnTxtShortcutKeyPressed(object sender, KeyPressEventArgs args)
        {
            // ConnectBefore together with RetVal = true runs this ahead of the entry's default
            // handler and stops it. The typed character therefore never reaches the text, which is
            // built below instead.
            args.RetVal = true;
            var key = args.Event.Key;

            if(key == Key.Control_R ||
               key == Key.Alt_R ||
               key == Key.Shift_R)
            {
                // In GDK the right-hand Ctrl, Alt and Shift codes are one above the left-hand
                // ones, so they are stored as the left keys.
                key--;
            }

            if (key >= Key.a && key <= Key.z)
            {
                // Lowercase letters move to uppercase by their ASCII distance, e.g. c (0x63)
                // becomes C (0x43).
                key -= 32;
            }

            // Accepts at most three distinct keys, and nothing more once a non-modifier key is
            // present. For example, Ctrl, then C, then X gives Ctrl+C, and the X is ignored.
            if (keys.Contains(key) || keys.Count == 3)
            {
                return;
            }

            if (keys.Where(k => k != Key.Control_L && k != Key.Shift_L && k != Key.Alt_L).Count() == 1)
            {
                return;
            }

            if (txtShortcut.Text == UIResources.lblNone)
            {
                txtShortcut.Text = string.Empty;
            }

            if (txtShortcut.Text != string.Empty)
            {
                txtShortcut.Text += "+";
            }

            keys.Add(key);
            txtShortcut.Text += key.ToString().Replace("Control", "Ctrl").Replace("_L", string.Empty);
        }

        private void OnResetDefaultClicked(object sender, EventArgs args)
        {
            var defaultShortcut = ShortcutManager.GetDefaultShortcut(shortcut.Name);
            
            if (defaultShortcut == null)
            {
                return;
            }

            // Only the working list and the combo box change here. The default reaches the
            // shortcut when Save is clicked.
            keys = new List<Key>(defaultShortcut.Keys);
            SelectedMode = defaultShortcut.Mode;

            txtShortcut.Text = defaultShortcut.GetKeysString().Replace("Control", "Ctrl").Replace("_L", string.Empty);
        }
    }
}
