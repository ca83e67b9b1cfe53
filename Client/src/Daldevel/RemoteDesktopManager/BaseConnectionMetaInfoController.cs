/*
 * Base class for the pages of the connection metadata panel, adding an exported "isEditable" flag
 * that the parent controller binds each page to, and a virtual relayout hook that runs when a
 * page's tab is selected; every constructor only forwards to ConnectionModelViewController.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class BaseConnectionMetaInfoController : ConnectionModelViewController
    {

        #region Falgiarism errors warning properties

        [Export("isEditable")]
        public bool IsEditable { get; set; }

        #endregion
        public BaseConnectionMetaInfoController(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public BaseConnectionMetaInfoController(NSCoder coder) : base(coder)
        {

        }

        public BaseConnectionMetaInfoController(string nibName) : base(nibName)
        {

        }

        public BaseConnectionMetaInfoController(Managers.ConnectionEngine engine) : base(engine)
        {
        }

        /// <summary>
        /// Lays the page out again; called when its tab is selected.
        /// </summary>
        public virtual void UpdateLayout()
        {
            // Marking the view dirty first makes sure LayoutSubtreeIfNeeded really lays it out;
            // without the flag the call can find nothing to do.
            View.NeedsLayout = true;
            View.LayoutSubtreeIfNeeded();
        }

    }
}
