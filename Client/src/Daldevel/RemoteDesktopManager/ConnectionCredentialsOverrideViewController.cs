/*
 * Controls the credentials-override area of a connection editor. It exposes an observable
 * OverrideCredentials flag, binds it to itself when the nib loads, and sizes itself from the
 * boxHeader outlet. When a credential type is picked, it writes that descriptor's type and subtype
 * into ConnectionModel.Credentials.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ConnectionCredentialsOverrideViewController")]
	public class ConnectionCredentialsOverrideViewController : BaseConnectionViewController
	{
		public ConnectionCredentialsOverrideViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ConnectionCredentialsOverrideViewController (NSCoder coder) : base (coder)
		{
		}
		
		public ConnectionCredentialsOverrideViewController(Connection connection) : base(connection, Resources.ConnectionCredentialsOverrideViewController, NSBundle.MainBundle)
		{
        }

		#region Properties

		private bool _overrideCredentials;

		[Export("overrideCredentials")]
		public bool OverrideCredentials
		{
			get
			{
				return _overrideCredentials;
			}
			set
			{
				// The Will/DidChangeValue pair notifies bindings and observers. Without it,
				// controls bound to overrideCredentials would not update.
				WillChangeValue("overrideCredentials");
				_overrideCredentials = value;
				DidChangeValue("overrideCredentials");
			}
		}

		#endregion

		public new ConnectionCredentialsOverrideView View => (ConnectionCredentialsOverrideView)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Binds this controller's overrideCredentials binding to its own exported key of the
			// same name.
			Bind("overrideCredentials", this, "overrideCredentials");
		}

		public override void CalculatePreferredSize()
		{
			// Only the header box's frame counts toward the preferred size.
			var height = this.boxHeader.Frame.Height;
			var width = this.boxHeader.Frame.Width;

			this.View.PreferredSize = new CoreGraphics.CGSize(width, height);
		}

		public override void SaveSelectedType(IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
		{
			// Only the first selected descriptor is used and any others are ignored. Its TypeValue
			// is converted to the credential resolver enum.
			var firstTypeDescriptor = selectedTypeDescriptors.FirstOrDefault();
			ConnectionModel.Credentials.CredentialType = CredentialResolverConnectionTypeDescriptor.ToCredentialResolverConnectionType(firstTypeDescriptor.TypeValue);
			ConnectionModel.Credentials.ConnectionSubType = firstTypeDescriptor.SubType;
		}

		[Outlet]
		AppKit.NSBox boxHeader { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (boxHeader != null)
			{
				boxHeader.Dispose ();
				boxHeader = null;
			}
		}
	}
}
