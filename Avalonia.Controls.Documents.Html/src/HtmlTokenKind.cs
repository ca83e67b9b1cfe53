/// <summary>
/// The kinds of token the HTML tokenizer yields.
/// </summary>
internal enum HtmlTokenKind : byte
{
    Text,
    OpenTag,
    CloseTag,
    SelfClosingTag,
    Comment,
    Doctype,
}
