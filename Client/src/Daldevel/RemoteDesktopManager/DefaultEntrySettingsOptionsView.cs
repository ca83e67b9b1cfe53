using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// View for options to edit default entry settings.
	/// </summary>
	[Register("DefaultEntrySettingsOptionsView")]
	public class DefaultEntrySettingsOptionsView : BaseView
	{
		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="handle">Object handle to bind</param>
		public DefaultEntrySettingsOptionsView(System.IntPtr handle) : base(handle)
		{

		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="coder">Object decoder from binder data transmission</param>
		[Export("initWithCoder:")]
		public DefaultEntrySettingsOptionsView(Foundation.NSCoder coder) : base(coder)
		{

		}
		#endregion

		#region Methods

		/// <summary>
		/// Empty because this view declares no outlets of its own; the controller releases the
		/// outlets it binds, so nothing is held here to dispose.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
		}

		#endregion
	}
}
