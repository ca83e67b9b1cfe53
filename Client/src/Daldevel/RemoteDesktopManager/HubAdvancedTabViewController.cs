/*
 * Builds a single-row settings tab with a checkbox, a numeric field, a stepper and a seconds
 * label, and places it in a fixed-size view. The controls are tied to this controller's
 * AutoRefresh and IsNew properties through key-value bindings rather than event handlers, so
 * nothing is read back by hand. Every control is disabled while IsNew is true because the
 * NSNegateBoolean transformer flips it. The field and the stepper also take a second enabled
 * binding from AutoRefresh.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Foundation;
using AppKit;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
	public class HubAdvancedTabViewController : BgalvoTecSourceViewController
	{
		public HubAdvancedTabViewController (IntPtr handle) : base (handle)
		{
		}

		public HubAdvancedTabViewController(NSCoder coder) : base (coder)
		{
		}

		public HubAdvancedTabViewController (BaseConnectionDataSource dataSource) : base (dataSource)
		{
		}

		public HubAdvancedTabViewController (string nibName, NSBundle bundle, BaseConnectionDataSource dataSource) : base (nibName, bundle, dataSource)
		{
		}

		public override void LoadView()
		{
			var grid = new UIGrid.UIGrid(Class.Name);
			var topBox = grid.CreateBox();

			var secondRow = topBox.CreateRow(32);

            var autoRefresh = new UICheckBoxCell(UIResources.lblAutoRefresh, 200) { TopPadding = 9 };
			autoRefresh.NativeControl.Bind("Value", this, "AutoRefresh" );
			autoRefresh.NativeControl.Bind("Enabled", this, "IsNew", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            // The field and the stepper share the same 5 to 10000 bounds, so typing and stepping
            // stay within one range.
            var minutes = new UINumFieldCell(50, 5, 10000) { RightPadding = 1 };
			// ContinuouslyUpdatesValue pushes each keystroke to AutoRefresh instead of waiting for
			// editing to end, and NullToZeroTransformer gives the field a number to show when the
			// bound value is null.
			minutes.NativeControl.Bind("Value", this, "AutoRefresh" , new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });
			minutes.NativeControl.Bind("Enabled", this, "IsNew", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            minutes.NativeControl.Bind("Enabled2", this, "AutoRefresh");

            var stepper = new UIStepperCell(5, 10000);
			stepper.NativeControl.Bind("Value", this, "AutoRefresh");
			stepper.NativeControl.Bind("Enabled", this, "IsNew", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            stepper.NativeControl.Bind("Enabled2", this, "AutoRefresh");

			var minutesLabel = new UILabelCell(UIResources.lblSec, false);
			minutesLabel.NativeLabel.Alignment =  NSTextAlignment.Left;

			secondRow.AddCells(autoRefresh, minutes, stepper, minutesLabel);

			// The grid is laid out inside a 700 by 300 frame, so the view must exist before
			// EmbedUnder is called.
			View = new BaseView(new CGRect(0, 0, 700, 300));
			grid.EmbedUnder(View);
		}
	}
}
