/*
 * Hosts several settings sub-controllers as tabs of one NSTabView that all share the host's
 * connection model, and sizes the host view to fit the largest tab. LoadView creates the view and
 * calls the subclass's LoadTabs, which must register each tab through AddTab. AddTab records the
 * widest width and tallest height seen so far, so LoadView can set the preferred size only after
 * LoadTabs returns. Validation and release go to the host's own base logic first and then to each
 * tab.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    public abstract class BaseSettingsTabHostController : BaseSettingsViewController
    {
		protected abstract void LoadTabs();

		/// <summary>
		/// Tab controllers in the order they were added; OnBeforeOKClick and Release walk this
		/// list.
		/// </summary>
		private readonly List<BaseSettingsViewController> _controllers = new List<BaseSettingsViewController>();
		private readonly AppKit.NSTabView _tab = new AppKit.NSTabView();
		
        // Auto-resize for nested view
		private nfloat _viewHeight = 0;
		private nfloat _viewWidth = 0;

		protected BaseSettingsTabHostController(IntPtr handle) : base(handle)
		{
		}

		[Foundation.Export("initWithCoder:")]
		protected BaseSettingsTabHostController(Foundation.NSCoder coder) : base(coder)
		{
		}

		protected BaseSettingsTabHostController(IConnectionTypeDescriptor descriptor) : base(descriptor, string.Empty, Foundation.NSBundle.MainBundle)
		{
		}

		public override void LoadView()
		{
			this.View = new Client.BaseView();
			_tab.AutoresizingMask = (AppKit.NSViewResizingMask)(AppKit.NSViewResizingMask.WidthSizable | AppKit.NSViewResizingMask.HeightSizable);

			// Must run before PreferredSize is set, since the AddTab calls made here fill in
			// _viewWidth and _viewHeight.
			LoadTabs();

			this.View.AddSubview(_tab);
			// Largest tab size plus 25 in height, e.g. tabs of 400x300 and 450x280 give 450x325.
			this.View.PreferredSize = new CoreGraphics.CGSize(_viewWidth, _viewHeight + 25);
		}

		public override bool OnBeforeOKClick()
		{
			// The host's own check runs first; if it fails, no tab is validated.
			bool ret = base.OnBeforeOKClick();

			if (!ret)
			{
				return false;
			}

			// Every controller is executed, even if one fails.
			_controllers.ForEach(ctrl => ret &= ctrl.OnBeforeOKClick());
			return ret;
		}

		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			// Children are released only after the base release succeeds, then the list is emptied
			// so a second call has nothing to release.
			_controllers.ForEach(c => c.Release());
			_controllers.Clear();
			return true;
		}

		protected void AddTab(string label, BaseSettingsViewController controller)
		{
			var tabItem = new AppKit.NSTabViewItem();

			tabItem.Label = label;

			_controllers.Add(controller);
			// Binding the child's ConnectionModel to the host's means every tab edits the same
			// model the host holds.
			controller.Bind(nameof(controller.ConnectionModel), this, nameof(ConnectionModel), ObjectHelper.NSDictionaryEmpty);

            // The frame size is read right after the child's view is taken, so it reflects that
            // view's initial frame.
            tabItem.View = controller.View;

			// Determine the best height for all the controllers
			if (tabItem.View.Frame.Height > _viewHeight)
			{
				_viewHeight = tabItem.View.Frame.Height;
			}

			// Determine the best width for all the controllers
			if (tabItem.View.Frame.Width > _viewWidth)
			{
				_viewWidth = tabItem.View.Frame.Width;
			}
	
			_tab.Add(tabItem);
		}
	}
}
