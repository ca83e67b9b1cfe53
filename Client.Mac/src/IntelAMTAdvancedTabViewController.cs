/*
 * Backs the Intel AMT advanced tab with key-value-compliant properties that nib bindings read and
 * write. The two compression levels pass straight through to ConnectionModel.Intel. The two enable
 * flags are derived from the model's preferred VNC encoding: once in AwakeFromNib and again
 * whenever ObserveValue sees that encoding change. AwakeFromNib registers the observer on the
 * Intel model, and Release removes it, so the two calls must be paired.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Presentation;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
	[Register("IntelAMTAdvancedTabViewController")]
	public class IntelAMTAdvancedTabViewController : BaseSettingsViewController
	{
		public IntelAMTAdvancedTabViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public IntelAMTAdvancedTabViewController(NSCoder coder) : base(coder)
		{
 		}

		public IntelAMTAdvancedTabViewController (IConnectionTypeDescriptor descriptor) : base(descriptor, "IntelAMTAdvancedTabView", NSBundle.MainBundle)
		{

		}

        /// <summary>
        /// A null value leaves the stored level unchanged, but the change notifications still fire,
        /// so bound controls re-read and show the model's current value.
        /// </summary>
        [Export("customCompressionLevel")]
        public NSNumber CustomCompressionLevel
        {
            get
            {
                return (NSNumber)ConnectionModel.Intel.CustomCompressionLevel;
            }
            set
            {
                WillChangeValue("customCompressionLevel");

                if (value != null)
                {
                    ConnectionModel.Intel.CustomCompressionLevel = value.Int32Value;    
                }

                DidChangeValue("customCompressionLevel");
            }
        }

        /// <summary>
        /// Set only from the preferred-encoding value, in AwakeFromNib and ObserveValue; the
        /// notifications let bound controls enable or disable themselves.
        /// </summary>
        [Export("customCompressionLevelEnabled")]
        public bool CustomCompressionLevelEnabled
        {
            get
            {
                return m_isCustomCompressionLevelEnabled;
            }
            set
            {
				WillChangeValue("customCompressionLevelEnabled");
				m_isCustomCompressionLevelEnabled = value;
				DidChangeValue("customCompressionLevelEnabled");
            }
        }

		/// <summary>
		/// Same pattern as CustomCompressionLevel, writing the JPEG level to the model; null leaves
		/// it as it was.
		/// </summary>
		[Export("jPEGCompressionLevel")]
		public NSNumber JPEGCompressionLevel
		{
			get
            {
                return (NSNumber)ConnectionModel.Intel.JPEGCompressionLevel;
			}
			set
			{
				WillChangeValue("jPEGCompressionLevel");

                if (value != null)
                {
                    ConnectionModel.Intel.JPEGCompressionLevel = value.Int32Value;    
                }

				DidChangeValue("jPEGCompressionLevel");
			}
		}

		/// <summary>
		/// The exported key is spelled differently from the level's key, so bindings must use this
		/// exact string.
		/// </summary>
		[Export("jpegCompressionLevelEnabled")]
		public bool JPEGCompressionLevelEnabled
		{
			get
			{
				return m_isJpegCompressionLevelEnabled;
			}
			set
			{
				WillChangeValue("jpegCompressionLevelEnabled");
				m_isJpegCompressionLevelEnabled = value;
				DidChangeValue("jpegCompressionLevelEnabled");
			}
		}

		private NSArray m_availableVNCTypes;
        private bool m_isCustomCompressionLevelEnabled;
		private bool m_isJpegCompressionLevelEnabled;

		public IntelAMTAdvancedTabView View
		{
			get { return (IntelAMTAdvancedTabView)base.View; }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            // An encoding of 6, 8 or 0 enables the custom level, and no encoding disables both
            // flags; for example, 8 enables the custom level but not JPEG.
            CustomCompressionLevelEnabled = ConnectionModel.Intel.VNCPreferredEncodingValue != null && 
										   (ConnectionModel.Intel.VNCPreferredEncodingValue.Value == 6 ||
							                ConnectionModel.Intel.VNCPreferredEncodingValue.Value == 8 ||
							                ConnectionModel.Intel.VNCPreferredEncodingValue.Value == 0);

			// JPEG needs 6 or 0, a subset of the custom rule; the observer registered next keeps
			// both flags in step with later encoding changes.
			JPEGCompressionLevelEnabled = ConnectionModel.Intel.VNCPreferredEncodingValue != null &&
			                               (ConnectionModel.Intel.VNCPreferredEncodingValue.Value == 6 ||
			                                ConnectionModel.Intel.VNCPreferredEncodingValue.Value == 0);

            ((NSObject)ConnectionModel.Intel).AddObserver(this, "VNCPreferredEncoding".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

        /// <summary>
        /// Handles only the Intel model's VNCPreferredEncoding key, reading the new EnumValueModel
        /// from the change dictionary; everything else goes to the base class.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            if (observed == ConnectionModel.Intel)
            {
                if (keyPath == "VNCPreferredEncoding")
                {
					// A new value that is not an EnumValueModel becomes null through the as cast,
					// which turns both flags off.
					var newPath = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;

					CustomCompressionLevelEnabled = newPath != null &&
						                            (newPath.Value == 6 || 
						                             newPath.Value == 8 || 
						                             newPath.Value == 0);

					JPEGCompressionLevelEnabled = newPath != null && 
						                          (newPath.Value == 6 ||
						                           newPath.Value == 0);

                    return;
                }
            }

            base.ObserveValue(keyPath, observed, change, context);
        }

		/// <summary>
		/// The observer is removed only after base.Release succeeds; an early false return leaves
		/// it registered.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

            ((NSObject)ConnectionModel.Intel).RemoveObserver(this, "VNCPreferredEncoding", IntPtr.Zero);

			return true;
		}
	}
}
