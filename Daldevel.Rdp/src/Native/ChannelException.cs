/*
 * Wraps a nonzero native channel return code in an exception, exposes it both raw and cast to
 * ChannelError, and prints it from ToString.
 */
using System;

namespace Daldevel.Rdp.Native
{
    [Serializable]
    public class ChannelException : Exception
    {
        public ChannelError Error => (ChannelError)Rc;

        public uint Rc
        {
            get;
        }

        public ChannelException(uint rc)
        {
            Rc = rc;
        }

        public override string ToString()
        {
            return $"Channel error: {Rc}";
        }
    }
}
