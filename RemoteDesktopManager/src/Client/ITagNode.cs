/*
 * Lets a list or tree node carry an arbitrary attached object in Tag.
 */
namespace Client
{
	public interface ITagNode
	{
		object Tag { get; set; }
	}
}
