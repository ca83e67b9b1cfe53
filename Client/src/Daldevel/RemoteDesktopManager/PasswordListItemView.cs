/*
 * A view that carries a Connection through the TouchConnection property to meet ITouchConnection;
 * the property only stores and returns the value it is given.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PasswordListItemView")]
	public partial class PasswordListItemView : BaseView, ITouchConnection
	{
		#region Variables

		private Connection m_touchConnection;

		#endregion Variables

		#region Constructors

		public PasswordListItemView(System.IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PasswordListItemView(NSCoder coder) : base(coder)
		{
		}

		#endregion Constructors

		#region Properties

		public Connection TouchConnection
		{
			get => m_touchConnection;
			set => m_touchConnection = value;
		}

		#endregion Properties
	}
}
