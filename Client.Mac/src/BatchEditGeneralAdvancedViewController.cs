/*
 * Holds two override flags for the advanced general page of a batch edit and exposes them to Cocoa
 * bindings under their exported key names. Every change is wrapped in key-value notifications so
 * bound controls refresh. The page's root view, loaded from the BatchEditGeneralAdvancedView nib,
 * is reached through a typed View property.
 */
using System;
using System.Linq;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchEditGeneralAdvancedViewController")]
    public class BatchEditGeneralAdvancedViewController : BaseBatchEditGeneralViewController
    {
        #region Constructors

        // Called when created from unmanaged code
        public BatchEditGeneralAdvancedViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public BatchEditGeneralAdvancedViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the BatchEditGeneralAdvancedView nib from the main bundle, so the name must match
        /// that nib resource.
        /// </summary>
        public BatchEditGeneralAdvancedViewController() : base("BatchEditGeneralAdvancedView", NSBundle.MainBundle)
        {
        }

        #endregion

        private bool _overrideAllowOpenMultiple;
        [Export("overrideAllowOpenMultiple")]
        public bool OverrideAllowOpenMultiple
        {
            get => _overrideAllowOpenMultiple;
            // The setter is private, so only this class can change the flag; the Will/Did pair
            // around the write lets observers of the exported key see the change.
            private set
            {
                WillChangeValue("overrideAllowOpenMultiple");
                _overrideAllowOpenMultiple = value;
                DidChangeValue("overrideAllowOpenMultiple");
            }
        }

        private bool _overrideUsernameFormat;
        [Export("overrideUsernameFormat")]
        public bool OverrideUsernameFormat
        {
            get => _overrideUsernameFormat;
            set
            {
                WillChangeValue("overrideUsernameFormat");
                _overrideUsernameFormat = value;
                DidChangeValue("overrideUsernameFormat");
            }
        }
        
        /// <summary>
        /// Casts base.View, so the nib's root view must be a BatchEditGeneralAdvancedView or the
        /// cast throws.
        /// </summary>
        public new BatchEditGeneralAdvancedView View => (BatchEditGeneralAdvancedView)base.View;
    }
}
