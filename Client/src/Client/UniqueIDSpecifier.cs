/*
 * Creates a native NSUniqueIDSpecifier through the Objective-C runtime: field initializers look up
 * the class and selectors, and the constructor sends alloc and then the init message with the
 * class description, container specifier, key and unique ID handles. ManagedObject exposes the
 * stored pointer.
 */
using System;
using Foundation;
using ObjCRuntime;
using Daldevel.Messaging;
using Daldevel.RemoteDesktopManager.Services;

namespace Client
{
    public class UniqueIDSpecifier
    {
        private readonly IntPtr _ptrManager;

        /// <summary>
        /// Each read wraps the stored pointer in a new NSObject rather than returning a cached one.
        /// </summary>
        public NSObject ManagedObject => new NSObject(_ptrManager);

        private readonly IntPtr _selectorHandle = Selector.GetHandle("alloc");
        private readonly IntPtr _class = Class.GetHandle("NSUniqueIDSpecifier");
        private readonly IntPtr _selectorInstanceHandle = Selector.GetHandle("initWithContainerClassDescription:containerSpecifier:key:uniqueID:");

        public UniqueIDSpecifier(NSObject classDescription, NSObject containerSpecifier, string key, string uniqueID)
        {
            // A null description or container is passed as a zero handle; a null key or ID throws
            // before any native object is allocated.
            var classDescriptionHandle = classDescription?.Handle ?? IntPtr.Zero;
            var containerSpecifierHandle = containerSpecifier?.Handle ?? IntPtr.Zero;
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            var nsKey = new NSString(key);
            var keyHandle = nsKey.Handle;
            if (uniqueID == null)
            {
                throw new ArgumentNullException("uniqueID");
            }

            var nsUniqueId = new NSString(uniqueID);
            var uniqueIdHandle = nsUniqueId.Handle;

            _ptrManager = Messaging.IntPtr_objc_msgSend(_class, _selectorHandle);
            Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr(_ptrManager, _selectorInstanceHandle, classDescriptionHandle, containerSpecifierHandle, keyHandle, uniqueIdHandle);
        }
    }
}
