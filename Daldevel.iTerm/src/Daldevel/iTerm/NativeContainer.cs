/*
 * Wraps a native view controller produced by a caller-supplied factory, exposes its view, and
 * forwards connect and input calls to it. It can also send arbitrary parameterless Objective-C
 * messages to the controller, after checking that the controller responds to them. Native code
 * holding this object can report status by sending the exported sessionStatusChanged: selector,
 * which updates SessionStatus and raises SessionStatusChanged only on an actual change. Disposing
 * sends disconnect while still connected, then disposes the native controller.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;
using API;

namespace Daldevel.iTerm {
    public class NativeContainer : NSObject {
        /// <summary>
        /// Created once and reused by every Disconnect call, including the one made from Dispose.
        /// </summary>
        static Selector selDisconnect = new Selector("disconnect");

        public event EventHandler SessionStatusChanged;

        /// <summary>
        /// Starts as Disconnected, so the first Connected report raises the event but an initial
        /// Disconnected report does not.
        /// </summary>
        SessionStatus sessionStatus = SessionStatus.Disconnected;

        /// <summary>
        /// The as-cast yields null when the controller is not an NSObject; the constructor rejects
        /// that case, so the send methods can dereference this property without checks.
        /// </summary>
        NSObject NativeObject {
            get {
                return nativeViewController as NSObject;
            }
        }

        protected INativeViewController NativeViewController {
            get {
                return nativeViewController;
            }
        }

        INativeViewController nativeViewController;

        public SessionStatus SessionStatus {
            get {
                return sessionStatus;
            }

            set {
                // Fires only on a real transition: Disconnected to Connected raises the event
                // once, and a repeated Connected report does nothing.
                if (sessionStatus != value) {
                    sessionStatus = value;

                    if (SessionStatusChanged != null)
                        SessionStatusChanged(this, EventArgs.Empty);
                }
            }
        }

        public NSView SessionView {
            get {
                return nativeViewController.NativeView;
            }
        }

        public NativeContainer(Func<NSObject, NSDictionary, INativeViewController> funcCreateNativeViewController) : this(funcCreateNativeViewController, null) {
        }

        /// <summary>
        /// settings may be null, which is what the one-argument constructor passes. The factory
        /// receives this container as its first argument. A null factory result also reaches the
        /// throw below, because an as-cast of null is null.
        /// </summary>
        public NativeContainer(Func<NSObject, NSDictionary, INativeViewController> funcCreateNativeViewController, NSDictionary settings) {
            nativeViewController = funcCreateNativeViewController(this, settings);

            if (NativeObject == null) {
                throw new Exception("Native object could not be cast to NSObject");
            }
        }

        public void Connect(NSDictionary options) {
            nativeViewController.Connect(options);
        }

        /// <summary>
        /// When the status is not Connected this does nothing. It never changes SessionStatus
        /// itself; the status changes only through the setter, for example when native code sends
        /// sessionStatusChanged:.
        /// </summary>
        public void Disconnect() {
            if (sessionStatus == SessionStatus.Connected) {
                SendMessage(selDisconnect);
            }
        }

        public void Focus() {
            var selector = new Selector("focus");
            SendMessage(selector);
        }

        public void SendInput(NSData data) {
            nativeViewController.SendInput(data);
        }

        public void SendMessage(string selectorName) {
            var selector = new Selector(selectorName);
            SendMessage(selector);
        }

        /// <summary>
        /// An unimplemented selector is logged to the console and ignored instead of being sent,
        /// which would fail on the native side.
        /// </summary>
        public void SendMessage(Selector selector) {
            if (!NativeObject.RespondsToSelector(selector)) {
                Console.WriteLine("Native object does not implement selector: {0}", selector.Name);
                return;
            }

            Daldevel.Messaging.Messaging.void_objc_msgSend(NativeObject.Handle, selector.Handle);
        }

        public bool SendMessageBool(string selectorName) {
            var selector = new Selector(selectorName);
            return SendMessageBool(selector);
        }

        /// <summary>
        /// Returns false both when the selector is not implemented and when the native method
        /// returns NO, so callers cannot tell these cases apart.
        /// </summary>
        public bool SendMessageBool(Selector selector) {
            if (!NativeObject.RespondsToSelector(selector)) {
                System.Console.WriteLine("Native object does not implement selector: {0}", selector.Name);
                return false;
            }

            return Daldevel.Messaging.Messaging.bool_objc_msgSend(NativeObject.Handle, selector.Handle);
        }

        public T SendMessage<T>(string selectorName) where T : NSObject {
            var selector = new Selector(selectorName);
            return this.SendMessage<T>(selector);
        }

        /// <summary>
        /// Returns default(T), which is null for these reference types, when the selector is
        /// missing. Otherwise the raw pointer that comes back is wrapped as T.
        /// </summary>
        public T SendMessage<T>(Selector selector) where T : NSObject {
            if (!NativeObject.RespondsToSelector(selector)) {
                Console.WriteLine("Native object does not implement selector: {0}", selector.Name);
                return default(T);
            }

            var result = API.Messaging.IntPtr_objc_msgSend(NativeObject.Handle, selector.Handle);

            return Runtime.GetNSObject<T>(result);
        }

        /// <summary>
        /// Disconnect runs before the native object is disposed, so the disconnect message still
        /// reaches a live object. Both steps happen only on explicit disposal, never on the
        /// finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                Disconnect();

                if (NativeObject != null) {
                    NativeObject.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The NSNumber is cast straight to the enum, so 0 becomes Connected and 1 becomes
        /// Disconnected. Assigning through the property makes the change event fire.
        /// </summary>
        [Export("sessionStatusChanged:")]
        private void SessionStatusChangedInternal(NSNumber sessionStatus) {
            this.SessionStatus = (SessionStatus)sessionStatus.Int32Value;
        }
    }
}
