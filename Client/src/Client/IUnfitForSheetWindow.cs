namespace Client
{
	/// <summary>
	/// Marks a window that is shown on its own, never as a sheet of another window.
	/// </summary>
	public interface IUnfitForSheetWindow
	{
	}
}
