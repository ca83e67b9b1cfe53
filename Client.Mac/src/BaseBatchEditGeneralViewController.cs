/*
 * Holds the connection model that every batch-edit general page edits and publishes it to Cocoa
 * key-value coding as "connectionOverride", so that subclasses can bind child controllers and
 * controls to that key.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    public abstract class BaseBatchEditGeneralViewController : BaseViewController
    {
        private Client.Scaffolds.ConnectionModel insConnectionOverride;

        public BaseBatchEditGeneralViewController(IntPtr handle) : base (handle)
        {
        }
        
        [Export("initWithCoder:")]
        public BaseBatchEditGeneralViewController(NSCoder coder) : base (coder)
        {
        }
        
        public BaseBatchEditGeneralViewController(string nibName, NSBundle bundle) : base (nibName, bundle)
        {
        }

        [Export("connectionOverride")]
        protected Client.Scaffolds.ConnectionModel ConnectionOverride
        {
            get
            {
                return insConnectionOverride;
            }
            set
            {
                // The will/did change pair makes the replacement visible to key-value observers,
                // so bindings made on "connectionOverride" pick up the new model instead of
                // keeping the old one.
                WillChangeValue("connectionOverride");
                insConnectionOverride = value;
                DidChangeValue("connectionOverride");
            }
        }
    }
}
