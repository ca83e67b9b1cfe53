/*
 * P/Invoke declarations for the IOKit HID manager, plus property key names and option values for
 * use with them. A caller creates a manager, sets its device matching, opens it, copies its set of
 * devices and reads per-device properties such as vendor, product and country code. Results come
 * back as raw CoreFoundation pointers, such as a CFSet of devices and CFNumber property values.
 */
using Foundation;
using System.Runtime.InteropServices;
using System;

namespace Daldevel.RemoteConnections
{
    public class IOKit
    {
        public static readonly uint NoErr = 0;

        /// <summary>
        /// IOHIDDeviceGetProperty takes its key as a pointer, so these .NET strings must first be
        /// turned into CFString references.
        /// </summary>
        public static readonly string kIOHIDCountryCodeKey = "CountryCode";
        public static readonly uint kIOHIDOptionsTypeNone = 0x00;
        public static readonly string kIOHIDProductIDKey = "ProductID";
        public static readonly string kIOHIDVendorIDKey = "VendorID";

        [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit")]
        public static extern IntPtr IOHIDDeviceGetProperty(IntPtr device, IntPtr key);

        [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit")]
        public static extern IntPtr IOHIDManagerCopyDevices(IntPtr manager);

        [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit")]
        public static extern IntPtr IOHIDManagerCreate(IntPtr allocator, uint options);

        [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit")]
        public static extern uint IOHIDManagerOpen(IntPtr manager, uint options);

        [DllImport("/System/Library/Frameworks/IOKit.framework/IOKit")]
        public static extern void IOHIDManagerSetDeviceMatching(IntPtr manager, IntPtr matching);
    }
}
