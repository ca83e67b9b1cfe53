/*
 * Backs a batch-edit pane with three override flags exported for Cocoa key-value coding: pin
 * embedded mode, sort priority and tab title. Each setter wraps its field update in
 * WillChangeValue and DidChangeValue for its exported key, so controls bound to that key see the
 * new value. The parameterless constructor loads the nib named after the class from the main
 * bundle. View returns the base view cast to BatchEditGeneralUserInterfaceView.
 */
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register("BatchEditGeneralUserInterfaceViewController")]
	public class BatchEditGeneralUserInterfaceViewController : BaseBatchEditGeneralViewController
	{
		#region Members

		/// <summary>
		/// The backing fields start false, so no override is selected until a binding sets one.
		/// </summary>
		private bool _OverridePinEmbeddedMode;
		private bool _OverrideSortPriority;
		private bool _OverrideTabTitle;

		#region Bindings

		[Export("overridePinEmbeddedMode")]
		public bool OverridePinEmbeddedMode
		{
			get
			{
				return _OverridePinEmbeddedMode;
			}
			set
			{
				WillChangeValue("overridePinEmbeddedMode");
				_OverridePinEmbeddedMode = value;
				DidChangeValue("overridePinEmbeddedMode");
			}
		}

		[Export("overrideSortPriority")]
		public bool OverrideSortPriority
		{
			get
			{
				return _OverrideSortPriority;
			}
			set
			{
				WillChangeValue("overrideSortPriority");
				_OverrideSortPriority = value;
				DidChangeValue("overrideSortPriority");
			}
		}

		[Export("overrideTabTitle")]
		public bool OverrideTabTitle
		{
			get
			{
				return _OverrideTabTitle;
			}
			set
			{
				WillChangeValue("overrideTabTitle");
				_OverrideTabTitle = value;
				DidChangeValue("overrideTabTitle");
			}
		}

		#endregion

		#endregion

		#region Constructors

		public BatchEditGeneralUserInterfaceViewController(IntPtr handle) : base(handle)
		{
		}
		[Export("initWithCoder:")]
		public BatchEditGeneralUserInterfaceViewController(NSCoder coder) : base(coder)
		{
		}
		public BatchEditGeneralUserInterfaceViewController() : base("BatchEditGeneralUserInterfaceViewController", NSBundle.MainBundle)
		{
		}

		#endregion

		#region Getter/Setter

		public new BatchEditGeneralUserInterfaceView View
		{
			get
			{
				return (BatchEditGeneralUserInterfaceView)base.View;
			}
		}

		#endregion
	}
}
