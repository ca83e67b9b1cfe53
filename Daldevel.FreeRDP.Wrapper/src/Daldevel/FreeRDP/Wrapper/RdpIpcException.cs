/*
 * Wraps an NSException in a managed exception whose Message and StackTrace report the native name,
 * reason and call stack.
 */
using System;
using System.Linq;
using System.Timers;

using ObjCRuntime;
using Foundation;
using AppKit;
using CoreGraphics;

namespace Daldevel.FreeRDP.Wrapper
{
	public class RdpIpcException : Exception
	{
		readonly NSException nativeException;

		public RdpIpcException(NSException nativeException)
		{
			// This field is not null-checked, yet Message and StackTrace dereference it.
			this.nativeException = nativeException;
		}

		public override String Message
		{
            get
            {
                return String.Format("{0}: {1}", nativeException.Name, nativeException.Reason);
            }
		}

		public String NativeStacktrace
		{
            get
            {
				// A null or empty symbol array yields an empty string, so StackTrace then ends
				// with the bare header.
				if(nativeException.CallStackSymbols == null || nativeException.CallStackSymbols.Length < 1)
                {
                    return String.Empty;
				}
				return String.Join("\n", nativeException.CallStackSymbols);
			}
		}

		public override string StackTrace
		{
            get
            {
                return base.StackTrace + "\n\n\nNative stacktrace:\n\n" + NativeStacktrace;
            }
		}
	}
}
