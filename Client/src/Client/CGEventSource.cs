/*
 * Binds the CoreGraphics function that returns the seconds since the last event of a given type,
 * for a given event source state.
 */
using CoreGraphics;
using System.Runtime.InteropServices;
using AppKit;

namespace Client
{
	// https://developer.apple.com/documentation/coregraphics/1455474-cgeventsourceseconds
	internal class CGEventSource
	{
		[DllImport ( "/System/Library/Frameworks/ApplicationServices.framework/Versions/A/Frameworks/CoreGraphics.framework/CoreGraphics" )]
		public extern static double CGEventSourceSecondsSinceLastEventType ( int sourceStateId, int eventType );
	}
}
