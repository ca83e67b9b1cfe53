/*
 * Drives the gateway override view once its nib loads. AwakeFromNib fills the ribbon header,
 * creates an embedded credentials controller and binds nine of its object controller's keys to
 * CurrentItem. It then places that controller's view inside the credentials box and resizes the
 * content view and box around it. DoDisposeOutlets releases the two nib outlets.
 */
using System;
using System.Runtime.CompilerServices;
using AppKit;
using Foundation;
using CoreGraphics;

namespace SessionLogs
{
	[Register ("RDPGatewayOverrideViewController")]
	public sealed class RdpGatewayOverrideViewController : NativeViewController
	{
		/// <summary>
		/// Created in AwakeFromNib, so it is null before the nib has loaded.
		/// </summary>
		private EmbeddedCredentialsController m_credentialsController;

		public RdpGatewayOverrideViewController(IntPtr handle) : base(handle) {}

		[Export ("initWithCoder:")]
		public RdpGatewayOverrideViewController(NSCoder coder) : base(coder) {}

		public RdpGatewayOverrideViewController() : base("RDPGatewayOverrideViewController") { }

		//===========================================================================
		//  Outlets
		//===========================================================================
		[Outlet]
		private AppKit.NSBox gbCredentials { get; set; }
		[Outlet]
		private RibbonHeaderView hvHeader { get; set; }

		/// <summary>
		/// Each outlet is disposed and set to null, so a repeated call skips it.
		/// </summary>
		private void DoDisposeOutlets()
		{
			if (hvHeader != null) {
				hvHeader.Dispose ();
				hvHeader = null;
			}

			if (gbCredentials != null) {
				gbCredentials.Dispose ();
				gbCredentials = null;
			}
		}

		/// <summary>
		/// The cast throws if the nib's content view is not a GatewayOverrideView.
		/// </summary>
		public new GatewayOverrideView ContentView => (GatewayOverrideView)base.ContentView;


		public override void AwakeFromNib()
		{
			base.AwakeFromNib ();

			hvHeader.ImageHeader = ImageProvider.ResolveSection (ColorDepth.SectionRDPGatewayLarge);
			hvHeader.TitleHeader = Captions.FrmRDPGatewayOverride_WizardTitle;
			m_credentialsController = new EmbeddedCredentialsController();
			// Each Bind links a key of the credentials object controller to a key path on
			// CurrentItem; both names are resource strings looked up by number.
			var bindingTarget = m_credentialsController.ObjectController;
			bindingTarget.Bind(ResourceStrings.GetLocalizedString(3718), CurrentItem, ResourceStrings.GetLocalizedString(3755), BindingOptions.ValueBinding);
			bindingTarget.Bind(ResourceStrings.GetLocalizedString(3786), CurrentItem, ResourceStrings.GetLocalizedString(3803), BindingOptions.ValueBinding);
			bindingTarget.Bind(ResourceStrings.GetLocalizedString(3834), CurrentItem, ResourceStrings.GetLocalizedString(3847), BindingOptions.ValueBinding);
			bindingTarget.Bind(ResourceStrings.GetLocalizedString(949), CurrentItem, ResourceStrings.GetLocalizedString(3874), BindingOptions.ValueBinding);
			bindingTarget.Bind(ResourceStrings.GetLocalizedString(3905), CurrentItem, ResourceStrings.GetLocalizedString(3966), BindingOptions.ValueBinding);
			bindingTarget.Bind(ResourceStrings.GetLocalizedString(4021), CurrentItem, ResourceStrings.GetLocalizedString(4066), BindingOptions.ValueBinding);
			bindingTarget.Bind(ResourceStrings.GetLocalizedString(4125), CurrentItem, ResourceStrings.GetLocalizedString(4182), BindingOptions.ValueBinding);
			bindingTarget.Bind(ResourceStrings.GetLocalizedString(4253), CurrentItem, ResourceStrings.GetLocalizedString(4298), BindingOptions.ValueBinding);
			bindingTarget.Bind(ResourceStrings.GetLocalizedString(4357), CurrentItem, ResourceStrings.GetLocalizedString(4408), BindingOptions.ValueBinding);
			m_credentialsController.ShowEmbeddedCredentials = false;

			gbCredentials.ContentView = (NSView)m_credentialsController.ContentView;
			// Heights are read before either resize below, so the chrome around the box is kept:
			// credentials 400x200, content 300 high and box 150 high give a preferred size of
			// 400x350.
			ContentView.PreferredViewSize = new CGSize (((GatewayViewBase)m_credentialsController.ContentView).PreferredViewSize.Width, 
														((GatewayViewBase)m_credentialsController.ContentView).PreferredViewSize.Height + (ContentView.Frame.Height - gbCredentials.Frame.Height));
			ContentView.SetFrameSize (ContentView.PreferredViewSize);
			// The box is sized to the credentials view's preferred size, filling the space
			// reserved above.
			gbCredentials.SetFrameSize (((GatewayViewBase)m_credentialsController.ContentView).PreferredViewSize);
		}
	}
}
