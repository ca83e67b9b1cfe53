/*
 * Lists every keyboard shortcut in a sortable table and lets the user edit one, disable all or
 * restore the defaults, and also turn off the menu bar accelerator key. Edits go straight to
 * ShortcutManager, and isModified records that any happened, so Save persists the shortcuts and
 * warns about a restart only then. Each change reloads the whole table from
 * ShortcutManager.Shortcuts.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Interfaces;
using Client.Managers;
using Client.Objects;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public class KeyboardUserInterfacePreferencesView : BasePreferencesView, ISettingPage
    {
        // TreeView column indexes

        private const int NAME_VALUE = 0;

        /// <summary>
        /// Column 2 holds the Shortcut object itself, while columns 1 and 3 hold the display
        /// strings for the keys and the mode.
        /// </summary>
        private const int SHORTCUT_VALUE = 2;

        #region Widgets

#pragma warning disable CS0649, IDE0044
        [UI] private readonly ListStore storeShortcuts;
        [UI] private readonly TreeView tvShortcuts;
        [UI] private readonly TreeModelSort sortedModel;
        [UI] private readonly CheckButton chkDisableMenuAccel;
#pragma warning restore CS0649

        #endregion Widgets

        private bool isModified;

        public KeyboardUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private KeyboardUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject(nameof(KeyboardUserInterfacePreferencesView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "keyboard";
            Title = UIResources.lblKeyboard;

            //MenuBarAccel
            Settings.Default.ResetProperty("gtk-menu-bar-accel");
            // The GTK setting is reset first so the label shows the default accelerator, even if
            // it was blanked when an earlier view was built with the option on.
            chkDisableMenuAccel.Label = string.Format(chkDisableMenuAccel.Label, Settings.Default.MenuBarAccel);
            if (OptionManager.Options.DisableMenuBarAccelKey)
            {
                // Only the option read at construction affects the live setting; Save stores the
                // check box but does not touch MenuBarAccel.
                Settings.Default.MenuBarAccel = string.Empty; // Disable accelerators for the pull-down menus
            }

            LoadDataInControls();
        }

        private List<Client.Objects.Shortcut> initialShortcuts = new List<Client.Objects.Shortcut>();

        private Client.Objects.Shortcut SelectedShortcut
        {
            get
            {
                // The selection iterator belongs to the sorted model, so the value is read through
                // sortedModel rather than storeShortcuts.
                if (tvShortcuts.Selection.GetSelected(out TreeIter iter))
                {
                    return (Client.Objects.Shortcut)sortedModel.GetValue(iter, SHORTCUT_VALUE);
                }
                return null;
            }
        }

        public bool Save()
        {
            OptionManager.Options.DisableMenuBarAccelKey = chkDisableMenuAccel.Active;

            // The menu accelerator option is stored on every save, but shortcuts are written only
            // when something changed.
            if (!isModified)
            {
                return true;
            }

            ShortcutManager.SaveShortcuts();

            UIService.ShowWarningMessage(MsgResources.ChangesWillOnlyBeAppliedAfterRestart);

            return true;
        }

        private void LoadDataInControls()
        {
            chkDisableMenuAccel.Active = OptionManager.Options.DisableMenuBarAccelKey;

            storeShortcuts.Clear();

            foreach (var shortcut in ShortcutManager.Shortcuts)
            {
                // Key text is shortened for display; for example, "Control_L" becomes "Ctrl".
                storeShortcuts.AppendValues(shortcut.Text, shortcut.GetKeysString().Replace("Control", "Ctrl").Replace("_L", ""), shortcut, LocalizationManager.GetEnumText(shortcut.Mode));
            }

            sortedModel.SetSortColumnId(NAME_VALUE, SortType.Ascending);
        }

        private void OnShortcutActivated(object sender, RowActivatedArgs args)
        {
            if (SelectedShortcut is null)
            {
                return;
            }

            var window = new EditShortcutWindow(SelectedShortcut);
            var response = window.Run();
            if ((int)ResponseType.Ok == response)
            {
                // Once set, isModified stays true, so a later dialog with no changes cannot clear
                // it.
                if (!isModified)
                {
                    isModified = window.IsModified;
                }
                LoadDataInControls();
            }
            // The window is disposed whatever the response.
            window.Dispose();
        }

        private void OnDisableAllClicked(object sender, EventArgs args)
        {
            ShortcutManager.DisableAllShortcuts();
            // Marked modified unconditionally, even if every shortcut was already disabled.
            isModified = true;
            LoadDataInControls();
        }

        private void OnResetDefaultClicked(object sender, EventArgs args)
        {
            ShortcutManager.LoadDefaultShortcuts();
            isModified = true;
            LoadDataInControls();
        }
    }
}
