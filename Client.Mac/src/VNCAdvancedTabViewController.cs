/*
 * Advanced VNC settings tab that exposes the connection model's compression levels to the nib
 * through key-value coding and tracks which level controls are enabled. The enabled flags follow
 * the preferred encoding: custom compression for Zlib, Default or Tight, and JPEG for Tight or
 * Default. Both flags are computed once in AwakeFromNib, then recomputed whenever the VNC model
 * reports a change to its preferred encoding. Release must remove that observer once the base
 * release succeeds.
 */
namespace Daldevel.RemoteDesktopManager
{
    using AppKit;
    using Business;
    using Client;
    using Client.Scaffolds;
    using Foundation;
    using System;
    using VNCEncoding = Daldevel.Hub.Interoperability.Common.VNCEncoding;

    [Register("VNCAdvancedTabViewController")]
    public class VNCAdvancedTabViewController : BaseSettingsViewController
    {
        public VNCAdvancedTabViewController (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public VNCAdvancedTabViewController(NSCoder coder) : base(coder)
        {
        }

        public VNCAdvancedTabViewController (IConnectionTypeDescriptor descriptor) : base (descriptor, "VNCAdvancedTabViewController", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// The getter wraps the model's integer in an NSNumber. The setter skips a null value, so
        /// clearing the field keeps the last level, but observers are still notified.
        /// </summary>
        [Export("customCompressionLevel")]
        public NSNumber CustomCompressionLevel
        {
            get
            {
                return (NSNumber)this.ConnectionModel.VNC.CustomCompressionLevel;
            }
            set
            {
                this.WillChangeValue("customCompressionLevel");
                if (value != null)
                {
                    this.ConnectionModel.VNC.CustomCompressionLevel = value.Int32Value;
                }
                this.DidChangeValue("customCompressionLevel");
            }
        }

        [Export("customCompressionLevelEnabled")]
        public bool CustomCompressionLevelEnabled
        {
            get { return _customCompressionLevelEnabled; }
            set
            {
                this.WillChangeValue("customCompressionLevelEnabled");
                _customCompressionLevelEnabled = value;
                this.DidChangeValue("customCompressionLevelEnabled");
            }
        }

        /// <summary>
        /// Same rules as the custom level: null leaves the model's JPEG level unchanged, and the
        /// change notifications still fire.
        /// </summary>
        [Export("jPEGCompressionLevel")]
        public NSNumber JPEGCompressionLevel
        {
            get
            {
                return (NSNumber)this.ConnectionModel.VNC.JPEGCompressionLevel;
            }
            set
            {
                this.WillChangeValue("jPEGCompressionLevel");
                if (value != null)
                {
                    this.ConnectionModel.VNC.JPEGCompressionLevel = value.Int32Value;
                }
                this.DidChangeValue("jPEGCompressionLevel");
            }
        }

        /// <summary>
        /// This key is "jpegCompressionLevelEnabled", cased differently from
        /// "jPEGCompressionLevel", and bindings must use the exact string.
        /// </summary>
        [Export("jpegCompressionLevelEnabled")]
        public bool JPEGCompressionLevelEnabled
        {
            get { return _jPEGCompressionLevelEnabled; }
            set
            {
                this.WillChangeValue("jpegCompressionLevelEnabled");
                _jPEGCompressionLevelEnabled = value;
                this.DidChangeValue("jpegCompressionLevelEnabled");
            }
        }

        public new VNCAdvancedTabView View => (VNCAdvancedTabView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Example: Zlib enables custom compression and disables JPEG; Tight or Default enables
            // both; a null encoding disables both.
            this.CustomCompressionLevelEnabled = this.ConnectionModel.VNC.VNCPreferredEncodingValue != null && (
                this.ConnectionModel.VNC.VNCPreferredEncodingValue.Value == (int)VNCEncoding.Zlib ||
                this.ConnectionModel.VNC.VNCPreferredEncodingValue.Value == (int)VNCEncoding.Default ||
                this.ConnectionModel.VNC.VNCPreferredEncodingValue.Value == (int)VNCEncoding.Tight
            );

            this.JPEGCompressionLevelEnabled = this.ConnectionModel.VNC.VNCPreferredEncodingValue != null && (
                this.ConnectionModel.VNC.VNCPreferredEncodingValue.Value == (int)VNCEncoding.Tight ||
                this.ConnectionModel.VNC.VNCPreferredEncodingValue.Value == (int)VNCEncoding.Default
            );

            // Registered with the New option, so the change dictionary carries the new value that
            // ObserveValue reads.
            this.ConnectionModel.VNC.AddObserver(this, _preferredEncodingPath, NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        /// <summary>
        /// Handles only the encoding key path on this tab's VNC model and returns early; every
        /// other notification goes to the base class.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            if (observed == this.ConnectionModel.VNC)
            {
                if (keyPath == _preferredEncodingPath)
                {
                    // The new value arrives as an object. Anything that is not an EnumValueModel
                    // becomes null here and disables both controls.
                    EnumValueModel preferredEncoding = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    this.CustomCompressionLevelEnabled = preferredEncoding != null && (
                        preferredEncoding.Value == (int)VNCEncoding.Zlib ||
                        preferredEncoding.Value == (int)VNCEncoding.Default ||
                        preferredEncoding.Value == (int)VNCEncoding.Tight
                    );

                    this.JPEGCompressionLevelEnabled = preferredEncoding != null && (
                        preferredEncoding.Value == (int)VNCEncoding.Tight ||
                        preferredEncoding.Value == (int)VNCEncoding.Default
                    );
                    return;
                }
            }
            base.ObserveValue(keyPath, observed, change, context);
        }

        /// <summary>
        /// If the base release fails, it returns false before removing the observer, so the
        /// observation stays registered.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            this.ConnectionModel.VNC.RemoveObserver(this, _preferredEncodingPath, IntPtr.Zero);
            return true;
        }

        /// <summary>
        /// The same string is used for AddObserver, the comparison in ObserveValue, and
        /// RemoveObserver, so the three stay matched.
        /// </summary>
        private const string _preferredEncodingPath = "vNCPreferredEncodingValue";

        private NSArray _preferredEncodingValues;

        private bool _customCompressionLevelEnabled;

        private bool _jPEGCompressionLevelEnabled;
    }
}
