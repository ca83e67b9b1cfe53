/*
 * Entry point that runs the AppKit application loop and, on any escaping exception, closes the
 * main window.
 */
using System;
using System.Diagnostics;
using AppKit;

namespace FreeRDPSandboxed
{
	class MainClass
	{
		static void Main (string[] args)
		{
			try {
				NSApplication.Init ();
				NSApplication.Main (args);
			} catch (Exception) {
				Process.GetCurrentProcess ().CloseMainWindow ();
			}
		}
	}
}
