/*
 * General tab of a connection override dialog. AwakeFromNib embeds a
 * CredentialOverrideTabViewController in the credentials box, binds its data model key by key to
 * ConnectionOverrideModel, and sizes this view around it. A KVO observer on DisplayModeValue keeps
 * CanSelectMonitor in step with the chosen display mode, and OverrideDisplay clears that mode when
 * switched off. The jump button opens a modal jump editor and then refreshes its own label. OK
 * validation runs the base checks and then the embedded credential controller's checks.
 */
using System;

using Foundation;
using AppKit;

using Client;
using Client.Scaffolds;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Managers;

using Daldevel.RemoteDesktopManager.Utilities;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionOverrideGeneralTabViewController")]
    public class ConnectionOverrideGeneralTabViewController : BaseOverrideController
    {
        /// <summary>
        /// Passed to the jump dialog so it edits jumps for this connection.
        /// </summary>
        private readonly Guid connectionID;
        private bool canSelectMonitor;
        /// <summary>
        /// Created in AwakeFromNib; OnBeforeOKClick dereferences it, so it must run after the nib
        /// has loaded.
        /// </summary>
        private CredentialOverrideTabViewController controller;
        private bool overrideDisplay;
        /// <summary>
        /// Forwarded to the embedded credential controller when it is created.
        /// </summary>
        private readonly bool supportPamOption;

        public ConnectionOverrideGeneralTabViewController(IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public ConnectionOverrideGeneralTabViewController(NSCoder coder) : base (coder)
        {
        }

        public ConnectionOverrideGeneralTabViewController(Guid connectionID, bool supportPamOption) : base ("ConnectionOverrideGeneralTabViewController")
        {
            this.connectionID = connectionID;
            this.supportPamOption = supportPamOption;
        }

        [Outlet]
        private NSBox boxCredentials { get; set; }

        [Outlet]
        private NSButton butJump { get; set; }

        [Action("butJumpClick:")]
        private void JumpClick(NSObject sender)
        {
            // The using block disposes the dialog once ShowDialog returns.
            using (ConnectionJumpViewController frm = new ConnectionJumpViewController(this.connectionID, ConnectionOverrideModel.Jump))
            {
                frm.ShowDialog();
            }

            // Called after the dialog closes so the button shows whatever jump setting the dialog
            // left in the model.
            this.RefreshJumpLabel();
        }

        private void Cleanup()
        {
            if (this.butJump != null)
            {
                butJump.Dispose();
                butJump = null;
            }
            if (this.boxCredentials != null)
            {
                boxCredentials.Dispose();
                boxCredentials = null;
            }

        }

        /// <summary>
        /// Exported for bindings; the setter wraps the assignment in WillChangeValue/DidChangeValue
        /// so bound controls are notified, which a plain field write would not do.
        /// </summary>
        [Export("canSelectMonitor")]
        public bool CanSelectMonitor
        {
            get { return this.canSelectMonitor; }
            set
            {
                WillChangeValue("canSelectMonitor");
                this.canSelectMonitor = value;
                DidChangeValue("canSelectMonitor");
            }
        }

        [Export("overrideDisplay")]
        public bool OverrideDisplay
        {
            get { return this.overrideDisplay; }
            set
            {
                WillChangeValue("overrideDisplay");
                this.overrideDisplay = value;

                // Unchecking the override clears the display mode; once observing has started,
                // this also fires DisplayModeValueChanged, which drops CanSelectMonitor to false.
                if (!value)
                    this.ConnectionOverrideModel.DisplayModeValue = null;

                DidChangeValue("overrideDisplay");
            }
        }

        public new ConnectionOverrideGeneralTabView View => (ConnectionOverrideGeneralTabView) base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Each Bind keeps a credential data model property in sync with the override model key
            // of the same name, so edits in the embedded tab land directly on the override.
            this.controller = new CredentialOverrideTabViewController(this.supportPamOption);
            this.controller.CredentialOverrideDataModel.Bind("CredentialsType", this.ConnectionOverrideModel, "CredentialsType", null);
            this.controller.CredentialOverrideDataModel.Bind("Domain", this.ConnectionOverrideModel, "Domain", null);
            this.controller.CredentialOverrideDataModel.Bind("Username", this.ConnectionOverrideModel, "Username", null);
            this.controller.CredentialOverrideDataModel.Bind("UsernameSess", this.ConnectionOverrideModel, "UsernameSess", null);
            this.controller.CredentialOverrideDataModel.Bind("CredentialPurpose", this.ConnectionOverrideModel, "CredentialPurpose", null);
            this.controller.CredentialOverrideDataModel.Bind("SupportsPAM", this.ConnectionOverrideModel, "SupportsPAM", null);

            this.controller.CredentialOverrideDataModel.Bind("DataEntryMode", this.ConnectionOverrideModel, "DataEntryMode", null);
            this.controller.CredentialOverrideDataModel.Bind("CredentialConnection", this.ConnectionOverrideModel, "CredentialConnection", null);
            this.controller.CredentialOverrideDataModel.Bind("OverridePassword", this.ConnectionOverrideModel, "OverridePassword", null);
            this.controller.CredentialOverrideDataModel.Bind(new NSString("Password"), this.ConnectionOverrideModel, "Password", ObjectHelper.NSDictionaryEmpty);
            this.controller.CredentialOverrideDataModel.Bind("OverridePrivateKey", this.ConnectionOverrideModel, "OverridePrivateKey", null);

            this.controller.CredentialOverrideDataModel.Bind("PrivateKey", this.ConnectionOverrideModel, "PrivateKey", null);

            this.controller.CredentialOverrideDataModel.Bind(new NSString("PrivateKeyPassword"), this.ConnectionOverrideModel, "PrivateKeyPassword", ObjectHelper.NSDictionaryEmpty);
            this.controller.CredentialOverrideDataModel.Bind("OverrideCredentialConnection", this.ConnectionOverrideModel, "OverrideCredentialConnection", null);
            this.controller.CredentialOverrideDataModel.Bind("PopulateMode", this.ConnectionOverrideModel, "PopulateMode", null);
            this.controller.CredentialOverrideDataModel.Bind("OverridePasswordQuality", this.ConnectionOverrideModel, "OverridePasswordQuality", null);
            this.controller.CredentialOverrideDataModel.Bind("ApplyPasswordQualityToLinkedOnly", this.ConnectionOverrideModel, "ApplyPasswordQualityToLinkedOnly", null);
            this.controller.CredentialOverrideDataModel.Bind("VPNConnection", this.ConnectionOverrideModel, "VPNConnection", null);
            this.controller.CredentialOverrideDataModel.Bind("OverrideVPNConnection", this.ConnectionOverrideModel, "OverrideVPNConnection", null);

            this.boxCredentials.ContentView = this.controller.View;
            // Preferred height keeps the space outside the box: with a 400-point view, a 300-point
            // box and a 500-point embedded view, the height becomes 500 + (400 - 300) = 600.
            this.View.PreferredSize = new CoreGraphics.CGSize(this.controller.View.PreferredSize.Width, this.controller.View.PreferredSize.Height + (this.View.Frame.Height - this.boxCredentials.Frame.Height));
            // The box takes the embedded view's exact preferred size so the content fits without
            // clipping.
            this.boxCredentials.SetFrameSize(this.controller.View.PreferredSize);

            // Sets the initial monitor state, since the observer below only reports later changes.
            this.SetFreeRdpGeometryOptionCanChangeState();

            // The override checkbox starts checked only when the model already carries a display
            // mode.
            this.OverrideDisplay = this.ConnectionOverrideModel.DisplayModeValue != null;

            // Observing starts after the initial state is set, so the assignments above do not
            // trigger the handler.
            this.ObservingHandler.StartObserving(this.ConnectionOverrideModel, "DisplayModeValue", NSKeyValueObservingOptions.New, this.DisplayModeValueChanged);
            this.RefreshJumpLabel();
        }

        public override bool OnBeforeOKClick()
        {
            // The embedded credential controller is asked only if the base validation passes.
            if (!base.OnBeforeOKClick())
                return false;

            return this.controller.OnBeforeOKClick();
        }

        private void DisplayModeValueChanged(string key, NSObject val, NSDictionary changes)
        {
            this.SetFreeRdpGeometryOptionCanChangeState();
        }

        private void RefreshJumpLabel()
        {
            this.butJump.Title = JumpManager.GetJumpLabel(this.ConnectionOverrideModel.Jump.JumpConnection);
            // Resizes the button to fit the new label text.
            this.butJump.SizeToFit();
        }

        private void SetFreeRdpGeometryOptionCanChangeState()
        {
            // False when no display mode is set or the value is 1; any other value, such as 2,
            // enables monitor selection.
            this.CanSelectMonitor = this.ConnectionOverrideModel.DisplayModeValue != null && this.ConnectionOverrideModel.DisplayModeValue.Value != 1;
        }
    }
}
