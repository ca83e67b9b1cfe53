/*
 * Keyboard preference page that lists every shortcut from ShortcutManager in a sorted tree. Edits
 * change the mode, assign or clear keys, disable a shortcut or reset it to its default. Each edit
 * is written onto the Shortcut object in the row's last column, mirrored into the row's text
 * columns, and sets isModified. Save always stores the menu-bar accelerator option, but saves
 * shortcuts and warns about a restart only when isModified is set.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Managers;
using Client.Objects;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Action = System.Action;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public class KeyboardUserInterfacePreferencesView : BasePreferencesView, ISettingPage, IEngine
    {
        /// <summary>
        /// Column indexes of storeShortcuts, in the order AppendValues uses: display text, mode
        /// text, key label, then the Shortcut object itself.
        /// </summary>
        const int NAME_VALUE = 0;
        const int MODE_TEXT_VALUE = 1;
        const int ACCEL_TEXT_VALUE = 2;
        const int SHORTCUT_VALUE = 3;

        [UI]
        readonly ListStore storeShortcuts;
        [UI]
        readonly ListStore storeShortcutMode;
        [UI]
        readonly TreeView tvShortcuts;
        [UI]
        readonly TreeModelSort sortedModel;
        [UI]
        readonly CellRendererAccel cellAccel;
        [UI]
        readonly CheckButton chkDisableMenuAccel;

        [UI]
        readonly Button butDisable;
        [UI]
        readonly Button butResetDefault;

        /// <summary>
        /// Raised by every handler that edits a shortcut; Save uses it to skip writing shortcuts
        /// and the restart warning when nothing was edited.
        /// </summary>
        bool isModified;

        public KeyboardUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        KeyboardUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("KeyboardUserInterfacePreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "keyboard";
            Title = UIResources.lblKeyboard;

            cellAccel.PlaceholderText = $"<{UIResources.lblNone}>";

            // Resetting the GTK setting first makes the label name the default menu-bar key even
            // if the setting had been emptied. It is emptied again only when the option asks for
            // the key to be disabled.
            Settings.Default.ResetProperty("gtk-menu-bar-accel");
            chkDisableMenuAccel.Label = string.Format(chkDisableMenuAccel.Label, Settings.Default.MenuBarAccel);

            if (OptionManager.Options.DisableMenuBarAccelKey)
            {
                Settings.Default.MenuBarAccel = string.Empty;
            }

            // Fills the list of modes offered for each row; OnModeChange reads the chosen mode
            // from its column 1.
            storeShortcutMode.PopulateLocalized<ShortcutMappingMode>();

            LoadDataInControls();
        }

        public bool Save()
        {
            OptionManager.Options.DisableMenuBarAccelKey = chkDisableMenuAccel.Active;

            if (!isModified)
            {
                return true;
            }

            ShortcutManager.SaveShortcuts();
            UIService.ShowWarningMessage(MsgResources.ChangesWillOnlyBeAppliedAfterRestart);

            return true;
        }

        /// <summary>
        /// Rebuilds every row from ShortcutManager.Shortcuts, so edits already made to Shortcut
        /// objects show again, then sorts ascending on the display text column.
        /// </summary>
        void LoadDataInControls()
        {
            chkDisableMenuAccel.Active = OptionManager.Options.DisableMenuBarAccelKey;

            storeShortcuts.Clear();

            foreach (Shortcut shortcut in ShortcutManager.Shortcuts)
            {
                storeShortcuts.AppendValues(shortcut.Text, shortcut.Mode.GetEnumText(), shortcut.GetKeysString(), shortcut);
            }
            sortedModel.SetSortColumnId(0, SortType.Ascending);
        }

        void OnShortcutSelectionChange(object sender, System.EventArgs args)
        {
            // Both buttons act on the selected rows, so they are enabled only while at least one
            // row is selected.
            butResetDefault.Sensitive = butDisable.Sensitive = tvShortcuts.Selection.GetSelectedRows().Length > 0;
        }

        /// <summary>
        /// For each selected row, the Shortcut is set to Disable with no key or modifier, and all
        /// four columns are rewritten from it. Rows whose column 3 (SHORTCUT_VALUE) holds no
        /// Shortcut are skipped.
        /// </summary>
        void OnDisableClicked(object sender, System.EventArgs args)
        {
            tvShortcuts.Selection.SelectedForeach(
                (model, _, iter) =>
                {
                    if (model.GetValue(iter, 3) is not Shortcut shortcut)
                    {
                        return;
                    }

                    shortcut.Mode = ShortcutMappingMode.Disable;
                    shortcut.Modifier = 0;
                    shortcut.Key = 0;

                    model.SetValues(iter, shortcut.Text, shortcut.Mode.GetEnumText(), shortcut.GetKeysString(), shortcut);

                    isModified = true;
                });
        }

        void OnDisableAllClicked(object sender, System.EventArgs args)
        {
            ShortcutManager.DisableAllShortcuts();
            isModified = true;

            LoadDataInControls();
        }

        void OnResetDefaultClicked(object sender, System.EventArgs args)
        {
            tvShortcuts.Selection.SelectedForeach(
                (model, _, iter) =>
                {
                    if (model.GetValue(iter, 3) is not Shortcut shortcut)
                    {
                        return;
                    }

                    Shortcut defaultShortcut = ShortcutManager.GetDefaultShortcut(shortcut.Name);
                    // && binds tighter than ||, so a row is skipped when it has no default, or
                    // when its key, modifier and mode already all equal the default.
                    if (defaultShortcut == null || defaultShortcut.Key == shortcut.Key && defaultShortcut.Modifier == shortcut.Modifier
                        && defaultShortcut.Mode == shortcut.Mode)
                    {
                        return;
                    }

                    shortcut.Mode = defaultShortcut.Mode;
                    shortcut.Modifier = defaultShortcut.Modifier;
                    shortcut.Key = defaultShortcut.Key;

                    model.SetValues(iter, shortcut.Text, shortcut.Mode.GetEnumText(), shortcut.GetKeysString(), shortcut);

                    isModified = true;
                });
        }

        void OnModeChange(object sender, ChangedArgs args)
        {
            // For a combo cell change, Args[0] is the edited row's path string and Args[1] the
            // iterator of the chosen item in the mode store. If either is missing, the handler
            // changes nothing.
            if (((object[])args.Args)[1] is not TreeIter selectedIter)
            {
                return;
            }

            if (!tvShortcuts.Model.GetIter(out TreeIter iter, new(((object[])args.Args)[0] as string)))
            {
                return;
            }

            if (tvShortcuts.Model.GetValue(iter, SHORTCUT_VALUE) is not Shortcut shortcut)
            {
                return;
            }

            // Column 1 of the mode store holds the enum value itself, so the cast yields the
            // chosen mode. Only the row's mode text column is refreshed.
            var selectedMode = (ShortcutMappingMode)storeShortcutMode.GetValue(selectedIter, MODE_TEXT_VALUE);

            shortcut.Mode = selectedMode;

            tvShortcuts.Model.SetValue(iter, MODE_TEXT_VALUE, selectedMode.GetEnumText());
            isModified = true;
        }

        void OnAccelEdit(object sender, AccelEditedArgs args)
        {
            if (!tvShortcuts.Model.GetIter(out TreeIter iter, new(args.PathString)))
            {
                return;
            }

            // Key combinations GTK does not accept as accelerators are ignored and leave the
            // shortcut as it was.
            if (!Accelerator.Valid(args.AccelKey, args.AccelMods))
            {
                return;
            }

            if (tvShortcuts.Model.GetValue(iter, SHORTCUT_VALUE) is not Shortcut shortcut)
            {
                return;
            }

            Shortcut existingShortcut = ShortcutManager.FindShortcutByKeys((Gdk.Key)args.AccelKey, args.AccelMods);

            // A match with the same Name is the shortcut being edited and needs no prompt. If the
            // user declines the override, nothing changes.
            if (existingShortcut != null && existingShortcut.Name != shortcut.Name)
            {
                if (!UIService.ShowConfirmationMessage(string.Format(MsgResources.ThisShortcutIsAlreadyUsedForXDoYouWantToOverrideThisShortcut, existingShortcut.Text), false, System.Windows.Forms.MessageBoxIcon.Warning))
                {
                    return;
                }

                // The other shortcut loses its keys but keeps its mode. The Foreach returns true
                // on that shortcut's row, which stops the walk once its key label is blanked.
                existingShortcut.Modifier = 0;
                existingShortcut.Key = 0;

                tvShortcuts.Model.Foreach(
                    (m, _, i) =>
                    {
                        if (m.GetValue(i, SHORTCUT_VALUE) != existingShortcut)
                        {
                            return false;
                        }

                        m.SetValue(i, ACCEL_TEXT_VALUE, string.Empty);
                        return true;
                    });
            }


            shortcut.Modifier = args.AccelMods;
            shortcut.Key = (Gdk.Key)args.AccelKey;

            // The iterator is looked up again from the path because the conflict handling above
            // may have changed the model.
            if (!tvShortcuts.Model.GetIter(out iter, new(args.PathString)))
            {
                return;
            }

            tvShortcuts.Model.SetValue(iter, ACCEL_TEXT_VALUE, ShortcutManager.GetKeysLabel((Gdk.Key)args.AccelKey, args.AccelMods));
            isModified = true;
        }

        /// <summary>
        /// Clearing removes the key and modifier but keeps the mode, and blanks only the key label
        /// column.
        /// </summary>
        void OnAccelClear(object sender, AccelClearedArgs args)
        {
            if (!tvShortcuts.Model.GetIter(out TreeIter iter, new(args.PathString)))
            {
                return;
            }

            if (tvShortcuts.Model.GetValue(iter, SHORTCUT_VALUE) is not Shortcut shortcut)
            {
                return;
            }

            shortcut.Modifier = 0;
            shortcut.Key = 0;

            tvShortcuts.Model.SetValue(iter, ACCEL_TEXT_VALUE, string.Empty);
            isModified = true;
        }
    }
}
