namespace Client
{
	/// <summary>
	/// The controller's title under the name the shared embedded-view code reads and sets.
	/// </summary>
	public partial class BaseViewController
	{
		public string Text
		{
			get => Title;
			set => Title = value;
		}
	}
}
