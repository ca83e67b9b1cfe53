/*
 * Toggles beam sync through two private QuartzCore calls: DisableBeamSync sets a debug-option flag
 * and turns deferred updates off, while EnableBeamSync clears the debug options and turns deferred
 * updates on.
 */
using System.Runtime.InteropServices;

namespace Daldevel.RemoteConnections
{
    public class Quartz
    {
		/// <summary>
		/// Serves both as the cleared debug-option value and as the off argument.
		/// </summary>
		private const int kCGSDebugOptionNone = 0;

        [DllImport("/System/Library/Frameworks/QuartzCore.framework/QuartzCore", EntryPoint = "CGSDeferredUpdates")]
        private extern static void CGSDeferredUpdates(int parameter);

		[DllImport("/System/Library/Frameworks/QuartzCore.framework/QuartzCore", EntryPoint = "CGSSetDebugOptions")]
        private extern static void CGSSetDebugOptions(int parameter);

        public static void DisableBeamSync()
        {
            CGSSetDebugOptions(0x08000000);
            CGSDeferredUpdates(kCGSDebugOptionNone);
        }

        public static void EnableBeamSync()
        {
            CGSSetDebugOptions(kCGSDebugOptionNone);
            CGSDeferredUpdates(1);
        }
    }
}
