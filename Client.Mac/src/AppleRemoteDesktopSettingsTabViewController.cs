/*
 * Backs an Apple Remote Desktop settings tab through key-value coding. Exported properties expose
 * the session request type and a display number to bindings, and three booleans map onto one enum
 * value in the connection's VNC settings. AwakeFromNib loads state from the model and starts
 * observing its SelectDisplay key. ObserveValue keeps the custom display control's visibility in
 * step with that key, OnBeforeOKClick writes the display number back, and Release removes the
 * observer. The display number is shown one-based and stored zero-based.
 */
using Foundation;
using System;
using System.CodeDom.Compiler;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("AppleRemoteDesktopSettingsTabViewController")]
	public partial class AppleRemoteDesktopSettingsTabViewController : BaseSettingsViewController
	{
        /// <summary>
        /// One-based display number shown in the UI. It is converted from and to the model's
        /// zero-based SelectDisplayIndex in AwakeFromNib and OnBeforeOKClick.
        /// </summary>
        private int _displayValue;
        /// <summary>
        /// Bounds exposed to bindings for the display number, 1 to 25 by default.
        /// </summary>
        private int _maxDisplayValue = 25;
        private int _minDisplayValue = 1;
        /// <summary>
        /// True only while the model's select display mode is Index.
        /// </summary>
        private bool _customDisplayVisible;
        private NSArray _numberOfDisplayType;

        public AppleRemoteDesktopSettingsTabViewController (IntPtr handle) : base (handle)
        {
            Initialize();
        }

        [Export ("initWithCoder:")]
        public AppleRemoteDesktopSettingsTabViewController (NSCoder coder) : base (coder)
        {
            Initialize();
        }

        public AppleRemoteDesktopSettingsTabViewController (IConnectionTypeDescriptor descriptor)
            : base (descriptor, "AppleRemoteDesktopSettingsTabViewController", NSBundle.MainBundle)
        {
            Initialize();
        }

        /// <summary>
        /// Tells KVO that askToShareDisplay depends on the other two options, so a change to either
        /// makes observers re-read this one; the three behave as a radio group over one enum.
        /// </summary>
        [Export ("keyPathsForValuesAffectingAskToShareDisplay")]
        public static NSSet GetKeyPathsForValuesAffectingAskToShareDisplay ()
        {
            return new NSSet ("shareDisplay", "virtualDisplay");
        }

        [Export ("askToShareDisplay")]
        public bool AskToShareDisplay
        {
            get { return ConnectionModel.Connection.VNC.ARDSessionSelectRequestType == ARDSessionSelectRequestType.AskToShareDisplay; }
            set
            {
                WillChangeValue ("askToShareDisplay");

                // Only a true value writes the enum. A false value is ignored, because selecting
                // another option has already replaced the enum, and leaving it untouched keeps
                // that choice.
                if (value)
                {
                    ConnectionModel.Connection.VNC.ARDSessionSelectRequestType = ARDSessionSelectRequestType.AskToShareDisplay;
                }

                DidChangeValue ("askToShareDisplay");
            }
        }

        /// <summary>
        /// Same radio-group dependency as above, seen from shareDisplay.
        /// </summary>
        [Export ("keyPathsForValuesAffectingShareDisplay")]
        public static NSSet GetKeyPathsForValuesAffectingShareDisplay ()
        {
            return new NSSet ("askToShareDisplay", "virtualDisplay");
        }

        [Export ("shareDisplay")]
        public bool ShareDisplay
        {
            get { return ConnectionModel.Connection.VNC.ARDSessionSelectRequestType == ARDSessionSelectRequestType.ShareDisplay; }
            set
            {
                WillChangeValue ("shareDisplay");

                if (value)
                {
                    ConnectionModel.Connection.VNC.ARDSessionSelectRequestType = ARDSessionSelectRequestType.ShareDisplay;
                }

                DidChangeValue ("shareDisplay");
            }
        }

        [Export ("virtualDisplay")]
        public bool VirtualDisplay
        {
            get { return ConnectionModel.Connection.VNC.ARDSessionSelectRequestType == ARDSessionSelectRequestType.VirtualDisplay; }
            set
            {
                WillChangeValue ("virtualDisplay");

                if (value)
                {
                    ConnectionModel.Connection.VNC.ARDSessionSelectRequestType = ARDSessionSelectRequestType.VirtualDisplay;
                }

                DidChangeValue ("virtualDisplay");
            }
        }

        /// <summary>
        /// Completes the dependency set, so each of the three options re-reads when either of the
        /// others changes.
        /// </summary>
        [Export ("keyPathsForValuesAffectingVirtualDisplay")]
        public static NSSet GetKeyPathsForValuesAffectingVirtualDisplay ()
        {
            return new NSSet ("shareDisplay", "askToShareDisplay");
        }
        
        [Export ("customDisplayVisible")]
        public bool CustomDisplayVisible
        {
            get { return _customDisplayVisible; }

            set
            {
                WillChangeValue ("customDisplayVisible");
                _customDisplayVisible = value;
                DidChangeValue ("customDisplayVisible");
            }
        }

        [Export ("displayValue")]
        public int DisplayValue
        {
            get { return _displayValue; }

            set
            {
                WillChangeValue ("displayValue");
                _displayValue = value;
                DidChangeValue ("displayValue");
            }
        }

        [Export ("maxDisplayValue")]
        public int MaxDisplayValue
        {
            get { return _maxDisplayValue; }

            set
            {
                WillChangeValue ("maxDisplayValue");
                _maxDisplayValue = value;
                DidChangeValue ("maxDisplayValue");
            }
        }

        [Export ("minDisplayValue")]
        public int MinDisplayValue
        {
            get { return _minDisplayValue; }

            set
            {
                WillChangeValue ("minDisplayValue");
                _minDisplayValue = value;
                DidChangeValue ("minDisplayValue");
            }
        }

        public new AppleRemoteDesktopSettingsTabView View => (AppleRemoteDesktopSettingsTabView)base.View;

        public override void ObserveValue (NSString keyPath, NSObject observed, NSDictionary change, nint context)
        {
            if (observed == ConnectionModel.VNC)
            {
                // A missing new value, or one that is not an EnumValueModel, hides the custom
                // display control.
                if (keyPath == "SelectDisplay")
                {
                    var newValue = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    CustomDisplayVisible = newValue != null && newValue.Value == (int)VNCSelectDisplayMode.Index;

                    return;
                }
            }

            // Notifications not handled here go on to the base class.
            base.ObserveValue (keyPath, observed, change, context);
        }

        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();
            
            // New connections default to the first available authentication type.
            if (IsNew)
            {
                ConnectionModel.VNC.VNCAuthentificationTypeValue = ConnectionModel.VNC.AvailableVNCAuthentificationType.GetItem<EnumValueModel> (0);
            }

            // Visibility is set once here from the current value, because the observer added next
            // uses only the New option and reports only later changes.
            CustomDisplayVisible = ConnectionModel.VNC.VNCSelectDisplayValue != null && ConnectionModel.VNC.VNCSelectDisplayValue.Value == (int) VNCSelectDisplayMode.Index;
            
            ConnectionModel.VNC.AddObserver (this, "SelectDisplay", NSKeyValueObservingOptions.New, IntPtr.Zero);
            // Example: a stored index of 0 shows as display 1.
            DisplayValue = ConnectionModel.VNC.SelectDisplayIndex + 1;
        }

        public override bool OnBeforeOKClick ()
        {
            // Example: display 3 is stored as index 2. The conversion happens before the base
            // call.
            ConnectionModel.VNC.SelectDisplayIndex = DisplayValue - 1;

            return base.OnBeforeOKClick ();
        }

        public override bool Release ()
        {
            // If the base refuses the release, return false and leave the observer registered.
            if (!base.Release ())
            {
                return false;
            }

            // Removes the observer added in AwakeFromNib. The null checks skip this when the model
            // or its VNC settings are absent.
            if (ConnectionModel?.VNC != null)
            {
                ConnectionModel.VNC.RemoveObserver (this, "SelectDisplay", IntPtr.Zero);
            }

            return true;
        }
    }
}
