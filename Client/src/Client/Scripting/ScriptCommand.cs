using System;
using Foundation;
using ObjCRuntime;

namespace Client.Scripting
{
	/// <summary>
	/// The Cocoa scripting command an Export handler receives: its arguments and the objects it is
	/// sent to, read from the native NSScriptCommand. A null command leaves both null.
	/// </summary>
	internal class ScriptCommand
	{
		public ScriptCommand(NSObject command)
		{
			if (command == null || command.Handle == IntPtr.Zero)
			{
				return;
			}

			Arguments = Runtime.GetNSObject<NSDictionary>(Daldevel.Messaging.Messaging.IntPtr_objc_msgSend(command.Handle, new Selector("arguments").Handle));
			EvaluatedReceivers = Runtime.GetNSObject(Daldevel.Messaging.Messaging.IntPtr_objc_msgSend(command.Handle, new Selector("evaluatedReceivers").Handle));
		}

		public NSDictionary Arguments { get; }

		public NSObject EvaluatedReceivers { get; }
	}
}
