/*
 * WebView that acts as a nested-scrolling child, letting a scrolling parent take vertical drag
 * distance before the page scrolls. Child-side calls are delegated to a
 * NestedScrollingChildHelper. The parent-side On* overrides defer to WebView, except
 * OnStopNestedScroll, which goes to the helper. OnTouchEvent drives the sequence: Down starts a
 * vertical nested scroll, each Move offers its delta to the parent first, and Up or Cancel stops
 * it.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Webkit;
using AndroidX.Core.View;

namespace Client.CustomComponents {
    public class NestedWebView : WebView, INestedScrollingChild
    {
				private readonly NestedScrollingChildHelper _childHelper;
				/// <summary>
				/// Reused output buffers for DispatchNestedPreScroll; the helper fills them, but
				/// their contents are not read here.
				/// </summary>
				private readonly int[] _consumed;
				private readonly int[] _offsetInWindow;
				/// <summary>
				/// Last touch y in view coordinates, reset on Down and updated on every Move.
				/// </summary>
				private int _startY;

			/// <summary>
			/// Chains to the attrs constructor with null, which then supplies the platform's
			/// default web view style.
			/// </summary>
			public NestedWebView(Context context) : this(context, null)
			{
			}
			
			public NestedWebView(Context context, IAttributeSet attrs) : this(context, attrs, Android.Resource.Attribute.WebViewStyle)
			{
			}
			
			/// <summary>
			/// All public constructors reach this one, so the helper exists before any touch event,
			/// and nested scrolling starts enabled.
			/// </summary>
			public NestedWebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
			{
				_consumed = new int[2];
				_offsetInWindow = new int[2];
				_childHelper = new NestedScrollingChildHelper(this);
				_childHelper.NestedScrollingEnabled = true;
    	}

			public override bool HasNestedScrollingParent
				=> _childHelper.HasNestedScrollingParent;

			public override bool NestedScrollingEnabled
			{
				get => _childHelper.NestedScrollingEnabled;
				set => _childHelper.NestedScrollingEnabled = value;
			}
			
			public override bool DispatchNestedFling(float velocityX, float velocityY, bool consumed)
				=> _childHelper.DispatchNestedFling(velocityX, velocityY, consumed);
			
			public override bool DispatchNestedPreFling(float velocityX, float velocityY)
				=> _childHelper.DispatchNestedPreFling(velocityX, velocityY);
				
			public override bool DispatchNestedPreScroll(int dx, int dy, int[] consumed, int[] offsetInWindow)
				=> _childHelper.DispatchNestedPreScroll(dx, dy, consumed, offsetInWindow);
			
			public override bool DispatchNestedScroll(
				int dxConsumed, int dyConsumed, int dxUnconsumed, int dyUnconsumed, int[] offsetInWindow)
				=> _childHelper.DispatchNestedScroll(
					dxConsumed, dyConsumed, dxUnconsumed, dyUnconsumed, offsetInWindow);
			
			public override bool OnNestedFling(View target, float velocityX, float velocityY, bool consumed)
				=> base.OnNestedFling(target, velocityX, velocityY, consumed);
			
			public override bool OnNestedPreFling(View target, float velocityX, float velocityY)
				=> base.OnNestedPreFling(target, velocityX, velocityY);
				
			public override bool OnNestedPrePerformAccessibilityAction(View target, Android.Views.Accessibility.Action action, Bundle args)
				=> base.OnNestedPrePerformAccessibilityAction(target, action, args);
				
			public override void OnNestedPreScroll(View target, int dx, int dy, int[] consumed)
				=> base.OnNestedPreScroll(target, dx, dy, consumed);
			
			public override void OnNestedScroll(View target, int dxConsumed, int dyConsumed, int dxUnconsumed, int dyUnconsumed)
				=> base.OnNestedScroll(target, dxConsumed, dyConsumed, dxUnconsumed, dyUnconsumed);
			
			public override void OnNestedScrollAccepted(View child, View target, ScrollAxis axes)
				=> base.OnNestedScrollAccepted(child, target, axes);
			
			public override bool OnStartNestedScroll(View child, View target, ScrollAxis nestedScrollAxes)
				=> base.OnStartNestedScroll(child, target, nestedScrollAxes);
			
			public override void OnStopNestedScroll(View child)
				=> _childHelper.OnStopNestedScroll(child);
			
			public override bool OnTouchEvent(MotionEvent motionEvent)
			{
				var result = false;
				var y = (int)motionEvent.GetY();
				
				// Actions not listed here, such as secondary pointer events, are passed straight
				// to the WebView.
				switch(motionEvent.ActionMasked)
				{
					case MotionEventActions.Down:
						result = base.OnTouchEvent(motionEvent);
						
						_startY = y;
						
						// Asks the helper to find an ancestor that accepts vertical nested
						// scrolls; later dispatches go only to that parent.
						StartNestedScroll(ScrollAxis.Vertical);
						break;
						
					case MotionEventActions.Move:
						// Measured from the previous Move (or the Down point for the first Move).
						// Example: previous y=500 and Move at y=440 give deltaY 60.
						var deltaY = _startY - y;
						_startY = y;

						// True means the parent consumed part of the delta, so the event is
						// swallowed and the WebView does not see this move; otherwise the WebView
						// handles it normally.
						if (DispatchNestedPreScroll(0, deltaY, _consumed, _offsetInWindow))
						{
							return true;
						}
						else
						{
							return base.OnTouchEvent(motionEvent);
						}
					
					case MotionEventActions.Up:
					case MotionEventActions.Cancel:
						result = base.OnTouchEvent(motionEvent);
						// Ends the nested scroll after the WebView has handled the release, so the
						// parent expects no further deltas.
						StopNestedScroll();
						break;

					default:
						result = base.OnTouchEvent(motionEvent);
						break;
				}
				
				return result;
			}
			
			public override bool StartNestedScroll(ScrollAxis axes)
				=> _childHelper.StartNestedScroll((int)axes);
			
			public override void StopNestedScroll()
				=> _childHelper.StopNestedScroll();
    }
}
