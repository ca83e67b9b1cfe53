/*
 * A controller for the advanced application password wizard step. It stores an iteration count and
 * sets the header title. The iteration count is set once by the constructor and exposed to
 * bindings under the "iterations" key. The title is set in AwakeFromNib, once the nib's outlets
 * are connected.
 */
using System;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.DotNet;
namespace Client
{
	[Register("AdvancedApplicationPasswordViewController")]
	public class AdvancedApplicationPasswordViewController : BaseViewController
    {
		public AdvancedApplicationPasswordViewController(IntPtr handle) : base(handle)
		{
			// Note: this .ctor should not contain any initialization logic.
		}

		[Export("initWithCoder:")]
		public AdvancedApplicationPasswordViewController(NSCoder coder) : base(coder)
		{
			// Note: this .ctor should not contain any initialization logic.
		}

		/// <summary>
		/// Loads the nib named after this class from the main bundle. The iteration count cannot be
		/// changed after construction because the setter is private.
		/// </summary>
		public AdvancedApplicationPasswordViewController(int iterations) : base(nameof(AdvancedApplicationPasswordViewController), NSBundle.MainBundle)
		{
			Iterations = iterations;
		}

		private int _iterations;
		[Export("iterations")]
		public int Iterations
		{
			get
			{
				return _iterations;
			}
			private set
			{
				// The paired will/did notifications make the setter key-value observing compliant,
				// so views bound to "iterations" refresh.
				WillChangeValue("iterations");
				_iterations = value;
				DidChangeValue("iterations");
			}
		}

		[Outlet]
		private HeaderView headerView { get; set; }

		public new AdvancedApplicationPasswordView View => (AdvancedApplicationPasswordView)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// headerView is only connected once the nib has loaded, so the title cannot be set in
			// the constructor.
			headerView.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.FrmAdvancedApplicationPassword_WizardTitle;
		}

		private void ReleaseDesignerOutlets()
		{
			// The null check and reset make a second call do nothing instead of disposing twice.
			if (headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}

	}
}
