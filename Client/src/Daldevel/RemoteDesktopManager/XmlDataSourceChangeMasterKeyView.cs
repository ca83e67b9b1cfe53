/*
 * A native view registered under its class name, and created either from a handle or from an
 * archived coder when it is unarchived from an interface file.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("XmlDataSourceChangeMasterKeyView")]
	public class XmlDataSourceChangeMasterKeyView : BaseView
	{
		public XmlDataSourceChangeMasterKeyView (nint handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public XmlDataSourceChangeMasterKeyView (NSCoder coder) : base (coder)
		{
		}

		private void Initialize()
		{
		}
    }
}
