/*
 * NSCollectionView subclass that adds an OnDoubleClick event, raised from MouseDown after the base
 * handling whenever the click count is above one.
 */
using System;
using CoreGraphics;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DefaultSettingsCollection")]
    public class DefaultSettingsCollection : NSCollectionView
    {
        public DefaultSettingsCollection(IntPtr handle) : base(handle)
        {            
        }
        
        public event EventHandler OnDoubleClick;

        public override void MouseDown(NSEvent theEvent)
        {
            base.MouseDown(theEvent);

            // Every mouse-down with a count above one fires, so a triple click raises the event
            // twice (counts 2 and 3).
            if (theEvent.ClickCount > 1)
            {
                if (OnDoubleClick != null)
                    OnDoubleClick(this, System.EventArgs.Empty);
            }
        }

    }
}
