/*
 * A Cocoa view controller for a connection editor's display tab that exposes KVO-compliant
 * properties under exported keys and keeps them in step with the connection. AwakeFromNib computes
 * the starting values of the Centered, FitEmbedded and CustomSize flags, shows the color depth
 * image and the scaling level, and registers five observers on the connection and its remote
 * desktop settings; Dispose removes the same observers. ObserveValue recomputes the affected flags
 * or image when an observed key changes. SetDesktopScalingLevel clamps the level, and when the
 * popup has no entry for it, inserts a reusable custom item.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager;

namespace SessionLogs
{
    [Register ("RemoteDesktopConnectionDisplayTabViewController")]
    public sealed class DisplayTabController : ConnectionEditorController
	{
        /// <summary>
        /// Created with an empty title in every constructor and reused by SetDesktopScalingLevel,
        /// which removes it before each scan, so the popup holds at most one copy.
        /// </summary>
        readonly NSMenuItem _customScalingLevel;
        bool _customSizeEnabled;
        bool _fitEmbeddedEnabled;
        bool _centeredEnabled = true;

        public DisplayTabController(IntPtr handle)
            : base(handle)
        {
            // Clicks on the custom item go through mnuDesktopScalingLevelsClick, which reapplies
            // the item's Tag as the scaling level.
            _customScalingLevel = new NSMenuItem(string.Empty, (sender, e) => this.mnuDesktopScalingLevelsClick((NSObject)sender));
        }

        [Export("initWithCoder:")]
        public DisplayTabController(NSCoder coder)
            : base(coder)
        {
            _customScalingLevel = new NSMenuItem(string.Empty, (sender, e) => this.mnuDesktopScalingLevelsClick((NSObject)sender));
        }

        public DisplayTabController(EditorContext context)
            : base(context, "RemoteDesktopConnectionDisplayTabView", NSBundle.MainBundle)
        {
            _customScalingLevel = new NSMenuItem(string.Empty, (sender, e) => this.mnuDesktopScalingLevelsClick((NSObject)sender));
        }

        [Outlet]
        NSPopUpButton cbDesktopScalingLevel { get; set; }

        [Outlet]
        NSImageView ivScreenColor { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (ivScreenColor != null)
            {
                ivScreenColor.Dispose();
                ivScreenColor = null;
            }

            if (cbDesktopScalingLevel != null)
            {
                cbDesktopScalingLevel.Dispose();
                cbDesktopScalingLevel = null;
            }
        }

        [Export("centeredEnabled")]
        public bool Centered
        {
            get
            {
                return this._centeredEnabled;
            }
            set
            {
                // The WillChangeValue/DidChangeValue pair raises KVO notifications by hand for the
                // exported key, so observers of "centeredEnabled" see the new value.
                this.WillChangeValue("centeredEnabled");
                this._centeredEnabled = value;
                this.DidChangeValue("centeredEnabled");
            }
        }

        [Export("customHeight")]
        public NSNumber CustomHeight
        {
            get
            {
                return this.Connection.RemoteDesktopSettings.CustomHeight;
            }
            set
            {
                this.WillChangeValue("customHeight");
                // A null NSNumber leaves the stored height unchanged, but the change notifications
                // still fire.
                if (value != null)
                {
                    this.Connection.RemoteDesktopSettings.CustomHeight = value.Int32Value;
                }
                this.DidChangeValue("customHeight");
            }
        }

        [Export("customSizeEnabled")]
        public bool CustomSizeEnabled
        {
            get
            {
                return this._customSizeEnabled;
            }
            set
            {
                this.WillChangeValue("customSizeEnabled");
                this._customSizeEnabled = value;
                this.DidChangeValue("customSizeEnabled");
            }
        }

        [Export("customWidth")]
        public NSNumber CustomWidth
        {
            get
            {
                return this.Connection.RemoteDesktopSettings.CustomWidth;
            }
            set
            {
                this.WillChangeValue("customWidth");
                // As with the height, a null value keeps the stored width and still notifies
                // observers.
                if (value != null)
                {
                    this.Connection.RemoteDesktopSettings.CustomWidth = value.Int32Value;
                }
                this.DidChangeValue("customWidth");
            }
        }

        [Export("fitEmbeddedEnabled")]
        public bool FitEmbeddedEnabled
        {
            get
            {
                return this._fitEmbeddedEnabled;
            }
            set
            {
                this.WillChangeValue("fitEmbeddedEnabled");
                this._fitEmbeddedEnabled = value;
                this.DidChangeValue("fitEmbeddedEnabled");
            }
        }

        public new DisplayTabView OwnerController
        {
            get { return (DisplayTabView)base.OwnerController; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.UpdateScreenColorsAvailablilty();
            // FitEmbedded is on only when SSPI credentials are used and the desktop size value is
            // 0.
            this.FitEmbeddedEnabled = this.Connection.UseCredentialSSPI && this.Connection.DesktopSize.Value == 0;

            this.Connection.AddObserver(this, "ObserverChanged", NSKeyValueObservingOptions.New, IntPtr.Zero); 
            this.Connection.AddObserver(this, "CredentialType", NSKeyValueObservingOptions.New, IntPtr.Zero);
            this.Connection.AddObserver(this, "DesktopSize", NSKeyValueObservingOptions.New, IntPtr.Zero);
            // Unlike the other registrations, ScreenMode uses Initial, so KVO calls ObserveValue
            // once right away, which runs UpdateScreenColorsAvailablilty again.
            this.Connection.RemoteDesktopSettings.AddObserver(this, "ScreenMode", NSKeyValueObservingOptions.Initial, IntPtr.Zero); 

            // CustomSize is on only when a desktop size is set and its value is 20.
            this.CustomSizeEnabled = this.Connection.DesktopSize != null && this.Connection.DesktopSize.Value == 20;
            // The ScreenColor observer is registered with New only and gets no initial callback,
            // so the image is set explicitly first.
            this.UpdateScreenColor((ScreenColor)this.Connection.ScreenColor.Value);
            this.Connection.AddObserver(this, "ScreenColor", NSKeyValueObservingOptions.New, IntPtr.Zero);

            // Routing the stored level through SetDesktopScalingLevel clamps it and writes it
            // back, so an out-of-range stored value is corrected on load.
            this.SetDesktopScalingLevel(this.Connection.RemoteDesktopSettings.DesktopScalingLevel);
        }

        /// <summary>
        /// Removes the same five observers that AwakeFromNib adds, on the same objects. If an
        /// addition in AwakeFromNib is changed, this list must change with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Cleanup your observers
            this.Connection.RemoveObserver(this, "ObserverChanged");
            this.Connection.RemoveObserver(this, "CredentialType");
            this.Connection.RemoveObserver(this, "DesktopSize");
            this.Connection.RemoteDesktopSettings.RemoveObserver(this, "ScreenMode");
            this.Connection.RemoveObserver(this, "ScreenColor");

            base.Dispose(disposing);
        }

        /// <summary>
        /// Each branch matches both the observed object and the key path, handles the change and
        /// returns; anything unmatched falls through to the base class.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            if (observed == this.Connection)
            {
                if (keyPath == "ObserverChanged")
                {
                    this.UpdateScreenColorsAvailablilty();
                    this.FitEmbeddedEnabled = this.Connection.UseCredentialSSPI && this.Connection.DesktopSize.Value == 0;
                    return;
                }
            }

            if (observed == this.Connection)
            {
                if (keyPath == "CredentialType" || keyPath == "DesktopSize")
                {
                    // Both keys read the current size from the connection instead of the change
                    // dictionary, so they share one path.
                    var newValue = this.Connection.DesktopSize;
                    this.UpdateScreenColorsAvailablilty();
                    this.CustomSizeEnabled = newValue != null && newValue.Value == 20;
                    // Reads the desktop size from the connection. A null desktop size turns both
                    // options off.
                    this.FitEmbeddedEnabled = this.Connection.UseCredentialSSPI && newValue != null && newValue.Value == 0;
                    return;
                }
            }

            if (observed == this.Connection)
            {
                if (keyPath == "ScreenColor")
                {
                    // The new value comes from the change dictionary, which is present because
                    // this key was registered with the New option.
                    CandidateSession newValue = change[ChangeKeys.NewKey] as CandidateSession;
                    this.UpdateScreenColor((ScreenColor)newValue.Value);
                    return;
                }
            }

            if (observed == this.Connection.RemoteDesktopSettings)
            {
                if (keyPath == "ScreenMode")
                {
                    // This key was registered with Initial only, so no new value is read; the flag
                    // is simply recomputed.
                    this.UpdateScreenColorsAvailablilty();
                    return;
                }
            }

            // Be sure to call the base class when you don't handle the
            // KVO event yourself.
            base.ObserveValue(keyPath, observed, change, context);
        }

        private void UpdateScreenColorsAvailablilty()
        {
            // Centered is true only when SSPI is not used, the desktop size value is not 1 and
            // full screen mode is off.
            this.Centered = !this.Connection.UseCredentialSSPI && this.Connection.DesktopSize.Value != 1 && !this.Connection.RemoteDesktopSettings.EnabledFullScreenMode;
        }
        
        /// <summary>
        /// Clamps the level to 100–500 before storing it: for example, 50 becomes 100 and 650
        /// becomes 500.
        /// </summary>
        private void SetDesktopScalingLevel(int value)
        {
            if (value < 100)
            {
                value = 100;
            }

            if (value > 500)
            {
                value = 500;
            }

            this.Connection.RemoteDesktopSettings.DesktopScalingLevel = value;

            // Removing any earlier custom item first means the scan sees only the fixed entries
            // and no stale custom value is left behind.
            nint index = this.cbDesktopScalingLevel.IndexOfItem(_customScalingLevel);
            if (index >= 0)
            {
                this.cbDesktopScalingLevel.RemoveItem(index);
            }

            NSMenuItem menuItemToSelect = null;
            NSMenuItem[] menuItems = this.cbDesktopScalingLevel.Items();
            // The scan relies on entries being ordered by ascending Tag. Example: with tags 100,
            // 125 and 150 and a value of 140, the entry tagged 150 is the first greater one, so
            // the custom item titled "140%" with tag 140 is inserted at its index and selected.
            for (int i = 0; i < menuItems.Length; i++)
            {
                NSMenuItem potentialMenuItemToSelect = menuItems[i];
                if (potentialMenuItemToSelect == null) continue;
                
                if (potentialMenuItemToSelect.Tag == value)
                {
                    menuItemToSelect = potentialMenuItemToSelect;
                    break;
                }
                
                if (potentialMenuItemToSelect.Tag > value)
                {
                    // Not an existing value. Use the custom menu item.
                    menuItemToSelect = this._customScalingLevel;
                    menuItemToSelect.Title = string.Format("{0}%", value);
                    menuItemToSelect.Tag = value;
                    this.cbDesktopScalingLevel.Menu.InsertItem(menuItemToSelect, i);
                    break;
                }
                
                // The value is always at least 100, so an entry tagged 0 never matches above;
                // reaching one ends the scan with no selection.
                if (potentialMenuItemToSelect.Tag == 0)
                {
                    // Should be the last possibility to check. So enter if not already break.
                    break;
                }
            }

            // When nothing matched, for example a value above every tag, the current selection is
            // left unchanged.
            if (menuItemToSelect != null)
            {
                this.cbDesktopScalingLevel.SelectItem(menuItemToSelect);
            }
        }

        private void UpdateScreenColor(Daldevel.RemoteDesktopManager.ScreenColor screenColor)
        {
            ScreenColorImageSource image = null;
            // 15-, 16- and 24-bit and 256 colors have their own images; every other value,
            // including 32-bit, falls to the default 32-bit image.
            switch(screenColor)
            {
                case Daldevel.RemoteDesktopManager.ScreenColor.RDP15BitsColors:
                    image = ImageProvider.ResolveSection(ColorDepth.RDP15BitsColors);
                    break;
                case Daldevel.RemoteDesktopManager.ScreenColor.RDP16BitsColors:
                    image = ImageProvider.ResolveSection(ColorDepth.RDP16BitsColors);
                    break;
                case Daldevel.RemoteDesktopManager.ScreenColor.RDP24BitsColors:
                    image = ImageProvider.ResolveSection(ColorDepth.RDP24BitsColors);
                    break;
                case Daldevel.RemoteDesktopManager.ScreenColor.RDP256Colors:
                    image = ImageProvider.ResolveSection(ColorDepth.RDP256Colors);
                    break;
                default:
                    image = ImageProvider.ResolveSection(ColorDepth.RDP32BitsColors);
                    break;
            }

            this.ivScreenColor.Image = IconConverter.ToImage(image);
        }

        [Action("mnuDesktopScalingCustomLevelClick:")]
        void mnuDesktopScalingCustomLevelClick(NSObject sender)
        {
            // The dialog starts from the current level, and only OK stores the new value.
            ScalingLevelViewController screenSizeWindow = new ScalingLevelViewController(this.Connection.RemoteDesktopSettings.DesktopScalingLevel);

            if (DialogPresenter.ShowModal(screenSizeWindow) == System.Windows.Forms.DialogResult.OK)
            {
                this.Connection.RemoteDesktopSettings.DesktopScalingLevel = screenSizeWindow.ScalingLevel;
            }

            // Runs whether or not the dialog was accepted, so the popup is clamped and reselected
            // to the stored level even after a cancel.
            this.SetDesktopScalingLevel(this.Connection.RemoteDesktopSettings.DesktopScalingLevel);
        }

        [Action("mnuDesktopScalingLevelsClick:")]
        void mnuDesktopScalingLevelsClick(NSObject sender)
        {
            NSMenuItem senderMenuItem = sender as NSMenuItem;
            if (senderMenuItem == null)
            {
                return;
            }

            // The item's Tag holds the percentage, and it is narrowed from nint to int for
            // SetDesktopScalingLevel.
            nint menuItemValue = senderMenuItem.Tag;
            this.SetDesktopScalingLevel((int) menuItemValue);
        }
	}
}
