/*
 * Carries raw selection bytes as a SELECTION_DATA callback; the array is stored by reference, not
 * copied.
 */
using System;

namespace Daldevel.Protocols.Core
{
    class CallbackSelectionData : Callback
    {
        public Byte[] Data { get; private set; }

        public CallbackSelectionData(Byte[] data) : base(Method.SELECTION_DATA)
        {
            this.Data = data;
        }

    }
}
