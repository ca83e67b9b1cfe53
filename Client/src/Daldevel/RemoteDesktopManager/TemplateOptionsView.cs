using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Template options view
	/// </summary>
	[Register("TemplateOptionsView")]
	public class TemplateOptionsView : BaseView
	{
		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="handle">Object handle to bind</param>
		public TemplateOptionsView(System.IntPtr handle) : base(handle)
		{

		}


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="coder">Object decoder from binder data transmission</param>
		[Export("initWithCoder:")]
		public TemplateOptionsView(Foundation.NSCoder coder) : base(coder)
		{

		}

		#endregion

		#region Methods

		/// <summary>
		/// Empty because this view declares no outlets; kept alongside the constructors the nib
		/// loader and the runtime binding need.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
		}

		#endregion
	}
}
