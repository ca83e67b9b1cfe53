/*
 * Defines the settings and advanced tab controllers for Apple Remote Desktop connections, plus
 * plain view classes that load from XIB files. The settings controller exposes three booleans that
 * act as a radio group over a single session request type. Dependent-key declarations make a
 * change to any one of them notify observers of the other two. It also shows a custom display
 * chooser when the display-selection mode is 2. It keeps a one-based display number locally and
 * writes it back as a zero-based index only when OK is clicked. The advanced controller enables
 * compression-level controls according to the compression mode it observes. Each controller
 * registers its observer in AwakeFromNib and removes it in Release once base release succeeds.
 */
using System;
using System.Linq;
using Client;
using Daldevel.RemoteDesktopManager.DotNet;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Client.Messages;
using DaldevelIcons = Daldevel.Resources.Icons.Daldevel;
namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// View class with only the native-handle and XIB-decoding constructors that the runtime needs
    /// to create it.
    /// </summary>
    [Register("AppleRemoteDesktopSettingsTabView")]
	public class AppleRemoteDesktopSettingsTabView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public AppleRemoteDesktopSettingsTabView(IntPtr handle)
			: base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public AppleRemoteDesktopSettingsTabView(NSCoder coder)
			: base(coder)
		{
		}
		#endregion
	}

	[Register("AppleRemoteDesktopSettingsTabViewController")]
	public partial class AppleRemoteDesktopSettingsTabViewController : BaseSettingsViewController
	{
		NSArray _availableItems;
		/// <summary>
		/// Default bounds for the display number, exposed through MaxDisplayValue and
		/// MinDisplayValue as 25 and 1 unless they are set.
		/// </summary>
		int _maxDisplayValue = 25;
        int _minDisplayValue = 1;

        #region Constructors

		// Called when created from unmanaged code
		public AppleRemoteDesktopSettingsTabViewController(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public AppleRemoteDesktopSettingsTabViewController(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		// Call to load from the XIB/NIB file
		public AppleRemoteDesktopSettingsTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "AppleRemoteDesktopSettingsTabView", NSBundle.MainBundle)
		{
			Initialize();
		}

        #endregion

		#region Properties

		/// <summary>
		/// Declares dependent keys so a change to shareDisplay or virtualDisplay also notifies
		/// observers of askToShareDisplay. For example, setting VirtualDisplay to true stores
		/// StartNewDesktop, and askToShareDisplay is then re-read as false.
		/// </summary>
		[Export("keyPathsForValuesAffectingAskToShareDisplay")]
		public static NSSet GetKeyPathsForValuesAffectingAskToShareDisplay()
		{
			return new NSSet("shareDisplay", "virtualDisplay");
		}

		[Export("askToShareDisplay")]
		public bool AskToShareDisplay
		{
			get
			{
                return ConnectionModel.Connection.VNC.ARDSessionSelectRequestType == ARDSessionSelectRequestType.AskUser;
			}
			// Only true is acted on; false leaves the request type as it is, since picking another
			// option is what moves it to a different value.
			set
			{
				WillChangeValue("askToShareDisplay");
                if (value)
					ConnectionModel.Connection.VNC.ARDSessionSelectRequestType = ARDSessionSelectRequestType.AskUser;				
                DidChangeValue("askToShareDisplay");
			}
		}

		/// <summary>
		/// Same dependency rule, this time for shareDisplay.
		/// </summary>
		[Export("keyPathsForValuesAffectingShareDisplay")]
		public static NSSet GetKeyPathsForValuesAffectingShareDisplay()
		{
			return new NSSet("askToShareDisplay", "virtualDisplay");
		}

		[Export("shareDisplay")]
		public bool ShareDisplay
		{
			get
			{
                return ConnectionModel.Connection.VNC.ARDSessionSelectRequestType == ARDSessionSelectRequestType.NoUserPermissionNeeded;
			}
			set
			{
				WillChangeValue("shareDisplay");
                if (value)
                    ConnectionModel.Connection.VNC.ARDSessionSelectRequestType = ARDSessionSelectRequestType.NoUserPermissionNeeded;
				DidChangeValue("shareDisplay");
			}
		}

		/// <summary>
		/// Same dependency rule, this time for virtualDisplay.
		/// </summary>
		[Export("keyPathsForValuesAffectingVirtualDisplay")]
		public static NSSet GetKeyPathsForValuesAffectingVirtualDisplay()
		{
			return new NSSet("shareDisplay", "askToShareDisplay");
		}

		[Export("virtualDisplay")]
        public bool VirtualDisplay
		{
			get
			{
	            return ConnectionModel.Connection.VNC.ARDSessionSelectRequestType == ARDSessionSelectRequestType.StartNewDesktop;
			}
			set
			{
				WillChangeValue("virtualDisplay");
                if (value)
                    ConnectionModel.Connection.VNC.ARDSessionSelectRequestType = ARDSessionSelectRequestType.StartNewDesktop;
				DidChangeValue("virtualDisplay");
			}
		}

		/// <summary>
		/// Set from the VNC display-selection mode in AwakeFromNib and in the observer callback;
		/// not read from the model directly.
		/// </summary>
		bool _customDisplayVisible;
        [Export("customDisplayVisible")]
		public bool CustomDisplayVisible
		{
			get
			{
				return _customDisplayVisible;
			}
			set
			{
				WillChangeValue("customDisplayVisible");
				_customDisplayVisible = value;
				DidChangeValue("customDisplayVisible");
			}
		}

		/// <summary>
		/// One-based display number edited in the UI; the model keeps a zero-based index, which is
		/// updated only in OnBeforeOKClick.
		/// </summary>
		int _displayValue;
        [Export("displayValue")]
        public int DisplayValue
        {
			get
			{
				return _displayValue;
			}
			set
			{
				WillChangeValue("displayValue");
				_displayValue = value;
				DidChangeValue("displayValue");
			}
        }

        [Export("maxDisplayValue")]
        public int MaxDisplayValue
        {
			get
			{
                return _maxDisplayValue;
			}
			set
			{
				WillChangeValue("maxDisplayValue");
                _maxDisplayValue = value;
				DidChangeValue("maxDisplayValue");
			}
        }

        [Export("minDisplayValue")]
        public int MinDisplayValue
        {
			get
			{
                return _minDisplayValue;
			}
			set
			{
				WillChangeValue("minDisplayValue");
                _minDisplayValue = value;
				DidChangeValue("minDisplayValue");
			}
        }

        public new AppleRemoteDesktopSettingsTabView View
	    {
		    get { return (AppleRemoteDesktopSettingsTabView) base.View; }
	    }

	    #endregion

       
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // New connections default the VNC authentication type to the first available item.
            if (this.IsNew)
            {
                ConnectionModel.VNC.VNCAuthentificationTypeValue = AvailableVNCAuthentificationType.GetItem<Client.Scaffolds.EnumValueModel>(0);
            }

            // A null selection or any value other than 2 hides the custom display controls; this
            // value is computed here because the observer is registered without the Initial
            // option.
            CustomDisplayVisible = ConnectionModel.VNC.VNCSelectDisplayValue != null && ConnectionModel.VNC.VNCSelectDisplayValue.Value == 2;
            ConnectionModel.VNC.AddObserver(this, "vncSelectDisplayObserver", NSKeyValueObservingOptions.New, IntPtr.Zero);

            // Converts the stored zero-based index to a one-based display number, so index 0 shows
            // as 1.
            DisplayValue = ConnectionModel.VNC.SelectDisplayIndex + 1;
        }

        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            if (observed == ConnectionModel.VNC)
            {
                if (keyPath == "vncSelectDisplayObserver")
                {	                
                    // Applies the same mode-2 rule as AwakeFromNib; a missing or
                    // non-EnumValueModel new value hides the controls.
                    CustomDisplayVisible = (change[AppkitConstants.NSKeyValueChangeNewKey] as Client.Scaffolds.EnumValueModel)?.Value == 2;
                    return;
                }
            }
			
            base.ObserveValue(keyPath, observed, change, context);
        }

        public override bool OnBeforeOKClick()
        {
            // Converts back before base OK handling runs, so display 3 is stored as index 2.
            ConnectionModel.VNC.SelectDisplayIndex = DisplayValue  - 1;
            return base.OnBeforeOKClick();
        }

        public override bool Release()
        {
            // The observer is removed only after a successful base release.
            if (!base.Release())
			{
				return false;
			}

	        ConnectionModel?.VNC?.RemoveObserver(this, "vncSelectDisplayObserver", IntPtr.Zero);
	        return true;
        }

    }   

    [Register("AppleRemoteDesktopAdvancedTabView")]
	public class AppleRemoteDesktopAdvancedTabView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public AppleRemoteDesktopAdvancedTabView(IntPtr handle)
			: base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public AppleRemoteDesktopAdvancedTabView(NSCoder coder)
			: base(coder)
		{
		}
		#endregion
	}

	/// <summary>
	/// Advanced tab controller; its two enable flags are driven only by the compression mode
	/// observer.
	/// </summary>
	[Register("AppleRemoteDesktopAdvancedTabViewController")]
	public class AppleRemoteDesktopAdvancedTabViewController : BaseSettingsViewController
	{
		NSArray _availableItems;

		#region Constructors

		// Called when created from unmanaged code
		public AppleRemoteDesktopAdvancedTabViewController(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public AppleRemoteDesktopAdvancedTabViewController(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		// Call to load from the XIB/NIB file
		public AppleRemoteDesktopAdvancedTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "AppleRemoteDesktopAdvancedTabView", NSBundle.MainBundle)
		{
			Initialize();
		}

        #endregion

        #region Properties

		/// <summary>
		/// Set in ObserveValue from the compression mode; the setter raises change notifications so
		/// bound controls enable or disable.
		/// </summary>
		bool _customCompressionLevelEnabled;
        [Export("customCompressionLevelEnabled")]
        public bool CustomCompressionLevelEnabled
        {
			get
			{
				return _customCompressionLevelEnabled;
			}
			set
			{
				WillChangeValue("customCompressionLevelEnabled");
				_customCompressionLevelEnabled = value;
				DidChangeValue("customCompressionLevelEnabled");
			}
        }
        
		/// <summary>
		/// Bridges the model's integer level to NSNumber; a null value from the control is ignored.
		/// </summary>
		[Export("customCompressionLevel")]
        public NSNumber CustomCompressionLevel
        {
			get
			{
                return ConnectionModel.VNC.CustomCompressionLevel;
			}
			set
			{
				WillChangeValue("customCompressionLevel");
				if (value != null)
					ConnectionModel.VNC.CustomCompressionLevel = value.Int32Value;					
				DidChangeValue("customCompressionLevel");
			}
        }

		bool _jPEGCompressionLevelEnabled;
        [Export("jpegCompressionLevelEnabled")]
        public bool JPEGCompressionLevelEnabled
        {
			get
			{
				return _jPEGCompressionLevelEnabled;
			}
			set
			{
				WillChangeValue("jpegCompressionLevelEnabled");
				_jPEGCompressionLevelEnabled = value;
				DidChangeValue("jpegCompressionLevelEnabled");
			}
        }
        
		/// <summary>
		/// Key-value coding keys are case-sensitive, so bindings must use this exact
		/// "jPEGCompressionLevel" spelling, which differs from "jpegCompressionLevelEnabled".
		/// </summary>
		[Export("jPEGCompressionLevel")]
        public NSNumber JPEGCompressionLevel
        {
			get
			{
                return ConnectionModel.VNC.JPEGCompressionLevel;
			}
			set
			{
				WillChangeValue("jPEGCompressionLevel");
				if (value != null)
					ConnectionModel.VNC.JPEGCompressionLevel = value.Int32Value;					
				DidChangeValue("jPEGCompressionLevel");
			}
        }	

        #endregion

		public new AppleRemoteDesktopAdvancedTabView View
	    {
		    get { return (AppleRemoteDesktopAdvancedTabView) base.View; }
	    }	

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The initial notification sets the compression-level enable flags on load.
            ConnectionModel.VNC.AddObserver(this, "compressionModeObserver", NSKeyValueObservingOptions.Initial | NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

	    public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
			if (observed == ConnectionModel.VNC)
            {
                if (keyPath == "compressionModeObserver")
                {
                    var newValue = change[AppkitConstants.NSKeyValueChangeNewKey] as Client.Scaffolds.EnumValueModel;

					// Mode 6 enables both levels, mode 8 enables only the custom level, and any
					// other or missing value disables both.
					CustomCompressionLevelEnabled = newValue != null && (newValue.Value == 6 || newValue.Value == 8);
                    JPEGCompressionLevelEnabled = newValue != null && newValue.Value == 6;
                    return;
                }
            }

            base.ObserveValue(keyPath, observed, change, context);
        }

        public override bool Release()
        {
            if (!base.Release())
			{
				return false;
			}

            // Uses the same key path as the registration in AwakeFromNib; the null-conditionals
            // skip removal if the model or its VNC settings are gone.
            ConnectionModel?.VNC?.RemoveObserver(this, "compressionModeObserver", IntPtr.Zero);
            return true;
        }
    }
	
    /// <summary>
    /// View with only runtime-creation constructors and an empty outlet release method.
    /// </summary>
    [Register("ConnectionHistoryView")]
	public class ConnectionHistoryView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public ConnectionHistoryView(IntPtr handle)
			: base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ConnectionHistoryView(NSCoder coder)
			: base(coder)
		{
		}

		#endregion

		void ReleaseDesignerOutlets()
		{
		}
	}
}
