using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The editor of one data source: its pages (general, VPN, advanced, ...) as tabs, sized to the largest page.
	/// OK asks every page; releasing the editor releases its pages.
	/// </summary>
	public abstract class BgalvoTecSourceTabHostController : BgalvoTecSourceViewController
	{
		private readonly List<BaseViewController> _items = new List<BaseViewController>();

		private readonly NSTabView _tabView = new NSTabView();

		private nfloat _maxHeight;

		private nfloat _maxWidth;

		protected BgalvoTecSourceTabHostController(IntPtr handle) : base(handle)
		{
		}

		protected BgalvoTecSourceTabHostController(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		protected BgalvoTecSourceTabHostController(NSCoder coder) : base(coder)
		{
		}

		protected BgalvoTecSourceTabHostController(BaseConnectionDataSource dataSource) : base(dataSource)
		{
		}

		protected BgalvoTecSourceTabHostController(ConnectionEngine engine, BaseConnectionDataSource dataSource) : base(engine, dataSource)
		{
		}

		/// <summary>Pages meant for development only are added on a development computer.</summary>
		protected bool IsDevelopmentComputer => Kernel.SystemService.IsDevelopmentComputer;

		public override void LoadView()
		{
			View = new BaseView();
			_tabView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

			// AddTab grows the running maximum, so the tabs load before the size is set; 25 points leave room for the tab strip.
			LoadTabs();
			View.AddSubview(_tabView);
			View.SetFrameSize(new CoreGraphics.CGSize(_maxWidth, _maxHeight + 25));
			_tabView.Frame = View.Bounds;
		}

		public override bool OnBeforeOKClick()
		{
			var result = base.OnBeforeOKClick();
			if (!result)
			{
				return false;
			}

			// Every page checks its own fields, even after one fails.
			_items.ForEach(c => result &= c.OnBeforeOKClick());
			return result;
		}

		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			_items.ForEach(c => c.Release());
			_items.Clear();
			return true;
		}

		protected abstract void LoadTabs();

		protected void AddTab(string label, BaseViewController controller)
		{
			var item = new NSTabViewItem { Label = label };
			_items.Add(controller);
			item.View = controller.View;
			_maxHeight = (nfloat)Math.Max(_maxHeight, item.View.Frame.Height);
			_maxWidth = (nfloat)Math.Max(_maxWidth, item.View.Frame.Width);
			_tabView.Add(item);
		}
	}
}
