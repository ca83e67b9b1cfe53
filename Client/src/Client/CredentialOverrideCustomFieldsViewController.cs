/*
 * Defines a view and its controller for overriding three custom credential fields. The
 * parameterless constructor loads the CredentialOverrideCustomFieldsView nib. Once the outlets are
 * connected, AwakeFromNib binds each password view's text field to a matching key on the
 * controller. Typed text then flows straight into the controller's key-value properties.
 */
using System;
using AppKit;
using Client.Controls;
using Daldevel.RemoteDesktopManager;
using Foundation;

namespace Client
{
    [Register("CredentialOverrideCustomFieldsView")]
    public class CredentialOverrideCustomFieldsView : BaseView
    {
        public CredentialOverrideCustomFieldsView(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CredentialOverrideCustomFieldsView(NSCoder coder) : base(coder)
        {
        }
    }

    [Register("CredentialOverrideCustomFieldsViewController")]
    public class CredentialOverrideCustomFieldsViewController : BaseOverrideController
    {
        public CredentialOverrideCustomFieldsViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CredentialOverrideCustomFieldsViewController(NSCoder coder) : base(coder)
        {
        }

        public CredentialOverrideCustomFieldsViewController() : base("CredentialOverrideCustomFieldsView")
        {
        }

        /// <summary>
        /// Hides the base View with a typed getter; the cast throws InvalidCastException if the
        /// loaded view is some other class.
        /// </summary>
        public new CredentialOverrideCustomFieldsView View
        {
            get { return (CredentialOverrideCustomFieldsView) base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Shared by all three bindings so that every keystroke pushes the value into the bound
            // key, not only the end of editing.
            var bindingOptions = new NSObjectExtensions.BindingOptions
            {
                ContinuouslyUpdatesValue = true
            };

            // Outlets are connected by the time AwakeFromNib runs, so they can be used here; each
            // field binds to its own key, shows a toggle button and hides the option button.
            this.pvCustomField1.TextField.Bind("value", this, "customField1", bindingOptions);
            this.pvCustomField1.ShowToggleButton = true;
            this.pvCustomField1.ShowOptionButton = false;

            this.pvCustomField2.TextField.Bind("value", this, "customField2", bindingOptions);
            this.pvCustomField2.ShowToggleButton = true;
            this.pvCustomField2.ShowOptionButton = false;

            this.pvCustomField3.TextField.Bind("value", this, "customField3", bindingOptions);
            this.pvCustomField3.ShowToggleButton = true;
            this.pvCustomField3.ShowOptionButton = false;
        }

        [Outlet]
        private RDMPasswordView pvCustomField1 { get; set; }

        [Outlet]
        private RDMPasswordView pvCustomField2 { get; set; }

        [Outlet]
        private RDMPasswordView pvCustomField3 { get; set; }

        /// <summary>
        /// Disposes each outlet and clears its reference; the null checks make a second call do
        /// nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (pvCustomField1 != null)
            {
                pvCustomField1.Dispose();
                pvCustomField1 = null;
            }

            if (pvCustomField2 != null)
            {
                pvCustomField2.Dispose();
                pvCustomField2 = null;
            }

            if (pvCustomField3 != null)
            {
                pvCustomField3.Dispose();
                pvCustomField3 = null;
            }
        }
    }
}
