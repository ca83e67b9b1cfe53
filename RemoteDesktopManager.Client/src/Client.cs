/*
 * Starts the macOS client. Main applies key=value arguments as environment variables, installs a
 * crash handler, and creates the custom application object and a document controller. It then
 * hands the filtered arguments to a new AppDelegate and runs Startup for this client type. Client
 * itself supplies the application descriptor, client identifier and service registration, plus
 * DoEvents for pumping one event at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Foundation;
using AppKit;
using ObjCRuntime;

using Daldevel.Messaging;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Client.Scripting;
using Metadata;

namespace RemoteDesktopManager
{
    public class Client : global::Client.BaseMacClient
	{
		[DllImport("libc")]
		public static extern IntPtr getenv(string e);

		[DllImport("libc")]
		public static extern int setenv(string e, string v, int o);

		/// <summary>
		/// One descriptor per client, returned by ApplicationDescriptor.
		/// </summary>
		RemoteDesktopManagerDescriptor _ApplicationDescriptor = new RemoteDesktopManagerDescriptor();

		public Client()
		{	
		}

		/// <summary>
		/// Looks up the named image on every access.
		/// </summary>
		public static NSImage Placeholder { get{ return NSImage.ImageNamed( EmbeddedStrings.ReadString(426) ); } }

		public override Daldevel.RemoteDesktopManager.ApplicationDescriptor ApplicationDescriptor
		{
			get {
				return _ApplicationDescriptor;
			}
		}
		
		public override string ClientID
		{
			get { return EmbeddedStrings.ReadString(441); }
		}

		public static void DoEvents( bool modal )
		{
			// The pool releases autoreleased objects created while handling the event.
			using (new NSAutoreleasePool())
			{
				// With DistantPast as the deadline, NextEvent does not wait: it dequeues one
				// pending event of any type or returns null.
				AppKit.NSEvent nsEvent = NSApplication.SharedApplication.NextEvent((NSEventMask)ulong.MaxValue, NSDate.DistantPast, NSRunLoopMode.Default, true);
				if (nsEvent != null)
				{
					// In modal mode, an event for a window other than the key window has already
					// been dequeued, so it is dropped.
					if (modal == true && nsEvent.Window != NSApplication.SharedApplication.KeyWindow)
					{
						// ignore event from other windows for modal dialogs
					}
					else
					{
						NSApplication.SharedApplication.SendEvent(nsEvent);
						NSApplication.SharedApplication.UpdateWindows();
					}
				}
			}
		}

		protected override void OnRegisterServices()
		{
			// Library services, then client services, register before the base class registration.
			Daldevel.RemoteDesktopManager.Services.ServiceInitializer.Initialize();
			global::Client.ServiceInitializer.Initialize();
            base.OnRegisterServices();
        }

		private static string[] GetUserArguments(string[] args)
		{
			// Arguments starting with an embedded prefix are removed; key=value arguments already
			// applied to the environment stay in the list.
			IEnumerable<string> argumentsExceptTheConsoleExePath = args.Where(arg => !arg.StartsWith(EmbeddedStrings.ReadString(549)));
			return argumentsExceptTheConsoleExePath.ToArray();
		}

		private static void Main( string[] args)
		{
			foreach (string kv in args)
			{
				// Each argument with exactly one '=' becomes an environment variable, overwriting
				// any existing value: A=B sets A to B, A= sets A to empty, and A=B=C is skipped.
				string[] array = kv.Split('=');
				if (array.Count() == 2)
				{
					setenv(array[0], array[1], 1);
				}
			}

            System.Web.Util.HttpEncoder.Current = System.Web.Util.HttpEncoder.Default;

            AppDomain.CurrentDomain.UnhandledException += (sender, e) => { HandleUnhandledException((Exception)e.ExceptionObject); };

            NSApplication.Init();

			//Mandatory
			IntPtr cls = Class.GetHandle( typeof( RDMApplication ) );
		    Selector sharedApplicationSelector = new Selector(EmbeddedStrings.ReadString(514));
            // Wraps the shared application instance obtained by sending an embedded selector to
            // the RDMApplication class.
            new RDMApplication( Daldevel.Messaging.Messaging.IntPtr_objc_msgSend( cls, sharedApplicationSelector.Handle ) );

			new DocumentController();

			args = GetUserArguments(args);

			// The delegate receives the filtered arguments before Startup runs the client.
			NSApplication.SharedApplication.Delegate = new AppDelegate { Arguments = args };

			Startup<Client>( args );
		}

		private static void HandleUnhandledException(Exception ex)
		{
            // Handling is marshalled to the main thread, where the error window can be shown.
            new NSObject().InvokeOnMainThread(() =>
            {
                try
                {
                    AnalyticsManager.AddCrashEvent(false, ex?.ToString());

                    // An error window is shown modally only when LogError returns false; either
                    // way, the finally block terminates the app.
                    if (LogManager.LogError(ex) == false)
                    {
                        using (ErrorWindowController controller = new ErrorWindowController(ex))
                        {
                            NSApplication.SharedApplication.RunModalForWindow(controller.Window);
                        }
                    }
                }
                finally
                {
                    NSApplication.SharedApplication.Terminate(NSApplication.SharedApplication);
                }
            });
		}
	}
}
