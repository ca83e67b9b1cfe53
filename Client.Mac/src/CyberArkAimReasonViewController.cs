/*
 * Controller for a nib-based view that collects a reason string for CyberArk AIM. It exposes the
 * string as the KVO-compliant "reason" key and fills a header with that credential type's image
 * and title.
 */
using System;
using AppKit;
using Client;
using Client.Scaffolds.Controllers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register("CyberArkAimReasonViewController")]
	public class CyberArkAimReasonViewController : BaseViewController
	{
		string _reason;

		[Outlet]
		HeaderView hvHeaderView { get; set; }

		[Export("initWithCoder:")] public CyberArkAimReasonViewController(NSCoder coder) : base(coder) { }
		public CyberArkAimReasonViewController() : base(nameof(CyberArkAimReasonViewController), NSBundle.MainBundle) { }
		public CyberArkAimReasonViewController(IntPtr handle) : base(handle) { }

		[Export("reason")]
		public string Reason
		{
			get => _reason;
			set
			{
				// Will/DidChangeValue bracket the assignment so observers and bindings of "reason"
				// see the new value.
				WillChangeValue("reason");
				
				_reason = value;

				DidChangeValue("reason");
			}
		}

		/// <summary>
		/// Typed shortcut over base.View; the cast throws if the loaded view is another class.
		/// </summary>
		public CyberArkAimReasonView View => (CyberArkAimReasonView) base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView!.Image = Managers.ImageResources.CredentialCyberArkAimLarge;
			hvHeaderView!.Title = BusinessResources.CredentialResolverConnectionType_CyberArkAim;
		}
	}
}
