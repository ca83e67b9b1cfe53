/*
 * Runs an external program through NSTask, with standard output and standard error merged into one
 * pipe and NSUnbufferedIO=YES in the child environment. Output is read in the background: each
 * read completion notification decodes the bytes as UTF-8, raises OutputDataReceived and arms the
 * next read. On the termination notification for this process it drains remaining output, removes
 * its observers and raises Exited. Dispose stops a running process and unregisters the observers.
 */
using System;
using System.Runtime.InteropServices;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteConnections;
using System.Text;

namespace Daldevel.RemoteConnections
{
	public class Task : NSObject
	{
		public delegate void ExitedEventHandler(object sender);
		public delegate void OutputDataReceivedEventHandler(object sender, string data);

		private readonly string[] arguments;
		private readonly string filename;
		private NSFileHandle outFile;
		private int procId;
		private NSTask task;
		public Task(string filename, string[] arguments = null)
		{
			this.filename = filename;
			this.arguments = arguments ?? new string[0];
		}

		public event ExitedEventHandler Exited;
		public event OutputDataReceivedEventHandler OutputDataReceived;
		public bool Running => task != null && task.IsRunning;

		public int Start()
		{
			var environment = NSMutableDictionary.FromDictionary(NSProcessInfo.ProcessInfo.Environment);
			environment.SetValueForKey(new NSString("YES"), new NSString("NSUnbufferedIO"));

			task = new NSTask
			{
				LaunchPath = filename,
				Arguments = arguments,
				StandardOutput = NSPipe.Create()
			};
			// Both streams share one pipe, so error text arrives interleaved with normal output
			// through the same event.
			task.StandardError = task.StandardOutput;
			task.Environment = environment;

			outFile = ((NSPipe) task.StandardOutput).ReadHandle;
			// Observers are registered with a null object and so receive notifications from every
			// file handle and task; DidReadFileHandle and DidExit filter by outFile and procId.
			NSNotificationCenter.DefaultCenter.AddObserver(this, new Selector("didReadFileHandle:"),
				NSFileHandle.ReadCompletionNotification, null);
			NSNotificationCenter.DefaultCenter.AddObserver(this, new Selector("didExit:"),
				NSTask.NSTaskDidTerminateNotification, null);
			outFile.ReadInBackground();
			// Launch runs on the main thread and InvokeOnMainThread waits for it, so the
			// ProcessIdentifier read next belongs to the started process.
			InvokeOnMainThread(()=> task.Launch());
			procId = task.ProcessIdentifier;
			return procId;
		}

		public void Stop()
		{
			if (!Running) return;
			task.Terminate();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Stop();
				RemoveObservers();
				if (task != null)
				{
					task.Dispose();
					task = null;
				}
			}
			base.Dispose(disposing);
		}

		[Export("didExit:")]
		private void DidExit(NSNotification notification)
		{
			// Notifications from other tasks are ignored by comparing process identifiers.
			if (((NSTask) notification.Object).ProcessIdentifier != procId) return;

			NSData data;
			// Reads synchronously until the pipe returns no data, so output written just before
			// exit still reaches OutputDataReceived.
			while ((data = outFile.AvailableData()) != null && data.Length > 0)
				ProcessReceivedData(data);

			RemoveObservers();

			if (Exited != null)
				Exited(this);
		}

		[Export("didReadFileHandle:")]
		private void DidReadFileHandle(NSNotification notification)
		{
			if (!ReferenceEquals((NSFileHandle) notification.Object, outFile))
				return;

			var data = notification.UserInfo.ObjectForKey(FoundationConstants.NSFileHandleNotificationDataItem) as NSData;
			if (data == null)
				return;

			ProcessReceivedData(data);

			// ReadInBackground delivers a single notification, so it is armed again after each
			// chunk to keep reading.
			if (outFile != null)
				outFile.ReadInBackground();
		}

		/// <summary>
		/// Chunks are dropped when empty or when nobody subscribes to OutputDataReceived.
		/// </summary>
		private void ProcessReceivedData(NSData data)
		{
			OutputDataReceivedEventHandler handler = OutputDataReceived;
			if (data.Length <= 0 || handler == null)
				return;

			var buffer = new byte[(ulong)data.Length];
			Marshal.Copy(data.Bytes, buffer, 0, buffer.Length);
			string bufferRead = Encoding.UTF8.GetString(buffer);
			handler(this, bufferRead);
		}

		private void RemoveObservers()
		{
			NSNotificationCenter.DefaultCenter.RemoveObserver(this, NSFileHandle.ReadCompletionNotification, null);
			NSNotificationCenter.DefaultCenter.RemoveObserver(this, NSTask.NSTaskDidTerminateNotification, null);
		}
	}

	/// <summary>
	/// Looks up Foundation string constants by symbol name, each once, on first use.
	/// </summary>
	internal static class FoundationConstants
	{
		private static readonly Lazy<NSString> connectionDidDieNotification =
			new Lazy<NSString>(() => GetConstant("NSConnectionDidDieNotification"));
		private static readonly Lazy<NSString> fileHandleNotificationDataItem =
			new Lazy<NSString>(() =>
				GetConstant("NSFileHandleNotificationDataItem"));

		public static NSString NSConnectionDidDieNotification
		{
			get { return connectionDidDieNotification.Value; }
		}
		public static NSString NSFileHandleNotificationDataItem
		{
			get { return fileHandleNotificationDataItem.Value; }
		}

		private static NSString GetConstant(string constantName, string libraryPath = "/System/Library/Frameworks/Foundation.framework/Foundation")
		{
			// The framework is opened and closed around every lookup with flags 0.
			IntPtr lib = Dlfcn.dlopen(libraryPath, 0);
			NSString v = Dlfcn.GetStringConstant(lib, constantName);
			Dlfcn.dlclose(lib);

			return v;
		}
	}
}
