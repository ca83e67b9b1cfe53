/*
 * Builds the Others preferences page from a Gtk builder layout and moves three defaults between
 * its widgets and stored settings. The VNC display-selection mode and the terminal emulator live
 * in OptionManager.Options, while the web browser extension mode is a shared setting read for the
 * current user. The constructor fills the combo boxes and selects the current values. Save checks
 * the terminal choice first and then writes all three back.
 */
using System;
using System.IO;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Preferences.SessionTypePreferences
{
    public class OthersSessionTypePreferencesView : BasePreferencesView, ISettingPage
    {
        [Builder.Object] private readonly ComboBox cbScreenDisplay;
        [Builder.Object] private readonly ComboBox cbTerminalEmulator;
        [Builder.Object] private readonly ComboBox cbWebBrowserExtensionMode;
        /// <summary>
        /// Rows hold the localized label in column 0 and the VNCSelectDisplayMode value in column
        /// 1, which Save reads back.
        /// </summary>
        [Builder.Object] private readonly ListStore screenDisplayStore;
        [Builder.Object] private readonly ListStore terminalEmulatorStore;

        public OthersSessionTypePreferencesView()
            : this(BuilderHelper.CreateBuilder())
        {
        }

        private OthersSessionTypePreferencesView(Builder builder)
            : base(builder.GetRawOwnedObject(nameof(OthersSessionTypePreferencesView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            Name = "others";
            Title = UIResources.lblOthers;

            EnumHelper.EachLocalizedValue<VNCSelectDisplayMode>(
                (screenDisplayMode, value) =>
                {
                    TreeIter iter = screenDisplayStore.AppendValues(value, screenDisplayMode);
                    // The row equal to the stored default is made active. If no row matches,
                    // nothing is selected and Save leaves the stored mode unchanged.
                    if (screenDisplayMode == OptionManager.Options.DefaultVNCSelectDisplayMode)
                    {
                        cbScreenDisplay.SetActiveIter(iter);
                    }
                },
                new[] { VNCSelectDisplayMode.Keyboard, VNCSelectDisplayMode.Windowed });

            // Errors while finding terminals are logged silently instead of thrown, so the page
            // still opens, possibly with an empty list.
            try
            {
                foreach (string terminalEmulator in global::Services.Helpers.TerminalHelper.GetAvailableTerminalEmulators())
                {
                    terminalEmulatorStore.AppendValues(terminalEmulator);
                }

                if (string.IsNullOrEmpty(OptionManager.Options.DefaultTerminalEmulator))
                {
                    cbTerminalEmulator.SetValue(global::Services.Helpers.TerminalHelper.GetFirstTerminalEmulator(), 0);
                }
                else
                {
                    // Only the file name of a stored default is matched, so a stored
                    // /usr/bin/xterm selects the entry xterm.
                    cbTerminalEmulator.SetValue(System.IO.Path.GetFileName(OptionManager.Options.DefaultTerminalEmulator), 0);
                }
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e, true);
            }

            // The extension mode is read for the current user and used to pick the active entry.
            UserEntity user = EngineCurrencyManager.CurrentUIEngine.Context.User.UserEntity;
            cbWebBrowserExtensionMode.PopulateLocalized(
                mode => mode == SharedSettingsManager.GetValue<WebBrowserExtensionMode>("WebBrowserExtensionMode", user),
                new[] { WebBrowserExtensionMode.Default });
        }

        public bool Save()
        {
            string terminalEmulator = cbTerminalEmulator.GetSelectedValue<string>(0);

            // If a terminal is chosen but no command paths are found, the user is asked to
            // confirm. Declining returns false before any option is written, so nothing on this
            // page is saved. An empty selection skips the check.
            if (!string.IsNullOrEmpty(terminalEmulator) &&
                ArrayUtils.IsNullOrEmpty(global::Services.Helpers.TerminalHelper.GetCommandPaths(terminalEmulator)) && 
                !UIManager.ShowConfirmationMessage(string.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, terminalEmulator) + "\n\n" + MsgResources.DoYouWantToContinue))
            {
                return false;
            }

            if (cbScreenDisplay.GetActiveIter(out TreeIter iter))
            {
                OptionManager.Options.DefaultVNCSelectDisplayMode = (VNCSelectDisplayMode)screenDisplayStore.GetValue(iter, 1);
            }
            OptionManager.Options.DefaultTerminalEmulator = cbTerminalEmulator.GetSelectedValue<string>(0);

            SharedSettingsManager.CreateSetting("WebBrowserExtensionMode", cbWebBrowserExtensionMode.GetSelectedValue<WebBrowserExtensionMode>(-1));

            return true;
        }

        private void SetDefaultTerminalApplication()
        {
            // Walks the emulator rows in order and selects the first one whose command paths
            // resolve. Returning true stops the Gtk Foreach and false moves to the next row, so if
            // none resolve the selection stays as it was.
            cbTerminalEmulator.Model.Foreach((model, path, iter) =>
            {
                string terminalEmulator = (string)model.GetValue(iter, 0);
                if (ArrayUtils.IsNullOrEmpty(global::Services.Helpers.TerminalHelper.GetCommandPaths(terminalEmulator)))
                {
                    return false;
                }

                cbTerminalEmulator.SetValue(terminalEmulator, 0);
                return true;
            });
        }
    }
}
