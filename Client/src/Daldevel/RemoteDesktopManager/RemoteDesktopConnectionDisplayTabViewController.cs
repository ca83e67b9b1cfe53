/*
 * Runs the display settings tab of a remote desktop connection editor. It exposes key-value
 * observable properties for nib bindings and drives two outlets: a desktop scaling popup and a
 * color-depth image. AwakeFromNib computes the initial enabled flags, then subscribes to model
 * changes so the flags and the image follow the connection model. Every scaling change goes
 * through SelectDesktopScaleMenuItem, which clamps the level, writes it to the model and selects
 * or builds a popup item; both menu actions and the reusable custom item end up there. Both
 * outlets must be connected before AwakeFromNib runs, since it uses both.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Client;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RemoteDesktopConnectionDisplayTabViewController")]
    public class RemoteDesktopConnectionDisplayTabViewController: BaseSettingsViewController
    {
        #region Fields

        private bool _customSizeEnabled;
        private bool _fitEmbeddedEnabled;
        /// <summary>
        /// Starts true, so the centered option is enabled until UpdateControlState computes the
        /// real value in AwakeFromNib.
        /// </summary>
        private bool _centeredEnabled = true;
        private bool _canChangeDesktopScaleFactor;
        /// <summary>
        /// A single item instance, created in every constructor. SelectDesktopScaleMenuItem inserts
        /// it for levels that have no preset entry and removes it again before each new selection.
        /// </summary>
        private readonly NSMenuItem _desktopScalingCustomMenuItem;

        #endregion

        #region Outlets

        [Outlet]
        private NSPopUpButton cbDesktopScalingLevel { get; set; }

        [Outlet]
        private NSImageView ivScreenColor { get; set; }

        #endregion

        #region Properties

        [Export("centeredEnabled")]
        public bool CenteredEnabled
        {
            get
            {
                return _centeredEnabled;
            }
            set
            {
                // The will/did pair around the store raises key-value notifications so bound
                // controls refresh; the other exported setters follow the same pattern.
                WillChangeValue("centeredEnabled");
                _centeredEnabled = value;
                DidChangeValue("centeredEnabled");
            }
        }

        [Export("customHeight")]
        public NSNumber CustomHeight
        {
            get
            {
                // Wraps the model's integer in a new NSNumber on every read; the value lives only
                // in the connection model, not in this controller.
                return new NSNumber(ConnectionModel.RDPConnection.CustomHeight);
            }
            set
            {
                WillChangeValue("customHeight");

                // A null value leaves the stored height unchanged, but the change notifications
                // still fire, so bound controls reread the stored value.
                if(value != null)
                {
                    ConnectionModel.RDPConnection.CustomHeight = value.Int32Value;
                }

                DidChangeValue("customHeight");
            }
        }

        [Export("customSizeEnabled")]
        public bool CustomSizeEnabled
        {
            get
            {
                return _customSizeEnabled;
            }
            set
            {
                WillChangeValue("customSizeEnabled");
                _customSizeEnabled = value;
                DidChangeValue("customSizeEnabled");
            }
        }

        [Export("customWidth")]
        public NSNumber CustomWidth
        {
            get
            {
                return new NSNumber(ConnectionModel.RDPConnection.CustomWidth);
            }
            set
            {
                WillChangeValue("customWidth");

                if(value != null)
                {
                    ConnectionModel.RDPConnection.CustomWidth = value.Int32Value;
                }

                DidChangeValue("customWidth");
            }
        }

        [Export("fitEmbeddedEnabled")]
        public bool FitEmbeddedEnabled
        {
            get
            {
                return _fitEmbeddedEnabled;
            }
            set
            {
                WillChangeValue("fitEmbeddedEnabled");
                _fitEmbeddedEnabled = value;
                DidChangeValue("fitEmbeddedEnabled");
            }
        }

        public new RemoteDesktopConnectionDisplayTabView View => (RemoteDesktopConnectionDisplayTabView)base.View;

        /// <summary>
        /// Private, but exported so bindings can reach it; UpdateScaleChangeEnabledState is its
        /// only writer.
        /// </summary>
        [Export("canChangeDesktopScaleFactor")]
        private bool IsChangeDesktopScaleFactorEnabled
        {
            get
            {
                return _canChangeDesktopScaleFactor;
            }
            set
            {
                this.WillChangeValue("canChangeDesktopScaleFactor");
                _canChangeDesktopScaleFactor = value;
                this.DidChangeValue("canChangeDesktopScaleFactor");
            }
        }

        #endregion

        #region Constructors

        public RemoteDesktopConnectionDisplayTabViewController(IntPtr handle) : base(handle)
        {
            string emptyTitle = string.Empty;
            // The title is left empty here; SelectDesktopScaleMenuItem sets the title and tag each
            // time it inserts the item.
            _desktopScalingCustomMenuItem = new NSMenuItem(emptyTitle, this.DesktopScaleMenuItemOnClick);
        }

        [Export("initWithCoder:")]
        public RemoteDesktopConnectionDisplayTabViewController(NSCoder coder) : base(coder)
        {
            _desktopScalingCustomMenuItem = new NSMenuItem(string.Empty, this.DesktopScaleMenuItemOnClick);
        }

        public RemoteDesktopConnectionDisplayTabViewController( IConnectionTypeDescriptor descriptor) : base(descriptor, "RemoteDesktopConnectionDisplayTabViewController", NSBundle.MainBundle)
        {
            string emptyTitle = string.Empty;
            _desktopScalingCustomMenuItem = new NSMenuItem(emptyTitle, this.DesktopScaleMenuItemOnClick);
        }

        #endregion

        [Action("mnuDesktopScalingCustomLevelClick:")]
        private void mnuDesktopScalingCustomLevelClick(NSObject sender)
        {
            // The sheet opens on the current level, and cancelling leaves the model untouched.
            SelectScalingLevelViewController vc = new SelectScalingLevelViewController(ConnectionModel.RDPConnection.DesktopScalingLevel);
            if (DialogHelper.RunSheetForController(vc) == DialogResult.OK)
            {
                ConnectionModel.RDPConnection.DesktopScalingLevel = vc.ScalingLevel;
            }
            // Runs after either result, so the popup is resynced to the model's level instead of
            // staying on the entry that opened the sheet.
            this.SelectDesktopScaleMenuItem(ConnectionModel.RDPConnection.DesktopScalingLevel);
        }

        [Action("mnuDesktopScalingLevelsClick:")]
        private void mnuDesktopScalingLevelsClick(NSObject sender)
        {
            NSMenuItem menuItem = sender as NSMenuItem;
            if (menuItem == null) { return; }

            // The item's tag is treated as the scaling percentage and passed straight through as
            // the factor.
            nint tag = menuItem.Tag;
            this.SelectDesktopScaleMenuItem((int)tag);
        }

        private void ClearOutlets()
        {
            // Disposes each outlet that is set and nulls it, so a second call does nothing.
            if(ivScreenColor != null)
            {
                ivScreenColor.Dispose();
                this.ivScreenColor = null;
            }

            if(cbDesktopScalingLevel != null)
            {
                cbDesktopScalingLevel.Dispose();
                this.cbDesktopScalingLevel = null;
            }
        }

        #region Override Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            UpdateControlState();
            // Fit-to-embedded is on only when the connection is embedded and its screen size value
            // is 0; the same rule is recomputed in both observers below.
            FitEmbeddedEnabled = ConnectionModel.EmbeddedMode && ConnectionModel.ScreenSizeValue.Value == 0;

            ObservingHandler.StartObserving(ConnectionModel, "EmbeddedMode", NSKeyValueObservingOptions.New, (key, observed, change) =>
            {
                this.UpdateControlState();

                FitEmbeddedEnabled = ConnectionModel.EmbeddedMode && ConnectionModel.ScreenSizeValue.Value == 0;
            });

            ObservingHandler.StartObserving(ConnectionModel, "ScreenSizeValue", NSKeyValueObservingOptions.New, (key, observed, change) =>
            {
                // Reads the new value from the change dictionary rather than from the model.
                var screenSizeValue = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                this.UpdateControlState();

                // Custom width and height are enabled only for screen size value 21.
                CustomSizeEnabled = screenSizeValue != null && screenSizeValue.Value == 21;
                FitEmbeddedEnabled = ConnectionModel.EmbeddedMode && screenSizeValue.Value == 0;
            });

            // With the Initial option the callback fires once at registration, so the winposstr
            // flag takes effect on the centered option right away.
            ObservingHandler.StartObserving(ConnectionModel.RDPConnection, "ScreenModeUseWinposstr", NSKeyValueObservingOptions.Initial, (key, observed, change) =>
            {
                UpdateControlState();
            });

            CustomSizeEnabled = ConnectionModel.ScreenSizeValue != null && ConnectionModel.ScreenSizeValue.Value == 21;
            UpdateScreenModeColor((ScreenColor)ConnectionModel.ScreenColorValue.Value);

            ObservingHandler.StartObserving(ConnectionModel, "ScreenColorValue", NSKeyValueObservingOptions.New, (key, observed, change) =>
            {
                var colorValue = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                this.UpdateScreenModeColor((ScreenColor)colorValue.Value);
            });

            this.SelectDesktopScaleMenuItem(ConnectionModel.RDPConnection.DesktopScalingLevel);

            // Registered with New only, so the explicit call after it sets the initial state.
            ObservingHandler.StartObserving(ConnectionModel.RDPConnection, "OptimizeForRetinaDisplays", NSKeyValueObservingOptions.New, () =>
            {
                this.UpdateScaleChangeEnabledState();
            });

            UpdateScaleChangeEnabledState();
        }

        private void UpdateScaleChangeEnabledState()
        {
            // Because && binds tighter than ||, this is enabled when the connection's setting is
            // True, or when it is Default and the global option is True. False, or Default with
            // the global option not True, disables it.
            IsChangeDesktopScaleFactorEnabled = ConnectionModel.Connection.RDP.OptimizeForRetinaDisplays == DefaultBoolean.True
                || ConnectionModel.Connection.RDP.OptimizeForRetinaDisplays == DefaultBoolean.Default && OptionManager.Options.RDPOptimizeForRetinaDisplays == DefaultBoolean.True;
        }

        private void UpdateControlState()
        {
            // Centered is available only for a non-embedded connection whose screen size value is
            // not 1 and that does not use winposstr.
            CenteredEnabled = ConnectionModel.EmbeddedMode == false && ConnectionModel.ScreenSizeValue.Value != 1 && !ConnectionModel.RDPConnection.UseWinposstr;
        }

        private void SelectDesktopScaleMenuItem(int factor)
        {
            // Clamps to 100–500, so 50 becomes 100 and 600 becomes 500, then writes the clamped
            // level back to the model.
            factor = Math.Max(100, factor);
            factor = Math.Min(500, factor);
            ConnectionModel.RDPConnection.DesktopScalingLevel = factor;
            // The custom item is taken out first, so the scan below sees only the preset items.
            nint indexMenuCustom = this.cbDesktopScalingLevel.IndexOfItem(_desktopScalingCustomMenuItem);
            if(indexMenuCustom >= 0)
            {
                this.cbDesktopScalingLevel.RemoveItem(indexMenuCustom);
            }

            NSMenuItem itemToSelect = null;
            // The scan relies on items being ordered by ascending tag. An exact tag match selects
            // that item. The first larger tag means no preset exists, so the custom item is
            // inserted before it; for example, 137 with presets tagged 125 and 150 puts "Custom...
            // (137%)" between them. A tag of 0 ends the scan, and if nothing matched, no selection
            // is made.
            foreach(NSMenuItem item in this.cbDesktopScalingLevel.Items())
            {
                if(item != null)
                {
                    if(item.Tag == factor)
                    {
                        itemToSelect = item;
                        break;
                    }

                    if(item.Tag > factor)
                    {
                        itemToSelect = _desktopScalingCustomMenuItem;
                        itemToSelect.Title = string.Format("Custom... ({0}%)", factor);
                        itemToSelect.Tag = factor;
                        this.cbDesktopScalingLevel.Menu.InsertItem(itemToSelect, this.cbDesktopScalingLevel.IndexOfItem(item));
                        break;
                    }

                    if(item.Tag == 0)
                    {
                        break;
                    }
                }
            }

            if(itemToSelect != null)
            {
                this.cbDesktopScalingLevel.SelectItem(itemToSelect);
            }
        }

        private void UpdateScreenModeColor(ScreenColor color)
        {
            Image image = null;

            // Any value without its own case, as well as C32Bits, shows the 32-bit image.
            switch (color)
            {
                case ScreenColor.C15Bits:
                    image = Resources.RDP15BitsColors;
                    break;
                case ScreenColor.C16Bits:
                    image = Resources.RDP16BitsColors;
                    break;
                case ScreenColor.C24Bits:
                    image = Resources.RDP24BitsColors;
                    break;
                case ScreenColor.C256:
                    image = Resources.RDP256Colors;
                    break;
                case ScreenColor.C32Bits:
                default:
                    image = Resources.RDP32BitsColors;
                    break;
            }

            this.ivScreenColor.Image = (NSImage)image;
        }

        #endregion

        #region Events

        /// <summary>
        /// Handler of the custom item: it routes through the preset action, so a click reapplies
        /// the level stored in the item's tag.
        /// </summary>
        private void DesktopScaleMenuItemOnClick(object sender, EventArgs e)
        {
            mnuDesktopScalingLevelsClick((NSObject)sender);
        }

        #endregion
    }
}
