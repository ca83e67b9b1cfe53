using System;
using System.ComponentModel;
using Foundation;
using ObjCRuntime;

namespace Daldevel.FreeRDP
{
	/// <summary>
	/// The native ServerDrive class, passed to MRDPViewController.AddServerDrive by its handle.
	/// </summary>
	[Register ("ServerDrive", true)]
	public class ServerDrive : NSObject
	{
		static readonly IntPtr class_ptr = Class.GetHandle ("ServerDrive");

		public override IntPtr ClassHandle { get { return class_ptr; } }

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected ServerDrive (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == global::Daldevel.FreeRDP.API.Messaging.this_assembly;
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected internal ServerDrive (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == global::Daldevel.FreeRDP.API.Messaging.this_assembly;
		}
	}
}
