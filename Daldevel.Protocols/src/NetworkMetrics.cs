/*
 * Receive and send counters: rates, errors and drops are int, while the running totals are ulong.
 */
namespace Daldevel.Protocols;

public struct NetworkMetrics
{
    public int ReceiveRate;
    public ulong ReceiveTotal;
    public int ReceiveErrors;
    public int ReceiveDropped;
    public int SendRate;
    public ulong SendTotal;
    public int SendErrors;
    public int SendDropped;
}
