/*
 * Registers a DevOSAScriptView subclass with the Objective-C runtime under its own name.
 */
using AppKit;
using Daldevel.NativeHelper;
using Foundation;
using System;

namespace Client.Controls
{
	[Register("RDMOSAScriptView")]
	public class RDMOSAScriptView : DevOSAScriptView
	{
		/// <summary>
		/// This handle constructor lets the runtime wrap an existing native instance.
		/// </summary>
		public RDMOSAScriptView(IntPtr handle) : base(handle)
		{

		}
	}
}
