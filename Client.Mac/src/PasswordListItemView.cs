/*
 * Item view for the password list that carries the Connection it represents, exposed as
 * TouchConnection to satisfy ITouchConnection. The property only stores and returns whatever is
 * assigned, with no checks.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PasswordListItemView")]
	public class PasswordListItemView : Client.BaseView, ITouchConnection
	{
		#region Fields

		private Connection _touchConnection;

		#endregion

		#region Constructors

		public PasswordListItemView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PasswordListItemView(NSCoder coder) : base(coder)
		{
		}

		#endregion

		#region Properties

		public Connection TouchConnection
		{
			get
			{
				return _touchConnection;
			}

			set
			{
				_touchConnection = value;
			}
		}

		#endregion
	}
}
