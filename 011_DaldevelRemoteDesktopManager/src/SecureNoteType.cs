namespace Daldevel.RemoteDesktopManager
{
    public enum SecureNoteType
    {
        Documentation,
        Editor,
        Generic,
        Markdown,
        MarkDown,
        Masked,
        Multiline,
        MultipleFields,
        PlainText,
        RichEditControl,
        RichText,
        Rtf,
        RTF,
        RtfBase64,
        Text,
    }
}
