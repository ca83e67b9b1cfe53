/*
 * Process entry point and application client for the macOS build. Main turns KEY=VALUE arguments
 * into environment variables, sets up libraries, the unhandled-exception handler, GTK and AppKit,
 * then installs AppDelegate and hands control to Startup<Client>. OnRegisterServices registers
 * service stacks for the shared core, and HandleError reports any unhandled exception on the main
 * thread and then ends the app. DoEvents pumps a single pending AppKit event for code that needs
 * to keep the UI responsive.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using Client.Scripting;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Commands;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Data.DataSources;
using Daldevel.RemoteDesktopManager.Enums;
using Daldevel.RemoteDesktopManager.Exceptions;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Localization;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Native;
using Daldevel.RemoteDesktopManager.Native.MacOS;
using Daldevel.RemoteDesktopManager.Network;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Tools;
using Daldevel.RemoteDesktopManager.Utils;
using Foundation;
using AppKit;
using ObjCRuntime;
using DPExceptionWindow;
using System.Runtime.InteropServices;
using Rebex;
using System.Web.Util;
using Daldevel.Sparkle;
// The Xamarin.Mac Project Templates default to the App Store Review sandbox restriction, this means that P/Invoke is forbidden in the default template.
// see https://xamarin.github.io/bugzilla-archives/40/40702/bockbuildbug.html for exceptions to that rule

namespace RemoteDesktopManager
{
    public class Client : global::Client.BaseMacClient
    {
        [DllImport("libc", EntryPoint = "getenv")]
        public static extern IntPtr getenv(string e);

        [DllImport("libc", EntryPoint = "setenv")]
        public static extern int setenv(string e, string v, int o);

        private RemoteDesktopManagerDescriptor _descriptor = new RemoteDesktopManagerDescriptor();

        public static NSImage Placeholder => NSImage.ImageNamed(UIResources.BackgroundImage);
        public override ApplicationDescriptor ApplicationDescriptor => _descriptor;
        public override string ClientID => "{8C220B79-C063-4E0A-9950-C7EE62AAFDF6}";

        public Client() { }

        /// <summary>
        /// Handles at most one event per call without blocking, because DistantPast makes NextEvent
        /// return immediately. In modal mode an event for any window other than the key window has
        /// already been dequeued, so it is dropped rather than sent.
        /// </summary>
        public static void DoEvents(bool modal)
        {
            // The pool frees autoreleased objects made while the event is processed.
            using (new NSAutoreleasePool())
            {
                var nextEvent = NSApplication.SharedApplication.NextEvent(NSEventMask.AnyEvent, NSDate.DistantPast,
                        NSRunLoopMode.Default, true);
                if (nextEvent != null)
                {
                    if (modal)
                    {
                        if (nextEvent.Window != NSApplication.SharedApplication.KeyWindow) return;
                    }

                    NSApplication.SharedApplication.SendEvent(nextEvent);
                    NSApplication.SharedApplication.UpdateWindows();
                }
            }
        }

        protected override void OnRegisterServices()
        {
            Daldevel.RemoteDesktopManager.Services.ServiceInitializer.Initialize();
            global::Client.ServiceStack.ServiceInitializer.Initialize();
            Daldevel.RemoteDesktopManager.ServiceInitializer.Initialize();

            // The three initializers run before the base registration, and the free-edition flag
            // is set after it.
            base.OnRegisterServices();

            RegistrationService.IsFreeEdition = true;
        }

        static void Main(string[] args)
        {
            foreach (string s in args)
            {
                // Only arguments with exactly one '=' are applied, with overwrite on: "A=1" sets
                // A, while "A" or "A=1=2" are skipped.
                string[] t = s.Split('=');
                if (t.Count() == 2)
                {
                    setenv(t[0], t[1], 1);
                }
            }

            Rebex.Licensing.Key = "REBEX_LICENSE_KEY";

            HttpEncoder.Current = HttpEncoder.Default;
            // Any unhandled exception goes to HandleError, which ends the process.
            AppDomain.CurrentDomain.UnhandledException += delegate (object sender, UnhandledExceptionEventArgs e) { HandleError((Exception)e.ExceptionObject); };

            // The shared core's GTK pieces (GLib's processes, GDK's keyboard) run on this machine, as in the Linux
            // start: GtkSharp's library names are mapped and GTK is set up on the display, where there is one.
            global::Gtk.GtkExtras.Init();
            global::Gtk.Application.InitCheck(string.Empty, ref args);

            NSApplication.Init();
          
            // If RDM was not stoppped correctly during last execution (HTTP-BL issue), kill RDML instance if started
            var rdmApplicationClass = Class.GetHandle(typeof(RDMApplication));
            var shutdownSelector = new Selector("shutdownRDML");
            new RDMApplication(Daldevel.Messaging.Messaging.IntPtr_objc_msgSend(rdmApplicationClass, shutdownSelector.Handle));

            // AppKit makes the first NSDocumentController created the shared instance, so this one
            // becomes the app's document controller.
            var d = new DocumentController();

            // Removes "-NS" arguments that Cocoa adds at launch before they reach AppDelegate and
            // Startup.
            args = args.Where(s => !s.StartsWith("-NS")).ToArray();
          
            NSApplication.SharedApplication.Delegate = new AppDelegate() { Arguments = args };
            Startup<Client>(args);
        }

        private static void HandleError(Exception ex)
        {
            // Runs on the main thread because it shows AppKit UI. The modal error window appears
            // only when LogError returns false, and the finally block terminates the app in every
            // case.
            new NSObject().InvokeOnMainThread(() =>
            {
                try
                {
                    string sr = null;

                    if (ex != null)
                    {
                        sr = ex.ToString();
                    }

                    AnalyticsManager.AddCrashEvent(false, sr);
                  
                    if (LogManager.LogError(ex) == false)
                    {
                        using (ErrorWindowController w = new ErrorWindowController(ex))
                        {
                            var result = NSApplication.SharedApplication.RunModalForWindow(w.Window);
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
