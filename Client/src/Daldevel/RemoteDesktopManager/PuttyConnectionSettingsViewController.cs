/*
 * Hosts the PuTTY connection editor, whose sub-mode picks which child settings controller is shown
 * inside the boxSettings box. AwakeFromNib starts observing the model's SubMode and shows the
 * controller for the current mode. Each later SubMode change goes through ObserveValue to
 * SetViewController, which reuses a cached controller for that mode or creates, configures and
 * binds a new one. OK validation and Release both reach the children: OK needs the parent and the
 * active child to accept, and Release removes the observer and releases every cached child. The
 * outer view's preferred size follows the active child's size plus a fixed margin.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(PuttyConnectionTypeDescriptor))]
    [Register(nameof(PuttyConnectionSettingsViewController))]
    public class PuttyConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// The child controller now shown in boxSettings; it stays null until SetViewController
        /// first runs.
        /// </summary>
        private NSViewController _viewController = null;

        /// <summary>
        /// Cache of child controllers keyed by sub-mode index, so returning to a mode reuses the
        /// same controller and its state. Only SetViewController fills it, and Release empties it.
        /// </summary>
        private readonly Dictionary<int, NSViewController> _views = new Dictionary<int, NSViewController>();

        public PuttyConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PuttyConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public PuttyConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, nameof(PuttyConnectionSettingsViewController), NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Exported under the key availableSubModes so bindings can read the descriptor's sub-mode
        /// names. With no descriptor an empty array is returned.
        /// </summary>
        [Export("availableSubModes")]
        public NSArray AvailableSubModes
        {
            get
            {
                if (ConnectionTypeDescriptor != null)
                {
                    return NSArray.FromStrings(ConnectionTypeDescriptor.GetSubModes());
                }

                return new NSArray();
            }
        }

        public override string DefaultName => ConnectionModel.Putty.Host;

        public PuttyConnectionSettingsView View => (PuttyConnectionSettingsView) base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Observation starts here and is removed in Release, so the two calls must stay
            // paired.
            ConnectionModel.AddObserver(this, $"{nameof(ConnectionModel.SubMode)}".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
            // The observer reports only new values, so the view for the current mode is shown here
            // directly.
            SetViewController(ConnectionModel.SubMode);
        }

        public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context)
        {
            if (observedObject == ConnectionModel)
            {
                if ((string) keyPath == $"{nameof(ConnectionModel.SubMode)}")
                {
                    // Only an NSNumber new value switches views; any other value ends the callback
                    // without calling base.
                    if (!(change[AppkitConstants.NSKeyValueChangeNewKey] is NSNumber selectedIndex))
                    {
                        return;
                    }

                    var index = selectedIndex.Int32Value;

                    SetViewController((int)index);

                    return;
                }
            }

            base.ObserveValue(keyPath, observedObject, change, context);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // A child that is not a BaseSettingsViewController, such as
            // FeatureNotSupportedViewController, adds no check, so the parent's result decides.
            return !(_viewController is BaseSettingsViewController settings) || settings.OnBeforeOKClick();
        }

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }
            
            ConnectionModel.RemoveObserver(this, $"{nameof(ConnectionModel.SubMode)}", IntPtr.Zero);
            // Every cached child is released, not only the visible one; children that are not
            // BaseSettingsViewController are skipped.
            _views.Values.ForEach(view =>
            {
                var settings = view as BaseSettingsViewController;

                settings?.Release();
            });

            _views.Clear();

            return true;
        }

        private void AdjustViewSize()
        {
            if (!(_viewController is BaseSettingsViewController settings))
            {
                return;
            }

            // Example: a child preferred size of 400×300 gives 420×346 here.
            View.PreferredSize = new CGSize(settings.View.PreferredSize.Width + 20, settings.View.PreferredSize.Height + 46);
        }

        private void SetViewController(int mode)
        {
            // Cached path: the mode was visited before, so its controller is reshown without being
            // rebuilt or rebound.
            if (_views.ContainsKey(mode))
            {
                _viewController = _views[mode];
                boxSettings.ContentView = _viewController.View;
                AdjustViewSize();
                return;
            }

            NSViewController newView = null;

            switch (mode)
            {
                case 0:
                    newView = new PuttyConnectionTabsSettingsViewController(ConnectionTypeDescriptor);
                    break;
                case 1:
                    newView = new TelnetConnectionSettingsViewController(ConnectionTypeDescriptor);
                    // Default ports are set only for new connections, and only on the first visit
                    // to a mode, because a cached controller skips this switch.
                    if (IsNew)
                    {
                        ConnectionModel.Putty.Port = 23;
                    }
                    break;
                case 2:
                    newView = new SshShellConnectionSettingsViewController(ConnectionTypeDescriptor);
                    if (IsNew)
                    {
                        ConnectionModel.Putty.Port = 22;
                    }
                    break;
                case 3:
                    newView = new SshTunnelConnectionSettingsViewController(ConnectionTypeDescriptor);
                    if (IsNew)
                    {
                        ConnectionModel.Putty.Port = 22;
                    }
                    break;

                // Any other index, for example 4 or -1, shows FeatureNotSupportedViewController,
                // which gets no model binding below.
                default:
                    newView = new FeatureNotSupportedViewController();
                    break;
            }

            if (newView == null)
            {
                return;
            }

            if (newView is BaseSettingsViewController baseSettings)
            {
                // The child copies the edit mode and the new flag, and binds its ConnectionModel
                // to this controller's, so both edit the same model.
                baseSettings.ConnectionEditMode = ConnectionEditMode;
                baseSettings.IsNew = IsNew;

                baseSettings.Bind(nameof(ConnectionModel).ToNSString(), this, nameof(ConnectionModel), ObjectHelper.NSDictionaryEmpty);

            }

            // Adding cannot hit a duplicate key, because the cached case returned above.
            _views.Add(mode, newView);
            _viewController = newView;
            boxSettings.ContentView = _viewController.View;

            AdjustViewSize();
        }

        #region RegionOutlets

        [Outlet]
        private NSBox boxSettings { get; set; }

        /// <summary>
        /// Disposes the box outlet and clears the reference so it is not disposed twice.
        /// </summary>
        private void DisposeOutlets()
        {
            if (boxSettings != null)
            {
                boxSettings.Dispose();
                boxSettings = null;
            }
        }

        #endregion
    }
}
