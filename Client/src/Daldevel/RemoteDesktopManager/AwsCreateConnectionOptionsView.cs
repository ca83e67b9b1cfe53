using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Aws create connection options view.
	/// </summary>
	[Register("AwsCreateConnectionOptionsView")]
	public class AwsCreateConnectionOptionsView : BaseView
	{
		/// <summary>
		/// Nib name used by the controller's constructor to load this view from the main bundle.
		/// </summary>
		public const string NibName = "AwsCreateConnectionOptionsView";

		#region Lifetime

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="T:Daldevel.RemoteDesktopManager.AwsCreateConnectionOptionsView"/>
		/// class.
		/// </summary>
		/// <param name="handle">Handle.</param>
		public AwsCreateConnectionOptionsView(IntPtr handle)
			: base(handle)
		{
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="T:Daldevel.RemoteDesktopManager.AwsCreateConnectionOptionsView"/>
		/// class.
		/// </summary>
		/// <param name="coder">Coder.</param>
		[Export("initWithCoder:")]
		// ReSharper disable once UnusedMember.Global
		public AwsCreateConnectionOptionsView(NSCoder coder)
			: base(coder)
		{
		}

		#endregion

		#region Designer

		/// <summary>
		/// No outlets are declared on this view, so there is nothing to release.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
		}

		#endregion
	}
}
