/*
 * Dialog controller that holds an editable command line in a key-value observable property and
 * keeps the host dialog's OK button enabled only while that string is non-empty. The view class
 * only passes the native constructors to its base. Once the nib loads, AwakeFromNib sets the
 * header's title and image and binds the OK button to the property.
 */
using AppKit;
using Foundation;
using System;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PromptCommandLineView")]
    public class PromptCommandLineView : BaseView
    {
        public PromptCommandLineView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public PromptCommandLineView(NSCoder coder) : base(coder) { }

        void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("PromptCommandLineViewController")]
    public class PromptCommandLineViewController : BaseViewController
    {
        string _commandLine;
        /// <summary>
        /// The exported key "commandLine" is the key path that the OK button binding observes.
        /// </summary>
        [Export("commandLine")]
        public string CommandLine
        {
            get { return _commandLine; }
            set
            {
                // The field is not observed on its own, so bracketing the assignment with these
                // calls is what pushes each new value to the bound OK button.
                WillChangeValue("commandLine");
                _commandLine = value;
                DidChangeValue("commandLine");
            }
        }


        public PromptCommandLineViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public PromptCommandLineViewController(NSCoder coder) : base(coder) { }

        /// <param name="commandLine"> The initial command line</param>
        public PromptCommandLineViewController(string commandLine = "") : base("PromptCommandLineViewController", NSBundle.MainBundle)
        {
            // Assigned through the property so the change notifications reach any binding already
            // in place.
            CommandLine = commandLine;
        }

        /// <summary>
        /// A direct cast, so it throws if the loaded view is of another type.
        /// </summary>
        public new PromptCommandLineView View => (PromptCommandLineView)base.View;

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

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The headerView outlet must be connected in the nib, or this line throws.
            headerView.Title = UIResources.FrmPromptCommandLine_WizardTitle;
            headerView.Image = ImageResources.RibbonCommandLineLarge;

            // OK stays disabled while CommandLine is null or empty, through the NSNotEmptyString
            // value transformer applied to the binding.
            DialogHost.OKButton.Bind("enabled", this, "commandLine", NSDictionary.FromObjectAndKey(new NSString("NSNotEmptyString"), AppkitConstants.NSValueTransformerNameBindingOption));
        }
    }
}
