using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteConnections
{
	internal static class FoundationConstants
	{
		private static readonly Lazy<NSString> connectionDidDieNotification = new(() => GetConstant("NSConnectionDidDieNotification"));
		private static readonly Lazy<NSString> fileHandleNotificationDataItem = new(() => GetConstant("NSFileHandleNotificationDataItem"));

		public static NSString NSConnectionDidDieNotification => connectionDidDieNotification.Value;

		public static NSString NSFileHandleNotificationDataItem => fileHandleNotificationDataItem.Value;

		private static NSString GetConstant(string constantName, string libraryPath = "/System/Library/Frameworks/Foundation.framework/Foundation")
		{
			// The handle is closed right after lookup; the constant is read while the library is
			// still open.
			var libraryHandle = Dlfcn.dlopen(libraryPath, 0);
			var result = Dlfcn.GetStringConstant(libraryHandle, constantName);
			Dlfcn.dlclose(libraryHandle);

			return result;
		}
	}

	/// <summary>
	/// Runs a client process and raises its standard output and error as text events, with an event
	/// on exit.
	/// </summary>
	public class Task : NSObject
	{
		// Reference https://docs.microsoft.com/en-us/dotnet/api/system.diagnostics.process.outputdatareceived#System_Diagnostics_Process_OutputDataReceived
		public delegate void ExitedEventHandler(object sender);
		public delegate void OutputDataReceivedEventHandler(object sender, string data, bool isError);

		public event ExitedEventHandler Exited;
		public event OutputDataReceivedEventHandler OutputDataReceived;

		private readonly List<NSObject> observers = new List<NSObject>();
		private NSFileHandle errorFile, outFile;
		private int procId;
		private NSTask task;
		private readonly string[] arguments;
		private readonly string filename;

		public Task(string filename, string[] arguments = null)
		{
			this.filename = filename;
			this.arguments = arguments ?? Array.Empty<string>();
		}

		/// <summary>
		/// Returns true if the process is currently executing.
		/// </summary>
		public bool Running => task?.IsRunning == true;

		/// <summary>
		/// Starts the process up with the given params
		/// </summary>
		/// <param name="disableLogging">Whether to disable FreeRDP logging</param>
		/// <returns>The process ID</returns>
		public int Start(bool disableLogging)
		{
			// Copies the current environment so the child keeps it, with the extra keys below
			// added.
			NSMutableDictionary env = NSMutableDictionary.FromDictionary(NSProcessInfo.ProcessInfo.Environment);

			// Makes sure the output from FreeRDP is flushed without waiting for a newline to be sent
			env.SetValueForKey(new NSString("YES"), new NSString("NSUnbufferedIO"));

			// Setting the WLOG_LEVEL to off will force FreeRDP to not log anything out
			if (disableLogging)
			{
				env.SetValueForKey(new NSString("OFF"), new NSString("WLOG_LEVEL"));
			}

			task = new NSTask
			{
				LaunchPath = filename,
				Arguments = arguments,
				StandardOutput = NSPipe.Create(),
				StandardError = NSPipe.Create(),
			};
			task.Environment = env;

			outFile = ((NSPipe)task.StandardOutput).ReadHandle;
			errorFile = ((NSPipe)task.StandardError).ReadHandle;

			var handle = NSNotificationCenter.DefaultCenter.AddObserver(NSFileHandle.ReadCompletionNotification, DidReadFileHandle);

			// We need to make sure this observer is removed, otherwise it will emit 'ObjectDisposedExceptions'
			// NSFileHandle is a CoreFoundation Object and such the Actor system associating it with this task is not 100% correct
			if (handle != null)
			{
				observers.Add(handle);
			}

			handle = NSNotificationCenter.DefaultCenter.AddObserver(NSTask.DidTerminateNotification, DidExit);

			// We need to make sure this observer is removed, otherwise it will emit 'ObjectDisposedExceptions'
			if (handle != null)
			{
				observers.Add(handle);
			}

			// ReadInBackground must be called on the main thread to register with NSRunLoop. Called from the thread pool
			// where we managed to start the process, parent thread causes observer corruption. 
			InvokeOnMainThread(() =>
				{
					outFile.ReadInBackground();
					errorFile.ReadInBackground();

					task.Launch();
				});

			// The pid is read after the main-thread block, which assumes InvokeOnMainThread has
			// already run it.
			procId = task.ProcessIdentifier;
			return procId;
		}

		/// <summary>
		/// Stops the process
		/// </summary>
		public void Stop()
		{
			if (Running)
			{
				task.Terminate();
			}
		}

		/// <summary>
		/// Stops the process and cleans up all resources.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Stop();
				RemoveObservers();
				task?.Dispose();
				task = null;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Called when the process exits
		/// </summary>
		/// <param name="notification"></param>
		private void DidExit(NSNotification notification)
		{
			// The notification is shared by every NSTask, so exits of other processes are ignored.
			if ((notification.Object as NSTask)?.ProcessIdentifier != procId)
			{
				return;
			}

			NSData data;

			// Process any remaining data in the standard output buffer
			while ((data = outFile.AvailableData()) is { Length: > 0 })
			{
				ProcessReceivedData(data, false);
			}

			// Process any remaining data in the standard error buffer
			while ((data = errorFile.AvailableData()) is { Length: > 0 })
			{
				ProcessReceivedData(data, true);
			}

			RemoveObservers();

			Exited?.Invoke(this);
		}

		/// <summary>
		/// Called when data is available on one of the streams.
		/// </summary>
		/// <param name="notification"></param>
		private void DidReadFileHandle(NSNotification notification)
		{
			var fileHandle = notification.Object as NSFileHandle;
			var isError = (fileHandle == errorFile);

			// Read notifications from other file handles share the same name and are ignored.
			if (fileHandle != outFile && !isError)
			{
				return;
			}

			if (notification.UserInfo?.ObjectForKey(FoundationConstants.NSFileHandleNotificationDataItem) is not NSData data)
			{
				return;
			}

			ProcessReceivedData(data, isError);
			// Each background read delivers one chunk only, so it is re-armed to keep receiving
			// output.
			fileHandle?.ReadInBackground();
		}

		/// <summary>
		/// Sends data to the client
		/// </summary>
		/// <param name="data">The data from the stream</param>
		/// <param name="isError">Whether the data came from stanard error or standard output</param>
		private void ProcessReceivedData(NSData data, bool isError)
		{
			var callback = OutputDataReceived;

			if (data.Length <= 0 || callback == null)
			{
				return;
			}

			// A chunk can end in the middle of a multi-byte UTF-8 character, which then decodes as
			// replacement characters.
			var buffer = new byte[data.Length];
			Marshal.Copy(data.Bytes, buffer, 0, buffer.Length);

			// Trim new line since it's added by the client implementation
			var text = Encoding.UTF8.GetString(buffer).TrimEnd('\n');
			callback(this, text, isError);
		}

		/// <summary>
		/// Clears the observer list and calls <see cref="NSNotificationCenter.RemoveObservers"/>
		/// </summary>
		private void RemoveObservers()
		{
			if (observers.Count > 0)
			{
				NSNotificationCenter.DefaultCenter.RemoveObservers(observers);
				observers.Clear();
			}
		}
	}
}
