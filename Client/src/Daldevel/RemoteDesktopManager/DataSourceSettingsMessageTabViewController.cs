/*
 * Controller for the system message tab, loaded from the "DataSourceSettingsMessageTabView" nib.
 * Its clear button empties the system message on the settings model it shares with the parent
 * settings window through binding.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Decorators;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
		[Register ("DataSourceSettingsMessageTabViewController")]
		public class DataSourceSettingsMessageTabViewController : BgalvoTecSourceSettingsViewController
		{
			#region Constructors

			public DataSourceSettingsMessageTabViewController (IntPtr handle) : base (handle)
			{
				
			}

			[Export ("initWithCoder:")]
			public DataSourceSettingsMessageTabViewController (NSCoder coder) : base (coder)
			{
				
			}

			public DataSourceSettingsMessageTabViewController () : base ("DataSourceSettingsMessageTabView", NSBundle.MainBundle)
			{
			}

			#endregion

            /// <summary>
            /// Hides the base View behind a typed cast, which assumes the nib's root view is a
            /// DataSourceSettingsMessageTabView; any other type makes the cast throw.
            /// </summary>
            new public DataSourceSettingsMessageTabView View
            {
                get
                {
                    return (DataSourceSettingsMessageTabView) base.View;
                }
            }
        
        #region Selectors

        [Action ("butClearClick:")]
        void ButClearClick (NSObject sender)
			{
				// DataSourceSettingsModel must already be set, as the parent's binding does,
				// before this button is clicked.
				DataSourceSettingsModel.SystemMessage = string.Empty;
			}

			#endregion

			void DisposeBindings ()
			{
			}
		}
}
