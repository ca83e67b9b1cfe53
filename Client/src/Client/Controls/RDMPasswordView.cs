/*
 * Specializes the password view with view and lock icons on the toggle and a password generator
 * behind the options button. It observes its field's text itself and, on each change, updates the
 * toggle's icon and tooltip from whether the field shows its text; it removes that observer on
 * dispose. A generated password is written through the field's value binding into the bound model
 * object instead of into the field.
 */
using AppKit;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;

namespace Client.Controls
{
    [Register("RDMPasswordView")]
    public class RDMPasswordView : PasswordView
    {
        #region Private Fields

        private SecurityConnectionModel _security;

        #endregion

        #region Contructors

        public RDMPasswordView(CGRect frameRect) : base(frameRect)
        {
            // The base constructor has already run its own Initialize, so the subviews exist when
            // this one sets images and the generator action.
            Initialize();
        }

        public RDMPasswordView(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        public RDMPasswordView() : base()
        {
            Initialize();
        }

        #endregion

        #region Public Properties

        [Export("security")]
        public SecurityConnectionModel Security
        {
            get { return _security; }
            set { _security = value; }
        }

        /// <summary>
        /// The credential profile the password is taken from, and whether the password list shows: the VPN
        /// pages bind them (the SonicWall page shows the list while its login is entered).
        /// </summary>
        [Export("CredentialProfile")]
        public NSObject CredentialProfile { get; set; }

        [Export("ShowPasswordList")]
        public bool ShowPasswordList { get; set; }

        #endregion

        #region Events Members

        /// <summary>
        /// Only stringValue changes from the field are handled here; anything else passes to the
        /// base implementation.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, nint context)
        {
            if (observedObject == TextField)
            {
                if ((string)keyPath == "stringValue")
                {
                    SetToggleButtonState();
                    return;
                }
            }

            base.ObserveValue(keyPath, observedObject, change, context);
        }

        protected override void Dispose(bool disposing)
        {
            if (TextField != null)
            {
                // Balances the observer added in Initialize before the base dispose runs.
                TextField.RemoveObserver(this, "stringValue", IntPtr.Zero);
            }

            base.Dispose(disposing);
        }
        
        #endregion

        #region IBindActions Members

        protected void SetToggleButtonState()
        {
            // While the text is shown, the toggle offers to hide it with the lock icon; otherwise
            // it offers to view it.
            if (TextField.ShowsText)
            {	
                ToggleButton.Image = Resources.LockTemplate;
                ToggleButton.ToolTip = UIResources.butViewPassword_Hide;
            }
            else
            {
                ToggleButton.Image = Resources.ViewTemplate;
                ToggleButton.ToolTip = UIResources.butViewPassword_View;
            }
        }
        #endregion

        #region Private Methods

        private void Initialize()
        {
            ToggleButton.Image = Resources.ViewTemplate;
            ToggleButton.ToolTip = UIResources.butViewPassword_View;

            OptionButton.Image = Resources.PasswordGeneratorTemplate;
            OptionButton.Target = this;
            OptionButton.Action = new ObjCRuntime.Selector("openPasswordGeneratorTool");
            OptionButton.ToolTip = UIResources.lblPasswordGenerator;

            // Triggers ObserveValue on each text change, which keeps the toggle icon in step with
            // the reveal state.
            TextField.AddObserver(this, "stringValue".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        #endregion

        #region Action

        [Export("openPasswordGeneratorTool")]
        private void OpenPasswordGeneratorTool()
        {
            string password = null;
            password = UIService.ShowPasswordGenerator(true, _security);

            // A null or empty result writes nothing. The password is set on the observed object at
            // the bound key path, so the model updates and the field picks it up through its
            // binding; with no value binding, nothing is written.
            if (!string.IsNullOrEmpty(password))
            {
                var bindings = TextField.GetBindingInfo(AppkitConstants.NSValueBinding);
                if(bindings != null)
                {
                    bindings.ObjectForKey(AppkitConstants.NSObservedObjectKey).SetValueForKeyPath((NSString)password, (NSString)bindings.ObjectForKey(AppkitConstants.NSObservedKeyPathKey));
                }
            }
        }
        #endregion
    }
}
