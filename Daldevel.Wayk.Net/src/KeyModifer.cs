/*
 * Modifier keys as bit flags that combine with OR, e.g. Shift|Ctrl = 3.
 */
namespace Daldevel.Wayk.Net
{
    using System;

    [Flags]
    public enum KeyModifer : ushort
    {
        Shift = 1,

        Ctrl = 2,

        Alt = 4,

        Meta = 8,
    }
}
