/*
 * Wraps a native Objective-C class registered as "X509Certificate", so managed code can create one
 * from certificate bytes, a hostname and a port, and read those three values back. Selector and
 * class handles are looked up once into static fields and reused by every call. Each constructor
 * sets IsDirectBinding by comparing the runtime type's assembly with API.Messaging.this_assembly.
 * Every later message then goes either to the object's own Handle or, for a subclass defined in
 * another assembly, through SuperHandle.
 */
namespace Daldevel.FreeRDP
{
	using System;
	using System.ComponentModel;
	using Foundation;
	using ObjCRuntime;

	[Foundation.Register("X509Certificate", true)]
	public class X509Certificate : NSObject
	{
		private const string selData = "data";
		private const string selHostname = "hostname";
		private const string selInitWithData_Hostname_AndPort_ = "initWithData:hostname:andPort:";
		private const string selPort = "port";
		static readonly IntPtr selDataHandle = Selector.GetHandle(selData);
		static readonly IntPtr selHostnameHandle = Selector.GetHandle(selHostname);
		static readonly IntPtr selInitWithData_Hostname_AndPort_Handle = Selector.GetHandle(selInitWithData_Hostname_AndPort_);
		static readonly IntPtr selPortHandle = Selector.GetHandle(selPort);
		/// <summary>
		/// Returned by ClassHandle, so the runtime treats instances as this native class.
		/// </summary>
		static readonly IntPtr class_ptr = Class.GetHandle("X509Certificate");

		public override IntPtr ClassHandle { get { return class_ptr; } }
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export("init")]
		public X509Certificate() : base(NSObjectFlag.Empty)
		{
			// A plain X509Certificate gets true and sends init to itself; a subclass from another
			// assembly gets false and sends init to the superclass implementation.
			IsDirectBinding = GetType().Assembly == API.Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle(API.Messaging.IntPtr_objc_msgSend(this.Handle, Selector.GetHandle("init")), "init");
			} else {
				InitializeHandle(API.Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, Selector.GetHandle("init")), "init");
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public X509Certificate(NSObjectFlag t) : base(t)
		{
			// Only records the binding mode and sends no init message.
			IsDirectBinding = GetType().Assembly == API.Messaging.this_assembly;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public X509Certificate(IntPtr handle) : base(handle)
		{
			// Wraps an already existing native object without initialising it again.
			IsDirectBinding = GetType().Assembly == API.Messaging.this_assembly;
		}

		[Export("initWithData:hostname:andPort:")]
		public X509Certificate(NSData data, string hostname, Int32 port) : base(NSObjectFlag.Empty)
		{
			// Both null checks run before any native call, so a rejected argument never creates a
			// native object.
			if (data == null) {
				throw new ArgumentNullException(selData);
			}

			if (hostname == null) {
				throw new ArgumentNullException("hostname");
			}
			// The managed hostname is converted to a native string for the init call and released
			// once that call returns.
			var nsnewhostname = NSString.CreateNative(hostname);
			IsDirectBinding = GetType().Assembly == API.Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle(API.Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr_int(this.Handle, selInitWithData_Hostname_AndPort_Handle, data.Handle, nsnewhostname, port), selInitWithData_Hostname_AndPort_);
			} else {
				InitializeHandle(API.Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr_int(this.SuperHandle, selInitWithData_Hostname_AndPort_Handle, data.Handle, nsnewhostname, port), selInitWithData_Hostname_AndPort_);
			}
			NSString.ReleaseNative(nsnewhostname);

		}

		//
		// Properties
		//
		public virtual NSData Data {
			[Export(selData)]
			get {
				NSData ret;
				if (IsDirectBinding) {
					// Runtime.GetNSObject gives null when the native getter returns nil.
					ret = Runtime.GetNSObject<NSData>(API.Messaging.IntPtr_objc_msgSend(this.Handle, selDataHandle));
				} else {
					ret = Runtime.GetNSObject<NSData>(API.Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, selDataHandle));
				}
				return ret;
			}
		}

		public virtual string Hostname {
			[Export(selHostname)]
			get {
				if (IsDirectBinding) {
					// A nil native string becomes a null managed string.
					return NSString.FromHandle(API.Messaging.IntPtr_objc_msgSend(this.Handle, selHostnameHandle));
				} else {
					return NSString.FromHandle(API.Messaging.IntPtr_objc_msgSendSuper(this.SuperHandle, selHostnameHandle));
				}
			}
		}

		public virtual System.Int32 Port {
			[Export(selPort)]
			get {
				if (IsDirectBinding) {
					// The port comes back as a raw 32-bit int with no conversion.
					return API.Messaging.int_objc_msgSend(this.Handle, selPortHandle);
				} else {
					return API.Messaging.int_objc_msgSendSuper(this.SuperHandle, selPortHandle);
				}

			}
		}
	}
}
