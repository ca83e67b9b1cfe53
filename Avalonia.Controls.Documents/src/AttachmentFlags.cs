/*
 * Bit flags for attachment state; Attached, Dirty and Locked can be combined freely.
 */
using System;

[Flags]
internal enum AttachmentFlags
{
    None = 0,
    Attached = 1,
    Dirty = 2,
    Locked = 4,
}
