/*
 * Gives list groups, list items and tree nodes a shared image index.
 */
namespace Client
{
	public interface IImageNode
	{
		int ImageIndex { get; set; }
	}
}
