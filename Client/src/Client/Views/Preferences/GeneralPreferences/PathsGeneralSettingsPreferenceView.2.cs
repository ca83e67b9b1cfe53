/*
 * Lets the user choose paths for an add-on executable, a smart-card PKCS library, the application
 * log folder and two temporary folders. The constructor loads each chooser from the current
 * options, substituting a default directory for any empty folder option and creating the folders
 * so the choosers can point at them. Save writes the choosers back into the options. For any
 * folder still equal to its default, it stores an empty string, which the constructor will again
 * read as the default. Save always returns true.
 */
using System;
using System.IO;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.Preferences.GeneralPreferences
{
    public class PathsGeneralSettingsPreferenceView : BasePreferencesView, ISettingPage, IEngine
    {
        /// <summary>
        /// Winbox AddOn section
        /// </summary>
        [Builder.ObjectAttribute] private readonly FileChooserButton butWinBoxPath = null;

        /// <summary>
        /// Smart card section
        /// </summary>
        [Builder.ObjectAttribute] private readonly FileChooserButton butPKCSLibPath = null;

        /// <summary>
        /// Advanced section
        /// </summary>
        [Builder.ObjectAttribute] private readonly FileChooserButton butApplicationLogPath = null;
        [Builder.ObjectAttribute] private readonly FileChooserButton butTemporaryScriptFolderPath = null;
        [Builder.ObjectAttribute] private readonly FileChooserButton butTemporaryFolderPath = null;

        [Builder.ObjectAttribute] private readonly Grid gridApplicationInstallationPath = null;
        [Builder.ObjectAttribute] private readonly Grid gridPaths = null;
        [Builder.ObjectAttribute] private readonly Grid gridAdvanced = null;

        [Builder.ObjectAttribute] private readonly Label lblWinbox = null;

        public PathsGeneralSettingsPreferenceView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private PathsGeneralSettingsPreferenceView(Builder builder) : base(builder.GetRawOwnedObject("PathsGeneralSettingsPreferenceView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Name is set to a fixed untranslated string, while Title comes from localized
            // resources.
            Name = "Paths";
            Title = UIResources.lblPaths;
            lblWinbox.Text = @"MikroTik Winbox";

            WidgetUtils.LoadFileChooser(butWinBoxPath, OptionManager.Options.WinboxAddOnExecutablePath, FilterConsts.NO_EXTENSION_FILTER);
            WidgetUtils.LoadFileChooser(butPKCSLibPath, OptionManager.Options.Terminal.SmartCardPKCSProviderLibNameLinux, FilterConsts.LINUX_LIBRARY_FILTER);
            
            // An empty option falls back to a default. For example, with an empty log path option
            // the chooser shows the default log directory, and saving without changes stores an
            // empty string again.
            var logPath = OptionManager.Options.ApplicationLogPath.IsNullOrEmpty() ? FileManager.LogDefaultDirectory : OptionManager.Options.ApplicationLogPath;
            var scriptPath = OptionManager.Options.TemporaryScriptFolderPath.IsNullOrEmpty() ? FileManager.DefaultTemporaryScriptDirectory : OptionManager.Options.TemporaryScriptFolderPath;
            var tempPath = OptionManager.Options.TemporaryFolderPath.IsNullOrEmpty() ? FileManager.DefaultTempDirectory : OptionManager.Options.TemporaryFolderPath;

            // Each folder is created before the choosers are set to it. Any failure here is logged
            // silently, and the choosers are still pointed at the paths.
            try
            {
                Directory.CreateDirectory(logPath);
                Directory.CreateDirectory(scriptPath);
                Directory.CreateDirectory(tempPath);
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
            }

            butApplicationLogPath.SetCurrentFolder(logPath);
            butTemporaryScriptFolderPath.SetCurrentFolder(scriptPath);
            butTemporaryFolderPath.SetCurrentFolder(tempPath);
        }

        public bool Save()
        {
            OptionManager.Options.WinboxAddOnExecutablePath = butWinBoxPath.Filename;

            OptionManager.Options.Terminal.SmartCardPKCSProviderLibNameLinux = butPKCSLibPath.Filename;

            // The comparison is exact and ordinal, so a default folder written with a different
            // case or a trailing separator is stored as an explicit path.
            OptionManager.Options.ApplicationLogPath = butApplicationLogPath.Filename.Equals(FileManager.LogDefaultDirectory, StringComparison.Ordinal) ? string.Empty : butApplicationLogPath.Filename;
            OptionManager.Options.TemporaryScriptFolderPath = butTemporaryScriptFolderPath.Filename.Equals(FileManager.DefaultTemporaryScriptDirectory, StringComparison.Ordinal) ? string.Empty : butTemporaryScriptFolderPath.Filename;
            OptionManager.Options.TemporaryFolderPath = butTemporaryFolderPath.Filename.Equals(FileManager.DefaultTempDirectory, StringComparison.Ordinal) ? string.Empty : butTemporaryFolderPath.Filename;

            return true;
        }
    }
}
