/*
 * Pairs a registered view class with a controller that loads the "BatchEditGeneralAdvancedView"
 * nib and exposes two observable flags, "overrideAllowOpenMultiple" and "overrideUsernameFormat",
 * for nib bindings to read. Each setter follows the key-value pattern of the base class and wraps
 * the write in will/did-change notifications. The connection itself comes from the inherited
 * "connectionOverride" key.
 */
using System;
using Foundation;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	#region BatchEditGeneralAdvancedView

	[Register("BatchEditGeneralAdvancedView")]
	public class BatchEditGeneralAdvancedView : BaseView
	{
		#region Constructors
		public BatchEditGeneralAdvancedView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BatchEditGeneralAdvancedView(NSCoder coder) : base(coder)
		{
		}
		#endregion
	}
	#endregion

	#region BatchEditGeneralAdvancedViewController

	[Register("BatchEditGeneralAdvancedViewController")]
	public class BatchEditGeneralAdvancedViewController : BaseBatchEditGeneralViewController
	{
		#region Constructors

		public BatchEditGeneralAdvancedViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BatchEditGeneralAdvancedViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Code that builds this controller directly uses this constructor, which loads the view
		/// from the main bundle's nib of that name.
		/// </summary>
		public BatchEditGeneralAdvancedViewController() : base("BatchEditGeneralAdvancedView", NSBundle.MainBundle)
		{
		}

		#endregion

		private bool _overrideAllowOpenMultiple;
		private bool _overrideUsernameFormat;

	    #region Actions
	    [Export("overrideAllowOpenMultiple")]
		public bool OverrideAllowOpenMultiple
		{
			get { return _overrideAllowOpenMultiple; }
			private set
			{
				WillChangeValue("overrideAllowOpenMultiple");
				this._overrideAllowOpenMultiple = value;
				DidChangeValue("overrideAllowOpenMultiple");
			}
		}

		[Export("overrideUsernameFormat")]
		public bool OverrideUsernameFormat
		{
			get { return _overrideUsernameFormat; }
			set
			{
				WillChangeValue("overrideUsernameFormat");
				this._overrideUsernameFormat = value;
				DidChangeValue("overrideUsernameFormat");
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// Hides the base View behind the concrete type, and the cast throws if the nib's view is
		/// of another class.
		/// </summary>
		public new BatchEditGeneralAdvancedView View => (BatchEditGeneralAdvancedView)base.View;
		#endregion
	}
	#endregion
}
