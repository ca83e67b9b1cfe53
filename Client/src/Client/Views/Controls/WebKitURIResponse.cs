/*
 * Wraps a native WebKit URI response handle as read-only properties. Each property calls into the
 * WebView library on every access and caches nothing. String results arrive as UTF-8 pointers and
 * are turned into managed strings. The headers come back as a raw native pointer that callers
 * interpret themselves.
 */
using GLib;
using System;
using System.Runtime.InteropServices;

namespace Client.Views.Controls
{
    public class WebKitURIResponse : GLib.Object
    {
        [DllImport("WebView", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr webkit_uri_response_get_uri(IntPtr response);

        [DllImport("WebView", CallingConvention = CallingConvention.Cdecl)]
        static extern uint webkit_uri_response_get_status_code(IntPtr response);

        [DllImport("WebView", CallingConvention = CallingConvention.Cdecl)]
        static extern ulong webkit_uri_response_get_content_length(IntPtr response);

        [DllImport("WebView", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr webkit_uri_response_get_mime_type(IntPtr response);

        /// <summary>
        /// Returned as a natively owned UTF-8 pointer, converted like the other strings here.
        /// </summary>
        [DllImport("WebView", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr webkit_uri_response_get_suggested_filename(IntPtr response);

        [DllImport("WebView", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr webkit_uri_response_get_http_headers(IntPtr response);

        public WebKitURIResponse(IntPtr handle) : base(handle) { }

        /// <summary>
        /// Passed straight through from the native call without checks.
        /// </summary>
        public ulong ContentLength => webkit_uri_response_get_content_length(this.Handle);

        /// <summary>
        /// Raw native pointer; no managed conversion is done.
        /// </summary>
        public IntPtr HttpHeaders => webkit_uri_response_get_http_headers(this.Handle);

        public string MimeType => Marshaller.Utf8PtrToString(webkit_uri_response_get_mime_type(this.Handle));

        /// <summary>
        /// The response's HTTP status code as returned natively.
        /// </summary>
        public uint StatusCode => webkit_uri_response_get_status_code(this.Handle);

        public string SuggestedFilename => Marshaller.Utf8PtrToString(webkit_uri_response_get_suggested_filename(this.Handle));

        public string Uri => Marshaller.Utf8PtrToString(webkit_uri_response_get_uri(this.Handle));
    }
}
