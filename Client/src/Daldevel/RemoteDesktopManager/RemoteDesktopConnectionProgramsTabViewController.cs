/*
 * Defines the programs tab view and its controller for the remote desktop connection editor. The
 * controller exposes two observable flags that the view binds to in order to enable the
 * after-login program and alternate shell fields. AwakeFromNib seeds both flags from whether the
 * model already holds a value. On OK, the base check runs first, and only if it passes is the
 * after-login program cleared when its flag is off.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RemoteDesktopConnectionProgramsTabView")]
	public class RemoteDesktopConnectionProgramsTabView : Client.BaseView
	{
		#region Constructors
		public RemoteDesktopConnectionProgramsTabView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RemoteDesktopConnectionProgramsTabView(NSCoder coder) : base(coder)
		{
		}


		#endregion
	}

	[Register("RemoteDesktopConnectionProgramsTabViewController")]
	public class RemoteDesktopConnectionProgramsTabViewController : BaseSettingsViewController
	{
		#region Constructors
		public RemoteDesktopConnectionProgramsTabViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RemoteDesktopConnectionProgramsTabViewController(NSCoder coder) : base(coder)
		{
		}

		public RemoteDesktopConnectionProgramsTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, Resources.RemoteDesktopProgramsTabView_ID, NSBundle.MainBundle)
		{

		}


		#endregion
		

		bool _alternateShellEnabled;
		[Export("alternateShellEnabled")]
		public bool AlternateShellEnabled
		{
			get { return _alternateShellEnabled; }
			set
			{
				this.WillChangeValue("alternateShellEnabled");
				_alternateShellEnabled = value;
				this.DidChangeValue("alternateShellEnabled");
			}
		}

		bool _afterLoginProgramEnabled;
		[Export("afterLoginProgramEnabled")]
		public bool AfterLoginProgramEnabled
		{
			get { return _afterLoginProgramEnabled; }
			set
			{
				this.WillChangeValue("afterLoginProgramEnabled");
				_afterLoginProgramEnabled = value;
				this.DidChangeValue("afterLoginProgramEnabled");
			}
		}

		public new RemoteDesktopConnectionProgramsTabView View => (RemoteDesktopConnectionProgramsTabView)base.View;
		public override void AwakeFromNib()
		{
			// The preferred size is set before the base AwakeFromNib runs.
			View.PreferredSize = new CGSize(450, 296);
			base.AwakeFromNib();
			

			// The after-login program uses IsNullOrEmpty, so a whitespace-only value counts as
			// set, whereas the alternate shell needs non-whitespace text.
			AfterLoginProgramEnabled = !string.IsNullOrEmpty(ConnectionModel.RDPConnection.AfterLoginProgram);
			AlternateShellEnabled = !string.IsNullOrWhiteSpace(ConnectionModel.AlternateShell);
		}


		public override bool OnBeforeOKClick()
		{
			// A failed base check returns at once and leaves the model unchanged.
			if (!base.OnBeforeOKClick())
				return false;

			// Only the after-login program is cleared; the alternate shell value is kept even when
			// AlternateShellEnabled is false.
			if (!AfterLoginProgramEnabled)
				ConnectionModel.RDPConnection.AfterLoginProgram = string.Empty;


			return true;
		}
	}
}
