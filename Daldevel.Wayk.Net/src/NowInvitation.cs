/*
 * Wraps a native invitation object: it stores a link, reads back the server URL and target ID as
 * raw native pointers, and opens a link, returning the native status code.
 */
using System;
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    public class NowInvitation : NowObject
    {
        public NowInvitation() : base(NativeNow.NowInvitation_New()) { }

        /// <summary>
        /// Sets the link on this invitation and returns its own native context pointer rather than
        /// a new object.
        /// </summary>
        public IntPtr CreateInvitation(string link)
        {
            using (var utf8Link = (NativeUtf8String)link)
            {
                NativeNow.NowInvitation_SetWaykLink(this, (IntPtr)utf8Link);
            }

            return this;
        }

        /// <summary>
        /// Returns the native pointer as is; reading or freeing the text is left to the caller.
        /// </summary>
        public IntPtr GetDenUrl()
        {
            return NativeNow.NowInvitation_GetDenUrl(this);
        }

        public IntPtr GetTargetID()
        {
            return NativeNow.NowInvitation_GetTargetId(this);
        }

        public int OpenLink(string link)
        {
            using (var utf8Link = (NativeUtf8String)link)
            {
                return NativeNow.NowInvitation_OpenLink(this, (IntPtr)utf8Link);
            }
        }
    }
}
