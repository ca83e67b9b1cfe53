using System;
using Foundation;

using Client;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// ConnectionMoreInformationView represents the native UI for
	/// the ConnectionMoreInformationViewController class.
	/// </summary>
	[Register("ConnectionMoreInformationView")]
	public class ConnectionMoreInformationView : BaseView
	{
		/// <summary>
		/// Initializes a new instance of the
		/// ConnectionMoreInformationView.cs class using an
		/// existing instance handle. This is required for all
		/// native Mac UI and should not be instantiated in
		/// another manner.
		/// </summary>
		/// <param name="handle">
		/// A <see cref="IntPtr"/>
		/// </param>
		public ConnectionMoreInformationView(IntPtr handle) : base (handle)
		{}

		/// <summary>
		/// Initializes a new instance of the
		/// ConnectionMoreInformationView.cs class using the
		/// coder parameter. This constructor is required for
		/// all Mac (native) views and should not be
		/// instantiated directly.
		/// </summary>
		/// <param name="coder">
		/// A <see cref="NSCoder"/>
		/// </param>
		[Export ("initWithCoder:")]
		public ConnectionMoreInformationView(NSCoder coder) : base (coder) {}
		
		/// <summary>
		/// The shown view declares no outlets, so there is nothing to release here.
		/// </summary>
		private void Cleanup() { }
	}
}
