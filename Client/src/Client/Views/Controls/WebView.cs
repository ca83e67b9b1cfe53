/*
 * Typed views over GLib signal arguments for download signals; each reads the first argument and
 * casts it, so an argument of another type throws when the property is read.
 */
using System;
using GLib;

namespace Client.Views.Controls
{
    public class CreatedDestinationArgs : SignalArgs
    {
        public string Destination => (string)Args[0];
    }

    public class DecideDestinationArgs : SignalArgs
    {
        public string SuggestedFilename => (string)Args[0];
    }

    public class FailedArgs : SignalArgs
    {
        public IntPtr Error => (IntPtr)Args[0];
    }

    public class ReceivedDataArgs : SignalArgs
    {
        public ulong DataLength => (ulong)Args[0];
    }
}
