/*
 * Pairs a registered view with a controller that loads the "BatchEditGeneralLogView" nib and
 * publishes one observable flag, "overrideLogs", next to the inherited "connectionOverride" key.
 */
using System;
using Foundation;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	#region BatchEditGeneralLogView

	[Register("BatchEditGeneralLogView")]
	public class BatchEditGeneralLogView : BaseView
	{
		#region Constructors
		public BatchEditGeneralLogView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BatchEditGeneralLogView(NSCoder coder) : base(coder)
		{
		}
		#endregion
	}
	#endregion

	#region BatchEditGeneralLogViewController

	[Register("BatchEditGeneralLogViewController")]
	public class BatchEditGeneralLogViewController : BaseBatchEditGeneralViewController
	{
		#region Constructors

		public BatchEditGeneralLogViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BatchEditGeneralLogViewController(NSCoder coder) : base(coder)
		{
		}

		public BatchEditGeneralLogViewController() : base("BatchEditGeneralLogView", NSBundle.MainBundle)
		{
		}

		#endregion

		private bool _overrideLogs;
		/// <summary>
		/// Exported so nib bindings can read it by key. The private setter still posts
		/// will/did-change notifications, so bound controls stay in step whenever the class changes
		/// the flag.
		/// </summary>
		[Export("overrideLogs")]
		public bool OverrideLogs
		{
			get { return _overrideLogs; }
			private set
			{
				WillChangeValue("overrideLogs");
				this._overrideLogs = value;
				DidChangeValue("overrideLogs");
			}
		}

		#region Properties

		/// <summary>
		/// Typed view accessor, and the cast throws if the loaded view is not a
		/// BatchEditGeneralLogView.
		/// </summary>
		public new BatchEditGeneralLogView View => (BatchEditGeneralLogView)base.View;
		#endregion
	}
	#endregion
}
