/*
 * Carries one poll outcome: a termination flag plus an optional ReadyToProcess value.
 */
using Daldevel.IronVnc;

namespace PririLix.IronVnc.Core;

internal struct PollResult
{
    public bool Terminated;
    public ReadyToProcess? ReadyToProcess;
}
