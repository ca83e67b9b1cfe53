using Avalonia.Controls.Documents;

namespace Avalonia.Controls.Documents.Tests;

/// <summary>
/// The rules beneath the text model that run without it: the text store, footnote numbering and
/// the RTF control-word table.
/// </summary>
public class TextModelTests
{
    [Fact]
    public void TheTextStoreEditsAndCapturesText()
    {
        var store = new TextStore();
        store.Append("Hello world".AsMemory());
        store.Insert(5, ",".AsMemory());
        store.Remove(0, 1);
        store.Insert(0, "J".AsMemory());

        Assert.Equal("Jello, world", store.GetString(0, store.Length));
        Assert.Equal("world", store.GetSegment(7, 5).ToString());
    }

    [Fact]
    public void ACapturedStoreIsNotChangedByLaterEdits()
    {
        var store = new TextStore();
        store.Append(new string('x', 3000).AsMemory());
        var copy = store.CaptureStore();

        store.Remove(0, 2990);

        Assert.Equal(10, store.Length);
        Assert.Equal(3000, copy.Length);
        Assert.Equal(new string('x', 3000), copy.GetString(0, copy.Length));
    }

    [Fact]
    public void TextTypedOneCharacterAtATimeIsPackedIntoFullLeaves()
    {
        var store = new TextStore();
        for (var i = 0; i < 2 * TextStore.LeafCapacity; i++)
            store.Append("x".AsMemory());

        var leaves = new System.Collections.Generic.List<TextStore.RopeNode>();
        TextStore.RopeNode.CollectLeaves(store.GetRoot(), leaves);
        Assert.Equal(2, leaves.Count);
        Assert.Equal(new string('x', 2 * TextStore.LeafCapacity), store.GetString(0, store.Length));
    }

    [Theory]
    [InlineData(4, FootnoteNumberFormat.Decimal, "4")]
    [InlineData(4, FootnoteNumberFormat.LowerRoman, "iv")]
    [InlineData(14, FootnoteNumberFormat.UpperRoman, "XIV")]
    [InlineData(28, FootnoteNumberFormat.LowerLatin, "ab")]
    public void FootnotesAreNumberedInTheirFormat(int number, FootnoteNumberFormat format, string expected) =>
        Assert.Equal(expected, FootnoteNumbers.Format(number, format));

    [Fact]
    public void EveryRtfControlWordIsFoundByItsName()
    {
        foreach (var word in System.Enum.GetValues<ControlWord>())
        {
            var name = RtfControlWordTable.ToName(word);
            if (name.Length == 0)
                continue;
            Assert.Equal(word, RtfControlWordTable.FindByName(name));
        }

        Assert.Equal(ControlWord.par, RtfControlWordTable.FindByName("par"));
        Assert.Equal(ControlWord.u, RtfControlWordTable.FindByName("u"));
        Assert.Equal(ControlWord.Unknown, RtfControlWordTable.FindByName("notaword"));
    }
}
