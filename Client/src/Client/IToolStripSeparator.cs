namespace Client
{
	/// <summary>
	/// Marks a menu item that stands for a separator, so lists of items can skip it.
	/// </summary>
	public interface IToolStripSeparator : IToolStripMenuItem
	{
	}
}
