/*
 * Backs the VNC advanced settings tab. It exposes the compression levels from the connection's VNC
 * model as bindable numbers, plus two flags that enable their controls. The flags depend on the
 * preferred encoding: they are computed once when the nib wakes and recomputed whenever the
 * model's selected value changes. That works through an observer registered in AwakeFromNib and
 * removed in Release.
 */
using System;

using Foundation;
using AppKit;

using Client;
using Client.Controls;
using Client.Controls.Button;
using Client.Scaffolds;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Mac.Forms;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("VNCAdvancedTabViewController")]
    public class VNCAdvancedTabViewController : BaseSettingsViewController
    {
        private NSArray m_VNCAdvancedTabViewContainment;

        #region Constructors

        public VNCAdvancedTabViewController (IntPtr handle) : base (handle) { }

        [Export("initWithCoder:")]
        public VNCAdvancedTabViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Passes the connection type descriptor and the nib name to the settings base, which
        /// supplies ConnectionModel.
        /// </summary>
        public VNCAdvancedTabViewController(IConnectionTypeDescriptor descriptor): base(descriptor, "VNCAdvancedTabView", NSBundle.MainBundle)
        {
        }

        #endregion

        public new VNCAdvancedTabView View => (VNCAdvancedTabView)base.View;

        /// <summary>
        /// Bridges the model's integer level to an NSNumber for binding. A null value, such as a
        /// cleared field, leaves the model unchanged, but the change notifications still fire, so
        /// bound controls read back the previous level.
        /// </summary>
        [Export("customCompressionLevel")]
        public NSNumber CustomCompressionLevel
        {
            get { return (NSNumber)ConnectionModel.VNC.CustomCompressionLevel; }
            set { this.WillChangeValue("customCompressionLevel");
                if (value != null)
                {
                    ConnectionModel.VNC.CustomCompressionLevel = value.Int32Value;
                }
                this.DidChangeValue("customCompressionLevel"); }
        }

        /// <summary>
        /// Not stored in the model; derived from the preferred encoding.
        /// </summary>
        private bool m_customCompressionLevelEnabled;

        [Export("customCompressionLevelEnabled")]
        public bool CustomCompressionLevelEnabled
        {
            get { return m_customCompressionLevelEnabled; }
            set { this.WillChangeValue("customCompressionLevelEnabled"); m_customCompressionLevelEnabled = value; this.DidChangeValue("customCompressionLevelEnabled"); }
        }

        [Export("jPEGCompressionLevel")]
        public NSNumber JPEGCompressionLevel
        {
            get { return (NSNumber)ConnectionModel.VNC.JPEGCompressionLevel; }
            set { this.WillChangeValue("jPEGCompressionLevel");
                if (value != null) { ConnectionModel.VNC.JPEGCompressionLevel = value.Int32Value; }
                this.DidChangeValue("jPEGCompressionLevel"); }
        }

        private bool m_jpegCompressionLevelEnabled;

        [Export("jpegCompressionLevelEnabled")]
        public bool JPEGCompressionLevelEnabled
        {
            get { return m_jpegCompressionLevelEnabled; }
            set { this.WillChangeValue("jpegCompressionLevelEnabled"); m_jpegCompressionLevelEnabled = value; this.DidChangeValue("jpegCompressionLevelEnabled"); }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Custom compression applies to Tight, Zlib and ZRLE, while JPEG applies only to Tight
            // and ZRLE. For example, Zlib enables the custom level but not JPEG, and no preferred
            // encoding disables both.
            CustomCompressionLevelEnabled = ConnectionModel.VNC.VNCPreferredEncodingValue != null && (ConnectionModel.VNC.VNCPreferredEncodingValue.Value == EnumValueModel.VNCEncodingTightValue
                || ConnectionModel.VNC.VNCPreferredEncodingValue.Value == EnumValueModel.VNCEncodingZlibValue || ConnectionModel.VNC.VNCPreferredEncodingValue.Value == EnumValueModel.VNCEncodingZRLEValue);

            JPEGCompressionLevelEnabled = ConnectionModel.VNC.VNCPreferredEncodingValue != null && (ConnectionModel.VNC.VNCPreferredEncodingValue.Value == EnumValueModel.VNCEncodingTightValue
                   || ConnectionModel.VNC.VNCPreferredEncodingValue.Value == EnumValueModel.VNCEncodingZRLEValue);

            // Registered once per awake and paired with the removal in Release; the two must stay
            // balanced.
            ConnectionModel.VNC.AddObserver(this, AppkitConstants.SelectedValue.ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            if (observed == ConnectionModel.VNC && keyPath == AppkitConstants.SelectedValue)
            {
                // Reads the newly selected encoding from the change dictionary and applies the
                // same rules as AwakeFromNib. A missing or non-enum value disables both controls.
                var v = (change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel);

                CustomCompressionLevelEnabled = v != null && (v.Value == EnumValueModel.VNCEncodingTightValue || v.Value == EnumValueModel.VNCEncodingZRLEValue
                        || v.Value == EnumValueModel.VNCEncodingZlibValue);

                JPEGCompressionLevelEnabled = v != null && (v.Value == EnumValueModel.VNCEncodingTightValue || v.Value == EnumValueModel.VNCEncodingZRLEValue);
            }
            else
            {
                // Notifications for other objects or keys go to the base class unchanged.
                base.ObserveValue(keyPath, observed, change, context);
            }
        }

        public override bool Release()
        {
            // If the base refuses to release, the observer stays registered and false is returned.
            if (!base.Release()) return false;

            ConnectionModel.VNC.RemoveObserver(this, AppkitConstants.SelectedValue,IntPtr.Zero);

            return true;
        }

    }
}
