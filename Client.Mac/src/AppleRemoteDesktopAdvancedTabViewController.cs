/*
 * Exposes the VNC compression settings of the connection being edited to Cocoa bindings, and keeps
 * two enablement flags in step with the preferred VNC encoding. The level properties read and
 * write ConnectionModel.VNC directly, so the controls and the model share one value. AwakeFromNib
 * computes the flags from the current encoding and then registers this controller as a key-value
 * observer of that encoding. ObserveValue recomputes the flags on each change. Release removes the
 * observer, which pairs with the registration made in AwakeFromNib.
 */
using System;
using Foundation;
using AppKit;
using ObjCRuntime;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Xamarin;
using Daldevel.RemoteDesktopManager.Data;
using VNCEncoding = Daldevel.Hub.Interoperability.Common.VNCEncoding;

namespace Daldevel.RemoteDesktopManager {
    [Register ("AppleRemoteDesktopAdvancedTabViewController")]
    public class AppleRemoteDesktopAdvancedTabViewController : BaseSettingsViewController {
        private Foundation.NSArray mainMonitorObserver;
        private bool _customCompressionLevelEnabled;
        private bool _jpegCompressionLevelEnabled;

        public AppleRemoteDesktopAdvancedTabViewController (IntPtr handle) : base (handle) {
            // Note: this .ctor should not contain any initialization logic.
            Initialize ();
        }

        [Export ("initWithCoder:")]
        public AppleRemoteDesktopAdvancedTabViewController (NSCoder coder) : base (coder) {
            // Note: this .ctor should not contain any initialization logic.
            Initialize ();
        }

        public AppleRemoteDesktopAdvancedTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "AppleRemoteDesktopAdvancedTabViewController", NSBundle.MainBundle)
        {
            // Note: this .ctor should not contain any initialization logic.
            Initialize();
        }

        #region Business Logic

        //=======================================================
        // PUBLIC PROPERTIES
        //=======================================================
        [Export ("customCompressionLevel")]
        public NSNumber CustomCompressionLevel {
            get {
                // Reads straight through to the model, so any change made elsewhere to the model
                // shows here on the next read.
                return ConnectionModel.VNC.CustomCompressionLevel;
            }
            set {
                // The property changes the model rather than a backing field, so the Will/Did pair
                // is what tells bound controls to refresh.
                WillChangeValue ("customCompressionLevel");
                // A null value, such as a cleared field, leaves the stored level unchanged but
                // still sends the notifications, so the control re-reads and shows the old level.
                if (value != null) {
                    ConnectionModel.VNC.CustomCompressionLevel = value.Int32Value;
                }

                DidChangeValue ("customCompressionLevel");
            }
        }

        [Export ("customCompressionLevelEnabled")]
        public bool CustomCompressionLevelEnabled {
            get {
                // Set only by AwakeFromNib and ObserveValue; it is a derived flag rather than
                // model data.
                return _customCompressionLevelEnabled;
            }
            set {
                WillChangeValue ("customCompressionLevelEnabled");
                _customCompressionLevelEnabled = value;
                DidChangeValue ("customCompressionLevelEnabled");
            }
        }

        [Export ("jPEGCompressionLevel")]
        public NSNumber JPEGCompressionLevel {
            get {
                return ConnectionModel.VNC.JPEGCompressionLevel;
            }
            set {
                // The key string must match the Export name exactly, including its unusual casing,
                // or observers never see the change.
                WillChangeValue ("jPEGCompressionLevel");
                if (value != null) {
                    ConnectionModel.VNC.JPEGCompressionLevel = value.Int32Value;
                }

                DidChangeValue ("jPEGCompressionLevel");
            }
        }

        [Export ("jpegCompressionLevelEnabled")]
        public bool JPEGCompressionLevelEnabled {
            get {
                return _jpegCompressionLevelEnabled;
            }
            set {
                // The casing of this key differs from the level property's key; each one stays
                // consistent with its own Export attribute.
                WillChangeValue ("jpegCompressionLevelEnabled");
                _jpegCompressionLevelEnabled = value;
                DidChangeValue ("jpegCompressionLevelEnabled");
            }
        }

        public new AppleRemoteDesktopAdvancedTabView View {
            // The cast throws if the nib's view is of another type.
            get { return (AppleRemoteDesktopAdvancedTabView) base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Custom compression applies to both Zlib and Tight; JPEG quality applies only
            // to Tight.
            CustomCompressionLevelEnabled = (ConnectionModel.VNC.VNCPreferredEncodingValue != null && (ConnectionModel.VNC.VNCPreferredEncodingValue.Value == (int)VNCEncoding.Zlib || ConnectionModel.VNC.VNCPreferredEncodingValue.Value == (int)VNCEncoding.Tight));
            JPEGCompressionLevelEnabled = (ConnectionModel.VNC.VNCPreferredEncodingValue != null && ConnectionModel.VNC.VNCPreferredEncodingValue.Value == (int)VNCEncoding.Tight);
            // Observation starts only after the flags hold valid values, and it asks only for the
            // new value, which ObserveValue reads.
            ConnectionModel.VNC.AddObserver (this, "vNCPreferredEncodingValue".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            // Only the VNC model's encoding key is handled here; every other notification goes to
            // the base class so its observers keep working.
            if (observed == ConnectionModel.VNC && (string)keyPath == "vNCPreferredEncodingValue")
            {
                // The 'as' cast yields null when the new value is not an EnumValueModel, and that
                // null disables both levels.
                var value = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                CustomCompressionLevelEnabled = (value != null && (value.Value == (int)VNCEncoding.Zlib || value.Value == (int) VNCEncoding.Tight));
                JPEGCompressionLevelEnabled = (value != null && value.Value == (int)VNCEncoding.Tight);
            }
            else
            {
                base.ObserveValue(keyPath, observed, change, context);
            }
        }

        public override bool Release()
        {
            // When the base class declines the release, the observer stays registered.
            if (!base.Release())
            {
                return false;
            }
            if (ConnectionModel != null)
            {
                if (ConnectionModel.VNC != null)
                {
                    ConnectionModel.VNC.RemoveObserver(this, "vNCPreferredEncodingValue", IntPtr.Zero);
                }
            }
            return true;
        }

        #endregion
    }
}
