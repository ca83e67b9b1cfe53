/*
 * Hosts an AppleScript editor inside a batch-action dialog: the user writes a script, can compile
 * it to get syntax-highlighted text back, and can open the application's scripting dictionary in
 * Script Editor. AwakeFromNib sets the header and hooks text changes to SetControlStates, which
 * enables the host's OK button only while the editor holds text. An accepted OK copies the editor
 * source into Script, and an accepted Cancel sets Script to an empty string, so the caller reads
 * Script after the dialog closes.
 */
using System;
using System.IO;

using AppKit;
using ApplicationKit.macOS;

using Foundation;

using Client;
using Client.Controls;

using Daldevel.NativeHelper;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Daldevel.Utils.Mac;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchActionCustomAppleScriptViewController")]
    public class BatchActionCustomAppleScriptViewController : BaseViewController
    {
        public BatchActionCustomAppleScriptViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BatchActionCustomAppleScriptViewController(NSCoder coder) : base(coder)
        {
        }

        public BatchActionCustomAppleScriptViewController() : base("BatchActionCustomAppleScriptViewController", NSBundle.MainBundle)
        {
        }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private RDMOSAScriptView svScriptEditor { get; set; }

        [Action("butCompileClick:")]
        private void butCompileClick(NSObject sender)
        {
            Compile();
        }

        [Action("butOpenDictionaryClick:")]
        private void butOpenDictionaryClick(NSObject sender)
        {
            // The dictionary is looked up in the bundle's other folder as the application name
            // without spaces plus .sdef.
            var file = Path.Combine(NSBundle.MainBundle.BundlePath, Path.Combine("other", Kernel.ApplicationService.Descriptor.ApplicationNameNoSpace+  ".sdef"));
                   
            var scriptEditor = Kernel.InstallationPathService.GetFullPathForApplication("Script Editor.app");

            // A missing dictionary file or an unresolved Script Editor path makes the button do
            // nothing, with no message shown.
            if (File.Exists(file))
            {
                if (!string.IsNullOrEmpty(scriptEditor))
                {
                    // EnsureQuote keeps paths with spaces, such as Script Editor.app, as single
                    // arguments to open -a.
                    System.Diagnostics.Process.Start("/usr/bin/open", " -a " + Daldevel.Utils.StringUtils.EnsureQuote( scriptEditor) + " " + Daldevel.Utils.StringUtils.EnsureQuote(file)  );
                }
            }
        }

        private void UnregisterControl()
        {
            // Each outlet is disposed and then nulled, so a repeated call skips it.
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (svScriptEditor != null)
            {
                svScriptEditor.Dispose();
                svScriptEditor = null;
            }
        }

        private string _script;
        public string Script
        {
            get { return _script; }
            set { _script = value; }
        }

        public BatchActionCustomAppleScriptView View
        {
            get
            {
                // The cast throws InvalidCastException if the nib's root view is not a
                // BatchActionCustomAppleScriptView.
                return (BatchActionCustomAppleScriptView)base.View;
            }
        }



        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Title = UIResources.FrmBatchActionCustomAppleScript_WizartTitle;
            hvHeaderView.Image = ImageResources.RibbonEditBatchLarge;

            // Re-running on every edit keeps the OK button in step with whether the editor is
            // empty.
            svScriptEditor.TextDidChange += (sender, e) =>
            {
                SetControlStates();
            };

            // Sets the starting state for the text loaded from the nib, before any edit happens.
            SetControlStates();
        }

        /// <summary>
        /// The native helper returns highlighted text and fills errors on failure; with
        /// showErrorMessage false, failures are silent and the editor is left as it was.
        /// </summary>
        public void Compile(bool showErrorMessage = true)
        {
            var source = svScriptEditor.Source;

            NSDictionary errors = null;
            var compile = Daldevel.NativeHelper.NativeHelper.SyntaxHighlightScript(source, ref errors);

            // A non-null errors dictionary wins: any returned text is ignored and the editor is
            // not changed.
            if (errors != null)
            {
                if (showErrorMessage)
                {
                    var msg = errors.ObjectForKey(FoundationConstants.NSAppleScriptErrorMessage).ToString();
                    Kernel.UIService.ShowMessage("Compilation error:\r\n" + msg);
                }
            }
            else
            {
                // A null result with no errors is reported as an unknown error instead of clearing
                // the editor.
                if (compile != null)
                {
                    ((NSMutableAttributedString)svScriptEditor.TextStorage).SetString(compile);
                }
                else
                {
                    if (showErrorMessage)
                    {
                        Kernel.UIService.ShowMessage(MsgResources.UnknownError);
                    }
                }
            }
        }

        public override bool OnBeforeOKClick()
        {
            // A base-class veto stops the dialog before Script is assigned.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            Script = svScriptEditor.Source;

            return true;
        }

        public void SetControlStates()
        {
            // Without a dialog host there is no OK button to update, so nothing happens.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(svScriptEditor.Source);
            }
        }

        protected override bool OnBeforeCancelClick()
        {
            if (!base.OnBeforeCancelClick())
            {
                return false;
            }
            // An empty Script after Cancel keeps a stale value from reaching the caller.
            Script = string.Empty;
            return true;
        }
    }
}
