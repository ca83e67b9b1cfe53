namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// The attributes of one character: CharacterAttribute flags, the colours the host set (a
    /// palette index, or RGB when the RGB flag is set), and the highlight colours that syntax
    /// coloring lays over them.
    /// </summary>
    internal struct Attribute : IEquatable<Attribute>
    {
        public uint Flags;
        public byte TextColor;
        public byte BackColor;
        public byte TextR;
        public byte TextG;
        public byte TextB;
        public byte BackR;
        public byte BackG;
        public byte BackB;
        public byte TextHighlightColor;
        public byte BackHighlightColor;
        public byte TextHighlightR;
        public byte TextHighlightG;
        public byte TextHighlightB;
        public byte BackHighlightR;
        public byte BackHighlightG;
        public byte BackHighlightB;

        public readonly bool Equals(Attribute other) =>
            Flags == other.Flags && TextColor == other.TextColor && BackColor == other.BackColor
            && TextR == other.TextR && TextG == other.TextG && TextB == other.TextB
            && BackR == other.BackR && BackG == other.BackG && BackB == other.BackB
            && TextHighlightColor == other.TextHighlightColor && BackHighlightColor == other.BackHighlightColor
            && TextHighlightR == other.TextHighlightR && TextHighlightG == other.TextHighlightG && TextHighlightB == other.TextHighlightB
            && BackHighlightR == other.BackHighlightR && BackHighlightG == other.BackHighlightG && BackHighlightB == other.BackHighlightB;

        public override readonly bool Equals(object obj) => obj is Attribute other && Equals(other);

        public override readonly int GetHashCode() => HashCode.Combine(Flags, TextColor, BackColor, TextR, TextG, TextB, BackR, BackG);
    }
}
