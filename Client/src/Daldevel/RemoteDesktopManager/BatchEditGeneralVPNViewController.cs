/*
 * Hosts an embedded VPN editor inside the "gbVPN" box of the batch-edit panel. In AwakeFromNib the
 * child controller is bound to this controller's "connectionOverride" and "overrideVPN" keys,
 * sized to the box and made its content view. SaveConnectionFromControls hands the save to the
 * child.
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
	#region BatchEditGeneralVPNView

	[Register("BatchEditGeneralVPNView")]
	public class BatchEditGeneralVPNView : BaseView
	{
		#region Constructors
		public BatchEditGeneralVPNView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BatchEditGeneralVPNView(NSCoder coder) : base(coder)
		{
		}
        #endregion

		void ReleaseDesignerOutlets()
		{
		}
    }
    #endregion

    #region BatchEditGeneralVPNViewController

    [Register("BatchEditGeneralVPNViewController")]
	public class BatchEditGeneralVPNViewController : BaseBatchEditGeneralViewController
	{
		#region Constructors

		public BatchEditGeneralVPNViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BatchEditGeneralVPNViewController(NSCoder coder) : base(coder)
		{
		}

		public BatchEditGeneralVPNViewController() : base("BatchEditGeneralVPNView", NSBundle.MainBundle)
		{
		}

		#endregion

		[Outlet]
		NSBox gbVPN { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (gbVPN != null)
			{
				gbVPN.Dispose();
				gbVPN = null;
			}
		}

		/// <summary>
		/// The child is created along with this controller, so it exists when AwakeFromNib binds
		/// it, and the same instance serves later saves.
		/// </summary>
		readonly ConnectionVPNViewController _connectionVPNController = new ConnectionVPNViewController();

		private bool _overrideVPN;
		[Export("overrideVPN")]
		public bool OverrideVPN
		{
			get { return this._overrideVPN; }
			private set
			{
				WillChangeValue("overrideVPN");
				this._overrideVPN = value;
				DidChangeValue("overrideVPN");
			}
		}

		#region Override methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			_connectionVPNController.Bind("connectionOverride".ToNSString(), this, "connectionOverride", ObjectHelper.NSDictionaryEmpty);
			_connectionVPNController.Bind("overrideVPN".ToNSString(), this, "overrideVPN", ObjectHelper.NSDictionaryEmpty);
			// Only the size is set, so the child keeps its own origin. A 400×250 box gives a
			// 400×250 view, and the autoresizing mask keeps the view matched as the box resizes.
			_connectionVPNController.View.SetFrameSize(new CGSize(gbVPN.Frame.Width, gbVPN.Frame.Height));
			_connectionVPNController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			gbVPN.ContentView = _connectionVPNController.View;
		}

		#endregion

		/// <summary>
		/// The child's controls, which are bound to the shared override, are read into the given
		/// connection.
		/// </summary>
		public void SaveConnectionFromControls(Connection connection)
		{
			_connectionVPNController.SaveConnectionFromControls(connection);
		}

		#region Properties

		public new BatchEditGeneralVPNView View => (BatchEditGeneralVPNView)base.View;
		#endregion
	}
	#endregion
}
