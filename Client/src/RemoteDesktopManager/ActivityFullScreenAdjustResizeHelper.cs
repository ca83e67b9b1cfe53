using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Client;
using RemoteDesktopManager.Interfaces.Implementations;

namespace RemoteDesktopManager
{
	//------------------------------------------------------------------------------------------------------------
	//	ActivityFullScreenAdjustResizeHelper
	//	
	//	A utility class to assist with the specific situation of resizing an activity when in full screen 
	//  (with hidden status bar) and the on-screen keyboard don't mix nicely and results in a mess.
	//
	//  This class takes care of that by:
	//  - In full screen, listening for layout change assuming this is the result of the on-screen keyboard
	//    appearing
	//  - Then shrinking the contents of the activity by the amount that the keyboard occupies minus the height
	//    of the hidden notification bar.
	//
	//  Usage is simple - add a call to ActivityFullScreenAdjustResizeHelper 
	//  from within your activity's OnCreate method after SetContentView.
	//  Check issue https://issuetracker.google.com/issues/36911528 for more information
	//------------------------------------------------------------------------------------------------------------
	public class ActivityFullScreenAdjustResizeHelper
	{
		private readonly Android.App.Activity activity;
		private readonly View contentView;
		private readonly FrameLayout.LayoutParams frameLayoutParams;

		private ActivityFullScreenAdjustResizeHelper(Android.App.Activity activity)
		{
			this.activity = activity;
			// Assumes SetContentView has already run, so the content frame holds a child;
			// otherwise GetChildAt(0) gives null and the next line fails.
			var content = activity.FindViewById<FrameLayout>(Android.Resource.Id.Content);
			this.contentView = content.GetChildAt(0);
			
			// The listener fires on every global layout pass, including the ones this helper's own
			// RequestLayout causes, so the height is recomputed each time.
			this.contentView.ViewTreeObserver.AddOnGlobalLayoutListener(new OnGlobalLayoutListener { OnGlobalLayoutAction = this.AdjustActivityContentHeight });

			// The content frame is a FrameLayout, so its child's layout params can be cast to
			// FrameLayout.LayoutParams and edited in place.
			this.frameLayoutParams = (FrameLayout.LayoutParams)this.contentView.LayoutParameters;
		}

		/// <summary>
		/// Gets the height of the status bar in fullscreen.
		/// </summary>
		/// <value>The height of the status bar.</value>
		public static int StatusBarHeight
		{
			get
			{
                int statusBarHeight = 0;

                // Looks the dimension up by name in the "android" package; if it is not found the
                // id is 0 and the height stays 0.
                int resourceId = Android.App.Application.Context.Resources.GetIdentifier("status_bar_height", "dimen", "android");
                if (resourceId > 0)
                {
                    statusBarHeight = Android.App.Application.Context.Resources.GetDimensionPixelSize(resourceId);
                }
                
                return statusBarHeight;
			}
		}

		/// <summary>
		/// The instance is not kept here; it stays reachable through the listener registered on the
		/// view tree for as long as that view lives.
		/// </summary>
		public static void AssistActivity(Android.App.Activity activity)
		{
            var helper = new ActivityFullScreenAdjustResizeHelper(activity);
		}

		private int GetAvailableHeight()
		{
			//GetWindowVisibleDisplayFrame will not account for MultiWindowMode() when < Android.Views.View.SystemUiFlagFullscreen and can thus result in a shrunken view - if so then use full height instead
			if (SupportLibraryHelper.IsInMultiWindowModeV24(this.activity)) return this.contentView.Bottom - this.contentView.Top;

			Rect r = new Rect();
			this.contentView.GetWindowVisibleDisplayFrame(r);
			// The visible frame excludes the area covered by the keyboard, e.g. 1920 minus an 800
			// pixel keyboard gives 1120.
			return r.Bottom - r.Top;
		}

		private void AdjustActivityContentHeight()
		{
			var viewHeight = this.GetAvailableHeight();

			// Changing the height alone does nothing on screen until a layout pass runs, so
			// RequestLayout must follow.
			this.frameLayoutParams.Height = viewHeight;
			this.contentView.RequestLayout();
		}
	}
}
