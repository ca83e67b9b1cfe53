/*
 * Lets the user choose a combination of debug flags from a list of checkable rows. When the nib
 * loads, the array controller is filled with one row per DebugLevel value except three excluded
 * levels, each labelled with its translated name. Each row reads and writes this controller's
 * DebugLevel property directly, so ticking a box sets or clears that row's bits in the shared
 * value.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DebugLevelViewController")]
    public class DebugLevelViewController : BaseViewController
    {
        #region Properties

        [Outlet]
        NSArrayController acDebugLevels { get; set; }

		[Outlet]
		HeaderView hvHeaderView { get; set; }

        /// <summary>
        /// Holds the combined selection; every row's Checked property reads and changes this value
        /// in place.
        /// </summary>
        public DebugLevel DebugLevel { get; set; }

		public new DebugLevelView View { get { return (DebugLevelView)base.View; } }

        #endregion

        #region Constructor

        public DebugLevelViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DebugLevelViewController(NSCoder coder) : base(coder)
        {
        }
        
        public DebugLevelViewController() : base("DebugLevelViewController", NSBundle.MainBundle)
        {
        }

        #endregion

        #region Base Class Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

			hvHeaderView.Title = UIResources.FrmDebugLevel_WizardTitle;

            // Rows sort by the exported name key, ignoring case, rather than by enum order.
            acDebugLevels.SortDescriptors = new NSSortDescriptor[] {
                new NSSortDescriptor("name", true, new ObjCRuntime.Selector("caseInsensitiveCompare:"))
			};

			var debugLevels = ((DebugLevel[])Enum.GetValues(typeof(DebugLevel))).ToList();
			// These three values never get a row, so any of their bits already set in DebugLevel
			// cannot be cleared from this list.
			debugLevels.RemoveAll(x => x == DebugLevel.ApiCallTrace || x == DebugLevel.ApiIndepthTrace || x == DebugLevel.DebugDbLevel);
			var acItems = debugLevels.Select(x => new DebugLevelItem(LocalizationManager.TranslateEnum(x), x, this));
			acDebugLevels.AddObjects(NSArray.FromNSObjects(acItems.ToArray()));
        }

        #endregion

        #region Data

        class DebugLevelItem : NSObject
        {
			DebugLevel debugLevel;
			string name;
            DebugLevelViewController viewController;

			public DebugLevelItem(string name, DebugLevel debugLevel, DebugLevelViewController viewController)
            {
                this.name = name;
                this.debugLevel = debugLevel;
                this.viewController = viewController;
            }

            [Export("activated")]
            public bool Checked
            {
                // A row counts as checked only when all its bits are set: with controller bits
                // 0b0110 and row bits 0b0010 the mask gives 0b0010, so it is checked. A row whose
                // value is zero always reads as checked.
                get { return (viewController.DebugLevel & DebugLevel) == DebugLevel; }
                set
                {
                    // The will and did notifications around the update let the bound checkbox pick
                    // up the new state.
                    WillChangeValue("activated");
        
                    if (value)
                        viewController.DebugLevel |= DebugLevel;
                    else
                        viewController.DebugLevel &= ~DebugLevel;

                    DidChangeValue("activated");
                }
            }

			[Export("name")]
			public string Name
			{
				get { return name; }
				set
				{
					WillChangeValue("name");
					name = value;
					DidChangeValue("name");
				}
			}

            public DebugLevel DebugLevel { get { return debugLevel; } }
        }
        #endregion
    }
}
