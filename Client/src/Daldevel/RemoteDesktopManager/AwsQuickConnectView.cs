using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Aws quick connect view.
	/// </summary>
	[Register("AwsQuickConnectView")]
	public class AwsQuickConnectView : BaseView
	{
		#region Lifetime

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="T:Daldevel.RemoteDesktopManager.AwsQuickConnectView"/>
		/// class.
		/// </summary>
		/// <param name="handle">Handle.</param>
		public AwsQuickConnectView(IntPtr handle)
			: base(handle)
		{
		}



		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="T:Daldevel.RemoteDesktopManager.AwsQuickConnectView"/>
		/// class.
		/// </summary>
		/// <param name="coder">Coder.</param>
		[Export("initWithCoder:")]
		// ReSharper disable once UnusedMember.Global
		public AwsQuickConnectView(NSCoder coder)
			: base(coder)
		{
		}

		#endregion

		#region Designer

		/// <summary>
		/// No outlets are declared here, so nothing is released.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
		}

		#endregion
	}
}
