/*
 * Moves back and forth through HTML comparison strings, with flags that tell whether a next or
 * previous one exists.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public interface ICompareHtmlHistory
    {
        bool HasNext { get; }

        bool HasPrevious { get; }

        string GetNext();

        string GetPrevious();
    }
}
