/*
 * Hosts an embedded events editor inside the "gbEvents" box of the batch-edit panel. In
 * AwakeFromNib the child controller is bound to this controller's "connectionOverride" and
 * "overrideEvents" keys, sized to the box and set as its content view. Saving is then handed to
 * the child through SaveConnectionFromControls.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    #region BatchEditGeneralEventsView

    [Register("BatchEditGeneralEventsView")]
	public class BatchEditGeneralEventsView : BaseView
	{
		#region Constructors
		public BatchEditGeneralEventsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BatchEditGeneralEventsView(NSCoder coder) : base(coder)
		{
		}

		#endregion

		void ReleaseDesignerOutlets()
		{
		}
	}
	#endregion

	#region BatchEditGeneralEventsViewController

	[Register("BatchEditGeneralEventsViewController")]
	public class BatchEditGeneralEventsViewController : BaseBatchEditGeneralViewController
	{
		#region Constructors

		public BatchEditGeneralEventsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BatchEditGeneralEventsViewController(NSCoder coder) : base(coder)
		{
		}

		public BatchEditGeneralEventsViewController() : base("BatchEditGeneralEventsView", NSBundle.MainBundle)
		{
		}

		#endregion

		[Outlet]
		NSBox gbEvents { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (gbEvents != null)
			{
				gbEvents.Dispose();
				gbEvents = null;
			}
		}

		/// <summary>
		/// The child is created along with this controller, so it already exists when AwakeFromNib
		/// binds and embeds it.
		/// </summary>
		readonly ConnectionEventsViewController _connectionEventController = new ConnectionEventsViewController();

		private bool _overrideEvents;
		[Export("overrideEvents")]
		public bool OverrideEvents
		{
			get { return _overrideEvents; }
			private set
			{
				WillChangeValue("overrideEvents");
				this._overrideEvents = value;
				DidChangeValue("overrideEvents");
			}
		}

		#region Override methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// Binding instead of copying keeps the child in step, because later changes to either
			// key on this controller reach it through key-value observing.
			_connectionEventController.Bind("connectionOverride".ToNSString(), this, "connectionOverride", ObjectHelper.NSDictionaryEmpty);
			_connectionEventController.Bind("overrideEvents".ToNSString(), this, "overrideEvents", ObjectHelper.NSDictionaryEmpty);
			// The child view takes the box's width and height at origin zero. For example, a
			// 400×300 box gives a frame of (0, 0, 400, 300), and the autoresizing mask then makes
			// the view follow later box resizes.
			_connectionEventController.View.Frame = new CGRect(0, 0, gbEvents.Frame.Width, gbEvents.Frame.Height);
			_connectionEventController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			gbEvents.ContentView = _connectionEventController.View;
		}

		#endregion

		public void SaveConnectionFromControls(Connection connection)
		{
			_connectionEventController.SaveConnectionFromControls(connection);
		}

		#region Properties

		public new BatchEditGeneralEventsView View => (BatchEditGeneralEventsView)base.View;
		#endregion
	}
	#endregion
}
