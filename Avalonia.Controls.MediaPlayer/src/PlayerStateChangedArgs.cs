/*
 * Event data carrying two player states, fixed at construction and exposed read-only.
 */
using System;

internal class PlayerStateChangedArgs : EventArgs
{
    public PlayerStateChangedArgs(PlayerState first, PlayerState second)
    {
        First = first;
        Second = second;
    }

    public PlayerState First { get; }

    public PlayerState Second { get; }
}
