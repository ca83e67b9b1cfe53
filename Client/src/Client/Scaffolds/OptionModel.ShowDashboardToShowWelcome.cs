/*
 * Exposes a set of boolean options to Objective-C key-value coding so that Cocoa views can bind to
 * them by key. Each property reads and writes the same-named property on the object held in the
 * field c243c40e8506061110f9ed0179cedfe3e, and all thirty share that one field. Every getter
 * returns false while the field is null. Every setter acts only when the new value differs from
 * the stored one. It then wraps the assignment in a WillChangeValue and DidChangeValue pair for
 * the exported key and finally calls OnPropertyChanged with that same key.
 */
using Foundation;
using Daldevel.RemoteDesktopManager.Business.Options;

namespace Client.Scaffolds
{
    public partial class OptionModel : NSObject
    {
        /// <summary>
        /// The Export attribute publishes this property to the Objective-C runtime under the key
        /// showDashboardSectionPane, the name that bindings and key-value coding use to get and set
        /// it. The string must stay identical to the key passed to the three notification calls
        /// below, or observers of the exported key would not hear about changes.
        /// </summary>
        [Export("showDashboardSectionPane")]
        public bool ShowDashboardSectionPane
        {
            // A null field gives false here instead of a dereference. Otherwise the getter passes
            // through whatever the held object reports, with no cached copy in this class.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowDashboardSectionPane; }
            set
            {
                // Because of this equality guard, writing the value already stored raises no
                // notifications. With true held, assigning true returns at once, while assigning
                // false runs all four steps below.
                if (c243c40e8506061110f9ed0179cedfe3e.ShowDashboardSectionPane != value)
                {
                    // WillChangeValue has to run while the old value is still in place, so that
                    // key-value observers can record it before the store below replaces it.
                    this.WillChangeValue("showDashboardSectionPane");
                    // The new value goes straight into the held object and this class keeps no
                    // copy, so the getter above reports it immediately.
                    c243c40e8506061110f9ed0179cedfe3e.ShowDashboardSectionPane = value;
                    // DidChangeValue closes the pair opened by WillChangeValue. The two calls must
                    // balance and use the same key for the key-value change to be delivered.
                    this.DidChangeValue("showDashboardSectionPane");
                    // OnPropertyChanged runs only after the key-value pair has finished, so the
                    // getter already returns the new value when it is called. It receives the
                    // lowercase exported key, not the C# property name.
                    this.OnPropertyChanged("showDashboardSectionPane");
                }
            }
        }

        /// <summary>
        /// The key showDataSourceNameInTreeView appears four times: once in the attribute and once
        /// in each of the three notification calls. A rename must change all four together.
        /// </summary>
        [Export("showDataSourceNameInTreeView")]
        public bool ShowDataSourceNameInTreeView
        {
            // Before the held object is assigned, this returns false, so a bound control cannot
            // tell a missing object from an option that is explicitly off.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowDataSourceNameInTreeView; }
            set
            {
                // Assigning an equal value, for example false onto false, skips the whole
                // notification block. Bound controls therefore get no redundant change callbacks.
                if (c243c40e8506061110f9ed0179cedfe3e.ShowDataSourceNameInTreeView != value)
                {
                    this.WillChangeValue("showDataSourceNameInTreeView");
                    c243c40e8506061110f9ed0179cedfe3e.ShowDataSourceNameInTreeView = value;
                    this.DidChangeValue("showDataSourceNameInTreeView");
                    this.OnPropertyChanged("showDataSourceNameInTreeView");
                }
            }
        }

        /// <summary>
        /// Key-value coding reads showDeprecatedDataSource through the getter below and writes it
        /// through the setter, so any binding to this key goes through the same guard and
        /// notifications.
        /// </summary>
        [Export("showDeprecatedDataSource")]
        public bool ShowDeprecatedDataSource
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowDeprecatedDataSource; }
            set
            {
                // Worked case: with false stored and true assigned, the test is true.
                // WillChangeValue("showDeprecatedDataSource") runs, then true is stored, then
                // DidChangeValue and OnPropertyChanged run. A second assignment of true stops
                // here.
                if (c243c40e8506061110f9ed0179cedfe3e.ShowDeprecatedDataSource != value)
                {
                    this.WillChangeValue("showDeprecatedDataSource");
                    c243c40e8506061110f9ed0179cedfe3e.ShowDeprecatedDataSource = value;
                    this.DidChangeValue("showDeprecatedDataSource");
                    this.OnPropertyChanged("showDeprecatedDataSource");
                }
            }
        }

        /// <summary>
        /// Only these literal strings link the property to its observers. A mismatch in any one of
        /// them would leave the Will and Did calls for a key unpaired.
        /// </summary>
        [Export("showDeprecatedEntry")]
        public bool ShowDeprecatedEntry
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowDeprecatedEntry; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowDeprecatedEntry != value)
                {
                    this.WillChangeValue("showDeprecatedEntry");
                    // The store sits strictly between the two notifications. Moving it above
                    // WillChangeValue would mean observers are told a change is starting after it
                    // has already happened.
                    c243c40e8506061110f9ed0179cedfe3e.ShowDeprecatedEntry = value;
                    this.DidChangeValue("showDeprecatedEntry");
                    this.OnPropertyChanged("showDeprecatedEntry");
                }
            }
        }

        /// <summary>
        /// The exported key differs from the C# name only in the case of its first letter. Every
        /// property in this class follows this pattern, so each key can be read off its property
        /// name.
        /// </summary>
        [Export("showFavoriteInConnectionList")]
        public bool ShowFavoriteInConnectionList
        {
            // The getter has no side effects, so bindings can call it as often as they need
            // without causing any notification.
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowFavoriteInConnectionList; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowFavoriteInConnectionList != value)
                {
                    this.WillChangeValue("showFavoriteInConnectionList");
                    c243c40e8506061110f9ed0179cedfe3e.ShowFavoriteInConnectionList = value;
                    this.DidChangeValue("showFavoriteInConnectionList");
                    this.OnPropertyChanged("showFavoriteInConnectionList");
                }
            }
        }

        [Export("showFilterDialogOnDoubleClick")]
        public bool ShowFilterDialogOnDoubleClick
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowFilterDialogOnDoubleClick; }
            set
            {
                // Turning this option from true to false passes the test because the two values
                // differ, and observers of showFilterDialogOnDoubleClick are told exactly once.
                if (c243c40e8506061110f9ed0179cedfe3e.ShowFilterDialogOnDoubleClick != value)
                {
                    this.WillChangeValue("showFilterDialogOnDoubleClick");
                    c243c40e8506061110f9ed0179cedfe3e.ShowFilterDialogOnDoubleClick = value;
                    this.DidChangeValue("showFilterDialogOnDoubleClick");
                    // OnPropertyChanged is the last step after DidChangeValue. It is skipped only
                    // when the guard above finds the value unchanged.
                    this.OnPropertyChanged("showFilterDialogOnDoubleClick");
                }
            }
        }

        /// <summary>
        /// The key showFooterSectionPane is what bindings use to find this option; the C# name
        /// matters only to managed callers.
        /// </summary>
        [Export("showFooterSectionPane")]
        public bool ShowFooterSectionPane
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowFooterSectionPane; }
            set
            {
                // This comparison reads the held object before anything is written, so the
                // decision to notify rests on the value stored at the moment of the call.
                if (c243c40e8506061110f9ed0179cedfe3e.ShowFooterSectionPane != value)
                {
                    this.WillChangeValue("showFooterSectionPane");
                    c243c40e8506061110f9ed0179cedfe3e.ShowFooterSectionPane = value;
                    this.DidChangeValue("showFooterSectionPane");
                    this.OnPropertyChanged("showFooterSectionPane");
                }
            }
        }

        /// <summary>
        /// Bound under showGroupInTabTitle. The getter's null fallback and the setter's guard
        /// behave the same way as for every other option here.
        /// </summary>
        [Export("showGroupInTabTitle")]
        public bool ShowGroupInTabTitle
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowGroupInTabTitle; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowGroupInTabTitle != value)
                {
                    // WillChangeValue is issued only after the guard has confirmed a real change,
                    // so observers never see a change announced and then left undone.
                    this.WillChangeValue("showGroupInTabTitle");
                    c243c40e8506061110f9ed0179cedfe3e.ShowGroupInTabTitle = value;
                    this.DidChangeValue("showGroupInTabTitle");
                    this.OnPropertyChanged("showGroupInTabTitle");
                }
            }
        }

        /// <summary>
        /// The key showHeaderSectionPane must match the three string arguments in the setter
        /// exactly, including the case of each letter.
        /// </summary>
        [Export("showHeaderSectionPane")]
        public bool ShowHeaderSectionPane
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowHeaderSectionPane; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowHeaderSectionPane != value)
                {
                    this.WillChangeValue("showHeaderSectionPane");
                    c243c40e8506061110f9ed0179cedfe3e.ShowHeaderSectionPane = value;
                    this.DidChangeValue("showHeaderSectionPane");
                    this.OnPropertyChanged("showHeaderSectionPane");
                }
            }
        }

        /// <summary>
        /// Exported as showImageInTabPage. Values flow in both directions: a control toggled
        /// through its binding calls the setter, and the notifications then update any other
        /// control bound to the same key.
        /// </summary>
        [Export("showImageInTabPage")]
        public bool ShowImageInTabPage
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowImageInTabPage; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowImageInTabPage != value)
                {
                    this.WillChangeValue("showImageInTabPage");
                    c243c40e8506061110f9ed0179cedfe3e.ShowImageInTabPage = value;
                    this.DidChangeValue("showImageInTabPage");
                    this.OnPropertyChanged("showImageInTabPage");
                }
            }
        }

        /// <summary>
        /// The key showLiveSession is declared in the attribute, and the setter repeats it for
        /// every notification it raises.
        /// </summary>
        [Export("showLiveSession")]
        public bool ShowLiveSession
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowLiveSession; }
            set
            {
                // Worked case: with true stored, assigning false triggers the notification
                // sequence; assigning true again changes nothing and notifies nobody.
                if (c243c40e8506061110f9ed0179cedfe3e.ShowLiveSession != value)
                {
                    this.WillChangeValue("showLiveSession");
                    c243c40e8506061110f9ed0179cedfe3e.ShowLiveSession = value;
                    this.DidChangeValue("showLiveSession");
                    this.OnPropertyChanged("showLiveSession");
                }
            }
        }

        /// <summary>
        /// Exported as showOnlyFavoriteInTrayIcon. Like the others, it keeps no state of its own
        /// beyond what the held object stores.
        /// </summary>
        [Export("showOnlyFavoriteInTrayIcon")]
        public bool ShowOnlyFavoriteInTrayIcon
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowOnlyFavoriteInTrayIcon; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowOnlyFavoriteInTrayIcon != value)
                {
                    this.WillChangeValue("showOnlyFavoriteInTrayIcon");
                    c243c40e8506061110f9ed0179cedfe3e.ShowOnlyFavoriteInTrayIcon = value;
                    this.DidChangeValue("showOnlyFavoriteInTrayIcon");
                    this.OnPropertyChanged("showOnlyFavoriteInTrayIcon");
                }
            }
        }

        /// <summary>
        /// The key showPingTimeStamps keeps the lowercase-first spelling of its property, and
        /// observers must register under exactly this string.
        /// </summary>
        [Export("showPingTimeStamps")]
        public bool ShowPingTimeStamps
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowPingTimeStamps; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowPingTimeStamps != value)
                {
                    this.WillChangeValue("showPingTimeStamps");
                    c243c40e8506061110f9ed0179cedfe3e.ShowPingTimeStamps = value;
                    this.DidChangeValue("showPingTimeStamps");
                    this.OnPropertyChanged("showPingTimeStamps");
                }
            }
        }

        /// <summary>
        /// Bindings address this option as showRepositoryImageInTreeView. The setter's three
        /// notification calls repeat that string verbatim.
        /// </summary>
        [Export("showRepositoryImageInTreeView")]
        public bool ShowRepositoryImageInTreeView
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowRepositoryImageInTreeView; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowRepositoryImageInTreeView != value)
                {
                    this.WillChangeValue("showRepositoryImageInTreeView");
                    c243c40e8506061110f9ed0179cedfe3e.ShowRepositoryImageInTreeView = value;
                    this.DidChangeValue("showRepositoryImageInTreeView");
                    this.OnPropertyChanged("showRepositoryImageInTreeView");
                }
            }
        }

        /// <summary>
        /// Exported as showRootLines. A value written here becomes visible through the getter as
        /// soon as the store completes.
        /// </summary>
        [Export("showRootLines")]
        public bool ShowRootLines
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowRootLines; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowRootLines != value)
                {
                    this.WillChangeValue("showRootLines");
                    c243c40e8506061110f9ed0179cedfe3e.ShowRootLines = value;
                    this.DidChangeValue("showRootLines");
                    this.OnPropertyChanged("showRootLines");
                }
            }
        }

        /// <summary>
        /// The key showSessionSectionPane ties together the attribute, the key-value pair and the
        /// OnPropertyChanged call in the setter.
        /// </summary>
        [Export("showSessionSectionPane")]
        public bool ShowSessionSectionPane
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowSessionSectionPane; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowSessionSectionPane != value)
                {
                    this.WillChangeValue("showSessionSectionPane");
                    c243c40e8506061110f9ed0179cedfe3e.ShowSessionSectionPane = value;
                    this.DidChangeValue("showSessionSectionPane");
                    this.OnPropertyChanged("showSessionSectionPane");
                }
            }
        }

        /// <summary>
        /// Exported as showSplashscreen, with a lowercase s in screen, matching the property name
        /// letter for letter apart from the first.
        /// </summary>
        [Export("showSplashscreen")]
        public bool ShowSplashscreen
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowSplashscreen; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowSplashscreen != value)
                {
                    this.WillChangeValue("showSplashscreen");
                    c243c40e8506061110f9ed0179cedfe3e.ShowSplashscreen = value;
                    this.DidChangeValue("showSplashscreen");
                    this.OnPropertyChanged("showSplashscreen");
                }
            }
        }

        /// <summary>
        /// Worked case: if a binding writes false while false is held, the guard fails and neither
        /// the held object nor any observer is touched.
        /// </summary>
        [Export("showStatusBar")]
        public bool ShowStatusBar
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowStatusBar; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowStatusBar != value)
                {
                    this.WillChangeValue("showStatusBar");
                    c243c40e8506061110f9ed0179cedfe3e.ShowStatusBar = value;
                    this.DidChangeValue("showStatusBar");
                    this.OnPropertyChanged("showStatusBar");
                }
            }
        }

        /// <summary>
        /// Exported as showSubTemplateInAddEntry. The getter answers false when the held object is
        /// absent.
        /// </summary>
        [Export("showSubTemplateInAddEntry")]
        public bool ShowSubTemplateInAddEntry
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowSubTemplateInAddEntry; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowSubTemplateInAddEntry != value)
                {
                    this.WillChangeValue("showSubTemplateInAddEntry");
                    c243c40e8506061110f9ed0179cedfe3e.ShowSubTemplateInAddEntry = value;
                    this.DidChangeValue("showSubTemplateInAddEntry");
                    this.OnPropertyChanged("showSubTemplateInAddEntry");
                }
            }
        }

        /// <summary>
        /// The key showSyncSubConnections is passed to the notifications in the same order as for
        /// every option: Will, store, Did, then OnPropertyChanged.
        /// </summary>
        [Export("showSyncSubConnections")]
        public bool ShowSyncSubConnections
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowSyncSubConnections; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowSyncSubConnections != value)
                {
                    this.WillChangeValue("showSyncSubConnections");
                    c243c40e8506061110f9ed0179cedfe3e.ShowSyncSubConnections = value;
                    this.DidChangeValue("showSyncSubConnections");
                    this.OnPropertyChanged("showSyncSubConnections");
                }
            }
        }

        /// <summary>
        /// The key showTabbedGroupSectionBar differs from the next property's key only in its last
        /// word, so care is needed that each setter names its own key.
        /// </summary>
        [Export("showTabbedGroupSectionBar")]
        public bool ShowTabbedGroupSectionBar
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowTabbedGroupSectionBar; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowTabbedGroupSectionBar != value)
                {
                    this.WillChangeValue("showTabbedGroupSectionBar");
                    c243c40e8506061110f9ed0179cedfe3e.ShowTabbedGroupSectionBar = value;
                    this.DidChangeValue("showTabbedGroupSectionBar");
                    this.OnPropertyChanged("showTabbedGroupSectionBar");
                }
            }
        }

        /// <summary>
        /// Exported as showTabbedGroupSectionPane. Its own strings, not those of the bar variant
        /// above, must appear in its setter.
        /// </summary>
        [Export("showTabbedGroupSectionPane")]
        public bool ShowTabbedGroupSectionPane
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowTabbedGroupSectionPane; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowTabbedGroupSectionPane != value)
                {
                    this.WillChangeValue("showTabbedGroupSectionPane");
                    c243c40e8506061110f9ed0179cedfe3e.ShowTabbedGroupSectionPane = value;
                    this.DidChangeValue("showTabbedGroupSectionPane");
                    this.OnPropertyChanged("showTabbedGroupSectionPane");
                }
            }
        }

        /// <summary>
        /// The key showTabbedSectionPane lacks the Group word used by the two keys above. Observers
        /// registered for either of those keys are not told about this one.
        /// </summary>
        [Export("showTabbedSectionPane")]
        public bool ShowTabbedSectionPane
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowTabbedSectionPane; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowTabbedSectionPane != value)
                {
                    this.WillChangeValue("showTabbedSectionPane");
                    c243c40e8506061110f9ed0179cedfe3e.ShowTabbedSectionPane = value;
                    this.DidChangeValue("showTabbedSectionPane");
                    this.OnPropertyChanged("showTabbedSectionPane");
                }
            }
        }

        /// <summary>
        /// Exported as showTabsOnUndockedWindows. Notifications for it fire only on an actual
        /// change of the stored value.
        /// </summary>
        [Export("showTabsOnUndockedWindows")]
        public bool ShowTabsOnUndockedWindows
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowTabsOnUndockedWindows; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowTabsOnUndockedWindows != value)
                {
                    this.WillChangeValue("showTabsOnUndockedWindows");
                    c243c40e8506061110f9ed0179cedfe3e.ShowTabsOnUndockedWindows = value;
                    this.DidChangeValue("showTabsOnUndockedWindows");
                    this.OnPropertyChanged("showTabsOnUndockedWindows");
                }
            }
        }

        /// <summary>
        /// The key showTabTitleGroupInApplicationBar extends the next key with Group. Each property
        /// notifies only its own key, so changing one option never reports the other as changed.
        /// </summary>
        [Export("showTabTitleGroupInApplicationBar")]
        public bool ShowTabTitleGroupInApplicationBar
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowTabTitleGroupInApplicationBar; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowTabTitleGroupInApplicationBar != value)
                {
                    this.WillChangeValue("showTabTitleGroupInApplicationBar");
                    c243c40e8506061110f9ed0179cedfe3e.ShowTabTitleGroupInApplicationBar = value;
                    this.DidChangeValue("showTabTitleGroupInApplicationBar");
                    this.OnPropertyChanged("showTabTitleGroupInApplicationBar");
                }
            }
        }

        /// <summary>
        /// Exported as showTabTitleInApplicationBar. Reads go through the null-safe getter, and
        /// writes go through the guarded setter.
        /// </summary>
        [Export("showTabTitleInApplicationBar")]
        public bool ShowTabTitleInApplicationBar
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowTabTitleInApplicationBar; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowTabTitleInApplicationBar != value)
                {
                    this.WillChangeValue("showTabTitleInApplicationBar");
                    c243c40e8506061110f9ed0179cedfe3e.ShowTabTitleInApplicationBar = value;
                    this.DidChangeValue("showTabTitleInApplicationBar");
                    this.OnPropertyChanged("showTabTitleInApplicationBar");
                }
            }
        }

        /// <summary>
        /// The key showTopSectionPane follows the same scheme as the other section pane options in
        /// this class.
        /// </summary>
        [Export("showTopSectionPane")]
        public bool ShowTopSectionPane
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowTopSectionPane; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowTopSectionPane != value)
                {
                    this.WillChangeValue("showTopSectionPane");
                    c243c40e8506061110f9ed0179cedfe3e.ShowTopSectionPane = value;
                    this.DidChangeValue("showTopSectionPane");
                    this.OnPropertyChanged("showTopSectionPane");
                }
            }
        }

        /// <summary>
        /// Exported as showTreeViewGroupLast. An unchanged write, such as true onto true, raises
        /// nothing.
        /// </summary>
        [Export("showTreeViewGroupLast")]
        public bool ShowTreeViewGroupLast
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowTreeViewGroupLast; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowTreeViewGroupLast != value)
                {
                    this.WillChangeValue("showTreeViewGroupLast");
                    c243c40e8506061110f9ed0179cedfe3e.ShowTreeViewGroupLast = value;
                    this.DidChangeValue("showTreeViewGroupLast");
                    this.OnPropertyChanged("showTreeViewGroupLast");
                }
            }
        }

        /// <summary>
        /// The key showTreeViewLines names a different option from showRootLines above. Each of the
        /// two has its own notifications and is stored separately on the held object.
        /// </summary>
        [Export("showTreeViewLines")]
        public bool ShowTreeViewLines
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowTreeViewLines; }
            set
            {
                if (c243c40e8506061110f9ed0179cedfe3e.ShowTreeViewLines != value)
                {
                    this.WillChangeValue("showTreeViewLines");
                    c243c40e8506061110f9ed0179cedfe3e.ShowTreeViewLines = value;
                    this.DidChangeValue("showTreeViewLines");
                    this.OnPropertyChanged("showTreeViewLines");
                }
            }
        }

        /// <summary>
        /// Exported as showWelcomePage, the last option here. Like the rest, it returns false
        /// before the held object exists and notifies only on a real change.
        /// </summary>
        [Export("showWelcomePage")]
        public bool ShowWelcomePage
        {
            get { return c243c40e8506061110f9ed0179cedfe3e == null ? false : c243c40e8506061110f9ed0179cedfe3e.ShowWelcomePage; }
            set
            {
                // Worked case: with false stored, assigning true passes this test. Observers of
                // showWelcomePage then receive one Will and Did pair, followed by
                // OnPropertyChanged.
                if (c243c40e8506061110f9ed0179cedfe3e.ShowWelcomePage != value)
                {
                    this.WillChangeValue("showWelcomePage");
                    c243c40e8506061110f9ed0179cedfe3e.ShowWelcomePage = value;
                    this.DidChangeValue("showWelcomePage");
                    this.OnPropertyChanged("showWelcomePage");
                }
            }
        }
    }
}
