/*
 * Three export modes: strict round-trip, interop-safe and portable, with strict as default.
 */
namespace Avalonia.Controls.Documents.Serialization
{
    public enum DocumentExportMode
    {
        RoundTripStrict = 0,
        InteropSafe = 1,
        Portable = 2,
    }
}
