/*
 * Controller for the advanced Wayk connection tab. It loads its interface from the
 * WaykAdvancedTabView nib in the main bundle and binds it to a Wayk connection data source. Its
 * properties narrow the base class's data source and view to Wayk-specific types by casting.
 */
using System;

using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Credentials;
using Client.Scaffolds;
using Client.Scaffolds;

namespace Client
{
	[Register ("WaykAdvancedTabViewController")]
	public partial class WaykAdvancedTabViewController : BgalvoTecSourceViewController
	{		
		public WaykAdvancedTabViewController (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public WaykAdvancedTabViewController (NSCoder coder) : base (coder)
		{
		}
		
		/// <summary>
		/// The nib name passed here must match the registered WaykAdvancedTabView for the View cast
		/// below to succeed.
		/// </summary>
		public WaykAdvancedTabViewController (Daldevel.RemoteDesktopManager.Business.DataSources.WaykConnectionDataSource dataSource) : base ("WaykAdvancedTabView", NSBundle.MainBundle, dataSource)
		{

		}

        /// <summary>
        /// The getter throws InvalidCastException if the base holds a data source that is not a
        /// WaykConnectionDataSourceModel.
        /// </summary>
        public new WaykConnectionDataSourceModel ConnectionDataSource
        {
            get
            {
                return (WaykConnectionDataSourceModel)base.ConnectionDataSource;
            }
            set
            {
                base.ConnectionDataSource = value;
            }
        }
    

        // Call to load from the XIB/NIB file
        public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
        }
        
        /// <summary>
        /// The cast throws if the loaded root view is not a WaykAdvancedTabView.
        /// </summary>
        public new WaykAdvancedTabView View
        {
            get { return (WaykAdvancedTabView)base.View; }
        }
    }
}
