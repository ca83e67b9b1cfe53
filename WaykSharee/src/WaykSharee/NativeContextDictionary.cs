/*
 * Dictionary keyed by unmanaged pointers, holding Sharee subclass instances.
 */
using System;
using System.Collections.Generic;

namespace WaykSharee
{
    public class NativeContextDictionary<TSharee> : Dictionary<IntPtr, TSharee> where TSharee : Sharee
    {

    }
}
