/*
 * Maps key presses in the main window to named actions. The static constructor builds the built-in
 * shortcut list first. It then lays the saved option definitions over that list by name, setting
 * key, modifier and mode, and SaveShortcuts writes the list back to the options in GTK accelerator
 * text form. A key press goes from HandleKeyPressed through ProcessKeys, which normalizes the key
 * value and modifier state, into FindShortcutByKeys. The matched shortcut's Execute result becomes
 * the event's return value. Both lists are static state shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Objects;
using Client.SessionTools;
using Client.Views;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Key = Gdk.Key;

namespace Client.Managers
{
    public static class ShortcutManager
    {
        #region Static Properties and Vars
        /// <summary>
        /// Reference copies of the built-in shortcuts. Shortcuts holds separate instances built
        /// from these, so rebinding entries in Shortcuts leaves this list intact as the source for
        /// GetDefaultShortcut.
        /// </summary>
        private static List<Shortcut> defaultShortcuts = new();
        /// <summary>
        /// The live list that key lookup and saving read. List order decides which entry wins when
        /// two share a key and modifier set, because FindShortcutByKeys takes the first match.
        /// </summary>
        public static List<Shortcut> Shortcuts = new();

        #endregion

        #region Constants

        /// <summary>
        /// Modifier names of the older saved text form, such as "Ctrl+Shift+B", which
        /// ShortcutToKeys recognizes alongside the GTK accelerator form.
        /// </summary>
        private const string LegacyShift = "Shift";
        private const string LegacyControl = "Ctrl";
        private const string LegacyAlt = "Alt";

        #endregion

        #region Constructor

        static ShortcutManager()
        {
            // Order matters here: LoadSavedShortcuts looks up each saved definition by name in
            // Shortcuts, so without the defaults loaded first every saved setting would be
            // dropped.
            LoadDefaultShortcuts();
            LoadSavedShortcuts();
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// By pass the type of session tool check as the shortcut is the only way to know permission
        /// </summary>
        public static bool CanExecuteShortcutMacro(ConnectionEngine engine, Connection connection, Connection sessionTool)
        {
            // Each check below can only refuse, so reaching the end means none of the blocking
            // conditions held.
            if (connection == null || sessionTool == null) return false;

            // A macro that types $USERNAME$ or $PASSWORD$ would reveal that value, so it is
            // refused when the user lacks the matching copy right on the connection. A null macro
            // skips both checks.
            if (sessionTool.Events.AfterConnectionTypingMacro != null)
                if (sessionTool.Events.AfterConnectionTypingMacro.Contains("$USERNAME$") && !engine.Security.CanCopyUserName(connection))
                    return false;

            if (sessionTool.Events.AfterConnectionTypingMacro != null)
                if (sessionTool.Events.AfterConnectionTypingMacro.Contains("$PASSWORD$") && !engine.Security.CanCopyPassword(connection))
                    return false;

            // Putty connections that use shared credentials are refused, except when
            // CredentialConnectionID equals this one fixed identifier.
            if (connection.CredentialConnectionID != "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE")
                if (connection.ConnectionType == ConnectionType.Putty 
                    && connection.Credentials is { CredentialType: Daldevel.RemoteDesktopManager.CredentialResolverConnectionType.Shared })
                    return false;

            return true;
        }

        public static void HandleKeyPressed(KeyPressEventArgs args)
        {
            // Returning without setting RetVal leaves the event to normal GTK handling, so no
            // shortcut fires while input grabbing is off or the lock is active.
            if (!OptionManager.Options.GrabInput || LockService.IsLocked)
                return;
            
            // True tells GTK the key press was consumed and stops further handling of it. False
            // lets the press continue to the focused widget.
            args.RetVal = ProcessKeys(args.Event);
        }

        public static void DisableAllShortcuts()
        {
            foreach (var shortcut in Shortcuts)
            {
                // Clearing Key to 0 is what actually stops a match, because FindShortcutByKeys
                // skips entries whose key is not positive.
                shortcut.Mode = Daldevel.RemoteDesktopManager.ShortcutMappingMode.Off;
                shortcut.Key = 0;
                shortcut.Modifier = ModifierType.None;
            }
        }

        public static Shortcut? FindShortcutByKeys(Key key, ModifierType modifier)
        {
            // A zero key, as left by a cleared shortcut or a failed parse, never matches, so
            // unbound entries cannot fire.
            if (key <= 0)
                return null;

            // Modifiers must match exactly. For example, Ctrl+Shift+B finds copyPassword but not
            // clipboardUserName, which is bound to Ctrl+B.
            return Shortcuts.FirstOrDefault(s => s.Key > 0 && s.Key == key && s.Modifier == modifier);
        }

        public static void LoadDefaultShortcuts()
        {
            // Both lists are reset, so calling this again throws away any saved or edited bindings
            // held in Shortcuts.
            defaultShortcuts.Clear();
            Shortcuts.Clear();

            // Letter keys use the upper-case Gdk key because ProcessKeys upper-cases the pressed
            // key value before lookup.
            defaultShortcuts.Add(new Shortcut("quickSearch", UIResources.mnuQuickSearch + "...", Key.space, ModifierType.ControlMask, ActionStateManager.QuickSearchState));
            defaultShortcuts.Add(new Shortcut("advancedSearch", $"{UIResources.mnuAdvancedSearch}...", Key.F11, ModifierType.None, ActionStateManager.AdvancedSearchState));
            defaultShortcuts.Add(new Shortcut("addCredential", UIResources.mnuAddCredential, Key.N, ModifierType.ShiftMask | ModifierType.Mod1Mask, ActionStateManager.AddCredentialState));
            defaultShortcuts.Add(new Shortcut("addGroup", UIResources.mnuAddGroup, Key.N, ModifierType.ControlMask | ModifierType.ShiftMask, ActionStateManager.AddGroupState));
            defaultShortcuts.Add(new Shortcut("addDataEntry", UIResources.mnuAddDataEntry, Key.I, ModifierType.ControlMask, ActionStateManager.AddDataEntryState));
            defaultShortcuts.Add(new Shortcut("addEntry", UIResources.mnuAddEntry, Key.Insert, ModifierType.None, ActionStateManager.AddEntryState));
            // A few entries pass ShortcutMappingMode.All explicitly; the rest take the Shortcut
            // constructor's default mode.
            defaultShortcuts.Add(new Shortcut("changeDataSource", UIResources.mnuChangeDataSource, Key.S, ModifierType.ControlMask | ModifierType.ShiftMask, DataSourceManager.SelectDataSource, Daldevel.RemoteDesktopManager.ShortcutMappingMode.All));

            // Entries built with only a name, label and StateChangedCondition have no key. They
            // never match a key press unless a saved definition binds one in LoadSavedShortcuts.
            defaultShortcuts.Add(new Shortcut("clipboardCopy", $"{UIResources.lblClipboard} - {UIResources.lblCopy}", StateChangedCondition: ActionStateManager.ClipboardCopyState));
            defaultShortcuts.Add(new Shortcut("copyPassword", $"{UIResources.lblClipboard} - {UIResources.lblCopyPassword}", Key.B, ModifierType.ControlMask | ModifierType.ShiftMask, ActionStateManager.ClipboardPasswordState));
            defaultShortcuts.Add(new Shortcut("clipboardUserName", $"{UIResources.lblClipboard} - {UIResources.mnuClipboardUserName}", Key.B, ModifierType.ControlMask, ActionStateManager.ClipboardUserNameState));
            defaultShortcuts.Add(new Shortcut("clipBoardHost", $"{UIResources.lblClipboard} - {UIResources.mnuClipboardHost}", Key.H, ModifierType.ControlMask, ActionStateManager.ClipboardHostState));
            defaultShortcuts.Add(new Shortcut("clipboardUrl", $"{UIResources.lblClipboard} - {UIResources.mnuClipboardUrl}", Key.H, ModifierType.ControlMask | ModifierType.ShiftMask, ActionStateManager.ClipboardUrlState));
            defaultShortcuts.Add(new Shortcut("clipboardDomain", $"{UIResources.lblClipboard} - {UIResources.mnuClipboardDomain}", Key.B, ModifierType.Mod1Mask | ModifierType.ControlMask, ActionStateManager.ClipboardDomainState));

            defaultShortcuts.Add(new Shortcut("delete", UIResources.lblDelete, Key.Delete, ModifierType.ControlMask, ActionStateManager.DeleteConnectionState));
            defaultShortcuts.Add(new Shortcut("duplicateConnection", $"{UIResources.mnuDuplicateConnnection}", Key.D, ModifierType.ControlMask, ActionStateManager.CloneConnectionState));
            defaultShortcuts.Add(new Shortcut("editConnection", $"{UIResources.mnuEditConnection}", Key.E, ModifierType.ControlMask ,ActionStateManager.EditConnectionState));

            defaultShortcuts.Add(new Shortcut("exportSelection", $"{UIResources.mnuExportRDMConnection}...", StateChangedCondition: ActionStateManager.ExportSelectionState));
            defaultShortcuts.Add(new Shortcut("exportAsRemoteDesktopFile", $"{UIResources.mnuExportRDPConnection}...", StateChangedCondition: ActionStateManager.ExportRDPState));
            // F5 alone and Ctrl+F5 both run RefreshState. They are separate entries because
            // FindShortcutByKeys treats different modifiers as distinct.
            defaultShortcuts.Add(new Shortcut("forceRefresh", UIResources.mnuForceRefresh, Key.F5, ModifierType.ControlMask, ActionStateManager.RefreshState));
            defaultShortcuts.Add(new Shortcut("onlineHelp", UIResources.lblOnlineHelp, Key.F1, ModifierType.None, ActionStateManager.HelpOnlineState));
            defaultShortcuts.Add(new Shortcut("importConnection", $"{UIResources.mnuImportConnection}...", Key.I, ModifierType.ControlMask | ModifierType.ShiftMask, ActionStateManager.ImportConnectionState, Daldevel.RemoteDesktopManager.ShortcutMappingMode.All));
            defaultShortcuts.Add(new Shortcut("openEmbeddedConnection", $"{UIResources.mnuOpenEmbeddedConnection}", Key.Return, ModifierType.ControlMask, ActionStateManager.OpenEmbeddedState, Daldevel.RemoteDesktopManager.ShortcutMappingMode.All));
            defaultShortcuts.Add(new Shortcut("openExternalConnection", $"{UIResources.mnuOpenExternalConnection}", Key.Return, ModifierType.ShiftMask, ActionStateManager.OpenExternalState,Daldevel.RemoteDesktopManager.ShortcutMappingMode.All));
            defaultShortcuts.Add(new Shortcut("openFullScreenConnection", $"{UIResources.mnuOpenFullScreenConnection}", Key.Return, ModifierType.Mod1Mask, ActionStateManager.OpenFullscreenState,Daldevel.RemoteDesktopManager.ShortcutMappingMode.All));

            defaultShortcuts.Add(new Shortcut("clipboardPaste", $"{UIResources.lblClipboard} - {UIResources.lblPaste}", StateChangedCondition: ActionStateManager.ClipboardPasteState));
            defaultShortcuts.Add(new Shortcut("quickConnect", UIResources.lblQuickConnect, Key.Q, ModifierType.ControlMask | ModifierType.Mod1Mask, ActionStateManager.ShowQuickConnectState));
            defaultShortcuts.Add(new Shortcut("refresh", UIResources.lblRefresh, Key.F5, ModifierType.None, ActionStateManager.RefreshState));
            defaultShortcuts.Add(new Shortcut("renameConnection", UIResources.lblRename, Key.F2, ModifierType.None, ActionStateManager.RenameConnectionState));
            // Layout toggles and view-mode switches are given as lambdas, so UIManager.FrmMain and
            // UIManager are read when the shortcut runs, not when this list is built.
            defaultShortcuts.Add(new Shortcut("layoutLeftPane", UIResources.lblNavigationPane, Key.F8, ModifierType.ControlMask | ModifierType.ShiftMask, () => UIManager.FrmMain.ToggleNavigation()));
            defaultShortcuts.Add(new Shortcut("layoutHeaderPane", UIResources.gbTabBar, Key.F11, ModifierType.ControlMask | ModifierType.ShiftMask, () => UIManager.FrmMain.ToggleMenu()));
            defaultShortcuts.Add(new Shortcut("layoutStatusBar", UIResources.gbStatusBar, Key.F7, ModifierType.ControlMask | ModifierType.ShiftMask, () => UIManager.FrmMain.ToggleStatusBar()));
            defaultShortcuts.Add(new Shortcut("viewPassword", $"{UIResources.lblViewPassword}", Key.P, ModifierType.ControlMask, ActionStateManager.ViewPasswordState));
            defaultShortcuts.Add(new Shortcut("vaultViewMode", UIResources.lblVault, Key.F6, ModifierType.None, () => UIManager.ViewMode = ViewMode.Vault));
            defaultShortcuts.Add(new Shortcut("myVaultViewMode", UIResources.gbUserVault, Key.F7, ModifierType.None, () => UIManager.ViewMode = ViewMode.MyVault));
            defaultShortcuts.Add(new Shortcut("openedConnectionViewMode", UIResources.lblOpenedConnections, Key.F8, ModifierType.None, () => UIManager.ViewMode = ViewMode.OpenedConnections));
            defaultShortcuts.Add(new Shortcut("favoriteViewMode", UIResources.lblFavorites, Key.F9, ModifierType.None, () => UIManager.ViewMode = ViewMode.FavoriteConnections));
            defaultShortcuts.Add(new Shortcut("executeCommandFromPalette", UIResources.mnuExecuteCommandFromPalette, Key.P, ModifierType.ControlMask | ModifierType.ShiftMask, ActionManager.ShowTerminalCommandPalette));
            // Shortcuts gets a newly constructed Shortcut for each default, in the same order, so
            // later edits change those objects and not the templates.
            defaultShortcuts.ForEach(s => Shortcuts.Add(new Shortcut(s)));
        }

        public static void SaveShortcuts()
        {
            // One definition per current shortcut, in list order, with the key stored as a GTK
            // accelerator name. This method only assigns the option property.
            var shortcutDefinitions = new List<Daldevel.RemoteDesktopManager.Business.Options.ShortcutDefinition>();

            foreach (var shortcut in Shortcuts)
            {
                var sd = new Daldevel.RemoteDesktopManager.Business.Options.ShortcutDefinition
                {
                    Mode = shortcut.Mode,
                    Shortcut = shortcut.GetAcceleratorName(),
                    Name = shortcut.Name
                };
                shortcutDefinitions.Add(sd);
            }

            OptionManager.Options.ShortcutDefinitions = shortcutDefinitions.ToArray();
        }

        public static Shortcut? GetDefaultShortcut(string shortcutName)
        {
            // Searches the templates rather than the live list, so the result keeps its built-in
            // key after the user rebinds it. The result is null when no name matches.
            return defaultShortcuts.FirstOrDefault(s => s.Name == shortcutName, null);
        }

        public static bool IsContentFocused()
        {
            // A non-dashboard embedded view counts only while it holds a connection result and
            // reports focused content.
            if (EmbeddedViewManager.CurrentEmbeddedView != null && 
                EmbeddedViewManager.CurrentEmbeddedView is not EmbeddedDashboardView &&
                EmbeddedViewManager.CurrentEmbeddedView.ConnectionResult != null &&
                EmbeddedViewManager.CurrentEmbeddedView.IsContentFocused())
                return true;

            // This fallback lets an RDP view or a web browser view with focused content count even
            // without the connection result checked above.
            return IsRDPFocused() || IsWebBrowserFocused();
        }

        public static string GetKeysLabel(Key key, ModifierType modifier = 0)
        {
            // Key 0 means unbound, so the method returns an empty label instead of asking GTK to
            // name that key.
            if (key == 0)
                return string.Empty;

            return global::Gtk.Accelerator.GetLabel((uint)key, modifier);
        }

        public static string GetAcceleratorName(Key key, ModifierType modifier)
        {
            return global::Gtk.Accelerator.Name((uint)key, modifier);
        }
        #endregion

        #region Private/Internal Methods
        private static void LoadSavedShortcuts()
        {
            // Each saved definition whose text parses is applied to the live shortcut with the
            // same name. Unparsable text, and names with no built-in entry, are ignored, and those
            // shortcuts keep their defaults.
            foreach(var definition in OptionManager.Options.ShortcutDefinitions)
            {
                Key convertedKey;
                ModifierType convertedModifier;
                if (ShortcutToKeys(definition.Shortcut, out convertedKey, out convertedModifier))
                {
                    Shortcut? defaultShortcut = Shortcuts.Find(s => s.Name == definition.Name);
                    if (defaultShortcut != null)
                    {
                        defaultShortcut.Key = convertedKey;
                        defaultShortcut.Modifier = convertedModifier;
                        defaultShortcut.Mode = definition.Mode;
                    }
                }
            }
        }

        private static bool ShortcutToKeys(string shortcut, out Key key, out ModifierType modifier)
        {
            // On any failure the method returns false with key and modifier both 0, so the caller
            // keeps the existing binding.
            key = 0;
            modifier = 0;

            if (string.IsNullOrEmpty(shortcut))
                return false;

            // Any of "Shift+", "Ctrl+" or "Alt+" selects the older form. GTK accelerator names
            // write modifiers in angle brackets instead, as in "<Control><Shift>b".
            if (shortcut.Contains($"{LegacyShift}+") || shortcut.Contains($"{LegacyControl}+") || shortcut.Contains($"{LegacyAlt}+"))
            {
                string[] parts = shortcut.Split('+');
                // Every part except the last must be a modifier name. For "Ctrl+Shift+B" this
                // gives ControlMask|ShiftMask and then Key.B, while "Ctrl++" splits into "Ctrl",
                // "" and "" and fails on the empty middle part.
                for (int i=0; i<(parts.Length-1);i++)
                {
                    switch (parts[i])
                    {
                        case LegacyShift:
                            modifier |= ModifierType.ShiftMask;
                            break;
                        case LegacyControl:
                            modifier |= ModifierType.ControlMask;
                            break;
                        case LegacyAlt:
                            modifier |= ModifierType.Mod1Mask;
                            break;
                        default:
                            // An unknown part fails the parse, so the shortcut keeps its default.
                            modifier = 0;
                            return false;
                    }
                }
                // Enum.TryParse is case-sensitive by default, so the last part must match a
                // Gdk.Key member name exactly.
                return Enum.TryParse(parts[parts.Length - 1], out key);
            }
            else
            {
                // An unparsable string yields key value 0, which is treated as failure.
                global::Gtk.Accelerator.Parse(shortcut, out var keyVal, out modifier);
                key = (Key)keyVal;
                return keyVal != 0; // Check if parsing was successful
            }
        }

        private static bool ProcessKeys(EventKey evnt)
        {
            // Presses that GTK does not accept as an accelerator, such as a bare modifier key, are
            // rejected before lookup.
            if (!global::Gtk.Accelerator.Valid(evnt.KeyValue, evnt.State))
                return false;

            // Only Shift, Control and Alt (Mod1) are kept from the state, so lock keys such as
            // Caps Lock do not block a match. Upper-casing lets Ctrl+b find Key.B, and when no
            // shortcut matches the result is false.
            return FindShortcutByKeys((Key)Keyval.ToUpper(evnt.KeyValue), evnt.State & (ModifierType.ShiftMask | ModifierType.ControlMask | ModifierType.Mod1Mask))?.Execute(EngineCurrencyManager.CurrentUIEngine, UIManager.FrmMain) ?? false;
        }

        private static bool IsWebBrowserFocused()
        {
            if (EmbeddedViewManager.CurrentEmbeddedView == null)
                return false;

            // Only web browser views count here; other view types are covered by IsRDPFocused or
            // by the first test in IsContentFocused.
            if (EmbeddedViewManager.CurrentEmbeddedView is not EmbeddedWebBrowserView)
                return false;

            return EmbeddedViewManager.CurrentEmbeddedView.IsContentFocused();
        }

        private static bool IsRDPFocused()
        {
            if (EmbeddedViewManager.CurrentEmbeddedView == null)
                return false;

            return EmbeddedViewManager.CurrentEmbeddedView.IsRDP && EmbeddedViewManager.CurrentEmbeddedView.IsContentFocused();
        }
        #endregion
    }
}
