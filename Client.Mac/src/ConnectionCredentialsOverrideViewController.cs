/*
 * Controls the credentials-override screen for one connection. Its value binding is tied to its
 * own overrideCredentials flag, which raises change notifications so that bound controls stay in
 * step. The preferred size is copied from the header box's frame. The selected type is saved from
 * the first descriptor, as the credential type and subtype of the connection model.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;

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
		
	    public ConnectionCredentialsOverrideViewController(Connection connection) 
			: base(connection, "ConnectionCredentialsOverrideViewController", NSBundle.MainBundle)
		{
		}
		void ReleaseDesignerOutlets ()
		{
			if (boxHeader != null) {
				boxHeader.Dispose ();
				boxHeader = null;
			}
		}

		[Outlet]
		AppKit.NSBox boxHeader { get; set; }

		[Export("overrideCredentials")]
		public bool OverrideCredentials { get => overrideCredentials; set { WillChangeValue("overrideCredentials"); overrideCredentials = value; DidChangeValue("overrideCredentials"); } }

		public ConnectionCredentialsOverrideView View
		{
			get
			{
				return (ConnectionCredentialsOverrideView)base.View;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			
			// Ties this controller's value binding to its own overrideCredentials key, so a
			// binding on either side updates the flag.
			Bind(Client.AppkitConstants.NSValueBinding.ToNSString(), this, "overrideCredentials", ObjectHelper.NSDictionaryEmpty);
		}

		/// <summary>
		/// The view is sized to exactly the header box; nothing else on the view counts toward the
		/// size.
		/// </summary>
		public override void CalculatePreferredSize()
		{
			nfloat height = boxHeader.Frame.Height;
			nfloat width = boxHeader.Frame.Width;

			View.PreferredSize = new CGSize(width, height);
		}

		/// <summary>
		/// Only the first selected descriptor is used; its type value is converted to a credential
		/// resolver type.
		/// </summary>
		public override void SaveSelectedType(IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
		{
			var typeDescriptor = selectedTypeDescriptors.FirstOrDefault();
			ConnectionModel.Credentials.CredentialType = CredentialResolverConnectionTypeDescriptor.ToCredentialResolverConnectionType(typeDescriptor.TypeValue);
			ConnectionModel.Credentials.ConnectionSubType = typeDescriptor.SubType;
		}

		private bool overrideCredentials;
	}
}
