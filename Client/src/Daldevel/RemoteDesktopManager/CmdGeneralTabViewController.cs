/*
 * Backs the general settings tab of a command-line connection. It fills the model's command line
 * and working directory from open-panel sheets, derives a default process name from the command
 * line, and checks the entries before OK is accepted. All reads and writes go through the
 * inherited ConnectionModel. DefaultName depends on GetFirstExecutablePath, and both the
 * default-name button and DefaultName itself reuse that chain.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using AppKit;
    using CoreGraphics;
    using Foundation;
    using Client;
    using Core.Types;
    using Core.Services;
    using Client.Controls;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Connectors;
    using Daldevel.Utils;

    [Register("CmdGeneralTabViewController")]
    public class CmdGeneralTabViewController : BaseSettingsViewController
    {
        public CmdGeneralTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CmdGeneralTabViewController(NSCoder coder) : base(coder)
        {
        }

        public CmdGeneralTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(CmdGeneralTabViewController), NSBundle.MainBundle)
        {
        }

        public override string DefaultName
        {
            get
            {
                // Reads the first token of the command line with its quotes removed and keeps only
                // the file name without extension; for example, a first token of
                // /usr/local/bin/tool.sh gives tool.
                string path = this.GetFirstExecutablePath();

                if (string.IsNullOrEmpty(path))
                {
                    return string.Empty;
                }

                return System.IO.Path.GetFileNameWithoutExtension(path);
            }
        }

        public new CmdGeneralTabView View
        {
            get { return (CmdGeneralTabView)base.View; }
        }

        [Action("butBrowseCommandLineClick:")]
        private void butBrowseCommandLineClick(NSObject sender)
        {
            var openPanel = new NSOpenPanel();
            openPanel.CanChooseFiles = true;
            openPanel.ReleasedWhenClosed = true;
            // The sheet is asynchronous, so the model changes only inside the callback, and only
            // when the user confirms; cancelling leaves CommandLine as it was.
            openPanel.BeginSheet(View.Window, result =>
            {
                if (result == (nint)(int)NSModalResponse.OK)
                    {
                        ConnectionModel.CommandLine = openPanel.Url.Path;
                    }
            });
        }

        [Action("butBrowseWorkingDirectoryClick:")]
        private void butBrowseWorkingDirectoryClick(NSObject sender)
        {
            var openPanel = new NSOpenPanel();
            // Files are disabled and directories enabled, so the returned Url.Path is always a
            // folder.
            openPanel.CanChooseFiles = false;
            openPanel.CanChooseDirectories = true;
            openPanel.ReleasedWhenClosed = true;
            openPanel.BeginSheet(View.Window, result =>
            {
                if (result == (nint)(int)NSModalResponse.OK)
                    {
                        ConnectionModel.CommandLineWorkingDirectory = openPanel.Url.Path;
                    }
            });
        }

        [Action("butSeDefaultProcessNameClick:")]
        private void butSeDefaultProcessNameClick(NSObject sender)
        {
            // Overwrites any typed process name with the current DefaultName, which is empty when
            // the command line yields no executable.
            ConnectionModel.Cmd.ProcessName = this.DefaultName;
        }

        public override bool OnBeforeOKClick()
        {
            // Base validation runs first; if it rejects, the checks below are skipped and the
            // working directory is not cleared.
            if (!base.OnBeforeOKClick())
                return false;

            // An empty command line is rejected only in Edit mode; other edit modes pass this
            // check.
            if (ConnectionEditMode == ConnectionEditMode.Edit)
            {
                if (string.IsNullOrEmpty(this.ConnectionModel.CommandLine))
                {
                    Kernel.UIService.ShowErrorMessage(Properties.MsgResources.TheCommandLineValueIsEmpty, false);
                    return false;
                }
            }

            // When the default working directory is chosen, any previously browsed path is cleared
            // so it is not stored with the connection.
            if (this.ConnectionModel.Cmd.UseDefaultWorkingDirectory)
            {
                this.ConnectionModel.CommandLineWorkingDirectory = string.Empty;
            }

            return true;
        }

        private string GetFirstExecutablePath()
        {
            var folders = FileUtils.SplitExecutableAndParams(this.ConnectionModel.CommandLine);

            // A null or empty split result falls back to an empty string, so DefaultName also
            // becomes empty.
            if (folders == null || folders.Length == 0)
            {
                return string.Empty;
            }

            var executable = folders[0];
            return StringUtils.RemoveQuotes(executable);
        }

    }
}
