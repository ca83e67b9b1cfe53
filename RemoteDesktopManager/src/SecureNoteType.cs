namespace Daldevel.RemoteDesktopManager
{
    public enum SecureNoteType
    {
        Documentation,
        Editor,
        Generic,
        Markdown,
        Masked,
        Multiline,
        MultipleFields,
        PlainText,
        RichEditControl,
        RichText,
        Rtf,
        RtfBase64,
        Text,
        MarkDown = Markdown,
        RTF = Rtf,
    }
}
