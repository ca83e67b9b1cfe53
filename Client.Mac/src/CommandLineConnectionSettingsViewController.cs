/*
 * Settings editor tied by its attribute to the command-line connection type descriptor, editing
 * the shared ConnectionModel. Two browse actions open sheet panels and write the chosen file or
 * folder path into the model. DefaultName derives a suggested entry name from the executable part
 * of the command line. OnBeforeOKClick validates and normalizes the model before the dialog
 * accepts it.
 */
using System;

using Foundation;
using AppKit;

using Client;
using Daldevel.RemoteDesktopManager.Properties;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Settings;

using Daldevel.RemoteDesktopManager.Utilities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System.IO;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(CommandLineSessionToolConnectionTypeDescriptor))]
    [Register("CommandLineConnectionSettingsViewController")]
    public class CommandLineConnectionSettingsViewController : BaseSettingsViewController
    {
        public CommandLineConnectionSettingsViewController(IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public CommandLineConnectionSettingsViewController(NSCoder coder) : base (coder)
        {
        }

        public CommandLineConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "CommandLineConnectionSettingsView", NSBundle.MainBundle)
        {
        }

        [Action("butBrowseClick:")]
        private void BrowseClick(NSObject sender)
        {
            var openPanel = new NSOpenPanel
            {
                CanChooseFiles = true,
                ReleasedWhenClosed = true
            };

            // The sheet attaches to the view's window and the callback runs after the panel is
            // dismissed; the closure captures openPanel so it can read the chosen Url.
            openPanel.BeginSheet(this.View.Window, (result) =>
            {
                // 1 is the AppKit OK response; cancelling leaves the model untouched.
                if(result == 1)
                {
                    // Replaces the whole command line with the file path, so any arguments typed
                    // before are dropped.
                    this.ConnectionModel.CommandLine = openPanel.Url.Path;
                }
            });
        }

        [Action("butBrowseWorkingDirectoryClick:")]
        private void BrowseWorkingDirectoryClick(NSObject sender)
        {
            var openPanel = new NSOpenPanel
            {
                CanChooseFiles = false,
                CanChooseDirectories = true,
                ReleasedWhenClosed = true
            };

            openPanel.BeginSheet(this.View.Window, (result) =>
            {
                if(result == 1)
                {
                    // Only directories can be chosen here, so the path is always a folder picked
                    // in the panel.
                    this.ConnectionModel.CommandLineWorkingDirectory = openPanel.Url.Path;
                }
            });
        }

        private void Cleanup()
        {
        }

        /// <summary>
        /// If the first split element is "/usr/local/bin/tool.sh", GetFileNameWithoutExtension
        /// yields "tool"; an empty or unsplittable command line gives an empty name.
        /// </summary>
        public override string DefaultName
        {
            get
            {
                string executablePath = this.GetExecutablePath();
                if (string.IsNullOrEmpty(executablePath))
                {
                    return string.Empty;
                }

                return Path.GetFileNameWithoutExtension(executablePath);
            }
            
        }

        /// <summary>
        /// Hides the base View with a cast, which throws if the loaded view is not a
        /// CommandLineConnectionSettingsView.
        /// </summary>
        public new CommandLineConnectionSettingsView View =>  (CommandLineConnectionSettingsView) base.View;

        public override bool OnBeforeOKClick()
        {
            // Only ManagedSession connections are validated; any other tool connection type is
            // accepted at once, skipping even the base checks.
            if (this.ConnectionModel.Connection.Tools.ConnectionType != SessionToolConnectionType.ManagedSession)
                return true;

            if (!base.OnBeforeOKClick())
                return false;

            // The empty-command check applies only in Default edit mode; in any other edit mode a
            // blank command line passes.
            if (this.ConnectionEditMode == ConnectionEditMode.Default)
            {
                if (string.IsNullOrEmpty(this.ConnectionModel.CommandLine))
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.TheCommandLineValueIsEmpty);
                    return false;
                }
            }

            // Runs only after validation succeeds, so a previously browsed directory is discarded
            // when the default directory option is on.
            if(this.ConnectionModel.Cmd.UseDefaultWorkingDirectory)
            {
                this.ConnectionModel.CommandLineWorkingDirectory = string.Empty;
            }

            return true;
        }

        private string GetExecutablePath()
        {
            // A null or empty result yields an empty path, which DefaultName turns into an empty
            // name.
            string[] values = FileUtils.SplitExecutableAndParams(this.ConnectionModel.CommandLine);
            if (values == null || values.Length == 0)
                return string.Empty;

            return values[0].RemoveQuotes();
        }

    }
}
