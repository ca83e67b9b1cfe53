/*
 * Exposes Objective-C callbacks from an RDP client session to C#: credential and
 * gateway-credential requests, certificate checks, connection, disconnection, errors, desktop
 * size, region updates, cursor creation and selection, clipboard text and channel messages. Each
 * selector name is kept as a string and resolved once into a handle in a static field. Each
 * exported method sends that handle to the native object, with its arguments converted to native
 * types. Every C# string argument becomes a temporary NSString handle before the send and is
 * released after it. IsDirectBinding, set in every constructor, decides whether a call goes to
 * this object or to its Objective-C superclass implementation.
 */
using System;
using System.ComponentModel;
using System.Timers;

using ObjCRuntime;
using Foundation;
using AppKit;
using CoreGraphics;

namespace Daldevel.FreeRDP.Wrapper
{
    [Register ("ModernRDMProtocol",false)]
    public partial class ModernRDMProtocol : NSObject
    {
        /// <summary>
        /// Each selector string must match, character for character, the Export name on the method
        /// that sends it, including one trailing colon per argument. If the two differ, the method
        /// sends a different selector from the one it is exported under.
        /// </summary>
        const string selOnAuthentication = "onAuthenticationWithUsername:withPassword:withDomain:";
        const string selOnClientConnected = "onClientConnected";
        const string selOnDefaultCursor = "onDefaultCursor";
        const string selOnDesktopSizeChanged = "onDesktopSizeChangedWithWidth:withHeight:";
        const string selOnDisconnectionCompleted = "onDisconnectionCompleted";
        const string selOnError = "onErrorWithCode:";
        const string selOnFreeCursor = "onFreeCursorWithId:";
        const string selOnGatewayAuthentication = "onGatewayAuthenticationWithUsername:withPassword:withDomain:";
        const string selOnJumpMessageReceived = "onJumpMessageReceivedWithChannelName:withData:";
        const string selOnNewCursor = "onNewCursorWithId:withData:withX:withY:withW:withH:withHotX:withHotY:";
        const string selOnRegionUpdated = "onRegionUpdatedWithX:withY:withWidth:withHeight:";
        const string selOnServerClipboard = "onServerClipboardWithText:";
        const string selOnSetCursor = "onSetCursorWithId:";
        const string selOnVerifyCertificate = "onVerifyCertificateWithSubject:withIssuer:withFingerprint:";
        const string selOnVerifyX509Certificate = "onVerifyX509CertificateWithData:withHostname:withPort:withFlags:";

        /// <summary>
        /// These are resolved once, when the class is first used, so each call sends a cached
        /// handle instead of looking up the selector again.
        /// </summary>
        static readonly IntPtr selOnAuthenticationHandle = Selector.GetHandle (selOnAuthentication);
        static readonly IntPtr selOnClientConnectedHandle = Selector.GetHandle (selOnClientConnected);
        static readonly IntPtr selOnDefaultCursorHandle = Selector.GetHandle (selOnDefaultCursor);
        static readonly IntPtr selOnDesktopSizeChangedHandle = Selector.GetHandle (selOnDesktopSizeChanged);
        static readonly IntPtr selOnDisconnectionCompletedHandle = Selector.GetHandle (selOnDisconnectionCompleted);
        static readonly IntPtr selOnErrorHandle = Selector.GetHandle (selOnError);
        static readonly IntPtr selOnFreeCursorHandle = Selector.GetHandle (selOnFreeCursor);
        static readonly IntPtr selOnGatewayAuthenticationHandle = Selector.GetHandle (selOnGatewayAuthentication);
        static readonly IntPtr selOnJumpMessageReceivedHandle = Selector.GetHandle (selOnJumpMessageReceived);
        static readonly IntPtr selOnNewCursorHandle = Selector.GetHandle (selOnNewCursor);
        static readonly IntPtr selOnRegionUpdatedHandle = Selector.GetHandle (selOnRegionUpdated);
        static readonly IntPtr selOnServerClipboardHandle = Selector.GetHandle (selOnServerClipboard);
        static readonly IntPtr selOnSetCursorHandle = Selector.GetHandle (selOnSetCursor);
        static readonly IntPtr selOnVerifyCertificateHandle = Selector.GetHandle (selOnVerifyCertificate);
        static readonly IntPtr selOnVerifyX509CertificateHandle = Selector.GetHandle (selOnVerifyX509Certificate);

        /// <summary>
        /// The class handle is looked up by name on the Objective-C runtime. ClassHandle returns it
        /// so that instances of this type are treated as that Objective-C class.
        /// </summary>
        [BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
        static readonly IntPtr class_ptr = Class.GetHandle ("ModernRDMProtocol");

        public override IntPtr ClassHandle
        {
            get { return class_ptr; }
        }

        [BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
        [EditorBrowsable (EditorBrowsableState.Advanced)]
        [Export ("init")]
        public ModernRDMProtocol () : base (NSObjectFlag.Empty)
        {
            // This is true only when the runtime type lives in the same assembly as API.Messaging.
            // A subclass declared in another assembly gets false, so every method below sends to
            // SuperHandle. The call then reaches the inherited Objective-C implementation rather
            // than calling back into the subclass's override.
            IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
            // The base constructor given NSObjectFlag.Empty does not send init, so this
            // constructor sends it and InitializeHandle adopts the pointer it returns. The init
            // selector is looked up here rather than cached like the callback selectors.
            IntPtr initSelector = Selector.GetHandle ("init");
            if (IsDirectBinding)
                InitializeHandle (API.Messaging.IntPtr_objc_msgSend (Handle, initSelector), "init");
            else
                InitializeHandle (API.Messaging.IntPtr_objc_msgSendSuper (SuperHandle, initSelector), "init");
        }

        /// <summary>
        /// Only IsDirectBinding is set here; native initialization is left to the caller.
        /// </summary>
        [BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
        [EditorBrowsable (EditorBrowsableState.Advanced)]
        public ModernRDMProtocol (NSObjectFlag t) : base (t)
        {
            IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
        }

        /// <summary>
        /// Wraps an already existing native instance, given by its pointer, without sending init.
        /// </summary>
        [BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
        [EditorBrowsable (EditorBrowsableState.Advanced)]
        public ModernRDMProtocol (IntPtr handle) : base (handle)
        {
            IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
        }

        [Export ("onAuthenticationWithUsername:withPassword:withDomain:")]
        [BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
        public virtual NSDictionary OnAuthentication (string username, string password, string domain)
        {
            // Each CreateNative result is a temporary native string owned by this method and
            // released only after the send returns. The native side must therefore retain or copy
            // any string it keeps.
            IntPtr nsUsername = NSString.CreateNative (username);
            IntPtr nsPassword = NSString.CreateNative (password);
            IntPtr nsDomain = NSString.CreateNative (domain);
            IntPtr resultHandle = IsDirectBinding
                ? API.Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr (Handle, selOnAuthenticationHandle, nsUsername, nsPassword, nsDomain)
                : API.Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (SuperHandle, selOnAuthenticationHandle, nsUsername, nsPassword, nsDomain);
            // The returned pointer is wrapped as a managed NSDictionary before the strings are
            // released. A null pointer gives a null result.
            NSDictionary result = Runtime.GetNSObject<NSDictionary> (resultHandle);
            NSString.ReleaseNative (nsUsername);
            NSString.ReleaseNative (nsPassword);
            NSString.ReleaseNative (nsDomain);
            return result;
        }

        /// <summary>
        /// This callback takes no arguments and returns nothing, so it only forwards the selector;
        /// OnDefaultCursor and OnDisconnectionCompleted follow the same pattern.
        /// </summary>
        [Export ("onClientConnected")]
        [BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
        public virtual void OnClientConnected ()
        {
            if (IsDirectBinding)
                API.Messaging.void_objc_msgSend (Handle, selOnClientConnectedHandle);
            else
                API.Messaging.void_objc_msgSendSuper (SuperHandle, selOnClientConnectedHandle);
        }

        [Export ("onDefaultCursor")]
        [BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
        public virtual void OnDefaultCursor ()
        {
            if (IsDirectBinding)
                API.Messaging.void_objc_msgSend (Handle, selOnDefaultCursorHandle);
            else
                API.Messaging.void_objc_msgSendSuper (SuperHandle, selOnDefaultCursorHandle);
        }

        /// <summary>
        /// Width and height pass through unchanged as two C ints, with no scaling or validation.
        /// For example, 1920 and 1080 reach the native method as 1920 and 1080.
        /// </summary>
        [Export ("onDesktopSizeChangedWithWidth:withHeight:")]
        [BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
        public virtual void OnDesktopSizeChanged (int width, int height)
        {
            if (IsDirectBinding)
                API.Messaging.void_objc_msgSend_int_int (Handle, selOnDesktopSizeChangedHandle, width, height);
            else
                API.Messaging.void_objc_msgSendSuper_int_int (SuperHandle, selOnDesktopSizeChangedHandle, width, height);
        }

        [Export ("onDisconnectionCompleted")]
        [BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
        public virtual void OnDisconnectionCompleted ()
        {
            if (IsDirectBinding)
                API.Messaging.void_objc_msgSend (Handle, selOnDisconnectionCompletedHandle);
            else
                API.Messaging.void_objc_msgSendSuper (SuperHandle, selOnDisconnectionCompletedHandle);
        }

        /// <summary>
        /// The code is forwarded as a plain int, with no mapping to a managed exception or enum.
        /// </summary>
        [Export ("onErrorWithCode:")]
        [BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
        public virtual void OnError (int code)
        {
            if (IsDirectBinding)
                API.Messaging.void_objc_msgSend_int (Handle, selOnErrorHandle, code);
            else
                API.Messaging.void_objc_msgSendSuper_int (SuperHandle, selOnErrorHandle, code);
        }

        /// <summary>
        /// Returns the native 64-bit result directly. The id is the same kind of unsigned 32-bit
        /// value taken by OnNewCursor and OnSetCursor.
        /// </summary>
        [Export ("onFreeCursorWithId:")]
        [BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
        public virtual long OnFreeCursor (uint id)
        {
            return IsDirectBinding
                ? API.Messaging.Int64_objc_msgSend_UInt32 (Handle, selOnFreeCursorHandle, id)
                : API.Messaging.Int64_objc_msgSendSuper_UInt32 (SuperHandle, selOnFreeCursorHandle, id);
        }

        /// <summary>
        /// Follows the same flow as OnAuthentication but sends the gateway selector, so the two
        /// credential requests reach separate native handlers.
        /// </summary>
        [Export ("onGatewayAuthenticationWithUsername:withPassword:withDomain:")]
        [BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
        public virtual NSDictionary OnGatewayAuthentication (string username, string password, string domain)
        {
            IntPtr nsUsername = NSString.CreateNative (username);
            IntPtr nsPassword = NSString.CreateNative (password);
            IntPtr nsDomain = NSString.CreateNative (domain);
            IntPtr resultHandle = IsDirectBinding
                ? API.Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr (Handle, selOnGatewayAuthenticationHandle, nsUsername, nsPassword, nsDomain)
                : API.Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (SuperHandle, selOnGatewayAuthenticationHandle, nsUsername, nsPassword, nsDomain);
            NSDictionary result = Runtime.GetNSObject<NSDictionary> (resultHandle);
            NSString.ReleaseNative (nsUsername);
            NSString.ReleaseNative (nsPassword);
            NSString.ReleaseNative (nsDomain);
            return result;
        }

        /// <summary>
        /// Both strings are converted before the send and released after it; nothing is returned.
        /// </summary>
        [Export ("onJumpMessageReceivedWithChannelName:withData:")]
        [BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
        public virtual void OnJumpMessageReceived (string channelName, string data)
        {
            IntPtr nsChannelName = NSString.CreateNative (channelName);
            IntPtr nsData = NSString.CreateNative (data);
            if (IsDirectBinding)
                API.Messaging.void_objc_msgSend_IntPtr_IntPtr (Handle, selOnJumpMessageReceivedHandle, nsChannelName, nsData);
            else
                API.Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (SuperHandle, selOnJumpMessageReceivedHandle, nsChannelName, nsData);
            NSString.ReleaseNative (nsChannelName);
            NSString.ReleaseNative (nsData);
        }

        /// <summary>
        /// All eight arguments are passed by value in selector order: the 32-bit id, the 64-bit
        /// data value, then position, size and hotspot as ints. The Export name lists them in the
        /// same order, so reordering the parameters requires changing both.
        /// </summary>
        [Export ("onNewCursorWithId:withData:withX:withY:withW:withH:withHotX:withHotY:")]
        [BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
        public virtual void OnNewCursor (uint id, long data, int x, int y, int w, int h, int hotX, int hotY)
        {
            if (IsDirectBinding)
                API.Messaging.void_objc_msgSend_UInt32_Int64_int_int_int_int_int_int (Handle, selOnNewCursorHandle, id, data, x, y, w, h, hotX, hotY);
            else
                API.Messaging.void_objc_msgSendSuper_UInt32_Int64_int_int_int_int_int_int (SuperHandle, selOnNewCursorHandle, id, data, x, y, w, h, hotX, hotY);
        }

        /// <summary>
        /// Forwards the rectangle's four ints unchanged. No clipping against the size reported
        /// through OnDesktopSizeChanged happens here.
        /// </summary>
        [Export ("onRegionUpdatedWithX:withY:withWidth:withHeight:")]
        [BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
        public virtual void OnRegionUpdated (int x, int y, int width, int height)
        {
            if (IsDirectBinding)
                API.Messaging.void_objc_msgSend_int_int_int_int (Handle, selOnRegionUpdatedHandle, x, y, width, height);
            else
                API.Messaging.void_objc_msgSendSuper_int_int_int_int (SuperHandle, selOnRegionUpdatedHandle, x, y, width, height);
        }

        [Export ("onServerClipboardWithText:")]
        [BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
        public virtual void OnServerClipboard (string text)
        {
            // The clipboard text becomes a temporary NSString, released after the send returns.
            IntPtr nsText = NSString.CreateNative (text);
            if (IsDirectBinding)
                API.Messaging.void_objc_msgSend_IntPtr (Handle, selOnServerClipboardHandle, nsText);
            else
                API.Messaging.void_objc_msgSendSuper_IntPtr (SuperHandle, selOnServerClipboardHandle, nsText);
            NSString.ReleaseNative (nsText);
        }

        /// <summary>
        /// Selects a cursor by the same unsigned id passed to OnNewCursor and OnFreeCursor.
        /// </summary>
        [Export ("onSetCursorWithId:")]
        [BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
        public virtual void OnSetCursor (uint id)
        {
            if (IsDirectBinding)
                API.Messaging.void_objc_msgSend_UInt32 (Handle, selOnSetCursorHandle, id);
            else
                API.Messaging.void_objc_msgSendSuper_UInt32 (SuperHandle, selOnSetCursorHandle, id);
        }

        /// <summary>
        /// Returns the native side's bool verdict on the subject, issuer and fingerprint. The three
        /// temporary strings are released after the result is read and before it is returned.
        /// </summary>
        [Export ("onVerifyCertificateWithSubject:withIssuer:withFingerprint:")]
        [BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
        public virtual bool OnVerifyCertificate (string subject, string issuer, string fingerprint)
        {
            IntPtr nsSubject = NSString.CreateNative (subject);
            IntPtr nsIssuer = NSString.CreateNative (issuer);
            IntPtr nsFingerprint = NSString.CreateNative (fingerprint);
            bool accepted = IsDirectBinding
                ? API.Messaging.bool_objc_msgSend_IntPtr_IntPtr_IntPtr (Handle, selOnVerifyCertificateHandle, nsSubject, nsIssuer, nsFingerprint)
                : API.Messaging.bool_objc_msgSendSuper_IntPtr_IntPtr_IntPtr (SuperHandle, selOnVerifyCertificateHandle, nsSubject, nsIssuer, nsFingerprint);
            NSString.ReleaseNative (nsSubject);
            NSString.ReleaseNative (nsIssuer);
            NSString.ReleaseNative (nsFingerprint);
            return accepted;
        }

        /// <summary>
        /// Unlike OnVerifyCertificate, this returns an int rather than a bool, and it passes port
        /// and flags as a native int and an unsigned int alongside the two strings. The native
        /// value is returned unchanged.
        /// </summary>
        [Export ("onVerifyX509CertificateWithData:withHostname:withPort:withFlags:")]
        [BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
        public virtual int OnVerifyX509Certificate (string data, string hostname, int port, uint flags)
        {
            IntPtr nsData = NSString.CreateNative (data);
            IntPtr nsHostname = NSString.CreateNative (hostname);
            int verdict = IsDirectBinding
                ? API.Messaging.int_objc_msgSend_IntPtr_IntPtr_int_UInt32 (Handle, selOnVerifyX509CertificateHandle, nsData, nsHostname, port, flags)
                : API.Messaging.int_objc_msgSendSuper_IntPtr_IntPtr_int_UInt32 (SuperHandle, selOnVerifyX509CertificateHandle, nsData, nsHostname, port, flags);
            NSString.ReleaseNative (nsData);
            NSString.ReleaseNative (nsHostname);
            return verdict;
        }
    }
}
