/*
 * Extension and static helpers that reach AppKit members through raw Objective-C messaging. A
 * table view style is set through key-value coding. A system symbol image is fetched by sending a
 * two-argument class message to NSImage. The NSImage class handle and the selector are looked up
 * once, in static fields, and reused by every call.
 */
using System;

using AppKit;
using Foundation;
using ObjCRuntime;

namespace Client
{
	public static class BigSurHelper
	{
		static IntPtr s_imageClassHandle = Class.GetHandle(typeof(NSImage));
		static Selector s_systemSymbolSelector = new Selector("");

		public static void SetStyle(this NSTableView tableView, NSTableViewStyle style)
		{
			// The enum's numeric value is boxed as an NSNumber because key-value coding accepts
			// only object values.
			tableView.SetValueForKey(NSNumber.FromInt64((long)style), new NSString(""));
		}

		/// <summary>The system symbol without an accessibility description.</summary>
		public static NSImage GetSystemSymbol(string symbolName) => GetSystemSymbol(symbolName, null);

		public static NSImage GetSystemSymbol(string symbolName, string accessibilityDescription)
		{
			// An empty name is rejected the same way as a null one, with ArgumentNullException.
			if (string.IsNullOrEmpty(symbolName))
			{
				throw new ArgumentNullException("");
			}

			var classHandle = s_imageClassHandle;
			var selectorHandle = s_systemSymbolSelector.Handle;
			var nameHandle = new NSString(symbolName).Handle;
			// A null description is passed as a nil pointer rather than as an NSString.
			var descriptionHandle = accessibilityDescription != null ? new NSString(accessibilityDescription).Handle : IntPtr.Zero;

			var result = Daldevel.Messaging.Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr(classHandle, selectorHandle, nameHandle, descriptionHandle);
			// A nil reply from the runtime is returned as null instead of being wrapped.
			if (result != IntPtr.Zero)
			{
				return Runtime.GetNSObject(result) as NSImage;
			}

			return null;
		}
	}
}
