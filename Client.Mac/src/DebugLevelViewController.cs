/*
 * Lets the user tick debug-level flags in a list and keeps the combined result in the DebugLevel
 * property. AwakeFromNib fills the array controller with one DebugLevelModel per remaining enum
 * value. Each model holds a back-reference to this controller, so ticking or unticking a row sets
 * or clears that level's bits directly in the shared DebugLevel value. The caller sets DebugLevel
 * before the view is shown and reads it back afterwards.
 */
using System;

using Foundation;

using AppKit;
using Client;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("DebugLevelViewController")]
	public class DebugLevelViewController : BaseViewController
    {
        /// <summary>
        /// Combined flag value edited by every row model; it is changed only through the models'
        /// activated setter or the public property.
        /// </summary>
        private DebugLevel _debugLevel;

        public new DebugLevelView View
        {
            get { return (DebugLevelView)base.View; }
        }

        #region Constructor

        public DebugLevelViewController (IntPtr handle) : base (handle)
		{
        }

        [Export ("initWithCoder:")]
		public DebugLevelViewController (NSCoder coder) : base (coder)
		{
		}

        public DebugLevelViewController() : base ("DebugLevelViewController", NSBundle.MainBundle)
        {
        }

        #endregion

        [Outlet]
        NSArrayController acDebugLevels { get; set; }

        [Outlet]
        HeaderView hvHeaderView { get; set; }

        public DebugLevel DebugLevel
        {
            get { return _debugLevel; }
            set { _debugLevel = value; }
        }

	    void ReleaseDesignerOutlets()
	    {
	        if (acDebugLevels != null) {
	            acDebugLevels.Dispose();
	            acDebugLevels = null;
	        }

	        if (hvHeaderView != null) {
	            hvHeaderView.Dispose();
	            hvHeaderView = null;
	        }
	    }

	    private class DebugLevelModel : NSObject
	    {
	        private readonly DebugLevelViewController _controller;
	        private readonly DebugLevel _level;
	        private string _name;

	        public DebugLevelModel(string name, DebugLevel level, DebugLevelViewController controller)
	        {
	            _name = name;
	            _level = level;
	            _controller = controller;
	        }

	        [Export("activated")]
	        public bool activated
	        {
	            get
	            {
	                // A row reads as ticked only when all of its Level bits are set, so a combined
	                // level with one bit missing shows unticked; a Level of zero would always read
	                // as ticked.
	                return (_controller.DebugLevel & Level) == Level; 
	            }
	            set
	            {
	                // The will/did pair lets key-value observers of "activated", such as a bound
	                // checkbox, pick up the new state.
	                WillChangeValue("activated");
	                if (value)
	                {
	                    _controller.DebugLevel = _controller.DebugLevel | Level;
	                }
	                else
	                {
	                    // Clearing uses AND with the complement, so only this level's bits are
	                    // removed and the bits of other ticked levels stay set.
	                    _controller.DebugLevel = _controller.DebugLevel & ~Level;
	                }
	                DidChangeValue("activated");
	            }
	        }

	        public DebugLevel Level
	        {
	            get
	            {
	                return _level;
	            }
	        }

	        [Export("name")]
	        public string  Name
	        {
	            get { return _name; }
	            set
	            {
	                WillChangeValue("name");
	                _name = value;
	                DidChangeValue("name");

	            }
	        }
	    }

	    public override void AwakeFromNib()
	    {
	        base.AwakeFromNib();
            hvHeaderView.Title = UIResources.FrmDebugLevel_WizardTitle;

            // Rows are sorted by their translated name with localizedCompare:, so the order
            // follows the user's language rather than the enum order.
            acDebugLevels.SortDescriptors = new NSObject[] { new NSSortDescriptor("name", ascending: true, selector: new ObjCRuntime.Selector("localizedCompare:")) };
	        var temp = ((DebugLevel[]) Enum.GetValues(typeof(DebugLevel))).ToList();
            // Information, Warning and Error never appear as rows, so they cannot be toggled here.
            temp.RemoveAll((e)=> (e == DebugLevel.Information || e == DebugLevel.Warning || e == DebugLevel.Error));

            // Passing this controller lets each row write its changes straight into DebugLevel.
            var collection = temp.Select(l => new DebugLevelModel(LocalizationManager.TranslateEnum(l), l, this));
            acDebugLevels.AddObjects(NSArray.FromNSObjects(collection.ToArray()));
	    }
    }
}
