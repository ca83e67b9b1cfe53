/*
 * Runs the dialog for setting up a mandatory property and its optional length limits. The
 * controller keeps one model wrapping a fresh MandatoryPropertyEntity and exports it, with a limit
 * flag, under key names for Cocoa bindings. AwakeFromNib sets the header title, enables OK only
 * when properties are available, and derives the flag from the stored lengths. OnBeforeOKClick
 * then either checks the two lengths against each other or clears both, according to that flag.
 */
using System;
using AppKit;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Client
{
	[Register("MandatoryPropertySettingsViewController")]
	public class MandatoryPropertySettingsViewController : BaseViewController
	{
		private bool _limitPropertyLength;

		public MandatoryPropertySettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public MandatoryPropertySettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public new MandatoryPropertySettingsView View => (MandatoryPropertySettingsView)base.View;

		readonly MandatoryPropertyEntityModel _mandatoryProperty = new MandatoryPropertyEntityModel(new MandatoryPropertyEntity());
		[Export("mandatoryProperty")] public MandatoryPropertyEntityModel MandatoryProperty => _mandatoryProperty;

		[Export("limitPropertyLength")]
		private bool LimitPropertyLength
		{
			get => _limitPropertyLength;

			set
			{
				// Manual key-value change notices are needed here so anything bound to
				// limitPropertyLength sees the new value.
				WillChangeValue("limitPropertyLength");
				_limitPropertyLength = value;
				DidChangeValue("limitPropertyLength");
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			headerView.Title = UIResources.FrmMandatoryPropertySettings_WizardTitle;
			
			if (DialogHost != null)
				DialogHost.OKButton.Enabled = MandatoryProperty.AvailableMandatoryProperties.Count > 0;

			// A zero length means no limit on that side, so minimum 0 and maximum 10 still sets
			// the flag.
			LimitPropertyLength = MandatoryProperty.MinimumLength > 0 || MandatoryProperty.MaximumLength > 0;
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			if (LimitPropertyLength)
			{
				// The order is only checked when both limits are set; minimum 5 with maximum 0
				// passes.
				if (MandatoryProperty.MinimumLength > 0 && MandatoryProperty.MaximumLength > 0)
				{
					if (MandatoryProperty.MinimumLength > MandatoryProperty.MaximumLength)
					{
						UIService.ShowErrorMessage(MsgResources.TheMinimumLengthMustBeLowerThanTheMaximumLength, false);
						return false;
					}
				}
			}
			else
			{
				// When limits are unchecked, both lengths are reset so values typed earlier are
				// not saved.
				MandatoryProperty.MinimumLength = 0;
				MandatoryProperty.MaximumLength = 0;
			}

			return true;
		}

		[Outlet] HeaderView headerView { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}
	}
}
