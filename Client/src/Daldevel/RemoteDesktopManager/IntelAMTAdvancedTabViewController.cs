/*
 * Exposes the Intel AMT compression settings of the shared connection model to key-value binding,
 * and keeps two enabled flags in step with the preferred encoding. AwakeFromNib computes both
 * flags from the current encoding, then registers for changes to preferredEncodingValue.
 * ObserveValue recomputes the flags when that value changes, and Release removes the registration.
 * The two level properties read and write the model directly, so bound controls edit the model
 * with no separate save step.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("IntelAMTAdvancedTabViewController")]
    public class IntelAMTAdvancedTabViewController : BaseSettingsViewController
    {
		NSArray _graphicsModes;
		bool _customCompressionLevelEnabled;
		bool _jpegCompressionLevelEnabled;

		#region Constructors

		public IntelAMTAdvancedTabViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public IntelAMTAdvancedTabViewController(NSCoder coder)
            : base(coder)
        {
        }

        public IntelAMTAdvancedTabViewController(Business.IConnectionTypeDescriptor descriptor)
            : base(descriptor, "IntelAMTAdvancedTabViewController", NSBundle.MainBundle)
        {

        }

		#endregion

		#region Properties

		/// <summary>
		/// Setting null keeps the stored level but still raises change notifications, so bound
		/// controls re-read the unchanged model value.
		/// </summary>
		[Export("customCompressionLevel")]
		public NSNumber CustomCompressionLevel
		{
			get
			{
				return (ConnectionModel.Intel.CustomCompressionLevel);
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

		[Export("customCompressionLevelEnabled")]
		public bool CustomCompressionLevelEnabled
		{
			get
			{
				return (_customCompressionLevelEnabled);
			}
			set
			{
				WillChangeValue("customCompressionLevelEnabled");
				_customCompressionLevelEnabled = value;
				DidChangeValue("customCompressionLevelEnabled");
			}
		}

		[Export("jPEGCompressionLevel")]
		public NSNumber JPEGCompressionLevel
		{
			get
			{
				return (ConnectionModel.Intel.JPEGCompressionLevel);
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

		[Export("jpegCompressionLevelEnabled")]
		public bool JPEGCompressionLevelEnabled
		{
			get
			{
				return (_jpegCompressionLevelEnabled);
			}
			set
			{
				WillChangeValue("jpegCompressionLevelEnabled");
				_jpegCompressionLevelEnabled = value;
				DidChangeValue("jpegCompressionLevelEnabled");
			}
		}

		public new IntelAMTAdvancedTabView View
		{
			get
			{
				return (IntelAMTAdvancedTabView)base.View;
			}
		}

		#endregion

		#region Base Overrides

		public override void AwakeFromNib()
        {
            base.AwakeFromNib();

			// Custom compression applies when the encoding value is 6, 8 or 0, and JPEG only when
			// it is 6 or 0; a missing encoding disables both. For example, value 8 enables the
			// custom level but not JPEG.
			CustomCompressionLevelEnabled = ConnectionModel.Intel.VNCPreferredEncodingValue != null && (ConnectionModel.Intel.VNCPreferredEncodingValue.Value == 6 || ConnectionModel.Intel.VNCPreferredEncodingValue.Value == 8 || ConnectionModel.Intel.VNCPreferredEncodingValue.Value == 0);
			JPEGCompressionLevelEnabled = ConnectionModel.Intel.VNCPreferredEncodingValue != null && (ConnectionModel.Intel.VNCPreferredEncodingValue.Value == 6 || ConnectionModel.Intel.VNCPreferredEncodingValue.Value == 0);

			// Registered after the initial flags are set, so they are correct before any change
			// arrives; only the new value is requested, and ObserveValue reads that value.
			ConnectionModel.Intel.AddObserver(this, "preferredEncodingValue", NSKeyValueObservingOptions.New, IntPtr.Zero);
		}

		public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
		{
			if (observed == ConnectionModel.Intel)
			{
				if (keyPath == "preferredEncodingValue")
				{
					// A new value that is not an EnumValueModel, such as a cleared one, yields
					// null and disables both levels.
					var newValue = change[AppkitConstants.NSKeyValueChangeNewKey] as Client.Scaffolds.EnumValueModel;

					CustomCompressionLevelEnabled = newValue != null && (newValue.Value == 6 || newValue.Value == 8 || newValue.Value == 0);
					JPEGCompressionLevelEnabled = newValue != null && (newValue.Value == 6 || newValue.Value == 0);

					return;
				}
			}

			// Notifications for other objects or key paths go to the base class.
			base.ObserveValue(keyPath, observed, change, context);
		}

		public override bool Release()
		{
			// The observer is removed only when the base release succeeds; when it returns false
			// the registration stays.
			if (!base.Release())
				return false;

			ConnectionModel.Intel.RemoveObserver(this, "preferredEncodingValue", IntPtr.Zero);

			return true;
		}

		#endregion
    }
}
