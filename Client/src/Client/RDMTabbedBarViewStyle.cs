/*
 * Holds the fixed set of style names, as NSString values, that a tabbed bar view can be given.
 */
using AppKit;
using Foundation;
using ObjCRuntime;
using CoreGraphics;

namespace Client
{
    public static class RDMTabbedBarViewStyle
    {
        /// <summary>
        /// Each value is created once, when the class is first used, and the same instance is
        /// shared after that.
        /// </summary>
        public static readonly NSString Adium = new NSString("Adium");
        public static readonly NSString Aqua = new NSString("Aqua");
        public static readonly NSString Card = new NSString("Card");
        public static readonly NSString LiveChat = new NSString("LiveChat");
        public static readonly NSString Metal = new NSString("Metal");
        public static readonly NSString Unified = new NSString("Unified");
        public static readonly NSString Safari = new NSString("Safari");
        public static readonly NSString Yosemite = new NSString("Yosemite");
    }
}
