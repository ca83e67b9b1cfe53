/*
 * Edits a command-line connection's general settings (command line, working directory, process
 * name) on the shared ConnectionModel. The browse buttons open sheets whose completion handlers
 * write the chosen path into the model. The default-name button copies DefaultName, which is
 * derived from the executable part of the command line. OnBeforeOKClick validates and normalizes
 * the model before the dialog accepts it.
 */
using System;

using AppKit;
using CoreGraphics;

using Client;
using Client.Controls;


using Foundation;


using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Properties;
using Core;
using Daldevel.UIGrid;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("CmdGeneralTabViewController")]
    public partial class CmdGeneralTabViewController : BaseSettingsViewController
    {
        public CmdGeneralTabViewController (IntPtr handle) : base (handle)
        {
        }
        [Export ("initWithCoder:")]
        public CmdGeneralTabViewController (NSCoder coder) : base (coder)
        {
        }

        public CmdGeneralTabViewController(IConnectionTypeDescriptor descriptor) : base (descriptor, "CmdGeneralTabViewController", NSBundle.MainBundle)
        {
        }

        [Action("butBrowseCommandLineClick:")]
        void butBrowseCommandLineClick(NSObject sender)
        {
            var dlg = new NSOpenPanel { CanChooseFiles = true, ReleasedWhenClosed = true };

            // The sheet is attached to the window hosting this tab, and the handler runs after the
            // panel closes; 1 is the OK response, so cancelling leaves the model untouched.
            dlg.BeginSheet(this.View.Window, result =>
                {
                    if (result == 1)
                    {
                        this.ConnectionModel.CommandLine = dlg.Url.Path;
                    }
                });
        }

        [Action("butBrowseWorkingDirectoryClick:")]
        void butBrowseWorkingDirectoryClick(NSObject sender)
        {
            // File choice is turned off, so only a folder can be picked as the working directory.
            var dlg = new NSOpenPanel { CanChooseFiles = false, CanChooseDirectories = true, ReleasedWhenClosed = true };

            dlg.BeginSheet(this.View.Window, result =>
            {
                if (result == 1)
                {
                    this.ConnectionModel.CommandLineWorkingDirectory = dlg.Url.Path;
                }
            });
        }

        [Action("butSeDefaultProcessNameClick:")]
        void butSeDefaultProcessNameClick(NSObject sender)
        {
            this.ConnectionModel.Cmd.ProcessName = this.DefaultName;
        }

        public override string DefaultName
        {
            get
            {
                // Example: an executable part of "/usr/local/bin/tool.sh" yields "tool"; an empty
                // command line yields an empty name.
                string executable = this.ExcutableFileName();
                if (String.IsNullOrEmpty(executable))
                {
                    return String.Empty;
                }
                return System.IO.Path.GetFileNameWithoutExtension(executable);
            }
        }

        public new CmdGeneralTabView View
        {
            get
            {
                return ((CmdGeneralTabView)base.View);
            }
        }

        public override bool OnBeforeOKClick()
        {
            // Base validation runs first, and its failure blocks OK before any check below.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // A command line is required only when adding a connection, not when editing one.
            if (this.ConnectionEditMode == ConnectionEditMode.Add)
            {
                if (String.IsNullOrEmpty(this.ConnectionModel.CommandLine))
                {
                    var ret = Kernel.UIService.ShowErrorMessage(MsgResources.TheCommandLineValueIsEmpty, false);
                    return false;
                }
            }

            // Clearing happens after validation so a rejected OK keeps the stored directory; with
            // the default directory selected, no custom path is saved.
            if (this.ConnectionModel.Cmd.UseDefaultWorkingDirectory)
            {
                this.ConnectionModel.CommandLineWorkingDirectory = String.Empty;
            }

            return true;
        }


        private string ExcutableFileName()
        {
            // The first piece from SplitExecutableAndParams is taken as the executable and its
            // quotes are stripped; nothing split means an empty result.
            string[] commandLines = Daldevel.Hub.Interoperability.Common.FileUtils.SplitExecutableAndParams(this.ConnectionModel.CommandLine);

            if (commandLines == null || commandLines.Length == 0)
            {
                return (string.Empty);
            }

            return (Daldevel.Utils.StringUtils.RemoveQuotes(commandLines[0] as string));
        }

    }
}
