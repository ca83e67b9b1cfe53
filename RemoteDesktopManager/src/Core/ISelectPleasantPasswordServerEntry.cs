/*
 * Result of picking a Pleasant Password Server entry: its ID, name and a cancel flag.
 */
namespace Core
{
    public interface ISelectPleasantPasswordServerEntry
    {
        bool Canceled { get; }
        string ID { get; }
        string Name { get; }
    }
}
