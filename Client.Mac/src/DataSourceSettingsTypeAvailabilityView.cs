/*
 * Declares the view registered as DataSourceSettingsTypeAvailabilityView, which forwards its
 * handle and coder constructors to BaseView.
 */
using System;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("DataSourceSettingsTypeAvailabilityView")]
	public class DataSourceSettingsTypeAvailabilityView : BaseView
	{
        public DataSourceSettingsTypeAvailabilityView(IntPtr handle) : base(handle)
		{
		}

		/// <summary>
		/// The initWithCoder: export lets AppKit build the view when it is unarchived from a nib.
		/// </summary>
		[Export("initWithCoder:")]
		public DataSourceSettingsTypeAvailabilityView(NSCoder coder) : base(coder)
		{
		}

		void DeloopView()
		{
		}

    }
}
