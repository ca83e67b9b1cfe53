/*
 * Defines the programs tab view and its controller, which exposes two KVO-compliant flags that the
 * view binds to for enabling the after-login program and alternate shell inputs. AwakeFromNib sets
 * the view's preferred size, then derives each flag from whether the model already holds a value.
 * On OK the base check runs first, and if it passes, a disabled after-login program is cleared.
 */
#region

using System;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

#endregion

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// A plain view subclass registered so the nib can instantiate it; the controller casts its
	/// View to this type.
	/// </summary>
	[Register("RemoteDesktopConnectionProgramsTabView")]
	public class RemoteDesktopConnectionProgramsTabView : Client.BaseView
	{
		public RemoteDesktopConnectionProgramsTabView(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RemoteDesktopConnectionProgramsTabView(NSCoder coder)
			: base(coder)
		{
		}
	}

    [Register("RemoteDesktopConnectionProgramsTabViewController")]
    public class RemoteDesktopConnectionProgramsTabViewController : BaseSettingsViewController
	{
		/// <summary>
		/// Each flag starts false and is derived from the model in AwakeFromNib.
		/// </summary>
		private bool _afterLoginProgramEnabled;
		private bool _alternateShellEnabled;

		#region Properties

		[Export("afterLoginProgramEnabled")]
		public bool AfterLoginProgramEnabled
		{
			get => _afterLoginProgramEnabled;
			set
			{
				WillChangeValue("afterLoginProgramEnabled");
				_afterLoginProgramEnabled = value;
				DidChangeValue("afterLoginProgramEnabled");
			}
		}

		[Export("alternateShellEnabled")]
		public bool AlternateShellEnabled
		{
			get => _alternateShellEnabled;
			set
			{
				WillChangeValue("alternateShellEnabled");
				_alternateShellEnabled = value;
				DidChangeValue("alternateShellEnabled");
			}
		}
		#endregion


		#region Accessors

		public new RemoteDesktopConnectionProgramsTabView View => (RemoteDesktopConnectionProgramsTabView) base.View;

		#endregion


		#region Constructors

		public RemoteDesktopConnectionProgramsTabViewController(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RemoteDesktopConnectionProgramsTabViewController(NSCoder coder)
			: base(coder)
		{
		}

		public RemoteDesktopConnectionProgramsTabViewController(IConnectionTypeDescriptor descriptor)
			: base(descriptor, "RemoteDesktopConnectionProgramsTabView", NSBundle.MainBundle)
		{
		}

		#endregion

		public override void AwakeFromNib()
		{
			// This goes through the View cast, so the nib's root view must be a
			// RemoteDesktopConnectionProgramsTabView.
			View.PreferredSize = new CGSize(450, 296);
			base.AwakeFromNib();

			// The two checks differ: a whitespace-only after-login program enables its flag, but a
			// whitespace-only alternate shell does not.
			AfterLoginProgramEnabled = !String.IsNullOrEmpty(ConnectionModel.RDPConnection.AfterLoginProgram);
			AlternateShellEnabled = (!String.IsNullOrWhiteSpace(ConnectionModel.AlternateShell));
		}

	    public override bool OnBeforeOKClick()
	    {
	        // A failing base check returns false before anything is cleared, so the model stays
	        // untouched.
	        if (!base.OnBeforeOKClick())
	        {
	            return false;
	        }
	        

	        // Only the after-login program is cleared; AlternateShell keeps its text even when its
	        // flag is false.
	        if (!AfterLoginProgramEnabled)
	        {
	            ConnectionModel.RDPConnection.AfterLoginProgram = String.Empty;
	        }

	        return true;
	    }
	}
}
