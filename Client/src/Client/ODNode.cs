/*
 * Binds the Objective-C ODNode class by hand, sending messages through the project's objc_msgSend
 * helpers. GetNode creates a node from an ODSession and a node type, and
 * SetCredentialsWithRecordType sets credentials on an existing node. Both pass a native NSError**
 * slot and turn whatever the native side wrote there into a managed NSError.
 */
using System;
using Foundation;
using ObjCRuntime;
using System.Runtime.InteropServices;

namespace Client
{
	[Register("ODNode")]
	public class ODNode : NSObject
	{
		/// <summary>
		/// Selectors are built once and reused, and their strings must match the native method
		/// names exactly.
		/// </summary>
		static readonly Selector selNodeName = new Selector(("nodeName"));
		static readonly Selector selNodeWithSessionTypeError = new Selector(("nodeWithSession:type:error:"));
		static readonly Selector selSetCredentialsWithRecordTypeRecordNamePasswordError = new Selector(("setCredentialsWithRecordType:recordName:password:error:"));

		public ODNode(IntPtr handle) : base(handle)
		{
		}

		public NSString NodeName
		{
			// note: - (NSString *)nodeName;
			[Export("nodeName")]
			get
			{
				return (NSString)Runtime.GetNSObject(global::Daldevel.Messaging.Messaging.IntPtr_objc_msgSend(this.Handle, ODNode.selNodeName.Handle));
			}
		}

		// note: + (instancetype)nodeWithSession:(ODSession*)session type:(ODNodeType)type error:(NSError**)error;
		[Export("nodeWithSession:type:error:")]
		public static ODNode GetNode(ODSession session, ODNodeType type, out NSError error)
		{
			var p1 = Class.GetHandleIntrinsic("ODNode");
			// A pointer-sized native slot acts as the NSError** argument, and it is zeroed first
			// so an untouched slot reads back as no error.
			var error_ptr = Marshal.AllocHGlobal(IntPtr.Size);
			Marshal.WriteIntPtr(error_ptr, IntPtr.Zero);
			// The class handle is the receiver because this is a class method, and the node type
			// enum goes across as an int.
			var ret = (ODNode)Runtime.GetNSObject(global::Daldevel.Messaging.Messaging.IntPtr_objc_msgSend_IntPtr_int_IntPtr(p1, ODNode.selNodeWithSessionTypeError.Handle, session.Handle, (int)type, error_ptr));

			var rerror = Marshal.ReadIntPtr(error_ptr);
			// A zero pointer becomes a null error, and the slot is freed only after it has been
			// read.
			error = rerror == IntPtr.Zero ? null : (NSError)Runtime.GetNSObject(rerror);
			Marshal.FreeHGlobal(error_ptr);
			return ret;
		}

		// note: - (BOOL)setCredentialsWithRecordType:(NSString*)type recordName:(NSString*)recordName password:(NSString*)password error:(NSError**)error;
		[Export("setCredentialsWithRecordType:recordName:password:error:")]
		public bool SetCredentialsWithRecordType(NSString type, NSString recordName, NSString password, out NSError error)
		{
			var error_ptr = Marshal.AllocHGlobal(IntPtr.Size);
			Marshal.WriteIntPtr(error_ptr, IntPtr.Zero);
			// Uses the same error-slot pattern as GetNode; type, recordName and password must be
			// non-null because their Handle is read directly.
			var ret = global::Daldevel.Messaging.Messaging.bool_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr(this.Handle, ODNode.selSetCredentialsWithRecordTypeRecordNamePasswordError.Handle, type.Handle, recordName.Handle, password.Handle, error_ptr);

			var rerror = Marshal.ReadIntPtr(error_ptr);
			error = rerror == IntPtr.Zero ? null : (NSError)Runtime.GetNSObject(rerror);
			Marshal.FreeHGlobal(error_ptr);
			return ret;
		}
	}
}
