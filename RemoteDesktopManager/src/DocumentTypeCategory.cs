/*
 * Document categories. After Editor = 2 the other members count on, ending at Text = 7.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum DocumentTypeCategory
    {
        General = 0,

        Default = 1,

        Editor = 2,
        Unknown,
        Message,
        Document,
        Other,
        Text,
    }
}
