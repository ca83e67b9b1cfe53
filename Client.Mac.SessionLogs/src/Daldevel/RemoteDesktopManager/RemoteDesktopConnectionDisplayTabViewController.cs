/*
 * Drives the display settings tab of a remote desktop connection by exposing KVO-compliant flags
 * and size values that the nib binds to, and keeping them in step with the connection model. After
 * the nib loads, AwakeFromNib computes each flag once from the model. It then registers observers
 * so that later changes to embedded mode, screen size, screen colour, network connection type and
 * retina optimisation recompute those flags. The scaling popup and the colour-depth image are set
 * from code rather than through bindings, and SetDesktopScalingLevel clamps the level and adds a
 * custom entry when no preset matches.
 */
using System;
using AppKit;
using Core.UnitOfWork;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Foundation;
using Core.Graphics;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Presenters;
using Daldevel.RemoteDesktopManager.Views.Properties;
using Daldevel.RemoteDesktopManager.ModelBuilder;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("RemoteDesktopConnectionDisplayTabViewController")]
    public class RemoteDesktopConnectionDisplayTabViewController : BaseSettingsViewController
	{
        /// <summary>
        /// One reusable popup entry for a scaling level that matches no preset;
        /// SetDesktopScalingLevel removes it, retitles it and reinserts it instead of creating a
        /// new item each time.
        /// </summary>
        private NSMenuItem _menuItem;
        private bool _canChangeDesktopScaleFactor;
        private bool _customSizeEnabled;
        private bool _fitEmbeddedEnabled;
        /// <summary>
        /// Starts true only until AwakeFromNib recomputes it from the model.
        /// </summary>
        private bool _centeredEnabled = true;
        /// <summary>
        /// Each constructor wires the custom entry to the same handler as the presets, so choosing
        /// it re-applies the level stored in its Tag.
        /// </summary>
        public RemoteDesktopConnectionDisplayTabViewController(IntPtr handle)
            : base(handle)
		{
            this._menuItem = new NSMenuItem ();
            this._menuItem.Activated += (sender, e) => MenuDesktopScalingLevelHandle (sender as NSMenuItem);
		}

		[Export ("initWithCoder:")]
		public RemoteDesktopConnectionDisplayTabViewController(NSCoder coder)
			: base(coder)
		{
			this._menuItem = new NSMenuItem ();
			this._menuItem.Activated += (sender, e) => MenuDesktopScalingLevelHandle (sender as NSMenuItem);
		}

        public RemoteDesktopConnectionDisplayTabViewController(Daldevel.RemoteDesktopManager.Business.IConnectionTypeDescriptor descriptor) : 
            base(descriptor, "RemoteDesktopConnectionDisplayTabView", NSBundle.MainBundle)	
		{
            this._menuItem = new NSMenuItem ();
            this._menuItem.Activated += (sender, e) => MenuDesktopScalingLevelHandle (sender as NSMenuItem);
        }

		[Export("centeredEnabled")]
		public bool CenteredEnabled
		{
			get
			{
				return this._centeredEnabled;
			}
			set
			{
				// The Will/DidChange pair around the write lets controls bound to centeredEnabled
				// refresh.
				this.WillChangeValue("centeredEnabled");
				this._centeredEnabled = value;
				this.DidChangeValue("centeredEnabled");
			}
		}

        [Export("customHeight")]
        public NSNumber CustomHeight {
            get { return ConnectionModel.RDPConnection.CustomHeight; }
            set {
                WillChangeValue ("customHeight");
                // A null value leaves the stored height unchanged, but the change notifications
                // still fire so bound controls redisplay the kept value.
                if (value != null) {
                    ConnectionModel.RDPConnection.CustomHeight = value.Int32Value;
                }
                DidChangeValue ("customHeight");
            }
        }

        [Export("customSizeEnabled")]
        public bool CustomSizeEnabled {
            get { return this._customSizeEnabled; }
            set {
                WillChangeValue ("customSizeEnabled");
                this._customSizeEnabled = value;
                DidChangeValue ("customSizeEnabled");
            }
        }

        [Export("customWidth")]
        public NSNumber CustomWidth {
            get { return ConnectionModel.RDPConnection.CustomWidth; }
            set {
                WillChangeValue ("customWidth");
                // As with the height, null keeps the stored width while still notifying observers.
                if (value != null) {
                    ConnectionModel.RDPConnection.CustomWidth = value.Int32Value;
                }
                DidChangeValue ("customWidth");
            }
        }

		[Export("fitEmbeddedEnabled")]
        public bool FitEmbeddedEnabled {
            get { return this._fitEmbeddedEnabled; }
            set {
                WillChangeValue ("fitEmbeddedEnabled");
                this._fitEmbeddedEnabled = value;
                DidChangeValue ("fitEmbeddedEnabled");
            }
        }

        /// <summary>
        /// Typed access to the loaded view; the cast throws if the nib's root view is of another
        /// class.
        /// </summary>
        public new RemoteDesktopConnectionDisplayTabView View {
            get { return (RemoteDesktopConnectionDisplayTabView)base.View; }
        }

        /// <summary>
        /// Set when the nib loads and used by SetDesktopScalingLevel and SetScreenColorValue, so
        /// those two can only run after loading, as they do from AwakeFromNib onward.
        /// </summary>
        [Outlet]
        private NSPopUpButton cbDesktopScalingLevel { get; set; }

        [Outlet]
        private NSImageView ivScreenColor { get; set; }

        /// <summary>
        /// Private but exported, so nib bindings can still read it through KVO.
        /// </summary>
        [Export("canChangeDesktopScaleFactor")]
        private bool CanChangeDesktopScaleFactor {
            get { return this._canChangeDesktopScaleFactor; }
            set {
                WillChangeValue ("canChangeDesktopScaleFactor");
                this._canChangeDesktopScaleFactor = value;
                DidChangeValue ("canChangeDesktopScaleFactor");
            }
        }

        private void ReleaseDesignerOutlets ()
        {
            if (ivScreenColor != null) {
                ivScreenColor.Dispose ();
                ivScreenColor = null;
            }

            if (cbDesktopScalingLevel != null) {
                cbDesktopScalingLevel.Dispose ();
                cbDesktopScalingLevel = null;
            }
        }

        public override void AwakeFromNib ()
		{
			// Base setup runs first so ConnectionModel and the outlets are available below.
			base.AwakeFromNib ();

			CenteredEnabled = IsCenteredEnabled;

            // Fit-embedded is on only in embedded mode with a screen size value of 0.
            this.FitEmbeddedEnabled = this.ConnectionModel.EmbeddedMode && this.ConnectionModel.ScreenSizeValue.Value == 0;

            ObservingHandler.StartObserving (ConnectionModel, "EmbeddedMode", NSKeyValueObservingOptions.New, OnUiLocationObserved);
            ObservingHandler.StartObserving (ConnectionModel, "ScreenSizeValue", NSKeyValueObservingOptions.New, OnScreenSizeValueArrived);

            // The Initial option calls the handler once during registration, before any change
            // arrives.
            ObservingHandler.StartObserving(this.ConnectionModel.RDPConnection, "RDPNetworkConnectionTypeValue", NSKeyValueObservingOptions.Initial, this.OnRDPNetworkConnectionTypeValueArrived);

            // Custom width and height are enabled only for screen size value 21; a null
            // ScreenSizeValue gives false here.
            CustomSizeEnabled = ConnectionModel.ScreenSizeValue != null && ConnectionModel.ScreenSizeValue.Value == 21;
            SetScreenColorValue ((ScreenColor)ConnectionModel.ScreenColorValue.Value);

            ObservingHandler.StartObserving (ConnectionModel, "ScreenColorValue", NSKeyValueObservingOptions.New, OnScreenColorValueArrived);
            
			// Re-applying the stored level clamps it and selects, or creates, the matching popup
			// entry.
			SetDesktopScalingLevel (ConnectionModel.RDPConnection.DesktopScalingLevel);
			ObservingHandler.StartObserving(this.ConnectionModel.RDPConnection, "OptimizeForRetinaDisplays", NSKeyValueObservingOptions.New, OnRDPOptimizeForRetinaDisplaysArrived);
			// This handler takes no KVO arguments, so it is called once directly to set
			// CanChangeDesktopScaleFactor before any change is observed.
			this.OnRDPOptimizeForRetinaDisplaysArrived ();
		}

		/// <summary>
		/// Runs when EmbeddedMode changes, since both flags depend on it.
		/// </summary>
		private void OnUiLocationObserved(string keypath, NSObject ofobject, NSDictionary change)
        {
			this.CenteredEnabled = this.IsCenteredEnabled;
            this.FitEmbeddedEnabled = this.ConnectionModel.EmbeddedMode && this.ConnectionModel.ScreenSizeValue.Value == 0;
        }

		private void OnRDPOptimizeForRetinaDisplaysArrived()
		{
			// Editable when the connection says Yes, or says Default while global options say Yes;
			// an explicit No, or Default with a global value other than Yes, disables it.
			this.CanChangeDesktopScaleFactor = this.ConnectionModel.Connection.RDP.OptimizeForRetinaDisplays == DefaultBoolean.Yes
				|| (this.ConnectionModel.Connection.RDP.OptimizeForRetinaDisplays == DefaultBoolean.Default && OptionManager.Options.RDPOptimizeForRetinaDisplays == DefaultBoolean.Yes);
		}

        private void OnScreenSizeValueArrived(string keypath, NSObject ofobject, NSDictionary change)
        {
            // Takes the new screen size from the change dictionary, which the New option supplies.
            EnumValueModel newValue = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;

			this.CenteredEnabled = this.IsCenteredEnabled;
			this.CustomSizeEnabled = newValue != null && newValue.Value == 21;
            this.FitEmbeddedEnabled = this.ConnectionModel.EmbeddedMode && newValue.Value == 0;
        }

        private void OnScreenColorValueArrived(string keypath, NSObject ofobject, NSDictionary change)
        {
            EnumValueModel newValue = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
            SetScreenColorValue ((ScreenColor)newValue.Value);
        }

        private bool IsCenteredEnabled
        {
			// Centering is allowed only when all three hold: not embedded, screen size value not
			// 1, and UseWinposstr off.
			get { return !(ConnectionModel.EmbeddedMode || ConnectionModel.ScreenSizeValue.Value == 1 || ConnectionModel.RDPConnection.UseWinposstr); }
        }
        
        private void SetDesktopScalingLevel (int scalingLevel)
		{
			// Clamp to 100..500 and write it back, e.g. 650 becomes 500 and 50 becomes 100.
			if (scalingLevel < 100) scalingLevel = 100;
			if (scalingLevel > 500) scalingLevel = 500;
			ConnectionModel.RDPConnection.DesktopScalingLevel = scalingLevel;

            // Removing the custom entry left by an earlier call means the search below sees only
            // presets, and the entry never appears twice.
            nint customItemIndex = this.cbDesktopScalingLevel.IndexOfItem(this._menuItem);
            if (customItemIndex >= 0)
            {
                this.cbDesktopScalingLevel.RemoveItem(customItemIndex);
            }

			NSMenuItem foundItem = null;
			NSMenuItem[] items = this.cbDesktopScalingLevel.Items();
			// Walks the entries in order and relies on ascending Tags: an exact match selects that
			// preset, and the first larger Tag gets the custom entry inserted before it. For
			// example, with presets 100, 125 and 150, a level of 130 stops at 150 and inserts
			// "Custom (130%)" at that index.
			for (int index = 0; index < items.Length; index++)
			{
				NSMenuItem item = items[index];
				if (item == null)
					continue;

				if (item.Tag == scalingLevel)
				{
					foundItem = item;
					break;
				}

				if (item.Tag > scalingLevel)
				{
					foundItem = this._menuItem;
					foundItem.Title = String.Format("Custom ({0}%)", scalingLevel);
					foundItem.Tag = scalingLevel;
					this.cbDesktopScalingLevel.Menu.InsertItem(foundItem, index);
					break;
				}

				// A Tag of 0 ends the search with nothing found; a level above every preset also
				// leaves foundItem null, so the selection is left as it was.
				if (item.Tag == 0)
					break;
			}

			if (foundItem != null)
				this.cbDesktopScalingLevel.SelectItem (foundItem);
		}

		private void SetScreenColorValue (ScreenColor value)
        {
            IImage image;
            // Picks the colour-depth preview image; TrueColor and any unlisted value fall back to
            // the 32-bit image.
            switch (value) {
			case ScreenColor.High:     
                    image = Resources.RDP15BitsColors;
                    break;
			    case ScreenColor.Highest:     
                    image = Resources.RDP16BitsColors;
                break;
			    case ScreenColor.Full:       
                    image =Resources.RDP24BitsColors;
                break;
			    case ScreenColor.Bpp256:
                    image = Resources.RDP256Colors;
                break;
                case ScreenColor.TrueColor: 
                default:    
                    image = Resources.RDP32BitsColors;
                    break;
            }
            ivScreenColor.Image = image.ToNSImage();
        }

		[Action("mnuDesktopScalingCustomLevelClick:")]
		private void MenuDesktopScalingCustomLevelHandle (NSObject menuDesktopScalingCustomLevel)
		{
			var view = new SelectScalingLevelViewController(this.ConnectionModel.RDPConnection.DesktopScalingLevel);
			if (DialogHelper.RunSheetForController(view ) == System.Windows.Forms.DialogResult.OK)
			{
				this.ConnectionModel.RDPConnection.DesktopScalingLevel = view.ScalingLevel;
			}
			this.SetDesktopScalingLevel(this.ConnectionModel.RDPConnection.DesktopScalingLevel);
		}

		[Action("mnuDesktopScalingLevelsClick:")]
		private void MenuDesktopScalingLevelHandle (NSObject menuDesktopScalingLevels)
		{
			var menuItem = menuDesktopScalingLevels as NSMenuItem;
			if (menuItem == null)
				return;

			// The Tag holds the percentage, e.g. a preset tagged 150 applies 150%.
			int scalingLevel = (int)(Int64)menuItem.Tag;
			this.SetDesktopScalingLevel(scalingLevel);
		}

        private void OnRDPNetworkConnectionTypeValueArrived(string keypath, NSObject ofobject, NSDictionary change)
        {            
		    // Recomputes centering when observation starts, through the Initial option, and on
		    // each later change of the network connection type.
		    this.CenteredEnabled = this.IsCenteredEnabled;
        }
    }
}
