/*
 * Holds the one shared serializer list, with RTF as its only entry. The copy and cut actions pass
 * this list to the clipboard operations.
 */
using System.Collections.Generic;
using Avalonia.Controls.Documents.Serialization;
using Avalonia.Controls.Documents.Serialization.Rtf;

internal static class DocumentSerializers
{
    public static readonly IReadOnlyList<IDocumentSerializer> Serializers = new IDocumentSerializer[]
    {
        new RtfSerializer(null)
    };
}
