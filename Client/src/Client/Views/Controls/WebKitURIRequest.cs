/*
 * Wraps a native WebKit URI request handle, reading and writing its URI through P/Invoke calls
 * into the WebView library; the header pointer is passed back raw.
 */
using GLib;
using System;
using System.Runtime.InteropServices;

namespace Client.Views.Controls
{
    public class WebKitURIRequest : GLib.Object
    {
        [DllImport("WebView", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr webkit_uri_request_get_uri(IntPtr request);

        [DllImport("WebView", CallingConvention = CallingConvention.Cdecl)]
        static extern void webkit_uri_request_set_uri(IntPtr request, string uri);

        [DllImport("WebView", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr webkit_uri_request_get_http_headers(IntPtr request);

        public WebKitURIRequest(IntPtr handle) : base(handle) { }

        public string Uri
        {
            // Converts the native UTF-8 pointer to a managed string on every read.
            get => Marshaller.Utf8PtrToString(webkit_uri_request_get_uri(this.Handle));
            set => webkit_uri_request_set_uri(this.Handle, value);
        }

        /// <summary>
        /// Returns the native header pointer unconverted, so the caller has to interpret it.
        /// </summary>
        public IntPtr GetHttpHeaders()
        {
            return webkit_uri_request_get_http_headers(this.Handle);
        }
    }
}
