/*
 * Web view that always reports itself as a text editor, so the input method framework treats it as
 * able to take soft keyboard input when focused.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Webkit;
using Android.Widget;

namespace Client.CustomComponents {
    public class FocusableWebView : WebView
	{
		public FocusableWebView(Context context) : base(context)
		{
		}

		public FocusableWebView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public FocusableWebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		public FocusableWebView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
		}

		/// <summary>
		/// Used by the runtime when it wraps an existing Java instance.
		/// </summary>
		protected FocusableWebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public override bool OnCheckIsTextEditor()
		{
			return true;
		}
	}
}
