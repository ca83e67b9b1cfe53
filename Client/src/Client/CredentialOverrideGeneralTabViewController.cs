/*
 * Builds the general tab of a credential override by wrapping a
 * CredentialOverrideTabViewController instead of loading its own content. LoadView creates that
 * inner controller and binds a fixed set of keys on its CredentialOverrideDataModel to the
 * same-named keys on the inherited ConnectionOverrideModel. It then adopts the inner controller's
 * view as its own. The PAM flag given at construction is the only state carried into LoadView; the
 * handle and coder constructors leave it false.
 */
using System;
using AppKit;
using Client.Controls;
using Daldevel.RemoteDesktopManager;

namespace Client
{
    public class CredentialOverrideGeneralTabViewController : BaseOverrideController
    {
        /// <summary>
        /// Kept in a field so the inner controller, whose view this controller shows, stays
        /// referenced after LoadView returns.
        /// </summary>
        private CredentialOverrideTabViewController m_overrideTabViewController;
        private bool m_showPAMOptions;

        public CredentialOverrideGeneralTabViewController(nint handle) : base(handle)
        {
        }

        [Foundation.Export("initWithCoder:")]
        public CredentialOverrideGeneralTabViewController(Foundation.NSCoder coder) : base(coder)
        {
        }

        public CredentialOverrideGeneralTabViewController(bool showPAMOptions): base("CredentialOverrideGeneralTabView")
        {
            m_showPAMOptions = showPAMOptions;
        }

        public override void LoadView()
        {
            // m_showPAMOptions must already be set at this point, and only the bool constructor
            // sets it.
            m_overrideTabViewController = new CredentialOverrideTabViewController(m_showPAMOptions);

            // Each binding keeps a data-model key in step with the key of the same name on
            // ConnectionOverrideModel, so both objects must expose every listed key to key-value
            // coding.
            m_overrideTabViewController.CredentialOverrideDataModel.Bind("toggleUsername", ConnectionOverrideModel, "toggleUsername", null);
            m_overrideTabViewController.CredentialOverrideDataModel.Bind("toggleDomain", ConnectionOverrideModel, "toggleDomain", null);
            m_overrideTabViewController.CredentialOverrideDataModel.Bind("togglePassword", ConnectionOverrideModel, "togglePassword", null);
            m_overrideTabViewController.CredentialOverrideDataModel.Bind("toggleExpirationDate", ConnectionOverrideModel, "toggleExpirationDate", null);
            m_overrideTabViewController.CredentialOverrideDataModel.Bind("credentialType", ConnectionOverrideModel, "credentialType", null);

            // These bindings pass the key as an NSString and an empty options dictionary, where
            // the others pass a plain string and null.
            m_overrideTabViewController.CredentialOverrideDataModel.Bind("toggleVaultId".ToNSString(), ConnectionOverrideModel, "toggleVaultId", Daldevel.RemoteDesktopManager.ObjectHelper.NSDictionaryEmpty);
            m_overrideTabViewController.CredentialOverrideDataModel.Bind("toggleVaultEntry", ConnectionOverrideModel, "toggleVaultEntry", null);

            m_overrideTabViewController.CredentialOverrideDataModel.Bind("vaultEntry", ConnectionOverrideModel, "vaultEntry", null);

            m_overrideTabViewController.CredentialOverrideDataModel.Bind("toggleDirectorySha256".ToNSString(), ConnectionOverrideModel, "toggleDirectorySha256", Daldevel.RemoteDesktopManager.ObjectHelper.NSDictionaryEmpty);

            m_overrideTabViewController.CredentialOverrideDataModel.Bind("e2Tags".ToNSString(), ConnectionOverrideModel, "e2Tags", Daldevel.RemoteDesktopManager.ObjectHelper.NSDictionaryEmpty);
            m_overrideTabViewController.CredentialOverrideDataModel.Bind("toggleE2Tags", ConnectionOverrideModel, "toggleE2Tags", null);

            m_overrideTabViewController.CredentialOverrideDataModel.Bind("gatewayCredential", ConnectionOverrideModel, "gatewayCredential", null);
            m_overrideTabViewController.CredentialOverrideDataModel.Bind("toggleMaskSensitive", ConnectionOverrideModel, "toggleMaskSensitive", null);
            m_overrideTabViewController.CredentialOverrideDataModel.Bind("toggleRequestProfile", ConnectionOverrideModel, "toggleRequestProfile", null);

            // Reading the inner View loads it if needed, and it becomes this controller's view, so
            // this LoadView loads no nib of its own.
            this.View = m_overrideTabViewController.View;
        }
    }
}
