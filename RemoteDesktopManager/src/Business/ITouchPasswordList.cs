namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A view that shows one item of an entry's password list: the item, besides the entry that revealing
    /// or copying it is recorded against.
    /// </summary>
    public interface ITouchPasswordList : ITouchConnection
    {
        PasswordListItem TouchPasswordListItem { get; }
    }
}
