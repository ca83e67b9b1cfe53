/*
 * Result of picking a LastPass entry: its name, UuId and a cancel flag.
 */
namespace Core
{
    public interface ISelectLastPassResult
    {
        bool Canceled { get; }
        string Name { get; }
        string UuId { get; }
    }
}
