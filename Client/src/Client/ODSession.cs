/*
 * Minimal binding for the Objective-C ODSession class that exposes only its default session, which
 * is fetched by sending defaultSession to the class object each time the property is read.
 */
using System;
using Foundation;
using ObjCRuntime;

namespace Client
{
	[Register("ODSession")]
	public class ODSession : NSObject
	{
		static readonly Selector selDefaultSession = new Selector(("defaultSession"));

		public ODSession(IntPtr handle) : base(handle)
		{
		}

		// note: + (instancetype)defaultSession;
		public static ODSession DefaultSession
		{
			[Export("defaultSession")]
			get
			{
				return (ODSession)Runtime.GetNSObject(global::Daldevel.Messaging.Messaging.IntPtr_objc_msgSend(Class.GetHandleIntrinsic("ODSession"), ODSession.selDefaultSession.Handle));
			}
		}
	}
}
