/*
 * Maps native context pointers to their managed wrappers, keyed by each wrapper's Context.
 */
using System;
using System.Collections.Generic;

namespace Daldevel.Wayk.Net
{
    class NowNativeContextDictionary : Dictionary<IntPtr, NowObject>
    {
        public void Add(NowObject obj)
        {
            // As with Dictionary.Add, a second object with the same context throws
            // ArgumentException.
            Add(obj.Context, obj);
        }
    }
}
