/*
 * Carries a clipboard request for Index; Response has a public setter, so a reply can be written
 * back after creation.
 */
using System;

namespace Daldevel.Protocols.Core
{
    class CallbackGetClipboard : Callback
    {
        public int Index { get; private set; }
        public string Response { get; set; }

        public CallbackGetClipboard(int index) : base(Method.GET_CLIPBOARD)
        {
            this.Index = index;
        }

    }
}
