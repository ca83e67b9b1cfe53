/*
 * Builds the "others" preferences page, which covers the VNC screen display mode, the terminal
 * emulator and the web browser extension mode. The constructor fills each combo box from the
 * current settings and preselects the stored value. Save checks the chosen terminal and then
 * writes the three selections back: the VNC mode and the terminal go to OptionManager.Options, and
 * the extension mode goes to a shared setting.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client.Utils;
using Services.Helpers;
using System.IO;
using Gtk;
using Action = System.Action;
using UserEntity = Daldevel.RemoteDesktopManager.Business.Entities.UserEntity;

namespace Client.Views.Preferences.SessionTypePreferences
{
    public class OthersSessionTypePreferencesView : BasePreferencesView, Interfaces.ISettingPage
    {
        [Builder.Object] private readonly ComboBox cbScreenDisplay;
        [Builder.Object] private readonly ComboBox cbTerminalEmulator;
        [Builder.Object] private readonly ComboBox cbWebBrowserExtensionMode;

        [Builder.Object] private readonly ListStore screenDisplayStore;
        [Builder.Object] private readonly ListStore terminalEmulatorStore;

        public OthersSessionTypePreferencesView()
            : this(BuilderHelper.CreateBuilder())
        {
        }
        
        private OthersSessionTypePreferencesView(global::Gtk.Builder builder) : base(builder.GetRawOwnedObject("OthersSessionTypePreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "others";
            Title = UIResources.lblOthers;

            // Each row gets the localized text in column 0 and the enum value in column 1; Save
            // reads column 1 back, so this column order must match the layout's store.
            EnumHelper.EachLocalizedValue<VNCSelectDisplayMode>((screenDisplayMode, value) =>
            {
                TreeIter iter = screenDisplayStore.AppendValues(value, screenDisplayMode);

                if (screenDisplayMode == OptionManager.Options.DefaultVNCSelectDisplayMode)
                {
                    cbScreenDisplay.SetActiveIter(iter);
                }
            }, new[] { VNCSelectDisplayMode.Fullscreen, VNCSelectDisplayMode.SelectDisplay });

            // Terminal discovery is guarded so that a failure is only logged silently; the page
            // still opens, possibly with an empty or partial terminal list.
            try
            {
                foreach (string terminalEmulator in TerminalHelper.GetAvailableTerminalEmulators())
                {
                    terminalEmulatorStore.AppendValues(terminalEmulator);
                }

                // With no stored terminal, the helper's first emulator is selected. Otherwise only
                // the file name is matched, so a stored "/usr/bin/xterm" selects the "xterm"
                // entry.
                if (string.IsNullOrEmpty(OptionManager.Options.DefaultTerminalEmulator))
                {
                    WidgetUtils.SelectValue(cbTerminalEmulator, TerminalHelper.GetFirstTerminalEmulator());
                }
                else
                {
                    WidgetUtils.SelectValue(cbTerminalEmulator, Path.GetFileName(OptionManager.Options.DefaultTerminalEmulator));
                }
            }
            catch(Exception error)
            {
                LogManager.LogSilentError(error);
            }

            // The extension mode is read per current user from shared settings, and the predicate
            // marks the entry equal to that value.
            UserEntity user = EngineCurrencyManager.CurrentUIEngine.Context.User.UserEntity;
            WidgetUtils.PopulateLocalized(cbWebBrowserExtensionMode, mode => mode == SharedSettingsManager.GetValue<WebBrowserExtensionMode>("WebBrowserExtensionMode", user), new[] { WebBrowserExtensionMode.Default });
        }

        public bool Save()
        {
            string selectedTerminalEmulator = WidgetUtils.GetSelectedValue<string>(cbTerminalEmulator);
            // Save stops and returns false only when three things hold: a terminal is selected, no
            // command path is found for it, and the user declines the warning. An empty selection
            // skips the check.
            if (!string.IsNullOrEmpty(selectedTerminalEmulator) && 
                TerminalHelper.GetCommandPaths(selectedTerminalEmulator).IsNullOrEmpty() && 
                !UIManager.ShowConfirmationMessage(
                    string.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, selectedTerminalEmulator) + "\n\n" +
                    MsgResources.DoYouWantToContinue, icon: System.Windows.Forms.MessageBoxIcon.Warning))
            {
                return false;
            }

            // The VNC mode is overwritten only if an entry is active; otherwise the previous
            // option stays.
            if (cbScreenDisplay.GetActiveIter(out TreeIter iter))
            {
                OptionManager.Options.DefaultVNCSelectDisplayMode = (VNCSelectDisplayMode)screenDisplayStore.GetValue(iter, 1);
            }

            // The stored value becomes the selected entry's name as listed in the store, replacing
            // any full path that was stored before.
            OptionManager.Options.DefaultTerminalEmulator = WidgetUtils.GetSelectedValue<string>(cbTerminalEmulator);
            SharedSettingsManager.CreateSetting("WebBrowserExtensionMode", WidgetUtils.GetSelectedValue<WebBrowserExtensionMode>(cbWebBrowserExtensionMode));
            return true;
        }

        /// <summary>
        /// Walks the terminal rows and selects the first name with a nonempty command path list;
        /// returning true from the callback stops the walk at that row.
        /// </summary>
        private void SetDefaultTerminalApplication()
        {
            this.cbTerminalEmulator.Model.Foreach((model, path, iter) =>
            {
                var name = (string)model.GetValue(iter, 0);

                if (TerminalHelper.GetCommandPaths(name).IsNullOrEmpty())
                    return false;

                WidgetUtils.SelectValue(this.cbTerminalEmulator, name);

                return true;
            });
        }
    }
}
