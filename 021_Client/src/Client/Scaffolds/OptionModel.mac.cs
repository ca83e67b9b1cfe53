using Client.Services;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.Options;

namespace Client.Scaffolds
{
	public partial class OptionModel : NSObject
	{
		/// <summary>
		/// Exported under this lower-camel key so Cocoa bindings and key-value coding can reach the
		/// property by name.
		/// </summary>
		[Export("updateRepositoryUri")]
		public string UpdateRepositoryUri
		{
			get
			{
				// Casting to object forces a plain reference check, so any == operator defined on
				// the options type is bypassed here. With no options object, null is returned;
				// this differs from the empty string below, so callers can tell "nothing loaded"
				// from "no URI set".
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return null;
			
				// A loaded object with no URI yields an empty string, so a bound text field shows
				// blank rather than receiving nil.
				if (c243c40e8506061110f9ed0179cedfe3e.UpdateRepositoryUri == null)
					return string.Empty;
				
				return c243c40e8506061110f9ed0179cedfe3e.UpdateRepositoryUri;
			}
			set
			{
				// C# string != compares by value (ordinal), so assigning an equal string raises no
				// notifications and does not touch HasChanges. A stored null and an assigned empty
				// string count as different, so clearing a never-set URI still marks the settings
				// as changed.
				if (c243c40e8506061110f9ed0179cedfe3e.UpdateRepositoryUri != value)
				{
					// The order matters for key-value observing: WillChangeValue must come before
					// the store so observers can capture the old value, and DidChangeValue after
					// it so they read the new one. Every Will call needs its matching Did, or
					// observers stay in a pending-change state.
					WillChangeValue(nameof(UpdateRepositoryUri));
					c243c40e8506061110f9ed0179cedfe3e.UpdateRepositoryUri = value;
					DidChangeValue(nameof(UpdateRepositoryUri));
					// HasChanges is raised last, after the new value is stored, so anything
					// recomputing it sees the updated option.
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// Like every flag below, this reads false when no options object is loaded, so an unloaded
		/// model shows all boxes unchecked.
		/// </summary>
		[Export("useBasicUI")]
		public bool UseBasicUI
		{
			get
			{
				// Reference-only null check, as in UpdateRepositoryUri; the bool fallback is
				// false.
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseBasicUI;
			}
			set
			{
				// Skipping equal values keeps a checkbox that re-posts its current state from
				// raising change notifications or flagging HasChanges.
				if (c243c40e8506061110f9ed0179cedfe3e.UseBasicUI != value)
				{
					// Same Will, store, Did, HasChanges order as UpdateRepositoryUri; keep it when
					// adding options.
					WillChangeValue(nameof(UseBasicUI));
					c243c40e8506061110f9ed0179cedfe3e.UseBasicUI = value;
					DidChangeValue(nameof(UseBasicUI));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useBoldFontInTreeView")]
		public bool UseBoldFontInTreeView
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseBoldFontInTreeView;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseBoldFontInTreeView != value)
				{
					// Appearance flag; it follows the same notify-then-mark-modified order as the
					// other options.
					WillChangeValue(nameof(UseBoldFontInTreeView));
					c243c40e8506061110f9ed0179cedfe3e.UseBoldFontInTreeView = value;
					DidChangeValue(nameof(UseBoldFontInTreeView));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useClassicDashboard")]
		public bool UseClassicDashboard
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseClassicDashboard;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseClassicDashboard != value)
				{
					// Same order here: announce the change, store it, confirm it, then mark the
					// settings as modified.
					WillChangeValue(nameof(UseClassicDashboard));
					c243c40e8506061110f9ed0179cedfe3e.UseClassicDashboard = value;
					DidChangeValue(nameof(UseClassicDashboard));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useClassicDashboardOverview")]
		public bool UseClassicDashboardOverview
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseClassicDashboardOverview;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseClassicDashboardOverview != value)
				{
					// Kept separate from UseClassicDashboard; each flag is stored and notified on
					// its own, and setting one never changes the other.
					WillChangeValue(nameof(UseClassicDashboardOverview));
					c243c40e8506061110f9ed0179cedfe3e.UseClassicDashboardOverview = value;
					DidChangeValue(nameof(UseClassicDashboardOverview));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useClassicTrayIcon")]
		public bool UseClassicTrayIcon
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseClassicTrayIcon;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseClassicTrayIcon != value)
				{
					WillChangeValue(nameof(UseClassicTrayIcon));
					c243c40e8506061110f9ed0179cedfe3e.UseClassicTrayIcon = value;
					DidChangeValue(nameof(UseClassicTrayIcon));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useConnectionColorInTabText")]
		public bool UseConnectionColorInTabText
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseConnectionColorInTabText;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseConnectionColorInTabText != value)
				{
					WillChangeValue(nameof(UseConnectionColorInTabText));
					c243c40e8506061110f9ed0179cedfe3e.UseConnectionColorInTabText = value;
					DidChangeValue(nameof(UseConnectionColorInTabText));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useConnectionLoaderManager")]
		public bool UseConnectionLoaderManager
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseConnectionLoaderManager;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseConnectionLoaderManager != value)
				{
					WillChangeValue(nameof(UseConnectionLoaderManager));
					c243c40e8506061110f9ed0179cedfe3e.UseConnectionLoaderManager = value;
					DidChangeValue(nameof(UseConnectionLoaderManager));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useCurrentDirectoryForFavoriteFolderList")]
		public bool UseCurrentDirectoryForFavoriteFolderList
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseCurrentDirectoryForFavoriteFolderList;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseCurrentDirectoryForFavoriteFolderList != value)
				{
					// The three current-directory flags below are independent; changing one raises
					// notifications only under its own key.
					WillChangeValue(nameof(UseCurrentDirectoryForFavoriteFolderList));
					c243c40e8506061110f9ed0179cedfe3e.UseCurrentDirectoryForFavoriteFolderList = value;
					DidChangeValue(nameof(UseCurrentDirectoryForFavoriteFolderList));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useCurrentDirectoryForSelroviaList")]
		public bool UseCurrentDirectoryForSelroviaList
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseCurrentDirectoryForSelroviaList;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseCurrentDirectoryForSelroviaList != value)
				{
					WillChangeValue(nameof(UseCurrentDirectoryForSelroviaList));
					c243c40e8506061110f9ed0179cedfe3e.UseCurrentDirectoryForSelroviaList = value;
					DidChangeValue(nameof(UseCurrentDirectoryForSelroviaList));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useCurrentDirectoryForOffline")]
		public bool UseCurrentDirectoryForOffline
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseCurrentDirectoryForOffline;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseCurrentDirectoryForOffline != value)
				{
					WillChangeValue(nameof(UseCurrentDirectoryForOffline));
					c243c40e8506061110f9ed0179cedfe3e.UseCurrentDirectoryForOffline = value;
					DidChangeValue(nameof(UseCurrentDirectoryForOffline));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useCurrentDirectoryForPlayList")]
		public bool UseCurrentDirectoryForPlayList
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseCurrentDirectoryForPlayList;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseCurrentDirectoryForPlayList != value)
				{
					WillChangeValue(nameof(UseCurrentDirectoryForPlayList));
					c243c40e8506061110f9ed0179cedfe3e.UseCurrentDirectoryForPlayList = value;
					DidChangeValue(nameof(UseCurrentDirectoryForPlayList));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useDefaultIgnoredKeyCombinations")]
		public bool UseDefaultIgnoredKeyCombinations
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseDefaultIgnoredKeyCombinations;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseDefaultIgnoredKeyCombinations != value)
				{
					// Only this key is announced; HasChanges is raised separately, after the
					// store.
					WillChangeValue(nameof(UseDefaultIgnoredKeyCombinations));
					c243c40e8506061110f9ed0179cedfe3e.UseDefaultIgnoredKeyCombinations = value;
					DidChangeValue(nameof(UseDefaultIgnoredKeyCombinations));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useDefaultRegistration")]
		public bool UseDefaultRegistration
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseDefaultRegistration;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseDefaultRegistration != value)
				{
					WillChangeValue(nameof(UseDefaultRegistration));
					c243c40e8506061110f9ed0179cedfe3e.UseDefaultRegistration = value;
					DidChangeValue(nameof(UseDefaultRegistration));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useDefaultSort")]
		public bool UseDefaultSort
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseDefaultSort;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseDefaultSort != value)
				{
					WillChangeValue(nameof(UseDefaultSort));
					c243c40e8506061110f9ed0179cedfe3e.UseDefaultSort = value;
					DidChangeValue(nameof(UseDefaultSort));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useDirectXRenderingInVNC")]
		public bool UseDirectXRenderingInVNC
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseDirectXRenderingInVNC;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseDirectXRenderingInVNC != value)
				{
					// This flag and UseOpenGLRenderingInVNC are stored independently; nothing here
					// stops both from being true at once.
					WillChangeValue(nameof(UseDirectXRenderingInVNC));
					c243c40e8506061110f9ed0179cedfe3e.UseDirectXRenderingInVNC = value;
					DidChangeValue(nameof(UseDirectXRenderingInVNC));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useLegacyActiveDirectoryComputerLister")]
		public bool UseLegacyActiveDirectoryComputerLister
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseLegacyActiveDirectoryComputerLister;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseLegacyActiveDirectoryComputerLister != value)
				{
					WillChangeValue(nameof(UseLegacyActiveDirectoryComputerLister));
					c243c40e8506061110f9ed0179cedfe3e.UseLegacyActiveDirectoryComputerLister = value;
					DidChangeValue(nameof(UseLegacyActiveDirectoryComputerLister));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useLegacyFavorites")]
		public bool UseLegacyFavorites
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseLegacyFavorites;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseLegacyFavorites != value)
				{
					WillChangeValue(nameof(UseLegacyFavorites));
					c243c40e8506061110f9ed0179cedfe3e.UseLegacyFavorites = value;
					DidChangeValue(nameof(UseLegacyFavorites));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useLegacyKeepAlive")]
		public bool UseLegacyKeepAlive
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseLegacyKeepAlive;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseLegacyKeepAlive != value)
				{
					WillChangeValue(nameof(UseLegacyKeepAlive));
					c243c40e8506061110f9ed0179cedfe3e.UseLegacyKeepAlive = value;
					DidChangeValue(nameof(UseLegacyKeepAlive));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useLegacyLoginMethod")]
		public bool UseLegacyLoginMethod
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseLegacyLoginMethod;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseLegacyLoginMethod != value)
				{
					WillChangeValue(nameof(UseLegacyLoginMethod));
					c243c40e8506061110f9ed0179cedfe3e.UseLegacyLoginMethod = value;
					DidChangeValue(nameof(UseLegacyLoginMethod));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useOldEditContextMenu")]
		public bool UseOldEditContextMenu
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseOldEditContextMenu;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseOldEditContextMenu != value)
				{
					WillChangeValue(nameof(UseOldEditContextMenu));
					c243c40e8506061110f9ed0179cedfe3e.UseOldEditContextMenu = value;
					DidChangeValue(nameof(UseOldEditContextMenu));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useOldPuttyIntegration")]
		public bool UseOldPuttyIntegration
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseOldPuttyIntegration;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseOldPuttyIntegration != value)
				{
					WillChangeValue(nameof(UseOldPuttyIntegration));
					c243c40e8506061110f9ed0179cedfe3e.UseOldPuttyIntegration = value;
					DidChangeValue(nameof(UseOldPuttyIntegration));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useOldRibbon")]
		public bool UseOldRibbon
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseOldRibbon;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseOldRibbon != value)
				{
					WillChangeValue(nameof(UseOldRibbon));
					c243c40e8506061110f9ed0179cedfe3e.UseOldRibbon = value;
					DidChangeValue(nameof(UseOldRibbon));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useOldWebBrowserEngine")]
		public bool UseOldWebBrowserEngine
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseOldWebBrowserEngine;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseOldWebBrowserEngine != value)
				{
					WillChangeValue(nameof(UseOldWebBrowserEngine));
					c243c40e8506061110f9ed0179cedfe3e.UseOldWebBrowserEngine = value;
					DidChangeValue(nameof(UseOldWebBrowserEngine));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useOpenGLRenderingInVNC")]
		public bool UseOpenGLRenderingInVNC
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseOpenGLRenderingInVNC;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseOpenGLRenderingInVNC != value)
				{
					// See UseDirectXRenderingInVNC; this setter does not clear that flag.
					WillChangeValue(nameof(UseOpenGLRenderingInVNC));
					c243c40e8506061110f9ed0179cedfe3e.UseOpenGLRenderingInVNC = value;
					DidChangeValue(nameof(UseOpenGLRenderingInVNC));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useOverlappingNavigation")]
		public bool UseOverlappingNavigation
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseOverlappingNavigation;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseOverlappingNavigation != value)
				{
					WillChangeValue(nameof(UseOverlappingNavigation));
					c243c40e8506061110f9ed0179cedfe3e.UseOverlappingNavigation = value;
					DidChangeValue(nameof(UseOverlappingNavigation));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("usePuttyActiveX")]
		public bool UsePuttyActiveX
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UsePuttyActiveX;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UsePuttyActiveX != value)
				{
					// The PuTTY-related flags (this one and UseOldPuttyIntegration) are also
					// independent of each other.
					WillChangeValue(nameof(UsePuttyActiveX));
					c243c40e8506061110f9ed0179cedfe3e.UsePuttyActiveX = value;
					DidChangeValue(nameof(UsePuttyActiveX));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useRDPGatewayGenericCredential")]
		public bool UseRDPGatewayGenericCredential
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseRDPGatewayGenericCredential;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseRDPGatewayGenericCredential != value)
				{
					// Gateway and plain RDP credential flags are separate options; setting one
					// leaves the other unchanged.
					WillChangeValue(nameof(UseRDPGatewayGenericCredential));
					c243c40e8506061110f9ed0179cedfe3e.UseRDPGatewayGenericCredential = value;
					DidChangeValue(nameof(UseRDPGatewayGenericCredential));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useRDPGenericCredential")]
		public bool UseRDPGenericCredential
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseRDPGenericCredential;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseRDPGenericCredential != value)
				{
					WillChangeValue(nameof(UseRDPGenericCredential));
					c243c40e8506061110f9ed0179cedfe3e.UseRDPGenericCredential = value;
					DidChangeValue(nameof(UseRDPGenericCredential));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		[Export("useSmartReconnectAction")]
		public bool UseSmartReconnectAction
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseSmartReconnectAction;
			}
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.UseSmartReconnectAction != value)
				{
					// Last option in this file; any option added later should keep the same
					// equality check and notification order.
					WillChangeValue(nameof(UseSmartReconnectAction));
					c243c40e8506061110f9ed0179cedfe3e.UseSmartReconnectAction = value;
					DidChangeValue(nameof(UseSmartReconnectAction));
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}
	}
}
