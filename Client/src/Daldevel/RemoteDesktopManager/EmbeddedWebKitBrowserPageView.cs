using System;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{

    [Register ("EmbeddedWebKitBrowserPageView")]
    public class EmbeddedWebKitBrowserPageView : Client.BaseView
    {	
        /// <summary>
        /// Each zoom action pairs an event with an optional predicate, and RespondsToSelector
        /// checks both before reporting the selector as handled.
        /// </summary>
        public event Action OnResetPageZoom;
        public Func<bool> CanResetPageZoom;
        public event Action OnZoomPageIn;
        public Func<bool> CanZoomPageIn;

        public event Action OnZoomPageOut;
        public Func<bool> CanZoomPageOut;

        /// <summary>
        /// Used by the runtime when the native object already exists.
        /// </summary>
        public EmbeddedWebKitBrowserPageView(NativeHandle handle) : base (handle) {}

        /// <summary>
        /// Used when the view is unarchived, for example from a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public EmbeddedWebKitBrowserPageView(NSCoder coder) : base(coder) {}
        

        /// <summary>
        /// Exported to Objective-C as an action; with no subscriber the call does nothing.
        /// </summary>
        [Export ("resetPageZoom:")]
        public void ResetPageZoom(NSObject sender)
        { 
            OnResetPageZoom?.Invoke();
        }

        [Export ("zoomPageIn:")]
        public void ZoomPageIn(NSObject sender)
        {
            OnZoomPageIn?.Invoke();
        }

        [Export ("zoomPageOut:")]
        public void ZoomPageOut(NSObject sender)
        {
            OnZoomPageOut?.Invoke();
        }

        /// <summary>
        /// A zoom selector counts as handled when its event has a subscriber and its predicate
        /// allows it, and a null predicate counts as true; with OnZoomPageIn set and CanZoomPageIn
        /// returning false, "zoomPageIn:" gives false.
        /// </summary>
        public override bool RespondsToSelector(Selector sel)
        {
            if (sel != null)
            {  switch (sel.Name)
               {
                   case "resetPageZoom:":
                       if (OnResetPageZoom != null)
                           return CanResetPageZoom?.Invoke() ?? true;
                       // With no subscriber, the base class answers instead.
                       break;
                   case "zoomPageIn:":
                       if (OnZoomPageIn != null)
                           return CanZoomPageIn?.Invoke() ?? true;
                       break;
                   case "zoomPageOut:":
                       if (OnZoomPageOut != null)
                           return CanZoomPageOut?.Invoke() ?? true;
                       break;
               } 
            }
            // Other selectors, and a null selector, go to the base implementation.
            return base.RespondsToSelector(sel);
        }
    }
}
