/*
 * Holds a native certificate pointer as a NowObject and adds no members of its own.
 */
using Daldevel.Wayk.Native;
using System;

namespace Daldevel.Wayk.Net
{
    public class NowCert : NowObject {
        public NowCert(IntPtr ctx) : base(ctx) {
        }
    }
}
