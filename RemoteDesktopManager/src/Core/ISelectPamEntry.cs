/*
 * Result of picking a PAM entry: entry ID and name, repository ID, and a cancel flag.
 */
namespace Core
{
    public interface ISelectPamEntry
    {
        bool Canceled { get; }
        string EntryID { get; }
        string EntryName { get; }
        string RepositoryID { get; }
    }
}
