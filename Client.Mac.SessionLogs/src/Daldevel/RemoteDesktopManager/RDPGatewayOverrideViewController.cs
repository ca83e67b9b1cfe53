/*
 * Builds the sheet for editing RDP gateway credentials by embedding the shared credential editor
 * and wiring it to gateway fields on ConnectionOverrideModel. When the nib awakes, the controller
 * fills the header and creates the editor. It then binds eight editor keys to gateway-prefixed
 * model keys, hides embedded credentials, places the editor in the box and sizes the window around
 * it. The bindings target whatever ConnectionOverrideModel holds at that moment, so the model has
 * to be assigned before the view loads. RDPGatewayOverrideView is only the view type that the
 * controller's View property casts to.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Linq;

using AppKit;
using CoreGraphics;
using Foundation;
using System.Windows.Forms;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The Register name is what the nib and the Objective-C runtime use to instantiate this view,
    /// so it has to match the class name stored in the nib.
    /// </summary>
    [Register("RDPGatewayOverrideView")]
    public class RDPGatewayOverrideView : BaseView
    {
        /// <summary>
        /// Wraps an already existing native view object.
        /// </summary>
        public RDPGatewayOverrideView(IntPtr handle) : base(handle) { }

        /// <summary>
        /// Used when the view is unarchived from the nib.
        /// </summary>
        [Export("initWithCoder:")]
        public RDPGatewayOverrideView(NSCoder coder) : base(coder) { }

        private void ReleaseDesignerOutlets()
        {
        }
    }

    /// <summary>
    /// Sheet for RDP gateway settings that embeds the shared credential editor and maps its fields
    /// onto the gateway-specific model properties.
    /// </summary>
    [Register("RDPGatewayOverrideViewController")]
    public class RDPGatewayOverrideViewController : BaseOverrideController
    {
        #region Members

        /// <summary>
        /// Stays null until AwakeFromNib creates it; keeping it in a field keeps the editor
        /// controller and its bindings alive as long as this sheet.
        /// </summary>
        private CredentialOverrideTabViewController credentialOverrideTabViewController;

        #endregion

        #region Outlets

        /// <summary>
        /// Hosts the embedded editor view; its height before resizing is used to measure the chrome
        /// around it.
        /// </summary>
        [Outlet]
        private NSBox gbCredentials { get; set; }

        [Outlet]
        private HeaderView hvHeader { get; set; }

        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public RDPGatewayOverrideViewController(IntPtr handle) : base(handle) { }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public RDPGatewayOverrideViewController(NSCoder coder) : base(coder) { }

        // Call to load from the XIB/NIB file
        public RDPGatewayOverrideViewController() : base("RDPGatewayOverrideViewController") { }

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base View with a cast, which throws if the nib's root view is not an
        /// RDPGatewayOverrideView.
        /// </summary>
        public new RDPGatewayOverrideView View
        {
            get
            {
                return (RDPGatewayOverrideView)base.View;
            }
        }
        #endregion
        #region Overrides

        /// <summary>
        /// Runs once the nib's outlets are connected, so hvHeader and gbCredentials are usable
        /// here.
        /// </summary>
        public override void AwakeFromNib()
        {
            // Lets the base controller finish its own setup before this one adds to it.
            base.AwakeFromNib();

            hvHeader.Image = ImageResources.SectionRDPGatewayLarge;
            hvHeader.Title = UIResources.FrmRDPGatewayOverride_WizardTitle;

            //Credential Override
            credentialOverrideTabViewController = new CredentialOverrideTabViewController(false);

            // We bind the 'credentialOverrideTabViewController' regular fields to our ConnectionOverrideModel's one.
            credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("credentialConnectionID",
                                                                                 ConnectionOverrideModel,
                                                                                 "gatewayCredentialConnectionID",
                                                                                 new NSDictionary() );
            // Key names on both sides are plain strings resolved by key-value coding at run time,
            // so a misspelled key surfaces only when the binding is used, not when the code is
            // built.
            credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("userName",
                                                                                 ConnectionOverrideModel,
                                                                                 "gatewayUserName",
                                                                                 new NSDictionary() );
            credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("domain",
                                                                                 ConnectionOverrideModel,
                                                                                 "gatewayDomain",
                                                                                 new NSDictionary() );
            credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("password",
                                                                                 ConnectionOverrideModel,
                                                                                 "gatewayPassword",
                                                                                 new NSDictionary() );

            // We bind the 'credentialOverrideTabViewController' credential Override fields to our ConnectionOverrideModel's one.
            credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("personalCredentialConnectionID",
                                                                                 ConnectionOverrideModel,
                                                                                 "gatewayPersonalConnectionID",
                                                                                 new NSDictionary() );
            // These four keys carry the override-specific choices, so a new credential field in
            // the editor needs its own gateway key added here as well.
            credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("credentialConnectionGroup",
                                                                                 ConnectionOverrideModel,
                                                                                 "gatewayCredentialConnectionGroup",
                                                                                 new NSDictionary() );
            credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("credentialDynamicDescription",
                                                                                 ConnectionOverrideModel,
                                                                                 "gatewayCredentialDynamicDescription",
                                                                                 new NSDictionary() );
            credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("credentialDynamicValue",
                                                                                 ConnectionOverrideModel,
                                                                                 "gatewayCredentialDynamicValue",
                                                                                 new NSDictionary() );

            // Hides the embedded-credentials option so it does not appear for the gateway.
            credentialOverrideTabViewController.ShowEmbeddedCredentials = false;
            // Reading the editor's View loads its nib, so the editor is fully built before its
            // preferred size is read below.
            gbCredentials.ContentView = credentialOverrideTabViewController.View;

            // The window's height is the editor's height plus the chrome around the box. For
            // example, a 500-high view with a 300-high box and a 420-high editor becomes 620; the
            // width follows the editor.
            View.PreferredSize = new CGSize(credentialOverrideTabViewController.View.PreferredSize.Width, credentialOverrideTabViewController.View.PreferredSize.Height + (View.Frame.Height - gbCredentials.Frame.Height));
            // The window takes the computed size directly, with the editor's width and the box
            // chrome added to its height.
            View.SetFrameSize(View.PreferredSize);
            // The box is resized last, after the view, to the editor's preferred size.
            gbCredentials.SetFrameSize(credentialOverrideTabViewController.View.PreferredSize);
        }
		#endregion

        #region Designer

        /// <summary>
        /// Disposes the nib outlets and clears them, so a second call finds nulls and does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (hvHeader != null)
            {
                // Disposes the managed wrapper of the header outlet.
                hvHeader.Dispose();
                // Clearing the property keeps later code from touching a disposed wrapper.
                hvHeader = null;
            }

            if (gbCredentials != null)
            {
                // The box is released after the header, and the same null check guards it.
                gbCredentials.Dispose();
                gbCredentials = null;
            }
        }

        #endregion
    }
}
