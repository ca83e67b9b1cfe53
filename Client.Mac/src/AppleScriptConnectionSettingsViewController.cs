/*
 * Backs the settings page of an AppleScript session tool: a nib-backed view class plus a
 * controller that binds two mutually exclusive source choices, script file or embedded script,
 * through key-value coding and handles three buttons. The embedded choice is stored on the
 * connection model's Script, while the file choice lives only in a controller field that
 * AwakeFromNib derives from it. The browse buttons write the chosen file path or working directory
 * into the model's command-line fields. The edit button passes the embedded script through a modal
 * editor sheet.
 */
using System;
using System.IO;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// View with no outlets; its two constructors are the ones the Objective-C runtime uses to
    /// create it from a native handle or from an archive.
    /// </summary>
    [Register("AppleScriptConnectionSettingsView")]
    public class AppleScriptConnectionSettingsView : BaseView
    {
        #region Constructors

        public AppleScriptConnectionSettingsView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public AppleScriptConnectionSettingsView(NSCoder coder) : base(coder)
        { }

        #endregion Constructors

        void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("AppleScriptConnectionSettingsViewController")]
    [EditorForTypeDescriptor(typeof(AppleScriptSessionToolConnectionTypeDescriptor))]
    public class AppleScriptConnectionSettingsViewController : BaseSettingsViewController
    {

        #region Constructors

        public AppleScriptConnectionSettingsViewController(IntPtr handle) : base(handle)
        { }

        [Export("initWithCoder:")]
        public AppleScriptConnectionSettingsViewController(NSCoder coder) : base(coder)
        { }

        public AppleScriptConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "AppleScriptConnectionSettingsViewController", NSBundle.MainBundle)
        {
        }

        #endregion Constructors

        #region UI Binding Properties

        [Export("isAppleScriptFile")]
        public bool IsAppleScriptFile
        {
            get => _isAppleScriptFile;
            // Setting true clears IsEmbeddedScript, while setting false leaves it as is; the
            // mutual call stops after one step because the inner setter receives false.
            set
            {
                WillChangeValue("isAppleScriptFile");
                _isAppleScriptFile = value;
                if (value == true)
                {
                    IsEmbeddedScript = !value;
                }
                DidChangeValue("isAppleScriptFile");
            }
        }

        [Export("isEmbeddedScript")]
        public bool IsEmbeddedScript
        {
            // Reads and writes straight through to the model, so only this flag is saved and the
            // file choice is recomputed from it.
            get => base.ConnectionModel.Script.IsEmbeddedScript;
            set
            {
                WillChangeValue("isEmbeddedScript");
                base.ConnectionModel.Script.IsEmbeddedScript = value;
                if (value == true)
                {
                    IsAppleScriptFile = !value;
                }
                DidChangeValue("isEmbeddedScript");
            }
        }

        [CLSCompliant(false)]
        public AppleScriptConnectionSettingsView View { get { return (AppleScriptConnectionSettingsView)base.View; } }

        #endregion UI Binding Properties

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Derives the file choice as the complement: embedded false sets file true, which
            // writes false back to the embedded flag, leaving exactly one option on.
            IsAppleScriptFile = !IsEmbeddedScript;
        }

        #region Action Methods

        [Action("butBrowseClick:")]
        private void butBrowseClick(NSObject sender)
        {
            NSOpenPanel dialog = new NSOpenPanel
            {
                CanChooseFiles = true,
                ReleasedWhenClosed = true
            };

            dialog.AllowedFileTypes = FilterConsts.APPLESCRIPT_FILTER;

            dialog.BeginSheet(View.Window, delegate (nint r)
            {
                // A response of 1 is the OK response; cancelling leaves CommandLine unchanged.
                if (r == 1)
                {
                    ConnectionModel.CommandLine = dialog.Url.Path;
                }
            });
        }
        [Action("butBrowseFolderClick:")]
        private void butBrowseFolderClick(NSObject sender)
        {
            DialogHelper.ShowOpenDirectoryPanel(false, true, handleOpenAction);
        }
        private void handleOpenAction(string[] result)
        {
            // Only the first returned path is kept; the array must hold at least one entry.
            ConnectionModel.CommandLineWorkingDirectory = result[0];
        }
        [Action("butEditEmbeddedScriptClick:")]
        private void butEditEmbeddedScriptClick(NSObject sender)
        {
            var viewController = new ScriptEditorViewController();
            viewController.Script = ConnectionModel.Script.EmbeddedScript;

            // The editor works on its own Script property, so only an OK result writes the edited
            // text back to the model.
            if ((System.Windows.Forms.DialogResult)DialogHelper.RunSheetForController(viewController) == System.Windows.Forms.DialogResult.OK)
            {
                ConnectionModel.Script.EmbeddedScript = viewController.Script;
            }

        }

        #endregion Action Methods

        void ReleaseDesignerOutlets()
        {
        }

        protected bool _isAppleScriptFile;
	}
}
