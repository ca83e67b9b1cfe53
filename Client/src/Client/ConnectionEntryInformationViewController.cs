/*
 * Backs the information view of a connection entry, exposing identifiers and an open command line
 * to the nib through KVC exports. The edit mode given to the constructor decides whether fields
 * are editable and whether a command line exists at all. Button actions copy the command line or a
 * generated protocol URI to the clipboard, or clear the entry's creation source.
 */
using System;
using System.IO;
using AppKit;
using Client.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Utils;
using Foundation;

namespace Client
{
    [Register ("ConnectionEntryInformationViewController")]
    public class ConnectionEntryInformationViewController : ConnectionModelViewController
    {
        public ConnectionEntryInformationViewController (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public ConnectionEntryInformationViewController (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// Only Embedded mode makes the view read-only; Edit and every other mode leave IsEditable
        /// true.
        /// </summary>
        public ConnectionEntryInformationViewController(ConnectionEditMode connectionEditMode) : base(Resources.ConnectionEntryInformationView)
        {
            ConnectionEditMode = connectionEditMode;
            IsEditable = (ConnectionEditMode != ConnectionEditMode.Embedded);
        }

        /// <summary>
        /// Exposed to UI (commandLine)
        /// </summary>
        [Export("commandLine")]
        public string CommandLine => ConnectionEditMode == ConnectionEditMode.Edit
            ? string.Format(Resources.OpenCommandLine, NSBundle.MainBundle.BundleUrl.Path, ConnectionManager.DataSource.ID, ConnectionModel.ID)
            : string.Empty;

        [Export("databaseID")]
        public string DatabaseID => DataSourceService.DBID;

        [Export("dataSourceID")]
        public string DataSourceID => ConnectionManager.DataSource.ID.ToString();

        /// <summary>
        /// Passes false as the second argument; the result is computed from the current connection
        /// each time it is read.
        /// </summary>
        [Export("isCredentialType")]
        public bool IsCredentialType => ConnectionDefinitionService.IsCredentialType(ConnectionModel.Connection, false);

        /// <summary>
        /// Set by the constructor; as an auto-property its setter posts no KVO notification, so
        /// later changes are not pushed to bindings.
        /// </summary>
        [Export("isEditable")]
        public bool IsEditable { get; set; }

        public new ConnectionEntryInformationView View => (ConnectionEntryInformationView) base.View;

        private ConnectionEditMode ConnectionEditMode { get; set; }

        /// <summary>
        /// Checks emptiness first so the illegal-character test never sees null; the length
        /// comparison catches any character TrimIllegalFileChars removes, so a five-character name
        /// trimmed to four fails with IllegalCharsInTheName.
        /// </summary>
        private bool ValidateDesktopName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                UIService.ShowErrorMessage(MsgResources.ADesktopAliasNameIsRequired);
                return false;
            }

            if (name.Length != FileUtils.TrimIllegalFileChars(name).Length)
            {
                UIService.ShowErrorMessage(MsgResources.IllegalCharsInTheName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// For clearing the creation source of the entry
        /// </summary>
        [Action("butClear:")]
        private void Clear(NSObject sender)
        {
            // Sets an empty string rather than null.
            ConnectionModel.CreationSource = string.Empty;
        }

        /// <summary>
        /// For copying command (from commandLine)
        /// </summary>
        [Action("butCopyCommandLineClick:")]
        private void ButCopyCommandLineClickClick(NSObject sender)
        {
            // Outside Edit mode CommandLine is empty, so an empty string is what reaches the
            // clipboard; the confirmation message is shown either way.
            bool copy = ClipboardService.SetText(CommandLine);
            UIService.ShowMessage(MsgResources.CommandLineCopiedToClipboard);
        }

        /// <summary>
        /// For copying the web URL of the current entry
        /// </summary>
        [Action("butCreateWebUrlClick:")]
        private void butCreateWebUrlClick(NSObject sender)
        {
            // The generated URI is copied and also appended to the confirmation text, so the user
            // sees exactly what was placed on the clipboard.
            var url = ProtocolHandlerManager.GenerateUri(ConnectionModel.Connection, ProtocolHandlerAction.Default);
            ClipboardService.Copy(url);
            UIService.ShowMessage(MsgResources.CopyWebProtocolHandler + url);
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
