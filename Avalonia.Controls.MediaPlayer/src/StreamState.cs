/// <summary>
/// Lists the lifecycle states of a stream, from Idle through Opening and Open to Closing and
/// Closed.
/// </summary>
internal enum StreamState
{
    Idle = 0,
    Opening = 1,
    Open = 2,
    Closing = 3,
    Closed = 4,
}
