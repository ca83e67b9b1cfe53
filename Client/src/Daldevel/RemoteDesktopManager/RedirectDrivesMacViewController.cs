/*
 * Builds a sheet that edits the RD Gateway credential override of a connection override model by
 * embedding a credential editor. RDPGatewayOverrideView is a plain registered view, and the
 * controller fills it during AwakeFromNib. There it creates the embedded credential controller,
 * binds each field of that controller's data model to ConnectionOverrideModel, places the editor's
 * view inside the gbCredentials box and resizes the outer view around it. ConnectionOverrideModel
 * must be assigned before the view loads, because the bindings read it in AwakeFromNib.
 */
using System;

using AppKit;
using Foundation;
using CoreGraphics;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;


namespace Daldevel.RemoteDesktopManager
{
    [Register("RDPGatewayOverrideView")]
    public class RDPGatewayOverrideView : BaseView
    {
        public RDPGatewayOverrideView(IntPtr handle)
        : base(handle)
        {
            
        }
        
        [Export("initWithCoder:")]
        public RDPGatewayOverrideView(NSCoder coder)
        : base(coder)
        {
            
        }
    }

    /// <summary>
    /// Edits gateway credentials through an embedded credential editor whose fields are bound
    /// two-way to ConnectionOverrideModel.
    /// </summary>
    [Register("RDPGatewayOverrideViewController")]
    public class RDPGatewayOverrideViewController : BaseOverrideController
    {
        /// <summary>
        /// Box whose ContentView is replaced with the embedded credential editor's view, and whose
        /// frame height is used to compute the outer view's size.
        /// </summary>
        [Outlet]
        private NSBox gbCredentials { get; set; }

        [Outlet]
        private HeaderView hvHeader { get; set; }

        /// <summary>
        /// Created in AwakeFromNib and kept in this field so its data model and bindings live as
        /// long as this controller.
        /// </summary>
        private CredentialOverrideTabViewController _credentialOverrideTabViewController;

        public new RDPGatewayOverrideView View
        {
            get { return (RDPGatewayOverrideView)base.View; }
        }

        public RDPGatewayOverrideViewController(IntPtr handle)
        : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RDPGatewayOverrideViewController(NSCoder coder)
        : base(coder)
        {
        }

        /// <summary>
        /// Loads the view from the nib named RDPGatewayOverrideView.
        /// </summary>
        public RDPGatewayOverrideViewController() : base("RDPGatewayOverrideView")
        {
           
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            hvHeader.Image = ImageResources.SectionRDPGatewayLarge;
            hvHeader.Title = UIResources.FrmRDPGatewayOverride_WizardTitle;

            _credentialOverrideTabViewController = new CredentialOverrideTabViewController(false);

            // nameof yields only the final identifier, so the model key path bound here is the
            // bare member name, for example "Name" or "Email". The same holds for every Bind call
            // below.
            _credentialOverrideTabViewController.CredentialOverrideDataModel.Bind("Name".ToNSString(), ConnectionOverrideModel, nameof(ConnectionOverrideModel.RDPGatewayUserToken.Name), ObjectHelper.NSDictionaryEmpty);
            _credentialOverrideTabViewController.CredentialOverrideDataModel.Bind(nameof(DataModelCredentials.Email).ToNSString(), ConnectionOverrideModel, nameof(ConnectionOverrideModel.RDPGatewayUserToken.Email), ObjectHelper.NSDictionaryEmpty);

            _credentialOverrideTabViewController.CredentialOverrideDataModel.Bind(nameof(DataModelCredentials.Host).ToNSString(), ConnectionOverrideModel, nameof(ConnectionOverrideModel.RDPGatewayUserToken.Host), ObjectHelper.NSDictionaryEmpty);
            _credentialOverrideTabViewController.CredentialOverrideDataModel.Bind(nameof(DataModelCredentials.Domain).ToNSString(), ConnectionOverrideModel, nameof(ConnectionOverrideModel.RDPGatewayUserToken.Domain), ObjectHelper.NSDictionaryEmpty);
            _credentialOverrideTabViewController.CredentialOverrideDataModel.Bind(nameof(DataModelCredentials.UserName).ToNSString(), ConnectionOverrideModel, nameof(ConnectionOverrideModel.RDPGatewayUserToken.UserName), ObjectHelper.NSDictionaryEmpty);
            _credentialOverrideTabViewController.CredentialOverrideDataModel.Bind(nameof(DataModelCredentials.Password).ToNSString(), ConnectionOverrideModel, nameof(ConnectionOverrideModel.RDPGatewayUserToken.Password), ObjectHelper.NSDictionaryEmpty);

            _credentialOverrideTabViewController.CredentialOverrideDataModel.Bind(nameof(DataModelCredentials.Notes).ToNSString(), ConnectionOverrideModel, nameof(ConnectionOverrideModel.RDPGatewayUserToken.Notes), ObjectHelper.NSDictionaryEmpty);
            _credentialOverrideTabViewController.CredentialOverrideDataModel.Bind(nameof(DataModelCredentials.PrivateKey).ToNSString(), ConnectionOverrideModel, nameof(ConnectionOverrideModel.RDPGatewayUserToken.PrivateKey), ObjectHelper.NSDictionaryEmpty);
            _credentialOverrideTabViewController.CredentialOverrideDataModel.Bind(nameof(DataModelCredentials.PublicKey).ToNSString(), ConnectionOverrideModel, nameof(ConnectionOverrideModel.RDPGatewayUserToken.PublicKey), ObjectHelper.NSDictionaryEmpty);
            _credentialOverrideTabViewController.CredentialOverrideDataModel.Bind(nameof(DataModelCredentials.Passphrase).ToNSString(), ConnectionOverrideModel, nameof(ConnectionOverrideModel.RDPGatewayUserToken.Passphrase), ObjectHelper.NSDictionaryEmpty);
            _credentialOverrideTabViewController.CredentialOverrideDataModel.Bind(nameof(DataModelCredentials.DomainOptions).ToNSString(), ConnectionOverrideModel, nameof(ConnectionOverrideModel.RDPGatewayUserToken.DomainOptions), ObjectHelper.NSDictionaryEmpty);

            // Turns off the editor's embedded-credentials option before its view is placed in the
            // box.
            _credentialOverrideTabViewController.ShowEmbeddedCredentials = false;
            gbCredentials.ContentView = _credentialOverrideTabViewController.View;
            // Width comes from the editor alone, while height adds the space the outer view uses
            // outside the box. For example, a 400-point view with a 300-point box and a 250-point
            // editor gives a preferred height of 250 + 100 = 350.
            View.PreferredSize = new CGSize(_credentialOverrideTabViewController.View.PreferredSize.Width, _credentialOverrideTabViewController.View.PreferredSize.Height + (View.Frame.Height - gbCredentials.Frame.Height));
            View.SetFrameSize(View.PreferredSize);
            // The box is resized to the editor's preferred size so the embedded view fits it
            // exactly.
            gbCredentials.SetFrameSize(_credentialOverrideTabViewController.View.PreferredSize);
        }
    }
}
