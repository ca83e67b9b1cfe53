namespace Daldevel.RemoteDesktopManager
{
    public enum CustomFieldType
    {
        Plain,
        PlainText,
        RegularEscaped,
        Secret,
        Sensitive,
        String,
        Text,
        Visible,
    }
}
