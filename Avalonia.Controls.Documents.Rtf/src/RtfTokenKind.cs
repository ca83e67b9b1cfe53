/// <summary>
/// The kinds of token the RTF tokenizer yields.
/// </summary>
internal enum RtfTokenKind
{
    EndOfFile,
    GroupStart,
    GroupEnd,
    ControlWord,
    LiteralChar,
    PlainText,
    BinaryData,
}
