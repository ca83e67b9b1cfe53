/*
 * Internal value holding a text slice, its Core.Attribute, two counts and IsFast.
 */
namespace Daldevel.Protocols;

internal struct SpanInfo
{
    public ReadOnlyMemory<char> Text;
    public Core.Attribute Attribute;
    public int CharCount;
    public int TextIndex;
    public bool IsFast;
}
