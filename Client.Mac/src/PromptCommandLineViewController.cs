/*
 * Asks the user for a command line in a dialog whose text is bound to `commandLine`. The value
 * passed to the constructor pre-fills the field, and edits flow back through the same property.
 * The dialog's OK button is enabled or disabled by binding to that property.
 */
using System;
using AppKit;
using Client;
using Foundation;
using ObjCRuntime;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PromptCommandLineViewController")]
    public class PromptCommandLineViewController : BaseViewController
    {
        #region Fields

        string commandLine;

        #endregion

        #region Constructors

        public PromptCommandLineViewController(IntPtr handle) : base(handle)
        {
            
        }

        [Export("initWithCoder:")]
        public PromptCommandLineViewController(NSCoder coder) : base(coder)
        {
            
        }

        public PromptCommandLineViewController(string commandLine = "")
            : base("PromptCommandLineViewController", NSBundle.MainBundle)
        {
            // Goes through the property so the key-value notifications fire for the initial value.
            CommandLine = commandLine;
        }

        #endregion

        #region Properties

        #region Outlets
        
        [Outlet]
        HeaderView headerView { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }

        #endregion

        [Export("commandLine")]
        public string CommandLine
        {
            get { return commandLine; }
            set
            {
                this.WillChangeValue("commandLine");
                commandLine = value;
                this.DidChangeValue("commandLine");
            }
        }

        public new PromptCommandLineView View => (PromptCommandLineView)base.View;

        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            headerView.Title = Properties.UIResources.FrmPromptCommandLine_WizardTitle;
            headerView.Image = ImageResources.RibbonCommandLineLarge;
            // `NSIsNotNilTransformer` enables OK whenever `commandLine` is non-nil, so an empty
            // string still enables it. `DialogHost` is used without a null check, so it must be
            // set before the nib wakes.
            DialogHost.OKButton.Bind("enabled", this, "commandLine", NSDictionary.FromObjectAndKey(new NSString("NSIsNotNilTransformer"), AppkitConstants.NSValueTransformerNameBindingOption));
        }
    }
}
