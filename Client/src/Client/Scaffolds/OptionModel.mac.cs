/*
 * Exposes option values to Objective-C key-value coding, one exported property per option, each
 * reading from and writing to the object held in the field c243c40e8506061110f9ed0179cedfe3e.
 * Getters fall back to a default (false, or null for the URI) when that field is null, so bindings
 * can read before it is assigned. Setters compare first and, only on a real change, bracket the
 * write with WillChangeValue and DidChangeValue under the property's exported key, then call
 * OnPropertyChanged with the name HasChanges. The same key string appears in the Export attribute
 * and in both notification calls, and the three must stay identical for observers to see the
 * change.
 */
using Client.Services;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.Options;

namespace Client.Scaffolds
{
	public partial class OptionModel : NSObject
	{
		/// <summary>
		/// The exported key is the name Cocoa bindings and key-value observing use to reach this
		/// property; renaming it means changing it here, in both notification calls below and in
		/// anything bound to it.
		/// </summary>
		[Export("updateRepositoryUri")]
		public string UpdateRepositoryUri
		{
			get
			{
				// Casting to object makes this a plain reference comparison, bypassing any ==
				// overload the field's type may define; returning null here, unlike the empty
				// string below, lets a caller tell a missing options object from a missing URI.
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return null;
			
				// A present object with a null URI is reported as the empty string: object absent
				// gives null, object present with UpdateRepositoryUri null gives "", and any other
				// value is returned as stored.
				if (c243c40e8506061110f9ed0179cedfe3e.UpdateRepositoryUri == null)
					return string.Empty;
				
				return c243c40e8506061110f9ed0179cedfe3e.UpdateRepositoryUri;
			}
			set
			{
				// String != compares contents, so assigning an equal string sends no notification;
				// but if the stored value is null and "" is assigned, this sees a change and
				// notifies even though the getter returned "" before and after.
				if (c243c40e8506061110f9ed0179cedfe3e.UpdateRepositoryUri != value)
				{
					// WillChangeValue must come before the write and DidChangeValue after it, so
					// observers can capture the old value first and read the new one second; the
					// two calls must stay paired around the assignment.
					WillChangeValue("updateRepositoryUri");
					c243c40e8506061110f9ed0179cedfe3e.UpdateRepositoryUri = value;
					DidChangeValue("updateRepositoryUri");
					// The name passed is HasChanges rather than this property's own, and the call
					// comes after DidChangeValue, so the new value is already stored by the time
					// it runs.
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// For booleans the getter's false when the object is missing cannot be told apart from a
		/// stored false.
		/// </summary>
		[Export("useBasicUI")]
		public bool UseBasicUI
		{
			get
			{
				if ((object)c243c40e8506061110f9ed0179cedfe3e == null)
					return false;
				
				return c243c40e8506061110f9ed0179cedfe3e.UseBasicUI;
			}
			set
			{
				// The compare-first guard means writing the current value, e.g. true over true,
				// raises neither the key-value notifications nor the HasChanges call, so repeated
				// writes from a binding cause no extra notifications.
				if (c243c40e8506061110f9ed0179cedfe3e.UseBasicUI != value)
				{
					WillChangeValue("useBasicUI");
					c243c40e8506061110f9ed0179cedfe3e.UseBasicUI = value;
					DidChangeValue("useBasicUI");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// Follows the same guarded get and compare-notify-set sequence; only the key and the
		/// option read differ.
		/// </summary>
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
					WillChangeValue("useBoldFontInTreeView");
					c243c40e8506061110f9ed0179cedfe3e.UseBoldFontInTreeView = value;
					DidChangeValue("useBoldFontInTreeView");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// This key and useClassicDashboardOverview below are independent: setting one sends
		/// notifications only under its own key and does not touch the other value.
		/// </summary>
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
					WillChangeValue("useClassicDashboard");
					c243c40e8506061110f9ed0179cedfe3e.UseClassicDashboard = value;
					DidChangeValue("useClassicDashboard");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// Nothing here ties this value to UseClassicDashboard, so it can be true while that one is
		/// false.
		/// </summary>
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
					WillChangeValue("useClassicDashboardOverview");
					c243c40e8506061110f9ed0179cedfe3e.UseClassicDashboardOverview = value;
					DidChangeValue("useClassicDashboardOverview");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// The key string is the property name with its first letter lowered; keeping that form
		/// lets a binding written against either name find the same property.
		/// </summary>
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
					WillChangeValue("useClassicTrayIcon");
					c243c40e8506061110f9ed0179cedfe3e.UseClassicTrayIcon = value;
					DidChangeValue("useClassicTrayIcon");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// As with every boolean here, the notification pair is skipped entirely when the incoming
		/// value matches the stored one.
		/// </summary>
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
					WillChangeValue("useConnectionColorInTabText");
					c243c40e8506061110f9ed0179cedfe3e.UseConnectionColorInTabText = value;
					DidChangeValue("useConnectionColorInTabText");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// Reads and writes go straight to the same-named member of the held object, so the value
		/// seen here is whatever that object currently holds, including changes made through it
		/// directly, which send no notification from this class.
		/// </summary>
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
					WillChangeValue("useConnectionLoaderManager");
					c243c40e8506061110f9ed0179cedfe3e.UseConnectionLoaderManager = value;
					DidChangeValue("useConnectionLoaderManager");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// This and the next three current-directory options each have their own key; changing one
		/// notifies observers of that key only.
		/// </summary>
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
					WillChangeValue("useCurrentDirectoryForFavoriteFolderList");
					c243c40e8506061110f9ed0179cedfe3e.UseCurrentDirectoryForFavoriteFolderList = value;
					DidChangeValue("useCurrentDirectoryForFavoriteFolderList");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// Same pattern as the favorite-folder option above, under its own key.
		/// </summary>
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
					WillChangeValue("useCurrentDirectoryForSelroviaList");
					c243c40e8506061110f9ed0179cedfe3e.UseCurrentDirectoryForSelroviaList = value;
					DidChangeValue("useCurrentDirectoryForSelroviaList");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// A null held object yields false here as in the other getters, so all four
		/// current-directory options read as false before the field is set.
		/// </summary>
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
					WillChangeValue("useCurrentDirectoryForOffline");
					c243c40e8506061110f9ed0179cedfe3e.UseCurrentDirectoryForOffline = value;
					DidChangeValue("useCurrentDirectoryForOffline");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// Last of the current-directory group; nothing in the setter coordinates it with the other
		/// three.
		/// </summary>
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
					WillChangeValue("useCurrentDirectoryForPlayList");
					c243c40e8506061110f9ed0179cedfe3e.UseCurrentDirectoryForPlayList = value;
					DidChangeValue("useCurrentDirectoryForPlayList");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// The getter's null guard covers reads only; the setter goes straight to the held object's
		/// member.
		/// </summary>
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
					WillChangeValue("useDefaultIgnoredKeyCombinations");
					c243c40e8506061110f9ed0179cedfe3e.UseDefaultIgnoredKeyCombinations = value;
					DidChangeValue("useDefaultIgnoredKeyCombinations");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// A change reaches observers under this key first, then OnPropertyChanged is called, in
		/// that order, as in every setter here.
		/// </summary>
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
					WillChangeValue("useDefaultRegistration");
					c243c40e8506061110f9ed0179cedfe3e.UseDefaultRegistration = value;
					DidChangeValue("useDefaultRegistration");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// Same guarded read and compare-before-write as the options above.
		/// </summary>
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
					WillChangeValue("useDefaultSort");
					c243c40e8506061110f9ed0179cedfe3e.UseDefaultSort = value;
					DidChangeValue("useDefaultSort");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// This and UseOpenGLRenderingInVNC are separate values with no coupling in this class, so
		/// both can be set to true at once.
		/// </summary>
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
					WillChangeValue("useDirectXRenderingInVNC");
					c243c40e8506061110f9ed0179cedfe3e.UseDirectXRenderingInVNC = value;
					DidChangeValue("useDirectXRenderingInVNC");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// This and the following legacy options each map one-to-one onto a same-named member of
		/// the held object.
		/// </summary>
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
					WillChangeValue("useLegacyActiveDirectoryComputerLister");
					c243c40e8506061110f9ed0179cedfe3e.UseLegacyActiveDirectoryComputerLister = value;
					DidChangeValue("useLegacyActiveDirectoryComputerLister");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// Equal values short-circuit the setter, so re-applying a stored false sends nothing.
		/// </summary>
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
					WillChangeValue("useLegacyFavorites");
					c243c40e8506061110f9ed0179cedfe3e.UseLegacyFavorites = value;
					DidChangeValue("useLegacyFavorites");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// Same guarded read and compare-before-write as the other legacy options.
		/// </summary>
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
					WillChangeValue("useLegacyKeepAlive");
					c243c40e8506061110f9ed0179cedfe3e.UseLegacyKeepAlive = value;
					DidChangeValue("useLegacyKeepAlive");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// Last of the legacy group; its key and member name match the pattern of the others.
		/// </summary>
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
					WillChangeValue("useLegacyLoginMethod");
					c243c40e8506061110f9ed0179cedfe3e.UseLegacyLoginMethod = value;
					DidChangeValue("useLegacyLoginMethod");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// Same guarded read and compare-notify-set sequence as the old-ribbon and old-browser
		/// options that follow.
		/// </summary>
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
					WillChangeValue("useOldEditContextMenu");
					c243c40e8506061110f9ed0179cedfe3e.UseOldEditContextMenu = value;
					DidChangeValue("useOldEditContextMenu");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// This and UsePuttyActiveX below are stored separately; setting one does not change or
		/// notify the other.
		/// </summary>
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
					WillChangeValue("useOldPuttyIntegration");
					c243c40e8506061110f9ed0179cedfe3e.UseOldPuttyIntegration = value;
					DidChangeValue("useOldPuttyIntegration");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// Same guarded read and compare-notify-set sequence as the other "old" options.
		/// </summary>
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
					WillChangeValue("useOldRibbon");
					c243c40e8506061110f9ed0179cedfe3e.UseOldRibbon = value;
					DidChangeValue("useOldRibbon");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// Same guarded read and compare-before-write as the options above.
		/// </summary>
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
					WillChangeValue("useOldWebBrowserEngine");
					c243c40e8506061110f9ed0179cedfe3e.UseOldWebBrowserEngine = value;
					DidChangeValue("useOldWebBrowserEngine");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// Independent of UseDirectXRenderingInVNC; nothing here stops both being true.
		/// </summary>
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
					WillChangeValue("useOpenGLRenderingInVNC");
					c243c40e8506061110f9ed0179cedfe3e.UseOpenGLRenderingInVNC = value;
					DidChangeValue("useOpenGLRenderingInVNC");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// Same guarded read and compare-before-write as the options above.
		/// </summary>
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
					WillChangeValue("useOverlappingNavigation");
					c243c40e8506061110f9ed0179cedfe3e.UseOverlappingNavigation = value;
					DidChangeValue("useOverlappingNavigation");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// Stored apart from UseOldPuttyIntegration with no cross-check in either setter.
		/// </summary>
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
					WillChangeValue("usePuttyActiveX");
					c243c40e8506061110f9ed0179cedfe3e.UsePuttyActiveX = value;
					DidChangeValue("usePuttyActiveX");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// This and UseRDPGenericCredential below are separate flags; each setter notifies only
		/// under its own key.
		/// </summary>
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
					WillChangeValue("useRDPGatewayGenericCredential");
					c243c40e8506061110f9ed0179cedfe3e.UseRDPGatewayGenericCredential = value;
					DidChangeValue("useRDPGatewayGenericCredential");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// Same guarded read and compare-before-write as the gateway option above.
		/// </summary>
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
					WillChangeValue("useRDPGenericCredential");
					c243c40e8506061110f9ed0179cedfe3e.UseRDPGenericCredential = value;
					DidChangeValue("useRDPGenericCredential");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}

		/// <summary>
		/// Same guarded read and compare-notify-set sequence as the options above.
		/// </summary>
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
					WillChangeValue("useSmartReconnectAction");
					c243c40e8506061110f9ed0179cedfe3e.UseSmartReconnectAction = value;
					DidChangeValue("useSmartReconnectAction");
					OnPropertyChanged(nameof(HasChanges));
				}
			}
		}
	}
}
