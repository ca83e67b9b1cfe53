/*
 * Builds the RDP authentication tab as a UIGrid of boxes whose controls are bound by Cocoa key
 * paths to the connection model, so edits flow into the model without explicit save code. A
 * KVO-exposed EditEnabled flag drives the enabled state of every editable control. In batch edit
 * an extra override checkbox is bound to OverrideOnBatch, and an observer registered in LoadView
 * recomputes EditEnabled whenever it changes. On OK the base validation runs first, then the KDC
 * proxy name is cleared unless the detection method is explicit.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class RemoteDesktopConnectionAuthenticationTabViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Starts true but is recomputed in LoadView from the batch state before any control binds
        /// to it.
        /// </summary>
        private bool editEnabled = true;
        /// <summary>
        /// Only meaningful in batch edit, where it is toggled by the override checkbox.
        /// </summary>
        private bool overrideOnBatch = false;

        public RemoteDesktopConnectionAuthenticationTabViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
        {
        }

        /// <summary>
        /// Exported so the "self.editEnabled" bindings can observe it by key.
        /// </summary>
        [Export("editEnabled")]
        public bool EditEnabled
        {
            get
            {
                return editEnabled;
            }
            set
            {
                // The change notifications let every control bound to "enabled" update when the
                // value changes.
                WillChangeValue("editEnabled");
                editEnabled = value;
                DidChangeValue("editEnabled");
            }
        }

        [Export("overrideOnBatch")]
        public bool OverrideOnBatch
        {
            get
            {
                return overrideOnBatch;
            }
            set
            {
                // These notifications also trigger the observer registered in LoadView, which
                // recomputes EditEnabled.
                WillChangeValue("overrideOnBatch");
                overrideOnBatch = value;
                DidChangeValue("overrideOnBatch");
            }
        }

        public override void LoadView()
        {
            base.LoadView();
            // Registered before the override checkbox is bound, so each toggle of that checkbox
            // runs OverrideOnBatchChanged.
            ObservingHandler.StartObserving(this, "overrideOnBatch".ToNSString(), NSKeyValueObservingOptions.New, this.OverrideOnBatchChanged);
            // Outside batch edit this is true; in batch edit it is false until the override is
            // checked (BatchEdit true, OverrideOnBatch false gives false; both true gives true).
            this.EditEnabled = !BatchEdit || OverrideOnBatch;

            UIGrid.UIGrid grid = new UIGrid.UIGrid(this.Class.Name);

            if (BatchEdit)
            {
                // The override checkbox exists only in batch edit, and its value binding writes
                // through the OverrideOnBatch setter.
                UIBox overrideBox = grid.CreateBox(false);
                var cb3 = new UICheckBoxCell(UIResources.lblOverride);
                cb3.NativeButton.Bind("value", this, "self.overrideOnBatch", null);

                overrideBox.CreateCheckboxRow(cb3);
            }

            UIBox authenticationBox = grid.CreateBox(UIResources.lblAuthentication);
            UIMultiLineLabelCell lbl = new UIMultiLineLabelCell(UIResources.lblRDPAuthenticationText, 40);
            // The row height reuses the 40 passed to the label plus the label's top padding, so
            // the multi-line text fits.
            authenticationBox.CreateRow(40 + lbl.TopPadding, lbl);

            UILabelCell checkboxLBLCell = new UILabelCell(UIResources.lblRDPAuthenticationPolicyText, false) { TopPadding = 2 };
            checkboxLBLCell.NativeLabel.Alignment = NSTextAlignment.Left;
            authenticationBox.CreateCheckboxRow(checkboxLBLCell);
            UIPopUpButtonCell authentificationCell = new UIPopUpButtonCell(280);
            // Standard pop-up bindings: content supplies the level objects, contentValues shows
            // each one's text, and selectedObject writes the choice back to the model.
            authentificationCell.NativeButton.Bind("content", this, "self.connectionModel.availableAuthentificationLevels", null);
            authentificationCell.NativeButton.Bind("contentValues", this, "self.connectionModel.availableAuthentificationLevels.text", null);
            authentificationCell.NativeButton.Bind("selectedObject", this, "self.connectionModel.authentificationLevel", null);
            // Every editable control below repeats this binding, so batch edit without the
            // override leaves the whole tab read-only.
            authentificationCell.NativeButton.Bind("enabled", this, "self.editEnabled", null);
            authenticationBox.CreateStandardRow(authentificationCell);

            UICheckBoxCell networkLevelAuthentificationCell = new UICheckBoxCell(UIResources.lblNetworkLevelAuthentication);
            networkLevelAuthentificationCell.NativeButton.Bind("value", this, "self.connectionModel.RDPConnection.networkLevelAuthentication", null);
            networkLevelAuthentificationCell.NativeButton.Bind("enabled", this, "self.editEnabled", null);
            authenticationBox.CreateCheckboxRow(networkLevelAuthentificationCell);

            UIBox securityBox = grid.CreateBox(UIResources.gbTransportSecurity);
            UICheckBoxCell transportLayerSecurityCell = new UICheckBoxCell(UIResources.lblEnableTransportLayerSecurity);
            transportLayerSecurityCell.NativeButton.Bind("value", this, "self.connectionModel.RDPConnection.tlsSecurity", null);
            transportLayerSecurityCell.NativeButton.Bind("enabled", this, "self.editEnabled", null);
            securityBox.CreateCheckboxRow(transportLayerSecurityCell);

            UICheckBoxCell rdpLayerSecurityCell = new UICheckBoxCell(UIResources.lblEnableRDPSecurity);
            rdpLayerSecurityCell.NativeButton.Bind("value", this, "self.connectionModel.RDPConnection.rdpSecurity", null);
            rdpLayerSecurityCell.NativeButton.Bind("enabled", this, "self.editEnabled", null);
            securityBox.CreateCheckboxRow(rdpLayerSecurityCell);

            UICheckBoxCell aadSSOSecurityCell = new UICheckBoxCell(UIResources.lblEnableAzureADSSO);
            aadSSOSecurityCell.NativeButton.Bind("value", this, "self.connectionModel.RDPConnection.enableAzureADSSO", null);
            aadSSOSecurityCell.NativeButton.Bind("enabled", this, "self.editEnabled", null);
            securityBox.CreateCheckboxRow(aadSSOSecurityCell);


            UIBox sspiBox = grid.CreateBox(StaticResources.SSPI);
            UIPopUpButtonCell rdpSSPIModuleCell = new UIPopUpButtonCell(280);
            rdpSSPIModuleCell.NativeButton.Bind("content", this, "self.connectionModel.RDPConnection.availableSspiModuleTypes", null);
            rdpSSPIModuleCell.NativeButton.Bind("contentValues", this, "self.connectionModel.RDPConnection.availableSspiModuleTypes.text", null);
            rdpSSPIModuleCell.NativeButton.Bind("selectedObject", this, "self.connectionModel.RDPConnection.sspiModuleType", null);
            rdpSSPIModuleCell.NativeButton.Bind("enabled", this, "self.editEnabled", null);
            sspiBox.CreateStandardRow(new UILabelCell(UIResources.lblRDPSSPIModule, 160, true), rdpSSPIModuleCell);

            UIPopUpButtonCell rdpAuthenticationPackageCell = new UIPopUpButtonCell(280);
            rdpAuthenticationPackageCell.NativeButton.Bind("content", this, "self.connectionModel.RDPConnection.availableRdpAuthenticationPackages", null);
            rdpAuthenticationPackageCell.NativeButton.Bind("contentValues", this, "self.connectionModel.RDPConnection.availableRdpAuthenticationPackages.text", null);
            rdpAuthenticationPackageCell.NativeButton.Bind("selectedObject", this, "self.connectionModel.RDPConnection.rdpAuthenticationPackage", null);
            rdpAuthenticationPackageCell.NativeButton.Bind("enabled", this, "self.editEnabled", null);
            sspiBox.CreateStandardRow(new UILabelCell(UIResources.lblRDPAuthenticationPackage, 160, true), rdpAuthenticationPackageCell);

            UIPopUpButtonCell kdcDetectionMethodCell = new UIPopUpButtonCell(280);
            kdcDetectionMethodCell.NativeButton.Bind("content", this, "self.connectionModel.RDPConnection.availableKDCDetectionMethods", null);
            kdcDetectionMethodCell.NativeButton.Bind("contentValues", this, "self.connectionModel.RDPConnection.availableKDCDetectionMethods.text", null);
            kdcDetectionMethodCell.NativeButton.Bind("selectedObject", this, "self.connectionModel.RDPConnection.kdcDetectionMethod", null);
            kdcDetectionMethodCell.NativeButton.Bind("enabled", this, "self.editEnabled", null);
            sspiBox.CreateStandardRow(new UILabelCell(UIResources.lblKDCDetectionMethod, 160, true), kdcDetectionMethodCell);

            UITextFieldCell kdcDetectionFQDNCell = new UITextFieldCell(280);
            // ContinuouslyUpdatesValue pushes each keystroke into the model instead of waiting for
            // editing to end.
            kdcDetectionFQDNCell.NativeTextField.Bind("value", this, "self.connectionModel.RDPConnection.kDCProxyName", new NSDictionary(NSBindingOption.ContinuouslyUpdatesValue, NSObject.FromObject(true)));
            // Cocoa combines enabled and enabled2 with AND, so the field is editable only when the
            // detection method is explicit and editing is enabled.
            kdcDetectionFQDNCell.NativeTextField.Bind("enabled", this, "self.connectionModel.RDPConnection.isExplicitKDCDetectionMethod", null);
            kdcDetectionFQDNCell.NativeTextField.Bind("enabled2", this, "self.editEnabled", null);
            sspiBox.CreateStandardRow(new UILabelCell(UIResources.lblKDCServerURL, 160, true), kdcDetectionFQDNCell);

            // The preferred size is taken from the grid's minimum size before the grid is
            // embedded.
            View.PreferredSize = grid.GetMinimumSize(false, false);
            grid.EmbedUnder(View, null, null);

        }

        public override bool OnBeforeOKClick()
        {
            // Base validation runs first; a failure there stops the KDC cleanup as well.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Any proxy name typed while Explicit was selected is discarded if another method was
            // chosen, so it is not saved.
            if (ConnectionModel.Connection.RDP.KDCDetectionMethod != RDPKDCDetectionMethod.Explicit)
            {
                ConnectionModel.RDPConnection.KDCProxyName = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// KVO callback for overrideOnBatch; it applies the same formula LoadView uses for the
        /// initial value.
        /// </summary>
        private void OverrideOnBatchChanged()
        {
            EditEnabled = !BatchEdit || OverrideOnBatch;
        }
    }
}
