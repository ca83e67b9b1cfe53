/*
 * Builds the clipboard preferences page: a checkbox, a numeric field and a stepper placed in one
 * row of a titled box, each bound by key path to data.ClipboardConfiguration on this controller.
 * The checkbox drives ShouldClear, which also switches the field and the stepper on or off. The
 * field and the stepper both edit Delay, so a change made through one shows in the other through
 * the shared binding.
 */
using CoreGraphics;
using Foundation;
using AppKit;

using Daldevel.UIGrid;

using Client;
using Client.ViewControllers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	public class ClipboardUserInterfacePreferencesViewController : BasePreferencesViewController
	{
		public ClipboardUserInterfacePreferencesViewController(NSCoder coder) : base(coder)
		{
		}

		public ClipboardUserInterfacePreferencesViewController()
		{
		}

		public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNameComputer);

		public override void LoadView()
		{
			var uiGrid = new UIGrid.UIGrid("1");

			var box = uiGrid.CreateBox(UIResources.gbClipboard);

			var checkBoxCell = new UICheckBoxCell(UIResources.lblClearClipboardDelay, 250f) { TopPadding = 9f };

			NSObjectExtensions.Bind(checkBoxCell.NativeButton, "value", this, "data.ClipboardConfiguration.ShouldClear", null);

			// The field and the stepper are both given 10 and 300, so if one range changes the
			// other should change with it.
			var numFieldCell = new UINumFieldCell(60, 10, 300)
			{
				RightPadding = 1,
			};

			// ContinuouslyUpdatesValue writes Delay on each keystroke rather than when editing
			// ends, so the stepper bound to the same key path follows as the user types.
			numFieldCell.NativeTextField.Bind("value", this, "data.ClipboardConfiguration.Delay", new NSObjectExtensions.BindingOptions
			{
				ContinuouslyUpdatesValue = true,
				ValueTransformer = new NullToZeroTransformer()
			});

			NSObjectExtensions.Bind(numFieldCell.NativeTextField, "enabled", this, "data.ClipboardConfiguration.ShouldClear", null);

			var stepperCell = new UIStepperCell(10, 300);

			NSObjectExtensions.Bind(stepperCell.NativeStepper, "value", this, "data.ClipboardConfiguration.Delay", null);
			NSObjectExtensions.Bind(stepperCell.NativeStepper, "enabled", this, "data.ClipboardConfiguration.ShouldClear", null);

			box.CreateStandardRow(new UICell[] { checkBoxCell, numFieldCell, stepperCell });

			// The page has a fixed 410 by 200 frame, and the grid is embedded only after View
			// exists, because EmbedUnder needs a view to attach to.
			View = new BaseView(new CoreGraphics.CGRect(0, 0, 410, 200));

			uiGrid.EmbedUnder(View, null, null);
		}

		protected override void Initialize()
		{
			this.Title = UIResources.gbClipboard;
			base.Initialize();
		}
	}
}
