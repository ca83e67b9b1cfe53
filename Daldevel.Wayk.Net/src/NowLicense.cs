/*
 * Wraps a native license: parsing a serial and reading its count, product, flags, type, expiry and
 * trial status. An owner flag records whether this wrapper created the native object, and Dispose
 * frees the native object only in that case.
 */
using System;

using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    public class NowLicense : NowObject
    {
        public const int LICORICE_STRING_LEN = 29;

        /// <summary>
        /// True only for licenses created by the parameterless constructor; wrappers around
        /// existing contexts never free them.
        /// </summary>
        private bool owner = false;

        public NowLicense() : base(NativeNow.NowLicense_New())
        {
            owner = true;
        }

        public NowLicense(IntPtr ctx) : base(ctx)
        {
            owner = false;
        }

        public int Count
        {
            get { return NativeNow.NowLicense_GetCount(this); }
        }

        public bool Parse(string serial)
        {
            using (var utf8serial = (NativeUtf8String)serial)
            {
                // True only when native parsing returns exactly 1.
                return NativeNow.NowLicense_Parse(this, (IntPtr)utf8serial) == 1;
            }
        }

        public bool Expired
        {
            get { return NativeNow.NowLicense_IsExpired(this); }
        }

        public bool Trial
        {
            get { return NativeNow.NowLicense_IsTrial(this); }
        }

        public bool Legacy
        {
            get { return NativeNow.NowLicense_IsLegacy(this); }
        }

        public bool Server
        {
            // A bitmask test: true when every bit of TYPE_SERVER is set in the license flags,
            // whatever other bits are present.
            get { return ((int)Flags & (int)LicoriceFlags.TYPE_SERVER) == (int)LicoriceFlags.TYPE_SERVER; }
        }

        public bool WaykNowProduct
        {
            get { return NativeNow.NowLicense_IsProduct(this, LicoriceProduct.WAYK_NOW); }
        }

        public LicoriceProduct Product
        {
            get { return NativeNow.NowLicense_GetProduct(this); }
        }

        public LicoriceFlags Flags
        {
            get { return NativeNow.NowLicense_GetFlags(this); }
        }

        public LicoriceType Type
        {
            get { return NativeNow.NowLicense_GetType(this); }
        }

        public bool GetExpirationDate(out DateTime expirationDate)
        {
            // The date is assembled from the day, month and year the native call writes out, and
            // the native result is returned as is.
            bool rsp = NativeNow.NowLicense_GetExpirationDate(this, out int day, out int month, out int year);

            expirationDate = new DateTime(year, month, day);

            return rsp;
        }

        public override void Dispose()
        {
            base.Dispose();

            // Freeing happens after the base dispose, and only for owned licenses.
            if (owner)
            {
                NativeNow.NowLicense_Free(this);
            }
        }
    }
}
