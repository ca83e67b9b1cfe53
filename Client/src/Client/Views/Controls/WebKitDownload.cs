/*
 * A managed wrapper over a native WebKit download object. Each property and method passes the
 * wrapped GLib handle to a matching function imported from the WebView library, and the events
 * attach handlers to the object's GLib signals by name. Events with typed arguments register their
 * args class so the signal's parameters reach the handler as that type.
 */
using System;
using System.Runtime.InteropServices;
using GLib;

namespace Client.Views.Controls {

	public class WebKitDownload : GLib.Object {
		[DllImport ("WebView", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr webkit_download_get_request(IntPtr download);

		[DllImport ("WebView", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr webkit_download_get_destination(IntPtr download);

		[DllImport ("WebView", CallingConvention = CallingConvention.Cdecl)]
		static extern void webkit_download_set_destination(IntPtr download, string uri);

		[DllImport ("WebView", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr webkit_download_get_response(IntPtr download);

		[DllImport ("WebView", CallingConvention = CallingConvention.Cdecl)]
		static extern void webkit_download_cancel(IntPtr download);

		[DllImport ("WebView", CallingConvention = CallingConvention.Cdecl)]
		static extern double webkit_download_get_estimated_progress(IntPtr download);

		[DllImport ("WebView", CallingConvention = CallingConvention.Cdecl)]
		static extern double webkit_download_get_elapsed_time(IntPtr download);

		[DllImport ("WebView", CallingConvention = CallingConvention.Cdecl)]
		static extern ulong webkit_download_get_received_data_length(IntPtr download);

		[DllImport ("WebView", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr webkit_download_get_web_view(IntPtr download);

		/// <summary>
		/// A C# bool result or parameter marshals as a 4-byte value by default, the same size as a
		/// GLib gboolean.
		/// </summary>
		[DllImport ("WebView", CallingConvention = CallingConvention.Cdecl)]
		static extern bool webkit_download_get_allow_overwrite(IntPtr download);

		[DllImport ("WebView", CallingConvention = CallingConvention.Cdecl)]
		static extern void webkit_download_set_allow_overwrite(IntPtr download, bool allowed);

		/// <summary>
		/// Wraps an existing native object; the constructor starts no download.
		/// </summary>
		public WebKitDownload(IntPtr handle) : base (handle) {}

		public event DecideDestinationHandler DecideDestination {
			add {
				AddSignalHandler ("decide-destination", value, typeof(DecideDestinationArgs));
			}
			remove {
				RemoveSignalHandler ("decide-destination", value);
			}
		}

		public event CreatedDestinationHandler DestinationCreated {
			add {
				AddSignalHandler ("created-destination", value, typeof(CreatedDestinationArgs));
			}
			remove {
				RemoveSignalHandler ("created-destination", value);
			}
		}

		public event EventHandler Failed {
			add {
				AddSignalHandler ("failed", value);
			}
			remove {
				RemoveSignalHandler ("failed", value);
			}
		}

		public event EventHandler Finished {
			add {
				AddSignalHandler ("finished", value);
			}
			remove {
				RemoveSignalHandler ("finished", value);
			}
		}

		public event ReceivedDataHandler DataReceived {
			add {
				AddSignalHandler ("received-data", value, typeof(ReceivedDataArgs));
			}
			remove {
				RemoveSignalHandler ("received-data", value);
			}
		}

		public bool AllowOverwrite {
			get {
				return webkit_download_get_allow_overwrite (Handle);
			}
			set {
				webkit_download_set_allow_overwrite (Handle, value);
			}
		}

		public string Destination {
			get {
				// Converts the returned UTF-8 pointer into a managed string.
				return Marshaller.Utf8PtrToString (webkit_download_get_destination (Handle));
			}
			set {
				// The value is passed as-is to the native setter, which takes a URI rather than a
				// plain path.
				webkit_download_set_destination (Handle, value);
			}
		}

		/// <summary>
		/// Progress as a fraction from 0.0 to 1.0.
		/// </summary>
		public double EstimatedProgress {
			get {
				return webkit_download_get_estimated_progress (Handle);
			}
		}

		public WebKitURIResponse Response {
			get {
				IntPtr raw_ret = webkit_download_get_response(Handle);
				// A zero pointer gives null instead of a wrapper around nothing.
				if (raw_ret != IntPtr.Zero)
					return new WebKitURIResponse(raw_ret);
				return null;
			}
		}

		public void Cancel () {
			webkit_download_cancel (Handle);
		}

		public WebKitURIRequest GetRequest () {
			// Unlike Response, the returned pointer is wrapped without a zero check.
			return new WebKitURIRequest (webkit_download_get_request (Handle));
		}

		public double GetElapsedTime () {
			return webkit_download_get_elapsed_time (Handle);
		}

		/// <summary>
		/// Bytes received so far, as the native 64-bit count.
		/// </summary>
		public ulong GetReceivedDataLength () {
			return webkit_download_get_received_data_length (Handle);
		}

		public WebView GetWebView () {
			// Wraps the native view pointer in a new WebView object on each call.
			return new WebView (webkit_download_get_web_view (Handle));
		}

		/// <summary>
		/// Handler signatures for the typed signals: the sender is the download, and the args carry
		/// the signal's parameters.
		/// </summary>
		public delegate void CreatedDestinationHandler(object download, CreatedDestinationArgs args);

		public delegate void DecideDestinationHandler(object download, DecideDestinationArgs args);

		public delegate void FailedHandler(object download, SignalArgs args);

		public delegate void ReceivedDataHandler(object download, ReceivedDataArgs args);
	}
}
