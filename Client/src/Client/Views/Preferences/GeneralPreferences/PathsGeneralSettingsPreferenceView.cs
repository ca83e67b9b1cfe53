/*
 * Builds the paths settings page, with file chooser buttons for the Winbox executable and the
 * Linux PKCS library. The constructor loads each stored path with its file filter, and Save copies
 * each chooser's current filename back into the matching option.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Preferences.GeneralPreferences {
    public partial class PathsGeneralSettingsPreferenceView : BasePreferencesView, ISettingPage {
        [Builder.Object] private readonly FileChooserButton butWinBoxPath;
        [Builder.Object] private readonly FileChooserButton butPKCSLibPath;
        [Builder.Object] private readonly Grid gridApplicationInstallationPath;
        [Builder.Object] private readonly Grid gridPaths;
        [Builder.Object] private readonly Grid gridAdvanced;
        
        [Builder.Object] private readonly Label lblWinbox;

        public PathsGeneralSettingsPreferenceView() : this(BuilderHelper.CreateBuilder()) { }

        private PathsGeneralSettingsPreferenceView(Builder builder) : base(builder.GetRawOwnedObject(nameof(PathsGeneralSettingsPreferenceView))) {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "Paths";
            Title = UIResources.lblPaths;
            // Assigned after Translate, so this fixed text is what the label shows.
            lblWinbox.Text = "MikroTik Winbox";

            // Each chooser opens on its stored path, filtered by the given filter constant.
            LoadFileChooser(butWinBoxPath, OptionManager.Options.WinboxAddOnExecutablePath, FilterConsts.NO_EXTENSION_FILTER);
            LoadFileChooser(butPKCSLibPath, OptionManager.Options.Terminal.SmartCardPKCSProviderLibNameLinux, FilterConsts.LINUX_LIBRARY_FILTER);
            
        }

        public bool Save() {
            // Saves the filenames the choosers hold at save time.
            OptionManager.Options.WinboxAddOnExecutablePath = butWinBoxPath.Filename;
            OptionManager.Options.Terminal.SmartCardPKCSProviderLibNameLinux = butPKCSLibPath.Filename;
            return true;
        }
    }
}
